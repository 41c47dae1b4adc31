using SoldaVo.Models;

namespace SoldaVo.Configuration
{
  /// <summary>
  /// Working state of the product database queries and the product API's address and node names.
  /// </summary>
  public static class Parametry
  {
    /* Lista pozycji dokumentu */
    public static bool Par02_grupuj = false;
    public static bool Par03_tylkoniezgodne = false;
    public static bool Par07_sortujpoodczycie = false;

    /* Ostatnio otwarty dokument i odczytany kod */
    public static int Par06_last_docid = 0;
    public static string Par06_last_docname = string.Empty;
    public static int Par06_last_docposition = 0;
    public static string Par06_last_kod = string.Empty;

    /* API */
    /// <summary>
    /// Read from the setting each time, so an address loaded from the settings file after start
    /// is the one used.
    /// </summary>
    public static string ApiRootFullPath => Parameters.par_ZenveTraApiRUrl;
    public static string ApiControllerProduct = "products";
    public static string ApiControllerSettings = "settings";
  }
}
