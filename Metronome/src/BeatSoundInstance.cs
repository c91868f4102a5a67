/*
 * Loads an embedded sound resource from the Metronome assembly's component resources once, decodes
 * it into a single reusable SoundEffectInstance and disposes the resource stream after decoding.
 * Every Play call then reuses that same instance.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework.Audio;

namespace Metronome
{
    public sealed class BeatSoundInstance
    {
        private readonly SoundEffectInstance sound;

        public BeatSoundInstance(string resourcePath)
        {
            var stream = Application.GetResourceStream(new Uri("/Metronome;component/" + resourcePath, UriKind.Relative));
            var soundEffect = SoundEffect.FromStream(stream.Stream);
            stream.Stream.Dispose();
            this.sound = soundEffect.CreateInstance();
        }

        public void Play()
        {
            this.sound.Play();
        }
    }
}
