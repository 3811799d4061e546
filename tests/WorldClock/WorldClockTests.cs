/*
 * Drives the world-clock app through PhoneRun: it adds cities from the search page and checks each
 * city's time, date, clock and DST label, and what reaches ApplicationSettings.xml in the run's
 * folder. Expected times come from DateTime.UtcNow plus the city's offset in hours, formatted in
 * en-US as the phone shows them. Searches wait 0.7 seconds because the list narrows only after a
 * typing delay. Value and Rows read single elements and list rows out of the screen text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests.WorldClock
{
    public class WorldClockTests
    {
        /// <summary>
        /// The culture the phone formats times and dates with; also used for the expected
        /// search-list order.
        /// </summary>
        static readonly CultureInfo Phone = new CultureInfo("en-US");

        static string Add(PhoneRun run, string keyword, string city)
        {
            // Typing filters the search list only after the delay, so the wait must come before
            // the city can be tapped.
            run.Do("appbar add", "type InputBox " + keyword, "wait 0.7");
            return run.Do("tap " + city);
        }

        /// <summary>The quoted text of the first element with that name (after the line holding "after").</summary>
        static string Value(string screen, string name, string after = "")
        {
            // IndexOf of the empty default gives 0; an "after" that is not on screen gives -1, and
            // Math.Max turns that into a search of the whole screen.
            var start = screen.IndexOf(after, StringComparison.Ordinal);
            // The space before the name and the quote after it keep a name from matching inside a
            // longer one. A missing element gives null, which the DST test relies on.
            var m = new Regex(" " + name + " \"([^\"]*)\"").Match(screen, Math.Max(0, start));
            return m.Success ? m.Groups[1].Value : null;
        }

        static void AssertLocalTime(string screen, string city, double hours)
        {
            // Reads the first CurrentTime after the city's line, so each city's own time is
            // checked.
            var shown = Value(screen, "CurrentTime", city);
            var now = DateTime.UtcNow.AddHours(hours);
            // The minute before is also accepted, in case the screen was drawn just before the
            // minute turned. Example: at 10:00 UTC, Kathmandu at +5.75 must show "3:45 PM" or
            // "3:44 PM".
            Assert.Contains(shown, new[] { now.AddMinutes(-1).ToString("t", Phone), now.ToString("t", Phone) });
            Assert.Contains(Value(screen, "CurrentDate", city), new[] { now.AddMinutes(-1).ToString("D", Phone), now.ToString("D", Phone) });
        }

        /// <summary>
        /// Each indexed item's two TextBlocks are joined as "city / country", e.g. "Tokyo / Japan".
        /// </summary>
        static string[] Rows(string screen) { return Regex.Matches(screen, @"\[\d+\]\n\s+TextBlock ""([^""]*)""\n\s+TextBlock ""([^""]*)""").Select(m => m.Groups[1].Value + " / " + m.Groups[2].Value).ToArray(); }

        [Fact]
        public void ListShowsEachCityWithItsLiveTimeDateAndClock()
        {
            using var run = new PhoneRun("WorldClock");
            Add(run, "kathmandu", "Kathmandu");
            var screen = Add(run, "honolulu", "Honolulu");
            // Without "after" the first CityCountryName is read, so the first city added stays at
            // the top of the list.
            Assert.Equal("Kathmandu / Nepal", Value(screen, "CityCountryName"));
            AssertLocalTime(screen, "Kathmandu", 5.75);
            AssertLocalTime(screen, "Honolulu", -10);
            var clock = Regex.Match(screen, @"Clock Time=(\S+)").Groups[1].Value;
            // The analogue clock's time value must begin with the same 24-hour "HH:mm" as
            // Kathmandu's time.
            Assert.Equal(DateTime.UtcNow.AddHours(5.75).ToString("HH:mm", CultureInfo.InvariantCulture), clock.Substring(0, 5));
            var later = run.Do("wait 2.1");
            // After 2.1 seconds the clock's value must have changed, so the clock ticks while the
            // list is shown.
            Assert.NotEqual(clock, Regex.Match(later, @"Clock Time=(\S+)").Groups[1].Value);
        }

        [Fact]
        public void EmptyHintShowsUntilACityIsAdded()
        {
            using var run = new PhoneRun("WorldClock");
            Assert.Contains("EmptyHint", run.Screen);
            Assert.DoesNotContain("EmptyHint", Add(run, "taipei", "Taipei"));
        }

        [Fact]
        public void AddOpensTheSearchPageWithEveryCity()
        {
            using var run = new PhoneRun("WorldClock");
            var screen = run.Do("appbar add");
            Assert.StartsWith("== RegionSearchView ==", screen);
            var data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "../../../../005_WorldClock/src/WorldTime.xml"));
            // The expected list is built from the app's own data file, sorted with the en-US
            // comparer with case kept (false), and must match the screen row for row.
            var cities = data.Root.Elements("region").Select(r => (string)r.Element("City") + " / " + (string)r.Element("Country")).OrderBy(c => c, StringComparer.Create(Phone, false)).ToArray();
            // Keeps an empty or unreadable data file from passing as an empty list equal to an
            // empty screen.
            Assert.True(cities.Length > 100);
            Assert.Equal(cities, Rows(screen));
        }

        [Fact]
        public void TypingNarrowsTheListByCityOrCountryAfterTheDelay()
        {
            using var run = new PhoneRun("WorldClock");
            var all = Rows(run.Do("appbar add")).Length;
            // Before the delay, typing changes nothing; afterwards the padded upper-case text
            // finds Japan's only city.
            Assert.Equal(all, Rows(run.Do("type InputBox  JAPAN ")).Length);
            Assert.Equal(new[] { "Tokyo / Japan" }, Rows(run.Do("wait 0.7")));
            // Two quick edits: only the last text, "ku", is applied once the delay passes.
            run.Do("type InputBox k", "type InputBox ku");
            var rows = Rows(run.Do("wait 0.7"));
            Assert.Contains("Kuwait City / Kuwait", rows);
            // Every remaining row holds "ku" in its city or its country, ignoring case.
            Assert.All(rows, r => Assert.Contains("ku", r.ToLowerInvariant()));
            Assert.Empty(Rows(run.Do("type InputBox zzz", "wait 0.7")));
        }

        [Fact]
        public void PickingACityAddsAndSavesIt_PickingItAgainOnlyWarns()
        {
            using var run = new PhoneRun("WorldClock");
            var screen = Add(run, "taipei", "Taipei");
            Assert.StartsWith("== WorldClockListView ==", screen);
            // Picking a city writes it to the settings file straight away.
            Assert.Contains("Taipei", File.ReadAllText(Path.Combine(run.Folder, "ApplicationSettings.xml")));
            screen = Add(run, "taipei", "Taipei");
            // Picking a city already in the list shows a warning and stays on the search page.
            Assert.Contains("message: Taipei Exist in the list", screen);
            Assert.Contains("== RegionSearchView ==", screen);
            screen = run.Do("back");
            // Going back shows the city only once.
            Assert.Single(Regex.Matches(screen, "Taipei / Taiwan"));
        }

        [Fact]
        public void HoldingACityAndDeleteRemovesAndSavesIt()
        {
            using var run = new PhoneRun("WorldClock");
            Add(run, "taipei", "Taipei");
            Add(run, "tokyo", "Tokyo");
            // Holding a city opens its context menu with a delete item.
            Assert.Contains("MenuItem \"delete\"", run.Do("hold Taipei"));
            var screen = run.Do("tap delete");
            Assert.DoesNotContain("Taipei", screen);
            Assert.Contains("Tokyo / Japan", screen);
            run.Do("quit");
            screen = run.Start("WorldClock");
            // The deletion is saved: it holds after a restart, and the other city stays.
            Assert.DoesNotContain("Taipei", screen);
            Assert.Contains("Tokyo / Japan", screen);
        }

        [Fact]
        public void DstItemsSetTheOffsetAndHideTheCurrentOne()
        {
            using var run = new PhoneRun("WorldClock");
            Add(run, "mumbai", "Mumbai");
            var menu = run.Do("hold Mumbai");
            // The menu hides whichever DST choice is current, so "DST off" is absent while DST is
            // off.
            Assert.DoesNotContain("DST off", menu);
            Assert.Contains("DST +1 hour", menu);
            run.Do("tap DST +2 hours");
            // The wait lets the shown time refresh after the change.
            var screen = run.Do("wait 1.1");
            // Mumbai is +5.5, so +2 hours must show +7.5.
            AssertLocalTime(screen, "Mumbai", 7.5);
            Assert.Equal("DST +2", Value(screen, "DST"));
            menu = run.Do("hold Mumbai");
            Assert.Contains("DST off", menu);
            Assert.DoesNotContain("DST +2 hours", menu);
            run.Do("tap DST +1 hour", "wait 1.1");
            AssertLocalTime(run.Screen, "Mumbai", 6.5);
            run.Do("hold Mumbai", "tap DST off", "wait 1.1");
            AssertLocalTime(run.Screen, "Mumbai", 5.5);
            // With DST off there is no DST label at all, so Value returns null.
            Assert.Null(Value(run.Screen, "DST"));
        }

        [Fact]
        public void SavedCitiesAndTheirDstComeBackAfterARestart()
        {
            using var run = new PhoneRun("WorldClock");
            Add(run, "taipei", "Taipei");
            Add(run, "lima", "Lima");
            run.Do("hold Lima", "tap DST +1 hour", "quit");
            var screen = run.Start("WorldClock");
            // The saved order is kept: Taipei, added first, is still above Lima.
            Assert.True(screen.IndexOf("Taipei / Taiwan") < screen.IndexOf("Lima / Peru"));
            Assert.Equal("DST +1", Value(screen, "DST", "Lima"));
            // Lima's shown time is its offset with the saved hour added; -4 here.
            AssertLocalTime(screen, "Lima", -4);
            // The reloaded list is the one checked for duplicates.
            Assert.Contains("message: Taipei Exist in the list", Add(run, "taipei", "Taipei"));
        }
    }
}
