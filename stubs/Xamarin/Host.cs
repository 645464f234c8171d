// Stand-in for the Xamarin.Forms platform layer: what Android would show (the visible pages, popups over
// them, pending alerts) and the hooks the phone or a test answers. Also Device and DependencyService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Alert
    {
        public string Title, Message;
        public string[] Buttons;
        internal TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
        public void Reply(string button) { Host.Alerts.Remove(this); MainLoop.Current.Waiting--; Answer.SetResult(button); }
    }

    public static class Host
    {
        public static double ScreenWidth = 360, ScreenHeight = 640;
        public static readonly List<Page> Modals = new List<Page>();
        public static readonly List<Page> Popups = new List<Page>();
        public static readonly List<Alert> Alerts = new List<Alert>();
        /// <summary>Links and files the app opens outside itself.</summary>
        public static readonly List<string> Opened = new List<string>();
        static List<Page> shown = new List<Page>();
        static bool pending;

        internal static Task<string> Ask(string title, string message, params string[] buttons)
        {
            var alert = new Alert { Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToArray() };
            Alerts.Add(alert);
            MainLoop.Current.Waiting++;
            return alert.Answer.Task;
        }

        /// <summary>The pages on screen, outermost first: the main or modal page down to the current one, then popups.</summary>
        public static List<Page> VisiblePages()
        {
            var list = new List<Page>();
            void Walk(Page p)
            {
                if (p == null) return;
                list.Add(p);
                switch (p)
                {
                    case NavigationPage n: Walk(n.CurrentPage); break;
                    case MasterDetailPage m: Walk(m.Master); Walk(m.Detail); break;
                    case TabbedPage t: Walk(t.CurrentPage); break;
                }
            }
            Walk(Modals.LastOrDefault() ?? Application.Current?.MainPage);
            list.AddRange(Popups);
            return list;
        }

        /// <summary>Navigation changed: after the current callback, the pages that became visible appear.</summary>
        internal static void Changed()
        {
            if (pending) return;
            pending = true;
            MainLoop.Current.Post(Refresh);
        }

        public static void Refresh()
        {
            pending = false;
            var now = VisiblePages();
            foreach (var p in shown.Where(p => !now.Contains(p)).ToList()) p.SendDisappearing();
            foreach (var p in now.Where(p => !shown.Contains(p)).ToList())
            {
                if (p.Width < 0) p.Layout(ScreenWidth, ScreenHeight);
                p.SendAppearing();
            }
            shown = now;
        }

        public static void Reset()
        {
            Modals.Clear(); Popups.Clear(); Alerts.Clear(); Opened.Clear();
            shown = new List<Page>(); pending = false;
            Application.Current = null;
            DependencyService.Reset();
            Device.Generation++;
        }
    }

    public enum TargetPlatform { Android }

    public static class Device
    {
        internal static int Generation;
        public static TargetPlatform OS => TargetPlatform.Android;
        public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => Android;
        public static double GetNamedSize(NamedSize size, Type targetElementType) => size == NamedSize.Large ? 22 : size == NamedSize.Medium ? 18 : size == NamedSize.Small ? 14 : 12;

        /// <summary>Runs callback on the main loop every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            int generation = Generation;
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(_ => MainLoop.Current.Post(() =>
            {
                if (generation != Generation || !callback()) timer.Dispose();
                else timer.Change(interval, System.Threading.Timeout.InfiniteTimeSpan);
            }), null, interval, System.Threading.Timeout.InfiniteTimeSpan);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            if (instances.TryGetValue(typeof(T), out var found)) return (T)found;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                .Select(d => d.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (type == null) return null;
            var instance = (T)Activator.CreateInstance(type);
            instances[typeof(T)] = instance;
            return instance;
        }

        internal static void Reset() => instances.Clear();
    }

    public class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public class OnPlatform<T>
    {
        public T iOS { get; set; }
        public T Android { get; set; }
        public static implicit operator T(OnPlatform<T> onPlatform) => onPlatform.Android;
    }
}

namespace Xamarin.Forms.Internals
{
    // named by usings in the app; nothing in it is called
    class Internals { }
}
