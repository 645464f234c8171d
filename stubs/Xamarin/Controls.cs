// Stand-in for Xamarin.Forms' controls: they keep the values the code sets and reads; the platform
// (the phone or a test) raises their events through the Send* members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Xamarin.Forms
{
    public enum FontAttributes { Bold = 1, Italic = 2 }
    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum TextAlignment { Start, Center }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum SeparatorVisibility { None }

    public class Label : View
    {
        string text;
        public static readonly BindableProperty TextProperty = BindableProperty.Named(nameof(Text));
        public string Text { get => text; set { text = value; OnPropertyChanged(nameof(Text)); } }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() { Clicked?.Invoke(this, EventArgs.Empty); }
    }

    public class InputView : View
    {
        string text;
        public string Text
        {
            get => text;
            set
            {
                text = value; OnPropertyChanged(nameof(Text));
            }
        }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public class Editor : InputView { }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource();
        public static implicit operator ImageSource(string source) =>
            Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(source);
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => Uri?.ToString();
    }

    public class StreamImageSource : ImageSource
    {
        public override string ToString() => "(picture)";
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
        public Color Color { get; set; }
    }

    public class Picker : View
    {
        int selectedIndex = -1;
        IList itemsSource;
        public string Title { get; set; }
        public Color TextColor { get; set; }
        public IList<string> Items { get; }
        public IList ItemsSource { get => itemsSource; set { itemsSource = value; Items.Clear(); if (value != null) foreach (var i in value) Items.Add(i?.ToString()); } }
        public int SelectedIndex
        {
            get => selectedIndex;
            set { if (selectedIndex == value) return; selectedIndex = value; OnPropertyChanged(nameof(SelectedIndex)); SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler SelectedIndexChanged;

        /// <summary>As in Forms, a change of the items keeps the selection within them (cleared, none is selected).</summary>
        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => SelectedIndex = Math.Clamp(SelectedIndex, -1, items.Count - 1);
            Items = items;
        }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;
        public DateTime Date
        {
            get => date;
            set { date = value; OnPropertyChanged(nameof(Date)); }
        }
        public Color TextColor { get; set; }
    }

    public class TimePicker : View
    {
        public TimeSpan Time { get; set; }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url.AbsoluteUri };
    }
    public class UrlWebViewSource : WebViewSource { public string Url { get; set; } public override string ToString() => Url; }

    public class WebNavigationEventArgs : EventArgs
    {
        public WebNavigationEventArgs(string url) { Url = url; }
        public string Url { get; }
    }
    public class WebNavigatingEventArgs : WebNavigationEventArgs { public WebNavigatingEventArgs(string url) : base(url) { } }
    public class WebNavigatedEventArgs : WebNavigationEventArgs { public WebNavigatedEventArgs(string url) : base(url) { } }

    public class WebView : View
    {
        /// <summary>The platform's browser: loads the source that is set.</summary>
        public static Action<WebView> Browser;
        WebViewSource source;
        public WebViewSource Source { get => source; set { source = value; OnPropertyChanged(nameof(Source)); Browser?.Invoke(this); } }
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        public void SendNavigating(string url) => Navigating?.Invoke(this, new WebNavigatingEventArgs(url));
        public void SendNavigated(string url) => Navigated?.Invoke(this, new WebNavigatedEventArgs(url));
        public bool CanGoBack { get; internal set; }
        public bool CanGoForward { get; internal set; }
        public void GoBack() { }
        public void GoForward() { }
    }
}
