// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication sets the app's pages
// going headless (see Host) instead of building native views.
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => Host.Load(application);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Host.Unload();
        }
    }
}
