/*
 * Tests of the SolveNor library through its public calls, plus the app's SquareGrid. Each test
 * builds its own objects and checks them only through public members, events and Console output.
 * Some objects are shared statics: EventService.Current, and the App that Phone.Start creates. The
 * tests therefore unhook their handlers in finally blocks, and Phone disables parallel runs.
 * Converter tests go through a Convert helper that fixes the target type and culture. The
 * SwitchConverter cases that need another culture call Convert directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Metronome;
using Metronome.Resources;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SolveNor;
using SolveNor.Data;
using SolveNor.Formatters;
using SolveNor.WindowsPhone;
using Xunit;

namespace Metronome.Tests
{
    /// <summary>
    /// SolveNor through its public calls, and the app's SquareGrid.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// A DataObject with two properties, each stored through SetProperty with true as its third
        /// argument. The change-tracking tests rely on a set of Name reaching an attached
        /// DataContext, and the command test relies on a set of Size not reaching a command
        /// subscribed to Name.
        /// </summary>
        private class Item : DataObject
        {
            private string name;
            private int size;

            public string Name
            {
                get { return this.name; }
                set { this.SetProperty(ref this.name, value, true, "Name"); }
            }

            public int Size
            {
                get { return this.size; }
                set { this.SetProperty(ref this.size, value, true, "Size"); }
            }
        }

        /// <summary>
        /// A second DataObject type with the same property name, Name. It lets a test show that a
        /// command subscribed to Item's Name ignores a sender of another type.
        /// </summary>
        private class OtherItem : DataObject
        {
            private string name;

            public string Name
            {
                get { return this.name; }
                set { this.SetProperty(ref this.name, value, true, "Name"); }
            }
        }

        [Fact]
        public void ChangesOfAttachedObjectsMarkTheContext()
        {
            // Attaching the item ties it to this context. The first change then sets IsChanged and
            // raises Changed exactly once.
            var context = new DataContext();
            var changed = 0;
            context.Changed += (s, e) => changed++;
            var item = new Item();
            item.Attach(context);

            item.Name = "a";
            Assert.True(context.IsChanged);
            Assert.Equal(1, changed);

            var list = new DataObjectCollection<Item>();
            list.Attach(context);
            // IsChanged is reset before each step so that each assertion sees one change only.
            // Both adding to an attached collection and changing an item inside it mark the
            // context.
            context.IsChanged = false;
            list.Add(new Item());
            Assert.True(context.IsChanged);
            context.IsChanged = false;
            list[0].Name = "b";
            Assert.True(context.IsChanged);

            // After RemoveAt, the removed item no longer reaches the context, so changing it
            // leaves IsChanged false.
            var removed = list[0];
            list.RemoveAt(0);
            context.IsChanged = false;
            removed.Name = "c";
            Assert.False(context.IsChanged);

            // DontTrack returns a disposable scope. A change made inside it marks nothing, either
            // during the scope or after disposal.
            using (context.DontTrack())
            {
                item.Name = "d";
                Assert.False(context.IsChanged);
            }
            Assert.False(context.IsChanged);

            // UnionChanges holds back both the mark and the event while its scope is open. Two
            // changes inside it give no event until disposal, and then exactly one Changed event.
            changed = 0;
            using (context.UnionChanges())
            {
                item.Name = "e";
                item.Name = "f";
                Assert.False(context.IsChanged);
                Assert.Equal(0, changed);
            }
            Assert.True(context.IsChanged);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void OnlyOneDontTrackMayBeOpen()
        {
            var context = new DataContext();
            // A second DontTrack while the first is still open throws. Once the first is disposed,
            // a new one opens without error.
            var first = context.DontTrack();

            Assert.Throws<InvalidOperationException>(() => context.DontTrack());
            first.Dispose();
            context.DontTrack().Dispose();
        }

        [Fact]
        public void ChangesReachTheEventServiceAndSubscribedCommands()
        {
            var raised = new List<Tuple<object, EventArgs>>();
            // Each raised event is kept as a sender and args pair, so the asserts below can match
            // on both.
            EventHandler<EventArgs> handler = (s, e) => raised.Add(Tuple.Create(s, e));
            var item = new Item();
            var list = new DataObjectCollection<Item>();
            var command = new DelegateCommand(() => { });
            var canExecuteChanged = 0;
            command.CanExecuteChanged += (s, e) => canExecuteChanged++;
            // The command raises CanExecuteChanged on a change of Name on an Item. Setting Name
            // once and adding to a list gives exactly one raise.
            command.Subscribe<Item>("Name");

            // EventService.Current is shared by all tests. The handler is removed in finally, so
            // it stays hooked only for these two changes, even if one throws.
            EventService.Current.EventRaised += handler;
            try
            {
                item.Name = "a";
                list.Add(item);
            }
            finally
            {
                EventService.Current.EventRaised -= handler;
            }

            Assert.Contains(raised, r => r.Item1 == item && ((PropertyChangedEventArgs)r.Item2).PropertyName == "Name");
            Assert.Contains(raised, r => r.Item1 == list && r.Item2 is NotifyCollectionChangedEventArgs);
            Assert.Equal(1, canExecuteChanged);

            // Another property or another sender type does not reach the command.
            item.Size = 3;
            new OtherItem().Name = "b";
            Assert.Equal(1, canExecuteChanged);
        }

        [Fact]
        public void DelegateCommandsExecuteAndAskTheirPredicate()
        {
            var got = 0;
            // The predicate v > 0 decides CanExecute: 1 gives true and 0 gives false. Execute(5)
            // hands 5 to the action.
            var typed = new DelegateCommand<int>(v => got = v, v => v > 0);
            typed.Execute(5);
            Assert.Equal(5, got);
            Assert.True(typed.CanExecute(1));
            Assert.False(typed.CanExecute(0));

            var ran = false;
            // The parameterless action ignores the parameter. The one-argument overload at the
            // next call receives the null it was given.
            new DelegateCommand(() => ran = true).Execute(null);
            Assert.True(ran);

            object parameter = "unset";
            new DelegateCommand(p => parameter = p).Execute(null);
            Assert.Null(parameter);
        }

        [Fact]
        public void AValueTypeCommandGivenNullNeitherRunsNorCanRun()
        {
            var ran = false;
            var command = new DelegateCommand<int>(v => ran = true);

            // With an int command, null is not passed on as 0. Execute does not run the action,
            // and CanExecute answers false.
            command.Execute(null);
            Assert.False(ran);
            Assert.False(command.CanExecute(null));
        }

        [Fact]
        public void PluralFormatsPickTheWordForm()
        {
            // The format string is a language, a colon and the comma-separated word forms. English
            // takes two forms, and 1 picks the first. Int, long and byte all work. With no format
            // string, the number itself is written.
            Assert.Equal("apple", string.Format("{0:en:apple,apples}", 1.ToManyFormatter()));
            Assert.Equal("apples", string.Format("{0:en:apple,apples}", 2L.ToManyFormatter()));
            Assert.Equal("few", string.Format("{0:ru:one,few,many}", ((byte)3).ToManyFormatter()));
            Assert.Equal("5", string.Format("{0}", 5.ToManyFormatter()));
        }

        [Fact]
        public void RussianFormsFollowTheLastDigitsExceptElevenToNineteen()
        {
            // Traced: 1 gives one, 2 gives few, 5 gives many. 11 and 12 give many even though they
            // end in 1 and 2. 21 gives one. 111 gives many because its last two digits are 11.
            var forms = new[] { 1, 2, 5, 11, 12, 21, 111 }.Select(n => string.Format("{0:ru:one,few,many}", n.ToManyFormatter()));

            Assert.Equal(new[] { "one", "few", "many", "many", "many", "one", "many" }, forms);
        }

        [Fact]
        public void OtherPluralFormatsAreRefused()
        {
            // An unknown language throws, and so does a count of forms that does not fit the
            // language: ru needs three forms and en needs two.
            Assert.Throws<FormatException>(() => string.Format("{0:de:Apfel,Äpfel}", 1.ToManyFormatter()));
            Assert.Throws<FormatException>(() => string.Format("{0:ru:one,few}", 1.ToManyFormatter()));
            Assert.Throws<FormatException>(() => string.Format("{0:en:one,two,three}", 1.ToManyFormatter()));
        }

        [Fact]
        public void ConvertersSwitchOnCasesAndChangeCase()
        {
            // Under the default comparison, "A" matches the first added case, "a", and gives
            // "first". A null value matches the null case, and an unmatched value falls to Else.
            // After switching to Ordinal, "A" matches only "A" and gives "second".
            var converter = new SwitchConverter { Else = "else" };
            converter.Cases.Add("a", "first");
            converter.Cases.Add("A", "second");
            converter.Cases.Add(null, "null");
            Assert.Equal("first", Convert(converter, "A"));
            Assert.Equal("null", Convert(converter, null));
            Assert.Equal("else", Convert(converter, "b"));
            converter.StringComparison = StringComparison.Ordinal;
            Assert.Equal("second", Convert(converter, "A"));
            Assert.Throws<NotSupportedException>(() => converter.ConvertBack("first", typeof(string), null, CultureInfo.InvariantCulture));

            // The static presets map false, the empty string and null as asserted. BoolInvert
            // turns true into false.
            Assert.Equal(Visibility.Collapsed, Convert(SwitchConverter.BoolToVisibility, false));
            Assert.Equal(Visibility.Visible, Convert(SwitchConverter.BoolToVisibility, true));
            Assert.Equal(Visibility.Collapsed, Convert(SwitchConverter.StringToVisibility, string.Empty));
            Assert.Equal(false, Convert(SwitchConverter.BoolInvert, true));
            Assert.Equal(false, Convert(SwitchConverter.NullToBool, null));

            // ToUpper and ToLower change the case of strings. The default mode returns the text
            // unchanged, and a non-string value such as 5 comes back as it was.
            var toUpper = new StringCaseConverter { Mode = StringCaseConverterMode.ToUpper };
            var toLower = new StringCaseConverter { Mode = StringCaseConverterMode.ToLower };
            Assert.Equal("ABC", toUpper.Convert("aBc", typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("abc", toLower.Convert("aBc", typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("aBc", new StringCaseConverter().Convert("aBc", typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(5, toUpper.Convert(5, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Throws<NotSupportedException>(() => toUpper.ConvertBack("ABC", typeof(string), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void SwitchCasesConvertToTheValuesType()
        {
            // The case keys are strings and are converted to the value's type before comparing.
            // With longs, 0L gives Collapsed and 3L gives Visible.
            Assert.Equal(Visibility.Collapsed, Convert(SwitchConverter.CountToVisibility, 0L));
            Assert.Equal(Visibility.Visible, Convert(SwitchConverter.CountToVisibility, 3L));

            // The key "collapsed" matches Visibility.Collapsed even in lower case. Adding
            // "Purple", which names no Visibility value, does not throw, and Visible still falls
            // to Else.
            var byName = new SwitchConverter { Else = "else" };
            byName.Cases.Add("collapsed", "hidden");
            Assert.Equal("hidden", Convert(byName, Visibility.Collapsed));
            Assert.Equal("else", Convert(byName, Visibility.Visible));
            byName.Cases.Add("Purple", "never");
            Assert.Equal("else", Convert(byName, Visibility.Visible));
            Assert.Equal(Visibility.Visible, Convert(SwitchConverter.StringToVisibility, 5));

            var number = new SwitchConverter { Else = "else" };
            // The key is read with the call's culture. Under de-DE, where the comma is the decimal
            // separator, "1,5" equals 1.5. Under the invariant culture it does not, so the result
            // is Else.
            number.Cases.Add("1,5", "one and a half");
            Assert.Equal("one and a half", number.Convert(1.5, typeof(object), null, new CultureInfo("de-DE")));
            Assert.Equal("else", number.Convert(1.5, typeof(object), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void FrameNavigationServiceNavigatesAndGoesBack()
        {
            // Start builds App and its shared state. The navigation under test then runs on a
            // separate frame. GoBack with no history does nothing, and so does GoBack from the
            // first page, which stays on main.
            Phone.Start();
            var frame = new PhoneApplicationFrame();
            var navigation = new FrameNavigationService(frame);

            navigation.GoBack();
            // Navigate returns true when the page loads and false for an unknown page. A null Uri
            // throws.
            Assert.True(navigation.Navigate(new Uri("/MainPage.xaml", UriKind.Relative)));
            var main = Assert.IsType<MainPage>(frame.Content);
            Assert.True(navigation.Navigate(new Uri("/Pages/SettingsPage.xaml", UriKind.Relative)));
            Assert.IsType<SettingsPage>(frame.Content);
            navigation.GoBack();
            Assert.Same(main, frame.Content);
            navigation.GoBack();
            Assert.Same(main, frame.Content);

            Assert.False(navigation.Navigate(new Uri("/Pages/Missing.xaml", UriKind.Relative)));
            Assert.Throws<ArgumentNullException>(() => navigation.Navigate(null));
        }

        [Fact]
        public void LicenseServiceOpensTheStoreOnlyInTrial()
        {
            // A new LicenseService reports a trial. In trial, Buy writes a store detail-task line
            // with the id to the Console, and Capture collects that line. With IsTrialOverride set
            // to false, Buy writes nothing.
            var license = new LicenseService();
            var id = Guid.NewGuid();

            Assert.True(license.IsTrial);
            Assert.Contains("Store: detail task " + id + " (Applications)", Phone.Capture(() => license.Buy(id)));

            license.IsTrialOverride = false;
            Assert.False(license.IsTrial);
            Assert.Equal(string.Empty, Phone.Capture(() => license.Buy(id)));
        }

        [Fact]
        public void ApplicationBarTextsAreLocalizedAndItemsRunCommands()
        {
            var bar = new ApplicationBar();
            bar.Buttons.Add(new ApplicationBarIconButton { Text = "MainPage_AppBar_Settings" });
            bar.Buttons.Add(new ApplicationBarIconButton { Text = "Plain" });
            bar.MenuItems.Add(new ApplicationBarMenuItem { Text = "MainPage_AppBar_Help" });
            // Localize replaces texts that are keys in the resource manager and leaves "Plain" as
            // it is. The check reads buttons first, then menu items.
            bar.Localize(AppResources.ResourceManager);
            Assert.Equal(new[] { "Settings", "Plain", "About" }, bar.Buttons.Cast<IApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<IApplicationBarMenuItem>()).Select(i => i.Text));

            var canExecute = false;
            object executed = null;
            // ConnectCommand ties IsEnabled to CanExecute and refreshes it on
            // RaiseCanExecuteChanged. A click executes the command with the parameter given at
            // connection.
            var command = new DelegateCommand<object>(p => executed = p, p => canExecute);
            var item = new ApplicationBarMenuItem();
            item.ConnectCommand(command, "parameter");
            Assert.False(item.IsEnabled);
            canExecute = true;
            command.RaiseCanExecuteChanged();
            Assert.True(item.IsEnabled);
            item.PerformClick();
            Assert.Equal("parameter", executed);
        }

        [Fact]
        public void ConnectingANullCommandLeavesTheItemAsItWas()
        {
            var item = new ApplicationBarMenuItem();

            // A null command leaves the item enabled. A null item throws ArgumentNullException.
            item.ConnectCommand(null);
            Assert.True(item.IsEnabled);
            Assert.Throws<ArgumentNullException>(() => ApplicationBarHelper.ConnectCommand(null, new DelegateCommand(() => { })));
        }

        [Fact]
        public void SquareGridLaysChildrenInSquaresAndWraps()
        {
            // Traced: a width of 300 over 3 columns gives squares of 100. Five children fill one
            // row of three, and the fourth wraps to x 0, y 100. The slots are 100 tall even though
            // Arrange gets a height of 150, so the size comes from the width.
            var grid = new SquareGrid { Columns = 3 };
            for (var i = 0; i < 5; i++)
            {
                grid.Children.Add(new Button());
            }

            grid.Measure(new Size(300, double.PositiveInfinity));
            grid.Arrange(new Rect(new Point(0, 0), new Size(300, 150)));

            var slots = grid.Children.Select(c => c.LayoutSlot).Select(r => new[] { r.X, r.Y, r.Width, r.Height });
            Assert.Equal(new[]
            {
                new double[] { 0, 0, 100, 100 },
                new double[] { 100, 0, 100, 100 },
                new double[] { 200, 0, 100, 100 },
                new double[] { 0, 100, 100, 100 },
                new double[] { 100, 100, 100, 100 },
            }, slots);
        }

        /// <summary>
        /// Converts with object as the target type and the invariant culture, so case keys parse
        /// the same on every machine.
        /// </summary>
        private static object Convert(SwitchConverter converter, object value)
        {
            return converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);
        }
    }
}
