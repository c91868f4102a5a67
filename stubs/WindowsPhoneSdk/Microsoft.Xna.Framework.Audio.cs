// A stand-in for the Windows Phone SDK (XNA audio): reads PCM WAV sounds; there is no audio device,
// so playing one writes a line naming the sound resource it was loaded from.
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        private readonly string name;

        private SoundEffect(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Reads a RIFF WAVE stream whose format chunk is PCM and which has a data chunk.
        /// </summary>
        public static SoundEffect FromStream(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.ASCII);
            if (new string(reader.ReadChars(4)) != "RIFF" || reader.ReadInt32() < 4 || new string(reader.ReadChars(4)) != "WAVE")
            {
                throw new ArgumentException("Not a WAVE stream.");
            }

            var isPcm = false;
            while (stream.Position + 8 <= stream.Length)
            {
                var chunk = new string(reader.ReadChars(4));
                var size = reader.ReadInt32();
                if (chunk == "data" && isPcm)
                {
                    var resource = stream as ResourceStream;
                    return new SoundEffect(resource == null ? "stream" : resource.Path);
                }

                var next = stream.Position + size + (size & 1);
                isPcm |= chunk == "fmt " && reader.ReadInt16() == 1;
                stream.Position = next;
            }
            throw new ArgumentException("Not a PCM WAVE stream.");
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(this.name);
        }
    }

    public sealed class SoundEffectInstance
    {
        private readonly string name;

        internal SoundEffectInstance(string name)
        {
            this.name = name;
        }

        public void Play()
        {
            Console.WriteLine("Sound: " + this.name);
        }
    }
}
