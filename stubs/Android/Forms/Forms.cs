// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: sets Xamarin.Forms going without Android, with the
// main loop (MainLoop) as the UI thread and no native views.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments are ignored, whereas the Android Forms.Init uses the activity as its
        /// context for native services.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new HeadlessPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        // No native theme here, so no system styles.
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != MainLoop.Instance.ThreadId;

        /// <summary>
        /// This is always Light, whereas the Android platform reports the device's light or dark
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Instance.Post(_ => action(), null);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        // Android's sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.Instance.StartTimer(interval, callback);

        // Not called by the app: no native views, animations, storage, browser or downloads on this host.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw NotHere();
        public Ticker CreateTicker() => throw NotHere();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw NotHere();
        public void OpenUriAction(Uri uri) => throw NotHere();
        public void QuitApplication() => throw NotHere();
        public string GetHash(string input) => throw NotHere();
        public string GetMD5Hash(string input) => throw NotHere();
        public Color GetNamedColor(string name) => throw NotHere();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw NotHere();

        static NotSupportedException NotHere() => new NotSupportedException("not on the headless host");
    }
}
