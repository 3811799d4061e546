// Stand-in for the Nuance NMSP client SDK's audio recorder (com.nuance.nmsp.client.sdk.components.audiorecord)
// and the audio parameter it records into. It records the phone's microphone: what the user says is the WAV
// file given with the phone's `mic <wav>` command (16-bit PCM; the recorder works at 16 kHz mono), given before
// the recording starts or while it listens (the first one said), and silence when none was given. Without
// end-point detection it listens until Done (stop()). With the end-point parameters (ep.StopOnEndOfSpeech=TRUE)
// the recorder stops by itself at the end of speech: once speech has been heard, at the first stretch of
// silence of ep.VadInterSpeechLength frames of 10 ms (70 when not given); when nothing is speech, or nothing is
// said for 5 seconds, it gives up and the command asks to try again. Every stop is reported as EVENT_STOP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.nuance.nmsp.client.sdk.components.audio;
using com.nuance.nmsp.client.sdk.components.audioio;
using com.nuance.nmsp.client.sdk.components.general;
using com.nuance.nmsp.client.sdk.components.general.oem;
using com.nuance.nmsp.client.sdk.components.resource.nmas;
using com.nuance.nmsp.client.sdk.oem;
using com.nuance.nmsp.client.sdk.oem.threading;

namespace com.nuance.nmsp.client.sdk.components.resource.nmas
{
    /// <summary>The audio a command sends: what a recorder recorded into it, complete once the recorder stopped.</summary>
    public class AudioParam : NMASParameter
    {
        Action whenComplete;

        internal AudioParam(string name) : base(name, null) { }

        internal short[] Audio { get; private set; }
        /// <summary>True when the recorder's end-pointer heard no speech at all.</summary>
        internal bool NoSpeech { get; private set; }
        bool complete;

        internal void Complete(short[] audio, bool noSpeech)
        {
            Action then;
            lock (this)
            {
                Audio = audio;
                NoSpeech = noSpeech;
                complete = true;
                then = whenComplete;
            }
            then?.Invoke();
        }

