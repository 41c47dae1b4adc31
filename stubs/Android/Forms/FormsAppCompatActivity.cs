// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication sets the app's pages
// going headless (see Host) instead of building native views; the back key goes to those pages.
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => Host.Load(application);

        // The device's back key goes to the app's pages first: the current page may refuse it, or the Shell pops it.
        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Host.Unload();
        }
    }
}
