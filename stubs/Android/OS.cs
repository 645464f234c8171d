// Stand-in for Mono.Android's Android.OS: Bundle, IBinder and Environment (the shared storage), as TelriLia.Android calls them.
using System.IO;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public static class Environment
    {
        /// <summary>The phone's shared storage: the folder sdcard in the home folder.</summary>
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "sdcard"));
    }
}
