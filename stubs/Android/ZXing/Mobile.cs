// Stand-in for the ZXing.Net.Mobile package (the camera): a Scan() or a shown ZXingScannerPage waits
// for the picture the host shows it (MobileBarcodeScanner.HostPicture); the code is a ZXing.Result
// of the real ZXing.Net package.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        static readonly object gate = new object();
        static TaskCompletionSource<Result> waiting;

        public string TopText { get; set; }

        /// <summary>A camera Scan() is waiting for a picture.</summary>
        public static bool HostWaiting
        {
            get { lock (gate) return waiting != null; }
        }

        public Task<Result> Scan()
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<Result> replaced;
            lock (gate)
            {
                replaced = waiting;
                waiting = scan;
            }
            replaced?.TrySetResult(null);
            Console.WriteLine("[camera] " + TopText);
            return scan.Task;
        }

        /// <summary>The host shows the camera a code (null: the user backs out). Whether a scan took it.</summary>
        public static bool HostPicture(string codeOrNull)
        {
            TaskCompletionSource<Result> scan;
            lock (gate)
            {
                scan = waiting;
                waiting = null;
            }
            var result = codeOrNull == null ? null : new Result(codeOrNull, null, null, BarcodeFormat.QR_CODE);
            var taken = scan?.TrySetResult(result) ?? false;
            var page = ZXingScannerPage.HostCurrent;
            if (result != null && page != null && page.IsScanning)
            {
                page.RaiseScanResult(result);
                taken = true;
            }
            return taken;
        }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        /// <summary>The scanner page on the screen, or null.</summary>
        public static ZXingScannerPage HostCurrent { get; private set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            HostCurrent = this;
            Console.WriteLine("[camera] " + Title);
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            if (HostCurrent == this)
                HostCurrent = null;
            base.OnDisappearing();
        }

        internal void RaiseScanResult(Result result) => OnScanResult?.Invoke(result);
    }
}
