// Stand-in for Android itself: what the system does for the app (the boot broadcast, launching the
// activity, starting services, the notification shade, the file chooser), driven by the phone
// stand-in (stubs/Phone) or a test. Every app callback runs on the Forms main loop, as Android runs
// them on its main thread:
//   Manifest              the app's AndroidManifest.xml (beside the app), as the package manager reads it
//   Broadcast(type, act)  a new receiver of that type gets OnReceive(Application.Context, Intent(act))
//   Launch(type)          the activity is made and gets OnCreate(null), then OnResume()
//   Context.StartService  (the app) after the current callback: the service's one instance is made and
//                         gets OnCreate the first time, then OnStartCommand every time
//   Notifications         posted notifications (Id, Title, Text, Picture), oldest first; Notify with a tag and
//                         id already posted replaces that one, as Android does
//   Request               the Intent an activity gave StartActivityForResult (the file chooser) while it waits
//   Answer(path)          the waiting activity gets OnActivityResult(its code, Ok, Intent whose Data is the
//                         file Uri of path); null path: Canceled. False when nothing waits.
//   Reset()               the phone switched off: no service running (their timers stop), no notification,
//                         nothing waiting
// Files and links the app opens (Context.StartActivity with ACTION_VIEW) go to Xamarin.Forms.Host.Opened.
// The shared storage (Android.OS.Environment.ExternalStorageDirectory) is the folder sdcard in the home folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Xamarin.Forms;

namespace Android.App
{
    public static class Platform
    {
        public class Notification
        {
            public int Id;
            public string Tag, Title, Text;
            public bool Picture;
        }

        static readonly object gate = new object();
        static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        static readonly List<Notification> posted = new List<Notification>();
        static XDocument manifest;
        static Activity asking;
        static int askingCode, startId;

        public static XDocument Manifest => manifest ?? (manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        public static void Broadcast(Type receiver, string action) =>
            MainLoop.Current.Post(() => ((BroadcastReceiver)Activator.CreateInstance(receiver, true)).OnReceive(Application.Context, new Intent(action)));

        public static void Launch(Type activity) =>
            MainLoop.Current.Post(() => ((Activity)Activator.CreateInstance(activity, true)).Start());

        internal static void StartService(Intent intent) => MainLoop.Current.Post(() =>
        {
            Service service;
            lock (gate) running.TryGetValue(intent.Component, out service);
            if (service == null)
            {
                service = (Service)Activator.CreateInstance(intent.Component, true);
                lock (gate) running[intent.Component] = service;
                service.OnCreate();
            }
            service.OnStartCommand(intent, 0, ++startId);
        });

        internal static void Post(string tag, int id, Android.App.Notification notification)
        {
            lock (gate)
            {
                posted.RemoveAll(n => n.Id == id && n.Tag == tag);
                posted.Add(new Notification { Id = id, Tag = tag, Title = notification.Title, Text = notification.Text, Picture = notification.Picture != null });
            }
        }

        public static Notification[] Notifications { get { lock (gate) return posted.ToArray(); } }

        public static Intent Request { get; private set; }

        internal static void Ask(Activity activity, Intent intent, int requestCode)
        {
            lock (gate)
            {
                if (asking == null) MainLoop.Current.Waiting++;
                asking = activity; askingCode = requestCode; Request = intent;
            }
        }

        public static bool Answer(string path)
        {
            Activity activity;
            int code;
            lock (gate)
            {
                activity = asking; code = askingCode;
                if (activity == null) return false;
                asking = null; Request = null;
                MainLoop.Current.Waiting--;
            }
            MainLoop.Current.Post(() => activity.Result(code, path == null ? Result.Canceled : Result.Ok,
                path == null ? null : new Intent(null, Android.Net.Uri.FromFile(new Java.IO.File(path)))));
            return true;
        }

        public static void Reset()
        {
            lock (gate)
            {
                foreach (var service in running.Values) // the app's process ends: its services' timers stop with it
                    foreach (var field in service.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                        (field.GetValue(service) as System.Threading.Timer)?.Dispose();
                running.Clear(); posted.Clear();
                asking = null; Request = null; startId = 0;
            }
        }
    }
}
