// Stand-in for Mono.Android's Android.Content and Android.Content.PM: Context, Intent, BroadcastReceiver,
// ContentResolver, the package manager (it reads the app's AndroidManifest.xml), as TelriLia.Android calls them.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Database;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        /// <summary>Android starts it after the current callback returns (Platform).</summary>
        public void StartService(Intent service) => Platform.StartService(service);

        /// <summary>Opens the intent's file or link outside the app: the phone shows it.</summary>
        public void StartActivity(Intent intent) => Xamarin.Forms.Host.Opened.Add(intent.Data?.ToString());

        public Java.Lang.Object GetSystemService(string name) => name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;

        public string PackageName => (string)Platform.Manifest.Root.Attribute("package");
        public PackageManager PackageManager => new PackageManager();
        public ContentResolver ContentResolver => new ContentResolver();
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, ClearTop = 67108864 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        const string ActionChooser = "android.intent.action.CHOOSER", ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        ActivityFlags flags;
        internal System.Type Component;

        public Intent() { }
        public Intent(Context packageContext, System.Type type) { Component = type; }
        public Intent(string action) { }
        public Intent(string action, Android.Net.Uri uri) { Data = uri; }

        public string Type { get; private set; }
        public Android.Net.Uri Data { get; private set; }

        public Intent SetAction(string action) { return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string[] value) { extras[name] = value; return this; }
        public Intent AddFlags(ActivityFlags flags) { this.flags |= flags; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            chooser.extras[ExtraTitle] = title;
            return chooser;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute { }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>The phone hands over local files (file: Uris).</summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);

        /// <summary>No content provider runs here: null, as Android answers for a Uri without one.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    [Flags]
    public enum PackageInfoFlags { }

    public class PackageManager : Java.Lang.Object
    {
        static readonly System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionCode = (int)Android.App.Platform.Manifest.Root.Attribute(android + "versionCode") };
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; internal set; }
    }
}
