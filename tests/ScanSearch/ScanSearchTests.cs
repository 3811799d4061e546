/*
 * Tests the phone-maker check, the network-based settings, the location consent page, the status
 * bar, the view chosen by tilt, the network icon, compass calibration and the back key. Each test
 * drives the app through PhoneRun, which starts it with a network code. The test sends text
 * commands and checks the printed screen dumps, the saved settings file and live page elements.
 * Allowed starts a run and accepts consent; the other file's tests use it too. Restart starts a
 * new device on the same storage folder, so whatever the first start saved is what the second
 * start sees.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using StandIn.Phone;
using Xunit;

namespace Tests.ScanSearch
{
    public class ScanSearchTests
    {
        /// <summary>
        /// The app name that both PhoneRun and PhoneDevice.Start launch.
        /// </summary>
        const string App = "ScanSearchWP7";
        /// <summary>AT&amp;T in the US, and Vodafone in Germany.</summary>
        const string US = "310-410", DE = "262-02";

        /// <summary>A first start on an LG phone, location allowed on the consent page.</summary>
        internal static PhoneRun Allowed(string lg = US)
        {
            // A new run opens on the consent page; tapping Allow leaves it on the main page with
            // location on.
            var run = new PhoneRun(App, lg);
            run.Do("tap Allow");
            return run;
        }

        /// <summary>What the phone printed for all the commands, in order.</summary>
        static string All(PhoneRun run, params string[] commands)
        {
            var sb = new StringBuilder();
            // Each command's printout is appended in order, so one assertion can cover a whole
            // sequence, such as a fix followed by a wait.
            foreach (var c in commands) sb.Append(run.Do(c));
            return sb.ToString();
        }

        static string[] Settings(PhoneRun run)
        {
            // The search is recursive because only the file name is fixed. SingleOrDefault gives
            // null before the app has saved anything and throws if two copies exist.
            var file = Directory.GetFiles(run.Folder, "permanentsettings.dat", SearchOption.AllDirectories).SingleOrDefault();
            return file == null ? null : File.ReadAllLines(file);
        }

        /// <summary>The next start of the app with the same storage, on the phone named (not LG when null).</summary>
        internal static string Restart(PhoneRun run, string lg)
        {
            run.Do("quit");
            // The new device shares the old run's DataFolder. When lg is null, only the
            // configuration saved by the earlier start can let it pass the phone-maker check.
            run.Phone = PhoneDevice.Start(App, new PhoneOptions { DataFolder = run.Folder, LG = lg });
            // "wait 0" prints the first screen without letting time pass. Storing it in run.Screen
            // keeps later checks on run.Screen pointed at the restarted app.
            return run.Screen = run.Phone.Do("wait 0");
        }

        /// <summary>The picture of the network icon beside the mode toolbar.</summary>
        static string NetworkIcon(PhoneRun run)
        {
            var grid = (Grid)run.Phone.Page.FindName("RootGrid");
            // This takes the first Image in RootGrid whose bitmap address contains "icon_" and
            // returns null if none does. Images without a BitmapImage source are skipped by the
            // null checks.
            return grid.Children.OfType<Image>().Select(i => (i.Source as BitmapImage)?.UriSource?.OriginalString).FirstOrDefault(s => s != null && s.Contains("icon_"));
        }

        static string Tilt(PhoneRun run, double degreesFromUpright)
        {
            // Degrees are converted to radians for Math.Cos and Math.Sin.
            var a = degreesFromUpright * Math.PI / 180;
            // The reading is sent as "tilt x y z" with x = -cos and z = sin. For example, -65
            // degrees gives "tilt -0.423 0 -0.906", and 0 gives "tilt -1 0 0". Invariant
            // formatting keeps the decimal point a dot on any culture.
            return run.Do(FormattableString.Invariant($"tilt {-Math.Cos(a):0.###} 0 {Math.Sin(a):0.###}"));
        }

        [Fact]
        public void OnAPhoneThatIsNotLGTheAppSaysSoAndEnds()
        {
            using var run = new PhoneRun(App);
            // Without an lg argument, the app shows the refusal and stops itself.
            Assert.Contains("Sorry, this application only works on LG's phone.", run.Screen);
            Assert.False(run.Phone.Running);
        }

        [Fact]
        public void AUSCarrierGetsTheFullVersionAndItsConfigIsSavedAndUsed()
        {
            using var run = Allowed(US);
            // The whole settings file is compared, so any change in its line order or count fails
            // here.
            Assert.Equal(new[] { "1", "1F", "3", "1", "0", "0", "US", "ATT" }, Settings(run));
            Assert.Contains("FeaturesToolbar", run.Screen);
            Assert.Contains("TextBlock distanceTextBlock \"3.0 miles\"", run.Screen);

            using var de = Allowed(DE);
            // Only the lines after the sixth are checked, because those are the lines that differ
            // between the two networks.
            Assert.Equal(new[] { "DE", "VDF" }, Settings(de).Skip(6));
            Assert.DoesNotContain("FeaturesToolbar", de.Screen);
            Assert.Contains("TextBlock distanceTextBlock \"5.0 km\"", de.Screen);
        }

        [Fact]
        public void TheCarrierIsLookedUpOnlyUntilAKnownOneIsSaved()
        {
            // A US network code without a known operator gets the US rules but is not saved.
            using var unknown = new PhoneRun(App, "310-999");
            // With an unrecognised operator, nothing is saved even before consent.
            Assert.Null(Settings(unknown));
            Assert.Contains("FeaturesToolbar", unknown.Do("tap Allow"));

            using var run = new PhoneRun(App, US);
            // A known network code is saved at start, before the consent page is answered.
            Assert.NotNull(Settings(run));
            run.Do("tap Allow");
            // A null lg would normally end the app; the saved known carrier lets it run.
            var later = Restart(run, null);
            Assert.True(run.Phone.Running);
            Assert.DoesNotContain("only works on LG", later);
            Assert.Contains("FeaturesToolbar", later);
        }

        [Fact]
        public void TheConsentPageAsksOnceAllowed()
        {
            using var run = new PhoneRun(App, US);
            var screen = run.Screen;
            Assert.StartsWith("== SplashPage ==", screen);
            foreach (var text in new[] { "Allow this app to use your location?", "This app uses your location to find places around you.", "Privacy statement", "Allow", "Cancel" })
                Assert.Contains(text, screen);
            // The privacy link hands a browser task to the phone rather than navigating inside the
            // app.
            Assert.Contains("task: browser http://go.microsoft.com/fwlink/?LinkId=158212", run.Do("tap Privacy statement"));
            Assert.StartsWith("== MainPage ==", run.Do("tap Allow"));
            // Allowing consent writes "1" as the first settings line. The restart then skips the
            // consent page because of it.
            Assert.Equal("1", Settings(run)[0]);
            Assert.StartsWith("== MainPage ==", Restart(run, US));
        }

        [Fact]
        public void CancelLeavesLocationOffWithoutAskingAgainInThisRun()
        {
            using var run = new PhoneRun(App, US);
            Assert.StartsWith("== MainPage ==", run.Do("tap Cancel"));
            // The fix is followed by a wait so the app has time to react before the screen is
            // read.
            var screen = All(run, "gps 47.6046 -122.3306", "wait 1");
            Assert.DoesNotContain("SplashPage", screen);
            // The location icon stays hidden, which shows the fix was ignored.
            Assert.DoesNotContain("Image onLocImage", run.Screen);
            // Cancel is not saved, so a new start asks again.
            Assert.StartsWith("== SplashPage ==", Restart(run, US));
        }

        [Fact]
        public void TheStatusBarShowsTheLocationIconAndTheAddressOfTheFix()
        {
            using var run = Allowed();
            Assert.DoesNotContain("Image onLocImage", run.Screen);
            // The location icon and the address appear only after a fix has arrived.
            run.Do("gps 47.6046 -122.3306", "wait 1");
            Assert.Contains("Image onLocImage", run.Screen);
            Assert.Contains("TextBlock addressText \"701 5th Ave, Seattle, WA 98104\"", run.Screen);
            run.Do("gps 48.8584 2.2945", "wait 1");
            Assert.Contains("TextBlock addressText \"5 Avenue Anatole France, 75007 Paris\"", run.Screen);
        }

        [Fact]
        public void AViewIsEnteredPastSixtyDegreesAndLeftWithinFortyFive()
        {
            using var run = Allowed();
            Assert.Contains("FrontView", Tilt(run, -50));
            // -65 is past 60 degrees, so the land view is entered.
            Assert.Contains("LandView", Tilt(run, -65));
            // -50 stays in the land view because leaving needs the tilt to come back within 45
            // degrees.
            Assert.Contains("LandView", Tilt(run, -50));
            Assert.Contains("FrontView", Tilt(run, -40));
            Assert.Contains("FrontView", Tilt(run, 50));
            Assert.Contains("SkyView", Tilt(run, 70));
        }

        [Fact]
        public void TheNetworkIconFollowsTheNetwork()
        {
            using var run = Allowed();
            Assert.Equal("Images/Icon/icon_wifi_on.png", NetworkIcon(run));
            // The short waits let the network change reach the icon before it is read.
            run.Do("network none", "wait 0.2");
            Assert.Equal("Images/Icon/icon_wifi_off.png", NetworkIcon(run));
            run.Do("network cell", "wait 0.2");
            Assert.Equal("Images/Icon/icon_3G.png", NetworkIcon(run));
            run.Do("network wifi", "wait 0.2");
            Assert.Equal("Images/Icon/icon_wifi_on.png", NetworkIcon(run));
        }

        [Fact]
        public void ALowCompassConfidenceAsksForCalibrationInTheFrontAndLandView()
        {
            using var run = Allowed();
            // The second compass number is the confidence; 0 is low enough to ask for calibration.
            Assert.Contains("CompassCalibrationControl", run.Do("compass 90 0", "wait 0.3"));
            Assert.DoesNotContain("CompassCalibrationControl", run.Do("compass 90 2", "wait 0.3"));
            // "tilt 0 0 -1" is what Tilt gives for -90 degrees, which puts the app in the land
            // view.
            run.Do("tilt 0 0 -1");
            Assert.Contains("CompassCalibrationControl", run.Do("compass 90 0", "wait 0.3"));
            // Confidence is raised first so the prompt closes. Then "tilt 0 0 1", which is +90
            // degrees, moves the app to the sky view, where low confidence is not prompted.
            run.Do("compass 90 2", "wait 0.3", "tilt 0 0 1");
            Assert.DoesNotContain("CompassCalibrationControl", run.Do("compass 90 0", "wait 0.3"));
        }

        [Fact]
        public void BackWithNothingOpenEndsTheApp()
        {
            using var run = Allowed();
            // Back on the main page, with no other page open, closes the app.
            Assert.Contains("app closed", run.Do("back"));
            Assert.False(run.Phone.Running);
        }
    }
}
