/*
 * Exposes the shared data store and beat player unchanged, so the settings page can bind straight
 * to their properties.
 */
namespace Metronome
{
    public class SettingsPageViewModel
    {
        public DataStorage DataStorage
        {
            get;
            private set;
        }

        public BeatPlayerService BeatPlayerService
        {
            get;
            private set;
        }

        public SettingsPageViewModel(DataStorage dataStorage, BeatPlayerService beatPlayerService)
        {
            this.DataStorage = dataStorage;
            this.BeatPlayerService = beatPlayerService;
        }
    }
}
