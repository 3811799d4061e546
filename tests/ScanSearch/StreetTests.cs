/*
 * Drives the ScanSearch street mode through scripted touch, tilt, compass, GPS and network
 * commands, then checks the text dump of the screen. Most tests start from Seattle(), which can
 * swap in their own places file through WebData before the first search and waits for that search
 * to finish. Restaurants builds such a file from names and coordinates, and Loaded, RadarPoints
 * and Front read the results back from the dump. Named and ImageOf search the live visual tree
 * when a value the dump can't show is needed, such as arc sizes or image sources.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StandIn.Phone;
using Xunit;

namespace Tests.ScanSearch
{
    /// <summary>Street mode on a US LG phone in downtown Seattle (the web services' places and weather), and CityVox in Paris.</summary>
    public class StreetTests
    {
        /// <summary>A first start with location allowed, a fix at Seattle's centre and its restaurants loaded.</summary>
        static PhoneRun Seattle(string places = null)
        {
            var run = new PhoneRun("ScanSearchWP7", "310-410");
            // WebData also repoints the web services' data folder, so a run given no places keeps
            // whatever folder is set now.
            if (places != null) WebData(run, "places.txt", places); // before the first search, which Allow starts
            run.Do("tap Allow", "gps 47.6062 -122.3321");
            run.Until("SearchingMessageView"); // the fix starts a new search, which replaces the places shown before it
            // Waiting for the search message first keeps points left over from before the fix from
            // ending the wait early. The second wait also ends on any "message:" line, so a failed
            // search returns instead of waiting forever.
            run.Until(s => (s.Contains("radarPoint") && !s.Contains("SearchingMessageView")) || s.Contains("message:"));
            return run;
        }

        /// <summary>Places as the web services' data file lists them, restaurants near Seattle's centre (47.6062, -122.3321).</summary>
        static string Restaurants(params (string name, double lat, double lon)[] places)
        {
            // Each tuple becomes one newline-ended line. Invariant formatting keeps the decimal
            // point a dot in any culture. The phone number's last two digits are the name's
            // length: "East Place" (10 characters) gives "(206) 555-0110".
            return string.Concat(places.Select(p => FormattableString.Invariant($"{p.lat}|{p.lon}|restaurant|{p.name}|1 Test St|98101|Seattle|WA|(206) 555-01{p.name.Length:00}\n")));
        }

        /// <summary>Web services data files of the run's own that replace the default ones.</summary>
        internal static void WebData(PhoneRun run, string file, string text)
        {
            var folder = Path.Combine(run.Folder, "web");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), text);
            // This sets one shared setting on the web services, not one per run, so it applies to
            // every search that reads it after this call.
            PhoneDevice.WebServer.Services.DataFolder = folder;
        }

        /// <summary>Lets the phone run until the places asked for last are shown.</summary>
        static string Loaded(PhoneRun run) { return run.Until(s => !s.Contains("SearchingMessageView") && RadarPoints(s) > 0); }

        /// <summary>
        /// Each place drawn on the radar is one Ellipse named radarPoint in the dump, so the count
        /// equals the places shown.
        /// </summary>
        static int RadarPoints(string screen) { return Regex.Matches(screen, "Ellipse radarPoint").Count; }

        /// <summary>
        /// The dump line of the title block a front-view cluster shows for a place, quotes
        /// included.
        /// </summary>
        static string Front(string title) { return "TextBlock Title \"" + title + "\""; }

        /// <summary>The element named so in the app's views.</summary>
        static DependencyObject Named(PhoneRun run, string name)
        {
            // Depth-first through the visual tree in child order: an element whose Name matches is
            // returned before its children are searched, and a branch without a match gives null.
            DependencyObject Find(DependencyObject e) => e is FrameworkElement f && f.Name == name ? e
                : Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(e)).Select(i => Find(VisualTreeHelper.GetChild(e, i))).FirstOrDefault(c => c != null);
            // Starts at the phone's current page, so elements of other pages aren't found and the
            // result is null.
            return Find(run.Phone.Page);
        }

        /// <summary>The source of the image named so in the app's views.</summary>
        static string ImageOf(PhoneRun run, string name) { return ((Named(run, name) as Image)?.Source as BitmapImage)?.UriSource?.OriginalString; }

        /// <summary>Picks the information source in the settings panel.</summary>
        static void Source(PhoneRun run, string source)
        {
            // Two backs close the source list and the settings panel, returning to the street
            // view, where the change starts a new search.
            run.Do("appbar Settings", "tap Information source", "tap " + source, "back", "back");
        }

        [Fact]
        public void TheFrontViewShowsThePlacesAheadAndTurnsWithTheCompass()
        {
            using var run = Seattle();
            // The default data gives eight places within the starting range of 3.0 miles.
            Assert.Equal(8, RadarPoints(run.Screen));
            Assert.Contains("TextBlock distanceTextBlock \"3.0 miles\"", run.Screen);
            // In these runs a compass reading of 270 turns the front view to places due north and
            // 90 to places due south, so each heading shows one of the two names and not the
            // other.
            run.Do("compass 270");
            var north = run.Until(Front("Canlis"));
            Assert.Contains(Front("Canlis"), north);
            Assert.DoesNotContain(Front("Il Terrazzo Carmine"), north);
            run.Do("compass 90");
            var south = run.Until(Front("Il Terrazzo Carmine"));
            Assert.Contains(Front("Il Terrazzo Carmine"), south);
            Assert.DoesNotContain(Front("Canlis"), south);
        }

        [Fact]
        public void TheLandViewZoomsPansAndRecentres()
        {
            using var run = Seattle();
            // Gravity along -z lays the phone face up, which shows the land view; the short wait
            // lets it draw.
            var land = run.Do("tilt 0 0 -1", "wait 0.1");
            // The two rings mark half and all of the 3.0 mile range.
            Assert.Contains("TextBlock distance1Left \"1.5 miles\"", land);
            Assert.Contains("TextBlock distance2Left \"3.0 miles\"", land);
            Assert.Equal(2, Regex.Matches(land, "LandClusterControl").Count);
            Assert.Contains("TextBlock countText \"7\"", land);

            // Pinching by 2 halves the distances: the inner ring goes from 1.5 to 0.75 miles,
            // shown rounded as "0.8". The places then split into five clusters instead of two.
            var zoomed = run.Do("pinch bgImage1 2", "wait 0.1");
            Assert.Contains("TextBlock distance1Left \"0.8 miles\"", zoomed);
            Assert.Equal(5, Regex.Matches(zoomed, "LandClusterControl").Count);

            // Panning away from the user shows the recentre button, and tapping it moves the map
            // back and hides the button again.
            Assert.Contains("Image myLocationButton", run.Do("drag bgImage1 0 400", "wait 0.1"));
            Assert.DoesNotContain("Image myLocationButton", run.Do("tap myLocationButton", "wait 0.1"));

            // 1600 px down, the rings that stay below the screen's bottom edge (1360 px beyond it) are not drawn.
            run.Do("drag bgImage1 0 800", "drag bgImage1 0 800", "wait 0.1");
            // The rings are Path arcs in ellipseContainer; their widths say which rings are still
            // drawn after the pan.
            var arcs = ((Canvas)Named(run, "ellipseContainer")).Children.OfType<System.Windows.Shapes.Path>();
            Assert.Equal(new[] { 1500.0, 1650, 1800 }, arcs.Select(p => ((ArcSegment)((PathGeometry)p.Data).Figures[0].Segments[0]).Size.Width));
        }

        [Fact]
        public void ASummaryListsTheClusterAndOpensAPlacesDetail()
        {
            using var run = Seattle();
            // Tapping a place in the land view opens the summary of its cluster, counted from 1 of
            // the cluster's 7 places.
            run.Do("tilt 0 0 -1", "tap Purple Café and Wine Bar");
            Assert.Contains("TextBlock indexText \"1/7\"", run.Screen);
            // Swiping the card 100 px left moves to the cluster's next place.
            var next = run.Do("drag summaryCard -100 0");
            Assert.Contains("TextBlock indexText \"2/7\"", next);
            Assert.Contains("TextBlock telephoneText \"(206) 623-4450\"", next);

            var detail = run.Do("tap summaryCard");
            Assert.StartsWith("== DetailStreetPage ==", detail);
            foreach (var text in new[] { "Wild Ginger", "1401 3rd Ave, Seattle, WA 98101", "(206) 623-4450" }) Assert.Contains(text, detail);
            // Opening the detail records the place, so it appears in the Favorites page's History
            // list.
            run.Do("back", "appbar Favorites", "tap History");
            Assert.Contains("TextBlock \"Wild Ginger\"", run.Screen);

            // Back first returns to the summary, then closes it. The app must still be running
            // after the second back.
            Assert.Contains("StreetSummaryView", run.Do("back"));
            Assert.DoesNotContain("StreetSummaryView", run.Do("back", "wait 0.1"));
            Assert.True(run.Phone.Running);
        }

        [Fact]
        public void APickedCategoryIsSavedAndItsPlacesLoaded()
        {
            using var run = Seattle();
            var panel = run.Do("appbar Category");
            // The trailing space requires each name to be followed by more text in its TextBlock,
            // not to end there.
            foreach (var name in new[] { "Restaurant", "Coffee", "Bar", "Hotel", "Transit", "Bank", "School", "Shopping", "Medical", "Pharmacy", "Police", "Government" })
                Assert.Contains("TextBlock \"" + name + " ", panel);
            run.Do("tap Coffee");
            Assert.Contains("Searching Coffee within 3.0 miles...", run.Screen);
            Assert.Equal(5, RadarPoints(run.Until("radarPoint")));

            // Restart keeps the run's files, so the saved category decides the search after the
            // next fix.
            ScanSearchTests.Restart(run, "310-410");
            run.Do("gps 47.6062 -122.3321", "tilt 0 0 -1");
            Assert.Contains("Zeitgeist Coffee", run.Until("Zeitgeist Coffee"));
        }

        [Fact]
        public void TheSearchBoxFindsPlacesByTextOrSaysNoneAreNear()
        {
            using var run = Seattle();
            // The search box searches by typed text within the current range instead of by
            // category.
            run.Do("tilt 0 0 -1", "appbar Search", "type searchText starbucks", "enter searchText");
            Assert.Contains("Searching starbucks within 3.0 miles...", run.Screen);
            var found = run.Until("radarPoint");
            Assert.Equal(2, RadarPoints(found));
            Assert.Contains("Starbucks Pike Place", found);

            run.Do("appbar Search", "type searchText xyzzy", "enter searchText");
            // A text that matches nothing ends in a message and clears the radar.
            Assert.Contains("message: No places found nearby.", run.Until("message:"));
            Assert.Equal(0, RadarPoints(run.Screen));
        }

        [Fact]
        public void PlacesComeFromTheChosenSource()
        {
            using (var run = Seattle())
            {
                // With the default source the address includes city, state and ZIP.
                run.Do("tilt 0 0 -1", "tap Purple Café and Wine Bar");
                Assert.Contains("TextBlock addressText \"1225 4th Ave, Seattle, WA 98101\"", run.Screen);
                run.Do("back");
                Source(run, "Google");
                Loaded(run);
                // Google's answer names the street only.
                Assert.Contains("TextBlock addressText \"1225 4th Ave\"", run.Do("tap Purple Café and Wine Bar"));
            }

            // No carrier's configuration offers CityVox: this French phone's saved one is given it.
            using var paris = ScanSearchTests.Allowed("208-01");
            // Quitting first lets the app write its settings. The third line is overwritten with
            // "7" before Restart, so the next start reads the edited value.
            paris.Do("quit");
            var file = Directory.GetFiles(paris.Folder, "permanentsettings.dat", SearchOption.AllDirectories).Single();
            var lines = File.ReadAllLines(file);
            lines[2] = "7";
            File.WriteAllLines(file, lines);
            ScanSearchTests.Restart(paris, "208-01");
            // A fix must come first; Loaded then waits for the first places before the source is
            // changed.
            paris.Do("gps 48.8566 2.3522", "tilt 0 0 -1");
            Loaded(paris);
            Source(paris, "CityVox");
            Loaded(paris);
            var summary = paris.Do("tap Le Procope");
            Assert.Contains("TextBlock addressText \"13 Rue de l'Ancienne Comédie 75006 Paris\"", summary);
            Assert.Contains("TextBlock telephoneText \"01 40 46 79 00\"", summary);
            paris.Do("appbar Category", "tap Hotel");
            Assert.Contains("Hôtel de Crillon", paris.Until("Hôtel de Crillon"));
        }

        [Fact]
        public void ASmallerRangeDropsTheFartherPlaces()
        {
            using var run = Seattle();
            // The distance button opens the range slider.
            run.Do("tilt 0 0 -1", "tap distanceButton");
            Assert.Contains("Slider rangeSlider", run.Screen);
            // Dragging the slider 300 px left lowers the range to 0.6 miles; back closes it and
            // starts a new search.
            run.Do("drag rangeSlider -300 0", "back");
            Assert.Contains("TextBlock distanceTextBlock \"0.6 miles\"", run.Screen);
            // The wait ends only when the reload leaves six points, so the farther places are
            // dropped, not merely still loading.
            var near = run.Until(s => RadarPoints(s) == 6);
            Assert.Equal(6, RadarPoints(near));
            Assert.DoesNotContain("Canlis", near);
        }

        [Fact]
        public void TheSkyViewShowsTheWeatherInTheChosenUnitAndOpensItsPage()
        {
            using var run = Seattle();
            // Gravity along +z turns the phone face down, which shows the sky view.
            run.Do("tilt 0 0 1");
            var sky = run.Until("currentTemperatureTextBlock");
            foreach (var text in new[] { "currentTemperatureTextBlock \"52°F\"", "cityNameTextBlock \"Seattle, WA\"", "skyConditionTextBlock \"Cloudy\"",
                "forecast1TemperatureTextBlock \"44°F 55°F\"", "forecast4TemperatureTextBlock \"46°F 59°F\"" })
                Assert.Contains(text, sky);
            // The fourth forecast is three days after today, shown as the current culture's short
            // day name.
            Assert.Contains("forecast4DayTextBlock \"" + DateTime.Today.AddDays(3).ToString("ddd", System.Globalization.CultureInfo.CurrentCulture) + "\"", sky);
            // Tapping the city opens the browser on a weather search for that city.
            Assert.Matches(@"task: browser http://m\.bing\.com/search/search\.aspx\?Q=weather&.*dl=Seattle", run.Do("tap cityNameTextBlock"));

            // The shown Celsius values are cut, not rounded: 52°F is 11.1°C and shows 11, and 44°F
            // is 6.7°C and shows 6.
            run.Do("appbar Settings", "tap Sky view temperature", "tap Celsius", "back", "back");
            Assert.Contains("currentTemperatureTextBlock \"11°C\"", run.Until("°C"));
            Assert.Contains("forecast1TemperatureTextBlock \"6°C 12°C\"", run.Screen);
        }

        [Fact]
        public void ComingBackOnlineLoadsThePlacesAgain()
        {
            using var run = Seattle();
            // The short wait lets the app see the network drop before the new category is picked.
            run.Do("network none", "wait 0.2", "appbar Category");
            Assert.Contains("message: No network connection.", run.Do("tap Coffee"));
            // The failed search keeps the eight places already shown.
            Assert.Equal(8, RadarPoints(run.Screen));
            // Once Wi-Fi is back, the category that failed is loaded without another tap, giving
            // five points.
            run.Do("network wifi");
            Assert.Equal(5, RadarPoints(run.Until(s => RadarPoints(s) == 5)));
        }

        [Fact]
        public void TheLockScreenReleasesTheSensorsAfterTenSecondsAndUnlockingBringsThemBack()
        {
            using var run = Seattle();
            // After more than ten locked seconds the location stops being read, so the Paris fix
            // is missed and the Seattle address stays.
            run.Do("lock", "wait 10.2", "gps 48.8566 2.3522", "wait 0.5");
            Assert.Contains("addressText \"1000 4th Ave, Seattle, WA 98104\"", run.Screen);
            // Unlocking reads the location again, so the Paris fix arrives and three places there
            // are loaded.
            run.Do("unlock");
            Assert.Equal(3, RadarPoints(run.Until(s => s.Contains("75004 Paris") && RadarPoints(s) == 3)));
            run.Do("compass 180");
            Assert.Contains(Front("Le Procope"), run.Until(Front("Le Procope")));
        }

        [Fact]
        public void DistanceAndBearingComeFromTheCoordinatesAndTheRangeIsACircle()
        {
            // 0.06° east at 47.6° is 4.5 km, inside the 3 mile (4.8 km) range; the corner place is inside Google's
            // square span but 5.4 km away.
            using var run = Seattle(Restaurants(("East Place", 47.6062, -122.2721), ("North Place", 47.6262, -122.3321), ("Corner Place", 47.6462, -122.2921)));
            // The test switches to Google, since the corner place is inside that source's square
            // area; it must still be dropped by the distance check.
            Source(run, "Google");
            Loaded(run);
            // A compass reading of 0 faces due east here, and 270 faces due north.
            run.Do("compass 0");
            var east = run.Until(Front("East Place"));
            Assert.Contains(Front("East Place"), east);
            Assert.DoesNotContain(Front("North Place"), east);
            run.Do("compass 270");
            var north = run.Until(Front("North Place"));
            Assert.Contains(Front("North Place"), north);
            Assert.DoesNotContain(Front("East Place"), north);
            // Only two points: the corner place lies beyond the 3 mile circle.
            Assert.Equal(2, RadarPoints(north));
            Assert.DoesNotContain("Corner Place", north);

            var summary = run.Do("tilt 0 0 -1", "tap East Place");
            // 4.5 km is 2.8 miles, so the distance is computed from the coordinates.
            Assert.Contains("TextBlock distanceText \"2.8 miles\"", summary);
        }

        [Fact]
        public void FrontClustersJoinPlacesOfOneBearingWithinAQuarterOfTheRange()
        {
            // Due north of the user: 1 km, 1.5 km and 4.4 km; a quarter of the range is 1.2 km.
            using var run = Seattle(Restaurants(("Near", 47.6152, -122.3321), ("Behind Near", 47.6197, -122.3321), ("Far", 47.6462, -122.3321)));
            run.Do("compass 270");
            var north = run.Until(s => s.Contains(Front("Near")) && s.Contains(Front("Far")));
            Assert.Contains(Front("Near"), north);
            Assert.Contains(Front("Far"), north);
            Assert.DoesNotContain(Front("Behind Near"), north);
            // Near and Behind Near are 0.5 km apart on one bearing, less than 1.2 km, so they form
            // one cluster headed by Near. Far is a second cluster.
            Assert.Equal(2, Regex.Matches(north, "FrontClusterControl").Count);
        }

        [Fact]
        public void EverySourceGathersAllItsPages()
        {
            // Twenty places on a ring of 1 to 2 km: three pages of Bing's ten, three of Google's eight.
            var ring = Enumerable.Range(0, 20).Select(i => ("Place " + (char)('A' + i), 47.6062 + (0.009 + i * 0.0005) * Math.Cos(i * 0.3), -122.3321 + (0.012 + i * 0.0007) * Math.Sin(i * 0.3))).ToArray();
            using var run = Seattle(Restaurants(ring));
            Assert.Equal(20, RadarPoints(run.Until(s => RadarPoints(s) == 20)));
            Source(run, "Google");
            // After the switch, waiting past the search message checks that the second source also
            // returns all twenty.
            Assert.Equal(20, RadarPoints(run.Until(s => !s.Contains("SearchingMessageView") && RadarPoints(s) == 20)));
        }

        [Fact]
        public void SkyCodesPickTheirWeatherIconsAndSomePlacesHaveNoWeather()
        {
            using var run = ScanSearchTests.Allowed();
            // Each line names a city, its coordinates and weather fields; the last field holds
            // four forecasts separated by semicolons.
            WebData(run, "weather.txt", "Seattle, WA|47.6062|-122.3321|30|41|Heavy Snow|32/20/46;33/21/13;34/22/19;35/23/26\n"
                + "Beijing, CHN|39.9042|116.4074|40|32|Sunny|43/28/32;45/30/32;41/27/26;39/25/34\n");
            run.Do("gps 47.6062 -122.3321", "tilt 0 0 1");
            run.Until("Heavy Snow");
            // Strips the folder and extension so only the icon's name is compared; null when the
            // element has no bitmap source.
            string Icon(string image) { return ImageOf(run, image)?.Replace("../Images/Weather/SV_widget_", "").Replace(".png", ""); }
            Assert.Equal(new[] { "snow", "snow", "snow", "sun", "cloud" }, new[] { "currentImage", "forecast1Image", "forecast2Image", "forecast3Image", "forecast4Image" }.Select(Icon));

            // A fix at the second listed city still shows that no weather exists for it.
            run.Do("gps 39.9042 116.4074");
            Assert.Contains("TextBlock loadingMessage \"No weather data for this place.\"", run.Until("No weather data"));
        }
    }
}
