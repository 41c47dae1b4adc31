// Stand-in for Mono.Android's Android.App: the Activity lifecycle as the host calls it, its UI thread (the main loop), the
// application context, and AlertDialog, which prints itself and waits for the host's answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : Context
    {
        public Activity()
        {
            // In this stub, the first activity made becomes Application.Context and stays so. On
            // Android that property gives the application's own context, never an activity.
            Application.Context ??= this;
        }

        public Window Window { get; } = new Window();

        // What Android does when it starts the activity (its window attached after it is created) and ends it.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnAttachedToWindow();
        }

        public void PerformDestroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnDestroy() { }

        public virtual void OnAttachedToWindow() { }

        /// <summary>
        /// The empty body makes Back do nothing in this stub. Android's default OnBackPressed
        /// finishes the activity.
        /// </summary>
        public virtual void OnBackPressed() { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        // On the UI thread (the one pumping the main loop) the action runs at once, from any other it is queued there.
        public void RunOnUiThread(Action action)
        {
            var mainLoop = Xamarin.Forms.Platform.Android.MainLoop.Instance;
            if (Environment.CurrentManagedThreadId == mainLoop.ThreadId)
                action();
            else
                mainLoop.Post(_ => action(), null);
        }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class ActivityManager : Java.Lang.Object
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class AlertDialog : Java.Lang.Object
    {
        static readonly List<AlertDialog> shown = new List<AlertDialog>();

        readonly string title, message;
        readonly List<DialogButton> buttons;

        internal sealed class DialogButton
        {
            internal DialogButtonType Which;
            internal string Text;
            internal EventHandler<DialogClickEventArgs> Handler;
            internal Button View;
        }

        AlertDialog(Builder builder)
        {
            title = builder.Title;
            message = builder.Message;
            Cancelable = builder.Cancelable;
            buttons = builder.Buttons
                .Select(b => new DialogButton { Which = b.Which, Text = b.Text, Handler = b.Handler, View = new Button(builder.Context) })
                .ToList();
        }

        /// <summary>The dialog on top of the screen, or null.</summary>
        public static AlertDialog HostOpen
        {
            get { lock (shown) return shown.Count > 0 ? shown[shown.Count - 1] : null; }
        }

        /// <summary>"title: message [buttons]".</summary>
        public string HostText => $"{title}: {message} [{string.Join("/", buttons.Select(b => b.Text))}]";

        /// <summary>The host taps a button of the open dialog: its handler runs and the dialog closes.</summary>
        public static bool HostPress(DialogButtonType which) => HostOpen?.Press(b => b.Which == which) ?? false;

        /// <summary>The same, naming the button by its text.</summary>
        public static bool HostPress(string buttonText) =>
            HostOpen?.Press(b => string.Equals(b.Text, buttonText, StringComparison.OrdinalIgnoreCase)) ?? false;

        bool Press(Predicate<DialogButton> match)
        {
            var button = buttons.Find(match);
            if (button == null)
                return false;
            button.Handler?.Invoke(this, new DialogClickEventArgs((int)button.Which));
            Dismiss();
            return true;
        }

        public bool Cancelable { get; }

        public int IconId { get; private set; }

        public void SetIcon(int iconId) => IconId = iconId;

        /// <summary>
        /// Nothing is drawn in this stub. The dialog is only printed and stacked for HostOpen until
        /// a HostPress or Dismiss removes it, so Cancelable has no effect.
        /// </summary>
        public void Show()
        {
            lock (shown)
            {
                if (shown.Contains(this))
                    return;
                shown.Add(this);
            }
            Console.WriteLine("[dialog] " + HostText);
        }

        public void Dismiss()
        {
            lock (shown)
                shown.Remove(this);
        }

        public Button GetButton(int whichButton) => buttons.Find(b => (int)b.Which == whichButton)?.View;

        public class Builder : Java.Lang.Object
        {
            internal readonly Context Context;
            internal string Title, Message;
            internal bool Cancelable = true;
            internal readonly List<DialogButton> Buttons = new List<DialogButton>();

            public Builder(Context context) { Context = context; }

            public Builder SetTitle(string title) { Title = title; return this; }

            public Builder SetMessage(string message) { Message = message; return this; }

            public Builder SetCancelable(bool cancelable) { Cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Buttons.RemoveAll(b => b.Which == DialogButtonType.Positive);
                Buttons.Add(new DialogButton { Which = DialogButtonType.Positive, Text = text, Handler = handler });
                return this;
            }

            public AlertDialog Create() => new AlertDialog(this);
        }
    }
}
