// The stand-in phone's Android side: boot and launch from the app's AndroidManifest.xml, the file
// chooser's answer, and the notification shade and opened files for the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;

namespace Phone
{
    static class Droid
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static Type Class(XElement e) => Assembly.Load("TelriLia.Android").GetType((string)e.Attribute(A + "name"), true);
        static string DataDir => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents");

        /// <summary>BOOT_COMPLETED to the receivers that ask for it; an app never launched is stopped and gets none.</summary>
        public static void Boot()
        {
            Platform.Reset();
            if (!Directory.Exists(DataDir)) return;
            foreach (var receiver in Platform.Manifest.Descendants("receiver")
                .Where(r => r.Descendants("action").Any(a => (string)a.Attribute(A + "name") == "android.intent.action.BOOT_COMPLETED")))
                Platform.Broadcast(Class(receiver), "android.intent.action.BOOT_COMPLETED");
        }

        /// <summary>Starts the activity that the manifest names as launcher; the app's files live in the home folder.</summary>
        public static void Launch()
        {
            Directory.CreateDirectory(DataDir);
            var launcher = Platform.Manifest.Descendants("activity")
                .First(a => a.Descendants("category").Any(c => (string)c.Attribute(A + "name") == "android.intent.category.LAUNCHER"));
            Platform.Launch(Class(launcher));
        }

        /// <summary>Answers a file chooser: the activity's (StartActivityForResult), else the file picker's.</summary>
        public static void ChooseFile(string path)
        {
            if (!Platform.Answer(path)) Plugin.FilePicker.CrossFilePicker.Current.Pending?.TrySetResult(path);
        }

        public static string Status()
        {
            var sb = new StringBuilder();
            foreach (var n in Platform.Notifications)
                sb.AppendLine("notification: " + n.Title + ": " + n.Text + (n.Picture ? " (picture)" : ""));
            foreach (var o in Xamarin.Forms.Host.Opened) sb.AppendLine("opened: " + o);
            if (Platform.Request != null || Plugin.FilePicker.CrossFilePicker.Current.Pending != null) sb.AppendLine("file chooser open");
            return sb.ToString();
        }
    }
}
