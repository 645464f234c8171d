// Stand-in for Xamarin.Forms' layouts and value types: children kept in order, nothing measured.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public struct Color
    {
        public double R, G, B, A;
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            uint v = Convert.ToUInt32(hex, 16);
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }
        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = new Color(1, 1, 1), Black = new Color(0, 0, 0),
            Blue = new Color(0, 0, 1), Gray = new Color(0.5, 0.5, 0.5), Accent = new Color(0.2, 0.4, 0.8);
        public override string ToString() => $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
        public static bool operator ==(Color a, Color b) => a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (R, G, B, A).GetHashCode();
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double all) : this(all, all, all, all) { }
        public Thickness(double h, double v) : this(h, v, h, v) { }
        public Thickness(double l, double t, double r, double b) { Left = l; Top = t; Right = r; Bottom = b; }
        public static implicit operator Thickness(double all) => new Thickness(all);
    }

    public struct Point
    {
        public double X, Y;
        public Point(double x, double y) { X = x; Y = y; }
    }

    public struct Size { }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutAlignment Alignment; public bool Expands;
        public LayoutOptions(LayoutAlignment a, bool e) { Alignment = a; Expands = e; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false), Center = new LayoutOptions(LayoutAlignment.Center, false),
            End = new LayoutOptions(LayoutAlignment.End, false), Fill = new LayoutOptions(LayoutAlignment.Fill, false),
            StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true), CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true),
            EndAndExpand = new LayoutOptions(LayoutAlignment.End, true), FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public double Value; public GridUnitType GridUnitType;
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto), Star = new GridLength(1, GridUnitType.Star);
    }

    public class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
    public class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }
    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public enum StackOrientation { Vertical, Horizontal }

    /// <summary>A list of child views that parents each child it takes.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); owner.Adopt(item); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); owner.Adopt(item); }
        public void Add(T item, int left, int top) { Grid.SetColumn(item, left); Grid.SetRow(item, top); Add(item); }
        public void Add(T item, int left, int right, int top, int bottom)
        {
            Grid.SetColumn(item, left); Grid.SetRow(item, top);
            Grid.SetColumnSpan(item, right - left); Grid.SetRowSpan(item, bottom - top); Add(item);
        }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
        public abstract IEnumerable<View> Views { get; }
        internal override IEnumerable<BindableObject> LogicalChildren() => base.LogicalChildren().Concat(Views);
    }

    public class Layout<T> : Layout where T : View
    {
        public Layout() { Children = new ElementCollection<T>(this); }
        public ElementCollection<T> Children { get; }
        public override IEnumerable<View> Views => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class AbsoluteLayout : Layout<View> { }

    public class Grid : Layout<View>
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<BindableObject, int[]> cells = new System.Runtime.CompilerServices.ConditionalWeakTable<BindableObject, int[]>();
        public static readonly BindableProperty RowProperty = BindableProperty.Named("Row"),
            RowSpacingProperty = BindableProperty.Named(nameof(RowSpacing));
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;
        static int[] Cell(BindableObject b) => cells.GetValue(b, _ => new[] { 0, 0, 1, 1 });
        public static void SetRow(BindableObject b, int v) => Cell(b)[0] = v;
        public static void SetColumn(BindableObject b, int v) => Cell(b)[1] = v;
        public static void SetRowSpan(BindableObject b, int v) => Cell(b)[2] = v;
        public static void SetColumnSpan(BindableObject b, int v) => Cell(b)[3] = v;
    }

    public class ContentView : Layout
    {
        View content;
        public View Content { get => content; set { content = value; Adopt(value); } }
        public override IEnumerable<View> Views { get { if (content != null) yield return content; } }
    }

    public class Frame : ContentView
    {
        public bool HasShadow { get; set; }
        public Color OutlineColor { get; set; }
    }

    public class ScrollView : ContentView
    {
        public ScrollOrientation Orientation { get; set; }
    }

    public enum ScrollOrientation { Vertical }
    public enum ScrollToPosition { End }
}

namespace Xamarin.Forms
{
    public struct Font { }
}
