// Stand-in for the Resource class that Xamarin.Android's build generates into the app (Resource.designer.cs)
// from its Resources folder: the ids of the drawables that 002_TelriLia names (Icon1, the app's icon, which
// AndroidManifest.xml also names). The value is the stand-in's own: nothing is drawn here.
namespace TelriLia.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int Icon1 = 2130837504;
        }
    }
}
