// Stand-in for Mono.Android's Android.Content (Context, Intent, BroadcastReceiver, dialog button
// types), Android.Content.PM (manifest and permission enums) and Android.Content.Res.AssetManager,
// which opens the app's assets from the Assets folder beside the running program.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public AssetManager Assets { get; } = new AssetManager();

        public Context ApplicationContext => Android.App.Application.Context;
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    // Nothing here sends the app an intent with extras, so none is ever present.
    public class Intent : Java.Lang.Object
    {
        public string GetStringExtra(string name) => null;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) =>
            File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}
