// The stand-in phone: does Android's part for the app (boot, launch, touch, screen) on one main loop.
// The console program reads one command a line; tests drive the same class in-process.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Connectivity;
using Xamarin.Forms;
using XamForms.Controls;
using Calendar = XamForms.Controls.Calendar;

namespace Phone
{
    public class Phone
    {
        public MainLoop Loop => MainLoop.Current;

        /// <summary>Boots: BOOT_COMPLETED to the app's receivers, then the launcher activity's OnCreate, then the services it started.</summary>
        public void Boot()
        {
            Host.Reset();
            Loop.Reset();
            CrossConnectivity.Current.IsConnected = true;
            WebView.Browser = Browser.Load;
            Loop.Post(() => Droid.Boot());
            Loop.RunUntilIdle();
            Loop.Post(() => Droid.Launch());
            Loop.RunUntilIdle();
        }

        public string Screen() => global::Phone.Screen.Render() + Droid.Status();

        /// <summary>Runs one command, lets the app settle, and returns the error if the command could not be done.</summary>
        public string Do(string line)
        {
            try { return Command(line); }
            catch (Exception e) { Loop.Reset(); return "app crashed: " + e; }
        }

        string Command(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "screen": case "": return null;
                case "quit": return null;
                case "type": return Type(rest);
                case "tap": return Tap(rest);
                case "pick": return Pick(rest);
                case "item": return Item(rest);
                case "answer": return Answer(rest);
                case "back": Loop.Post(Back); break;
                case "file": Loop.Post(() => Droid.ChooseFile(rest == "" ? null : Path.GetFullPath(rest))); break;
                case "net": CrossConnectivity.Current.IsConnected = rest == "on"; return null;
                case "wait": Loop.RunFor(double.Parse(rest, CultureInfo.InvariantCulture)); break;
                default: return "unknown command: " + verb;
            }
            Loop.RunUntilIdle();
            return null;
        }

        string Run(Action touch)
        {
            Loop.Post(touch);
            Loop.RunUntilIdle();
            return null;
        }

        static (string, string) Split(string rest)
        {
            if (rest.StartsWith("\""))
            {
                int end = rest.IndexOf('"', 1);
                return (rest.Substring(0, end + 1), rest.Substring(end + 1).Trim());
            }
            var p = rest.Split(new[] { ' ' }, 2);
            return (p[0], p.Length > 1 ? p[1] : "");
        }

        string Type(string rest)
        {
            var (name, text) = Split(rest);
            if (!(global::Phone.Screen.Find(name) is InputView input)) return "no field " + name;
            return Run(() => { input.Text = text; input.SendCompleted(); });
        }

        string Tap(string target, Element within = null)
        {
            var e = global::Phone.Screen.Find(target, within);
            if (e == null) return "nothing to tap: " + target;
            if (e is Page tab) return Run(() => ((TabbedPage)tab.Parent).CurrentPage = tab);
            if (e is Button b) return Run(b.SendClicked);
            for (var x = e; x != null; x = x.Parent)
                if (x is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer g)
                    return Run(() => g.SendTapped(v));
            if (e is InputView input) return Run(() => input.Focus());
            return "not tappable: " + target;
        }

        string Pick(string rest, Element within = null)
        {
            var (name, value) = Split(rest);
            switch (global::Phone.Screen.Find(name, within))
            {
                case Picker p:
                    int index = p.Items.IndexOf(value);
                    if (index < 0) return "no item " + value + " in " + name;
                    return Run(() => p.SelectedIndex = index);
                case DatePicker d:
                    return Run(() => d.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                case Calendar c:
                    return Run(() => c.SendDateClicked(DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture)));
                case TimePicker t:
                    return Run(() => t.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture));
            }
            return "nothing to pick: " + name;
        }

        string Item(string rest)
        {
            var p = rest.Split(new[] { ' ' }, 3);
            if (!(global::Phone.Screen.Find(p[0]) is ListView list)) return "no list " + p[0];
            int n = int.Parse(p[1]) - 1;
            if (n < 0 || n >= list.Cells.Count) return "no row " + p[1];
            if (p.Length == 3 && p[2].StartsWith("type ") && global::Phone.Screen.All(list.Cells[n]).OfType<InputView>().FirstOrDefault() is InputView field)
                return Run(() => { field.Text = p[2].Substring(5); field.SendCompleted(); });
            if (p.Length == 3) return p[2].StartsWith("pick ") ? Pick(p[2].Substring(5), list.Cells[n]) : Tap(p[2], list.Cells[n]);
            return Run(() => list.SendRowTapped(n));
        }

        string Answer(string text)
        {
            var alert = Host.Alerts.LastOrDefault();
            if (alert == null) return "no alert";
            var button = alert.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null) return "no button " + text;
            return Run(() => alert.Reply(button));
        }

        /// <summary>Android's back key: a popup closes, else the page pops, else the app goes to the background.</summary>
        void Back()
        {
            var popup = Host.Popups.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync((Rg.Plugins.Popup.Pages.PopupPage)popup);
                return;
            }
            var page = Host.Modals.LastOrDefault() ?? Application.Current?.MainPage;
            if (page is MasterDetailPage md) page = md.Detail;
            if (page?.SendBackButtonPressed() != true && Host.Modals.Count > 0) page.Navigation.PopModalAsync();
        }
    }
}
