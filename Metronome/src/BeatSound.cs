/*
 * Pairs the normal and accented sounds of one selectable sound set, which also carries a free-form
 * description. Both resource paths are loaded as soon as the object is constructed.
 */
namespace Metronome
{
    using System;

    public sealed class BeatSound
    {
        public BeatSoundInstance Normal
        {
            get;
            private set;
        }

        public BeatSoundInstance Strong
        {
            get;
            private set;
        }

        public String Description
        {
            get;
            set;
        }

        public BeatSound(String normalPath, String strongPath)
        {
            this.Normal = new BeatSoundInstance(normalPath);
            this.Strong = new BeatSoundInstance(strongPath);
        }
    }
}
