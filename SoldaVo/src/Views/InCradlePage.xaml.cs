/*
 * Shows a lock screen while the terminal sits in its cradle, and releases the cradle after a valid
 * PIN or an admin barcode scan. OnAppearing fills the version, device and power labels and
 * subscribes to barcode, connection-status, culture and power messages through MessagingCenter,
 * and OnDisappearing removes those same four subscriptions. A correct PIN calls CradleUnlock,
 * overwrites the user PIN in ConfigMB and pops the page. The back button only refocuses the PIN
 * field. ConfigMB's shared flags carry the scan lock, the user PIN and admin mode between this
 * page and the rest of the app.
 */
using SoldaVo.Languages;
using SoldaVo.Localization;
using SoldaVo.Models;
using SoldaVo.Services;
using SoldaVo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SoldaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InCradlePage : ContentPage
    {
        /// <summary>
        /// Resolved once per page instance and used for every cradle unlock on this page.
        /// </summary>
        ICradleServices cradleServices = DependencyService.Get<ICradleServices>();

        public InCradlePage()
        {
            InitializeComponent();
            // Both start hidden, and this file's code never makes them visible again.
            unlockpinEntry.IsVisible = false;
            msgToUnlock.IsVisible = false;
        }
        /// <summary>
        /// Counts taps on the service button and is reset to 0 whenever a connection-status message
        /// arrives.
        /// </summary>
        private int clickedCount = 0;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            inCradleText.Text = AppInfo.VersionString;
            RefreshDeviceIdInfo();

            MessagingCenter.Subscribe<string>(this, ConfigMB._eventBarcodeRead, label =>
            {
                // The busy flag is set before posting and cleared only after the scan is handled
                // on the main thread, so scans arriving in between are dropped rather than queued.
                if (!ConfigMB._scanBusy)
                {
                    ConfigMB._scanBusy = true;
                    
                    Device.BeginInvokeOnMainThread(() =>
                     {
                         OnDataWedgeRead(label.Replace(Environment.NewLine, ""));
                         ConfigMB._scanBusy = false;
                     });
                }
            });

            MessagingCenter.Subscribe<string>(this, ConfigMB._eventSignalRStatus, label =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // For example, a status of "Online" with two pages on the navigation stack
                    // shows "Online (2)".
                    LabOnlineStatus.Text = $"{label} ({Navigation.NavigationStack.Count})";
                    clickedCount = 0;
                    RefreshDeviceIdInfo();
                });
            });

            // Registered under an empty message name, and OnDisappearing unsubscribes with the
            // same key.
            MessagingCenter.Subscribe<object, CultureChangedMessage>(this, string.Empty, OnCultureChanged);

            MessagingCenter.Subscribe<BatterySimpleService>(this, ConfigMB._eventPowerChange, battery =>
            {
                // PowerSource is read when the message arrives, but ChargeLevel is read later on
                // the main thread; a ChargeLevel of 0.5 shows as 50%.
                var powerSourceTmp = battery.PowerSource;

                Device.BeginInvokeOnMainThread(() =>
                {
                    LabPowerStatus.Text = $"{powerSourceTmp} {battery.ChargeLevel * 100}%";
                });

            });

            // Fills the power label from the last stored battery state so it is not blank until
            // the first power-change message.
            BatteryOnStart();

        }

        private void BatteryOnStart()
        {
            var powerSourceTmp = BatteryLastState.PowerSource;

            Device.BeginInvokeOnMainThread(() =>
            {
                LabPowerStatus.Text = $"{powerSourceTmp} {BatteryLastState.ChargeLevel * 100}%";
            });
        }

        private void RefreshDeviceIdInfo()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LabDeviceId.Text = DeviceStatusService.DeviceId + "\r\n" + DeviceStatusService.DeviceNameFromApi + "\r\n" + DeviceStatusService.DeviceLastProductUpdateTimeStemp;
            });
        }

        void OnCultureChanged(object s, CultureChangedMessage ccm)
        {
            // "0" is written by the admin barcode handler, and only then does this handler unlock
            // the cradle; a plain culture change just pops the page and leaves the cradle and PIN
            // untouched.
            if (ConfigMB.UnCradlePinUser == "0")
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                {
                    // Any exception from the pop is swallowed so the handler never throws.
                    await App.Current.MainPage.Navigation.PopAsync();
                }
                catch (Exception)
                {
                }
            });

                cradleServices.CradleUnlock();

                // Overwritten so that "0" no longer matches as the user PIN.
                ConfigMB.UnCradlePinUser = "????";
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                {
                    await App.Current.MainPage.Navigation.PopAsync();
                }
                catch (Exception)
                {
                }
            });

            }

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels back navigation and keeps the user on the lock screen.
            SetKeyboard();
            return true;
        }

        private async void SetKeyboard()
        {
            // Waits 600 ms before focusing, and being async void, its callers never wait for it.
            await Task.Delay(600);
            unlockpinEntry.Focus();
        }

        // the service PIN with the current minute, or the admin PIN
        private static bool IsServiceOrAdminPin(string tekst)
        {
            // For example, a service PIN of 12 entered at 14:05 must be typed as 1205, so the
            // accepted value changes every minute.
            string adminTekst = ConfigMB.UnCradlePinService + DateTime.Now.ToString("mm");
            return tekst == adminTekst || tekst == ConfigMB.UnCradlePinAdmin;
        }

        // validates the enterd unlock pin
        private bool UnlockPinValidation()
        {
            bool b = false;

            string tekst = unlockpinEntry.Text;
            if (tekst != ConfigMB.UnCradlePinUser && !IsServiceOrAdminPin(tekst))
            {
                return b;
            }

            b = true;
            // The user PIN turns admin mode off, while the service or admin PIN turns it on.
            if (tekst == ConfigMB.UnCradlePinUser)
                ConfigMB.IsAdminMode = false;
            else
                ConfigMB.IsAdminMode = true;


            return b;

        }

        private async void unlockpinEntry_Completed(object sender, EventArgs e)
        {
            if (UnlockPinValidation())
            {
                cradleServices.CradleUnlock();

                // Overwritten after unlocking so the same user PIN can no longer open the cradle.
                ConfigMB.UnCradlePinUser = "????";

                await App.Current.MainPage.Navigation.PopAsync();

            }
            else
            {
                // Clearing the text fires TextChanged with length 0, which does nothing.
                unlockpinEntry.Text = "";
                unlockpinEntryMessage.Text = LanguageResources.msgIncorrectPin;
                SetKeyboard();
            }
        }

        // barcode scan worker

        private void OnDataWedgeRead(string code)
        {
            // Compared after the subscriber has stripped newlines from the scanned value.
            if (code == ConfigMB.BarcodeAdminCode)
            {
                ConfigMB.UnCradlePinUser = "0";
                // Reuses the culture handler's "0" branch to unlock and pop; the handler does not
                // read the culture passed here.
                OnCultureChanged(this, new CultureChangedMessage("pl"));
            }
        }

        private void unlockpinEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The fourth character triggers validation automatically, and a valid PIN hides the
            // keyboard before Completed unlocks.
            if (unlockpinEntry.Text.Length == 4)
            {
                if (UnlockPinValidation())
                {
                    unlockpinEntry.Unfocus();
                }
                // Runs whether or not the PIN is valid, so a wrong four-digit entry is cleared and
                // reported straight away.
                unlockpinEntry_Completed(sender, e);
            }
        }

        // unsubscribe the events so the barcode value is read on the current page and a page left
        // behind keeps no handler
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>(this, ConfigMB._eventBarcodeRead);
            MessagingCenter.Unsubscribe<string>(this, ConfigMB._eventSignalRStatus);
            MessagingCenter.Unsubscribe<object, CultureChangedMessage>(this, string.Empty);
            MessagingCenter.Unsubscribe<BatterySimpleService>(this, ConfigMB._eventPowerChange);
        }

        // seven taps ask for the service or admin PIN before the terminal is released
        async void ServiceImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            clickedCount++;
            // Prompts only at exactly seven taps; further taps do nothing until a status message
            // resets the counter.
            if (clickedCount == 7)
            {
                string pin = await DisplayPromptAsync(LanguageResources.txtAppName, "PIN", LanguageResources.btnOK, LanguageResources.btnCancel, "PIN", 6, Keyboard.Numeric);
                if (!IsServiceOrAdminPin(pin))
                {
                    unlockpinEntryMessage.Text = LanguageResources.msgIncorrectPin;
                    return;
                }
                // This path skips CradleUnlock, and after setting admin mode it navigates to
                // UnCradlePage.
                App.Current.MainPage.Navigation.PopAsync();
                ConfigMB.IsAdminMode = true;
                Shell.Current.GoToAsync("UnCradlePage");
            }
        }
    }
}
