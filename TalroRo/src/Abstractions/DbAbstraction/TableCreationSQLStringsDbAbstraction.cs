/*
 * Holds the SQLite CREATE TABLE scripts for the product, document, document-position, settings and
 * product-alias tables. They are verbatim strings, so their line breaks and brackets are kept as
 * written.
 */
using System;

namespace TalroRo.Abstractions.DbAbstraction
{
    public static class TableCreationSQLStringsDbAbstraction
    {
        /// <summary>
        /// WITHOUT ROWID makes KodKreskowy the table's storage key. Every row must therefore have a
        /// distinct, non-null barcode.
        /// </summary>
        public const String ProductTable = @"CREATE TABLE Table1(
  KodKreskowy NVARCHAR(25) NOT NULL, 
  Nazwa NVARCHAR(60), 
  CenaPC FLOAT(8), 
  CenaPC2 FLOAT(8), 
  IloscPC FLOAT(8), 
  Indeks NVARCHAR(40), 
  Jednostka NVARCHAR(10), 
  CenaZaJednostke NVARCHAR(14), 
  Gramatura NVARCHAR(10), 
  Dzielnik FLOAT(8), 
  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID";

        /// <summary>
        /// Only this script has IF NOT EXISTS, so it does nothing if DocTable1 already exists; the
        /// other scripts fail on an existing table. DocOpis is UNIQUE, so a second document with
        /// the same description breaks the constraint. CreatedAt is filled with the current
        /// timestamp when it is omitted.
        /// </summary>
        public const String DocumentTable = @"CREATE TABLE IF NOT EXISTS DocTable1(
                            DocId INTEGER PRIMARY KEY AUTOINCREMENT,
                            DocOpis NVARCHAR(100) NOT NULL UNIQUE,
                            DocIlosc FLOAT(8),
                            DocTyp NVARCHAR(10),
                            DocIloscZad FLOAT(8),
                            DocDoEksportu BOOL,
                            CreatedAt TIMESTAMP DEFAULT CURRENT_TIMESTAMP NOT NULL)";

        /// <summary>
        /// Table2Id is generated by AUTOINCREMENT, while Id1 and DocId1 are ordinary nullable
        /// columns.
        /// </summary>
        public const String DocumentPositionTable = @"CREATE TABLE [Table2] (
  [Id1] BIGINT(8), 
  [KodKreskowy1] NVARCHAR(25), 
  [Ilosc] FLOAT(8), 
  [DocId1] BIGINT(8), 
  [Table2Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, 
  [IloscZad] FLOAT(8))";

        public const String SettingsTable = @"CREATE TABLE [Table1Info] (
  [Parametr_Name] NVARCHAR(20), 
  [Wartosc] NVARCHAR(5000), 
  CONSTRAINT [] PRIMARY KEY ([Parametr_Name]))";

        /// <summary>
        /// Maps an alias code KodAlias to a product code Kod. Because KodAlias is the primary key,
        /// each alias points to exactly one code.
        /// </summary>
        public const String ProductAliasTable = @"CREATE TABLE [TowAlias] (
  [KodAlias] NVARCHAR(25) NOT NULL, 
  [Kod] NVARCHAR(25) NOT NULL, 
  CONSTRAINT [] PRIMARY KEY ([KodAlias]))";
    }
}
