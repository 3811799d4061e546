// Stand-in for the Nuance NMSP client SDK's dictation result (com.nuance.nmsp.client.util.dictationresult),
// read from a transcription in the stand-in's own format (com.nuance.nmsp.client.util.Transcription).
// Sentence i is the recognizer's i-th hypothesis of the whole utterance, sentence 0 the best. The alternatives
// for some words of a sentence are what the other hypotheses say in their place (words aligned by edit
// distance). Edits (updateSentence) and chosen alternatives keep each word's place in the utterance, so the
// alternatives still line up afterwards; words the user added have none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using com.nuance.nmsp.client.util;

namespace com.nuance.nmsp.client.util
{
    /// <summary>The stand-in's transcription: UTF-8 text, one hypothesis a line, best first, words separated by spaces.</summary>
    internal static class Transcription
    {
        internal static byte[] Write(IEnumerable<string> hypotheses) { return Encoding.UTF8.GetBytes(string.Join("\n", hypotheses)); }

        internal static List<string[]> Read(byte[] transcription)
        {
            return Encoding.UTF8.GetString(transcription).Split('\n')
                .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(words => words.Length > 0).ToList();
        }
    }
}

namespace com.nuance.nmsp.client.util.dictationresult
{
    public static class DictationResultFactory
    {
        public static DictationResult createDictationResult(byte[] transcription) { return new DictationResult(Transcription.Read(transcription)); }
    }

    public class DictationResult
    {
        readonly List<Sentence> sentences;

        internal DictationResult(List<string[]> hypotheses) { sentences = hypotheses.Select(h => new Sentence(h, hypotheses)).ToList(); }

        public Sentence sentenceAt(int index) { return sentences[index]; }

        /// <summary>The text of the best sentence.</summary>
        public override string ToString() { return sentences.Count == 0 ? "" : sentences[0].ToString(); }
    }

    public class Sentence
    {
        /// <summary>A word of the text: where it starts, and the recognized words From..To whose place it takes (-1: added by the user).</summary>
        class Word { internal string Text; internal int Start, From, To; }

        readonly string[] recognized;
        readonly List<string[]> hypotheses;
        string text;
        List<Word> words;

        internal Sentence(string[] recognized, List<string[]> hypotheses)
        {
            this.recognized = recognized;
            this.hypotheses = hypotheses;
            text = string.Join(" ", recognized);
            words = recognized.Select((w, i) => new Word { Text = w, From = i, To = i }).ToList();
            Place();
        }

        public override string ToString() { return text; }

        /// <summary>
        /// The text as the user edited it (<paramref name="caret"/> is where the caret is; the edit itself is found by
        /// comparing the words). A word kept or replaced one for one keeps its place; an added word has none.
        /// </summary>
        public void updateSentence(string newText, int caret)
        {
            var tokens = Regex.Matches(newText, @"\S+").Select(m => m.Value).ToArray();
            var updated = new List<Word>();
            foreach (var (i, j) in Align(words.Select(w => w.Text).ToArray(), tokens))
                if (j >= 0) updated.Add(new Word { Text = tokens[j], From = i < 0 ? -1 : words[i].From, To = i < 0 ? -1 : words[i].To });
            text = newText;
            words = updated;
            Place();
        }

        /// <summary>The alternatives for the words in characters start..end (end excluded) of the text.</summary>
        public Alternatives getAlternatives(int start, int end)
        {
            var found = new Alternatives();
            var span = Enumerable.Range(0, words.Count)
                .Where(i => words[i].Start < Math.Max(end, start + 1) && words[i].Start + words[i].Text.Length > start).ToList();
            var placed = span.Where(i => words[i].From >= 0).ToList();
            if (placed.Count == 0) return found;
            int from = placed.Min(i => words[i].From), to = placed.Max(i => words[i].To);
            var current = string.Join(" ", span.Select(i => words[i].Text));
            foreach (var h in hypotheses)
            {
                var said = string.Join(" ", Said(h, from, to));
                if (said.Length > 0 && said != current && !found.Has(said)) found.Add(new Alternative(said, span[0], span[span.Count - 1], from, to));
            }
            return found;
        }

        /// <summary>Puts the alternative in place of the words it was found for.</summary>
        public void chooseAlternative(Alternative alternative)
        {
            var a = alternative;
            var head = text.Substring(0, words[a.First].Start);
            var tail = text.Substring(words[a.Last].Start + words[a.Last].Text.Length);
            var replacing = a.Text.Split(' ').Select(w => new Word { Text = w, From = a.From, To = a.To });
            words = words.Take(a.First).Concat(replacing).Concat(words.Skip(a.Last + 1)).ToList();
            text = head + a.Text + tail;
            Place();
        }

        void Place()
        {
            var tokens = Regex.Matches(text, @"\S+");
            for (int i = 0; i < words.Count; i++) words[i].Start = tokens[i].Index;
        }

        /// <summary>What hypothesis h says in place of recognized words from..to (words it adds count with the word before).</summary>
        IEnumerable<string> Said(string[] h, int from, int to)
        {
            int at = 0;
            foreach (var (i, j) in Align(recognized, h))
            {
                if (i >= 0) at = i;
                if (j >= 0 && at >= from && at <= to) yield return h[j];
            }
        }

        /// <summary>
        /// Word alignment of a with b by edit distance, in order: (i, j) a word of a with a word of b (the same or
        /// replaced), (i, -1) a word b leaves out, (-1, j) a word b adds. Where costs tie, a word is rather added or
        /// left out than replaced, so "today" lines up with "to day" and "send the" with "center".
        /// </summary>
        static List<(int, int)> Align(string[] a, string[] b)
        {
            var d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1), Math.Min(d[i - 1, j], d[i, j - 1]) + 1);
            var pairs = new List<(int, int)>();
            for (int i = a.Length, j = b.Length; i > 0 || j > 0;)
            {
                if (i > 0 && j > 0 && a[i - 1] == b[j - 1] && d[i, j] == d[i - 1, j - 1]) pairs.Add((--i, --j));
                else if (j > 0 && d[i, j] == d[i, j - 1] + 1) pairs.Add((-1, --j));
                else if (i > 0 && d[i, j] == d[i - 1, j] + 1) pairs.Add((--i, -1));
                else pairs.Add((--i, --j));
            }
            pairs.Reverse();
            return pairs;
        }
    }

    public class Alternative
    {
        internal Alternative(string text, int first, int last, int from, int to) { Text = text; First = first; Last = last; From = from; To = to; }

        /// <summary>The words, the sentence's words First..Last it replaces and the recognized words From..To they stand for.</summary>
        internal readonly string Text;
        internal readonly int First, Last, From, To;

        public override string ToString() { return Text; }
    }

    public class Alternatives
    {
        readonly List<Alternative> list = new List<Alternative>();

        internal void Add(Alternative alternative) { list.Add(alternative); }
        internal bool Has(string text) { return list.Any(a => a.Text == text); }

        public int size() { return list.Count; }
        public Alternative getAlternativeAt(int index) { return list[index]; }
    }
}
