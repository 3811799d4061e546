using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.VoiceToText
{
    public class VoiceToTextTests
    {
        const string App = "Voice_to_Text";
        const string LG = "310-410";
        const string Eula = "End user licence agreement";
        const string Welcome = "TextBlock \"About voice to text\"";

        /// <summary>Agrees to the EULA and lets the page's load (queued from a thread) run.</summary>
        static string Agree(PhoneRun run) { return run.Do("tap Agree", "wait 0.3"); }

        [Theory]
        [InlineData(null, false)]
        [InlineData(LG, true)]
        public void OnlyAnLgPhoneGetsPastTheGate(string lg, bool runs)
        {
            using var run = new PhoneRun(App, lg);
            Assert.Equal(!runs, run.Screen.Contains("message: Sorry, this app runs only on LG phones."));
            Assert.Equal(runs, run.Phone.Running);
        }

        [Fact]
        public void EulaShowsUntilAgreedAndIsNotShownAgain()
        {
            using var run = new PhoneRun(App, LG);
            Assert.Contains(Eula, run.Screen);
            Assert.DoesNotContain(Eula, Agree(run));
            run.Do("quit");
            Assert.DoesNotContain(Eula, run.Start(App));
            Assert.True(run.Phone.Running);
        }

        [Fact]
        public void DisagreeEndsTheAppAndTheEulaComesBack()
        {
            using var run = new PhoneRun(App, LG);
            run.Do("tap Disagree");
            Assert.False(run.Phone.Running);
            Assert.Contains(Eula, run.Start(App));
        }

        [Fact]
        public void WelcomeMemoIsListedAfterTheFirstAgreeAndMadeOnlyOnce()
        {
            using var run = new PhoneRun(App, LG);
            Assert.DoesNotContain(Welcome, run.Screen);
            var screen = Agree(run);
            Assert.Single(Regex.Matches(screen, Regex.Escape(Welcome)));
            var today = DateTime.Now.ToString("d", new CultureInfo("en-US"));
            Assert.Matches(Regex.Escape(Welcome) + @"\n\s+TextBlock """ + Regex.Escape(today) + " ", screen);
            Assert.DoesNotContain("No memos", screen);
            run.Do("quit");
            run.Start(App);
            screen = run.Do("wait 0.3");
            Assert.Single(Regex.Matches(screen, Regex.Escape(Welcome)));
        }
    }
}
