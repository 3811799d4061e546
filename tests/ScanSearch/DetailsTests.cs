/*
 * Drives the ScanSearchWP7 app through scripted commands such as taps, typing, GPS fixes, app-bar
 * items and quits, then checks the screen text those commands return, the visual tree, and the
 * files the app writes to its data folder and social network file. Most tests start from
 * Seattle(), which writes two accounts to the social file and waits until a GPS fix has replaced
 * the old places with radar points. Restart starts a new device on the same folder and social
 * file, so anything checked after it must have been saved. Small helpers search the visual tree
 * for the map, read its center, count radar points and gather post lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls.Maps;
using StandIn.Phone;
using Xunit;

namespace Tests.ScanSearch
{
    /// <summary>Settings, accounts, the location set by hand, a place's detail, favourites and history, and sharing, on a US LG phone in Seattle.</summary>
    public class DetailsTests
    {
        /// <summary>
        /// Restart and the update test pass this as the device value, so a restarted app is started
        /// with the same setting each time.
        /// </summary>
        const string US = "310-410";
        /// <summary>
        /// Tab-separated account lines, one per network. After the network name come the user name
        /// and password that the sign-in tests type, then a numeric id that reappears in the posted
        /// lines (1001 for twitter, 2001 for facebook).
        /// </summary>
        const string Accounts = "account\ttwitter\tme\tsecret\t1001\tMy Name\tmynick\thttp://example.com/me.png\n"
            + "account\tfacebook\tfb\tpw\t2001\tFb Name\tfbnick\thttp://example.com/fb.png\n";

        /// <summary>A first start with location allowed, a fix in downtown Seattle and its restaurants loaded.</summary>
        static PhoneRun Seattle()
        {
            var run = ScanSearchTests.Allowed();
            // WriteAllText overwrites the file, so it holds exactly these two accounts and no post
            // lines until a test posts.
            File.WriteAllText(run.SocialFile, Accounts);
            run.Do("gps 47.6062 -122.3321");
            run.Until("SearchingMessageView"); // the fix starts a new search, which replaces the places shown before it
            // Waiting for the searching view to appear before this step keeps the check from
            // passing on radar points left over from before the fix. Only when that view is gone
            // again and points are shown are the new places on screen.
            run.Until(s => s.Contains("radarPoint") && !s.Contains("SearchingMessageView"));
            return run;
        }

        /// <summary>The address typed into the calibration page's search, and its answer awaited.</summary>
        static void SearchAddress(PhoneRun run, string address)
        {
            // The address is typed and sent with enter. The wait then lasts until the progress bar
            // leaves the screen, so a following At reads the map after the geocoder has answered.
            run.Do("type addressTextBox " + address, "enter addressTextBox");
            run.Until(s => !s.Contains("loadingProgressBar"));
        }

        /// <summary>The calibration page, once its map is shown.</summary>
        static string Calibration(PhoneRun run)
        {
            run.Do("tap calibrationButton");
            // Both conditions are needed: the Map must already be in the visual tree and loading
            // must be over. Otherwise MapOf could return null or At could read the old center.
            return run.Until(s => MapOf(run) != null && !s.Contains("loadingProgressBar"));
        }

        /// <summary>The detail page of Canlis, from its summary in the land view.</summary>
        static string Canlis(PhoneRun run) { return run.Do("tilt 0 0 -1", "tap Canlis", "tap summaryCard"); }

        /// <summary>The next start of the app with the same storage and social network file.</summary>
        static string Restart(PhoneRun run)
        {
            run.Do("quit");
            // A new device on the same data folder and social file, so settings, lists and saved
            // accounts can only come from what the earlier run stored. No web data is passed here.
            run.Phone = PhoneDevice.Start("ScanSearchWP7", new PhoneOptions { DataFolder = run.Folder, LG = US, SocialFile = run.SocialFile });
            // Stores the first screen in run.Screen, so later checks of Screen look at the
            // restarted app and not at the one that quit.
            return run.Screen = run.Phone.Do("wait 0");
        }

        /// <summary>
        /// Depth-first search of the visual tree. It returns e itself when it is a T that matches,
        /// otherwise the first match among its children in child order, or null when there is none.
        /// </summary>
        static T Find<T>(DependencyObject e, Func<T, bool> match) where T : class
        {
            if (e is T t && match(t)) return t;
            // Because Select is lazy and FirstOrDefault stops at the first non-null result,
            // sibling subtrees after a match are never searched.
            return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(e)).Select(i => Find(VisualTreeHelper.GetChild(e, i), match)).FirstOrDefault(c => c != null);
        }

        /// <summary>The map on the screen: the calibration page's or the map page's.</summary>
        static Map MapOf(PhoneRun run) { return Find<Map>(run.Phone.Page, m => true); }

        /// <summary>
        /// Compares the map center to four decimal places, the precision of the coordinates the
        /// tests pass.
        /// </summary>
        static void At(Map map, double latitude, double longitude)
        {
            Assert.Equal(latitude, map.Center.Latitude, 4);
            Assert.Equal(longitude, map.Center.Longitude, 4);
        }

        /// <summary>
        /// One line per radar point ellipse, which is one point per place shown. The hand-set
        /// location test relies on this count going from 8 to 9.
        /// </summary>
        static int RadarPoints(string screen) { return screen.Split('\n').Count(l => l.Contains("Ellipse radarPoint")); }

        /// <summary>
        /// Joins the post lines from the social file, each ending with a newline. An empty string
        /// therefore means nothing was posted, and a single post matches a pattern ending in one
        /// newline.
        /// </summary>
        static string Posts(PhoneRun run) { return string.Concat(File.ReadAllLines(run.SocialFile).Where(l => l.StartsWith("post")).Select(l => l + "\n")); }

        /// <summary>
        /// The share text expected for the place opened by Canlis(). It is the body of the SMS and
        /// email tasks and the text already filled in for a post.
        /// </summary>
        const string Place = "Canlis - 2576 Aurora Ave N, Seattle, WA 98109 ((206) 283-3313)";

        [Fact]
        public void TheSettingsAreShownChangedAppliedAndLinkOut()
        {
            using var run = Seattle();
            var panel = run.Do("appbar Settings");
            // Default values: the distance unit is Mile and the range is 3.0 miles.
            foreach (var text in new[] { "Information source", "\"Bing ", "Distance unit", "\"Mile ", "Search range", "\"3.0 miles ", "Sky view temperature", "\"Fahrenheit ", "Twitter", "About", "Report bugs" })
                Assert.Contains(text, panel);
            Assert.DoesNotContain("Update now", panel);
            // Changing the unit rewrites the range inside the settings list before leaving it: 3
            // miles × 1.609 ≈ 4.83 km, shown as 4.8 km.
            Assert.Contains("TextBlock \"4.8 km ", run.Do("tap Distance unit", "tap Meter", "back"));
            run.Do("back");
            // The main page's distance text follows the new unit as well.
            Assert.Contains("TextBlock distanceTextBlock \"4.8 km\"", run.Screen);

            Assert.Contains("TextBlock versionString \"Ver 1.2(1002)\"", run.Do("appbar Settings", "tap About"));
            // Links that leave the app show up as task lines in the returned screen.
            Assert.Contains("task: browser http://www.product-site.example/wp7/?lang=en-US", run.Do("tap introLink"));
            Assert.Contains("task: email to bugs@support.example subject: [WP7BUG] ", run.Do("tap Report bugs"));
        }

        [Fact]
        public void UpdateNowIsOfferedOnlyWithANewerVersionAndOpensTheMarketplace()
        {
            // A fresh folder under the temp directory is used as the app's web data. The finally
            // block deletes it even when an assertion fails.
            var web = Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(web);
            File.WriteAllText(Path.Combine(web, "update.xml"), "<update><wp7><fullVersion>1.2.0.0</fullVersion><streetOnly>1.2.0.0</streetOnly></wp7></update>");
            using var run = ScanSearchTests.Allowed();
            try
            {
                // The first start gets no web data and offers no update. Only the restart that is
                // given this folder shows the entry, so this file is what makes it appear.
                Assert.DoesNotContain("Update now", run.Do("appbar Settings"));
                run.Do("quit");
                run.Phone = PhoneDevice.Start("ScanSearchWP7", new PhoneOptions { DataFolder = run.Folder, LG = US, WebData = web });
                run.Screen = run.Phone.Do("wait 0");
                // Waits for a marketplace task to be reported after the restart before opening the
                // settings.
                run.Until("task: marketplace");
                Assert.Contains("TextBlock \"Update now ", run.Do("appbar Settings"));
                Assert.Contains("task: marketplace hub applications", run.Do("tap Update now"));
            }
            finally { Directory.Delete(web, true); }
        }

        [Fact]
        public void TheSettingsComeBackAfterARestart()
        {
            using var run = Seattle();
            // The slider drag only has to move the range away from its default. The new value is
            // read back from the screen below rather than computed.
            run.Do("appbar Settings", "tap Information source", "tap Google", "back", "tap Distance unit", "tap Meter", "back",
                "tap Sky view temperature", "tap Celsius", "back", "tap Search range", "drag rangeSlider -100 0", "back");
            // The comparison starts at the settings list, leaving the page header out of it.
            var before = run.Screen.Substring(run.Screen.IndexOf("settingsList"));
            // Takes the first quoted km value in the list. It must differ from 4.8 km, which
            // proves the drag changed the range.
            var range = System.Text.RegularExpressions.Regex.Match(before, "\"([0-9.]+ km) ").Groups[1].Value;
            Assert.NotEqual("4.8 km", range);
            foreach (var text in new[] { "\"Google ", "\"Meter ", "\"Celsius " }) Assert.Contains(text, before);
            Restart(run);
            // After the restart the main page shows the same range, so both the range and the unit
            // were stored.
            Assert.Contains("TextBlock distanceTextBlock \"" + range + "\"", run.Screen);
            var panel = run.Do("appbar Settings");
            Assert.Equal(before, panel.Substring(panel.IndexOf("settingsList")));
        }

        [Fact]
        public void TheTwitterIdSignsInRefusesAWrongPasswordAndSavesTheRightOne()
        {
            using var run = Seattle();
            Assert.StartsWith("== SNSSignPage ==", run.Do("appbar Settings", "tap Set up ID"));
            Assert.Contains("TextBlock siteTitle \"Twitter\"", run.Screen);
            // A wrong password keeps the sign-in page open and shows a failure message. The right
            // password then returns to MainPage with the user name shown.
            run.Do("type usernameBox me", "type passwordBox wrong", "tap signInButton");
            Assert.Contains("message: Login failed. Check your ID and password.", run.Until("message:"));
            Assert.Contains("== SNSSignPage ==", run.Screen);
            run.Do("type passwordBox secret", "tap signInButton");
            Assert.Contains("message: Your information is saved.", run.Until("message:"));
            Assert.Contains("== MainPage ==", run.Screen);
            Assert.Contains("TextBlock \"me ", run.Screen);

            var settings = File.ReadAllText(Path.Combine(run.Folder, "ApplicationSettings.xml"));
            // The password is stored as a byte array, and its plain text appears nowhere in the
            // settings file.
            Assert.Contains("key=\"TwitterPassword\" type=\"System.Byte[]", settings);
            Assert.DoesNotContain("secret", settings);
            Restart(run);
            Assert.Contains("TextBlock \"me ", run.Do("appbar Settings"));
        }

        [Fact]
        public void ALocationSetByHandIsFoundByAddressAndFollowedByTheStatusBarAndThePlaces()
        {
            using var run = Seattle();
            // Eight places lie within range of the first fix.
            Assert.Equal(8, RadarPoints(run.Screen));
            Assert.StartsWith("== CalibrationLocationPage ==", Calibration(run));
            // The calibration map opens centred on the current GPS fix and then moves to the
            // geocoded address.
            At(MapOf(run), 47.6062, -122.3321);
            SearchAddress(run, "400 Broad St");
            At(MapOf(run), 47.6205, -122.3493);
            Assert.Contains("appbar: [Done] [Road view]", run.Do("appbar Aerial view"));
            // Aerial view sets an AerialMode on the map, and the app bar then offers Road view in
            // its place.
            Assert.IsType<AerialMode>(MapOf(run).Mode);
            run.Do("appbar Done");
            Assert.Contains("TextBlock addressText \"400 Broad St, Seattle, WA 98109\"", run.Until("400 Broad St"));
            // Paseo, 4.2 km north of 400 Broad St, is within the 3 miles from there but not from downtown.
            Assert.Equal(9, RadarPoints(run.Until(s => RadarPoints(s) == 9)));
        }

        [Fact]
        public void TheLocationSetByHandStaysThroughGPSFixesAndLeavingTheApp()
        {
            using var run = Seattle();
            Calibration(run);
            SearchAddress(run, "400 Broad St");
            run.Do("appbar Done");
            run.Until("400 Broad St");
            // A new GPS fix at the old spot does not replace the hand-set address, not even half a
            // second later.
            Assert.Contains("400 Broad St", run.Do("gps 47.6062 -122.3321", "wait 0.5"));
            // Opening the email task and coming back does not restore the GPS location either.
            run.Do("appbar Settings", "tap Report bugs", "back", "wait 0.5");
            Assert.Contains("TextBlock addressText \"400 Broad St, Seattle, WA 98109\"", run.Screen);
            Calibration(run);
            // Calibration reopens at the hand-set point, not at the fix.
            At(MapOf(run), 47.6205, -122.3493);
        }

        [Fact]
        public void TheAddressSearchAsksTheGeocoderOfTheInformationSource()
        {
            using var run = Seattle();
            run.Do("appbar Settings", "tap Information source", "tap Google", "back", "back");
            Calibration(run);
            SearchAddress(run, "85 Pike St");
            At(MapOf(run), 47.6090, -122.3404);
            SearchAddress(run, "1 Nowhere Rd");
            // An address the geocoder cannot find leaves the map where the previous search put it.
            At(MapOf(run), 47.6090, -122.3404);
            run.Do("back", "appbar Settings", "tap Information source", "tap Bing", "back", "back");
            Calibration(run);
            SearchAddress(run, "Place Charles de Gaulle");
            // After switching back to Bing, the next search is answered by that source's geocoder.
            At(MapOf(run), 48.8738, 2.2950);
        }

        [Fact]
        public void APlacesDetailOpensItsMapCallsSearchesMarksAndListsTheNearbyPlaces()
        {
            using var run = Seattle();
            var detail = Canlis(run);
            Assert.Contains("TextBlock addressText \"2576 Aurora Ave N, Seattle, WA 98109\"", detail);
            Assert.StartsWith("== MapViewer ==", run.Do("tap Map"));
            var map = MapOf(run);
            At(map, 47.6430, -122.3468);
            // Two pushpins in this order: the user's location first, at the fix's latitude, then
            // the place.
            Assert.Equal(new[] { "My location", "Canlis" }, map.Children.OfType<Pushpin>().Select(p => (string)p.Content));
            Assert.Equal(47.6062, map.Children.OfType<Pushpin>().First().Location.Latitude, 4);
            run.Do("back");
            Assert.Contains("task: phone call (206) 283-3313 (Canlis)", run.Do("tap telephoneText"));
            Assert.Contains("task: browser http://m.bing.com/CommonPage.aspx?Q=Canlis&d=&dl=&pq=&a=results&MID=1", run.Do("tap Bing"));
            // Each search link opens a browser with the place name in the query.
            Assert.Contains("task: browser http://www.google.com/m?q=Canlis", run.Do("tap Google"));
            Assert.Contains("[Remove from favorites]", run.Do("tap addToFavoriteButton"));
            // The favourite button toggles, and its label names the opposite action after each
            // tap.
            Assert.Contains("[Add to favorites]", run.Do("tap addToFavoriteButton"));

            var nearby = run.Do("tap Nearby");
            // Rows are lines starting with a bracket. Seven is the eight places minus the one that
            // is open, which the next check shows is left out of the list.
            Assert.Equal(7, nearby.Split('\n').Count(l => l.TrimStart().StartsWith("[")));
            Assert.DoesNotContain("\"Canlis\"", nearby.Substring(nearby.IndexOf("nearbyList")));
            Assert.Contains("TextBlock titleText \"Purple Café and Wine Bar\"", run.Do("tap Purple Café and Wine Bar"));
            // A non-ASCII name is sent as UTF-8 percent escapes, with spaces as plus signs.
            Assert.Contains("task: browser http://m.bing.com/CommonPage.aspx?Q=Purple+Caf%C3%A9+and+Wine+Bar&", run.Do("tap Bing"));
        }

        [Fact]
        public void FavouritesAndHistoryListTheViewedPlacesAndDeleteTheCheckedOnes()
        {
            using var run = Seattle();
            Canlis(run);
            run.Do("tap Nearby", "tap Wild Ginger", "tap addToFavoriteButton");
            var favourites = run.Do("appbar Favorites");
            Assert.StartsWith("== FavoriteView ==", favourites);
            Assert.Contains("TextBlock \"Wild Ginger\"", favourites);
            // Only the place added to favourites is listed there, because viewing a place alone
            // does not add it.
            Assert.DoesNotContain("\"Canlis\"", favourites);
            var history = run.Do("tap History");
            // History lists the place viewed later above the earlier one.
            Assert.True(history.IndexOf("\"Wild Ginger\"") < history.IndexOf("\"Canlis\""));
            Assert.Contains("TextBlock addressText \"2576 Aurora Ave N, Seattle, WA 98109\"", run.Do("tap Canlis"));

            run.Do("back", "tap Favorites", "check favoriteList 0");
            // Deleting the only checked favourite leaves the empty message, while history still
            // has the place.
            Assert.Contains("TextBlock emptyFavoritesString", run.Do("appbar Delete"));
            Assert.Contains("\"Wild Ginger\"", run.Do("tap History"));
            // Row 1 is checked twice, which unchecks it, so only row 0 is deleted.
            run.Do("tap Wild Ginger", "tap addToFavoriteButton", "back", "check allList 0", "check allList 1", "check allList 1");
            var left = run.Do("appbar Delete");
            Assert.DoesNotContain("\"Wild Ginger\"", left);
            Assert.Contains("\"Canlis\"", left);
            Assert.Contains("TextBlock emptyFavoritesString", run.Do("tap Favorites"));
        }

        [Fact]
        public void TheListsKeepEachPlaceOnceNewestFirstAcrossRestarts()
        {
            using var run = Seattle();
            Canlis(run);
            // The second nearby place is viewed twice, and the first nearby place is viewed
            // between those two views and made a favourite.
            run.Do("tap Nearby", "tap Wild Ginger", "back", "tap Purple Café and Wine Bar", "tap addToFavoriteButton", "back", "tap Wild Ginger");
            Restart(run);
            Assert.Contains("\"Purple Café and Wine Bar\"", run.Do("appbar Favorites"));
            var history = run.Do("tap History");
            var at = new[] { "Purple Café and Wine Bar", "Wild Ginger", "Canlis" }.Select(t => history.IndexOf("TextBlock \"" + t + "\"")).ToArray();
            // 0 < at[0] also proves the first title was found, since IndexOf returns -1 when the
            // text is missing.
            Assert.True(0 < at[0] && at[0] < at[1] && at[1] < at[2]);
            // Three rows: the place viewed twice is listed only once.
            Assert.Equal(3, history.Split('\n').Count(l => l.TrimStart().StartsWith("[")));
        }

        [Fact]
        public void AFullHistoryDropsItsOldestPlaceForANewOne()
        {
            using var run = ScanSearchTests.Allowed();
            run.Do("quit");
            // Locates the folder that holds permanentsettings.dat anywhere under the data folder.
            // Single fails unless exactly one such file exists.
            var folder = Path.GetDirectoryName(Directory.GetFiles(run.Folder, "permanentsettings.dat", SearchOption.AllDirectories).Single());
            // 201 places seen a day apart, in the order they were added: the oldest first.
            var items = string.Concat(Enumerable.Range(1, 201).Select(i => FormattableString.Invariant(
                $"<MyListItem><Date>{new DateTime(2020, 1, 1).AddDays(i):s}</Date><ImagePath/><IsFavorite>false</IsFavorite><MyListId>{i}</MyListId><ObjectType>STREET</ObjectType><Title>Place {i}</Title></MyListItem>")));
            // The list is written while the app is stopped, with LastIndex matching the 201
            // entries.
            File.WriteAllText(Path.Combine(folder, "mylist.dat"), "<MyListManager xmlns=\"http://schemas.datacontract.org/2004/07/ScanSearchWP7.DataModel\">"
                + "<LastIndex>201</LastIndex><MyListItems>" + items + "</MyListItems></MyListManager>");
            Restart(run);
            run.Do("gps 47.6062 -122.3321");
            run.Until("SearchingMessageView"); // the fix starts a new search, which replaces the places shown before it
            run.Until(s => s.Contains("radarPoint") && !s.Contains("SearchingMessageView"));
            Canlis(run);
            var history = run.Do("appbar Favorites", "tap History");
            foreach (var title in new[] { "Canlis", "Place 201", "Place 2" }) Assert.Contains("TextBlock \"" + title + "\"", history);
            // Viewing one more place drops entry 1, the oldest, and keeps entries 2 to 201 along
            // with the new place.
            Assert.DoesNotContain("TextBlock \"Place 1\"", history);

            // A list file cut short reads as an empty list.
            run.Do("quit");
            // The text ends inside LastIndex, so it is not well-formed XML.
            File.WriteAllText(Path.Combine(folder, "mylist.dat"), "<MyListManager xmlns=\"http://schemas.datacontract.org/2004/07/ScanSearchWP7.DataModel\"><LastIndex>2");
            Restart(run);
            Assert.Contains("TextBlock emptyHistoryString", run.Do("appbar Favorites", "tap History"));
        }

        [Fact]
        public void APlaceIsSharedBySmsEmailOrAPostAfterSigningIn()
        {
            using var run = Seattle();
            Canlis(run);
            Assert.StartsWith("== ShareListPage ==", run.Do("appbar Share"));
            // The SMS and email tasks have an empty recipient, so two spaces follow "to", and
            // carry the share text as body.
            Assert.Contains("task: sms to  body: " + Place, run.Do("tap messagingButton"));
            Assert.Contains("task: email to  body: " + Place, run.Do("tap emailButton"));
            // With no saved account, Twitter leads to sign-in first and then to the posting page
            // with the share text filled in.
            Assert.StartsWith("== SNSSignPage ==", run.Do("tap twitterButton"));
            run.Do("type usernameBox me", "type passwordBox secret", "tap signInButton");
            Assert.Contains("== SNSPostingPage ==", run.Until("SNSPostingPage"));
            Assert.Contains("TextBox messageBox [" + Place + "]", run.Screen);
            run.Do("tap sendButton");
            Assert.Contains("message: Successfully posted.", run.Until("message:"));
            Assert.Contains("== ShareListPage ==", run.Screen);
            // Exactly one post line: the number 1, the network, the account id from the social
            // file, a number, an empty field, and the text.
            Assert.Matches("^post\t1\ttwitter\t1001\t[0-9]+\t\t" + System.Text.RegularExpressions.Regex.Escape(Place) + "\n$", Posts(run));
        }

        [Fact]
        public void APostGoesToTheSavedAccountAndFailsWithoutTheNetwork()
        {
            using var run = Seattle();
            Canlis(run);
            run.Do("appbar Share", "tap facebookButton", "type usernameBox fb", "type passwordBox pw", "tap signInButton");
            run.Until("SNSPostingPage");
            Restart(run);
            run.Do("gps 47.6062 -122.3321");
            run.Until("SearchingMessageView"); // the fix starts a new search, which replaces the places shown before it
            run.Until(s => s.Contains("radarPoint") && !s.Contains("SearchingMessageView"));
            Canlis(run);
            // After the restart, Facebook goes straight to the posting page, so the account saved
            // by the earlier sign-in was kept.
            Assert.StartsWith("== SNSPostingPage ==", run.Do("appbar Share", "tap facebookButton"));
            run.Do("type messageBox Dinner at Canlis", "network none", "tap sendButton");
            Assert.Contains("message: Login failed. Check your ID and password.", run.Until("message:"));
            // With the network set to none, sending fails with the login message and no post line
            // is written. Sending again on wifi succeeds.
            Assert.Equal("", Posts(run));
            run.Do("network wifi", "tap sendButton");
            Assert.Contains("message: Successfully posted.", run.Until("message:"));
            Assert.Matches("^post\t1\tfacebook\t2001\t[0-9]+\t\tDinner at Canlis\n$", Posts(run));
        }
    }
}
