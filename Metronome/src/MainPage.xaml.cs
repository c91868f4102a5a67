/*
 * Code-behind for the main page. It builds a view model from the shared DataStorage and
 * BeatPlayerService, makes it the DataContext and localizes the application bar. It also asks for
 * a donation on a new navigation and opens the settings or about page from the bar buttons.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;

namespace Metronome
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            // Both DataStorage.Current and BeatPlayerService.Current must already be set when the
            // page is constructed.
            MainPageViewModel viewModel = new MainPageViewModel(DataStorage.Current, BeatPlayerService.Current);
            InitializeComponent();
            DataContext = viewModel;

            ApplicationBarHelper.Localize(ApplicationBar, Metronome.Resources.AppResources.ResourceManager);
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only New navigation triggers the request, so returning from the settings or about
            // page does not repeat it.
            if (e.NavigationMode == NavigationMode.New)
            {
                // Request donation
                await DonateService.Current.RequestDonateWithMessage();
            }
        }

        private void ApplicationBarSettingsButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Pages/SettingsPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarHelpButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Pages/AboutPage.xaml", UriKind.Relative));
        }

    }
}
