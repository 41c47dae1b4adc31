/*
 * Names the key/value settings table Table1Info, whose Parametr_Name column is its primary key.
 */
namespace TalroRo.Abstractions.DbAbstraction
{
    public static class ParamSettingsDbAbstraction
    {
        public static string DbTable = "Table1Info";
        public static string KeyColumnName = "Parametr_Name";
        public static string ValueColumnName = "Wartosc";
    }
}
