/*
 * Lists the three states a beat can take: default, strong or mute.
 */
using Windows.ApplicationModel;

namespace Metronome
{
    public enum BeatState
    {
        Default,
        Strong,
        Mute,
    }
}
