// Part of the stand-in for the Windows Phone SDK: builds a XAML file's object tree into its component,
// as Application.LoadComponent does. Values in braces (bindings, resources), template contents,
// attached properties and attributes that the stand-in type has no member for are left unevaluated.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static void Load(object component, Stream stream)
        {
            Fill(component, XDocument.Load(stream).Root, component);
        }

        private static void Fill(object target, XElement element, object root)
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
            }

            if (target is FrameworkTemplate)
            {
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
                    AddContent(target, child, Create(child, root));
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
                        AddTo(current, item, Create(item, root));
                    }
                    else
                    {
                        property.SetValue(target, Create(item, root));
                    }
                }
            }
        }

        private static object Create(XElement element, object root)
        {
            var instance = Activator.CreateInstance(ResolveType(element.Name));
            Fill(instance, element, root);
            return instance;
        }

        private static Type ResolveType(XName name)
        {
            string[] namespaces;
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
}
