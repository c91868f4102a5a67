/*
 * Settings page that binds to a view model holding the shared data store and beat player. Its
 * slider handlers snap values to whole numbers and clamp the beats slider to at least 1 and the
 * sound slider to at least 0.
 */
namespace Metronome
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;

    public partial class SettingsPage : PhoneApplicationPage
    {
        public SettingsPage()
        {
            var viewModel = new SettingsPageViewModel(DataStorage.Current, BeatPlayerService.Current);

            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void TempoSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Setting Value here raises ValueChanged again; that second pass finds a whole number
            // and changes nothing.
            this.TempoSlider.Value = Math.Round(this.TempoSlider.Value);
        }

        private void BeatsSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.BeatsSlider.Value = Math.Round(this.BeatsSlider.Value);
            if (this.BeatsSlider.Value < 1)
            {
                this.BeatsSlider.Value = 1;
            }
        }

        private void SoundSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.SoundSlider.Value = Math.Round(this.SoundSlider.Value);
            if (this.SoundSlider.Value < 0)
            {
                this.SoundSlider.Value = 0;
            }
        }
    }
}
