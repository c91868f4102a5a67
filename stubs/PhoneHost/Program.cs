// The host: a stand-in for the phone, doing its part and no more. It creates App, raises Launching,
// opens /MainPage.xaml and prints each page shown with its app bar texts. Then it reads lines: an app
// bar button's text taps that button, "tap NAME" taps the page's button of that x:Name, "tap NAME N"
// the button of the N-th item of the named items control, "NAME VALUE" moves the named slider, "back"
// is the Back key (on the first page it closes the app), and the end of input closes the app, raising
// Closing.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Metronome;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            new App();
            PhoneApplicationService.Current.RaiseLaunching();
            App.RootFrame.Navigated += (sender, e) => Console.WriteLine("Page: " + Describe((PhoneApplicationPage)e.Content));
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "back")
                {
                    if (!App.RootFrame.CanGoBack)
                    {
                        break;
                    }
                    App.RootFrame.GoBack();
                    continue;
                }

                var page = (PhoneApplicationPage)App.RootFrame.Content;
                var button = page.ApplicationBar == null ? null : page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().FirstOrDefault(b => b.Text == line);
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double value;
                if (button != null)
                {
                    button.PerformClick();
                }
                else if (words.Length > 1 && words[0] == "tap")
                {
                    Tap(page, words);
                }
                else if (words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    Move(page, words[0], value);
                }
                else
                {
                    Console.WriteLine("No app bar button \"" + line + "\" on " + page.GetType().Name);
                }
            }

            PhoneApplicationService.Current.RaiseClosing();
            Console.WriteLine("Closed");
        }

        /// <summary>
        /// "tap NAME" taps the named button; "tap NAME N" the button of the N-th item (from 1) of the
        /// named items control.
        /// </summary>
        private static void Tap(PhoneApplicationPage page, string[] words)
        {
            var target = page.FindName(words[1]);
            var items = target as ItemsControl;
            int number;
            var button = words.Length == 2 ? target as Button
                : words.Length == 3 && items != null && int.TryParse(words[2], out number) ? items.ButtonOf(number - 1) : null;
            if (button == null)
            {
                Console.WriteLine("No button \"" + string.Join(" ", words.Skip(1)) + "\" on " + page.GetType().Name);
                return;
            }
            button.PerformClick();
        }

        /// <summary>
        /// Moves the named slider to value, as a drag does, and prints the value it holds then.
        /// </summary>
        private static void Move(PhoneApplicationPage page, string name, double value)
        {
            var slider = page.FindName(name) as Slider;
            if (slider == null)
            {
                Console.WriteLine("No slider \"" + name + "\" on " + page.GetType().Name);
                return;
            }
            slider.Value = value;
            Console.WriteLine(name + ": " + slider.Value.ToString(CultureInfo.InvariantCulture));
        }

        private static string Describe(PhoneApplicationPage page)
        {
            var name = page.GetType().Name;
            if (page.ApplicationBar == null)
            {
                return name;
            }
            return name + " (app bar: " + string.Join(", ", page.ApplicationBar.Buttons.Cast<IApplicationBarMenuItem>().Select(b => b.Text)) + ")";
        }
    }
}
