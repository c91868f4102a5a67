// A stand-in for the Windows Phone SDK (Silverlight's System.Windows): the types and members that
// the project's code and XAML use, doing plain work. It renders nothing; of data binding it evaluates
// only what carries a user's input (see XamlLoader.cs).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources { get; private set; }

        public IList ApplicationLifetimeObjects { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Application.Current = this;
            this.Resources = new ResourceDictionary();
            this.ApplicationLifetimeObjects = new List<object>();
        }

        /// <summary>
        /// Reads "/Assembly;component/path" from that assembly's embedded resources; null when it is
        /// not there.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // Only the "/Assembly;component/path" form is read: a Uri without ";component/" splits
            // into one part and gives null, where Silverlight would look for it in the application
            // package.
            var parts = uriResource.OriginalString.TrimStart('/').Split(new[] { ";component/" }, 2, StringSplitOptions.None);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == parts[0]);
            var stream = assembly == null || parts.Length < 2 ? null : ReadResource(assembly, parts[1]);
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        internal static ResourceStream ReadResource(Assembly assembly, string path)
        {
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/') == path.TrimStart('/'));
            if (name == null)
            {
                return null;
            }

            var stream = new ResourceStream(path.TrimStart('/'));
            using (var resource = assembly.GetManifestResourceStream(name))
            {
                resource.CopyTo(stream);
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Builds the object tree of the XAML at resourceLocator into component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var info = Application.GetResourceStream(resourceLocator);
            if (info == null)
            {
                throw new IOException("No XAML at " + resourceLocator);
            }
            XamlLoader.Load(component, info.Stream);
        }
    }

    /// <summary>
    /// A resource read into memory, keeping the path it was read from.
    /// </summary>
    internal sealed class ResourceStream : MemoryStream
    {
        public string Path { get; private set; }

        public ResourceStream(string path)
        {
            this.Path = path;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Deployment
    {
        private static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher { get; private set; }

        private Deployment()
        {
            this.Dispatcher = new Dispatcher();
        }
    }

    public class DependencyProperty
    {
        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // The name, property type and owner type are ignored, and each call gives a new object
            // holding only the metadata; Silverlight records the type and uses it to check the
            // values given to SetValue.
            return new DependencyProperty { Metadata = typeMetadata };
        }
    }

    public class PropertyMetadata
    {
        internal object DefaultValue { get; private set; }

        public PropertyMetadata(object defaultValue)
        {
            this.DefaultValue = defaultValue;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this.values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            // Any object is stored, even one of the wrong type, and no change is reported;
            // Silverlight throws on a value of the wrong type and runs the metadata's change
            // callback.
            this.values[dp] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        /// <summary>
        /// The slot the last Arrange gave this element.
        /// </summary>
        public Rect LayoutSlot { get; private set; }

        public void Measure(Size availableSize)
        {
            // The size that MeasureCore returns is dropped here; Silverlight keeps it as the
            // element's DesiredSize, which this stub does not have.
            this.MeasureCore(availableSize);
        }

        public void Arrange(Rect finalRect)
        {
            this.LayoutSlot = finalRect;
            this.ArrangeCore(new Size(finalRect.Width, finalRect.Height));
        }

        internal virtual Size MeasureCore(Size availableSize)
        {
            return new Size();
        }

        internal virtual void ArrangeCore(Size finalSize)
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        /// <summary>
        /// The bindings read from this element's DataContext: a page's, or an item container's.
        /// </summary>
        internal readonly List<BindingExpression> Bindings = new List<BindingExpression>();

        public object DataContext { get; set; }

        public XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public object FindName(string name)
        {
            object element;
            return this.Names.TryGetValue(name, out element) ? element : null;
        }

        internal void UpdateBindings()
        {
            foreach (var binding in this.Bindings)
            {
                binding.UpdateTarget();
            }
        }

        protected virtual Size MeasureOverride(Size availableSize)
        {
            return new Size();
        }

        protected virtual Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        internal override Size MeasureCore(Size availableSize)
        {
            return this.MeasureOverride(availableSize);
        }

        internal override void ArrangeCore(Size finalSize)
        {
            this.ArrangeOverride(finalSize);
        }
    }

    /// <summary>
    /// Templates keep their XAML: an ItemsControl makes a DataTemplate's content for each item.
    /// </summary>
    public class FrameworkTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Element { get; set; }

        internal object Root { get; set; }
    }

    public class DataTemplate : FrameworkTemplate
    {
    }

    public struct Size
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public Size(double width, double height)
            : this()
        {
            this.Width = width;
            this.Height = height;
        }
    }

    public struct Point
    {
        public double X { get; set; }

        public double Y { get; set; }

        public Point(double x, double y)
            : this()
        {
            this.X = x;
            this.Y = y;
        }
    }

    public struct Rect
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public Rect(Point location, Size size)
            : this()
        {
            this.X = location.X;
            this.Y = location.Y;
            this.Width = size.Width;
            this.Height = size.Height;
        }
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft,
    }

    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    public class RoutedPropertyChangedEventArgs<T> : EventArgs
    {
        public T OldValue { get; private set; }

        public T NewValue { get; private set; }

        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes caption and text, then reads one line: "ok" in any case is OK, anything else or no
        /// input is Cancel.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("MessageBox: " + caption + ": " + messageBoxText);
            var line = Console.ReadLine();
            return line != null && line.Trim().Equals("ok", StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public Stream Stream { get; private set; }

        public StreamResourceInfo(Stream stream)
        {
            this.Stream = stream;
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// Runs each action in order on one thread of its own.
    /// </summary>
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> actions = new BlockingCollection<Action>();

        internal Dispatcher()
        {
            // Silverlight runs queued actions on the UI thread, but here they run on this separate
            // thread alongside the main thread. Because it is a background thread, it stops when
            // the process ends, and any actions not yet run are dropped.
            var thread = new Thread(() =>
            {
                foreach (var action in this.actions.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void BeginInvoke(Action a)
        {
            this.actions.Add(a);
        }
    }
}

namespace System.Windows.Data
{
    using System.Globalization;

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name { get; private set; }

        public ContentPropertyAttribute(string name)
        {
            this.Name = name;
        }
    }

    public sealed class XmlLanguage
    {
        public string IetfLanguageTag { get; private set; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            return new XmlLanguage { IetfLanguageTag = ietfLanguageTag };
        }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
