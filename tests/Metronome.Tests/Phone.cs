using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Metronome;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

// The app's classes keep static state (App.RootFrame, DataStorage.Current, ...) and the stand-in
// prints to the Console, so no two tests run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Metronome.Tests
{
    /// <summary>
    /// Does the phone's part as the host does: starts App and opens the main page.
    /// </summary>
    internal static class Phone
    {
        public static void ClearStore()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var file in store.GetFileNames())
                {
                    store.DeleteFile(file);
                }
            }
        }

        public static void Start(bool clearStore = true)
        {
            if (clearStore)
            {
                ClearStore();
            }

            new App();
            PhoneApplicationService.Current.RaiseLaunching();
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        public static PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)App.RootFrame.Content; }
        }

        public static MainPageViewModel Main
        {
            get { return (MainPageViewModel)((MainPage)App.RootFrame.Content).DataContext; }
        }

        public static void Tap(string text)
        {
            Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Single(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Taps the page's button of that x:Name, as the host's "tap NAME" does.
        /// </summary>
        public static void TapButton(string name)
        {
            ((Button)Page.FindName(name)).PerformClick();
        }

        /// <summary>
        /// Taps the button of the item numbered from 1 of the named items control ("tap NAME N").
        /// </summary>
        public static void TapItem(string name, int number)
        {
            ((ItemsControl)Page.FindName(name)).ButtonOf(number - 1).PerformClick();
        }

        /// <summary>
        /// The beats that the player shows as CurrentBeat from now on, in order.
        /// </summary>
        public static List<Beat> PlayedBeats(BeatPlayerService player)
        {
            var played = new List<Beat>();
            player.PropertyChanged += (sender, e) =>
            {
                var beat = player.CurrentBeat;
                if (e.PropertyName == BeatPlayerService.CurrentBeatPropertyName && beat != null)
                {
                    lock (played)
                    {
                        played.Add(beat);
                    }
                }
            };
            return played;
        }

        public static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 10000));
        }

        /// <summary>
        /// Runs action with the Console's output captured and its input given; returns the output.
        /// </summary>
        public static string Capture(Action action, string input = "")
        {
            var output = new StringWriter();
            var oldOut = Console.Out;
            var oldIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return output.ToString();
        }

        public static string[] Lines(string output, string prefix)
        {
            return output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).ToArray();
        }
    }
}
