/*
 * Names the document header table DocTable1 and the position table Table2, and their columns.
 * These names match the DocumentTable and DocumentPositionTable CREATE scripts, so a rename here
 * must also be made there.
 */
using System;

namespace TalroRo.Abstractions.DbAbstraction
{
    public class InventoryDocDbAbstraction
    {
        // Document Table
        public static String DbTable = "DocTable1";
        public static String DocId = "DocId";
        public static String DocOpis = "DocOpis";
        public static String DocIlosc = "DocIlosc";
        public static String DocTyp = "DocTyp";
        public static String DocIloscZad = "DocIloscZad";
        public static String DocDoEksportu = "DocDoEksportu";

        // Document Position Table
        public static String PositionTable = "Table2";
        public static String PosKodKreskowy1 = "KodKreskowy1";
        public static String PosIlosc = "Ilosc";
        /// <summary>
        /// In the Table2 script, DocId1 is a plain BIGINT column with no foreign-key constraint
        /// declared.
        /// </summary>
        public static String PosDocId1 = "DocId1";
        public static String PosIloscZad = "IloscZad";
        /// <summary>
        /// In the Table2 script, Table2Id is the autoincrementing INTEGER primary key.
        /// </summary>
        public static String PosTable2Id = "Table2Id";
    }
}
