/*
 * Declares classes made only of properties, with no logic of their own, so other code sets and
 * reads every value in them. Several of these classes carry an int Kolor next to their data. The
 * code-lookup classes share the KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC and Indeks fields,
 * with the same types.
 */
using Android.Graphics;
using JSignalRCommon.Models;

namespace SoldaVo.DataStructures
{
  public class DocTable1
  {
    public int DocId { get; set; }

    public string DocName { get; set; }

    public string DocType { get; set; }

    public int DocIleRekordow { get; set; }

    /// <summary>
    /// Both piece counts are float rather than int, so they can hold fractional amounts, while the
    /// record counts around them stay int.
    /// </summary>
    public float DocIleZadanychSztuk { get; set; }

    public float DocIleSpisanychSztuk { get; set; }

    public int DocIleRekordowZgodnych { get; set; }

    public int DocIleRekordowNieZgodnych { get; set; }

    public int Kolor { get; set; }

    public bool DocDoEksportu { get; set; }
  }

  /// <summary>
  /// It does not extend DocTable1, so it carries only these three strings.
  /// </summary>
  public class DocTable1ForEwidST
  {
    public string DocLocation { get; set; }

    public string DocDepartment { get; set; }

    public string DocPerson { get; set; }
  }

  public class DocType
  {
    public string DocType_Nazwa { get; set; }

    public string DocType_Opis { get; set; }

    public bool DocType_Domyslny { get; set; }

    public bool DocType_PokazNaLiscie { get; set; }

    public bool DocType_PotwierdzacIlosc { get; set; }

    /// <summary>
    /// These two settings are int, unlike the bool flags around them, so they can hold more than
    /// two states.
    /// </summary>
    public int DocType_PozwalacDodawac { get; set; }

    public int DocType_PozwalacPrzekraczac { get; set; }

    public bool DocType_PokazywacIloscZadana { get; set; }
  }

  public class Table2
  {
    public int Id1 { get; set; }

    public string KodKreskowy1 { get; set; }

    public float Ilosc { get; set; }

    public int DocId1 { get; set; }

    public int Table2Id { get; set; }

    public float IloscZad { get; set; }
  }

  public class Table_Photos
  {
    public Bitmap photo_bitmap { get; set; }
    public string photo_name { get; set; }
  }

  public class Table_ReadCodeInfo
  {
    public string KodKreskowy { get; set; }

    public string Nazwa { get; set; }

    /// <summary>
    /// These are nullable, so a missing price or quantity stays null instead of reading as zero.
    /// </summary>
    public float? CenaPC { get; set; }

    public float? CenaPC2 { get; set; }

    public float? IloscPC { get; set; }

    public string Indeks { get; set; }

    /// <summary>
    /// These quantity and price fields are strings, so any number in them is already formatted
    /// text, whereas Table_ReadDocPositionInfo keeps its quantities as float?.
    /// </summary>
    public string IloscSpisana { get; set; }

    public string IloscZadana { get; set; }

    public string IloscSpisanaGrupa { get; set; }

    public string CenaZaJednostke { get; set; }

    public string Jednostka { get; set; }

    public string Komunikat { get; set; }

    public int Kolor { get; set; }
  }

  /// <summary>
  /// It shares the lookup fields of Table_ReadCodeInfo, drops the quantity strings and adds
  /// Gramatura and a nullable float Dzielnik.
  /// </summary>
  public class Table_ReadCodeInfoSimple
  {
    public string KodKreskowy { get; set; }

    public string Nazwa { get; set; }

    public float? CenaPC { get; set; }

    public float? CenaPC2 { get; set; }

    public float? IloscPC { get; set; }

    public string Indeks { get; set; }

    public string Jednostka { get; set; }

    public string CenaZaJednostke { get; set; }

    public string Gramatura { get; set; }

    public float? Dzielnik { get; set; }

    public string Komunikat { get; set; }

    public int Kolor { get; set; }
  }

  public class Table_ReadDocPositionInfo
  {
    public float? IloscZadana { get; set; }

    public float? IloscSpisana { get; set; }

    public float? IloscRoznica { get; set; }

    public string KodKreskowy { get; set; }

    public string Nazwa { get; set; }

    public string Indeks { get; set; }

    public int Kolor { get; set; }
  }
}
