// Stand-in for Mono.Android's Android.App: Activity, Service, Application.Context, notifications,
// PendingIntent and the [Activity]/[Service]/[IntentFilter] attributes, as TelriLia.Android calls them.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>The phone answers it through Platform.Answer.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Platform.Ask(this, intent, requestCode);

        internal void Start() { OnCreate(null); OnResume(); }
        internal void Result(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public enum StartCommandResult { Sticky = 1 }

    [Flags]
    public enum StartCommandFlags { }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824 }

    public class PendingIntent : Java.Lang.Object
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2 }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal Bitmap Picture;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetStyle(Style style) { notification.Picture = (style as BigPictureStyle)?.Picture; return this; }
            public Notification Build() => notification;
        }

        public abstract class Style : Java.Lang.Object { }

        public class BigPictureStyle : Style
        {
            internal Bitmap Picture;
            public BigPictureStyle BigPicture(Bitmap b) { Picture = b; return this; }
            public BigPictureStyle SetSummaryText(string cs) => this;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();
        public void Notify(int id, Notification notification) => Platform.Post(null, id, notification);
        public void Notify(string tag, int id, Notification notification) => Platform.Post(tag, id, notification);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
        public string[] Categories { get; set; }
    }
}
