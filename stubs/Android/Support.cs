// Stand-in for the Android support library's FileProvider (Android.Support.V4.Content), as TelriLia.Android calls it:
// the content: Uri of a file in the shared storage, which another app may read when the intent grants it, under
// a provider that the app's AndroidManifest.xml declares with that authority; its paths (Resources/xml/file_paths.xml)
// name the shared storage "sdcard". Android throws when the authority or the file's root is not declared.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Support.V4.Content
{
    public class FileProvider : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Platform.Manifest.Descendants("provider").Any(p => (string)p.Attribute(android + "authorities") == authority))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            string path = Path.GetRelativePath(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, file.AbsolutePath);
            if (path.StartsWith("..") || Path.IsPathRooted(path))
                throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
            return new Android.Net.Uri("content://" + authority + "/sdcard/" + path);
        }
    }
}
