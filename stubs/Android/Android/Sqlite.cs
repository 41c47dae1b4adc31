// Stand-in for Mono.Android's Android.Database.Sqlite: SQLiteOpenHelper and SQLiteDatabase run the SQL
// for real on Microsoft.Data.Sqlite, with Android's answers where they differ from ADO.NET (positional
// '?' arguments, Insert/Replace giving the row id or -1, nested transactions committed only when every
// level was marked successful). The database file lives in the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Android.Database.Sqlite
{
    /// <summary>
    /// Opens the database file on Microsoft.Data.Sqlite and brings its user_version up to the
    /// helper's version inside one transaction: OnCreate runs from version 0 and OnUpgrade runs
    /// otherwise. Unlike Android, no OnConfigure or OnOpen callback is ever made.
    /// </summary>
    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        readonly string name;
        readonly int version;
        SQLiteDatabase database;

        /// <summary>
        /// A null name, which Android takes as an in-memory database, makes Path.Combine throw here
        /// once the database is first opened.
        /// </summary>
        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            if (version < 1)
                throw new ArgumentException("Version must be >= 1, was " + version);
            this.name = name;
            this.version = version;
        }

        // Android hands out one database for both while it is open, and opens it again once closed.
        public SQLiteDatabase ReadableDatabase => GetDatabase();

        public SQLiteDatabase WritableDatabase => GetDatabase();

        public abstract void OnCreate(SQLiteDatabase db);

        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

        public virtual void Close()
        {
            lock (this)
            {
                database?.Close();
                database = null;
            }
        }

        SQLiteDatabase GetDatabase()
        {
            lock (this)
            {
                if (database != null && database.IsOpen)
                    return database;
                // The app's data folder, which always exists on Android.
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                var db = new SQLiteDatabase(Path.Combine(folder, name));
                try
                {
                    int current = db.Version;
                    if (current != version)
                    {
                        // Android routes this case to OnDowngrade, which a helper may override and
                        // whose default throws this message; here there is no such hook, so a
                        // downgrade always fails.
                        if (current > version)
                            throw new SQLiteException($"Can't downgrade database from version {current} to {version}");
                        db.BeginTransaction();
                        try
                        {
                            if (current == 0)
                                OnCreate(db);
                            else
                                OnUpgrade(db, current, version);
                            db.Version = version;
                            db.SetTransactionSuccessful();
                        }
                        finally
                        {
                            db.EndTransaction();
                        }
                    }
                }
                catch
                {
                    db.Close();
                    throw;
                }
                return database = db;
            }
        }
    }

    public class SQLiteDatabase : Java.Lang.Object
    {
        public interface ICursorFactory
        {
        }

        readonly SqliteConnection connection;
        /// <summary>
        /// Android keeps a transaction per calling thread; here this state and the one connection
        /// are shared by every thread, so a transaction begun on one thread also takes in other
        /// threads' statements.
        /// </summary>
        SqliteTransaction transaction;
        int transactionDepth;
        bool markedSuccessful, transactionFailed;

        internal SQLiteDatabase(string path)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            connection.Open();
        }

        public bool IsOpen => connection.State == System.Data.ConnectionState.Open;

        internal int Version
        {
            get => Convert.ToInt32(Run(() => Scalar("PRAGMA user_version")));
            set => ExecSQL("PRAGMA user_version = " + value.ToString(CultureInfo.InvariantCulture));
        }

        public void ExecSQL(string sql) => Run(() => Execute(sql, null));

        // Android binds each argument by its type; a string (or any other object) goes in as text.
        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs) =>
            Run(() => Execute(sql, bindArgs.Select(a => (object)a?.ToString())));

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            if (selectionArgs != null)
                for (int i = 0; i < selectionArgs.Length; i++)
                    if (selectionArgs[i] == null)
                        throw new ArgumentException($"the bind value at index {i + 1} is null");
            return Run(() =>
            {
                using (var command = Command(sql, selectionArgs))
                using (var reader = command.ExecuteReader())
                    return new SQLiteCursor(reader);
            });
        }

        // The statement Android's SQLiteQueryBuilder makes of the parts.
        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy)
        {
            var sql = new StringBuilder("SELECT ");
            sql.Append(columns == null || columns.Length == 0 ? "*" : string.Join(", ", columns));
            sql.Append(" FROM ").Append(table);
            void Clause(string keyword, string text)
            {
                if (!string.IsNullOrEmpty(text))
                    sql.Append(keyword).Append(text);
            }
            Clause(" WHERE ", selection);
            Clause(" GROUP BY ", groupBy);
            // Android's query builder throws when HAVING is given without GROUP BY; this stub
            // makes no such check and leaves the statement to SQLite.
            Clause(" HAVING ", having);
            Clause(" ORDER BY ", orderBy);
            return RawQuery(sql.ToString(), selectionArgs);
        }

        public long Insert(string table, string nullColumnHack, ContentValues values) => Insert("INSERT", table, nullColumnHack, values);

        public long Replace(string table, string nullColumnHack, ContentValues values) => Insert("INSERT OR REPLACE", table, nullColumnHack, values);

        // Like Android: the new row's id, or -1 (logged) when the statement fails or adds no row.
        long Insert(string verb, string table, string nullColumnHack, ContentValues values)
        {
            var columns = values.Values.Select(v => v.Key).ToList();
            var sql = columns.Count > 0
                ? $"{verb} INTO {table}({string.Join(",", columns)}) VALUES ({string.Join(",", columns.Select(c => "?"))})"
                : $"{verb} INTO {table}({nullColumnHack}) VALUES (NULL)";
            try
            {
                return Run(() => Execute(sql, values.Values.Select(v => v.Value)) == 0 ? -1L : (long)Scalar("SELECT last_insert_rowid()"));
            }
            catch (SQLiteException e)
            {
                Android.Util.Log.Debug("SQLiteDatabase", $"Error inserting {values}: {e.Message}");
                return -1;
            }
        }

        public void BeginTransaction()
        {
            lock (connection)
            {
                if (transactionDepth == 0)
                {
                    Run(() => transaction = connection.BeginTransaction());
                    transactionFailed = false;
                }
                else if (markedSuccessful)
                    throw new InvalidOperationException("the transaction has already been marked successful");
                transactionDepth++;
                markedSuccessful = false;
            }
        }

        public void SetTransactionSuccessful()
        {
            lock (connection)
            {
                if (transactionDepth == 0 || markedSuccessful)
                    throw new InvalidOperationException("no transaction to mark successful");
                markedSuccessful = true;
            }
        }

        // Android commits when every level was marked successful, and rolls back otherwise.
        public void EndTransaction()
        {
            lock (connection)
            {
                if (transactionDepth == 0)
                    throw new InvalidOperationException("no transaction is in progress");
                transactionFailed |= !markedSuccessful;
                markedSuccessful = false;
                if (--transactionDepth > 0)
                    return;
                var ending = transaction;
                transaction = null;
                Run(() =>
                {
                    if (transactionFailed)
                        ending.Rollback();
                    else
                        ending.Commit();
                    ending.Dispose();
                    return 0;
                });
            }
        }

        public void Close()
        {
            lock (connection)
                connection.Close();
        }

        int Execute(string sql, IEnumerable<object> args)
        {
            using (var command = Command(sql, args))
                return command.ExecuteNonQuery();
        }

        object Scalar(string sql)
        {
            using (var command = Command(sql, null))
                return command.ExecuteScalar();
        }

        SqliteCommand Command(string sql, IEnumerable<object> args)
        {
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = Positional(sql, out int count);
            var values = args?.ToList() ?? new List<object>();
            if (values.Count > count)
                throw new ArgumentException($"Too many bind arguments. {values.Count} arguments were provided but the statement needs {count} arguments.");
            for (int i = 0; i < count; i++)
                command.Parameters.AddWithValue("?" + (i + 1), i < values.Count ? values[i] ?? DBNull.Value : DBNull.Value);
            return command;
        }

        T Run<T>(Func<T> work)
        {
            try
            {
                lock (connection)
                    return work();
            }
            catch (SqliteException e)
            {
                // Every SQLite error becomes the plain SQLiteException, where Android throws
                // subclasses by error code, such as SQLiteConstraintException.
                throw new SQLiteException(e.Message);
            }
        }

        // Numbers SQLite's anonymous '?' parameters (?1, ?2, ...), which Microsoft.Data.Sqlite binds
        // only by name; quoted text and comments are left as they are.
        static string Positional(string sql, out int count)
        {
            var result = new StringBuilder(sql.Length + 8);
            count = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                string end = c == '\'' ? "'" : c == '"' ? "\"" : c == '`' ? "`" : c == '[' ? "]"
                    : c == '-' && i + 1 < sql.Length && sql[i + 1] == '-' ? "\n"
                    : c == '/' && i + 1 < sql.Length && sql[i + 1] == '*' ? "*/" : null;
                if (end != null)
                {
                    int stop = sql.IndexOf(end, i + (c == '-' || c == '/' ? 2 : 1), StringComparison.Ordinal);
                    stop = stop < 0 ? sql.Length : stop + end.Length;
                    result.Append(sql, i, stop - i);
                    i = stop - 1;
                }
                else if (c == '?' && !(i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                    result.Append('?').Append(++count);
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
