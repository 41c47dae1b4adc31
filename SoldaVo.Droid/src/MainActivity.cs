/*
 * Runs the Xamarin.Forms app inside an Android activity and connects it to the EMDK barcode
 * scanner, the Personal Shopper cradle, a SignalR hub, a local SQLite product database and battery
 * events. OnCreate starts EMDK asynchronously, and the scanner, cradle and profile manager are set
 * up only when OnOpened delivers the manager. Scanned barcodes and battery snapshots are published
 * through MessagingCenter, and pages switch the scanner on or off through a subscribed message. A
 * ten-second timer reports hub status, sends device status and rebuilds a lost connection. Hub
 * messages trigger cradle actions, product or settings downloads and language changes. OnDestroy
 * unsubscribes and releases these resources.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Microsoft.AspNetCore.SignalR.Client;

using TalroRo.Models.Enums;

using Symbol.XamarinEMDK;
using Symbol.XamarinEMDK.Barcode;
using Symbol.XamarinEMDK.PersonalShopper;

using JSignalRCommon.Helpers;
using JSignalRCommon.Models.Enums;

using SoldaVo.Configuration;
using SoldaVo.Localization;
using SoldaVo.Models;
using SoldaVo.Services;
using SoldaVo.Services.LocalDB;
using SoldaVo.Services.OnLine;

using SignalRCommonModels = JSignalRCommon.Models;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Timers;

using System.Collections.Generic;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Android.Content.Res;
using System.IO;
using System.Xml;
using StatusData = Symbol.XamarinEMDK.Barcode.StatusData;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Android.Content;
using Android.Views;
using TalroRo.Models;
using static Android.App.ActivityManager;
using Android.Provider;

namespace SoldaVo.Droid
{
    /// <summary>
    /// The ConfigurationChanges list makes the activity handle rotation, screen-size and UI-mode
    /// changes itself. Android therefore does not recreate it for those changes, which would run
    /// OnCreate again and open a second hub connection and scanner.
    /// </summary>
    [Activity(Label = "Soldavo",
              Name = "com.fentevo.soldavo.MainActivity",
              Icon = "@drawable/Soldavo_powiekszone_s_64",
              Theme = "@style/MainTheme",
              MainLauncher = true,
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.ScreenSize |
                                     ConfigChanges.Orientation |
                                     ConfigChanges.UiMode |
                                     ConfigChanges.ScreenLayout |
                                     ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity, EMDKManager.IEMDKListener
    {
        public static string BarcodeBuffor = string.Empty;
        /// <summary>
        /// Replaced by a new instance each time SignalR_RunService runs, and set to null briefly
        /// during a reconnect, so readers access it through null-conditional operators.
        /// </summary>
        public SignalRServices signalRServices;
        /// <summary>
        /// Created once by SignalR_RunTimer. The null guard there keeps reconnects from adding a
        /// second timer.
        /// </summary>
        System.Timers.Timer signalRTimer = null;

        private AppSettings appSettings;
        /// <summary>
        /// Holds the window flags as they were before HideStatusBar added Fullscreen.
        /// </summary>
        private WindowManagerFlags _originalFlags;
        /// <summary>
        /// Assigned at the end of OnCreate, so it is null until the app has loaded.
        /// DisplayAlertWithStop builds its dialogs on this instance.
        /// </summary>
        public static MainActivity MainActivityInstance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {


            // Both layout resources have to be set before base.OnCreate, because the Forms
            // activity inflates the tab bar and toolbar there.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);


            EMDKResults results = null;
            try
            {
                // Returns at once. The manager arrives later through OnOpened on this listener, so
                // the scanner and cradle are not ready when OnCreate finishes. Where EMDK is
                // absent the call throws, and the app continues without a scanner.
                results = EMDKManager.GetEMDKManager(Android.App.Application.Context, this);
            }
            catch (Exception exc)
            {
                showMessage("OnCreate Cradle unsupported", ToastLength.Short);
            }

            // Essentials is initialised before Battery_RunService subscribes to its battery events
            // and before LoadApplication runs.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            appSettings = new AppSettings();

            // Runs before SignalR_RunService so that DeviceStatusService.DeviceId is filled before
            // incoming hub messages are matched against it.
            DeviceIdSet();

            // This is an async void method, so it returns at its first await. Loading the app does
            // not wait for the hub connection.
            SignalR_RunService();

            Battery_RunService();

            LoadApplication(new App());

            MainActivityInstance = this;
            ConfigMB._context = this;
            HideStatusBar();

            // The permission request runs without being awaited, so OnCreate completes while the
            // dialog is pending.
            _ = PermissionRequirement();
        }

        /// <summary>
        /// Ukrywanie statusBar'a z góry ekranu
        /// </summary>
        public void HideStatusBar()
        {
            // Window.Attributes hands back layout parameters. Assigning them back at the end is
            // what applies the added Fullscreen flag.
            WindowManagerLayoutParams attrs = this.Window.Attributes;
            _originalFlags = attrs.Flags;
            attrs.Flags |= WindowManagerFlags.Fullscreen;
            this.Window.Attributes = attrs;
        }

        public override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes the permission outcome to Essentials so that any permission request it is
            // awaiting can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Requests storage access. If access is refused and Android reports that a rationale
        /// should be shown, a toast tells the user to grant it in settings. If that refusal is
        /// permanent, the rationale check returns false and nothing is shown.
        /// </summary>
        async Task PermissionRequirement()
        {
            var storageStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
            if (storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                {
                    showMessage("Please allow access to storage for application in Android settings ", ToastLength.Short);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the battery handler stops events from reaching an activity that has already
            // been destroyed.
            Xamarin.Essentials.Battery.BatteryInfoChanged -= Battery_BatteryInfoChanged;
            // Removes the scanner on/off subscription added in InitScanner.
            MessagingCenter.Unsubscribe<string, bool>(this, ConfigMB._eventBarcodeReaderOnOff);
            if (signalRTimer != null)
            {
                // A tick still running re-enables the timer, so its handler goes first.
                signalRTimer.Elapsed -= signalRTimer_ElapsedAsync;
                signalRTimer.Stop();
            }
            // Hub disposal is started and not awaited.
            _ = signalRServices?.hubConnection?.DisposeAsync();
            disable();
            // Clean up the objects created
            if (PsObject != null)
            {
                PsObject = null;
            }

            // Must run while emdkManager is still set. DeinitScanner does nothing without it and
            // releases the barcode feature through it, so it comes before the manager is released
            // below.
            DeinitScanner();

            if (barcodeManager != null)
            {
                barcodeManager = null;
            }

            // Clean up the objects created
            if (profileManager != null)
            {
                profileManager = null;
            }


            if (emdkManager != null)
            {
                // Clean up the objects created by EMDK manager
                emdkManager.Release();
                emdkManager = null;
            }
        }

        // Release all the EMDK resources
        public void OnClosed()
        {
            emdkManager.Release();
        }

        // Clean up profile manager object - Call disable method to enable scanning using barcode hard trigger
        protected void disable()
        {
            try
            {
                // Cradle is null when the device has no cradle support. A CradleException is
                // printed and otherwise ignored.
                if (PsObject != null && PsObject.Cradle != null)
                {
                    // Call CradleDisable
                    PsObject.Cradle.Disable();
                }
            }
            catch (CradleException e)
            {
                e.PrintStackTrace();
            }
        }

        // EMDK instance creation callback
        public void OnOpened(EMDKManager emdkManager)
        {

            // This is the first point where emdkManager is non-null. The cradle, scanner and
            // power-manager setup below all depend on it.
            this.emdkManager = emdkManager;

            // Without the Personal Shopper feature, the lookup or the Cradle access throws and
            // only a toast follows. Scanner and power-manager setup still run afterwards.
            try
            {
                // Get Personal Shopper manager object
                PsObject = (PersonalShopperMgr)emdkManager.GetInstance(EMDKManager.FEATURE_TYPE.Personalshopper);

                ///// PERSONALSHOPPER //////
                if (PsObject.Cradle != null)
                {
                    // Call CradleEnable
                    PsObject.Cradle.Enable();
                }

                showMessage("OnOpened Cradle supported", ToastLength.Short);
            }
            catch (Exception exc)
            {
                showMessage("OnOpened Cradle unsupported", ToastLength.Short);
            }


            System.Threading.Thread.Sleep(1000);

            InitScanner();

            InitPowerMgr();
        }

        /// <summary>
        /// Stays null until OnOpened succeeds. The cradle methods check it with null-conditional
        /// access.
        /// </summary>
        private PersonalShopperMgr PsObject = null;

        /// <summary>
        /// Read by Scanner_Status. When true, every return to Idle submits a new read, so the
        /// trigger keeps working without further calls from the app.
        /// </summary>
        private bool isContinuousMode = true; //true=read continuously
        /// <summary>
        /// These names identify the profile and feature whose ResetAction SetRestartDevice changes.
        /// </summary>
        private string profileName = "PowerMgrProfile-1";
        private string featureName = "PowerMgr1";

        /// <summary>
        /// Gets the profile manager and subscribes to its Data event, which later delivers the
        /// outcome of ProcessProfileAsync. A failure is only logged and leaves profileManager null,
        /// and SetRestartDevice depends on it.
        /// </summary>
        private void InitPowerMgr()
        {
            try
            {
                // Acquire the power manager object
                profileManager = (ProfileManager)emdkManager.GetInstance(EMDKManager.FEATURE_TYPE.Profile);

                // Listener to receive status from setting Power manager feature attributes
                profileManager.Data += profileManager_Data;
            }
                catch (Exception exc)
            {
                System.Console.WriteLine("Exception: " + exc.StackTrace);
            }
        }

        // Power manager callback listener
        void profileManager_Data(object sender, ProfileManager.DataEventArgs e)
        {
            // Holds the final result of an earlier ProcessProfileAsync call.
            EMDKResults results = e.P0.Result;

            // Check the return status of processProfile
            string status = CheckXmlError(results);
        }

        /// <summary>
        /// Holds the text of the packaged EMDKConfig.xml asset. It is overwritten on every
        /// CheckXmlError call that reaches the CheckXml branch.
        /// </summary>
        private string _EMDKConfig = "";

        // Parse the EMDK profile configuration for errors
        private string CheckXmlError(EMDKResults results)
        {
            StringReader sr = null;
            string status = "";
            bool parmErrorFlag = false;

            try
            {
                if (results.StatusCode == EMDKResults.STATUS_CODE.CheckXml)
                {
                    AssetManager assets = this.Assets;
                    // A missing asset throws here. There is no catch, only the finally below, so
                    // the exception reaches the caller.
                    using (StreamReader sr1 = new StreamReader(assets.Open("EMDKConfig.xml")))
                    {
                        _EMDKConfig = sr1.ReadToEnd();
                    }

                    sr = new StringReader(_EMDKConfig);
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sr))
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "parm-error":
                                        parmErrorFlag = true;
                                        string name = reader.GetAttribute("name");
                                        string desc = reader.GetAttribute("desc");
                                        status = "Name: " + name + ", Error Description: " + desc;
                                        break;
                                    case "characteristic-error":
                                        parmErrorFlag = true;
                                        string type = reader.GetAttribute("type");
                                        string errdesc = reader.GetAttribute("desc");
                                        status = "Type: " + type + ", Error Description: " + errdesc;
                                        break;
                                }
                            }
                        }

                        if (!parmErrorFlag)
                        {
                            status = "Profile applied successfully ...";
                        }
                        // This return sits inside the using and try blocks, so both the reader and
                        // the StringReader are disposed in the finally.
                        return status;
                    }
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Dispose();
                }
            }

            return status;
        }

        /// <summary>
        /// Builds one name-value pair that sets the feature's ResetAction to "4" and submits it
        /// with the Set flag. Acceptance is signalled by Processing; the final result arrives later
        /// in profileManager_Data.
        /// </summary>
        public void SetRestartDevice()
        {
            // Build the profile to Enable/Disable power manager feature attributes
            string[] modifyData = new string[1];
            modifyData[0] = Symbol.XamarinEMDK.ProfileManager.CreateNameValuePair(featureName, "ResetAction", "4");
            EMDKResults results = profileManager.ProcessProfileAsync(profileName, Symbol.XamarinEMDK.ProfileManager.PROFILE_FLAG.Set, modifyData);

            string status = (results.StatusCode == EMDKResults.STATUS_CODE.Processing) ? "Set profile in-progress..." : "Set profile failed.";
        }

        /// <summary>
        /// Stays null until InitScanner first succeeds. The null check there makes the scanner get
        /// acquired only once.
        /// </summary>
        private BarcodeManager barcodeManager = null;
        /// <summary>
        /// Null when the device reports no default scanner. The on/off handler uses
        /// null-conditional calls because of this.
        /// </summary>
        private Scanner scanner = null;

        private void InitScanner()
        {
            if (emdkManager != null)
            {
                // Pages send a bool on this event to switch scanning on or off. A
                // ScannerException, for example when the scanner's state does not allow the
                // change, is ignored.
                MessagingCenter.Subscribe<string, bool>(this, ConfigMB._eventBarcodeReaderOnOff, (s, isEnable) =>
                {
                    try
                    {
                        if (isEnable)
                            scanner?.Enable();
                        else
                            scanner?.Disable();
                    }
                    catch (ScannerException)
                    {
                    }
                });

                if (barcodeManager == null)
                {
                    // The BarcodeManager provides access to the barcode data capture module.
                    // It is accessed by requesting a feature type of "BARCODE" in the GetEMDKManager() function.
                    // (more of a UI manager than just barcode)

                    // Acquire the barcode manager resources
                    try
                    {
                        //Acquire barcode manager
                        barcodeManager = (BarcodeManager)emdkManager.GetInstance(EMDKManager.FEATURE_TYPE.Barcode);

                        // Request barcode manager object
                        scanner = barcodeManager.GetDevice(BarcodeManager.DeviceIdentifier.Default);

                        // The data and status listeners are attached before Enable and Read, so
                        // they are already in place when the first read completes. Read submits a
                        // single read, and later reads come from Scanner_Status.
                        if (scanner != null)
                        {
                            // Add data listener
                            scanner.Data += Scanner_Data;

                            // Add status listener
                            scanner.Status += Scanner_Status;

                            // Enable the scanner
                            scanner.Enable();

                            // Submit a new read.
                            scanner.Read();
                        }
                        else
                        {
                            showMessage("InitScanner Failed to enable scanner.", ToastLength.Short);
                        }
                    }
                    catch (ScannerException e)
                    {
                        showMessage("InitScanner Error: " + e.Message, ToastLength.Short);
                    }
                    catch (System.Exception exc)
                    {
                        showMessage("InitScanner Error: " + exc.Message, ToastLength.Short);
                    }
                }
            }
        }

        /// <summary>
        /// When a read ends, the scanner reports Idle. In continuous mode this handler waits 100 ms
        /// and submits the next read, which keeps scanning alive.
        /// </summary>
        private void Scanner_Status(object sender, Scanner.StatusEventArgs e)
        {
            StatusData.ScannerStates state = e.P0.State;

            if (state == StatusData.ScannerStates.Idle)
            {
                // Sets up for a new read if in continuous mode
                if (isContinuousMode)
                {
                    try
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine(ex.StackTrace);
                        }

                        // If DeinitScanner has already set scanner to null, this throws
                        // NullReferenceException, which is caught below just like a
                        // ScannerException from Read.
                        scanner.Read();
                    }
                    catch (ScannerException)
                    {
                    }
                    catch (System.NullReferenceException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are detached before Disable so that no data or status callbacks arrive during
        /// teardown. Only the barcode feature is released, which leaves the manager usable for the
        /// cradle and profile features. Without emdkManager the method does nothing, and the fields
        /// keep their values.
        /// </summary>
        private void DeinitScanner()
        {
            if (emdkManager != null)
            {
                // Clean up scanner object
                if (scanner != null)
                {
                    try
                    {
                        scanner.Data -= Scanner_Data;
                        scanner.Status -= Scanner_Status;
                        // Disable scanner to release internal resources.
                        scanner.Disable();
                    }
                    catch (ScannerException)
                    {
                    }
                }

                // Clean up the barcode manager object
                if (barcodeManager != null)
                {
                    emdkManager.Release(EMDKManager.FEATURE_TYPE.Barcode);
                }
                barcodeManager = null;
                scanner = null;
            }
        }

        // Scanner read result callback. Publishes the barcode.
        private void Scanner_Data(object sender, Scanner.DataEventArgs e)
        {
            ScanDataCollection scanDataCollection = e.P0;
            if (scanDataCollection != null)
            {
                if (scanDataCollection.Result == ScannerResults.Success)
                {
                    if (scanDataCollection != null)
                    {
                        IList<ScanDataCollection.ScanData> scanData = scanDataCollection.GetScanData();

                        foreach (ScanDataCollection.ScanData data in scanData)
                        {
                            MessagingCenter.Send<string>(data.Data, ConfigMB._eventBarcodeRead);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Stores ANDROID_ID in DeviceStatusService.DeviceId, then reads stored settings from
        /// SQLite. The device name is kept only if it contains this id, and "id_" is removed from
        /// it. For example, id "a1b2" and stored "a1b2_Till3" give the name "Till3". Any exception
        /// leaves the earlier values in place. GetSettings calls this again after a successful
        /// update.
        /// </summary>
        private void DeviceIdSet()
        {
            string deviceId = Android.Provider.Settings.Secure.GetString(
                Android.App.Application.Context.ContentResolver,
                Android.Provider.Settings.Secure.AndroidId);

            DeviceStatusService.DeviceId = deviceId;
            try
            {
                SQLiteHelper sQLiteHelper = new SQLiteHelper(this);
                Dictionary<string, string> setting = sQLiteHelper.ReadSettings();

                string deviceNameFromApi = string.Empty;
                // TryGetValue sets the out value to null when the key is missing, and
                // IsNullOrWhiteSpace covers that case.
                setting.TryGetValue("info_device_name", out deviceNameFromApi);
                if (!string.IsNullOrWhiteSpace(deviceNameFromApi) && deviceNameFromApi.Contains(DeviceStatusService.DeviceId))
                {
                    DeviceStatusService.DeviceNameFromApi = deviceNameFromApi.Replace(DeviceStatusService.DeviceId + "_", "");
                }

                string timeStemFromApi = string.Empty;
                setting.TryGetValue("info_last_product", out timeStemFromApi);
                if (!string.IsNullOrWhiteSpace(timeStemFromApi))
                {
                    DeviceStatusService.DeviceLastProductUpdateTimeStemp = timeStemFromApi;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets and checks the API root, selects the SQLite database, and stops if the server and
        /// local product timestamps match. Otherwise, unless an update is already running, it runs
        /// the full stock update and then fetches settings with product-info update enabled. As
        /// async void, it is started by the hub handler without being awaited, and the try block
        /// catches errors after each await.
        /// </summary>
        private async void GetProducts()
        {
            try
            {
                StatusEnum status;
                status = LocalDbOnlineUpdater.SetApiRoot(Parametry.ApiRootFullPath);
                if (status == StatusEnum.UriMustStartWithHttp)
                {
                    showMessage("WrongApiServerAdressFormat", ToastLength.Short);
                    return;
                }

                LocalDbOnlineUpdater.SelectDbToProcess(new SQLiteHelper(this));
                LocalDbOnlineUpdater.SetDeviceId(DeviceStatusService.DeviceId);
                if (await LocalDbOnlineUpdater.TryCheckIsTimeStempProductUpdateServerAndLocalSame())
                {
                    showMessage("Base is actual", ToastLength.Short);
                    return;
                }

                LocalDbOnlineUpdater.SetStockItemsNode(Parametry.ApiControllerProduct);
                if (!LocalDbOnlineUpdater.ProductUpdateIsRunning)
                {
                    StatusEnum resultp = await LocalDbOnlineUpdater.UpdateStockItemsAsync();

                    if (resultp != StatusEnum.Success)
                    {
                        // Failures go through showMessageV2. Both that path and showMessage end on
                        // the UI thread.
                        showMessageV2(string.Format("UpdateStockItemsAsync {0}", resultp), ToastLength.Short);
                        return;
                    }

                    showMessage(string.Format("UpdateStockItemsAsync {0}", resultp), ToastLength.Short);
                    GetSettings(true);
                }
            }
            catch (Exception exc)
            {
                showMessageV2("GetProducts " + exc.Message, ToastLength.Short);
            }
        }

        /// <summary>
        /// Follows the same path as GetProducts but uses UpdateStockItemsAsyncV2 and requests
        /// settings without product-info update. It runs for "GetProducts" messages that do not
        /// contain "GetProductsSlow".
        /// </summary>
        private async void GetProductsFast()
        {
            try
            {
                StatusEnum status;
                status = LocalDbOnlineUpdater.SetApiRoot(Parametry.ApiRootFullPath);
                if (status == StatusEnum.UriMustStartWithHttp)
                {
                    showMessage("WrongApiServerAdressFormat", ToastLength.Short);
                    return;
                }

                LocalDbOnlineUpdater.SelectDbToProcess(new SQLiteHelper(this));
                LocalDbOnlineUpdater.SetDeviceId(DeviceStatusService.DeviceId);
                if (await LocalDbOnlineUpdater.TryCheckIsTimeStempProductUpdateServerAndLocalSame())
                {
                    showMessage("Base is actual", ToastLength.Short);
                    return;
                }

                LocalDbOnlineUpdater.SetStockItemsNode(Parametry.ApiControllerProduct);
                if (!LocalDbOnlineUpdater.ProductUpdateIsRunning)
                {
                    StatusEnum resultp = await LocalDbOnlineUpdater.UpdateStockItemsAsyncV2();

                    if (resultp != StatusEnum.Success)
                    {
                        showMessageV2(string.Format("UpdateStockItemsAsync {0}", resultp), ToastLength.Short);
                        return;
                    }

                    showMessage(string.Format("UpdateStockItemsAsync {0}", resultp), ToastLength.Short);
                    GetSettings(false);
                }
            }
            catch (Exception exc)
            {
                showMessageV2("GetProducts " + exc.Message, ToastLength.Short);
            }
        }

        /// <summary>
        /// Has no timestamp check and is skipped while ProductUpdateIsRunning is set, the same flag
        /// the product updates check. On success, DeviceIdSet reloads the device name and product
        /// timestamp from the refreshed settings.
        /// </summary>
        private async void GetSettings(bool enableProductInfoUpdate)
        {
            try
            {
                StatusEnum status;
                status = LocalDbOnlineUpdater.SetApiRoot(Parametry.ApiRootFullPath);
                if (status == StatusEnum.UriMustStartWithHttp)
                {
                    showMessage("WrongApiServerAdressFormat", ToastLength.Short);
                    return;
                }

                LocalDbOnlineUpdater.SelectDbToProcess(new SQLiteHelper(this));
                LocalDbOnlineUpdater.SetDeviceId(DeviceStatusService.DeviceId);
                LocalDbOnlineUpdater.SetSettingsNode(Parametry.ApiControllerSettings);
                if (!LocalDbOnlineUpdater.ProductUpdateIsRunning)
                {
                    StatusEnum resultp = await LocalDbOnlineUpdater.UpdateSettingsAsync(enableProductInfoUpdate);

                    if (resultp != StatusEnum.Success)
                    {
                        showMessageV2(string.Format("UpdateSettings {0}", resultp), ToastLength.Short);
                        return;
                    }

                    showMessage(string.Format("UpdateSettings {0}", resultp), ToastLength.Short);
                    DeviceIdSet();
                }
            }
            catch (Exception exc)
            {
                showMessageV2("GetSettings " + exc.Message, ToastLength.Short);
            }
        }

        /// <summary>
        /// Sends a GET for "root" and blocks the calling thread on .Result until the response
        /// arrives. EnsureSuccessStatusCode turns a non-success status into an exception. The toast
        /// shows either the response body or the error message.
        /// </summary>
        private void GetZenveTraApiCheck()
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                try
                {
                    client.BaseAddress = new Uri("http://192.168.1.148:5000/");
                    var response = client.GetAsync("root").Result;
                    response.EnsureSuccessStatusCode();
                    var result = response.Content.ReadAsStringAsync().Result;
                    showMessage("GetZenveTraApiCheck " + result, ToastLength.Short);
                }
                catch (Exception exc)
                {
                    showMessage("GetZenveTraApiCheck " + exc.Message, ToastLength.Short);
                }
            }
        }

        private void Battery_RunService()
        {
            Xamarin.Essentials.Battery.BatteryInfoChanged += Battery_BatteryInfoChanged;
        }

        /// <summary>
        /// Builds a snapshot of the battery state. A device operation message is sent only when the
        /// hub is connected and the power source differs from BatteryLastState. For example,
        /// switching from AC to battery sends one, while 80% falling to 79% on battery does not.
        /// Every snapshot is still published on _eventPowerChange.
        /// </summary>
        private void Battery_BatteryInfoChanged(object sender, BatteryInfoChangedEventArgs e)
        {
            var simpleBattery = new BatterySimpleService()
            {
                PowerSource = e.PowerSource,
                ChargeLevel = e.ChargeLevel,
                State = e.State
            };
            if (signalRServices?.hubConnection?.State == HubConnectionState.Connected && simpleBattery.PowerSource != BatteryLastState.PowerSource)
            {
                // The new state is recorded before the send, so later events with the same power
                // source do not send again.
                simpleBattery.SetLastState();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await signalRServices.SendMessageDeviceOperationAsync();
                });
            }
            MessagingCenter.Send<BatterySimpleService>(simpleBattery, ConfigMB._eventPowerChange);
        }

        /// <summary>
        /// Creates the service, attaches the handlers, connects and then starts the timer. If the
        /// connection attempt throws, the timer is not started by this call. When the method is
        /// called from a timer tick, the timer already exists and keeps retrying.
        /// </summary>
        async void SignalR_RunService()
        {
            try
            {
                signalRServices = new SignalRServices();
                signalRServices.Create(Parameters.par_JSignalRUrl);
                signalRServices.OnReceivedMessage += SignalRServices_OnReceivedMessage;
                signalRServices.OnEnteredOrExited += SignalRServices_OnEnteredOrExited;
                await signalRServices.ConnectAsync();
                SignalR_RunTimer();
            }
            catch (System.Exception exc)
            {
                showMessage("Error: SignalR_RunService " + exc.Message, ToastLength.Short);
            }
        }

        private void SignalR_RunTimer()
        {
            if (signalRTimer != null)
                return;

            signalRTimer = new System.Timers.Timer();
            // The interval is 10,000 ms, so one tick runs every ten seconds.
            signalRTimer.Interval = 1000 * 10;
            signalRTimer.Start();
            // Elapsed runs on a thread-pool thread, not the UI thread.
            signalRTimer.Elapsed += signalRTimer_ElapsedAsync;
            // The current battery state is recorded as the last state. The first
            // BatteryInfoChanged event then compares against real values and not an empty record.
            var simpleBattery = new BatterySimpleService()
            {
                PowerSource = Xamarin.Essentials.Battery.PowerSource,
                ChargeLevel = Xamarin.Essentials.Battery.ChargeLevel,
                State = Xamarin.Essentials.Battery.State
            };
            simpleBattery.SetLastState();
            MessagingCenter.Send<BatterySimpleService>(simpleBattery, ConfigMB._eventPowerChange);
        }

        private async void signalRTimer_ElapsedAsync(object sender, ElapsedEventArgs e)
        {
            // Disabling the timer for the length of the tick keeps status sends and reconnects
            // from overlapping while the awaits run. It is enabled again at the end.
            signalRTimer.Enabled = false;

            // Produces text such as "14:05:30 online", which pages receive on _eventSignalRStatus.
            string stringToSend = string.Format("{0} {1}", DateTime.Now.ToString("HH:mm:ss"), (signalRServices?.hubConnection?.State == HubConnectionState.Connected) ? "online" : "offline");
            MessagingCenter.Send<string>(stringToSend, ConfigMB._eventSignalRStatus);

            // tick sygnalizujący sprawdzenie stanu, statusu połączenia
            if (signalRServices?.hubConnection?.State == HubConnectionState.Connected)
            {
                if (ConfigMB._signalR_Automatic_SendStatus)
                {
                    await signalRServices.SendMessageDeviceStatusAsync();
                }
            }
            else
            {
                // próba ponownego połączenia
                signalRServices.OnReceivedMessage -= SignalRServices_OnReceivedMessage;
                signalRServices.OnEnteredOrExited -= SignalRServices_OnEnteredOrExited;
                _ = signalRServices.hubConnection?.DisposeAsync();
                signalRServices = null;
                SignalR_RunService();
            }

            signalRTimer.Enabled = true;
        }

        /// <summary>
        /// Shows the hub's entered/exited notification as a toast.
        /// </summary>
        private void SignalRServices_OnEnteredOrExited(object sender, MessageEventArgs e)
        {
            showMessage("Wysłano do Ciebie OnEnteredOrExited: " + e.Message, ToastLength.Short);
        }

        /// <summary>
        /// Handles two message forms. A JSON SetSpendDeviceId command is acted on only when its
        /// Receiver contains this device's id. It can clear shopping positions, stores the unlock
        /// PIN, customer phone and device id, blinks the cradle and switches the language. Any
        /// other message is matched as plain text by substring, so one message can trigger several
        /// commands.
        /// </summary>
        private async void SignalRServices_OnReceivedMessage(object sender, MessageEventArgs e)
        {
            try
            {
                var isHandled = false;
                var msgType = JSonHelpers.MessageDeSerialize<SignalRCommonModels.MessageType>(e.Message);

                // The SetSpendDevice branch never sets isHandled, so it shows no confirmation
                // toast.
                if (msgType != null && msgType.CommandType.ApiCommands == ApiCommandsEnum.SetSpendDeviceId)
                {
                    var msg = JSonHelpers.MessageDeSerialize<SignalRCommonModels.SetSpendDevice>(e.Message);

                    if (msg != null && msg.CommandType.Receiver != null)
                    {
                        if (msg.CommandType.Receiver.Contains(DeviceStatusService.DeviceId))
                        {
                            if (Parameters.par_ClearShoppingWhenSetSpendDevice)
                            {
                                await App.Database.DeleteAllDocPositionsAsync();
                            }

                            ConfigMB.UnCradlePinUser = msg?.UnlockPin.ToString();
                            CradleBlink();

                            ConfigMB.SystemAPI_Customer_Phone = msg.CustomersPhone;
                            ConfigMB.SystemAPI_Device_Id = msg.DeviceId;

                            ToolLanguages.SetLang(msg?.Language);
                            // Culture changes are broadcast under an empty message name, so
                            // subscribers have to listen on that same key.
                            MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty, new CultureChangedMessage(ToolLanguages.CurrentLanguage));
                        }
                    }
                }
                else
                {
                    if (e.Message.Contains("GetDeviceStatus"))
                    {
                        await signalRServices.SendMessageDeviceStatusAsync();
                        isHandled = true;
                    }

                    if (e.Message.Contains("CradleUnlock"))
                    {
                        CradleUnlock();
                        isHandled = true;
                    }

                    if (e.Message.Contains("CradleBlink"))
                    {
                        CradleBlink();
                        isHandled = true;
                    }

                    if (e.Message.Contains("GetSettings"))
                    {
                        GetSettings(false);
                        isHandled = true;
                    }

                    // "GetProductsSlow" also contains "GetProducts", so it is tested first. The
                    // else keeps the fast update from also running.
                    if (e.Message.Contains("GetProductsSlow"))
                    {
                        GetProducts();
                        isHandled = true;
                    }
                    else if (e.Message.Contains("GetProducts"))
                    {
                        GetProductsFast();
                        isHandled = true;
                    }


                    if (e.Message.Contains("SetLanguage"))
                    {
                        // Expects "SetLanguage,<code>". For example, "SetLanguage,en" splits so
                        // that par[1] is "en". Without a comma the language stays unchanged, but
                        // the message still counts as handled.
                        var par = e.Message.Split(",");
                        if (par.Length > 1)
                        {
                            ToolLanguages.SetLang(par[1]);
                            MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty, new CultureChangedMessage(ToolLanguages.CurrentLanguage));
                        }
                        isHandled = true;
                    }
                }

                if (isHandled)
                {
                    // Only plain-text commands that matched produce this confirmation toast.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        showMessage($"Wysłano do Ciebie OnReceivedMessage: {e.Message}", ToastLength.Short);
                    });
                }
            }
            catch (System.Exception exc)
            {
                showMessageV2("OnReceivedMessage " + exc.Message, ToastLength.Short);
            }
        }

        /// <summary>
        /// Posts to the Forms main thread first, and showMessage then posts once more through
        /// RunOnUiThread.
        /// </summary>
        public void showMessageV2(string text, ToastLength duration)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                showMessage(text, duration);
            });
        }

        /// <summary>
        /// Returns a task that completes with true when OK is pressed. Because the dialog is not
        /// cancelable, Back cannot dismiss it, and the task completes only through OK. It uses
        /// MainActivityInstance, so OnCreate must have finished first.
        /// </summary>
        public System.Threading.Tasks.Task<bool> DisplayAlertWithStop(string appName, string komunikat)
        {
            var tcs = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivityInstance);
                alert.SetTitle(appName);
                alert.SetMessage(komunikat);
                alert.SetCancelable(false);
                alert.SetPositiveButton("OK", (sender, args) =>
                {
                    tcs.TrySetResult(true);
                });

                AlertDialog alertDialog = alert.Create();

                alertDialog.SetIcon(Resource.Drawable.gs1_datamatrix_36);
                alertDialog.Show();

                // Dialog buttons exist only after Show, which is why the colour is changed after
                // it.
                Android.Widget.Button nButton = alertDialog.GetButton((int)(DialogButtonType.Positive));
                // change the color to red 
                nButton.SetTextColor(Android.Graphics.Color.Red);
            });
            return tcs.Task;
        }

        public void showMessage(string text, ToastLength duration)
        {
            // A toast is made on the UI thread; the hub, the timer and the updates call this from others.
            RunOnUiThread(() =>
            {
                try
                {
                    // Any exception while building or showing the toast is swallowed, so a failed
                    // toast never interrupts the caller.
                    Toast toast = Toast.MakeText(this.ApplicationContext, text, duration);
                    toast.Show();
                }
                catch (System.Exception)
                {
                }
            });
        }

        /// <summary>
        /// Unlocks the cradle for a timeout of 15 while its LED flashes 500 ms green and 500 ms
        /// red. It does nothing when no cradle is available, and the returned result is not
        /// inspected.
        /// </summary>
        public void CradleUnlock()
        {
            if (PsObject?.Cradle != null)
            {
                int greenPeriod = 500;
                int redPeriod = 500;
                int timeout = 15; // Automatically lock after 15 seconds //

                try
                {
                    CradleLedFlashInfo ledFlashInfo = new CradleLedFlashInfo(greenPeriod, redPeriod, true);
                    CradleResults results = PsObject.Cradle.Unlock(timeout, ledFlashInfo);
                }
                catch (CradleException e)
                {
                    e.PrintStackTrace();
                }
            }
        }

        /// <summary>
        /// Uses the same LED pattern and timeout through FlashLed but does not unlock the cradle.
        /// The SetSpendDevice command and the "CradleBlink" text command both call it.
        /// </summary>
        public void CradleBlink()
        {
            if (PsObject?.Cradle != null)
            {
                int greenPeriod = 500;
                int redPeriod = 500;
                int timeout = 15;

                try
                {
                    CradleLedFlashInfo ledFlashInfo = new CradleLedFlashInfo(greenPeriod, redPeriod, true);
                    CradleResults results = PsObject.Cradle.FlashLed(timeout, ledFlashInfo);
                }
                catch (CradleException e)
                {
                    e.PrintStackTrace();
                }
            }

        }

        /// <summary>
        /// Set in OnOpened and cleared in OnDestroy. InitScanner and DeinitScanner check it before
        /// doing any work.
        /// </summary>
        private Symbol.XamarinEMDK.EMDKManager emdkManager = null;
        /// <summary>
        /// Set by InitPowerMgr and used by SetRestartDevice to submit the reset profile.
        /// </summary>
        private ProfileManager profileManager;
    }
}
