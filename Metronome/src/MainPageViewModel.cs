/*
 * Connects the main page to the shared storage and beat player through two commands. Start/stop
 * flips the player's IsEnabled and starts or stops the donation message timer to match. The toggle
 * command passes a Beat to the player.
 */
using SolveNor;

namespace Metronome
{
    public sealed class MainPageViewModel
    {
        #region Properties
        public DataStorage DataStorage { get; private set; }
        public BeatPlayerService BeatPlayerService { get; private set; }
        public DelegateCommand StartStopCommand { get; private set; }
        public DelegateCommand BeatStateToggleCommand { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds sample data with TempoIndex 20 (96) and sets beat states, but leaves both
        /// commands null. Indexing Beats[1] to Beats[3] needs at least four beats after BeatsCount
        /// is set.
        /// </summary>
        public MainPageViewModel()
        {
            DataStorage = new DataStorage();
            DataStorage.TempoIndex = 20;
            BeatPlayerService = new BeatPlayerService(DataStorage);
            BeatPlayerService.BeatsCount = 4;
            BeatPlayerService.CurrentBeat = DataStorage.Beats[1];
            DataStorage.Beats[2].State = BeatState.Mute;
            DataStorage.Beats[3].State = BeatState.Strong;
        }

        public MainPageViewModel(DataStorage dataStorage, BeatPlayerService beatPlayerService)
        {
            DataStorage = dataStorage;
            BeatPlayerService = beatPlayerService;

            StartStopCommand = new DelegateCommand(StartStopCommandExecute);
            // The parameter is cast to Beat, so a parameter of any other type throws
            // InvalidCastException.
            BeatStateToggleCommand = new DelegateCommand(p => { BeatStateToggleCommandExecute((Beat)p); });
        }

        private void StartStopCommandExecute()
        {
            BeatPlayerService.IsEnabled = !BeatPlayerService.IsEnabled;

            // Checks the new state after the flip, so the timer runs only while the player is
            // enabled.
            if (BeatPlayerService.IsEnabled)
            {
                DonateService.Current.StartMessageTimer();
            }
            else
            {
                DonateService.Current.StopMessageTimer();
            }
        }

        private void BeatStateToggleCommandExecute(Beat beat)
        {
            BeatPlayerService.BeatStateToggle(beat);
        }
        #endregion
    }
}
