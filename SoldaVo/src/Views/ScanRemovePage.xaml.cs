/*
 * Waits for a barcode broadcast through MessagingCenter, strips newlines from it, pops itself and
 * passes the text to OnBarcodeResults listeners. The shared ConfigMB._scanBusy flag drops scans
 * that arrive while one is being handled. Leaving without a scan raises the event with an empty
 * string.
 */
using System;
using SoldaVo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SoldaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanRemovePage : ContentPage
    {
        public event EventHandler<string> OnBarcodeResults;
        /// <summary>
        /// Stays empty until a scan arrives, which lets OnDisappearing tell a cancel apart from a
        /// scan.
        /// </summary>
        string readBarcode = string.Empty;

        public ScanRemovePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed on each appearance and removed in OnDisappearing, so only a visible page
            // reacts.
            MessagingCenter.Subscribe<string>(this, ConfigMB._eventBarcodeRead, (label) => {
                if (!ConfigMB._scanBusy)
                {
                    ConfigMB._scanBusy = true;

                    Device.BeginInvokeOnMainThread(() => {
                        // Where NewLine is "\n", "123\n" becomes "123".
                        readBarcode = label.Replace(System.Environment.NewLine, "");
                        Application.Current.MainPage.Navigation.PopAsync();
                        OnBarcodeResults.Invoke(this, readBarcode);
                        // Cleared once the scan is handled, so a scan arriving before then is dropped.
                        ConfigMB._scanBusy = false;
                    });
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (string.IsNullOrEmpty(readBarcode))
            {
                OnBarcodeResults.Invoke(this, readBarcode);
            }

            MessagingCenter.Unsubscribe<string>(this, ConfigMB._eventBarcodeRead);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false lets the default back navigation go ahead.
            return false;
        }
    }
}
