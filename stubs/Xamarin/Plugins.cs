// Stand-ins for the plug-ins TelriLia uses: Rg.Plugins.Popup (popups over the page), Plugin.Connectivity
// (the phone's network switch), Plugin.FilePicker (answered by the phone), ImageCircle and XamForms.Controls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public Animations.ScaleAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation
    {
        public Enums.MoveAnimationOptions PositionIn { get; set; }
        public Enums.MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public Easing EasingIn { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    /// <summary>The popups shown over the page, in Host.Popups; removing one that is not shown does nothing.</summary>
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();
        public Task PushAsync(PopupPage page, bool animate = true) { Host.Popups.Add(page); Host.Changed(); return Task.CompletedTask; }
        public Task PopAsync(bool animate = true) { if (Host.Popups.Count > 0) Host.Popups.RemoveAt(Host.Popups.Count - 1); Host.Changed(); return Task.CompletedTask; }
        public Task PopAllAsync(bool animate = true) { Host.Popups.Clear(); Host.Changed(); return Task.CompletedTask; }
        public Task RemovePageAsync(PopupPage page, bool animate = true) { if (Host.Popups.Remove(page)) Host.Changed(); return Task.CompletedTask; }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAllAsync(animate);
        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}

namespace Plugin.Connectivity
{
    /// <summary>The phone's network switch (`net on|off`): off, the app's requests do not get out.</summary>
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();
        static readonly System.Net.IWebProxy Network = System.Net.Http.HttpClient.DefaultProxy;
        bool connected = true;
        public bool IsConnected
        {
            get => connected;
            set { connected = value; System.Net.Http.HttpClient.DefaultProxy = value ? Network : new System.Net.WebProxy("http://localhost:1"); }
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] dataArray) { FileName = fileName; DataArray = dataArray; }
        public string FileName { get; }
        public byte[] DataArray { get; }
    }
}

namespace Plugin.FilePicker
{
    using Plugin.FilePicker.Abstractions;

    /// <summary>The file chooser: the phone answers it with a path (`file PATH`), or cancels with null.</summary>
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();
        public TaskCompletionSource<string> Pending { get; private set; }

        public async Task<FileData> PickFile()
        {
            Pending = new TaskCompletionSource<string>();
            MainLoop.Current.Waiting++;
            var path = await Pending.Task;
            MainLoop.Current.Waiting--;
            Pending = null;
            return path == null ? null : new FileData(System.IO.Path.GetFileName(path), System.IO.File.ReadAllBytes(path));
        }
    }
}

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image { }
}

namespace XamForms.Controls
{
    public class SpecialDate
    {
        public SpecialDate(DateTime date) { Date = date; }
        public DateTime Date { get; set; }
        public Color TextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public bool Selectable { get; set; }
    }

    public class DateTimeEventArgs : EventArgs { }

    /// <summary>A month calendar: its title reads the shown month ("MMM yyyy"), the arrows change it,
    /// a clicked date becomes SelectedDate; special dates are the colours the app gives to days.</summary>
    public class Calendar : ContentView
    {
        DateTime startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        public Calendar()
        {
            TitleLabel = new Label(); TitleLeftArrow = new Button { Text = "<" }; TitleRightArrow = new Button { Text = ">" };
            TitleLeftArrow.Clicked += (s, e) => { StartDate = StartDate.AddMonths(-1); LeftArrowClicked?.Invoke(this, new DateTimeEventArgs()); };
            TitleRightArrow.Clicked += (s, e) => { StartDate = StartDate.AddMonths(1); RightArrowClicked?.Invoke(this, new DateTimeEventArgs()); };
            Content = new StackLayout { Children = { TitleLeftArrow, TitleLabel, TitleRightArrow } };
            StartDate = startDate;
        }
        public DateTime StartDate
        {
            get => startDate;
            set { startDate = new DateTime(value.Year, value.Month, 1); TitleLabel.Text = startDate.ToString(TitleLabelFormat, System.Globalization.CultureInfo.InvariantCulture); }
        }
        public string TitleLabelFormat { get; set; } = "MMM yyyy";
        public Label TitleLabel { get; }
        public Button TitleLeftArrow { get; }
        public Button TitleRightArrow { get; }
        public DateTime? SelectedDate { get; set; }
        public List<SpecialDate> SpecialDates { get; set; }
        public DayOfWeek StartDay { get; set; }
        public int SelectedBorderWidth { get; set; }
        public Color DisabledBorderColor { get; set; }
        public event EventHandler<DateTimeEventArgs> DateClicked;
        public event EventHandler<DateTimeEventArgs> LeftArrowClicked;
        public event EventHandler<DateTimeEventArgs> RightArrowClicked;

        /// <summary>The platform's tap on a day of the shown month.</summary>
        public void SendDateClicked(DateTime date)
        {
            if (SpecialDates?.Exists(s => s.Date.Date == date.Date && !s.Selectable) == true) return;
            SelectedDate = date;
            DateClicked?.Invoke(this, new DateTimeEventArgs());
        }
    }
}

namespace Rg.Plugins.Popup.Views
{
    // named by a using in the app; nothing in it is called
    class PopupViews { }
}
