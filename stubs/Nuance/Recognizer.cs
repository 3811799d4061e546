// Stand-in for the Nuance speech server behind the NMSP client SDK (which can't be had): a command sent with
// audio is answered in this process by the pocketsphinx recognizer (Debian pocketsphinx, pocketsphinx-en-us;
// its batch program with the US English model, whatever the command's language). The answer is a query
// result whose "body" holds the "transcription" (the recognizer's best and n-best hypotheses, in the format
// of com.nuance.nmsp.client.util.Transcription); a retry when no speech was heard (0x59 when the recorder's
// end-pointer heard none, 0x02 when the recognizer found no words); ERROR_QAC_TIMEOUT when the recognizer
// takes longer than the command's timeout; a query error when the recognizer can't be run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using com.nuance.nmsp.client.sdk.components.batch;
using com.nuance.nmsp.client.sdk.components.general.recognize;
using com.nuance.nmsp.client.sdk.components.resource.@internal;
using com.nuance.nmsp.client.sdk.components.resource.impl.nmas;
using com.nuance.nmsp.client.sdk.components.resource.nmas;
using com.nuance.nmsp.client.sdk.oem.threading;
using com.nuance.nmsp.client.util;

namespace com.nuance.nmsp.client.sdk.components.general.transaction
{
    /// <summary>A command: its parameters go out at end(); once its audio is complete the server answers it.</summary>
    internal class Transaction : Command
    {
        readonly NmasResource resource;
        readonly PDXCommandListener listener;
        readonly int timeout;
        readonly List<NMASParameter> sent = new List<NMASParameter>();
        bool ended;

        internal Transaction(NmasResource resource, PDXCommandListener listener, int timeout)
        {
            this.resource = resource;
            this.listener = listener;
            this.timeout = timeout;
        }

        /// <summary>Set when the resource is freed: the answer reaches no one.</summary>
        internal volatile bool Dropped;

        bool Gone { get { return Dropped || resource.Manager.IsShutDown; } }

        public void sendParam(NMASParameter parameter) { if (!ended) sent.Add(parameter); }

        public void end()
        {
            if (ended) return;
            ended = true;
            SdkThread.Post(() =>
            {
                if (Gone || !resource.Manager.Connect()) return;
                resource.Listener.PDXCommandCreated(Guid.NewGuid().ToString("N"));
                var audio = sent.OfType<AudioParam>().First();
                audio.WhenComplete(() => SdkThread.Post(() => Answer(audio)));
            });
        }

        void Answer(AudioParam audio)
        {
            if (Gone) return;
            if (audio.NoSpeech)
            {
                listener.PDXQueryRetryReturned(new QueryRetry(0x59, "EPD_NOSPEECH_AFTER", "No speech was heard after the start of recording."));
                return;
            }
            List<string> hypotheses;
            try { hypotheses = SphinxBatch.Recognize(audio.Audio, timeout); }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is IOException)
            {
                if (!Gone) listener.PDXQueryErrorReturned(new QueryError(1, "The recognizer could not be run: " + e.Message, Setup.Program));
                return;
            }
            if (Gone) return;
            if (hypotheses == null) listener.PDXCommandEvent(PDXCommandEvent.ERROR_QAC_TIMEOUT);
            else if (hypotheses.Count == 0) listener.PDXQueryRetryReturned(new QueryRetry(0x02, "NO_SPEECH_DETECTED", "No speech was detected."));
            else listener.PDXQueryResultReturned(Dictation.Reply(hypotheses));
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.general.recognize
{
    internal static class Dictation
    {
        /// <summary>The result of a dictation: "body" → "transcription".</summary>
        internal static QueryResult Reply(List<string> hypotheses)
        {
            var transcription = Transcription.Write(hypotheses);
            var body = new PDXDictionary();
            body.Add("transcription", transcription);
            var reply = new PDXMessage(transcription);
            reply.Add("body", body);
            return reply;
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.batch
{
    /// <summary>pocketsphinx's batch program, run on one utterance.</summary>
    internal static class SphinxBatch
    {
        /// <summary>
        /// The distinct hypotheses for 16 kHz audio, best first (the n-best list, then the best path if it is not
        /// among them); none when it heard no words; null when it did not finish within <paramref name="timeout"/> ms.
        /// </summary>
        internal static List<string> Recognize(short[] audio, int timeout)
        {
            if (audio.Length == 0) return new List<string>();
            var dir = Directory.CreateTempSubdirectory("nuance-").FullName;
            try
            {
                var raw = new byte[audio.Length * 2];
                Buffer.BlockCopy(audio, 0, raw, 0, raw.Length);
                File.WriteAllBytes(Path.Combine(dir, "utt.raw"), raw);
                File.WriteAllText(Path.Combine(dir, "ctl"), "utt\n");
                var start = new ProcessStartInfo(Setup.Program) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (var a in new[] { "-adcin", "yes", "-cepdir", dir, "-cepext", ".raw", "-ctl", Path.Combine(dir, "ctl"),
                    "-hmm", Path.Combine(Setup.Model, "en-us"), "-lm", Path.Combine(Setup.Model, "en-us.lm.bin"),
                    "-dict", Path.Combine(Setup.Model, "cmudict-en-us.dict"), "-hyp", Path.Combine(dir, "best"),
                    "-nbest", "10", "-nbestdir", dir, "-logfn", Path.Combine(dir, "log") })
                    start.ArgumentList.Add(a);
                using (var run = Process.Start(start))
                {
                    run.BeginOutputReadLine();
                    run.BeginErrorReadLine();
                    if (!run.WaitForExit(timeout)) { run.Kill(true); return null; }
                }
                // n-best lines are "words score"; the best path is "words (utt score)".
                var nbest = Path.Combine(dir, "utt.hyp");
                var found = (File.Exists(nbest) ? File.ReadAllLines(nbest) : new string[0]).Select(l => Words(l, 1)).ToList();
                found.Add(Words(File.Exists(Path.Combine(dir, "best")) ? File.ReadAllText(Path.Combine(dir, "best")) : "", 2));
                return found.Where(h => h.Length > 0).Distinct().ToList();
            }
            finally { Directory.Delete(dir, true); }
        }

        /// <summary>The words of a hypothesis line without its last <paramref name="tail"/> tokens, fillers and pronunciation numbers.</summary>
        static string Words(string line, int tail)
        {
            var tokens = line.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", tokens.Take(Math.Max(0, tokens.Length - tail))
                .Where(t => t != "(null)" && !t.StartsWith("<") && !t.StartsWith("["))
                .Select(t => Regex.Replace(t, @"\(\d+\)$", "")));
        }
    }
}
