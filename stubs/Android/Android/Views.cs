// Stand-in for Mono.Android's Android.Views window attributes: the activity's window keeps the flags
// the app sets (there is no screen to apply them to).
using System;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        readonly WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        // Android hands out the live attributes and copies the values it is given.
        public WindowManagerLayoutParams Attributes
        {
            get => attributes;
            set => attributes.Flags = value.Flags;
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }
}
