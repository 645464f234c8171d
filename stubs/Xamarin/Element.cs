// Stand-in for Xamarin.Forms' element tree: bindable objects, bindings, visual elements and views.
// It keeps the values the code sets; nothing is drawn. The phone reads the tree to print the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public static BindableProperty Named(string name) => new BindableProperty { PropertyName = name };
    }

    public enum BindingMode { Default, TwoWay }

    public class Binding
    {
        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public Binding() { }
        public Binding(string path) { Path = path; }
    }

    public class BindableObject
    {
        object bindingContext;
        bool contextSet;
        internal readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();

        public object BindingContext
        {
            get { return bindingContext; }
            set { contextSet = value != null; SetContext(value); }
        }

        internal void Inherit(object context) { if (!contextSet) SetContext(context); }

        public event EventHandler BindingContextChanged;

        void SetContext(object value)
        {
            bool changed = !ReferenceEquals(bindingContext, value);
            if (bindingContext is INotifyPropertyChanged old) old.PropertyChanged -= SourceChanged;
            bindingContext = value;
            if (value is INotifyPropertyChanged now) now.PropertyChanged += SourceChanged;
            ApplyBindings();
            if (changed) BindingContextChanged?.Invoke(this, EventArgs.Empty);
            foreach (var child in LogicalChildren()) child.Inherit(value);
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e) => ApplyBindings();

        internal virtual IEnumerable<BindableObject> LogicalChildren() { yield break; }

        public void SetBinding(BindableProperty property, string path) => SetBinding(property, new Binding(path));
        public void SetBinding(BindableProperty property, Binding binding)
        {
            bindings[property.PropertyName] = binding;
            ApplyBindings();
        }

        internal static object Walk(object source, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return source;
            foreach (var part in path.Split('.'))
            {
                if (source == null) return null;
                source = source.GetType().GetProperty(part)?.GetValue(source) ?? source.GetType().GetField(part)?.GetValue(source);
            }
            return source;
        }

        void ApplyBindings()
        {
            foreach (var b in bindings)
            {
                if (bindingContext == null) continue;
                var value = Walk(bindingContext, b.Value.Path);
                SetProperty(b.Key, value);
            }
        }

        internal void SetProperty(string name, object value)
        {
            var p = GetType().GetProperty(name);
            if (p == null || !p.CanWrite) return;
            p.SetValue(this, Xaml.Converter.To(value, p.PropertyType));
        }

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // two-way bindings write the control's value back to its row
            if (propertyName != null && bindingContext != null && bindings.TryGetValue(propertyName, out var b) && b.Mode == BindingMode.TwoWay)
            {
                var target = bindingContext.GetType().GetProperty(b.Path);
                var value = GetType().GetProperty(propertyName)?.GetValue(this);
                if (target != null && target.CanWrite) target.SetValue(bindingContext, Xaml.Converter.To(value, target.PropertyType));
            }
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
        public string StyleId { get; set; }
        internal Dictionary<string, object> NameScope;

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out var found)) return found;
            return null;
        }

        internal void Adopt(Element child)
        {
            if (child == null) return;
            child.Parent = this;
            child.Inherit(BindingContext);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public class VisualElement : Element
    {
        bool isVisible = true, isEnabled = true;
        public bool IsVisible { get => isVisible; set { isVisible = value; OnPropertyChanged(nameof(IsVisible)); } }
        public bool IsEnabled { get => isEnabled; set { isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); } }
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Named(nameof(IsVisible));
        public Color BackgroundColor { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
        public double Opacity { get; set; } = 1;
        public double Scale { get; set; } = 1;
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public double AnchorX { get; set; } = 0.5;
        public double AnchorY { get; set; } = 0.5;
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public Style Style { get; set; }
        INavigation navigation;
        /// <summary>A view navigates with the page that holds it.</summary>
        public INavigation Navigation { get => navigation ?? (Parent as VisualElement)?.Navigation ?? new NavigationProxy(this); internal set => navigation = value; }
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public bool Focus() { Focused?.Invoke(this, new FocusEventArgs()); return true; }

        /// <summary>The platform lays the element out at a size (pages at the phone's screen size).</summary>
        public void Layout(double width, double height)
        {
            Width = width; Height = height;
            OnSizeAllocated(width, height);
        }

        protected virtual void OnSizeAllocated(double width, double height) { }

        public Task<bool> ScaleTo(double scale, uint length = 250, Easing easing = null) { Scale = scale; return Task.FromResult(true); }
    }

    public class FocusEventArgs : EventArgs { }

    public class Easing
    {
        public static readonly Easing BounceOut = new Easing(), BounceIn = new Easing(), SpringIn = new Easing(), SinIn = new Easing();
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public Thickness Margin { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new GestureList();

        internal override IEnumerable<BindableObject> LogicalChildren() => GestureRecognizers.OfType<BindableObject>();

        class GestureList : Collection<IGestureRecognizer> { }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public event EventHandler Tapped;
        public void SendTapped(View sender) { Tapped?.Invoke(sender, EventArgs.Empty); }
    }

    public class PinchGestureRecognizer : GestureRecognizer { public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated; }
    public class PanGestureRecognizer : GestureRecognizer { public event EventHandler<PanUpdatedEventArgs> PanUpdated; }
    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public double Scale { get; } = 1;
        public Point ScaleOrigin { get; }
        public GestureStatus Status { get; }
    }
    public class PanUpdatedEventArgs : EventArgs
    {
        public double TotalX { get; }
        public double TotalY { get; }
        public GestureStatus StatusType { get; }
    }
    public enum GestureStatus { Started, Running, Completed }
}
