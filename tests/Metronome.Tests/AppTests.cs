/*
 * Runs the metronome app as a user would, through a Phone helper that launches it, taps buttons,
 * items and app-bar entries, waits on conditions and captures console output, then checks the
 * app's state and what it printed. The tests cover launch defaults, playing and stopping, editing
 * beats, the settings sliders, saving and reloading settings, the About page and the donation
 * reminder, and page navigation. Two pieces of state outlive a single test: the store stub's
 * static licence table and the played-time entry in application settings. Tests that set a licence
 * clear it in a finally block, and StoreTotalTime and WriteStore clear the store before writing.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Metronome;
using Microsoft.Phone.Shell;
using Windows.ApplicationModel.Store;
using Xunit;

namespace Metronome.Tests
{
    /// <summary>
    /// The app run as the host runs it: App, its pages and their view models.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Key under which the donation timer keeps the total played time in application settings;
        /// the tests read it and seed it directly.
        /// </summary>
        private const string TotalTimeKey = "DonateTimerService_TotalTime";

        [Fact]
        public void LaunchLoadsDefaultsAndOpensTheLocalizedMainPage()
        {
            Phone.Start();

            var storage = DataStorage.Current;
            Assert.Equal(60, storage.CurrentTempo.Value);
            Assert.Equal("Larghetto", storage.CurrentTempo.Description);
            Assert.Equal("Beep", storage.CurrentSound.Description);
            // The four default beats are all Default except the last, which is Strong.
            Assert.Equal(new[] { BeatState.Default, BeatState.Default, BeatState.Default, BeatState.Strong }, storage.Beats.Select(b => b.State));
            Assert.Same(storage, Phone.Main.DataStorage);
            Assert.IsType<LocalizedStrings>(Application.Current.Resources["LocalizedStrings"]);
            Assert.NotNull(PhoneApplicationService.Current);
            Assert.Equal("en-US", App.RootFrame.Language.IetfLanguageTag);
            Assert.Equal(FlowDirection.LeftToRight, App.RootFrame.FlowDirection);
            Assert.Same(App.RootFrame, Application.Current.RootVisual);

            var page = Assert.IsType<MainPage>(Phone.Page);
            Assert.IsType<Grid>(page.FindName("ContentPanel"));
            Assert.Equal(new[] { "Settings", "About" }, page.ApplicationBar.Buttons.Cast<IApplicationBarMenuItem>().Select(b => b.Text));
        }

        [Fact]
        public void StartPlaysTheBeatsInOrderAtTheTempoAndStopResets()
        {
            Phone.Start();
            var main = Phone.Main;
            var player = main.BeatPlayerService;
            var beats = main.DataStorage.Beats;
            player.BeatsCount = 3;
            beats[0].State = BeatState.Strong;
            beats[1].State = BeatState.Mute;
            // Index 26 is the tempo 120, as the settings test shows, so beats come every half
            // second.
            main.DataStorage.TempoIndex = 26;
            // Each beat is appended here in the order the player plays it.
            var played = Phone.PlayedBeats(player);
            var clock = Stopwatch.StartNew();

            // Tempo 120: five beats take two seconds; the fourth wraps to the first.
            var output = Phone.Capture(() =>
            {
                Phone.TapButton("StartStopButton");
                Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
                Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.ApplicationIdleDetectionMode);
                Phone.WaitFor(() => played.Count == 5);
                clock.Stop();
                Phone.TapButton("StartStopButton");
            });

            // With BeatsCount 3 only beats[0] to beats[2] play, so the fourth and fifth beats are
            // beats[0] and beats[1] again.
            Assert.Equal(new[] { beats[0], beats[1], beats[2], beats[0], beats[1] }, played);
            // Four half-second intervals make two seconds; the bounds allow for timer delay at
            // either end.
            Assert.InRange(clock.Elapsed.TotalSeconds, 1.8, 3);
            // Only three sounds come from five beats: beats[0] is Strong (H), beats[1] is Mute and
            // plays nothing, beats[2] is Default (L), then beats[0] gives H again and the muted
            // beats[1] adds nothing.
            Assert.Equal(new[] { "Sound: Sounds/Beep1_H.wav", "Sound: Sounds/Beep1_L.wav", "Sound: Sounds/Beep1_H.wav" }, Phone.Lines(output, "Sound:"));
            Assert.False(player.IsEnabled);
            // CurrentBeat is checked only after this pause, which gives the stop 100 ms to take
            // effect.
            Thread.Sleep(100);
            Assert.Null(player.CurrentBeat);
            Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.UserIdleDetectionMode);

            // The donation timer ran while playing.
            TimeSpan time;
            Assert.True(IsolatedStorageSettings.ApplicationSettings.TryGetValue(TotalTimeKey, out time));
            // The upper bound leaves room for the time counted between the fifth beat and the
            // stop.
            Assert.InRange(time.TotalSeconds, 1.8, 5);

            // A new start begins on the first beat again.
            played.Clear();
            Phone.TapButton("StartStopButton");
            Phone.WaitFor(() => played.Count == 1);
            Phone.TapButton("StartStopButton");
            Assert.Same(beats[0], played.Single());
        }

        [Fact]
        public void TappingABeatCyclesItsState()
        {
            Phone.Start();
            var beat = Phone.Main.DataStorage.Beats[1];

            // Item 2 of the Beats list is Beats[1]; each tap moves it Default, Strong, Mute, then
            // back to Default.
            Phone.TapItem("Beats", 2);
            Assert.Equal(BeatState.Strong, beat.State);
            Phone.TapItem("Beats", 2);
            Assert.Equal(BeatState.Mute, beat.State);
            Phone.TapItem("Beats", 2);
            Assert.Equal(BeatState.Default, beat.State);
        }

        [Fact]
        public void SettingsChangeTempoBeatsAndSound()
        {
            Phone.Start();
            Phone.Tap("Settings");
            var page = Assert.IsType<SettingsPage>(Phone.Page);
            var settings = (SettingsPageViewModel)page.DataContext;
            var tempo = (Slider)page.FindName("TempoSlider");
            var beats = (Slider)page.FindName("BeatsSlider");
            var sound = (Slider)page.FindName("SoundSlider");
            // The sliders show indexes, not values: tempo index 10 is 60 bpm, there are 4 beats,
            // and sound index 0 is Beep.
            Assert.Equal(new double[] { 10, 4, 0 }, new[] { tempo.Value, beats.Value, sound.Value });

            tempo.Value = 26;
            Assert.Equal(120, settings.DataStorage.CurrentTempo.Value);
            Assert.Equal("Allegro", settings.DataStorage.CurrentTempo.Description);

            beats.Value = 6;
            // Growing from four to six keeps the existing states and appends Default beats;
            // shrinking to two drops beats from the end, including the Strong fourth.
            Assert.Equal(new[] { BeatState.Default, BeatState.Default, BeatState.Default, BeatState.Strong, BeatState.Default, BeatState.Default }, settings.DataStorage.Beats.Select(b => b.State));
            beats.Value = 2;
            Assert.Equal(new[] { BeatState.Default, BeatState.Default }, settings.DataStorage.Beats.Select(b => b.State));

            sound.Value = 2;
            Assert.Equal("Metronome", settings.DataStorage.CurrentSound.Description);

            // The sliders round to whole values and keep beats at 1 or more, sound at 0 or more;
            // the value they hold then is what reaches the settings.
            tempo.Value = 3.6;
            beats.Value = 0.3;
            sound.Value = -0.6;
            // 3.6 rounds to 4; 0.3 rounds to 0 and is raised to 1; -0.6 rounds to -1 and is raised
            // to 0.
            Assert.Equal(4, tempo.Value);
            Assert.Equal(1, beats.Value);
            Assert.Equal(0, sound.Value);
            Assert.Equal(new[] { 4, 1, 0 }, new[] { settings.DataStorage.TempoIndex, settings.BeatPlayerService.BeatsCount, settings.DataStorage.SoundIndex });

            // Past its Maximum a slider holds its Maximum.
            beats.Value = 20;
            sound.Value = 9;
            // These values show the Maximum is 16 for the beats slider and 4 for the sound slider.
            Assert.Equal(new[] { 16, 4 }, new[] { settings.BeatPlayerService.BeatsCount, settings.DataStorage.SoundIndex });
        }

        [Fact]
        public void ATempoChangeWhilePlayingRestartsOnTheFirstBeat()
        {
            Phone.Start();
            var main = Phone.Main;
            main.DataStorage.TempoIndex = 0;
            var played = Phone.PlayedBeats(main.BeatPlayerService);

            // At tempo 40 the second beat would come 1.5 seconds after the first; the restart plays
            // the first beat again at once.
            Phone.TapButton("StartStopButton");
            Phone.WaitFor(() => played.Count == 1);
            Phone.Tap("Settings");
            ((Slider)Phone.Page.FindName("TempoSlider")).Value = 26;
            // The one-second limit is shorter than the 1.5-second gap at tempo 40, so a second
            // beat within it can only come from the restart.
            var restarted = SpinWait.SpinUntil(() => played.Count == 2, 1000);
            // The StartStopButton is on the main page, so the test goes back before stopping
            // playback.
            App.RootFrame.GoBack();
            Phone.TapButton("StartStopButton");

            Assert.True(restarted);
            Assert.Equal(new[] { main.DataStorage.Beats[0], main.DataStorage.Beats[0] }, played);
        }

        [Fact]
        public void BeatsCountBelowOneIsRefused()
        {
            Phone.Start();

            // The refused value leaves the four default beats in place.
            Assert.Throws<InvalidOperationException>(() => Phone.Main.BeatPlayerService.BeatsCount = 0);
            Assert.Equal(4, Phone.Main.DataStorage.Beats.Count);
        }

        [Fact]
        public void DeactivatingOrClosingSavesTheSettingsForTheNextLaunch()
        {
            Phone.Start();
            DataStorage.Current.TempoIndex = 26;
            DataStorage.Current.SoundIndex = 3;
            DataStorage.Current.Beats[0].State = BeatState.Mute;
            // The raised event saves the settings, and the Start(false) call below relaunches the
            // app so they are read back.
            PhoneApplicationService.Current.RaiseDeactivated();

            Phone.Start(false);
            Assert.Equal(120, DataStorage.Current.CurrentTempo.Value);
            // Sound index 3 is Ping.
            Assert.Equal("Ping", DataStorage.Current.CurrentSound.Description);
            Assert.Equal(new[] { BeatState.Mute, BeatState.Default, BeatState.Default, BeatState.Strong }, DataStorage.Current.Beats.Select(b => b.State));

            // Changing BeatsCount to 2 is saved only by the closing event raised next.
            BeatPlayerService.Current.BeatsCount = 2;
            PhoneApplicationService.Current.RaiseClosing();

            Phone.Start(false);
            Assert.Equal(new[] { BeatState.Mute, BeatState.Default }, DataStorage.Current.Beats.Select(b => b.State));
            Assert.Equal(2, BeatPlayerService.Current.BeatsCount);
        }

        [Fact]
        public void LoadingFallsBackOnBadIndexesAndOnAMissingOrUnreadableFile()
        {
            // TempoIndex 99 is out of range and falls back to 0 (40 bpm), and SoundIndex -1 falls
            // back to Beep; the stored single Strong beat is kept as written.
            WriteStore("<DataStorage><TempoIndex>99</TempoIndex><SoundIndex>-1</SoundIndex><Beats><Beat><State>Strong</State></Beat></Beats></DataStorage>");
            Phone.Start(false);
            Assert.Equal(0, DataStorage.Current.TempoIndex);
            Assert.Equal(40, DataStorage.Current.CurrentTempo.Value);
            Assert.Equal("Beep", DataStorage.Current.CurrentSound.Description);
            Assert.Equal(BeatState.Strong, DataStorage.Current.Beats.Single().State);

            // A file that is not XML gives the defaults: 60 bpm and four beats.
            WriteStore("not xml");
            Phone.Start(false);
            Assert.Equal(60, DataStorage.Current.CurrentTempo.Value);
            Assert.Equal(4, DataStorage.Current.Beats.Count);

            // A plain Start also gives the defaults, even though a bad file was written just
            // before.
            Phone.Start();
            Assert.Equal(60, DataStorage.Current.CurrentTempo.Value);
            Assert.Equal(4, DataStorage.Current.Beats.Count);
        }

        [Fact]
        public void AboutShowsTheVersionRatesAndDonates()
        {
            Phone.Start();
            Phone.Tap("About");
            var about = (AboutPageViewModel)Assert.IsType<AboutPage>(Phone.Page).DataContext;

            Assert.EndsWith("Version " + typeof(App).Assembly.GetName().Version, about.Description);
            // DonateInformation stays empty until a donation succeeds.
            Assert.Equal(string.Empty, about.DonateInformation);

            var output = Phone.Capture(() =>
            {
                Phone.TapButton("RateButton");
                Phone.TapButton("DonateButton");
            });
            Assert.Contains("Store: review task", output);
            Assert.Contains("Store: purchase requested for metronome_donate", output);
            // The stub's purchase buys nothing, so no licence becomes active and the app reports
            // no fulfillment.
            Assert.DoesNotContain("fulfillment", output);
            Assert.Equal(string.Empty, about.DonateInformation);

            try
            {
                // The licence table is static and shared with the other tests, so the finally
                // block clears this entry again.
                CurrentApp.LicenseInformation.ProductLicenses["metronome_donate"] = new ProductLicense { IsActive = true };
                output = Phone.Capture(() => Phone.TapButton("DonateButton"));
                Assert.Contains("Store: fulfillment reported for metronome_donate", output);
                Assert.Equal("Thank you very much for your donation!", about.DonateInformation);
            }
            finally
            {
                CurrentApp.LicenseInformation.ProductLicenses["metronome_donate"] = null;
            }
        }

        [Fact]
        public void AfterThirtyMinutesPlayedTheMainPageAsksOnceForADonation()
        {
            StoreTotalTime(TimeSpan.FromMinutes(31));

            // The second argument is the answer to the reminder's message box; "ok" leads on to
            // the purchase request.
            var output = Phone.Capture(() => Phone.Start(false), "ok\n");
            Assert.Contains("MessageBox: Support: Enjoying the app?", output);
            Assert.Contains("Store: purchase requested for metronome_donate", output);

            // Back from another page is no fresh navigation; a new launch does not ask again.
            output = Phone.Capture(() =>
            {
                // Returning from About is a back navigation, not a fresh one, so the reminder must
                // not appear.
                Phone.Tap("About");
                App.RootFrame.GoBack();
                Phone.Start(false);
            }, "ok\n");
            Assert.DoesNotContain("MessageBox", output);
        }

        [Fact]
        public void TheReminderWaitsForThirtyMinutesAndNeverFollowsADonation()
        {
            // Twenty-nine minutes is under the threshold, so no reminder appears.
            StoreTotalTime(TimeSpan.FromMinutes(29));
            var output = Phone.Capture(() => Phone.Start(false));
            Assert.DoesNotContain("MessageBox", output);

            // Cancel still counts as asked.
            StoreTotalTime(TimeSpan.FromMinutes(31));
            // Answering "no" gives no store request, and the Start(false) call that follows shows
            // the reminder is not repeated.
            output = Phone.Capture(() => Phone.Start(false), "no\n");
            Assert.Contains("MessageBox", output);
            Assert.DoesNotContain("Store:", output);
            output = Phone.Capture(() => Phone.Start(false));
            Assert.DoesNotContain("MessageBox", output);

            StoreTotalTime(TimeSpan.FromMinutes(31));
            try
            {
                // An active donation licence suppresses the reminder even after 31 minutes.
                CurrentApp.LicenseInformation.ProductLicenses["metronome_donate"] = new ProductLicense { IsActive = true };
                output = Phone.Capture(() => Phone.Start(false));
                Assert.DoesNotContain("MessageBox", output);
            }
            finally
            {
                CurrentApp.LicenseInformation.ProductLicenses["metronome_donate"] = null;
            }
        }

        [Fact]
        public void ClosingWithoutPlayingAddsNoTime()
        {
            Phone.Start();
            PhoneApplicationService.Current.RaiseClosing();

            TimeSpan played;
            // Without any playing, the time key is never written.
            Assert.False(IsolatedStorageSettings.ApplicationSettings.TryGetValue(TotalTimeKey, out played));
        }

        [Fact]
        public void TheAppBarOpensPagesBackReturnsAndAResetClearsTheBackStack()
        {
            Phone.Start();
            var main = Phone.Page;

            Phone.Tap("Settings");
            var settings = Assert.IsType<SettingsPage>(Phone.Page);
            Assert.IsType<Slider>(settings.FindName("TempoSlider"));
            Assert.IsType<Slider>(settings.FindName("BeatsSlider"));
            Assert.IsType<Slider>(settings.FindName("SoundSlider"));
            App.RootFrame.GoBack();
            Assert.Same(main, Phone.Page);

            Phone.Tap("About");
            Assert.IsType<AboutPage>(Phone.Page);
            App.RootFrame.GoBack();
            Assert.Same(main, Phone.Page);
            Assert.False(App.RootFrame.CanGoBack);

            // A New navigation keeps the back stack, unless it follows a Reset.
            Phone.Tap("Settings");
            // Navigating to the main page from Settings adds a back entry instead of returning, so
            // CanGoBack is true.
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            Assert.True(App.RootFrame.CanGoBack);
            App.RootFrame.Reset();
            App.RootFrame.Navigate(new Uri("/Pages/AboutPage.xaml", UriKind.Relative));
            Assert.False(App.RootFrame.CanGoBack);
        }

        private static void StoreTotalTime(TimeSpan time)
        {
            // The store is cleared first so that no played time or settings from an earlier test
            // remain.
            Phone.ClearStore();
            IsolatedStorageSettings.ApplicationSettings[TotalTimeKey] = time;
        }

        private static void WriteStore(string dataStorageXml)
        {
            Phone.ClearStore();
            // The given text becomes the whole of DataStorage.xml, the file the next launch reads
            // its settings from.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile("DataStorage.xml", FileMode.Create)))
            {
                writer.Write(dataStorageXml);
            }
        }
    }
}
