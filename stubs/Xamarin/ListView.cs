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
        internal Func<object> Loader;
        public object CreateContent() => (Loader ?? create)();
    }

    public abstract class Cell : Element { }

    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { view = value; Adopt(value); } }
        internal override IEnumerable<BindableObject> LogicalChildren() { if (view != null) yield return view; }
    }

    public class TextCell : Cell
    {
        public string Text { get; set; }
        public string Detail { get; set; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        object selectedItem;
        public DataTemplate ItemTemplate { get; set; }
        public bool HasUnevenRows { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public object Header { get; set; }
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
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

        /// <summary>The platform's tap on row N: select it.</summary>
        public void SendRowTapped(int index)
        {
            var cell = Cells[index];
            SelectedItem = cell.BindingContext;
        }

        public void BeginRefresh() { IsRefreshing = true; Refreshing?.Invoke(this, EventArgs.Empty); }
        public void EndRefresh() => IsRefreshing = false;
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }
    }
}
