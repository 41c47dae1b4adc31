/*
 * Holds process-wide static state shared by the app: customer and device ids, an Android context,
 * event name strings, scanner and SignalR flags, and the PINs.
 */
using System;

namespace SoldaVo.Models
{
  public static class ConfigMB
  {
    public static int SystemAPI_Customer_Id;
    public static string SystemAPI_Customer_Phone;
    public static int SystemAPI_Device_Id;
    public static Android.Content.Context _context;

    public static bool IsAdminMode { get; set; }

    /* EVENT */
    public static string _eventBarcodeRead = "SoldaVoBarcodeRead";

    public static string _eventBarcodeReaderOnOff = "SoldaVoBarcodeReaderOnOff";
    public static string _eventSignalRStatus = "SoldaVoSignalRStatus";
    public static string _eventPowerChange = "SoldaVoPowerChange";
    public static string _eventLanguageChange = "SoldaVoLanguageChange";

    public static bool _scanBusy = false;
    public static string _signalR_Server_IP = "192.168.1.143";
    public static int _signalR_Server_Port = 5000;
    public static bool _signalR_Automatic_SendStatus = false;

    /// <summary>
    /// This is a plain field rather than a setting, so AppSettings, which reflects only over
    /// Parameters, never loads or saves it.
    /// </summary>
    public static string UnCradlePinUser = "????";
    /// <summary>
    /// The admin and service PINs are settings (Parameters), so each terminal's app_cfg sets its own.
    /// </summary>
    public static string UnCradlePinAdmin => Parameters.par_UnCradlePinAdmin;
    /// <summary>
    /// Like the properties around it, this reads Parameters on every call, so a PIN changed through
    /// AppSettings takes effect at once.
    /// </summary>
    public static string UnCradlePinAdminWithoutUncradle => Parameters.par_UnCradlePinAdminWithoutUncradle;
    public static string UnCradlePinService => Parameters.par_UnCradlePinService;
    public static string BarcodeAdminCode = "SoldaVoAdminCode";
    public static DateTime? UnCradleStart = null;
  }
}
