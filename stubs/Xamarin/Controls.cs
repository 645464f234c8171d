// Stand-in for Xamarin.Forms' controls: they keep the values the code sets and reads; the platform
// (the phone or a test) raises their events through the Send* members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement }

    public class Label : View
    {
        string text;
        public static readonly BindableProperty TextProperty = BindableProperty.Named(nameof(Text));
        public string Text { get => text; set { text = value; OnPropertyChanged(nameof(Text)); } }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public string FontFamily { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Named(nameof(Text));
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public int CornerRadius { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public FileImageSource Image { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() { Clicked?.Invoke(this, EventArgs.Empty); Command?.Execute(CommandParameter); }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        string text;
        public static readonly BindableProperty TextProperty = BindableProperty.Named(nameof(Text));
        public string Text
        {
            get => text;
            set
            {
                var old = text; text = value; OnPropertyChanged(nameof(Text));
                if (old != value) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public Keyboard Keyboard { get; set; }
        public int MaxLength { get; set; } = int.MaxValue;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class Editor : InputView { }

    public class Keyboard
    {
        public static readonly Keyboard Default = new Keyboard(), Numeric = new Keyboard(), Telephone = new Keyboard(),
            Email = new Keyboard(), Text = new Keyboard(), Chat = new Keyboard(), Url = new Keyboard();
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        public static implicit operator ImageSource(string source) =>
            Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(source);
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
        public override string ToString() => File;
    }

    public class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; }
        public TimeSpan CacheValidity { get; set; }
        public override string ToString() => Uri?.ToString();
    }

    public class StreamImageSource : ImageSource
    {
        public Func<System.Threading.CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "(picture)";
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Named(nameof(Source));
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
        public bool IsOpaque { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; }
        public double CornerRadius { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
        public Color Color { get; set; }
    }

    public class Switch : View
    {
        bool on;
        public bool IsToggled { get => on; set { on = value; OnPropertyChanged(nameof(IsToggled)); Toggled?.Invoke(this, new ToggledEventArgs(value)); } }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class ToggledEventArgs : EventArgs { public ToggledEventArgs(bool value) { Value = value; } public bool Value { get; } }

    public class Picker : View
    {
        int selectedIndex = -1;
        IList itemsSource;
        public string Title { get; set; }
        public Color TextColor { get; set; }
        public Color TitleColor { get; set; }
        public IList<string> Items { get; } = new List<string>();
        public IList ItemsSource { get => itemsSource; set { itemsSource = value; Items.Clear(); if (value != null) foreach (var i in value) Items.Add(ItemDisplayBinding == null ? i?.ToString() : Walk(i, ItemDisplayBinding.Path)?.ToString()); } }
        public Binding ItemDisplayBinding { get; set; }
        public object SelectedItem { get => selectedIndex < 0 ? null : itemsSource != null ? itemsSource[selectedIndex] : Items[selectedIndex]; set => SelectedIndex = itemsSource != null ? itemsSource.IndexOf(value) : Items.IndexOf(value as string); }
        public int SelectedIndex
        {
            get => selectedIndex;
            set { if (selectedIndex == value) return; selectedIndex = value; OnPropertyChanged(nameof(SelectedIndex)); SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler SelectedIndexChanged;
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;
        public DateTime Date
        {
            get => date;
            set { var old = date; date = value; OnPropertyChanged(nameof(Date)); if (old != value) DateSelected?.Invoke(this, new DateChangedEventArgs(old, value)); }
        }
        public string Format { get; set; } = "d";
        public DateTime MinimumDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime MaximumDate { get; set; } = new DateTime(2100, 12, 31);
        public Color TextColor { get; set; }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class TimePicker : View
    {
        public TimeSpan Time { get; set; }
        public string Format { get; set; } = "t";
        public Color TextColor { get; set; }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url.AbsoluteUri };
    }
    public class UrlWebViewSource : WebViewSource { public string Url { get; set; } public override string ToString() => Url; }
    public class HtmlWebViewSource : WebViewSource { public string Html { get; set; } public string BaseUrl { get; set; } public override string ToString() => "(html)"; }

    public enum WebNavigationEvent { Back = 1, Forward, NewPage, Refresh }
    public enum WebNavigationResult { Success = 1, Cancel, Timeout, Failure }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent e, WebViewSource source, string url) { NavigationEvent = e; Source = source; Url = url; }
        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }
    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent e, WebViewSource source, string url) : base(e, source, url) { }
        public bool Cancel { get; set; }
    }
    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent e, WebViewSource source, string url, WebNavigationResult result) : base(e, source, url) { Result = result; }
        public WebNavigationResult Result { get; }
    }

    public class WebView : View
    {
        WebViewSource source;
        public WebViewSource Source { get => source; set { source = value; OnPropertyChanged(nameof(Source)); Host.Browse?.Invoke(this); } }
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        public bool CanGoBack { get; internal set; }
        public bool CanGoForward { get; internal set; }
        public void GoBack() { }
        public void GoForward() { }
        public void SendNavigating(WebNavigatingEventArgs args) => Navigating?.Invoke(this, args);
        public void SendNavigated(WebNavigatedEventArgs args) => Navigated?.Invoke(this, args);
    }
}
