[assembly: Xamarin.Forms.Dependency(typeof(TelriLia.Droid.Androidversion))]
namespace TelriLia.Droid
{
    using TelriLia.interfaces;
    using Android.Content;
    using Android.Content.PM;
    using Xamarin.Forms;
    public class Androidversion : Java.Lang.Object, IVersionCheck
    {
        public string Version
        {
            get
            {
                var context = Forms.Context;
                var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                return version.VersionCode.ToString();
            }
        }
    }
}
