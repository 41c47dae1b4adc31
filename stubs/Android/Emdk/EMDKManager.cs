// Stand-in for Zebra's Symbol.XamarinEMDK core: EMDKManager opens at once on the stand-in device and
// hands out its features; ProfileManager prints what a profile would make the device do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Symbol.XamarinEMDK.Barcode;
using Symbol.XamarinEMDK.PersonalShopper;

namespace Symbol.XamarinEMDK
{
    /// <summary>
    /// Hands out one cached manager per feature type. ProcessProfileAsync only prints the
    /// name-value pairs and changes nothing on the host. Releasing the barcode feature disables its
    /// scanners, so HostScan skips them.
    /// </summary>
    public class EMDKResults : Java.Lang.Object
    {
        public enum STATUS_CODE
        {
            Success,
            Failure,
            CheckXml,
            Processing,
        }

        public EMDKResults(STATUS_CODE statusCode) { StatusCode = statusCode; }

        public STATUS_CODE StatusCode { get; }
    }

    public class EMDKManager : Java.Lang.Object
    {
        public interface IEMDKListener
        {
            void OnOpened(EMDKManager emdkManager);

            void OnClosed();
        }

        public enum FEATURE_TYPE
        {
            Barcode,
            Profile,
            Personalshopper,
        }

        readonly Dictionary<FEATURE_TYPE, Java.Lang.Object> features = new Dictionary<FEATURE_TYPE, Java.Lang.Object>();

        // The EMDK service answers on the main thread once it is bound: after the caller's OnCreate
        // when a main loop runs, at once otherwise.
        public static EMDKResults GetEMDKManager(Context context, IEMDKListener listener)
        {
            var manager = new EMDKManager();
            var mainLoop = SynchronizationContext.Current;
            if (mainLoop != null)
                mainLoop.Post(_ => listener.OnOpened(manager), null);
            else
                listener.OnOpened(manager);
            return new EMDKResults(EMDKResults.STATUS_CODE.Success);
        }

        public Java.Lang.Object GetInstance(FEATURE_TYPE featureType)
        {
            lock (features)
            {
                if (!features.TryGetValue(featureType, out var feature))
                {
                    switch (featureType)
                    {
                        case FEATURE_TYPE.Barcode: feature = new BarcodeManager(); break;
                        case FEATURE_TYPE.Profile: feature = new ProfileManager(); break;
                        default: feature = new PersonalShopperMgr(); break;
                    }
                    features.Add(featureType, feature);
                }
                return feature;
            }
        }

        public void Release(FEATURE_TYPE featureType)
        {
            lock (features)
            {
                if (features.Remove(featureType, out var feature) && feature is BarcodeManager barcode)
                    barcode.Release();
            }
        }

        public void Release()
        {
            lock (features)
                foreach (var type in features.Keys.ToList())
                    Release(type);
        }
    }

    public class ProfileManager : Java.Lang.Object
    {
        public enum PROFILE_FLAG
        {
            Set,
        }

        public class ResultData : Java.Lang.Object
        {
            public ResultData(EMDKResults result) { Result = result; }

            public EMDKResults Result { get; }
        }

        public class DataEventArgs : EventArgs
        {
            public DataEventArgs(ResultData p0) { P0 = p0; }

            public ResultData P0 { get; }
        }

        public event EventHandler<DataEventArgs> Data;

        // PowerMgr's ResetAction values (Zebra MX) and what the device then does.
        static readonly Dictionary<string, string> resetActions = new Dictionary<string, string>
        {
            ["0"] = "does nothing",
            ["1"] = "goes to sleep",
            ["4"] = "reboots",
        };

        /// <summary>EMDK's form: emdkName.paramName=paramValue.</summary>
        public static string CreateNameValuePair(string emdkName, string paramName, string paramValue) =>
            $"{emdkName}.{paramName}={paramValue}";

        // The device applies the named profile with these values replaced, then reports its result
        // (an XML to check) through Data.
        public EMDKResults ProcessProfileAsync(string profileName, PROFILE_FLAG profileFlag, string[] extraData)
        {
            foreach (var pair in extraData ?? new string[0])
            {
                var value = pair.Substring(pair.IndexOf('=') + 1);
                var action = pair.Contains(".ResetAction=") && resetActions.TryGetValue(value, out var does) ? ": the device " + does : "";
                Console.WriteLine($"[device] profile {profileName} ({profileFlag}) {pair}{action}");
            }
            // The result comes on a thread-pool thread with CheckXml whatever the pairs held,
            // since no profile is actually applied.
            Task.Run(() => Data?.Invoke(this, new DataEventArgs(new ResultData(new EMDKResults(EMDKResults.STATUS_CODE.CheckXml)))));
            return new EMDKResults(EMDKResults.STATUS_CODE.Processing);
        }
    }
}
