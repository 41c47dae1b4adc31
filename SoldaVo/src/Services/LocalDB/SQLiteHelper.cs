/*
 * Keeps a local SQLite database on the device and runs every read and write the app makes against
 * it. The tables are document headers (DocTable1), their positions (Table2), a product table
 * (Table1), an alias table and a name/value table (Table1Info). Callers create and rename
 * documents. They add, update or delete positions by document id and code, and read back
 * aggregated lists in which each row gets a Kolor number from comparing Ilosc with IloscZad.
 * Static members of Parametry pass state between calls: GetReadCodeInfo stores the last scanned
 * code, and the list queries read the last document name or code and write back the list index
 * where it was found. Bulk imports run through InsertDocumentsList, which gives each document its
 * own transaction.
 */
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Util;
using TalroRo.Abstractions.DbAbstraction;
using TalroRo.Models.Documents;
using TalroRo.Models.Enums;
using TalroRo.Models.StockItems;
using SoldaVo.Configuration;
using SoldaVo.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoldaVo.Services.LocalDB
{
    public class SQLiteHelper : SQLiteOpenHelper
    {              
        /// <summary>
        /// Name of the database file under the app's database directory. Changing it makes the
        /// helper create a new, empty file through OnCreate.
        /// </summary>
        private const string APP_DATABASENAME = "JMobileInwDatabase3.5v4.db";
        /// <summary>
        /// Schema version handed to SQLiteOpenHelper. OnUpgrade runs only if this number is raised
        /// above the one stored in an existing file, so schema changes for old files are applied by
        /// Update.
        /// </summary>
        private const int APP_DATABASE_VERSION = 1;

        /// <summary>
        /// No cursor factory is passed. The file is opened only on the first ReadableDatabase or
        /// WritableDatabase access, and OnCreate runs at that point if the file does not exist yet.
        /// </summary>
        public SQLiteHelper(Context ctx) : base(ctx, APP_DATABASENAME, null, APP_DATABASE_VERSION)
        {
        }
        /// <summary>
        /// Called by SQLiteOpenHelper only when the database file is first created. Tables added
        /// here do not reach devices that already have the file.
        /// </summary>
        public override void OnCreate(SQLiteDatabase db)
        {
            // All statements share one try with an empty catch. If one statement throws, the
            // statements after it are skipped and no error surfaces. Only DocTable1 uses IF NOT
            // EXISTS.
            try
            {
                // DocOpis is NOT NULL UNIQUE, so inserting or renaming to a name that already
                // exists fails. CreatedAt fills itself from its default. DocDoEksportu is the
                // column Update adds to files that lack it.
                db.ExecSQL("CREATE TABLE IF NOT EXISTS DocTable1(\r\n" +
                "                            DocId INTEGER PRIMARY KEY AUTOINCREMENT,\r\n" +
                "                            DocOpis NVARCHAR(100) NOT NULL UNIQUE,\r\n" +
                "                            DocIlosc FLOAT(8),\r\n" +
                "                            DocTyp NVARCHAR(10),\r\n" +
                "                            DocIloscZad FLOAT(8),\r\n" +
                "                            DocDoEksportu BOOL,\r\n" +
                "                            CreatedAt TIMESTAMP DEFAULT CURRENT_TIMESTAMP NOT NULL)");
                // Table2Id is the row key. DocId1 ties a row to DocTable1.DocId only through the
                // joins in this class; no foreign key is declared. Id1 holds the per-document
                // counter handed out by GetLastDocOperationId.
                db.ExecSQL("CREATE TABLE [Table2] (\r\n" +
                "  [Id1] BIGINT(8), \r\n" +
                "  [KodKreskowy1] NVARCHAR(25), \r\n" +
                "  [Ilosc] FLOAT(8), \r\n" +
                "  [DocId1] BIGINT(8), \r\n" +
                "  [Table2Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, \r\n" +
                "  [IloscZad] FLOAT(8))");
                // One row per KodKreskowy, stored WITHOUT ROWID. ClearProductTable recreates this
                // exact schema, so any column change has to be made in both places.
                db.ExecSQL("CREATE TABLE Table1(\r\n" +
                "  KodKreskowy NVARCHAR(25) NOT NULL, \r\n" +
                "  Nazwa NVARCHAR(60), \r\n" +
                "  CenaPC FLOAT(8), \r\n" +
                "  CenaPC2 FLOAT(8), \r\n" +
                "  IloscPC FLOAT(8), \r\n" +
                "  Indeks NVARCHAR(40), \r\n" +
                "  Jednostka NVARCHAR(10), \r\n" +
                "  CenaZaJednostke NVARCHAR(14), \r\n" +
                "  Gramatura NVARCHAR(10), \r\n" +
                "  Dzielnik FLOAT(8), \r\n" +
                "  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID");
                // KodAlias is the key, so each alias maps to exactly one Kod.
                db.ExecSQL("CREATE TABLE [TowAlias] (\r\n" +
                "  [KodAlias] NVARCHAR(25) NOT NULL, \r\n" +
                "  [Kod] NVARCHAR(25) NOT NULL, \r\n" +
                "  CONSTRAINT [] PRIMARY KEY ([KodAlias]))");
                // Name/value rows. GetLastProductsUpdateTimeStemp and GetWeightBarcodeFormats read
                // them under fixed Parametr_Name keys.
                db.ExecSQL("CREATE TABLE [Table1Info] (\r\n" +
                "  [Parametr_Name] NVARCHAR(20), \r\n" +
                "  [Wartosc] NVARCHAR(5000), \r\n" +
                "  CONSTRAINT [] PRIMARY KEY ([Parametr_Name]))");
             }
            catch
            {                
            }
        }

        /// <summary>
        /// Because this method is empty, raising the version leaves every table and row as it is.
        /// The DocDoEksportu column is added by Update instead.
        /// </summary>
        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
            //nie można dawać "drop table" 
        }        
       
        /// <summary>
        /// Returns one entry per document, newest DocId first, with position counts and sums. A
        /// non-empty filter is bound as a LIKE parameter, so "abc" becomes "%abc%" and matches any
        /// DocOpis containing it.
        /// </summary>
        public IList<DocTable1> GetDocsAll(string filterDocOpis = null)
        {           
            int kolor = 0;
            bool flaga;
            string qTable3 = "";
            string[] args = null;
            // The value is reset before the query and set again at the end. It ends up holding the
            // list index of the row whose DocOpis equals Par06_last_docname, or 0 if no row
            // matches. It is an index into the returned list, not a DocId.
            Parametry.Par06_last_docid = 0;
            string tmp_last_docname = Parametry.Par06_last_docname;
            SQLiteDatabase db = this.ReadableDatabase;
            // The WHERE text sits between the JOIN and GROUP BY and ends with a space, so it keeps
            // GROUP BY separated. Without a filter, ")GROUP BY" is still valid SQL.
            if (!string.IsNullOrEmpty(filterDocOpis))
            { qTable3 = " where DocOpis like ? "; args = new string[] { "%" + filterDocOpis + "%" }; }
            // Result columns are 0 DocId, 1 DocOpis, 2 DocTyp, 3 DocDoEksportu, 4 position count,
            // 5 SUM(Ilosc), 6 SUM(IloscZad), 7 PozZ (rows where IloscZad equals Ilosc) and 8 PozN
            // (rows that differ or have no IloscZad). Because of the LEFT JOIN, a document with no
            // positions still appears, with count 0 and NULL sums.
            string sql= "select DocId, DocOpis, DocTyp, DocDoEksportu, count(DocId1) as DocIloscPoz, SUM(Ilosc) As DocIloscSztuk,\r\n" +
                 "SUM(IloscZad) As DocIloscZadSztuk, SUM(CASE WHEN IloscZad = Ilosc THEN 1 ELSE 0 END) AS PozZ,\r\n" +
                 "SUM(CASE WHEN IloscZad <> Ilosc OR IloscZad IS NULL THEN 1 ELSE 0 END) AS PozN\r\n" +
                 "from DocTable1\r\n" +
                 "LEFT JOIN Table2 ON(DocId = DocId1)" + qTable3 + "GROUP BY DocId, DocOpis, DocTyp ORDER BY DocId DESC";       
            ICursor cursor = db.RawQuery(sql, args);
            flaga =false;
            int ilosc_pozycji = -1;
            int new_last_docname_position = 0; 
            List<DataStructures.DocTable1> all = new List<DataStructures.DocTable1>();
            while (cursor.MoveToNext())
            {
                // The counter starts at -1, so the first row gets index 0, which matches its place
                // in the returned list.
                ilosc_pozycji++;
                // DocOpis is unique, so at most one row can match the remembered name.
                if (cursor.GetString(1)== tmp_last_docname) { 
                    new_last_docname_position = ilosc_pozycji;
                }

                if (cursor.GetInt(3) == 0) { flaga = false; }
                else { flaga = true; }

                // Kolor is 0 when no position of the document has an IloscZad. It is 1 when PozN
                // is 0, meaning every position matches, and 2 otherwise. Example: IloscZad 5,2,1
                // against Ilosc 5,2,0 gives PozN 1, so Kolor is 2.
                if (cursor.IsNull(6)) { kolor = 0; }
                else {
                    
                        if (cursor.GetInt(8) == 0) { kolor = 1; }
                        else { kolor = 2; }
                }
                // Column 6 (the IloscZad sum) goes to DocIleZadanychSztuk and column 5 (the Ilosc
                // sum) goes to DocIleSpisanychSztuk.
                all.Add(new DocTable1()
                {
                    DocId = cursor.GetInt(0),
                    DocName = cursor.GetString(1),
                    DocType = cursor.GetString(2),
                    DocDoEksportu = flaga,
                    DocIleRekordow = cursor.GetInt(4),
                    DocIleZadanychSztuk = cursor.GetFloat(6),
                    DocIleSpisanychSztuk = cursor.GetFloat(5),
                    Kolor = kolor
                });
            }
            cursor.Close();
            // Closing the database here means the next ReadableDatabase or WritableDatabase access
            // opens the connection again.
            db.Close();
            // Written only after the whole cursor has been read, so callers see the final matching
            // index.
            Parametry.Par06_last_docid = new_last_docname_position;
            return all;
        }
        /// <summary>
        /// Schema fix-up for files whose DocTable1 has exactly five columns: it adds DocDoEksportu
        /// with a default. A table created by the current OnCreate has seven columns, so nothing
        /// happens for it. The column count comes from the query shape, so the check works even on
        /// an empty table. Any error is swallowed. GetDocCount calls this method.
        /// </summary>
        public void Update()
        {
            try
            {
                SQLiteDatabase db = this.ReadableDatabase;
                string sql = "select * from DocTable1 ORDER BY DocId DESC LIMIT 1";
                ICursor cursorTable1 = db.RawQuery(sql, null);
                if (cursorTable1.ColumnCount == 5) { 
                    SQLiteDatabase dbw = this.WritableDatabase;
                    dbw.ExecSQL("alter table DocTable1 add column DocDoEksportu BOOL default false");
                    dbw.Close();
                }
                cursorTable1.Close();
                db.Close();
            }
            catch
            {               
            }
        }
        /// <summary>
        /// Returns the stored info_last_product value, or "?" when the key is missing or its value
        /// is NULL. SQLite matches table names case-insensitively, so Table1info reaches
        /// Table1Info.
        /// </summary>
        public string GetLastProductsUpdateTimeStemp() {
            string timestemp = "?";
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "select Wartosc from Table1info where Parametr_Name = 'info_last_product'";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst() && !cursor.IsNull(0))
                { timestemp = cursor.GetString(0); }
                cursor.Close();
            }
            return timestemp;
        }    
        /// <summary>
        /// Same lookup as the method above, for the info_weight_formats key. The default is again
        /// "?".
        /// </summary>
        public string GetWeightBarcodeFormats()
        {
            string pattern = "?";
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "select Wartosc from Table1info where Parametr_Name = 'info_weight_formats'";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst() && !cursor.IsNull(0))
                { pattern = cursor.GetString(0); }
                cursor.Close();
            }
            return pattern;
        }


        /// <summary>
        /// Runs Update first, so the schema fix-up happens whenever the document count is
        /// requested. Returns the DocTable1 row count as text, or "0" when no cursor comes back.
        /// </summary>
        public string GetDocCount()
        {
            Update();
            string count = "0";
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "select count () from DocTable1";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                { count = cursor.GetInt(0).ToString(); }
                cursor.Close();
            }
            return count;
        }

        /// <summary>
        /// Row count of Table1 as text, with the same "0" default.
        /// </summary>
        public string GetTowaryCount()
        {
            string count = "0";
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "select count () from Table1";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                { count = cursor.GetInt(0).ToString(); }
                cursor.Close();
            }
            return count;
        }
        /// <summary>
        /// Runs the caller's SQL text as given, with no bound arguments, and returns the first
        /// column of the first row as a string. Returns "?" when the query yields no row.
        /// </summary>
        public string GetSQLiteUniversal(string sql)
        {
            string value = "?";
            SQLiteDatabase db = this.ReadableDatabase;
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                { value = cursor.GetString(0); }
                cursor.Close();
            }
            return value;
        }

        /// <summary>
        /// Same aggregation as GetDocsAll, limited to one DocId, so the list has at most one entry.
        /// DocDoEksportu is not selected, which shifts every index down by one: 3 count, 4 Ilosc
        /// sum, 5 IloscZad sum, 7 PozN. Parametry is not touched here.
        /// </summary>
        public IList<DataStructures.DocTable1> GetDocById(int doc_id)
        {          
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "select DocId, DocOpis, DocTyp, count(DocId1) as DocIloscPoz, SUM(Ilosc) As DocIloscSztuk,\r\n" +
                 "SUM(IloscZad) As DocIloscZadSztuk, SUM(CASE WHEN IloscZad = Ilosc THEN 1 ELSE 0 END) AS PozZ,\r\n" +
                 "SUM(CASE WHEN IloscZad <> Ilosc OR IloscZad IS NULL THEN 1 ELSE 0 END) AS PozN\r\n" +
                 "from DocTable1\r\n" +
                 "LEFT JOIN Table2 ON(DocId = DocId1)\r\n" +
                 "WHERE DocId = " + doc_id.ToString() +  " GROUP BY DocId, DocOpis, DocTyp ORDER BY DocId DESC";
            ICursor cursor = db.RawQuery(sql, null);
            int kolor = 0;
            List<DataStructures.DocTable1> all = new List<DataStructures.DocTable1>();
            while (cursor.MoveToNext())
            {
                if (cursor.IsNull(5)) { kolor = 0; }
                else {                   
                    if (cursor.GetInt(7) == 0) { kolor = 1; }
                    else { kolor = 2; }
                }
                all.Add(new DocTable1()
                {
                    DocId = cursor.GetInt(0),
                    DocName = cursor.GetString(1),
                    DocType = cursor.GetString(2),
                    DocIleRekordow = cursor.GetInt(3),
                    DocIleZadanychSztuk = cursor.GetFloat(5),
                    DocIleSpisanychSztuk = cursor.GetFloat(4),
                    Kolor = kolor
                });
            }
            cursor.Close();
            db.Close();
            return all;
        }
        /// <summary>
        /// Lists the positions of one document. One of four queries is chosen from two inputs:
        /// whether szukany is empty and whether Par02_grupuj is set. Par03_tylkoniezgodne can
        /// narrow the rows further, and Par07_sortujpoodczycie can sort them. The list index of the
        /// last scanned code is stored in Par06_last_docposition.
        /// </summary>
        public IList<DataStructures.Table_ReadDocPositionInfo> GetAllDocPos(int doc_id, string szukany)
        {
            Parametry.Par06_last_docposition = 0;
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "";
            int nr_query = 0;
            string strWhereFilter = "";
            string strOrderby = "";
            string[] args = null;
            
            
            // A null szukany is not equal to "", so it takes a search branch. Its pattern becomes
            // "%%", which matches any row whose code or name is not NULL. The Id1 ordering applies
            // only to the ungrouped queries. NULL Id1 counts as 0, so rows without an Id1 sort
            // last.
            if (szukany == "" && Parametry.Par02_grupuj==false)
            { nr_query = 0; if (Parametry.Par07_sortujpoodczycie) { strOrderby = " order by case when Id1 is null then 0 else Id1 end DESC"; } }
            else if (szukany != "" && Parametry.Par02_grupuj == false)
            { nr_query = 1; if (Parametry.Par07_sortujpoodczycie) { strOrderby = " order by case when Id1 is null then 0 else Id1 end DESC"; } }
            else if (szukany == "" && Parametry.Par02_grupuj == true)
            { nr_query = 2; }
            else if (szukany != "" && Parametry.Par02_grupuj == true)
            { nr_query = 3; }

            // Keeps only rows whose Ilosc differs from IloscZad or that have no IloscZad. It is
            // appended after the DocId1 condition and any search condition, hence the leading And.
            if (Parametry.Par03_tylkoniezgodne == true)
            {
                strWhereFilter = " And ((Ilosc <> IloscZad) or (IloscZad is null))";
            }
            if (nr_query == 0)
            { sql = "select IloscZad, Ilosc, KodKreskowy1, Nazwa, Indeks from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                    + doc_id.ToString() + strWhereFilter + strOrderby; }
            // Both ? markers take the same pattern, so a row matches when either its code or its
            // product name contains the search text.
            if (nr_query == 1)
            { sql = "select IloscZad, Ilosc, KodKreskowy1, Nazwa, Indeks from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                         + doc_id.ToString() + " and ( KodKreskowy1 like ? or Nazwa like ? )" + strWhereFilter + strOrderby;
              args = new string[] { "%" + szukany + "%", "%" + szukany + "%" }; }
            // Drops the last four characters of each code and sums the quantities per shortened
            // code and name. Example: ABCD1111 with Ilosc 2 and ABCD2222 with Ilosc 3 become one
            // row ABCD with Ilosc 5. A code of four or fewer characters gives an empty key.
            if (nr_query == 2)
            { sql = "select SUM(IloscZad) As IloscZad, SUM(Ilosc) As Ilosc, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS KodKreskowy1, Nazwa, Indeks, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS AGroup from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                        + doc_id.ToString() + strWhereFilter + " Group By AGroup, Nazwa"; }
            if (nr_query == 3)
            { sql = "select SUM(IloscZad) As IloscZad, SUM(Ilosc) As Ilosc, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS KodKreskowy1, Nazwa, Indeks, SUBSTR(KodKreskowy1, 1, LENGTH(KodKreskowy1) - 4) AS AGroup from Table2 LEFT JOIN Table1 ON (KodKreskowy1 = KodKreskowy) where DocId1 = "
                    + doc_id.ToString() + " and ( KodKreskowy1 like ? or Nazwa like ? )" + strWhereFilter + " Group By AGroup, Nazwa";
              args = new string[] { "%" + szukany + "%", "%" + szukany + "%" }; }

            ICursor cursor = db.RawQuery(sql, args);
            List<DataStructures.Table_ReadDocPositionInfo> all = new List<DataStructures.Table_ReadDocPositionInfo>();
            string tmp_naz = "";
            string tmp_last_kod = Parametry.Par06_last_kod;
            int kolor = 0;
            int ilosc_pozycji = -1;
            // 0-szarybialy, 1-zielony, 2-zolty, 3-czerwony
            int new_last_kod_position = 0;
            while (cursor.MoveToNext())
            {
                ilosc_pozycji++;
                // Compares against column 2, which holds the full code in the ungrouped queries
                // and the shortened code in the grouped ones.
                if (cursor.GetString(2) == tmp_last_kod) { new_last_kod_position = ilosc_pozycji; }
                // A NULL name means no Table1 row matched the code, so placeholder text is shown
                // instead.
                if (cursor.IsNull(3)) 
                { tmp_naz = "? Brak towaru w bazie."; }
                else { tmp_naz = cursor.GetString(3); }

                // Kolor is 0 with no IloscZad, 1 when the quantities are equal, 2 when IloscZad is
                // larger and 3 when Ilosc is larger. Example: IloscZad 5 and Ilosc 3 give Kolor 2
                // and IloscRoznica 3 - 5 = -2.
                if (cursor.IsNull(0))  { kolor = 0; }
                else
                {
                    if (cursor.GetFloat(0) == cursor.GetFloat(1)) { kolor = 1; }
                    else if (cursor.GetFloat(0) > cursor.GetFloat(1)) { kolor = 2; }
                    else { kolor = 3; }
                }
                all.Add(new Table_ReadDocPositionInfo()
                {
                    IloscZadana = cursor.GetFloat(0),
                    IloscSpisana = cursor.GetFloat(1),
                    IloscRoznica = cursor.GetFloat(1) - cursor.GetFloat(0),
                    KodKreskowy = cursor.GetString(2),
                    Nazwa = tmp_naz,
                    Indeks = cursor.GetString(4),
                    Kolor = kolor
                });
            }
            cursor.Close();
            db.Close();
            Parametry.Par06_last_docposition = new_last_kod_position;
            return all;
        }
        /// <summary>
        /// Looks up one product by exact KodKreskowy. KodKreskowy is the primary key, so the cursor
        /// holds at most one row. Kolor stays 0 on every path. When nothing is found, one
        /// placeholder entry is still returned, so callers always get exactly one element.
        /// </summary>
        public IList<DataStructures.Table_ReadCodeInfoSimple> GetReadCodeInfoSimple(string szukany_kod, int doc_id, string komunikat)
        {
            SQLiteDatabase db = this.ReadableDatabase;
            int kolor = 0;

            string sql = "select KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC, Indeks, Jednostka, Dzielnik, CenaZaJednostke, Gramatura from TABLE1 WHERE KodKreskowy = ?";

            ICursor cursor = db.RawQuery(sql, new string[] { szukany_kod });

            // 0-szarybialy, 1-zielony, 2-zolty, 3-czerwony
            
            List<DataStructures.Table_ReadCodeInfoSimple> all = new List<DataStructures.Table_ReadCodeInfoSimple>();
            string tmp_naz = "";
            string tmp_kod = "";
            string tmp_indeks = "";

            while (cursor.MoveToNext())
            {
                if (cursor.IsNull(0)) 
                { tmp_kod = szukany_kod; }
                else { tmp_kod=cursor.GetString(0); }

                // The placeholder name is used only for a non-empty code. Otherwise the NULL name
                // is read as is.
                if (cursor.IsNull(1) && tmp_kod != "")
                { tmp_naz = "? Brak towaru w bazie."; }
                else { tmp_naz = cursor.GetString(1); }

                // When Indeks is NULL, tmp_indeks keeps its earlier value, which is "" for the
                // single possible row.
                if (!cursor.IsNull(5))
                { tmp_indeks = cursor.GetString(5); }

                all.Add(new Table_ReadCodeInfoSimple()
                {
                    KodKreskowy = tmp_kod,
                    Nazwa = tmp_naz,
                    CenaPC = cursor.GetFloat(2),
                    CenaPC2 = cursor.GetFloat(3),
                    IloscPC = cursor.GetFloat(4),
                    Indeks = tmp_indeks,
                    Jednostka = cursor.GetString(6),
                    Dzielnik = cursor.GetFloat(7),
                    CenaZaJednostke = cursor.GetString(8),
                    Gramatura = cursor.GetString(9),
                    Komunikat = komunikat,
                    Kolor = kolor
                });
            }
            cursor.Close();
            db.Close();
            // Fallback entry: a non-empty code gets the missing-product text, and an empty code
            // gets an empty name. No price or stock fields are set.
            if (all.Count == 0)
            {
                if (szukany_kod != "")
                {
                    all.Add(new Table_ReadCodeInfoSimple()
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = "? Brak towaru w bazie.",
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }
                else
                {
                    all.Add(new Table_ReadCodeInfoSimple()
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = "",
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });     
                }
            }
            return all;
        }
        /// <summary>
        /// Reports a scanned code in the context of one document. It returns the product data, the
        /// Ilosc and IloscZad stored for that exact code, and the Ilosc total over every code in
        /// the document that shares all but the last four characters.
        /// </summary>
        public IList<DataStructures.Table_ReadCodeInfo> GetReadCodeInfo(string szukany_kod, int doc_id, string komunikat)
        {
            SQLiteDatabase db = this.ReadableDatabase;
            
            // wyciecie cypr -- nie sadze by cypr bral udzial w zliczaniu ilosci !!!
            string tmp_szukany_kod = "";
            // Builds the prefix used for group matching. Example: "12345678" becomes "1234" and is
            // bound as "1234%". A code of four or fewer characters is used whole.
            if (szukany_kod.Length > 4)
            { tmp_szukany_kod = szukany_kod.Substring(0, szukany_kod.Length - 4); }
            else { tmp_szukany_kod = szukany_kod; }

            // The query starts from the DocTable1 row. It joins the document's Table2 rows whose
            // code starts with the prefix, then joins Table1 on the exact code. Columns are 0
            // KodKreskowy, 1 Nazwa, 2 CenaPC, 3 CenaPC2, 4 IloscPC, 5 Indeks, 6 exact-code Ilosc,
            // 7 exact-code IloscZad, 8 SKANGR (prefix-group Ilosc), 9 CenaZaJednostke and 10
            // Jednostka. As an aggregate without GROUP BY, it yields a single row.
            string sql = "select KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC, Indeks, SUM(CASE WHEN KodKreskowy1 = ? THEN Ilosc ELSE NULL END) as Ilosc, SUM(CASE WHEN KodKreskowy1 = ? THEN IloscZad ELSE NULL END) as IloscZad, SUM(Ilosc) AS SKANGR, CenaZaJednostke, Jednostka "
                         + "from DocTable1 LEFT JOIN Table2 ON (KodKreskowy1 like ? and DocId1 = " + doc_id.ToString() + ") LEFT JOIN TABLE1 ON (KodKreskowy = ?) where DocId = " + doc_id.ToString();
            // The arguments follow the order of the ? markers: exact code, exact code, prefix
            // pattern, exact code.
            ICursor cursor = db.RawQuery(sql, new string[] { szukany_kod, szukany_kod, tmp_szukany_kod + "%", szukany_kod });
            int kolor = 0;
            List<DataStructures.Table_ReadCodeInfo> all = new List<DataStructures.Table_ReadCodeInfo>();
            string tmp_naz = "";
            string tmp_kod = "";
            string tmp_indeks = "";
            string tmp_ilosc_spisana = "";
            string tmp_ilosc_zadana = "";
            string tmp_ilosc_spisana_grupa = "";
            string tmp_cena_za_jednostke = "";
            string tmp_jednostka = "";
            float? tmp_cena_pc = null;
            float? tmp_cena_pc2 = null;
            float? tmp_ilosc_pc = null;
            while (cursor.MoveToNext())
            {
                if (cursor.IsNull(0)) { tmp_kod = szukany_kod; }
                else { tmp_kod = cursor.GetString(0); }
                if (cursor.IsNull(1) && tmp_kod != "")
                { tmp_naz = "? Brak towaru w bazie."; }
                else { tmp_naz = cursor.GetString(1); }

                if (!cursor.IsNull(5)) { tmp_indeks = cursor.GetString(5); }
                // Quantities are turned into text with ToString, so their format follows the
                // current culture.
                if (!cursor.IsNull(6)) { tmp_ilosc_spisana = cursor.GetFloat(6).ToString(); }
                // Kolor is set only when both exact-code sums exist: 1 when equal, 2 when IloscZad
                // is larger and 3 when Ilosc is larger. Otherwise it is 0. Example: IloscZad 4 and
                // Ilosc 6 give 3.
                if (!cursor.IsNull(7)) { tmp_ilosc_zadana = cursor.GetFloat(7).ToString();
                    if (!cursor.IsNull(6))
                    {
                        if (cursor.GetFloat(6) == cursor.GetFloat(7)) { kolor = 1; }
                        else if (cursor.GetFloat(7) > cursor.GetFloat(6)) { kolor = 2; }
                        else { kolor = 3; }
                    }
                    else { kolor = 0; }
                }
                else { kolor = 0;  }
                // Example: rows ABCD1111 with Ilosc 2 and ABCD2222 with Ilosc 3 give SKANGR 5 when
                // ABCD1111 is scanned, while column 6 gives 2.
                if (!cursor.IsNull(8)) { tmp_ilosc_spisana_grupa = cursor.GetFloat(8).ToString(); }
                if (!cursor.IsNull(2)) { tmp_cena_pc = cursor.GetFloat(2); }
                if (!cursor.IsNull(3)) { tmp_cena_pc2 = cursor.GetFloat(3); }
                if (!cursor.IsNull(4)) { tmp_ilosc_pc = cursor.GetFloat(4); }
                if (!cursor.IsNull(9)) { tmp_cena_za_jednostke = cursor.GetString(9); }
                if (!cursor.IsNull(10)) { tmp_jednostka = cursor.GetString(10); }

                all.Add(new Table_ReadCodeInfo()
                {
                    KodKreskowy = tmp_kod,
                    Nazwa = tmp_naz,
                    CenaPC = tmp_cena_pc,
                    CenaPC2 = tmp_cena_pc2,
                    IloscPC = tmp_ilosc_pc,
                    Indeks = tmp_indeks,
                    CenaZaJednostke = tmp_cena_za_jednostke,
                    Jednostka = tmp_jednostka,
                    IloscSpisana = tmp_ilosc_spisana,
                    IloscZadana = tmp_ilosc_zadana,
                    IloscSpisanaGrupa = tmp_ilosc_spisana_grupa,
                    Komunikat = komunikat,
                    Kolor = kolor
                });
            }
            cursor.Close();
            db.Close();
            // Remembers this code. GetAllDocPos later compares it with each row to find the list
            // position stored in Par06_last_docposition.
            Parametry.Par06_last_kod = szukany_kod;
            // Fallback for an empty cursor. Its name text differs from the one used in
            // GetReadCodeInfoSimple.
            if (all.Count == 0) {
                if (szukany_kod != "")
                {
                    all.Add(new Table_ReadCodeInfo()
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = "Nie znaleziono kodu w bazie",
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }
                else {
                    all.Add(new Table_ReadCodeInfo()
                    {
                        KodKreskowy = szukany_kod,
                        Nazwa = "",
                        CenaPC = null,
                        CenaPC2 = null,
                        IloscPC = null,
                        Indeks = "",
                        Komunikat = komunikat,
                        Kolor = kolor
                    });
                }               
            }
            return all;
        }
        /// <summary>
        /// Inserts only DocOpis and DocTyp, and returns the new row id cast to int. Insert returns
        /// -1 on failure, for example when DocOpis already exists, given the UNIQUE constraint.
        /// </summary>
        public int AddNewDoc(DocTable1 documentHeader)
        {
            SQLiteDatabase db = this.WritableDatabase;
            ContentValues row = new ContentValues();
            row.Put("DocOpis", documentHeader.DocName);
            row.Put("DocTyp", documentHeader.DocType);
            return (int)db.Insert("DocTable1", null, row);
        } 

        /// <summary>
        /// Selects products from Table1 through three optional filters. Each filter compares the
        /// part before the first '#' of Indeks, Jednostka or CenaZaJednostke with DocPerson,
        /// DocDepartment or DocLocation, and the whole value is used when it has no '#'. Example:
        /// Indeks "A12#x" compares as "A12". An empty filter value matches every row.
        /// </summary>
        public IList<Table_ReadCodeInfoSimple> GetProductsEwidST(DocTable1ForEwidST docHeaderEwidST) 
        {           
            SQLiteDatabase db = this.ReadableDatabase;

            string sql = "select KodKreskowy, IloscPC, Indeks from Table1\r\n" +
                        "where \r\n" +
                        "(case instr (Indeks,'#')\r\n" +
                        "  when 0 then Indeks\r\n" +
                        "  else substr(Indeks,1, instr (Indeks,'#')-1) \r\n" +
                        "end = ?\r\n" +
                        "or ? =''\r\n" +
                        ")\r\n" +
                        "and \r\n" +
                        "(case instr (Jednostka,'#')\r\n" +
                        "  when 0 then Jednostka\r\n" +
                        "  else substr(Jednostka,1, instr (Jednostka,'#')-1) \r\n" +
                        "end = ?\r\n" +
                        "or ? =''\r\n" +
                        ")\r\n" +
                        "and \r\n" +
                        "(case instr (CenaZaJednostke,'#')\r\n" +
                        "  when 0 then CenaZaJednostke\r\n" +
                        "  else substr(CenaZaJednostke,1, instr (CenaZaJednostke,'#')-1) \r\n" +
                        "end = ?\r\n" +
                        "or ? =''\r\n" +
                        ")";

            // Each filter value is bound twice: once for the comparison and once for the
            // empty-string test.
            ICursor cursor = db.RawQuery(sql, new string[] { docHeaderEwidST.DocPerson, docHeaderEwidST.DocPerson, docHeaderEwidST.DocDepartment, docHeaderEwidST.DocDepartment, docHeaderEwidST.DocLocation, docHeaderEwidST.DocLocation });
            List<DataStructures.Table_ReadCodeInfoSimple> all = new List<DataStructures.Table_ReadCodeInfoSimple>();
            

            while (cursor.MoveToNext())
            {   
                // Only KodKreskowy and IloscPC are filled, which are the two fields
                // AddNewDocPosEwidST reads.
                all.Add(new Table_ReadCodeInfoSimple()
                {
                    KodKreskowy = cursor.GetString(0),                    
                    IloscPC = cursor.GetFloat(1)                    
                });
            }
            cursor.Close();
            db.Close();
            
            return all;
        }
        /// <summary>
        /// Adds one position with the next Id1 counter for its document and the given Ilosc.
        /// IloscZad is left NULL.
        /// </summary>
        public void AddNewDocPos(Table2 pozycja)
        {
            // The counter is read first. GetLastDocOperationId closes the database, and the
            // WritableDatabase access below opens it again.
            int tmp_id1 = GetLastDocOperationId(pozycja.DocId1);
            SQLiteDatabase db = this.WritableDatabase;
            ContentValues row = new ContentValues();
            row.Put("Id1", tmp_id1);
            row.Put("DocId1", pozycja.DocId1);
            row.Put("KodKreskowy1", pozycja.KodKreskowy1);
            row.Put("Ilosc", Convert.ToDouble(pozycja.Ilosc));
            db.Insert("Table2", null, row);            
        }

        /// <summary>
        /// Adds a position whose IloscZad comes from IloscPC, with Ilosc set to 0 and no Id1. Under
        /// the Id1 ordering in GetAllDocPos, these rows therefore sort last.
        /// </summary>
        public void AddNewDocPosEwidST(Table_ReadCodeInfoSimple pozycja, int docId)
        {
            SQLiteDatabase db = this.WritableDatabase;
            ContentValues row = new ContentValues();
            row.Put("DocId1", docId);
            row.Put("KodKreskowy1", pozycja.KodKreskowy);
            row.Put("IloscZad", Convert.ToDouble(pozycja.IloscPC));
            row.Put("Ilosc", Convert.ToDouble(0));
            db.Insert("Table2", null, row);
        }

        /// <summary>
        /// Returns the highest Id1 in the document plus one. A document with no positions gets 1.
        /// Example: Id1 values 1, 2 and 5 give 6.
        /// </summary>
        private int GetLastDocOperationId(int docid)
        {
            int id_operacji = 0;
            SQLiteDatabase db = this.ReadableDatabase;
            string sql = "select Id1 from Table2 where DocId1 = " + docid.ToString() + " ORDER BY Id1 DESC LIMIT 1";
            ICursor cursor = db.RawQuery(sql, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                { id_operacji = cursor.GetInt(0); }
                cursor.Close();
            }
            id_operacji = id_operacji + 1;
            db.Close();
            return id_operacji;
        }

        /// <summary>
        /// Sets Ilosc and gives the next Id1 to every Table2 row of the document with that code.
        /// Under Par07_sortujpoodczycie the updated position therefore moves to the top. Always
        /// returns "".
        /// </summary>
        public string UpdateDocPos_Simple(DataStructures.Table2 parametry)
        {
            string retval = "";
            if (parametry == null)
            { return retval; }
            string zmiana_ilosci;
            string zmiana_id;
            int tmp_id = GetLastDocOperationId(parametry.DocId1);
            SQLiteDatabase db = this.WritableDatabase;
            zmiana_id = tmp_id.ToString();
            // The quantity is spliced into the SQL text, so a decimal comma is turned into a
            // point. Example: "2,5" becomes "2.5".
            zmiana_ilosci = parametry.Ilosc.ToString().Replace(",", ".");
            string sql = "Update Table2 Set Ilosc = " + zmiana_ilosci + ", Id1 = " + zmiana_id + " Where DocId1 = " + parametry.DocId1.ToString() + " And KodKreskowy1 = ?";
            db.ExecSQL(sql, new Java.Lang.Object[] { parametry.KodKreskowy1 ?? "" });
            return retval;
        }
        /// <summary>
        /// Returns "" on success. If ExecSQL throws, it returns a message naming the document.
        /// </summary>
        public string UpdateDocType_Simple(DataStructures.DocTable1 parametry)
        {
            string retval = "";
            if (parametry == null)
            { return retval; }
            string zmiana_typu;
            string zmiana_id;
            SQLiteDatabase db = this.WritableDatabase;
            zmiana_typu = parametry.DocType ?? "";
            zmiana_id = parametry.DocId.ToString();
            string sql = "Update DocTable1 Set DocTyp = ? Where DocId = " + zmiana_id;
            try
            {
                db.ExecSQL(sql, new Java.Lang.Object[] { zmiana_typu });
            }
            catch
            {
                retval = "Wystąpił błąd. Nie zmieniono typu dokumentu: " + parametry.DocName;
            }                      
            return retval;
        }
        /// <summary>
        /// DocDoEksportu is written as the literal 1 or 0, the same values GetDocsAll reads back
        /// with GetInt.
        /// </summary>
        public string UpdateDocDoEksportu_Simple(DataStructures.DocTable1 parametry)
        {
            string retval = "";
            if (parametry == null)
            { return retval; }
            string zmiana_eksportu;
            string zmiana_id;
            SQLiteDatabase db = this.WritableDatabase;

            if (parametry.DocDoEksportu==true) { zmiana_eksportu = "1"; }
            else { zmiana_eksportu = "0"; }

            zmiana_id = parametry.DocId.ToString();
            string sql = "Update DocTable1 Set DocDoEksportu = " + zmiana_eksportu + " Where DocId = " + zmiana_id;
            try
            {
                db.ExecSQL(sql);
            }
            catch
            {
                retval = "Wystąpił błąd. Nie zmieniono parametru eksport: " + parametry.DocName;
            }
            return retval;
        }


        /// <summary>
        /// Renaming to a DocOpis that another document already has breaks the UNIQUE constraint.
        /// The exception is caught, and the message is returned instead of "".
        /// </summary>
        public string UpdateDocName_Simple(DataStructures.DocTable1 parametry)
        {
            string retval = "";
            if (parametry == null)
            { return retval; }
            string zmiana_tytul;
            string zmiana_id;
            SQLiteDatabase db = this.WritableDatabase;
            zmiana_tytul = parametry.DocName ?? "";
            zmiana_id = parametry.DocId.ToString();
            string sql = "Update DocTable1 Set DocOpis = ? Where DocId = " + zmiana_id;
            try { db.ExecSQL(sql, new Java.Lang.Object[] { zmiana_tytul }); } catch (Exception) {
                retval = "Wystąpił błąd. Nie zmieniono nazwy: " + parametry.DocName;
           }
            return retval;
        }
        /// <summary>
        /// Returns an open cursor from ReadableDatabase. The caller owns it and has to close it.
        /// </summary>
        public ICursor getTable2PosByDocIdAndKodKreskowy(int id, string Kod)
        {
            return ReadableDatabase.RawQuery("select * from Table2 where DocId1=" + id + " and KodKreskowy1 = ?", new string[] { Kod ?? "" }); 
        }
        /// <summary>
        /// Removes every Table2 row of the document with that code, so duplicate rows for the same
        /// code all go.
        /// </summary>
        public void DeleteDocPos(int docid, string Kod)
        {
            SQLiteDatabase db = this.WritableDatabase;
            string sql = "Delete from Table2 where DocId1 = " + docid.ToString() + " and KodKreskowy1 = ?";
            db.ExecSQL(sql, new Java.Lang.Object[] { Kod ?? "" });
        }
        /// <summary>
        /// Deletes the header and then its positions as two separate statements with no
        /// transaction.
        /// </summary>
        public void DeleteDoc(int docid)
        {            
            SQLiteDatabase db = this.WritableDatabase;
            string sql = "Delete from DocTable1 where DocId = " + docid.ToString();
            db.ExecSQL(sql);
            string sql2 = "Delete from Table2 where DocId1 = " + docid.ToString();
            db.ExecSQL(sql2);
        }
        
        /// <summary>
        /// Logs the prepared values and returns the result of Insert converted to int. Insert
        /// reports -1 on failure.
        /// </summary>
        public int InsertStockItem(StockItem stockItem)
        {
            var values = PrepareValuesForStockItemInsert(stockItem);
            Log.Debug("DB_STOCK_INSERT_TAG", "Product record values: " + values.ToString());
            return Convert.ToInt32(WritableDatabase.Insert(StockItemDbAbstraction.DbTable, null, values));
        }

        /// <summary>
        /// Replace deletes any existing row that conflicts on a unique key and then inserts the new
        /// values.
        /// </summary>
        public int ReplaceOrInsertStockItem(StockItem stockItem)
        {
            var values = PrepareValuesForStockItemInsert(stockItem);
            return Convert.ToInt32(WritableDatabase.Replace(StockItemDbAbstraction.DbTable, null, values));
        }

        /// <summary>
        /// Nullable numeric fields are written with PutNull when empty, so the column holds SQL
        /// NULL. Text fields are put directly.
        /// </summary>
        private static ContentValues PrepareValuesForStockItemInsert(StockItem stockItem)
        {
            ContentValues values = new ContentValues();
            values.Put(StockItemDbAbstraction.BarCode, stockItem.BarCode);
            values.Put(StockItemDbAbstraction.Name, stockItem.Name);

            if (stockItem.SellingPrice != null)
            {
                values.Put(StockItemDbAbstraction.SellingPrice, Convert.ToDouble(stockItem.SellingPrice));
            }
            else
            {
                values.PutNull(StockItemDbAbstraction.SellingPrice);
            }

            if (stockItem.PurchasePrice != null)
            {
                values.Put(StockItemDbAbstraction.PurchasePrice, Convert.ToDouble(stockItem.PurchasePrice));
            }
            else
            {
                values.PutNull(StockItemDbAbstraction.PurchasePrice);
            }

            if (stockItem.AmountInStock != null)
            {
                values.Put(StockItemDbAbstraction.AmountInStock, Convert.ToDouble(stockItem.AmountInStock));
            }
            else
            {
                values.PutNull(StockItemDbAbstraction.AmountInStock);
            }

            values.Put(StockItemDbAbstraction.Index, stockItem.Index);
            values.Put(StockItemDbAbstraction.Unit, stockItem.Unit);
            values.Put(StockItemDbAbstraction.UnitPrice, stockItem.UnitPrice);
            values.Put(StockItemDbAbstraction.Weight, stockItem.Weight);

            if (stockItem.Divider != null)
            {
                values.Put(StockItemDbAbstraction.Divider, Convert.ToDouble(stockItem.Divider));
            }
            else
            {
                values.PutNull(StockItemDbAbstraction.Divider);
            }

            return values;
        }

        /// <summary>
        /// Drops the stock item table and recreates Table1 with the same schema as OnCreate, which
        /// leaves the product table empty. The two statements are not wrapped in a transaction.
        /// </summary>
        public void ClearProductTable()
        {
            WritableDatabase.ExecSQL($"DROP TABLE IF EXISTS {StockItemDbAbstraction.DbTable}");
            WritableDatabase.ExecSQL("CREATE TABLE Table1(\r\n" +
                "  KodKreskowy NVARCHAR(25) NOT NULL, \r\n" +
                "  Nazwa NVARCHAR(60), \r\n" +
                "  CenaPC FLOAT(8), \r\n" +
                "  CenaPC2 FLOAT(8), \r\n" +
                "  IloscPC FLOAT(8), \r\n" +
                "  Indeks NVARCHAR(40), \r\n" +
                "  Jednostka NVARCHAR(10), \r\n" +
                "  CenaZaJednostke NVARCHAR(14), \r\n" +
                "  Gramatura NVARCHAR(10), \r\n" +
                "  Dzielnik FLOAT(8), \r\n" +
                "  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID");
        }

        /// <summary>
        /// Inserts settings values into database in parameters table.
        /// </summary>
        public StatusEnum ReplaceOrInsertSettings(Dictionary<string, string> settingsDictionary, bool enableProductInfoUpdate)
        {
            // Replaces keys one at a time with no transaction. The first exception returns
            // DbSettingsReplaceError, and any keys written before it stay. The info_last_product
            // key is written only when enableProductInfoUpdate is true and is skipped otherwise.
            // If WritableDatabase is null, nothing is written and Success is still returned.
            foreach (string key in settingsDictionary.Keys)
            {
                var values = new ContentValues(2);
                values.Put(ParamSettingsDbAbstraction.KeyColumnName, key);
                values.Put(ParamSettingsDbAbstraction.ValueColumnName, settingsDictionary.GetValueOrDefault(key));
                try
                {
                    if (key == "info_last_product")
                    {
                        if(enableProductInfoUpdate)
                            WritableDatabase?.Replace(ParamSettingsDbAbstraction.DbTable, String.Empty, values);
                        continue;
                    }

                    WritableDatabase?.Replace(ParamSettingsDbAbstraction.DbTable, String.Empty, values);
                }
                catch (Exception)
                {
                    return StatusEnum.DbSettingsReplaceError;
                }
            }

            return StatusEnum.Success;
        }

        /// <summary>
        /// Reads settings key and value pairs from database table.
        /// </summary>
        public Dictionary<string, string> ReadSettings()
        {
            // Rows come back ordered by key, and rows with a NULL key are skipped. Add would throw
            // if the same key appeared twice.
            var settings = new Dictionary<string, string>();
            var cursor = ReadableDatabase?.Query(ParamSettingsDbAbstraction.DbTable, 
                new[] {ParamSettingsDbAbstraction.KeyColumnName, ParamSettingsDbAbstraction.ValueColumnName}, 
                null, null, null, null, ParamSettingsDbAbstraction.KeyColumnName);
            while (cursor != null && cursor.MoveToNext())
            {
                var key = cursor.GetString(0);
                if (key != null)
                {
                    var value = cursor.GetString(1);
                    settings.Add(key, value);
                }
            }
            cursor?.Close();

            return settings;
        }

        /// <summary>
        /// Inserts document headers and all positions included in the document into database.
        /// </summary>
        /// <param name="documentsList">List of documents to add.</param>
        public Dictionary<string, StatusEnum> InsertDocumentsList(IEnumerable<InventoryDocument> documentsList)
        {
            if (documentsList == null) { throw new ArgumentNullException(nameof(documentsList));}
            var retDictionary = new Dictionary<string, StatusEnum>();

            // An empty sequence returns an empty dictionary before any transaction is opened.
            if (documentsList.ToList().Count == 0) { return retDictionary; }

            foreach (var document in documentsList)
            {
                // Each document gets its own transaction, so one failing document does not undo
                // the others. The finally block always ends the transaction, and it commits only
                // when SetTransactionSuccessful was reached.
                WritableDatabase.BeginTransaction();
                try
                {
                    var headerStatus = InsertDocumentHeader(document);

                    // If error has occured continue to next document. A second document with the
                    // name of one already in the list keeps that one's status.
                    if (headerStatus == -1L)
                    {
                        retDictionary.TryAdd(document.Name, StatusEnum.DbHeaderDocumentInsertError);
                        continue;
                    }

                    // The header insert returns the new DocId row id, and it is written as DocId1
                    // on every position.
                    var positionsStatus = InsertDocumentPositions(document.Positions, headerStatus);

                    // If a position insert fails, the transaction ends without success. That rolls
                    // back the header and the earlier positions, and no entry is added for the
                    // document.
                    if (positionsStatus == StatusEnum.Success)
                    {
                        WritableDatabase.SetTransactionSuccessful();
                        retDictionary.Add(document.Name, StatusEnum.Success);
                    }
                }
                finally
                {
                    WritableDatabase.EndTransaction();
                }
            }

            return retDictionary;
        }

        /// <summary>
        /// Inserts single document header into database table.
        /// </summary>
        /// <param name="document">Document to add to table.</param>
        private long InsertDocumentHeader(InventoryDocument document)
        {
            long insertResult;
            try
            {
                insertResult = WritableDatabase.Insert(InventoryDocDbAbstraction.DbTable, String.Empty,
                    PrepareValuesForDocumentInsert(document));
            }
            catch (Exception)
            {
                return -1L;
            }

            return insertResult;
        }
        /// <summary>
        /// Prepares values that will be inserted into inventory document table.
        /// </summary>
        /// <param name="document">Document to insert.</param>
        private ContentValues PrepareValuesForDocumentInsert(InventoryDocument document)
        {
            var values = new ContentValues();

            values.Put(InventoryDocDbAbstraction.DocOpis, document.Name);
            values.Put(InventoryDocDbAbstraction.DocTyp, document.DocumentType);

            return values;
        }

        /// <summary>
        /// Insert document positions to its list of positions.
        /// </summary>
        /// <param name="positions">Positions to insert.</param>
        /// <param name="documentId">Id of a doc they belong to.</param>
        private StatusEnum InsertDocumentPositions(List<InventoryPositionOnDocument> positions, long documentId)
        {
            foreach (InventoryPositionOnDocument position in positions)
            {
                var insertResult = InsertDocumentPosition(position, documentId);
                    
                if (insertResult == -1L)
                    return StatusEnum.DbPositionInsertError;
            }

            return StatusEnum.Success;
        }

        /// <summary>
        /// Insert single document position to it's table.
        /// </summary>
        /// <param name="position">Position to insert.</param>
        /// <param name="documentId">Id of the document the position belongs to.</param>
        private long InsertDocumentPosition(InventoryPositionOnDocument position, long documentId)
        {
            return WritableDatabase.Insert(InventoryDocDbAbstraction.PositionTable, String.Empty,
                PrepareValuesForDocumentPositionInsert(position, documentId));
        }

        /// <summary>
        /// Prepare values that will be inserted into inventory position table.
        /// </summary>
        /// <param name="position">Position to insert.</param>
        /// <param name="docId">Id of the document position belongs to.</param>
        private ContentValues PrepareValuesForDocumentPositionInsert(InventoryPositionOnDocument position, long docId)
        {
            var values = new ContentValues();

            values.Put(InventoryDocDbAbstraction.PosDocId1, docId);
            values.Put(InventoryDocDbAbstraction.PosKodKreskowy1, position.BarCode);

            if (position.Amount != null)
            {
                values.Put(InventoryDocDbAbstraction.PosIlosc, Convert.ToDouble(position.Amount));
            }
            else
            {
                values.PutNull(InventoryDocDbAbstraction.PosIlosc);
            }

            if (position.AmountExpected != null)
            {
                values.Put(InventoryDocDbAbstraction.PosIloscZad, Convert.ToDouble(position.AmountExpected));
            }
            else
            {
                values.PutNull(InventoryDocDbAbstraction.PosIloscZad);
            }

            return values;
        }
    }
}