        /// <summary>Runs <paramref name="then"/> once the audio is complete (now, if it is).</summary>
        internal void WhenComplete(Action then)
        {
            lock (this)
            {
                if (!complete) { whenComplete = then; return; }
            }
            then();
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.audiorecord
{
    public enum RecorderEvent
    {
        EVENT_CLIPPING_PERCENT, EVENT_ENDPOINTER, EVENT_ENDPOINTER_AMPLITUDE, EVENT_ENDPOINTER_CALIBRATION,
        EVENT_ENDPOINTER_VAD, EVENT_MAX_AMPLITUDE, EVENT_HEADROOM, EVENT_STOP
    }

    public interface Recorder
    {
        void record();
        void stop();
    }

    public interface NMSPAudioRecordListener
    {
        void recorderUpdate(Recorder recorder, RecorderEvent recorderEvent, object eventData);
    }

    public static class NMSPAudioManager
    {
        /// <summary>A recorder of the phone's microphone into <paramref name="sink"/>; throws InvalidOperationException once the manager is shut down.</summary>
        public static Recorder createRecorder(NMSPAudioRecordListener listener, AudioParam sink, Manager manager, List<Parameter> parameters)
        {
            var owner = (NmspManager)manager;
            if (owner.IsShutDown) throw new InvalidOperationException("The manager is shut down");
            string Value(string name) { var p = parameters?.FirstOrDefault(q => q.Name == name); return p == null ? null : Encoding.UTF8.GetString(p.Value); }
            var endPoint = string.Equals(Value("ep.StopOnEndOfSpeech"), "TRUE", StringComparison.OrdinalIgnoreCase);
            return new MicRecorder(listener, sink, endPoint ? int.Parse(Value("ep.VadInterSpeechLength") ?? "70") : 0);
        }
    }

    internal class MicRecorder : Recorder
    {
        /// <summary>How long a recording with end-point detection waits for speech before it gives up.</summary>
        static readonly TimeSpan SpeechWait = TimeSpan.FromSeconds(5);

        readonly NMSPAudioRecordListener listener;
        readonly AudioParam sink;
        readonly int endSilence;
        short[] heard; // null until something is said
        int state; // 0 not yet recording, 1 recording, 2 stopped
        System.Windows.Deployment session;
        System.Threading.Timer giveUp;

        internal MicRecorder(NMSPAudioRecordListener listener, AudioParam sink, int endSilence)
        {
            this.listener = listener;
            this.sink = sink;
            this.endSilence = endSilence;
        }

        public void record()
        {
            lock (this)
            {
                if (state != 0) return;
                state = 1;
                session = System.Windows.Deployment.Current;
                var said = PhoneState.TakeSpeech();
                if (said != null) heard = WaveInput.Listen(said);
                else
                {
                    Microsoft.Xna.Framework.Audio.Microphone.SpeechGiven += Hear;
                    if (endSilence > 0) giveUp = new System.Threading.Timer(_ => GiveUp(), null, SpeechWait, System.Threading.Timeout.InfiniteTimeSpan);
                    return;
                }
            }
            EndPoint();
        }

        /// <summary>What the user says while the recording listens (the phone's `mic` during "Listening...").</summary>
        void Hear()
        {
            lock (this)
            {
                if (state != 1 || heard != null || session != System.Windows.Deployment.Current) return;
                var said = PhoneState.TakeSpeech();
                if (said == null) return;
                heard = WaveInput.Listen(said);
            }
            EndPoint();
        }

        /// <summary>With end-point detection on: stops at the end of what was heard, or with no speech.</summary>
        void EndPoint()
        {
            if (endSilence > 0)
                SdkThread.Post(() =>
                {
                    var end = Endpointer.EndOfSpeech(heard, endSilence);
                    if (Stop()) Stopped(end < 0 ? heard : heard.Take(end).ToArray(), end < 0);
                });
        }

        /// <summary>Nothing said for a while with end-point detection on (unless the phone has started anew since).</summary>
        void GiveUp()
        {
            if (session == System.Windows.Deployment.Current && Stop()) SdkThread.Post(() => Stopped(new short[0], true));
        }

        public void stop() { if (Stop()) SdkThread.Post(() => Stopped(heard ?? new short[0], false)); }

        bool Stop()
        {
            lock (this)
            {
                if (state != 1) return false;
                state = 2;
                Microsoft.Xna.Framework.Audio.Microphone.SpeechGiven -= Hear;
                giveUp?.Dispose();
                return true;
            }
        }

        /// <summary>On the SDK thread: reports the stop, then completes the audio.</summary>
        void Stopped(short[] audio, bool noSpeech)
        {
            listener.recorderUpdate(this, RecorderEvent.EVENT_STOP, null);
            sink.Complete(audio, noSpeech);
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.audioio
{
    /// <summary>The microphone's input.</summary>
    internal static class WaveInput
    {
        internal const int Rate = 16000;

        /// <summary>What the microphone hears from a WAV file (16-bit PCM, any rate and channels) as 16 kHz mono samples; nothing for no file.</summary>
        internal static short[] Listen(string wav)
        {
            if (wav == null) return new short[0];
            var b = File.ReadAllBytes(wav);
            int channels = 1, rate = Rate;
            for (int at = 12; at + 8 <= b.Length;)
            {
                var id = Encoding.ASCII.GetString(b, at, 4);
                var size = BitConverter.ToInt32(b, at + 4);
                at += 8;
                if (id == "fmt ") { channels = BitConverter.ToInt16(b, at + 2); rate = BitConverter.ToInt32(b, at + 4); }
                else if (id == "data")
                {
                    var frames = Math.Min(size, b.Length - at) / (2 * channels);
                    var samples = new short[(int)((long)frames * Rate / rate)];
                    for (int i = 0; i < samples.Length; i++)
                    {
                        var frame = at + (int)((long)i * rate / Rate) * 2 * channels;
                        int sum = 0;
                        for (int c = 0; c < channels; c++) sum += BitConverter.ToInt16(b, frame + 2 * c);
                        samples[i] = (short)(sum / channels);
                    }
                    return samples;
                }
                at += size + (size & 1);
            }
            return new short[0];
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.audio
{
    /// <summary>The recorder's end-pointer: finds where speech ends from the loudness of 10 ms frames.</summary>
    internal static class Endpointer
    {
        const int Frame = 160;          // 10 ms at 16 kHz
        const double SpeechLevel = 500; // RMS of a frame of speech (about -36 dB below full scale)

        /// <summary>
        /// How much the recorder records before it stops: up to the end of the first <paramref name="silentFrames"/>
        /// quiet frames after speech (after the file the room is quiet); -1 when nothing is speech.
        /// </summary>
        internal static int EndOfSpeech(short[] audio, int silentFrames)
        {
            bool speech = false;
            int quiet = 0;
            for (int at = 0; at < audio.Length; at += Frame)
            {
                int n = Math.Min(Frame, audio.Length - at);
                double sum = 0;
                for (int i = at; i < at + n; i++) sum += (double)audio[i] * audio[i];
                if (Math.Sqrt(sum / n) >= SpeechLevel) { speech = true; quiet = 0; }
                else if (speech && ++quiet == silentFrames) return at + n;
            }
            return speech ? audio.Length : -1;
        }
    }
}
