// Stand-in for Xamarin.Forms.Xaml: at run time LoadFromXaml finds the embedded .xaml whose x:Class is the
// type and builds its tree by reflection (elements, property elements, content, attributes, events bound
// to the root's handlers, x:Name, {Binding}, {x:Static}, {StaticResource}, x:Arguments, DataTemplate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions options) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath) { }
    }

    public static class Extensions
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static Dictionary<string, XElement> documents;

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            if (documents == null)
            {
                documents = new Dictionary<string, XElement>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    foreach (var res in asm.GetManifestResourceNames().Where(r => r.EndsWith(".xaml")))
                    {
                        var doc = XDocument.Load(asm.GetManifestResourceStream(res));
                        var cls = (string)doc.Root.Attribute(X + "Class");
                        if (cls != null) documents[cls] = doc.Root;
                    }
            }
            if (!documents.TryGetValue(callingType.FullName, out var root))
                throw new InvalidOperationException("No embedded .xaml has x:Class " + callingType.FullName);
            var element = (Element)(object)view;
            element.NameScope = element.NameScope ?? new Dictionary<string, object>();
            new Builder(element).Fill(element, root, element);
            return view;
        }

        class Builder
        {
            readonly object root;
            public Builder(object root) { this.root = root; }

            static Type Resolve(XName name, XElement context)
            {
                var ns = name.NamespaceName;
                string typeName = name.LocalName;
                if (ns == X.NamespaceName)
                    return typeName == "String" ? typeof(string) : typeName == "Int32" ? typeof(int) : typeName == "Double" ? typeof(double) : typeName == "Boolean" ? typeof(bool) : null;
                string clr = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "Xamarin.Forms";
                var found = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .Select(a => a.GetType(clr + "." + typeName) ?? a.GetType(clr + "." + typeName + "`1")).FirstOrDefault(t => t != null);
                return found ?? throw new InvalidOperationException("XAML type not found: " + clr + "." + typeName);
            }

            public object Create(XElement e, Element scope)
            {
                var type = Resolve(e.Name, e);
                if (type == typeof(string) || type.IsPrimitive) return Converter.To(e.Value.Trim(), type);
                var typeArgs = (string)e.Attribute(X + "TypeArguments");
                if (typeArgs != null) type = type.MakeGenericType(Resolve(Parse(typeArgs, e), e));
                if (type.IsEnum) return Converter.To(e.Value.Trim(), type);
                var argsElement = e.Element(X + "Arguments");
                object obj;
                if (argsElement != null)
                {
                    var args = argsElement.Elements().Select(a => Create(a, scope)).ToArray();
                    obj = type.GetConstructors().First(c => c.GetParameters().Length == args.Length)
                        .Invoke(args.Zip(type.GetConstructors().First(c => c.GetParameters().Length == args.Length).GetParameters(), (a, p) => Converter.To(a, p.ParameterType)).ToArray());
                }
                else obj = Activator.CreateInstance(type);
                if (obj is DataTemplate template)
                {
                    var content = e.Elements().First();
                    template.Loader = () =>
                    {
                        var made = Create(content, null);
                        return made;
                    };
                    return template;
                }
                if (scope == null && obj is Element own) { own.NameScope = new Dictionary<string, object>(); scope = own; }
                Fill(obj, e, scope);
                return obj;
            }

            static XName Parse(string qualified, XElement context)
            {
                var parts = qualified.Split(':');
                return parts.Length == 1 ? context.GetDefaultNamespace() + parts[0] : context.GetNamespaceOfPrefix(parts[0]) + parts[1];
            }

            public void Fill(object obj, XElement e, Element scope)
            {
                var type = obj.GetType();
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration) continue;
                    if (a.Name.Namespace == X)
                    {
                        if (a.Name.LocalName == "Name" && obj is Element named && scope != null)
                        {
                            scope.NameScope[a.Value] = obj; named.StyleId = a.Value;
                        }
                        continue;
                    }
                    SetAttribute(obj, type, a.Name.LocalName, a.Value, e, scope);
                }
                var content = new List<(object, XElement)>();
                foreach (var child in e.Elements())
                {
                    if (child.Name.Namespace == X && child.Name.LocalName == "Arguments") continue;
                    var local = child.Name.LocalName;
                    int dot = local.IndexOf('.');
                    if (dot > 0)
                    {
                        var propName = local.Substring(dot + 1);
                        var values = child.Elements().Select(c => Create(c, scope)).ToList();
                        var prop = type.GetProperty(propName);
                        if (prop == null) continue;
                        var current = prop.GetValue(obj);
                        if (current is IList list && !(current is Array) && (!prop.CanWrite || values.Count != 1 || !prop.PropertyType.IsInstanceOfType(values[0])))
                            foreach (var v in values) list.Add(v);
                        else if (current is IDictionary dict)
                            foreach (var (v, c) in values.Zip(child.Elements(), (v, c) => (v, c))) dict[(string)c.Attribute(X + "Key") ?? v.GetType().FullName] = v;
                        else if (values.Count > 0 && prop.CanWrite) prop.SetValue(obj, Converter.To(values[0], prop.PropertyType));
                        else if (values.Count == 0 && prop.CanWrite) prop.SetValue(obj, Converter.To(child.Value.Trim(), prop.PropertyType));
                        continue;
                    }
                    content.Add((Create(child, scope), child));
                }
                if (content.Count == 0 && !e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && obj is Element)
                {
                    var text = type.GetProperty("Text");
                    text?.SetValue(obj, e.Value.Trim());
                }
                foreach (var (c, ce) in content) AddContent(obj, c, ce);
            }

            static void AddContent(object obj, object child, XElement e)
            {
                switch (obj)
                {
                    case Layout<View> layout: layout.Children.Add((View)child); return;
                    case ContentView cv: cv.Content = (View)child; return;
                    case ContentPage cp: cp.Content = (View)child; return;
                    case ViewCell cell: cell.View = (View)child; return;
                    case TabbedPage tabs: tabs.Children.Add((Page)child); return;
                    case ResourceDictionary dict: dict[(string)e.Attribute(X + "Key") ?? ((Style)child).TargetType?.Name] = child; return;
                    case Style style: style.Setters.Add((Setter)child); return;
                    case IList list: list.Add(child); return;
                }
                throw new InvalidOperationException($"{obj.GetType().Name} takes no content ({child?.GetType().Name})");
            }

            void SetAttribute(object obj, Type type, string name, string value, XElement e, Element scope)
            {
                int dot = name.IndexOf('.');
                if (dot > 0)
                {
                    var owner = Resolve(e.GetDefaultNamespace() + name.Substring(0, dot), e);
                    var setter = owner.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                    if (setter != null) setter.Invoke(null, new[] { obj, Converter.To(value, setter.GetParameters()[1].ParameterType) });
                    return;
                }
                var prop = type.GetProperty(name);
                if (prop == null)
                {
                    var ev = type.GetEvent(name);
                    if (ev == null) return;
                    var method = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new InvalidOperationException($"No handler {value} on {root.GetType().Name} for {type.Name}.{name}");
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, method));
                    return;
                }
                var v = value.Trim();
                if (v.StartsWith("{") && v.EndsWith("}") && !v.StartsWith("{}"))
                {
                    var inner = v.Substring(1, v.Length - 2).Trim();
                    int space = inner.IndexOf(' ');
                    var kind = space < 0 ? inner : inner.Substring(0, space);
                    var rest = space < 0 ? "" : inner.Substring(space + 1).Trim();
                    if (kind == "Binding")
                    {
                        var binding = new Binding();
                        foreach (var part in rest.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0))
                        {
                            var kv = part.Split(new[] { '=' }, 2);
                            if (kv.Length == 1) binding.Path = kv[0].Trim();
                            else if (kv[0].Trim() == "Path") binding.Path = kv[1].Trim();
                            else if (kv[0].Trim() == "Mode") binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), kv[1].Trim());
                        }
                        if (obj is BindableObject b) b.SetBinding(BindableProperty.Named(name), binding);
                        return;
                    }
                    if (kind == "x:Static")
                    {
                        int last = rest.LastIndexOf('.');
                        var owner = Resolve(Parse(rest.Substring(0, last), e), e);
                        var member = rest.Substring(last + 1);
                        var found = owner.GetField(member)?.GetValue(null) ?? owner.GetProperty(member)?.GetValue(null);
                        prop.SetValue(obj, Converter.To(found, prop.PropertyType));
                        return;
                    }
                    if (kind == "StaticResource" || kind == "DynamicResource")
                    {
                        for (var el = scope as Element ?? obj as Element; el != null; el = el.Parent)
                            if (el is VisualElement ve && ve.Resources.TryGetValue(rest, out var res)) { prop.SetValue(obj, Converter.To(res, prop.PropertyType)); return; }
                        if (root is VisualElement r && r.Resources.TryGetValue(rest, out var rootRes)) prop.SetValue(obj, Converter.To(rootRes, prop.PropertyType));
                        return;
                    }
                    return;
                }
                if (prop.CanWrite) prop.SetValue(obj, Converter.To(value, prop.PropertyType));
            }
        }
    }

    /// <summary>Turns XAML text (and bound values) into the property's type.</summary>
    public static class Converter
    {
        public static object To(object value, Type type)
        {
            if (type == typeof(object)) return value;
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null) return To(value, under);
            var implicitOp = type.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            if (type == typeof(string)) return value.ToString();
            if (!(value is string s)) return type.IsPrimitive || type == typeof(decimal) ? System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture) : To(value.ToString(), type);
            s = s.Trim();
            if (type.IsEnum) return Enum.Parse(type, s.Replace(" ", ""), true);
            if (type == typeof(double) && Enum.GetNames(typeof(NamedSize)).Contains(s) && Enum.TryParse<NamedSize>(s, out var named)) return Device.GetNamedSize(named, (Type)null);
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(Color))
                return s.StartsWith("#") ? Color.FromHex(s) : (Color)typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
            double[] Numbers() => s.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Thickness))
            {
                var n = Numbers();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Type)) return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Xamarin.Forms." + s)).FirstOrDefault(t => t != null);
            if (type == typeof(BindableProperty)) return BindableProperty.Named(s);
            var field = type.GetField(s, BindingFlags.Public | BindingFlags.Static);
            if (field != null) return field.GetValue(null);
            throw new InvalidOperationException($"Cannot convert '{s}' to {type.Name}");
        }
    }
}
