/*
 * One slot in the bar pattern. It holds a BeatState that the settings and the player read, and
 * each change goes through the DataObject base's SetProperty helper.
 */
namespace Metronome
{
    using SolveNor.Data;

    public sealed class Beat : DataObject
    {
        public const string StatePropertyName = "State";

        private BeatState _state;

        public BeatState State
        {
            get
            {
                return this._state;
            }

            set
            {
                SetProperty(ref this._state, value, true, StatePropertyName);
            }
        }

        public Beat()
        {
        }

        public Beat(BeatState state)
        {
            this.State = state;
        }
    }
}
