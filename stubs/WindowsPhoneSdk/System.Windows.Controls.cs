// A stand-in for the Windows Phone SDK (Silverlight's controls and navigation): the types and
// members that the project's code and XAML use. It renders nothing; of data binding it evaluates only
// what carries a user's input (see XamlLoader.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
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
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        /// <summary>
        /// The user's tap: runs Command with CommandParameter when CanExecute allows.
        /// </summary>
        public void PerformClick()
        {
            if (this.Command != null && this.Command.CanExecute(this.CommandParameter))
            {
                this.Command.Execute(this.CommandParameter);
            }
        }
    }

    public class ItemsControl : FrameworkElement
    {
        private readonly List<ContentControl> containers = new List<ContentControl>();

        private IEnumerable itemsSource;

        public ItemsPanelTemplate ItemsPanel { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Setting it makes the ItemTemplate once for each item, in a container whose DataContext is
        /// the item; a collection that notifies its changes has its items made again on each change.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return this.itemsSource;
            }

            set
            {
                var old = this.itemsSource as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= this.ItemsSource_CollectionChanged;
                }

                this.itemsSource = value;
                var notifying = value as INotifyCollectionChanged;
                if (notifying != null)
                {
                    notifying.CollectionChanged += this.ItemsSource_CollectionChanged;
                }
                this.MakeItems();
            }
        }

        /// <summary>
        /// Beyond the real SDK, for the host and tests: the button made for the item at index, null
        /// when there is none.
        /// </summary>
        public Button ButtonOf(int index)
        {
            return index >= 0 && index < this.containers.Count ? FindButton(this.containers[index].Content) : null;
        }

        private static Button FindButton(object element)
        {
            var button = element as Button;
            var panel = element as Panel;
            if (button == null && panel != null)
            {
                button = panel.Children.Select(FindButton).FirstOrDefault(b => b != null);
            }
            return button;
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.MakeItems();
        }

        private void MakeItems()
        {
            this.containers.Clear();
            foreach (var item in this.itemsSource ?? new object[0])
            {
                var container = new ContentControl { DataContext = item };
                container.Content = XamlLoader.LoadContent(this.ItemTemplate, container);
                container.UpdateBindings();
                this.containers.Add(container);
            }
        }
    }

    public class ItemsPanelTemplate : FrameworkTemplate
    {
    }

    public class Slider : FrameworkElement
    {
        private double value;

        public Slider()
        {
            this.Maximum = 1;
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;

        /// <summary>
        /// The TwoWay binding of Value, if any.
        /// </summary>
        internal BindingExpression ValueBinding { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        /// <summary>
        /// A value set is held between Minimum and Maximum; a new value then raises ValueChanged with
        /// the old and the new value, and a TwoWay binding takes the value the slider holds back to
        /// its source.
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
                value = Math.Max(this.Minimum, Math.Min(this.Maximum, value));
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
                if (this.ValueBinding != null)
                {
                    this.ValueBinding.UpdateSource();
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
            entry.Page.UpdateBindings();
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
