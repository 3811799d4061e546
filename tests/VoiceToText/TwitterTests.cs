/*
 * Tests the Voice_to_Text app's Twitter features against a social network kept as a tab-separated
 * file in each run. Started accepts the app's terms and writes two accounts and one post into that
 * file. SignIn and SignedIn then drive the sign-in page, and the app's posts are read back from
 * the file with Posts and Last. Timeline and Box parse the screen dump for the timeline rows and
 * the recognised text. Spoken input comes from wav files fed to the microphone.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.VoiceToText
{
    /// <summary>Twitter by voice: the social network is the stand-in's file (stubs/SocialNet), one per run.</summary>
    public class TwitterTests
    {
        const string App = "Voice_to_Text";
        const string LG = "310-410";
        const string BobSays = "Hello #wp7 & more at http://example.com/a?b=1";
        /// <summary>
        /// Both times are read once per test run. The seeded post is 300 seconds old, so it shows
        /// as "5 minutes ago".
        /// </summary>
        static readonly long Now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), BobsTime = Now - 300;
        /// <summary>
        /// Relative to the build output folder, three levels up to the test project's speech
        /// recordings.
        /// </summary>
        static readonly string Speech = Path.Combine(AppContext.BaseDirectory, "../../../VoiceToText/Speech/");
        /// <summary>
        /// The microphone command plays the named recording as the user's speech.
        /// </summary>
        static string Say(string wav) { return "mic " + Speech + wav + ".wav"; }

        static string Post(int id, string author, long time, string text)
        {
            // The field after the time is the id being answered, left empty so the seeded post
            // answers nothing.
            return "post\t" + id + "\ttwitter\t" + author + "\t" + time + "\t\t" + text;
        }

        /// <summary>The posts in the file: id, network, author's user id, time, id answered, text.</summary>
        static string[][] Posts(PhoneRun run)
        {
            // Skip(1) drops the "post" tag, leaving id, network, author, time, answered id and
            // text at 0 to 5; Last picks 2, 4 and 5.
            return File.ReadAllLines(run.SocialFile).Where(l => l.StartsWith("post\t")).Select(l => l.Split('\t').Skip(1).ToArray()).ToArray();
        }

        /// <summary>The last post: author's user id, id it answers, text.</summary>
        static string[] Last(PhoneRun run) { var p = Posts(run).Last(); return new[] { p[2], p[4], p[5] }; }

        /// <summary>Agreed; my account (user me, id 1001) and Bob's (nick bobby) with one post of his are in the file.</summary>
        static PhoneRun Started()
        {
            var run = new PhoneRun(App, LG);
            // The terms are accepted before the file is written, so these lines replace whatever
            // it held after the first start.
            run.Do("tap Agree", "wait 0.1");
            // Account fields are network, user name, password, user id, real name, nick and
            // picture link.
            File.WriteAllLines(run.SocialFile, new[]
            {
                "account\ttwitter\tme\tsecret\t1001\tMy Name\tmynick\thttp://example.com/me.png",
                "account\ttwitter\tbob\tpw\t1002\tBob Jones\tbobby\thttp://example.com/bob.png",
                Post(1, "1002", BobsTime, BobSays),
            });
            return run;
        }

        /// <summary>Settings, Twitter account, sign in as me; the sign-in page answers after its one-second poll.</summary>
        static string SignIn(PhoneRun run, string password)
        {
            return run.Do("tap Settings", "tap VtT_Setting_TW_Btn", "type VtT_SNS_SignIn_UserName me",
                "type VtT_SNS_SignIn_Password " + password, "appbar sign in", "wait 1.1");
        }

        /// <summary>Signed in, back on the main page with the timeline fetched.</summary>
        static PhoneRun SignedIn()
        {
            var run = Started();
            SignIn(run, "secret");
            // After the sign-in page closes, the main page needs about a second to fetch the
            // timeline.
            run.Do("back", "wait 1.2");
            return run;
        }

        /// <summary>The timeline's rows: nick|time|text.</summary>
        static string[] Timeline(string screen)
        {
            var at = screen.IndexOf("ListBox Twitter_ListBox");
            if (at < 0) return new string[0];
            // The rows are cut from the list's start to the memo title that follows it in the
            // dump.
            var list = screen.Substring(at, screen.IndexOf("Main_Memo_Title_TextBox") - at);
            // Each row is an index line followed by three TextBlocks, joined as "bobby|5 minutes
            // ago|Hello …".
            return Regex.Matches(list, @"\[\d+\]\n\s+TextBlock ""([^""]*)""\n\s+TextBlock ""([^""]*)""\n\s+TextBlock ""([^""]*)""")
                .Select(m => m.Groups[1].Value + "|" + m.Groups[2].Value + "|" + m.Groups[3].Value).ToArray();
        }

        /// <summary>
        /// An empty string when the text box isn't in the dump, since a failed match's group value
        /// is empty.
        /// </summary>
        static string Box(string screen) { return Regex.Match(screen, @"TextBox VtT_RecogResult_TextBox \[([^\]]*)\]").Groups[1].Value; }

        [Fact]
        public void WrongPasswordGetsTheBadCredentialsMessageTheRightOneSignsInAndSignOutForgetsIt()
        {
            using var run = Started();
            var screen = SignIn(run, "wrong");
            // A wrong password gives a message on the sign-in page itself, not a popup.
            Assert.Contains("SaveAcc_InfoTextBox \"Make sure your user name and password are right.\"", screen);
            Assert.DoesNotContain("message:", screen);
            Assert.Contains("Twitter_Acc \"me\"", run.Do("type VtT_SNS_SignIn_Password secret", "appbar sign in", "wait 1.1"));
            // the password is kept encrypted, not as it was typed
            Assert.DoesNotContain("secret", File.ReadAllText(Directory.GetFiles(run.Folder, "Twitter_Pass", SearchOption.AllDirectories).Single()));
            Assert.Single(Timeline(run.Do("back", "wait 1.2")));
            run.Do("tap Settings", "tap VtT_Setting_TW_Btn", "appbar sign out");
            // Signing out clears the account shown in settings, and the main page then offers the
            // no-account button with no timeline.
            Assert.Contains("Twitter_Acc \"No account\"", run.Do("back"));
            screen = run.Do("back", "wait 1.2");
            Assert.Contains("VtT_Main_Twitter_NoAccount_Btn", screen);
            Assert.DoesNotContain("MainWP7Progress", screen);
            Assert.Empty(Timeline(screen));
        }

        [Fact]
        public void TweetByVoiceAsksToSignInFirstThenPostsWhatWasSaidButNotOver140Characters()
        {
            using var run = Started();
            var screen = run.Do("tap VtT_Main_TW_Btn");
            // Without an account the tweet button asks to sign in; the sign-in path here then
            // waits for both the poll and the timeline.
            Assert.Contains("VtT_PopUp_TextBox \"Your Twitter account is not set up. Sign in now?\"", screen);
            Assert.Contains("VtT_PopUp_SignInCancel_Btn (Cancel)", screen);
            run.Do("tap VtT_PopUp_SignIn_Btn", "type VtT_SNS_SignIn_UserName me", "type VtT_SNS_SignIn_Password secret", "appbar sign in", "wait 1.1", "wait 1.2");
            // tap, then speak: the recording listens and ends by itself after the speech
            var text = Box(run.Do("tap VtT_Main_TW_Btn", Say("hello_world"), "wait 0.1"));
            Assert.NotEmpty(text);
            // 141 characters is one over the limit, so nothing is posted and only the seeded post
            // stays in the file.
            screen = run.Do("type VtT_RecogResult_TextBox " + new string('x', 141), "appbar post");
            Assert.Contains("message: The text is too long for Twitter.", screen);
            Assert.Single(Posts(run));
            run.Do("type VtT_RecogResult_TextBox " + text, "appbar post", "wait 1.2");
            Assert.StartsWith("== MainPage ==", run.Screen);
            // The new post is by user 1001, answers nothing and holds the recognised text.
            Assert.Equal(new[] { "1001", "", text }, Last(run));
        }

        [Fact]
        public void TimelineShowsNickTimeAndTextAndTheCachedRowsOnTheNextStartBeforeTheRefresh()
        {
            using var run = SignedIn();
            var bob = "bobby|5 minutes ago|" + BobSays;
            Assert.Equal(new[] { bob }, Timeline(run.Screen));
            run.Do("quit");
            File.AppendAllLines(run.SocialFile, new[] { Post(2, "1002", Now, "Second one") });
            // The first dump, 0.1 s after start, shows only the cached row. After the refresh the
            // newer post heads the list.
            run.Start(App);
            Assert.Equal(new[] { bob }, Timeline(run.Do("wait 0.1")));
            // Removing the middle field compares the rows without their times: "bobby|x|Second
            // one" becomes "bobby|Second one".
            Assert.Equal(new[] { "bobby|Second one", "bobby|" + BobSays }, Timeline(run.Do("wait 1.2")).Select(r => Regex.Replace(r, @"\|[^|]*\|", "|")));
        }

        [Fact]
        public void HoldingTheTimelineHeaderOffersRefreshWhichShowsNewPosts()
        {
            using var run = SignedIn();
            File.AppendAllLines(run.SocialFile, new[] { Post(2, "1002", Now, "Fresh news") });
            // Holding the header shows a refresh item, and selecting it fetches the new post.
            Assert.Contains("TextBlock tbRefresh \"refresh\"", run.Do("hold Main_TB_Title_TextBox"));
            var rows = Timeline(run.Do("select VtT_Main_TB_Refresh 0", "wait 1.2"));
            Assert.Equal(2, rows.Length);
            Assert.EndsWith("|Fresh news", rows[0]);
            // a dictation that found no connection leaves later refreshes working
            File.AppendAllLines(run.SocialFile, new[] { Post(3, "1002", Now, "Later news") });
            // A dictation runs while offline, then the network returns; the next refresh must
            // still load all three posts and leave no progress bar.
            run.Do("network none", Say("hello_world"), "tap Messaging", "wait 0.1", "network wifi");
            var screen = run.Do("hold Main_TB_Title_TextBox", "select VtT_Main_TB_Refresh 0", "wait 1.2");
            Assert.Equal(3, Timeline(screen).Length);
            Assert.DoesNotContain("MainWP7Progress", screen);
        }

        [Fact]
        public void TweetPageShowsRealNameNickTimeTextAndLinksOfATextWithHashAndAmpersand()
        {
            using var run = SignedIn();
            var screen = run.Do("select Twitter_ListBox 0");
            var list = screen.Substring(screen.IndexOf("ListBox TwitterComment_ListBox"));
            var shown = Regex.Matches(list, @"TextBlock ""([^""]+)""").Select(m => m.Groups[1].Value);
            // The tweet page shows the post's time in en-US general short format, in local time.
            var time = DateTimeOffset.FromUnixTimeSeconds(BobsTime).LocalDateTime.ToString("g", new CultureInfo("en-US"));
            Assert.Equal(new[] { "Bob Jones", "bobby", time, BobSays, "Links", "http://example.com/a?b=1" }, shown);
        }

        [Fact]
        public void VoiceReplyStartsWithTheNickAndIsStoredAsAnAnswerToTheTweet()
        {
            using var run = SignedIn();
            // Back while the reply listens cancels it and gives the buttons back
            Assert.Contains("appbar: [reply] [retweet]\n", run.Do("select Twitter_ListBox 0", "appbar reply", "back"));
            var text = Box(run.Do("appbar reply", Say("hello_world"), "wait 0.1"));
            Assert.StartsWith("@bobby ", text);
            Assert.True(text.Length > "@bobby ".Length);
            Assert.StartsWith("== VtT_TwitterCommentPage ==", run.Do("appbar post", "wait 1.2"));
            // A reply records the answered post's id, "1".
            Assert.Equal(new[] { "1001", "1", text }, Last(run));
        }

        [Fact]
        public void RetweetPostsRtNickAndTheText()
        {
            using var run = SignedIn();
            var text = Box(run.Do("select Twitter_ListBox 0", "appbar retweet"));
            // A retweet is the author's nick after "RT @" followed by the original text.
            Assert.Equal("RT @bobby " + BobSays, text);
            run.Do("appbar post", "wait 1.2");
            Assert.Equal(new[] { "1001", "", text }, Last(run));
        }

        [Fact]
        public void SharedMemoOpensTheSignInWhenSignedOutAndIsPostedOnReturnOrAtOnceWhenSignedIn()
        {
            using var run = Started();
            run.Do("select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox call me", "appbar share");
            Assert.StartsWith("== VtT_SNS_SignIn_Page ==", run.Do("tap VtT_SharePage_TW_Btn"));
            var screen = run.Do("type VtT_SNS_SignIn_UserName me", "type VtT_SNS_SignIn_Password secret", "appbar sign in", "wait 1.1");
            // While the shared memo is posted, the main page's app bar buttons are all turned off.
            Assert.Contains("appbar: [Speak (off)] [share (off)] [delete (off)] [save (off)]\n", screen);
            Assert.StartsWith("== MainPage ==", run.Do("wait 1.2"));
            Assert.Equal("call me", Last(run)[2]);
            // Once signed in, sharing posts at once and returns to the main page.
            run.Do("wait 1.2", "select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox see you", "appbar share", "tap VtT_SharePage_TW_Btn", "wait 1.2");
            Assert.StartsWith("== MainPage ==", run.Screen);
            Assert.Equal("see you", Last(run)[2]);
        }

        [Fact]
        public void WithTheNetworkOffSignInAndPostingShowTheConnectionErrorAndThePageStaysUsable()
        {
            using var run = Started();
            const string NoConnection = "message: No connection.\nYou need a network connection.";
            run.Do("network none");
            var screen = SignIn(run, "secret");
            Assert.Contains(NoConnection, screen);
            // Offline, the sign-in fails with the connection message and the sign-in button stays
            // usable.
            Assert.Contains("appbar: [Sign in]\n", screen);
            Assert.DoesNotContain("PostingMsgPopUp", screen);
            run.Do("network wifi", "appbar sign in", "wait 1.1", "back", "wait 1.2");
            run.Do("select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox hi there", "network none", "appbar share");
            screen = run.Do("tap VtT_SharePage_TW_Btn", "wait 1.2");
            Assert.Contains(NoConnection, screen);
            Assert.Contains("appbar: [Speak] [share] [delete]", screen);
            // A share that fails offline posts nothing and gives the memo buttons back.
            Assert.Single(Posts(run));
            run.Do("network wifi", "appbar share", "tap VtT_SharePage_TW_Btn", "wait 1.2");
            Assert.Equal("hi there", Last(run)[2]);
        }

        [Fact]
        public void TwitterTakesExactly140Characters()
        {
            using var run = SignedIn();
            run.Do("select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox " + new string('y', 141), "appbar share");
            Assert.Contains("message: The text is too long for Twitter.", run.Do("tap VtT_SharePage_TW_Btn"));
            run.Do("back", "type VtT_RecogResult_TextBox " + new string('y', 140), "appbar share", "tap VtT_SharePage_TW_Btn", "wait 1.2");
            // Exactly 140 characters is accepted, while 141 was refused above.
            Assert.Equal(new string('y', 140), Last(run)[2]);
        }

        [Fact]
        public void PostingWithASessionTheServiceNoLongerKnowsFails()
        {
            using var run = SignedIn();
            // Removing the session lines leaves the app with a session the file no longer has, so
            // sharing gets the account error and posts nothing.
            File.WriteAllLines(run.SocialFile, File.ReadAllLines(run.SocialFile).Where(l => !l.StartsWith("session\t")));
            run.Do("select VtT_Memo_ListBox 0", "type VtT_RecogResult_TextBox lost", "appbar share");
            Assert.Contains("message: Can't access the account. Please try again.", run.Do("tap VtT_SharePage_TW_Btn", "wait 1.2"));
            Assert.Single(Posts(run));
        }
    }
}
