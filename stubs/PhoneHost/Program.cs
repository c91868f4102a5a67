// The host: a stand-in for the phone, doing its part and no more. It creates App, raises Launching,
// opens /MainPage.xaml and prints each page shown with its app bar texts. Then it reads lines: an app
// bar button's text taps that button, "back" is the Back key (on the first page it closes the app),
// and the end of input closes the app, raising Closing.
using System;
using System.Linq;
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
                if (button == null)
                {
                    Console.WriteLine("No app bar button \"" + line + "\" on " + page.GetType().Name);
                    continue;
                }
                button.PerformClick();
            }

            PhoneApplicationService.Current.RaiseClosing();
            Console.WriteLine("Closed");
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
