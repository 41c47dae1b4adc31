// Stand-in for Mono.Android's Android.Database: ICursor over a query's rows, read the way Android's
// CursorWindow reads them (a NULL is 0 to GetInt/GetFloat and null to GetString, text is parsed as C's
// strtoll/strtod would, a REAL is printed as C's %g), and the SQL exceptions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Android.Database
{
    public interface ICursor
    {
        int ColumnCount { get; }

        bool MoveToFirst();

        bool MoveToNext();

        bool IsNull(int columnIndex);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        float GetFloat(int columnIndex);

        void Close();
    }

    public class SQLException : Java.Lang.Exception
    {
        public SQLException(string message) : base(message) { }
    }
}

namespace Android.Database.Sqlite
{
    public class SQLiteException : SQLException
    {
        public SQLiteException(string message) : base(message) { }
    }

    // Reads the whole result at once, as Android's cursor window holds it, and converts the values
    // the way Android's CursorWindow does.
    sealed class SQLiteCursor : Java.Lang.Object, ICursor
    {
        readonly List<object[]> rows = new List<object[]>();
        int position = -1;

        internal SQLiteCursor(SqliteDataReader reader)
        {
            ColumnCount = reader.FieldCount;
            while (reader.Read())
            {
                var row = new object[ColumnCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        }

        public int ColumnCount { get; }

        public bool MoveToFirst() => MoveTo(0);

        public bool MoveToNext() => MoveTo(position + 1);

        bool MoveTo(int row)
        {
            position = Math.Min(row, rows.Count);
            return position < rows.Count;
        }

        object Value(int column)
        {
            // Android throws CursorIndexOutOfBoundsException with this message when no row is
            // current. This stub throws InvalidOperationException, so a catch for the Android type
            // won't see it.
            if (position < 0 || position >= rows.Count)
                throw new InvalidOperationException($"Index {position} requested, with a size of {rows.Count}");
            var value = rows[position][column];
            if (value is byte[])
                throw new SQLiteException("unable to convert BLOB to a value");
            return value;
        }

        /// <summary>
        /// A BLOB cell throws SQLiteException here through Value. Android's IsNull checks only the
        /// field type and returns false for a BLOB.
        /// </summary>
        public bool IsNull(int columnIndex) => Value(columnIndex) is DBNull;

        public string GetString(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case long l: return l.ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString("G6", CultureInfo.InvariantCulture).Replace('E', 'e'); // C's %g
                case string s: return s;
                default: return null;
            }
        }

        public int GetInt(int columnIndex) => unchecked((int)GetLong(columnIndex));

        public float GetFloat(int columnIndex) => (float)GetDouble(columnIndex);

        long GetLong(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case long l: return l;
                case double d: return (long)d;
                case string s: return StrToLong(s);
                default: return 0;
            }
        }

        double GetDouble(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case long l: return l;
                case double d: return d;
                case string s: return StrToDouble(s);
                default: return 0;
            }
        }

        // C's strtoll(s, NULL, 0): the leading number, in hex after 0x and octal after a 0.
        static long StrToLong(string s)
        {
            int i = 0;
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
            bool negative = i < s.Length && s[i] == '-';
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
                i++;
            int radix = 10;
            if (i + 2 < s.Length && s[i] == '0' && (s[i + 1] == 'x' || s[i + 1] == 'X') && Uri.IsHexDigit(s[i + 2]))
            {
                radix = 16;
                i += 2;
            }
            else if (i < s.Length && s[i] == '0')
                radix = 8;
            long value = 0;
            for (; i < s.Length && Uri.IsHexDigit(s[i]) && Uri.FromHex(s[i]) < radix; i++)
                value = unchecked(value * radix + Uri.FromHex(s[i]));
            return negative ? -value : value;
        }

        // C's strtod(s, NULL): the leading decimal number, or 0.
        static double StrToDouble(string s)
        {
            var number = Regex.Match(s, @"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?");
            return number.Success ? double.Parse(number.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : 0;
        }

        public void Close() => rows.Clear();
    }
}
