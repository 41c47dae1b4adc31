// Stand-in for Zebra's Symbol.XamarinEMDK.PersonalShopper: the cradle the terminal sits in. Each
// command prints what the cradle would do.
using System;

namespace Symbol.XamarinEMDK.PersonalShopper
{
    public enum CradleResults
    {
        Success,
    }

    public class CradleException : Java.Lang.Exception
    {
        public CradleException(string message) : base(message) { }
    }

    public class CradleLedFlashInfo : Java.Lang.Object
    {
        public CradleLedFlashInfo(int onDuration, int offDuration, bool smoothEffect)
        {
            OnDuration = onDuration;
            OffDuration = offDuration;
            SmoothEffect = smoothEffect;
        }

        public int OnDuration { get; }

        public int OffDuration { get; }

        public bool SmoothEffect { get; }

        public override string ToString() =>
            $"LED flashing {OnDuration} ms on, {OffDuration} ms off{(SmoothEffect ? ", smoothly" : "")}";
    }

    public class PersonalShopperMgr : Java.Lang.Object
    {
        public Cradle Cradle { get; } = new Cradle();
    }

    public class Cradle : Java.Lang.Object
    {
        public void Enable() => Console.WriteLine("[cradle] enabled");

        public void Disable() => Console.WriteLine("[cradle] disabled");

        /// <summary>
        /// Unlock and FlashLed only print and always return Success, and Enable and Disable only
        /// print; on a device these calls drive the cradle's lock and LEDs and can fail.
        /// </summary>
        public CradleResults Unlock(int unlockDuration, CradleLedFlashInfo ledFlashInfo)
        {
            Console.WriteLine($"[cradle] unlocked for {unlockDuration} s, {ledFlashInfo}");
            return CradleResults.Success;
        }

        public CradleResults FlashLed(int flashCount, CradleLedFlashInfo ledFlashInfo)
        {
            Console.WriteLine($"[cradle] {ledFlashInfo}, {flashCount} times");
            return CradleResults.Success;
        }
    }
}
