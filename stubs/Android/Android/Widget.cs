// Stand-in for Mono.Android's Android.Widget: Toast prints its text (and keeps it for the host), a
// dialog's Button keeps its text colour.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        /// <summary>Every text shown so far, oldest first.</summary>
        public static List<string> HostShown { get; } = new List<string>();

        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            lock (HostShown)
                HostShown.Add(text);
            Console.WriteLine("[toast] " + text);
        }
    }

    public class Button : Java.Lang.Object
    {
        public Button(Context context) { }

        public int CurrentTextColor { get; private set; }

        public void SetTextColor(Android.Graphics.Color color) => CurrentTextColor = color.ToArgb();
    }
}
