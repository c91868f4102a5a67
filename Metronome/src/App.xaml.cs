/*
 * Entry object of the application. Its constructor creates the shared data store, the donation
 * service and the beat player, in dependency order, and then builds the phone frame and applies
 * the resource language settings. The frame becomes the visible root only after its first
 * navigation. A reset navigation arms a one-shot handler that empties the back stack. On
 * deactivation and on closing, it stops the donation usage timer before saving the data store.
 */
namespace Metronome
{
    using System;
    using System.Diagnostics;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Metronome.Resources;

    public partial class App : Application
    {
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Guards InitializePhoneApplication, so a repeated call creates no second frame and
        /// attaches no duplicate handlers.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        public App()
        {
            this.UnhandledException += this.Application_UnhandledException;

            // DataStorage.Current must be set before BeatPlayerService is built, because the
            // player's constructor reads the stored beats and subscribes to the store's changes.
            DataStorage.Current = DataStorage.Load();
            DonateService.Current = new DonateService();
            BeatPlayerService.Current = new BeatPlayerService(DataStorage.Current);

            this.InitializeComponent();
            this.InitializePhoneApplication();
            this.InitializeLanguage();
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Stops the timer first, so this session's elapsed time is added to the persisted
            // usage total.
            DonateService.Current.StopMessageTimer();
            DataStorage.Current.Save();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            DonateService.Current.StopMessageTimer();
            DataStorage.Current.Save();
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached) {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached) {
                Debugger.Break();
            }
        }

        private void InitializePhoneApplication()
        {
            if (this.phoneApplicationInitialized) {
                return;
            }

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            App.RootFrame = new TransitionFrame();
            App.RootFrame.Navigated += this.CompleteInitializePhoneApplication;
            App.RootFrame.NavigationFailed += this.RootFrame_NavigationFailed;
            App.RootFrame.Navigated += this.CheckForResetNavigation;

            this.phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Runs on the first completed navigation; the handler then unsubscribes itself, so the
            // root visual is assigned only once.
            if (this.RootVisual != App.RootFrame) {
                this.RootVisual = App.RootFrame;
            }
            App.RootFrame.Navigated -= this.CompleteInitializePhoneApplication;
        }

        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Reset) {
                // Defers the cleanup to the next navigation, the one that follows the reset.
                App.RootFrame.Navigated += this.ClearBackStackAfterReset;
            }
        }

        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            App.RootFrame.Navigated -= ClearBackStackAfterReset;

            // History is cleared only when the navigation after a reset is New or Refresh; any
            // other mode leaves the back stack as it is.
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh) {
                return;
            }

            while (App.RootFrame.RemoveBackEntry() != null);
        }

        private void InitializeLanguage()
        {
            try
            {
                // Both values come from resource strings. An invalid language tag or flow
                // direction name throws here, breaks into an attached debugger and is rethrown, so
                // the App constructor fails.
                App.RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
                FlowDirection flowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
                App.RootFrame.FlowDirection = flowDirection;
            }
            catch
            {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }
                throw;
            }
        }
    }
}
