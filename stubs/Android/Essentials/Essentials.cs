// Stand-in for Xamarin.Essentials' device parts: AppInfo (the running program's version), Battery
// (power the host plugs and unplugs; the terminal starts in its cradle on AC) and Platform.
using System;
using System.Reflection;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }

    public enum BatteryPowerSource
    {
        Unknown,
        Battery,
        AC,
        Usb,
        Wireless,
    }

    public enum BatteryState
    {
        Unknown,
        Charging,
        Discharging,
        Full,
        NotCharging,
        NotPresent,
    }

    public class BatteryInfoChangedEventArgs : EventArgs
    {
        public BatteryInfoChangedEventArgs(double level, BatteryState state, BatteryPowerSource source)
        {
            ChargeLevel = level;
            State = state;
            PowerSource = source;
        }

        public double ChargeLevel { get; }

        public BatteryState State { get; }

        public BatteryPowerSource PowerSource { get; }
    }

    public static class Battery
    {
        public static double ChargeLevel { get; private set; } = 1.0;

        public static BatteryState State { get; private set; } = BatteryState.Charging;

        public static BatteryPowerSource PowerSource { get; private set; } = BatteryPowerSource.AC;

        public static event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged;

        /// <summary>The host plugs the terminal in (AC, Usb) or takes it off power (Battery).</summary>
        public static void HostSetPower(BatteryPowerSource source)
        {
            var state = source == BatteryPowerSource.AC || source == BatteryPowerSource.Usb ? BatteryState.Charging : BatteryState.Discharging;
            // As Essentials does, the event comes only when something changed.
            if (source == PowerSource && state == State)
                return;
            PowerSource = source;
            State = state;
            BatteryInfoChanged?.Invoke(null, new BatteryInfoChangedEventArgs(ChargeLevel, State, PowerSource));
        }
    }

    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }

        // Essentials answers its own pending permission requests here; the stand-in makes none.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
