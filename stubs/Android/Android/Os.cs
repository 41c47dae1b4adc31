// Stand-in for Mono.Android's Android.OS.Bundle, Android.Provider.Settings.Secure (the Android ID
// comes from the host's setting) and Android.Util.Log (written to the trace, as logcat is not the
// screen).
using System.Diagnostics;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The stand-in device's Android ID.</summary>
            public static string HostAndroidId { get; set; } = "a1b2c3d4e5f60708";

            public static string GetString(Android.Content.ContentResolver resolver, string name) =>
                name == AndroidId ? HostAndroidId : null;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            var line = $"D/{tag}: {msg}";
            Trace.WriteLine(line);
            return line.Length;
        }
    }
}
