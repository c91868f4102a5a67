// A stand-in for the Windows Phone SDK (Silverlight's controls and navigation): the types and
// members that the project's code and XAML use. It renders nothing and evaluates no binding.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Controls
{
    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Collection<UIElement> Children { get; private set; }

        public Panel()
        {
            this.Children = new Collection<UIElement>();
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
    }

    public class ItemsControl : FrameworkElement
    {
        public ItemsPanelTemplate ItemsPanel { get; set; }

        public DataTemplate ItemTemplate { get; set; }
    }

    public class ItemsPanelTemplate : FrameworkTemplate
    {
    }

    public class Slider : FrameworkElement
    {
        private double value;

        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;

        /// <summary>
        /// Setting a new value raises ValueChanged with the old and the new value.
        /// </summary>
        public double Value
        {
            get
            {
                return this.value;
            }

            set
            {
                var oldValue = this.value;
                if (oldValue == value)
                {
                    return;
                }

                this.value = value;
                var handler = this.ValueChanged;
                if (handler != null)
                {
                    handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, value));
                }
            }
        }
    }

    public interface INavigate
    {
        bool Navigate(Uri source);
    }

    [ContentProperty("Content")]
    public class Page : FrameworkElement
    {
        public UIElement Content { get; set; }

        public NavigationService NavigationService { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }

    /// <summary>
    /// Navigate loads the page whose XAML stands at the Uri in the application's assembly (its
    /// x:Class), keeping the pages passed in a back stack.
    /// </summary>
    public class Frame : ContentControl, INavigate
    {
        private readonly List<JournalEntry> backStack = new List<JournalEntry>();

        private JournalEntry current;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return this.backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            var stream = Application.ReadResource(assembly, source.OriginalString);
            var type = stream == null ? null : assembly.GetType((string)XDocument.Load(stream).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")));
            if (type == null)
            {
                var failed = this.NavigationFailed;
                if (failed != null)
                {
                    failed(this, new NavigationFailedEventArgs(source, new InvalidOperationException("No page at " + source)));
                }
                return false;
            }

            var page = (Page)Activator.CreateInstance(type);
            if (this.current != null)
            {
                this.backStack.Add(this.current);
            }
            this.Show(new JournalEntry(source, page), NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            if (!this.CanGoBack)
            {
                throw new InvalidOperationException("No entry in the back stack.");
            }

            this.Show(this.RemoveBackEntry(), NavigationMode.Back);
        }

        /// <summary>
        /// What the phone does when it resumes the app: a Reset navigation to the page shown.
        /// </summary>
        public void Reset()
        {
            this.Show(this.current, NavigationMode.Reset);
        }

        public JournalEntry RemoveBackEntry()
        {
            if (!this.CanGoBack)
            {
                return null;
            }

            var entry = this.backStack.Last();
            this.backStack.RemoveAt(this.backStack.Count - 1);
            return entry;
        }

        private void Show(JournalEntry entry, NavigationMode mode)
        {
            this.current = entry;
            this.Content = entry.Page;
            entry.Page.NavigationService = new NavigationService(this);
            var e = new NavigationEventArgs(entry.Page, entry.Source, mode);
            var navigated = this.Navigated;
            if (navigated != null)
            {
                navigated(this, e);
            }
            entry.Page.OnNavigatedTo(e);
        }
    }
}

namespace System.Windows.Navigation
{
    using System.Windows.Controls;

    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
        Reset,
    }

    public class NavigationEventArgs : EventArgs
    {
        public object Content { get; private set; }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }

        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            this.Content = content;
            this.Uri = uri;
            this.NavigationMode = mode;
        }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }

        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            this.Uri = uri;
            this.Exception = exception;
        }
    }

    public class JournalEntry
    {
        public Uri Source { get; private set; }

        internal Page Page { get; private set; }

        internal JournalEntry(Uri source, Page page)
        {
            this.Source = source;
            this.Page = page;
        }
    }

    public sealed class NavigationService
    {
        private readonly Frame frame;

        internal NavigationService(Frame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return this.frame.Navigate(source);
        }
    }
}
