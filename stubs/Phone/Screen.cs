// The stand-in phone's screen: prints what Android would show (title, every visible named or texted
// element with its value, list rows, popups over the page, a pending alert, notifications, opened files
// and links) and finds what a touch hits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using XamForms.Controls;
using Calendar = XamForms.Controls.Calendar;

namespace Phone
{
    public static class Screen
    {
        public static string Render()
        {
            var sb = new StringBuilder();
            foreach (var page in Host.VisiblePages())
            {
                NameFields(page);
                switch (page)
                {
                    case Rg.Plugins.Popup.Pages.PopupPage popup:
                        sb.AppendLine("-- popup " + popup.GetType().Name + " --");
                        View(sb, popup.Content, 1); break;
                    case TabbedPage tabs:
                        sb.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title))); break;
                    case MasterDetailPage md:
                        sb.AppendLine("== " + md.GetType().Name + " ==");
                        break;
                    case ContentPage cp:
                        bool menu = cp.Parent is MasterDetailPage m && m.Master == cp;
                        sb.AppendLine((menu ? "-- menu: " : "== ") + (cp.Title ?? "") + " (" + cp.GetType().Name + ")" + (menu ? " --" : " =="));
                        View(sb, cp.Content, 1); break;
                }
            }
            foreach (var a in Host.Alerts)
                sb.AppendLine("!! alert: " + a.Title + ": " + a.Message + " [" + string.Join("] [", a.Buttons) + "]");
            return sb.ToString();
        }

        static string Name(Element e) => e.StyleId != null ? e.StyleId + " " : "";

        /// <summary>Views a page builds in code are known by the fields that hold them, as x:Name names XAML's.</summary>
        static void NameFields(Page page)
        {
            foreach (var f in page.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                if (f.GetValue(page) is Element e && e.StyleId == null) e.StyleId = f.Name;
        }

        static void View(StringBuilder sb, Element e, int depth)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) return;
            string pad = new string(' ', depth * 2);
            string tap = e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? "*" : "";
            switch (e)
            {
                case Label l when l.Text != null || l.StyleId != null:
                    sb.AppendLine(pad + tap + Name(l) + "\"" + l.Text + "\""); break;
                case Button b:
                    sb.AppendLine(pad + "[" + Name(b) + "\"" + b.Text + "\"]"); break;
                case Entry en:
                    sb.AppendLine(pad + Name(en) + "entry: " + (en.IsPassword && en.Text != null ? new string('*', en.Text.Length) : en.Text) + (en.Text == null && en.Placeholder != null ? "(" + en.Placeholder + ")" : "")); break;
                case Editor ed:
                    sb.AppendLine(pad + Name(ed) + "editor: " + ed.Text); break;
                case Picker p:
                    sb.AppendLine(pad + Name(p) + "picker: " + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")") + " {" + string.Join("|", p.Items) + "}"); break;
                case DatePicker d:
                    sb.AppendLine(pad + Name(d) + "date: " + d.Date.ToString("yyyy-MM-dd")); break;
                case TimePicker t:
                    sb.AppendLine(pad + Name(t) + "time: " + t.Time); break;
                case Calendar c:
                    sb.AppendLine(pad + Name(c) + "calendar [<] " + c.TitleLabel.Text + " [>]" + (c.SpecialDates == null ? "" : " " + string.Join(" ", c.SpecialDates.Select(s => s.Date.Day + ":" + s.BackgroundColor)))); return;
                case Image i when i.Source != null || i.StyleId != null:
                    sb.AppendLine(pad + tap + Name(i) + "image: " + i.Source); break;
                case ActivityIndicator a when a.IsRunning:
                    sb.AppendLine(pad + Name(a) + "(busy)"); break;
                case WebView w:
                    sb.AppendLine(pad + Name(w) + "web: " + w.Source); break;
                case ListView list:
                    sb.AppendLine(pad + Name(list) + "list: " + list.Cells.Count + " rows" + (list.Header is string h ? " - " + h : ""));
                    for (int n = 0; n < list.Cells.Count; n++)
                        sb.AppendLine(pad + "  " + (n + 1) + ". " + string.Join(" | ", Texts(list.Cells[n])));
                    return;
            }
            if (e is Layout layout)
                foreach (var child in layout.Views) View(sb, child, depth + (child is Layout ? 0 : 1));
        }

        /// <summary>The texts a row shows.</summary>
        public static IEnumerable<string> Texts(Element e)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) yield break;
            switch (e)
            {
                case TextCell t: yield return t.Text; if (t.Detail != null) yield return t.Detail; yield break;
                case ViewCell c: foreach (var s in Texts(c.View)) yield return s; yield break;
                case Label l when !string.IsNullOrEmpty(l.Text): yield return l.Text; yield break;
                case Button b: yield return "[" + b.Text + "]"; yield break;
                case Entry en: yield return Name(en) + "entry: " + en.Text; yield break;
                case Editor ed: yield return Name(ed) + "editor: " + ed.Text; yield break;
                case Picker p: yield return Name(p) + "picker: " + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "") + " {" + string.Join("|", p.Items) + "}"; yield break;
                case Image i when i.StyleId != null || i.GestureRecognizers.Count > 0: yield return (i.GestureRecognizers.Count > 0 ? "*" : "") + Name(i) + "image: " + i.Source; yield break;
                case Layout layout: foreach (var child in layout.Views) foreach (var s in Texts(child)) yield return s; yield break;
                case ListView list: foreach (var cell in list.Cells) foreach (var s in Texts(cell)) yield return s; yield break;
            }
        }

        /// <summary>Every element under a root, depth first.</summary>
        public static IEnumerable<Element> All(Element e)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            IEnumerable<Element> children = e switch
            {
                ContentPage cp => new[] { cp.Content },
                ViewCell c => new[] { c.View },
                Layout l => l.Views,
                _ => Enumerable.Empty<Element>(),
            };
            foreach (var child in children) foreach (var x in All(child)) yield return x;
        }

        /// <summary>What a touch on NAME (an image also by its file, * the first tappable one) or "TEXT" hits: popups first, then the page, then the menu.</summary>
        public static Element Find(string target, Element within = null)
        {
            bool byText = target.StartsWith("\"");
            string key = target.Trim('"');
            IEnumerable<Element> roots = within != null ? new[] { within } : Host.VisiblePages().OfType<ContentPage>().Reverse();
            foreach (var root in roots)
            {
                if (root is Page page) NameFields(page);
                foreach (var e in All(root))
                {
                    if (e is Image i && (i.Source?.ToString() == key || !byText && key == "*" && i.GestureRecognizers.Count > 0)) return e;
                    if (!byText && e.StyleId == key) return e;
                    if (byText && (e is Label l && l.Text == key || e is Button b && b.Text == key || e is Picker p && p.Title == key)) return e;
                }
            }
            if (byText)
                foreach (var tabs in Host.VisiblePages().OfType<TabbedPage>())
                    foreach (var child in tabs.Children) if (child.Title == key) return child;
            return null;
        }
    }
}
