// Stand-in for the XNA pieces a phone app uses (Microsoft.Xna.Framework): the app's content files
// (TitleContainer), the XNA dispatcher, sound effects from WAV data and the microphone. No sound is played;
// the phone's microphone hears the WAV file given with the phone's `mic <wav>` command.
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace Microsoft.Xna.Framework
{
    public static class TitleContainer
    {
        /// <summary>A content file of the app (built into the app's assembly under its own name).</summary>
        public static Stream OpenStream(string name)
        {
            return Application.GetResourceStream(new Uri(name, UriKind.Relative))?.Stream
                ?? throw new FileNotFoundException("No content file " + name, name);
        }
    }

    public static class FrameworkDispatcher
    {
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Stopped }

    public sealed class SoundEffect
    {
        SoundEffect(TimeSpan duration) { Duration = duration; }

        public TimeSpan Duration { get; private set; }

        /// <summary>A sound from a PCM WAV stream (RIFF "WAVE" with "fmt " and "data" chunks).</summary>
        public static SoundEffect FromStream(Stream stream)
        {
            var r = new BinaryReader(stream);
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new ArgumentException("Not a WAV stream");
            r.ReadInt32();
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new ArgumentException("Not a WAV stream");
            int byteRate = 0;
            while (stream.Position < stream.Length)
            {
                var id = Encoding.ASCII.GetString(r.ReadBytes(4));
                var size = r.ReadInt32();
                if (id == "data")
                {
                    if (byteRate == 0) break;
                    return new SoundEffect(TimeSpan.FromSeconds((double)size / byteRate));
                }
                var chunk = r.ReadBytes(size + (size & 1));
                if (id == "fmt " && BitConverter.ToInt16(chunk, 0) == 1) byteRate = BitConverter.ToInt32(chunk, 8);
            }
            throw new ArgumentException("Not a PCM WAV stream");
        }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(); }
    }

    public sealed class SoundEffectInstance
    {
        internal SoundEffectInstance() { State = SoundState.Stopped; }

        public bool IsLooped { get; set; }
        public SoundState State { get; private set; }
        public void Play() { State = SoundState.Playing; }
        public void Stop() { State = SoundState.Stopped; }
    }

    public sealed class Microphone
    {
        static readonly Microphone device = new Microphone();
        static readonly object gate = new object();
        static string speech;

        Microphone() { }

        /// <summary>The phone's microphone (never null on the phone).</summary>
        public static Microphone Default { get { return device; } }

        /// <summary>Samples per second the phone's microphone records.</summary>
        public int SampleRate { get { return 16000; } }

        /// <summary>
        /// What the user says next: the WAV file given with the phone's `mic &lt;wav&gt;` command (null: nothing is said).
        /// A recorder takes it once with <see cref="TakeSpeech"/>, so each recording hears what was said for it.
        /// </summary>
        public static string SpeechFile
        {
            get { lock (gate) return speech; }
            set { lock (gate) speech = value; if (value != null) SpeechGiven?.Invoke(); }
        }

        /// <summary>Stand-in hook: raised when the user says something (`mic`), so a recording already listening hears it.</summary>
        public static event Action SpeechGiven;

        /// <summary>The WAV file of what the user says into this recording, or null for silence; the next recording hears nothing until `mic` again.</summary>
        public static string TakeSpeech()
        {
            lock (gate)
            {
                var file = speech;
                speech = null;
                return file;
            }
        }
    }
}
