// Part of the stand-in for the Windows Phone SDK: builds a XAML file's object tree into its component,
// as Application.LoadComponent does. Of the values in braces it evaluates only the bindings that carry
// a user's input (Button's Command and CommandParameter, Slider's Value with Mode=TwoWay, ItemsControl's
// ItemsSource, each without Source or Converter); other bindings, resources, attached properties and
// attributes that the stand-in type has no member for are left unevaluated.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// The real XAML loader throws when an attribute names a property with no public setter; this
    /// stub silently skips such attributes.
    /// </summary>
    internal static class XamlLoader
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static void Load(object component, Stream stream)
        {
            Fill(component, XDocument.Load(stream).Root, component, component as FrameworkElement);
        }

        /// <summary>
        /// Makes a DataTemplate's content for one item; its bindings are read from container.
        /// </summary>
        public static object LoadContent(DataTemplate template, FrameworkElement container)
        {
            return Create(template.Element.Elements().Single(), template.Root, container);
        }

        /// <summary>
        /// Fills target from element; x:Name and handlers go to root, bindings to scope.
        /// </summary>
        private static void Fill(object target, XElement element, object root, FrameworkElement scope)
        {
            foreach (var attribute in element.Attributes())
            {
                if (attribute.Name == x + "Name" && root is FrameworkElement)
                {
                    ((FrameworkElement)root).Names[attribute.Value] = target;
                }
                else if (!attribute.IsNamespaceDeclaration && attribute.Name.Namespace != x
                    && !attribute.Name.LocalName.Contains('.') && !attribute.Value.StartsWith("{"))
                {
                    SetMember(target, attribute.Name.LocalName, attribute.Value, root);
                }
                else if (attribute.Value.StartsWith("{Binding"))
                {
                    Bind(target, attribute.Name.LocalName, attribute.Value, root, scope);
                }
            }

            var template = target as FrameworkTemplate;
            if (template != null)
            {
                template.Element = element;
                template.Root = root;
                return;
            }

            foreach (var node in element.Nodes())
            {
                var child = node as XElement;
                if (child == null)
                {
                    var text = node as XText;
                    if (text != null && text.Value.Trim().Length > 0)
                    {
                        AddContent(target, null, text.Value.Trim());
                    }
                    continue;
                }

                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, child, Create(child, root, scope));
                    continue;
                }

                // A property element; one the stand-in type has no member for is layout or looks.
                var property = target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property == null)
                {
                    continue;
                }

                var current = property.GetValue(target);
                foreach (var item in child.Elements())
                {
                    if (current is IList || current is IDictionary)
                    {
                        AddTo(current, item, Create(item, root, scope));
                    }
                    else
                    {
                        property.SetValue(target, Create(item, root, scope));
                    }
                }
            }
        }

        private static object Create(XElement element, object root, FrameworkElement scope)
        {
            var instance = Activator.CreateInstance(ResolveType(element.Name));
            Fill(instance, element, root, scope);
            return instance;
        }

        private static Type ResolveType(XName name)
        {
            string[] namespaces;
            // Only these two CLR namespaces are searched for the presentation namespace, whereas
            // the platform's XAML namespace also maps others such as System.Windows.Shapes and
            // System.Windows.Media.
            if (name.NamespaceName == PresentationNamespace)
            {
                namespaces = new[] { "System.Windows.Controls", "System.Windows" };
            }
            else if (name.NamespaceName.StartsWith("clr-namespace:"))
            {
                var parts = name.NamespaceName.Substring(14).Split(';');
                namespaces = new[] { parts[0] };
                if (parts.Length > 1 && parts[1].StartsWith("assembly="))
                {
                    try
                    {
                        Assembly.Load(parts[1].Substring(9));
                    }
                    catch (IOException)
                    {
                        // Microsoft.Phone and the like: their types are in the stand-in.
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Unknown XAML namespace: " + name.NamespaceName);
            }

            // The element type is looked up by name in every assembly already loaded, not only in
            // the one an assembly= part names, and a failed load is passed over; the platform's
            // parser resolves the type within the named assembly and reports one it cannot load.
            var type = namespaces
                .SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)))
                .FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new InvalidOperationException("Unknown XAML element: " + name);
            }
            return type;
        }

        private static void SetMember(object target, string name, string value, object root)
        {
            var eventInfo = target.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                var handler = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (handler == null)
                {
                    throw new InvalidOperationException("No handler " + value + " on " + root.GetType());
                }
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, handler));
                return;
            }

            var property = target.GetType().GetProperty(name);
            if (property != null && property.GetSetMethod() != null)
            {
                property.SetValue(target, ConvertText(value, property.PropertyType));
            }
        }

        /// <summary>
        /// Keeps a binding that carries a user's input in scope; the others only show something.
        /// </summary>
        private static void Bind(object target, string name, string markup, object root, FrameworkElement scope)
        {
            var parts = markup.Substring(8, markup.Length - 9).Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            var settings = parts.Where(p => p.Contains('=')).ToDictionary(p => p.Substring(0, p.IndexOf('=')), p => p.Substring(p.IndexOf('=') + 1));
            var twoWay = settings.ContainsKey("Mode") && settings["Mode"] == "TwoWay";
            var carriesInput = (target is Button && (name == "Command" || name == "CommandParameter"))
                || (target is Slider && name == "Value" && twoWay)
                || (target is ItemsControl && name == "ItemsSource");
            if (!carriesInput || settings.ContainsKey("Source") || settings.ContainsKey("Converter"))
            {
                return;
            }

            string elementName;
            settings.TryGetValue("ElementName", out elementName);
            var binding = new BindingExpression(target, target.GetType().GetProperty(name), parts.FirstOrDefault(p => !p.Contains('=')), elementName, root, scope);
            scope.Bindings.Add(binding);
            var slider = target as Slider;
            if (slider != null)
            {
                slider.ValueBinding = binding;
            }
        }

        private static void AddContent(object target, XElement element, object value)
        {
            if (target is IList || target is IDictionary)
            {
                AddTo(target, element, value);
                return;
            }

            var attribute = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (attribute == null)
            {
                throw new InvalidOperationException(target.GetType() + " takes no content.");
            }

            var property = target.GetType().GetProperty(attribute.Name);
            var current = property.GetValue(target);
            if (current is IList || current is IDictionary)
            {
                AddTo(current, element, value);
            }
            else
            {
                property.SetValue(target, value is string ? ConvertText((string)value, property.PropertyType) : value);
            }
        }

        private static void AddTo(object collection, XElement element, object value)
        {
            var dictionary = collection as IDictionary;
            if (dictionary != null)
            {
                dictionary[(string)element.Attribute(x + "Key")] = value;
            }
            else
            {
                ((IList)collection).Add(value);
            }
        }

        internal static object ConvertTo(object value, Type type)
        {
            return value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static object ConvertText(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A binding that carries a user's input. Its path is read from the DataContext of its scope (the
    /// page, or the container made for an item) or, with ElementName, from that element of the page;
    /// no path is the source itself. UpdateSource writes the target's value back, converted to the
    /// type of the source's property.
    /// </summary>
    internal sealed class BindingExpression
    {
        private readonly object target;

        private readonly PropertyInfo property;

        private readonly string[] path;

        private readonly string elementName;

        private readonly object root;

        private readonly FrameworkElement scope;

        public BindingExpression(object target, PropertyInfo property, string path, string elementName, object root, FrameworkElement scope)
        {
            this.target = target;
            this.property = property;
            this.path = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
            this.elementName = elementName;
            this.root = root;
            this.scope = scope;
        }

        /// <summary>
        /// Unlike the platform's bindings, which follow the source's change notifications on their
        /// own, this class subscribes to none: a value moves only when UpdateTarget or UpdateSource
        /// is called.
        /// </summary>
        public void UpdateTarget()
        {
            var value = this.Read(this.path.Length);
            this.property.SetValue(this.target, XamlLoader.ConvertTo(value, this.property.PropertyType));
        }

        public void UpdateSource()
        {
            var source = this.Read(this.path.Length - 1);
            var sourceProperty = source.GetType().GetProperty(this.path.Last());
            sourceProperty.SetValue(source, XamlLoader.ConvertTo(this.property.GetValue(this.target), sourceProperty.PropertyType));
        }

        /// <summary>
        /// The value at the first count steps of the path; null once a step gives null.
        /// </summary>
        private object Read(int count)
        {
            var value = this.elementName == null ? this.scope.DataContext : ((FrameworkElement)this.root).FindName(this.elementName);
            foreach (var name in this.path.Take(count))
            {
                value = value == null ? null : value.GetType().GetProperty(name).GetValue(value);
            }
            return value;
        }
    }
}
