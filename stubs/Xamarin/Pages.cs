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
        public Thickness Padding { get; set; }
        public event EventHandler Appearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();
        internal void SendAppearing() { OnAppearing(); Appearing?.Invoke(this, EventArgs.Empty); }
        internal void SendDisappearing() { OnDisappearing(); }

        public Task DisplayAlert(string title, string message, string cancel) => Host.Ask(title, message, cancel);
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => await Host.Ask(title, message, accept, cancel) == accept;
    }

    public class ContentPage : Page
    {
        View content;
        public View Content { get => content; set { content = value; Adopt(value); } }
        internal override IEnumerable<BindableObject> LogicalChildren() { if (content != null) yield return content; }
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();
        public NavigationPage(Page root) { Push(root); }
        public Page CurrentPage => Stack.LastOrDefault();
        public static void SetHasNavigationBar(BindableObject page, bool value) { }

        internal void Push(Page page)
        {
            Stack.Add(page); Adopt(page);
            page.Navigation = new NavigationProxy(page);
            Host.Changed();
        }

        internal Page Pop()
        {
            if (Stack.Count <= 1) return null;
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            Host.Changed();
            return page;
        }

        protected override bool OnBackButtonPressed() => CurrentPage?.SendBackButtonPressed() == true || Pop() != null;
        internal override IEnumerable<BindableObject> LogicalChildren() => Stack;
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;
        bool presented;
        public Page Master { get => master; set { master = value; Adopt(value); Host.Changed(); } }
        public Page Detail { get => detail; set { detail = value; Adopt(value); Host.Changed(); } }
        public bool IsPresented { get => presented; set { presented = value; } }
        internal override IEnumerable<BindableObject> LogicalChildren() => new BindableObject[] { master, detail }.Where(p => p != null);
    }

    public abstract class MultiPage<T> : Page where T : Page
    {
        T current;
        protected MultiPage() { Children = new ElementCollection<T>(this); }
        public ElementCollection<T> Children { get; }
        public T CurrentPage { get => current ?? Children.FirstOrDefault(); set { current = value; Host.Changed(); } }
        internal override IEnumerable<BindableObject> LogicalChildren() => Children;
    }

    public class TabbedPage : MultiPage<Page> { }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task<Page> PopModalAsync();
        void RemovePage(Page page);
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

        public Task PushAsync(Page page) { Nav().Push(page); return Task.CompletedTask; }
        public Task<Page> PopAsync() => Task.FromResult(Nav().Pop());
        public Task<Page> PopModalAsync()
        {
            var page = Host.Modals.LastOrDefault();
            if (page != null) { Host.Modals.Remove(page); Host.Changed(); }
            return Task.FromResult(page);
        }

        public void RemovePage(Page page)
        {
            var nav = Nav();
            if (!nav.Stack.Contains(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
            if (nav.Stack.Count == 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            nav.Stack.Remove(page);
            Host.Changed();
        }
    }

    public class Application : Element
    {
        Page mainPage;
        public static Application Current { get; set; }
        public Application() { Current = this; }
        public Page MainPage
        {
            get => mainPage;
            set { mainPage = value; Adopt(value); Host.Modals.Clear(); Host.Changed(); }
        }
    }
}
