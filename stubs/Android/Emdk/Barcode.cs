// Stand-in for Zebra's Symbol.XamarinEMDK.Barcode: the terminal's scanner. What the host scans
// (Scanner.HostScan) reaches every enabled scanner as Data, followed by its Idle status; a disabled
// scanner drops it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symbol.XamarinEMDK.Barcode
{
    /// <summary>
    /// Every enabled scanner takes each HostScan whether or not Read armed it, unlike EMDK, where a
    /// read ends after one scan and must be requested again. Data and Status events are raised at
    /// once on the calling thread.
    /// </summary>
    public enum ScannerResults
    {
        Success,
        Failure,
    }

    public class ScannerException : Java.Lang.Exception
    {
        public ScannerException(string message) : base(message) { }
    }

    public class BarcodeManager : Java.Lang.Object
    {
        public enum DeviceIdentifier
        {
            Default,
        }

        readonly List<Scanner> scanners = new List<Scanner>();

        public Scanner GetDevice(DeviceIdentifier deviceIdentifier)
        {
            var scanner = new Scanner();
            lock (scanners)
                scanners.Add(scanner);
            return scanner;
        }

        internal void Release()
        {
            lock (scanners)
            {
                scanners.ForEach(s => s.Release());
                scanners.Clear();
            }
        }
    }

    public class Scanner : Java.Lang.Object
    {
        static readonly List<Scanner> connected = new List<Scanner>();

        public class DataEventArgs : EventArgs
        {
            public DataEventArgs(ScanDataCollection p0) { P0 = p0; }

            public ScanDataCollection P0 { get; }
        }

        public class StatusEventArgs : EventArgs
        {
            public StatusEventArgs(StatusData p0) { P0 = p0; }

            public StatusData P0 { get; }
        }

        public event EventHandler<DataEventArgs> Data;

        public event EventHandler<StatusEventArgs> Status;

        internal Scanner()
        {
            lock (connected)
                connected.Add(this);
        }

        public bool IsEnabled { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
            OnStatus(StatusData.ScannerStates.Idle);
        }

        public void Disable()
        {
            IsEnabled = false;
            OnStatus(StatusData.ScannerStates.Disabled);
        }

        // Arms the scanner for the next trigger press.
        public void Read()
        {
            if (!IsEnabled)
                throw new ScannerException("the scanner is not enabled");
            OnStatus(StatusData.ScannerStates.Waiting);
        }

        internal void Release()
        {
            IsEnabled = false;
            lock (connected)
                connected.Remove(this);
        }

        void OnStatus(StatusData.ScannerStates state) => Status?.Invoke(this, new StatusEventArgs(new StatusData(state)));

        /// <summary>The host scans one barcode (a 2D code may carry several lines). Whether any enabled scanner took it.</summary>
        public static bool HostScan(string data)
        {
            List<Scanner> enabled;
            lock (connected)
                enabled = connected.Where(s => s.IsEnabled).ToList();
            if (string.IsNullOrEmpty(data) || enabled.Count == 0)
                return false;
            foreach (var scanner in enabled)
            {
                var scanned = new ScanDataCollection(ScannerResults.Success, new List<ScanDataCollection.ScanData> { new ScanDataCollection.ScanData(data) });
                scanner.Data?.Invoke(scanner, new DataEventArgs(scanned));
                scanner.OnStatus(StatusData.ScannerStates.Idle);
            }
            return true;
        }
    }

    public class ScanDataCollection : Java.Lang.Object
    {
        public class ScanData : Java.Lang.Object
        {
            public ScanData(string data) { Data = data; }

            public string Data { get; }
        }

        readonly IList<ScanData> scanData;

        public ScanDataCollection(ScannerResults result, IList<ScanData> scanData)
        {
            Result = result;
            this.scanData = scanData;
        }

        public ScannerResults Result { get; }

        public IList<ScanData> GetScanData() => scanData;
    }

    public class StatusData : Java.Lang.Object
    {
        public enum ScannerStates
        {
            Idle,
            Waiting,
            Disabled,
        }

        public StatusData(ScannerStates state) { State = state; }

        public ScannerStates State { get; }
    }
}
