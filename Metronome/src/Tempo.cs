/*
 * Immutable pair of a tempo value and an optional description, such as 60 and "Larghetto" in the
 * storage table.
 */
namespace Metronome
{
    public sealed class Tempo
    {
        #region Properties
        public int Value { get; private set; }

        public string Description { get; private set; }
        #endregion

        #region Constructor
        public Tempo(int value, string description = null)
        {
            Value = value;
            Description = description;
        }
        #endregion
    }
}
