/*
 * Code-behind for a page that shows whether kiosk mode is set in an on-device XML config file and
 * lets the user switch it. It flips the setting by plain text replacement of one tag and refreshes
 * a status label by re-reading the file. The kiosk-mode and reboot buttons are shown only when
 * ConfigMB.IsAdminMode is set. While the page is visible, it sends false on the barcode reader
 * on/off message, and it sends true when the page goes away.
 */
using SoldaVo.Models;
using SoldaVo.Services;
using SoldaVo.ViewModels;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SoldaVo.Views
{
    public partial class AboutJSPage : ContentPage
    {
        /// <summary>
        /// Both services are resolved once, when the page is created, through DependencyService.
        /// </summary>
        ICradleServices cradleServices = DependencyService.Get<ICradleServices>();
        IRebootDeviceServices rebootDeviceServices = DependencyService.Get<IRebootDeviceServices>();
        string ConfigFile = "/enterprise/usr/enterprisehomescreen.xml";
        /// <summary>
        /// The state is found and changed only by exact substring match on these tags, so different
        /// spacing in the file leaves the status at "?" and makes the toggles do nothing.
        /// </summary>
        string kioskModeOff = "<kiosk_mode_enabled>0</kiosk_mode_enabled>";
        string kioskModeOn = "<kiosk_mode_enabled>1</kiosk_mode_enabled>";

        public AboutJSPage()
        {
            InitializeComponent();

            // The unlock button always starts hidden. The admin flag is read only once, at
            // construction.
            btnUnlock.IsVisible = false;
            btnEHS_KioskModeOff.IsVisible = ConfigMB.IsAdminMode;
            btnEHS_KioskModeOn.IsVisible = ConfigMB.IsAdminMode;
            btnRestartDevice.IsVisible = ConfigMB.IsAdminMode;
            // The status is read only here and after each toggle, not on every appearance.
            EHS_Status();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // OnDisappearing sends the matching true, so the two messages come in pairs.
            MessagingCenter.Send("", ConfigMB._eventBarcodeReaderOnOff, false);

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Send("", ConfigMB._eventBarcodeReaderOnOff, true);
        }

        #region Event

        void BtnUnlock_Clicked(object sender, EventArgs e)
        {
            try
            {
                cradleServices.CradleUnlock();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The OFF tag is checked first, so a file that holds both tags reads "OFF". An unreadable
        /// file shows the exception text instead of a status.
        /// </summary>
        private void EHS_Status()
        {
            string log = "EHS Status: ";
            string status = "?";

            try
            {
                if (File.Exists(ConfigFile))
                {
                    string readFile = File.ReadAllText(ConfigFile); ;
                    if (readFile.Contains(kioskModeOff))
                    {
                        status = "OFF";
                    }
                    else if(readFile.Contains(kioskModeOn))
                    {
                        status = "ON";
                    }
                }
                else
                {
                    status = "Not found cfg.";
                }

            }
            catch (Exception ex)
            {
                status = ex.Message;
            }

            ehs_Status.Text = log + status; 

        }

        void btnEHS_KioskModeOff_Clicked(System.Object sender, System.EventArgs e)
        {
            string log = string.Empty;

            try
            {            
                // If the file is missing, nothing is written and no error is added. The label then
                // reads "Not found cfg.".
                if (File.Exists(ConfigFile))
                {
                    string readFile = File.ReadAllText(ConfigFile).Replace(kioskModeOn, kioskModeOff);
                    File.WriteAllText(ConfigFile, readFile);
                }

            }
            catch (Exception ex)
            {
                log = ex.Message;
            }

            // Re-reads the file afterwards, so the label reflects what was actually written, not
            // what was requested, and adds the error of a failed write.
            EHS_Status();
            // For example, if the write is denied, the label shows "EHS Status: ON" followed by
            // the error message.
            ehs_Status.Text += log == string.Empty ? "" : " " + log;
        }

        /// <summary>
        /// This mirrors the OFF handler, replacing every OFF tag with the ON tag.
        /// </summary>
        void btnEHS_KioskModeOn_Clicked(System.Object sender, System.EventArgs e)
        {
            string log = string.Empty;

            try
            {
                if (File.Exists(ConfigFile))
                {                   
                    string readFile = File.ReadAllText(ConfigFile).Replace(kioskModeOff, kioskModeOn); ;
                    File.WriteAllText(ConfigFile, readFile);

                }

            }
            catch (Exception ex)
            {
                log = ex.Message;
            }

            EHS_Status();
            ehs_Status.Text += log == string.Empty ? "" : " " + log;
        }

        void btnRestartDevice_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                rebootDeviceServices.RebootDevice();

            }
            catch (Exception ex)
            {
                // Any exception from the reboot call is reported as not supported, whatever its
                // cause.
                ehs_Status.Text = "Reboot Error: Not Support";
            }
        }


        #endregion
    }
}
