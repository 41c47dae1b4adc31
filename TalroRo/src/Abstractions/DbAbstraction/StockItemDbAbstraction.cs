/*
 * Names the product table Table1 and its columns, matching the ProductTable CREATE script.
 */
using System;

namespace TalroRo.Abstractions.DbAbstraction
{
    public static class StockItemDbAbstraction
    {
        public static string DbTable = "Table1";
        /// <summary>
        /// KodKreskowy is the non-null primary key of Table1, so each barcode can appear only once.
        /// </summary>
        public static string BarCode = "KodKreskowy";
        public static string Name = "Nazwa";
        public static string SellingPrice = "CenaPC2";
        public static string PurchasePrice = "CenaPC";
        public static string AmountInStock = "IloscPC";
        public static string Index = "Indeks";
        public static string Unit = "Jednostka";
        public static string UnitPrice = "CenaZaJednostke";
        public static string Weight = "Gramatura";
        public static string Divider = "Dzielnik";

        /// <summary>
        /// This is a nullable float that starts as null, and nothing in this class assigns it.
        /// </summary>
        public static float? MissingFloatFiller = null;

    }
}
