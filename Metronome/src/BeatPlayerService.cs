/*
 * Plays the metronome. A threading timer fires once per beat; each tick takes the next Beat from
 * the stored pattern under a lock, plays its sound on the timer thread and posts the beat to the
 * UI dispatcher as CurrentBeat. IsEnabled starts and stops the timer and the phone's idle
 * detection, and a tempo change during playback restarts the timer by toggling IsEnabled.
 * BeatsCount grows or trims the stored pattern to match. The callback, the stop path and the
 * resizing code all share the lock on the stored beat list.
 */
namespace Metronome
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using SolveNor;
    using Microsoft.Phone.Shell;

    public class BeatPlayerService : ObservableObject
    {
        public const string CurrentBeatPropertyName = "CurrentBeat";
        public const string BeatsCountPropertyName = "BeatsCount";
        public const string IsEnabledPropertyName = "IsEnabled";

        private Beat _currentBeat;
        private int _beatsCount;
        private bool _isEnabled;

        private readonly DataStorage dataStorage;

        private readonly Timer timer;

        /// <summary>
        /// Position of the beat the next tick plays; it is read and written only under the lock on
        /// the beat list.
        /// </summary>
        private int nextBeatIndex;

        public static BeatPlayerService Current
        {
            get;
            set;
        }

        public Beat CurrentBeat
        {
            get
            {
                return _currentBeat;
            }

            set
            {
                SetProperty(ref _currentBeat, value, CurrentBeatPropertyName);
            }
        }

        public int BeatsCount
        {
            get
            {
                return _beatsCount;
            }

            set
            {
                if (SetProperty(ref _beatsCount, value, BeatsCountPropertyName))
                {
                    BeatsCountChanged();
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                if (SetProperty(ref _isEnabled, value, IsEnabledPropertyName))
                {
                    this.IsEnabledChanged();
                }
            }
        }

        public BeatPlayerService(DataStorage dataStorage)
        {
            this.dataStorage = dataStorage;
            this.dataStorage.PropertyChanged += DataStorage_PropertyChanged;

            this.timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Assigns the field directly, so construction does not run BeatsCountChanged against
            // the stored pattern.
            this._beatsCount = dataStorage.Beats.Count;
        }

        private void DataStorage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CurrentTempo")
            {
                return;
            }

            if (!this.IsEnabled)
            {
                return;
            }

            // Turning playback off and then on stops the timer, resets to the first beat and
            // restarts at the new interval. Each set actually changes the value, so both handler
            // runs happen.
            this.IsEnabled = false;
            this.IsEnabled = true;
        }

        private void IsEnabledChanged()
        {
            if (this.IsEnabled)
            {
                // A zero due time plays the first beat at once. For example, a tempo of 120 gives
                // a period of 0.5 seconds.
                this.timer.Change(TimeSpan.Zero, GetTimerInterval(dataStorage.CurrentTempo.Value));
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            else
            {
                // Stops further ticks; a callback that is already running is caught by its own
                // IsEnabled check.
                this.timer.Change(Timeout.InfiniteTimeSpan, TimeSpan.Zero);
                this.CurrentBeat = null;
                lock (this.dataStorage.Beats)
                {
                    this.nextBeatIndex = 0;
                }
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            }
        }

        private void BeatsCountChanged()
        {
            // Counts below one are rejected by throwing before any resize of the pattern takes
            // place.
            if (this.BeatsCount < 1)
            {
                throw new InvalidOperationException("BeatsCount cannot be less than 1.");
            }

            lock (this.dataStorage.Beats)
            {
                // New beats get the default state, and beats are removed from the end, so the
                // earlier beats keep their states. For example, going from 4 to 6 appends two
                // default beats.
                if (this.BeatsCount > this.dataStorage.Beats.Count)
                {
                    while (this.BeatsCount > this.dataStorage.Beats.Count)
                    {
                        this.dataStorage.Beats.Add(new Beat(BeatState.Default));
                    }
                }
                else if (this.BeatsCount < this.dataStorage.Beats.Count)
                {
                    while (this.BeatsCount < this.dataStorage.Beats.Count)
                    {
                        this.dataStorage.Beats.RemoveAt(this.dataStorage.Beats.Count - 1);
                    }
                }
            }
        }

        private void TimerCallback(Object state)
        {
            Beat beat;

            lock (this.dataStorage.Beats)
            {
                // A callback still in flight when playing stops neither plays nor moves the index.
                if (this.dataStorage.Beats.Count == 0 || !this.IsEnabled)
                {
                    return;
                }

                // Wraps around. With 3 beats, after indices 0, 1 and 2 the index is 3, so beat 0
                // plays and the index becomes 1. This branch also covers a pattern that has shrunk
                // below the stored index.
                if (this.nextBeatIndex > this.dataStorage.Beats.Count - 1)
                {
                    beat = this.dataStorage.Beats[0];
                    this.nextBeatIndex = 1;
                }
                else
                {
                    beat = this.dataStorage.Beats[this.nextBeatIndex];
                    this.nextBeatIndex++;
                }
            }

            var sound = this.dataStorage.Sounds[this.dataStorage.SoundIndex];
            PlaySound(beat, sound);

            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    // Checked again on the UI thread, so a stop that cleared CurrentBeat is not
                    // undone by a late tick.
                    if (this.IsEnabled)
                    {
                        this.CurrentBeat = beat;
                    }
                }
                );
        }

        private static void PlaySound(Beat beat, BeatSound sound)
        {
            // Mute matches no case, so a muted beat plays nothing but still advances the index and
            // is still shown.
            switch (beat.State)
            {
                case BeatState.Default:
                    sound.Normal.Play();
                    break;
                case BeatState.Strong:
                    sound.Strong.Play();
                    break;
            }
        }

        private static TimeSpan GetTimerInterval(int tempo)
        {
            // Tempo is in beats per minute: a tempo of 60 gives one second, and 240 gives a
            // quarter second.
            return TimeSpan.FromSeconds(60.0 / tempo);
        }

        public static void BeatStateToggle(Beat beat)
        {
            // Each call cycles the state from Default to Strong to Mute and back to Default.
            switch (beat.State)
            {
                case BeatState.Default:
                    beat.State = BeatState.Strong;
                    break;
                case BeatState.Strong:
                    beat.State = BeatState.Mute;
                    break;
                case BeatState.Mute:
                    beat.State = BeatState.Default;
                    break;
            }
        }
    }
}
