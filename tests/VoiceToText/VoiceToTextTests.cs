/*
 * Drives the voice-to-text app through a scripted PhoneRun and checks what it shows. Each Do call
 * sends commands such as taps, waits, microphone input and network changes, and returns the screen
 * as text, which the helpers below parse with regular expressions. Agree, Say, Dictate and Next
 * wrap the common sequences: accept the licence, feed a WAV file as the next recording, tap a
 * dictation button, then move on. Many steps end with a short wait because the app queues page
 * work from a thread, and the screen only reflects that work after the phone runs it. Quitting and
 * starting again inside one run is how the tests check what the app keeps.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.VoiceToText
{
    public class VoiceToTextTests
    {
        const string App = "Voice_to_Text";
        /// <summary>
        /// Passed as the phone argument of PhoneRun; the gate test shows that with null instead the
        /// app shows its refusal message and does not keep running.
        /// </summary>
        const string LG = "310-410";
        /// <summary>
        /// Text searched for on the screen to tell whether the licence page is showing.
        /// </summary>
        const string Eula = "End user licence agreement";
        /// <summary>
        /// The screen line of the welcome memo's preview in the memo list, matched literally.
        /// </summary>
        const string Welcome = "TextBlock \"About voice to text\"";

        /// <summary>Agrees to the EULA and lets the page's load (queued from a thread) run.</summary>
        static string Agree(PhoneRun run) { return run.Do("tap Agree", "wait 0.1"); }

        /// <summary>
        /// Resolved from the test binary's folder, three levels up and then into the project's
        /// VoiceToText/Speech folder; Say appends the file name and ".wav", so the names below must
        /// match files there.
        /// </summary>
        static readonly string Speech = Path.Combine(AppContext.BaseDirectory, "../../../VoiceToText/Speech/");
        /// <summary>What the user says into the next recording.</summary>
        static string Say(string wav) { return "mic " + Speech + wav + ".wav"; }
        /// <summary>
        /// File names under Speech; Silence is the recording that gets the "speak again" prompt
        /// instead of a result.
        /// </summary>
        const string Report = "send_the_report_today", Hello = "hello_world", Silence = "silence";

        /// <summary>Says that into the recording the button starts; the result page then reads its settings (queued from a thread).</summary>
        static string Dictate(PhoneRun run, string wav, string button) { return run.Do(Say(wav), "tap " + button, "wait 0.1"); }
        /// <summary>Next on a dictation: the page queues its work from a thread, so the phone waits a little for it.</summary>
        static string Next(PhoneRun run) { return run.Do("appbar next") + run.Do("wait 0.1"); }

        /// <summary>
        /// Captures everything between the brackets after the result box's name, so text holding
        /// ']' is cut there; when the box is not on screen the failed match gives an empty string
        /// rather than null.
        /// </summary>
        static string Box(string screen) { return Regex.Match(screen, @"TextBox VtT_RecogResult_TextBox \[([^\]]*)\]").Groups[1].Value; }
        /// <summary>The memo list's rows: preview, then date.</summary>
        static string[] Memos(string screen)
        {
            // The screen must show the memo list: without it IndexOf gives -1 and Substring
            // throws.
            var list = screen.Substring(screen.IndexOf("ListBox VtT_Memo_ListBox"));
            // Each row is an index line such as "[0]" followed by its first TextBlock, and only
            // that first one (the preview) is captured, so two memos give e.g. { "hello world",
            // "About voice to text" }.
            return Regex.Matches(list, @"\[\d+\]\n\s+TextBlock ""([^""]*)""").Select(m => m.Groups[1].Value).ToArray();
        }
        static string[] Alternatives(string screen)
        {
            // Takes only the indented run of index and TextBlock lines right after the
            // alternatives list's header, so text from later elements is never counted; with no
            // list on screen the result is empty.
            var list = Regex.Match(screen, @"ListBox VtT_Recog_Update_ListBox\n((?:\s+(?:\[\d+\].*|TextBlock .*)\n)*)").Groups[1].Value;
            return Regex.Matches(list, @"TextBlock ""([^""]*)""").Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>Agreed, and endpoint detection turned off in the settings (recording waits for Done).</summary>
        static PhoneRun WithoutEndpointDetection()
        {
            var run = new PhoneRun(App, LG);
            Agree(run);
            // One tap on VtT_Setting_EndType turns detection off (a later test finds it unchecked
            // and checks it again). Back returns to the main page, and the wait lets that page
            // reload the setting.
            run.Do("tap Settings", "tap VtT_Setting_EndType", "back", "wait 0.1");
            return run;
        }

        /// <summary>
        /// Selects each word of the result text in turn until one has alternatives and picks the first of them;
        /// returns the text with only that word replaced, and the text shown.
        /// </summary>
        static (string expected, string shown) ChooseAlternative(PhoneRun run)
        {
            // Read once before any selection, so every word's Index and Length below refer to this
            // same text.
            var text = Box(run.Screen);
            foreach (Match word in Regex.Matches(text, @"\S+"))
            {
                // The select command takes a start and a length, which are the regex match's Index
                // and Length; a word without alternatives leaves the list empty and the next word
                // is tried.
                var alternatives = Alternatives(run.Do("select VtT_RecogResult_TextBox " + word.Index + " " + word.Length));
                if (alternatives.Length == 0) continue;
                // Example: "send the report today" with "the" at Index 5 and Length 3, first
                // alternative "a", gives "send a report today".
                var expected = text.Substring(0, word.Index) + alternatives[0] + text.Substring(word.Index + word.Length);
                // Tapping item 0 applies it; the box read from that screen is what the caller
                // compares with the expected text.
                return (expected, Box(run.Do("select VtT_Recog_Update_ListBox 0")));
            }
            // Fails the test when no word in the text offers any alternative.
            throw new Xunit.Sdk.XunitException("No word of \"" + text + "\" has alternatives");
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData(LG, true)]
        public void OnlyAnLgPhoneGetsPastTheGate(string lg, bool runs)
        {
            using var run = new PhoneRun(App, lg);
            // The refusal message and the running state must disagree: shown exactly when the app
            // does not run.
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
            // Agreement must survive a quit and a new start within the same run.
            Assert.DoesNotContain(Eula, run.Start(App));
            Assert.True(run.Phone.Running);
        }

        [Fact]
        public void DisagreeEndsTheAppAndTheEulaComesBack()
        {
            using var run = new PhoneRun(App, LG);
            run.Do("tap Disagree");
            // Disagreeing stops the app without saving agreement, so the next start shows the
            // licence again.
            Assert.False(run.Phone.Running);
            Assert.Contains(Eula, run.Start(App));
        }

        [Fact]
        public void WelcomeMemoIsListedAfterTheFirstAgreeAndMadeOnlyOnce()
        {
            using var run = new PhoneRun(App, LG);
            // The welcome memo does not exist before the first Agree.
            Assert.DoesNotContain(Welcome, run.Screen);
            var screen = Agree(run);
            Assert.Single(Regex.Matches(screen, Regex.Escape(Welcome)));
            // The en-US short date ("d") followed by a space must come right after the welcome
            // preview on the next row line.
            var today = DateTime.Now.ToString("d", new CultureInfo("en-US"));
            Assert.Matches(Regex.Escape(Welcome) + @"\n\s+TextBlock """ + Regex.Escape(today) + " ", screen);
            Assert.DoesNotContain("No memos", screen);
            run.Do("quit");
            run.Start(App);
            // The wait lets the queued load finish; a single match after the restart shows the
            // memo is not created a second time.
            screen = run.Do("wait 0.1");
            Assert.Single(Regex.Matches(screen, Regex.Escape(Welcome)));
        }

        [Fact]
        public void SmsDictationShowsTheTextAndNextOpensTheSmsComposerWithIt()
        {
            // With detection off the popup stays at "Listening..." until Done is tapped.
            using var run = WithoutEndpointDetection();
            Assert.Contains("VtT_PopUp_TextBox \"Listening...\"", run.Do("tap Messaging"));
            var screen = run.Do(Say(Report), "tap VtT_PopUp_Done_Btn");
            Assert.Contains("VtT_RecogRes_Title_TextBlock \"Messaging\"", screen);
            var text = Box(screen);
            Assert.NotEmpty(text);
            // The composer launch appears on screen as a task line; nothing stands between "to"
            // and "body", and the body must equal the dictated text exactly.
            Assert.Contains("task: sms to  body: " + text + "\n", Next(run));
        }

        [Fact]
        public void EmailDictationOpensTheEmailComposerWithTheText()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            // Detection is on here, so the recording ends by itself without a Done tap.
            var screen = Dictate(run, Report, "E-mail");
            Assert.Contains("VtT_RecogRes_Title_TextBlock \"E-mail\"", screen);
            Assert.Contains("task: email to  body: " + Box(screen) + "\n", Next(run));
        }

        [Fact]
        public void DictatedMemoIsSavedFirstInTheMemosAndKeptAfterARestart()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            var text = Box(Dictate(run, Hello, "Memo"));
            run.Do("appbar save", "wait 0.1");
            var today = DateTime.Now.ToString("d", new CultureInfo("en-US")) + " ";
            // The new memo's preview must be followed by today's en-US short date and a space.
            Assert.Matches(Regex.Escape("TextBlock \"" + text + "\"") + @"\n\s+TextBlock """ + Regex.Escape(today), run.Screen);
            // The newest memo comes first, above the welcome memo.
            Assert.Equal(new[] { text, "About voice to text" }, Memos(run.Screen));
            run.Do("quit");
            run.Start(App);
            Assert.Equal(new[] { text, "About voice to text" }, Memos(run.Do("wait 0.1")));
        }

        [Fact]
        public void CancelAndBackStopTheRecordingWithoutAResult()
        {
            using var run = WithoutEndpointDetection();
            // Both ways out are tried on the same run, so the second round also shows that the app
            // works again after the first stop.
            foreach (var stop in new[] { "tap Cancel", "back" })
            {
                run.Do(Say(Hello), "tap Messaging");
                var screen = run.Do(stop, "wait 0.2");
                // The app is back on the main page with no popup and no progress indicator left.
                Assert.StartsWith("== MainPage ==", screen);
                Assert.DoesNotContain("VtT_PopUp_TextBox", screen);
                Assert.DoesNotContain("MainWP7Progress", screen);
            }
        }

        [Fact]
        public void SilenceAsksToSpeakAgainAndNoNetworkGivesTheConnectionError()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            // With no network the app shows its connection message and opens no listening popup.
            var screen = run.Do("network none", Say(Hello), "tap Messaging");
            Assert.Contains("message: No connection.", screen);
            Assert.DoesNotContain("VtT_PopUp_TextBox", screen);
            // Once Wi-Fi is back, a silent recording gets the speak-again prompt in the popup.
            Assert.Contains("VtT_PopUp_TextBox \"Didn't catch that. Please speak again.\"", run.Do("network wifi", Say(Silence), "tap Messaging"));
            // Tapping Speak in that prompt records again, and this time a result text appears.
            Assert.NotEmpty(Box(run.Do(Say(Hello), "tap Speak")));
        }

        [Fact]
        public void EndpointDetectionSettingIsSavedAndDecidesWhetherRecordingEndsByItself()
        {
            using var run = WithoutEndpointDetection();
            Assert.Contains("VtT_PopUp_TextBox \"Listening...\"", run.Do(Say(Hello), "tap Messaging"));
            run.Do("tap VtT_PopUp_Done_Btn");
            // the result page follows the setting too
            Assert.Contains("VtT_RecogRes_PopUp_TextBox \"Listening...\"", run.Do(Say(Hello), "appbar speak"));
            run.Do("quit");
            run.Start(App);
            // The off setting survives the restart; one tap turns it back on.
            Assert.Contains("IsChecked=False", run.Do("wait 0.1", "tap Settings"));
            Assert.Contains("IsChecked=True", run.Do("tap VtT_Setting_EndType"));
            run.Do("back", "wait 0.1");
            // With detection on, the result appears without a Done tap.
            Assert.NotEmpty(Box(run.Do(Say(Hello), "tap Messaging")));
        }

        [Fact]
        public void PickingAnAlternativeOfASelectedWordReplacesIt()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            Dictate(run, Report, "Memo");
            var (expected, shown) = ChooseAlternative(run);
            Assert.Equal(expected, shown);
        }

        [Fact]
        public void ResultPageMicAppendsTheNewDictation()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            var first = Box(Dictate(run, Report, "Memo"));
            // Speaking again on the result page adds to the box instead of replacing it.
            var both = Box(run.Do(Say(Hello), "appbar speak"));
            Assert.StartsWith(first + " ", both);
            // A single space joins the old and new text, and the new part must not be empty.
            Assert.True(both.Length > first.Length + 1);
        }

        [Fact]
        public void BackOnADictationAsksToSaveItAsAMemo()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            Dictate(run, Hello, "E-mail");
            // Back on an unsaved dictation asks before leaving.
            Assert.Contains("VtT_RecogRes_PopUp_TextBox \"Save this as a memo?\"", run.Do("back"));
            // No discards the dictation, so only the welcome memo is listed.
            Assert.Equal(new[] { "About voice to text" }, Memos(run.Do("tap No", "wait 0.1")));
            var text = Box(Dictate(run, Hello, "E-mail")) + " again";
            // The first back only closes the keyboard; the save prompt comes from the back in the
            // next step.
            run.Do("type VtT_RecogResult_TextBox " + text, "back"); // closes the keyboard
            // Yes saves the edited text, not the text first dictated.
            Assert.Equal(new[] { text, "About voice to text" }, Memos(run.Do("back", "tap Yes", "wait 0.1")));
        }

        [Fact]
        public void MemoOpensEditsSavesInPlaceAndDeletes()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            // Row 0 is the welcome memo; its text only has to start with the title.
            Assert.StartsWith("About voice to text", Box(run.Do("select VtT_Memo_ListBox 0")));
            run.Do("type VtT_RecogResult_TextBox buy milk", "appbar save", "wait 0.1");
            // Saving an opened memo replaces it in place, so one row remains instead of two.
            Assert.Equal(new[] { "buy milk" }, Memos(run.Screen));
            Assert.Equal("buy milk", Box(run.Do("select VtT_Memo_ListBox 0")));
            // Saving empty text is refused with a message, and the app stays on the result page.
            var screen = run.Do("type VtT_RecogResult_TextBox ", "appbar save");
            Assert.Contains("message: There is no text.", screen);
            Assert.Contains("== VtT_RecogResult_Page ==", screen);
            screen = run.Do("appbar delete", "wait 0.1");
            // Deleting the only memo leaves an empty list and the "No memos" text.
            Assert.Empty(Memos(screen));
            Assert.Contains("Memo_NoResult_TextBox \"No memos\"", screen);
        }

        [Fact]
        public void SharedMemoOpensTheSmsAndEmailComposers()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            // The memo is edited but never saved; sharing must still carry the edited text.
            run.Do("select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox call the bank");
            Assert.Contains("task: sms to  body: call the bank\n", run.Do("appbar share", "tap VtT_SharePage_Msg_Btn"));
            Assert.Contains("task: email to  body: call the bank\n", run.Do("appbar share", "tap VtT_SharePage_EMail_Btn"));
        }

        [Fact]
        public void DictationWorksAfterTheComposerReturns()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            var first = Box(Dictate(run, Report, "Messaging"));
            // Next launches the composer; the result page must keep working after it.
            Next(run);
            Assert.StartsWith(first + " ", Box(run.Do(Say(Hello), "appbar speak")));
            // Back returns to the main page, where a fresh dictation must also work.
            run.Do("back", "wait 0.1");
            Assert.NotEmpty(Box(Dictate(run, Hello, "E-mail")));
        }

        [Fact]
        public void MemoTextKeepsAmpersandHashAndPlusThroughNavigation()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            // &, #, + and % have special meanings in URIs; the saved memo must reopen with them
            // unchanged.
            const string memo = "salt & pepper #2, 1+1=2 100%";
            run.Do("select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox " + memo, "appbar save", "wait 0.1");
            Assert.Equal(memo, Box(run.Do("select VtT_Memo_ListBox 0")));
        }

        [Fact]
        public void MemosAreListedLastSavedFirst()
        {
            using var run = new PhoneRun(App, LG);
            Agree(run);
            var text = Box(Dictate(run, Hello, "Memo"));
            run.Do("appbar save", "wait 0.1");
            // Row 1 is the welcome memo, below the memo just saved; once edited and saved it moves
            // to the top, giving { "edited", text }.
            run.Do("select VtT_Memo_ListBox 1", "type VtT_RecogResult_TextBox edited", "appbar save", "wait 0.1");
            Assert.Equal(new[] { "edited", text }, Memos(run.Screen));
        }
    }
}
