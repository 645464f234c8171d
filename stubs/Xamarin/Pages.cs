// Stand-in for Xamarin.Forms' pages, navigation and application: stacks kept in memory; a page that
// becomes the visible one gets its Appearing. Questions (alerts) go to the platform through Host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public Page() { Navigation = new NavigationProxy(this); }
        public string Title { get; set; }
        public FileImageSource Icon { get; set; }
        public FileImageSource IconImageSource { get; set; }
        public string BackgroundImage { get; set; }
        public Thickness Padding { get; set; }
        public bool IsBusy { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        internal bool IsShown;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();
        internal void SendAppearing() { IsShown = true; OnAppearing(); Appearing?.Invoke(this, EventArgs.Empty); }
        internal void SendDisappearing() { IsShown = false; OnDisappearing(); Disappearing?.Invoke(this, EventArgs.Empty); }

        public Task DisplayAlert(string title, string message, string cancel) => Host.Ask(title, message, cancel);
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => await Host.Ask(title, message, accept, cancel) == accept;
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            Host.Ask(title, null, new[] { destruction }.Concat(buttons).Concat(new[] { cancel }).Where(b => b != null).ToArray());
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public FileImageSource Icon { get; set; }
        public event EventHandler Clicked;
    }

    public class ContentPage : Page
    {
        View content;
        public static readonly BindableProperty ContentProperty = BindableProperty.Named(nameof(Content));
        public View Content { get => content; set { content = value; Adopt(value); } }
        internal override IEnumerable<BindableObject> LogicalChildren() { if (content != null) yield return content; }
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();
        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Named("HasNavigationBar");
        public static void SetHasNavigationBar(BindableObject page, bool value) { }
        public static void SetHasBackButton(BindableObject page, bool value) { }
        public static void SetBackButtonTitle(BindableObject page, string value) { }
        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        internal void Push(Page page)
        {
            Stack.Add(page); Adopt(page);
            page.Navigation = new NavigationProxy(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            Host.Changed();
        }

        internal Page Pop()
        {
            if (Stack.Count <= 1) return null;
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            Popped?.Invoke(this, new NavigationEventArgs(page));
            Host.Changed();
            return page;
        }

        public Task PushAsync(Page page) { Push(page); return Task.CompletedTask; }
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public Task<Page> PopAsync() => Task.FromResult(Pop());
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task PopToRootAsync() { while (Stack.Count > 1) Pop(); return Task.CompletedTask; }
        protected override bool OnBackButtonPressed() => CurrentPage?.SendBackButtonPressed() == true || Pop() != null;
        internal override IEnumerable<BindableObject> LogicalChildren() => Stack;
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page; }
        public Page Page { get; }
    }

    public enum MasterBehavior { Default, Popover, Split, SplitOnLandscape, SplitOnPortrait }

    public class MasterDetailPage : Page
    {
        Page master, detail;
        bool presented;
        public Page Master { get => master; set { master = value; Adopt(value); Host.Changed(); } }
        public Page Detail { get => detail; set { detail = value; Adopt(value); Host.Changed(); } }
        public bool IsPresented { get => presented; set { presented = value; IsPresentedChanged?.Invoke(this, EventArgs.Empty); } }
        public bool IsGestureEnabled { get; set; } = true;
        public MasterBehavior MasterBehavior { get; set; }
        public event EventHandler IsPresentedChanged;
        internal override IEnumerable<BindableObject> LogicalChildren() => new BindableObject[] { master, detail }.Where(p => p != null);
    }

    public abstract class MultiPage<T> : Page where T : Page
    {
        T current;
        protected MultiPage() { Children = new ElementCollection<T>(this); }
        public ElementCollection<T> Children { get; }
        public T CurrentPage { get => current ?? Children.FirstOrDefault(); set { current = value; CurrentPageChanged?.Invoke(this, EventArgs.Empty); Host.Changed(); } }
        public event EventHandler CurrentPageChanged;
        internal override IEnumerable<BindableObject> LogicalChildren() => Children;
    }

    public class TabbedPage : MultiPage<Page>
    {
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
    }

    public class CarouselPage : MultiPage<ContentPage> { }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void RemovePage(Page page);
        void InsertPageBefore(Page page, Page before);
    }

    /// <summary>A page's Navigation: the NavigationPage that holds it, and the application's modal stack.</summary>
    class NavigationProxy : INavigation
    {
        readonly Element owner;
        public NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Nav()
        {
            for (Element e = owner; e != null; e = e.Parent)
                if (e is NavigationPage n) return n;
            // a page that holds a NavigationPage (MasterDetail's Detail, a tab) navigates in it
            var visible = Host.VisiblePages().OfType<NavigationPage>().LastOrDefault();
            return visible ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public IReadOnlyList<Page> NavigationStack => (owner.Parent is NavigationPage || owner is NavigationPage ? Nav().Stack : new List<Page> { owner as Page }).ToList();
        public IReadOnlyList<Page> ModalStack => Host.Modals.ToList();
        public Task PushAsync(Page page) { Nav().Push(page); return Task.CompletedTask; }
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public Task<Page> PopAsync() => Task.FromResult(Nav().Pop());
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task PopToRootAsync() => Nav().PopToRootAsync();
        public Task PushModalAsync(Page page) { Host.Modals.Add(page); page.Navigation = new NavigationProxy(page); Host.Changed(); return Task.CompletedTask; }
        public Task PushModalAsync(Page page, bool animated) => PushModalAsync(page);
        public Task<Page> PopModalAsync()
        {
            var page = Host.Modals.LastOrDefault();
            if (page != null) { Host.Modals.Remove(page); Host.Changed(); }
            return Task.FromResult(page);
        }
        public Task<Page> PopModalAsync(bool animated) => PopModalAsync();

        public void RemovePage(Page page)
        {
            var nav = Nav();
            if (!nav.Stack.Contains(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
            if (nav.Stack.Count == 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            nav.Stack.Remove(page);
            Host.Changed();
        }

        public void InsertPageBefore(Page page, Page before)
        {
            var nav = Nav();
            nav.Stack.Insert(nav.Stack.IndexOf(before), page);
            page.Parent = nav; page.Navigation = new NavigationProxy(page);
        }
    }

    public class Application : Element
    {
        Page mainPage;
        public static Application Current { get; set; }
        public Application() { Current = this; }
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public Page MainPage
        {
            get => mainPage;
            set { mainPage = value; Adopt(value); Host.Modals.Clear(); Host.Changed(); }
        }
        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        public void SendStart() => OnStart();
        public Task SavePropertiesAsync() => Task.CompletedTask;
    }
}
