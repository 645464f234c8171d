// Stand-in for Xamarin.Forms' ListView, cells and DataTemplate: one cell per item from the ItemTemplate,
// with the item as its BindingContext; the platform selects and taps rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Func<object> create;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { create = loadTemplate; }
        public DataTemplate(Type type) { create = () => Activator.CreateInstance(type); }
        internal Func<object> Loader;
        public object CreateContent() => (Loader ?? create)();
        public void SetBinding(BindableProperty property, string path) => bindings.Add((property, new Binding(path)));
        public void SetBinding(BindableProperty property, Binding binding) => bindings.Add((property, binding));
        internal readonly List<(BindableProperty, Binding)> bindings = new List<(BindableProperty, Binding)>();
    }

    public abstract class Cell : Element
    {
        public event EventHandler Tapped;
        public double Height { get; set; } = -1;
        internal void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    }

    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { view = value; Adopt(value); } }
        internal override IEnumerable<BindableObject> LogicalChildren() { if (view != null) yield return view; }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Named(nameof(Text)), DetailProperty = BindableProperty.Named(nameof(Detail));
        public string Text { get; set; }
        public string Detail { get; set; }
        public Color TextColor { get; set; }
        public Color DetailColor { get; set; }
    }

    public class ImageCell : TextCell
    {
        public ImageSource ImageSource { get; set; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        public object Group { get; }
        public object Item { get; }
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        object selectedItem;
        public ListView() { }
        public ListView(ListViewCachingStrategy strategy) { }
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Named(nameof(ItemsSource));
        public DataTemplate ItemTemplate { get; set; }
        public bool HasUnevenRows { get; set; }
        public int RowHeight { get; set; } = -1;
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public Color SeparatorColor { get; set; }
        public object Header { get; set; }
        public object Footer { get; set; }
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler Refreshing;
        public List<Cell> Cells { get; } = new List<Cell>();

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= Changed;
                itemsSource = value;
                if (value is INotifyCollectionChanged now) now.CollectionChanged += Changed;
                MakeCells();
            }
        }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => MakeCells();

        void MakeCells()
        {
            Cells.Clear();
            if (itemsSource == null) return;
            foreach (var item in itemsSource)
            {
                var content = ItemTemplate?.CreateContent();
                var cell = content as Cell ?? new TextCell { Text = item?.ToString() };
                if (content is View view) cell = new ViewCell { View = view };
                if (ItemTemplate != null)
                    foreach (var (property, binding) in ItemTemplate.bindings) cell.SetBinding(property, binding);
                cell.Parent = this;
                cell.BindingContext = item;
                Cells.Add(cell);
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set { if (Equals(selectedItem, value)) return; selectedItem = value; ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value)); }
        }

        /// <summary>The platform's tap on row N: select it, then tapped.</summary>
        public void SendRowTapped(int index)
        {
            var cell = Cells[index];
            SelectedItem = cell.BindingContext;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, cell.BindingContext));
            cell.SendTapped();
        }

        public void BeginRefresh() { IsRefreshing = true; Refreshing?.Invoke(this, EventArgs.Empty); }
        public void EndRefresh() => IsRefreshing = false;
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }
    }
}
