// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init/Forms.Context and FormsAppCompatActivity,
// as TelriLia.Android calls them.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle) { Context = activity; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>The app's MainPage is what the phone shows.</summary>
        protected void LoadApplication(Application application) { Application.Current = application; }
    }
}
