/*
 * Holds the settings as public static fields with defaults. AppSettings finds these fields by
 * reflection, so each new field becomes a parameter that is loaded from and saved to the config
 * file.
 */
using JSignalRCommon.Helpers;

namespace SoldaVo.Models
{
  public static class Parameters
  {
    /* System */
    public static string par_JSignalRUrl = "http://192.168.1.143:5000";
    public static string par_ZenveTraApiRUrl = "http://192.168.1.148:5000/";

    /// <summary>
    /// Each field name is also the resource key for its description, so a new field needs a
    /// matching LanguageResources string, or its description is null.
    /// </summary>
    public static bool par_CameraButton = true;
    public static bool par_ButtonForRemoveAtBottom = true;
    public static bool par_ShowLineSumToPay = true;
    public static bool par_ShowItemUnitPrice = true;
    public static bool par_ShowItemUnitSum = true;
    public static bool par_EnabledDeleteLastPosition = true;
    public static bool par_ShowLineInfo = false;
    public static bool par_ShowClearShoppingInMenu = true;
    public static bool par_ShowQtyInCart = true;
    public static bool par_ClearShoppingWhenSetSpendDevice = true;
    public static bool par_IngnoreUnknownBarcode = false;
    public static string par_QtyBarcodeInOneQR = "80";

    /* PIN */
    public static string par_UnCradlePinAdmin = "3214";
    public static string par_UnCradlePinAdminWithoutUncradle = "3215";
    public static string par_UnCradlePinService = "3214";
  }
}
