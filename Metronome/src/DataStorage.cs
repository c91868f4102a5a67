/*
 * Holds the metronome's saved settings, which are a tempo index, a sound index and the list of
 * beats, and resolves each index against fixed tempo and sound tables built in memory. Setting an
 * index updates the matching CurrentTempo or CurrentSound. Those two values and both tables are
 * excluded from XML, so only the indexes and the beats are written. Load reads the XML from
 * isolated storage and then pulls out-of-range indexes back to zero; if loading fails it returns a
 * fresh instance filled by Defaults. Save overwrites the same file and drops any error.
 */
using SolveNor;
using System;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace Metronome
{
    public sealed class DataStorage
        : ObservableObject
    {
        #region Statics
        /// <summary>
        /// Shared instance that MainPage hands to its view model; this class never assigns it
        /// itself.
        /// </summary>
        public static DataStorage Current { get; set; }
        #endregion

        #region Properties
        public const string TempoIndexPropertyName = "TempoIndex";
        private int _tempoIndex;
        public int TempoIndex
        {
            get { return _tempoIndex; }
            set
            {
                // When the value is unchanged, the early return is skipped while CurrentTempo is
                // still null. On a fresh instance, setting TempoIndex = 0 therefore still resolves
                // CurrentTempo to Tempos[0].
                var changed = SetProperty(ref _tempoIndex, value, TempoIndexPropertyName);
                if (!changed && CurrentTempo != null)
                {
                    return;
                }
                // An out-of-range index is still stored, but CurrentTempo keeps its previous value
                // until PostLoad resets the index.
                if (_tempoIndex >= 0 && _tempoIndex < Tempos.Count)
                {
                    CurrentTempo = Tempos[_tempoIndex];
                }
            }
        }

        public const string CurrentTempoPropertyName = "CurrentTempo";
        private Tempo _currentTempo;
        /// <summary>
        /// Derived from TempoIndex and rebuilt through its setter on load, so it is not written to
        /// XML.
        /// </summary>
        [XmlIgnore]
        public Tempo CurrentTempo
        {
            get { return _currentTempo; }
            private set { SetProperty(ref _currentTempo, value, CurrentTempoPropertyName); }
        }

        public const string SoundIndexPropertyName = "SoundIndex";
        private int _soundIndex;
        public int SoundIndex
        {
            get { return _soundIndex; }
            set
            {
                // Same rule as TempoIndex: an unchanged index still resolves CurrentSound the
                // first time, while it is null.
                var changed = SetProperty(ref _soundIndex, value, SoundIndexPropertyName);
                if (!changed && CurrentSound != null)
                {
                    return;
                }
                if (_soundIndex >= 0 && _soundIndex < Sounds.Count)
                {
                    CurrentSound = Sounds[_soundIndex];
                }
            }
        }

        public const string CurrentSoundPropertyName = "CurrentSound";
        private BeatSound _currentSound;
        [XmlIgnore]
        public BeatSound CurrentSound
        {
            get { return _currentSound; }
            private set { SetProperty(ref _currentSound, value, CurrentSoundPropertyName); }
        }

        /// <summary>
        /// The only collection that is serialized; Load refills it from the saved XML.
        /// </summary>
        public ObservableCollection<Beat> Beats { get; private set; }

        [XmlIgnore]
        public Collection<Tempo> Tempos { get; private set; }

        [XmlIgnore]
        public Collection<BeatSound> Sounds { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The tables must exist before any index setter runs, including the setters XmlSerializer
        /// calls during Deserialize, because they read Tempos.Count and Sounds.Count.
        /// </summary>
        public DataStorage()
        {
            Beats = new ObservableCollection<Beat>();
            InitializeTempos();
            InitializeSounds();
        }

        /// <summary>
        /// Builds 39 entries in ascending order, at indexes 0 to 38. For example, index 10 is 60
        /// "Larghetto" and index 20 is 96 "Andante".
        /// </summary>
        private void InitializeTempos()
        {
            Tempos = new Collection<Tempo>();
            Tempos.Add(new Tempo(40, "Largo"));
            Tempos.Add(new Tempo(42, "Largo"));
            Tempos.Add(new Tempo(44, "Largo"));
            Tempos.Add(new Tempo(46, "Largo"));
            Tempos.Add(new Tempo(48, "Largo"));
            Tempos.Add(new Tempo(50, "Largo"));
            Tempos.Add(new Tempo(52, "Largo"));
            Tempos.Add(new Tempo(54, "Largo"));
            Tempos.Add(new Tempo(56, "Largo"));
            Tempos.Add(new Tempo(58, "Largo"));
            Tempos.Add(new Tempo(60, "Larghetto"));
            Tempos.Add(new Tempo(63, "Larghetto"));
            Tempos.Add(new Tempo(66, "Larghetto"));
            Tempos.Add(new Tempo(69, "Adagio"));
            Tempos.Add(new Tempo(72, "Adagio"));
            Tempos.Add(new Tempo(76, "Andante"));
            Tempos.Add(new Tempo(80, "Andante"));
            Tempos.Add(new Tempo(84, "Andante"));
            Tempos.Add(new Tempo(88, "Andante"));
            Tempos.Add(new Tempo(92, "Andante"));
            Tempos.Add(new Tempo(96, "Andante"));
            Tempos.Add(new Tempo(100, "Andante"));
            Tempos.Add(new Tempo(104, "Andante"));
            Tempos.Add(new Tempo(108, "Moderato"));
            Tempos.Add(new Tempo(112, "Moderato"));
            Tempos.Add(new Tempo(116, "Moderato"));
            Tempos.Add(new Tempo(120, "Allegro"));
            Tempos.Add(new Tempo(126, "Allegro"));
            Tempos.Add(new Tempo(132, "Allegro"));
            Tempos.Add(new Tempo(138, "Allegro"));
            Tempos.Add(new Tempo(144, "Allegro"));
            Tempos.Add(new Tempo(152, "Allegro"));
            Tempos.Add(new Tempo(160, "Allegro"));
            Tempos.Add(new Tempo(168, "Presto"));
            Tempos.Add(new Tempo(176, "Presto"));
            Tempos.Add(new Tempo(184, "Presto"));
            Tempos.Add(new Tempo(192, "Presto"));
            Tempos.Add(new Tempo(200, "Prestissimo"));
            Tempos.Add(new Tempo(208, "Prestissimo"));
        }

        /// <summary>
        /// Five sounds at indexes 0 to 4, each built from two sound file paths.
        /// </summary>
        private void InitializeSounds()
        {
            Sounds = new Collection<BeatSound>();
            Sounds.Add(new BeatSound(@"Sounds/Beep1_L.wav", @"Sounds/Beep1_H.wav") { Description = "Beep" });
            Sounds.Add(new BeatSound(@"Sounds/Cowbells_L.wav", @"Sounds/Cowbells_H.wav") { Description = "Cowbells" });
            Sounds.Add(new BeatSound(@"Sounds/Metronome1_L.wav", @"Sounds/Metronome1_H.wav") { Description = "Metronome" });
            Sounds.Add(new BeatSound(@"Sounds/Ping_L.wav", @"Sounds/Ping_H.wav") { Description = "Ping" });
            Sounds.Add(new BeatSound(@"Sounds/Sticks_L.wav", @"Sounds/Sticks_H.wav") { Description = "Sticks" });
        }
        #endregion

        #region Defaults
        /// <summary>
        /// Appends to Beats without clearing it, so it suits only a fresh instance. It leaves
        /// TempoIndex at 10 (60) and four beats, the last one Strong.
        /// </summary>
        public void Defaults()
        {
            TempoIndex = 10;
            SoundIndex = 0;
            Beats.Add(new Beat(BeatState.Default));
            Beats.Add(new Beat(BeatState.Default));
            Beats.Add(new Beat(BeatState.Default));
            Beats.Add(new Beat(BeatState.Strong));
        }
        #endregion

        #region Data
        /// <summary>
        /// Resets out-of-range indexes to 0. Because the new value differs, the setter also updates
        /// the current item; a saved TempoIndex of 50 becomes 0 and gives Tempos[0].
        /// </summary>
        private void PostLoad()
        {
            if (TempoIndex < 0 || TempoIndex >= Tempos.Count)
            {
                TempoIndex = 0;
            }
            if (SoundIndex < 0 || SoundIndex >= Sounds.Count)
            {
                SoundIndex = 0;
            }
        }

        public void Save()
        {
            try
            {
                using (var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create truncates any existing file, so each save replaces the
                    // previous contents entirely.
                    using (var isolatedStorageFileStream = isolatedStorageFile.OpenFile("DataStorage.xml", System.IO.FileMode.Create))
                    {
                        var xmlSerializer = new XmlSerializer(typeof(DataStorage));
                        xmlSerializer.Serialize(isolatedStorageFileStream, this);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any failure, such as a missing file under FileMode.Open or unreadable XML, falls through
        /// to the catch and returns default settings.
        /// </summary>
        public static DataStorage Load()
        {
            try
            {
                using (var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var isolatedStorageFileStream = isolatedStorageFile.OpenFile("DataStorage.xml", System.IO.FileMode.Open))
                    {
                        var xmlSerializer = new XmlSerializer(typeof(DataStorage));
                        var data = (DataStorage)xmlSerializer.Deserialize(isolatedStorageFileStream);
                        data.PostLoad();
                        return data;
                    }
                }
            }
            catch
            {
                var data = new DataStorage();
                data.Defaults();
                return data;
            }
        }
        #endregion
    }
}
