/*
 * Drives the holidays app through PhoneRun and checks its main page, year picker and country
 * settings against the yearly XML data files, which Expected reads directly. Holiday data exists
 * only for some years, so tests that need holidays pick DataYear with PickYear whatever the
 * current year is, while the year the app opens on is compared with ThisYear. The screen helpers
 * read the country strip, the selected country, the year button, the year wheel and the checked
 * boxes out of the screen text. The last test deserializes every data file with the app's
 * WorldHolidaysYearData model and checks it against CountryNameTable.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using WorldHolidays.Models;
using WorldHolidays.Utilities;
using Xunit;

namespace Tests.WorldHolidays
{
    public class WorldHolidaysTests
    {
        static readonly CultureInfo Phone = new CultureInfo("en-US");
        static readonly int ThisYear = DateTime.Now.Year;
        /// <summary>A year the data files hold; tests that need data pick it, whatever today's year.</summary>
        const int DataYear = 2026;
        /// <summary>
        /// The app's data folder, found relative to the test binary; file names are the years.
        /// </summary>
        static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "../../../../006_WorldHolidays/src/Data");

        /// <summary>What the main page should list for a country: each month with holidays, its title, then date and name.</summary>
        static string[] Expected(int year, int code)
        {
            // Single throws unless the country code appears exactly once in that year's file.
            var country = XDocument.Load(Path.Combine(DataFolder, year + ".xml")).Root.Elements("CountryList").Single(c => (int)c.Attribute("Country") == code);
            // Holidays are grouped by month in calendar order, keeping the file's order inside
            // each month. Each month gives a title made of its number and short name, then one
            // "ddd, MMM d / name" row per holiday. Example: a holiday on 3 May gives "5 May", then
            // its weekday followed by ", May 3 / " and its name.
            return country.Elements("HolidayList").Select(h => new { date = DateTime.Parse((string)h.Element("Date"), CultureInfo.InvariantCulture), name = (string)h.Element("Name") })
                .GroupBy(h => h.date.Month).OrderBy(g => g.Key)
                .SelectMany(g => new[] { g.Key + " " + g.First().date.ToString("MMM", Phone) }.Concat(g.Select(h => h.date.ToString("ddd, MMM d", Phone) + " / " + h.name)))
                .ToArray();
        }

        /// <summary>The holiday list on the screen: month titles and "date / name" rows, in order.</summary>
        static string[] Shown(string screen)
        {
            // One pattern for both kinds of line: a month title fills group 1, a row fills groups
            // 2 and 3, and Success on group 1 tells them apart.
            return Regex.Matches(screen, @"TextBlock MonthTitle ""([^""]*)""|\[\d+\]\n\s+TextBlock ""([^""]*)""\n\s+TextBlock ""([^""]*)""")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value + " / " + m.Groups[3].Value).ToArray();
        }

        /// <summary>The country switcher's names, and the one shown.</summary>
        static string[] Countries(string screen)
        {
            // Takes the run of TextBlock lines right after the ContainerPanel header, then every
            // quoted name in them.
            var strip = Regex.Match(screen, @"StackPanel ContainerPanel\n((?:\s+TextBlock[^\n]*\n)+)").Groups[1].Value;
            return Regex.Matches(strip, @"""([^""]*)""").Select(m => m.Groups[1].Value).ToArray();
        }

        static string Selected(string screen) { return Regex.Match(screen, @"TextBlock SelectedCountry ""([^""]*)""").Groups[1].Value; }
        /// <summary>
        /// The year is the number in parentheses on the year button.
        /// </summary>
        static string Year(string screen) { return Regex.Match(screen, @"Button DateTimeButton \((\d+)\)").Groups[1].Value; }
        /// <summary>
        /// Every toggle, selected ([x]) or not, in screen order, so the result is the wheel's years
        /// from top to bottom.
        /// </summary>
        static string[] Wheel(string screen) { return Regex.Matches(screen, @"ToggleButton \[.\] (\d+)").Select(m => m.Groups[1].Value).ToArray(); }
        /// <summary>
        /// Only the labels of checked boxes.
        /// </summary>
        static string[] Checked(string screen) { return Regex.Matches(screen, @"CheckBox \[x\] ([^\n]*)").Select(m => m.Groups[1].Value).ToArray(); }

        /// <summary>Opens the year wheel, turns it until the year shows, taps it and takes it.</summary>
        static string PickYear(PhoneRun run, int year)
        {
            var wheel = Wheel(run.Do("tap DateTimeButton"));
            // The wheel shows seven years with the centre at index 3. The top one is tapped to
            // turn back when the year is earlier than the centre, and the bottom one otherwise;
            // this stops once the year shows or after 50 taps.
            for (int turns = 0; turns < 50 && !wheel.Contains(year.ToString()); turns++) wheel = Wheel(run.Do("tap " + wheel[year < int.Parse(wheel[3]) ? 0 : 6]));
            // Tapping the year selects it, and done takes it back to the main page.
            return run.Do("tap " + year, "appbar done");
        }

        [Fact]
        public void MainPageShowsEachSelectedCountrysHolidaysOfTheYearByMonth()
        {
            using var run = new PhoneRun("WorldHolidays");
            Assert.Equal(ThisYear.ToString(), Year(run.Screen));
            // The default countries, in this order, with the first one selected.
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Countries(run.Screen));
            Assert.Equal("Japan", Selected(run.Screen));
            Assert.Equal(Expected(DataYear, 26), Shown(PickYear(run, DataYear)));
            Assert.Equal(Expected(DataYear, 9), Shown(run.Do("tap United Kingdom")));
            Assert.Equal("United Kingdom", Selected(run.Screen));
            Assert.Equal(Expected(DataYear, 1), Shown(run.Do("tap United States")));
            Assert.DoesNotContain("NoDataText", run.Screen);
        }

        [Fact]
        public void PickingAYearShowsItsHolidays_AYearWithoutDataShowsNoneOfTheLastOnes()
        {
            using var run = new PhoneRun("WorldHolidays");
            var picker = run.Do("tap DateTimeButton");
            Assert.StartsWith("== CustomYearDatePicker ==", picker);
            // Seven years, from three before this year to three after, with this year selected.
            Assert.Equal(Enumerable.Range(ThisYear - 3, 7).Select(y => y.ToString()).ToArray(), Wheel(picker));
            Assert.Contains("ToggleButton [x] " + ThisYear, picker);
            // Cancel leaves the year as it was.
            Assert.Equal(ThisYear.ToString(), Year(run.Do("appbar cancel")));
            var screen = PickYear(run, 2025);
            Assert.Equal("2025", Year(screen));
            Assert.Equal(Expected(2025, 26), Shown(screen));
            Assert.Equal(Expected(2027, 26), Shown(PickYear(run, 2027)));
            screen = PickYear(run, 2028);
            // No data file exists for this year, so the page must show its no-data text and no
            // list.
            Assert.False(File.Exists(Path.Combine(DataFolder, "2028.xml")));
            Assert.Contains("TextBlock NoDataText \"No holidays for this year.\"", screen);
            Assert.Empty(Shown(screen));
            // The empty page stays empty for another country in that year.
            Assert.Empty(Shown(run.Do("tap United States")));
            // Going back to a year with data shows the list again and drops the no-data text.
            screen = PickYear(run, 2025);
            Assert.Equal(Expected(2025, 1), Shown(screen));
            Assert.DoesNotContain("NoDataText", screen);
        }

        [Fact]
        public void TheYearWheelWrapsFrom2010To2050()
        {
            using var run = new PhoneRun("WorldHolidays");
            var screen = run.Do("tap DateTimeButton");
            // Turns backward through the top year until the wheel's first year is visible.
            for (int turns = 0; turns < 50 && !Wheel(screen).Contains("2010"); turns++) screen = run.Do("tap " + Wheel(screen)[0]);
            // Tapping a year centres it, so the wheel's last years show above its first.
            Assert.Equal(new[] { "2048", "2049", "2050", "2010", "2011", "2012", "2013" }, Wheel(run.Do("tap 2010")));
            Assert.Equal(new[] { "2047", "2048", "2049", "2050", "2010", "2011", "2012" }, Wheel(run.Do("tap 2050")));
            Assert.Equal("2050", Year(run.Do("appbar done")));
        }

        [Fact]
        public void SettingsOpensWithTheSelectedCountriesChecked()
        {
            using var run = new PhoneRun("WorldHolidays");
            var screen = run.Do("appbar settings");
            Assert.StartsWith("== SettingsView ==", screen);
            // One checkbox for each country in CountryNameTable.
            Assert.Equal(CountryNameTable.CodeTable.Count, Regex.Matches(screen, @"CheckBox \[").Count);
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Checked(screen));
            Assert.Contains("appbar: [done] [cancel]", screen);
        }

        [Fact]
        public void DoneSavesTheCheckedCountries_TheShownOneStaysWhileStillSelected()
        {
            using var run = new PhoneRun("WorldHolidays");
            PickYear(run, DataYear);
            // Taps in settings toggle: Italy and Brazil are checked, Japan is unchecked.
            run.Do("tap United States", "appbar settings", "tap Italy", "tap Brazil", "tap Japan");
            var screen = run.Do("appbar done");
            Assert.StartsWith("== MainView ==", screen);
            // The strip lists the checked countries sorted by name.
            Assert.Equal(new[] { "Brazil", "Italy", "United Kingdom", "United States" }, Countries(screen));
            // United States stays shown because it is still checked.
            Assert.Equal("United States", Selected(screen));
            Assert.Equal(Expected(DataYear, 13), Shown(run.Do("tap Italy")));
            Assert.Equal(Expected(DataYear, 33), Shown(run.Do("tap Brazil")));
            // Unchecking the other three leaves only Italy, which must also survive the restart.
            run.Do("appbar settings", "tap Brazil", "tap United States", "tap United Kingdom", "appbar done");
            Assert.Equal(new[] { "Italy" }, Countries(run.Screen));
            run.Do("quit");
            screen = run.Start("WorldHolidays");
            Assert.Equal(new[] { "Italy" }, Countries(screen));
            Assert.Equal(Expected(DataYear, 13), Shown(PickYear(run, DataYear)));
            Assert.Equal(new[] { "Italy" }, Checked(run.Do("appbar settings")));
        }

        [Fact]
        public void DoneWithNoCountryCheckedWarnsAndStays()
        {
            using var run = new PhoneRun("WorldHolidays");
            var screen = run.Do("appbar settings", "tap Japan", "tap United Kingdom", "tap United States", "appbar done");
            // With nothing checked, Done warns and stays on settings.
            Assert.StartsWith("message [Warning]: Please check at least one country. (ok)", screen);
            Assert.Contains("== SettingsView ==", screen);
            Assert.Empty(Checked(screen));
            // No settings file is written, so nothing is saved on a refused Done.
            Assert.False(File.Exists(Path.Combine(run.Folder, "ApplicationSettings.xml")));
        }

        [Fact]
        public void CancelOrBackLeavesSettingsWithoutSaving()
        {
            using var run = new PhoneRun("WorldHolidays");
            // Cancel drops the changes made in settings.
            var screen = run.Do("appbar settings", "tap Germany", "tap Japan", "appbar cancel");
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Countries(screen));
            screen = run.Do("appbar settings");
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Checked(screen));
            // Back also leaves without saving.
            screen = run.Do("tap Germany", "tap United States", "back");
            Assert.StartsWith("== MainView ==", screen);
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Countries(screen));
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Checked(run.Do("appbar settings")));
            run.Do("quit");
            Assert.Equal(new[] { "Japan", "United Kingdom", "United States" }, Countries(run.Start("WorldHolidays")));
        }

        [Fact]
        public void EachDataFileReadsAsItsYearsHolidaysInDateOrderForEveryCountry()
        {
            var serializer = new XmlSerializer(typeof(WorldHolidaysYearData));
            // Sorted by path, so the years come in ascending order; exactly these three files may
            // exist.
            var files = Directory.GetFiles(DataFolder, "*.xml").OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "2025", "2026", "2027" }, files.Select(Path.GetFileNameWithoutExtension).ToArray());
            foreach (var file in files)
            {
                var year = int.Parse(Path.GetFileNameWithoutExtension(file));
                WorldHolidaysYearData data;
                using (var stream = File.OpenRead(file)) data = (WorldHolidaysYearData)serializer.Deserialize(stream);
                // The year inside the file must match the file name.
                Assert.Equal(year.ToString(), data.Year);
                Assert.NotEmpty(data.CountryList);
                foreach (var country in data.CountryList)
                {
                    Assert.NotNull(CountryNameTable.GetCountryName(country.CountryCode));
                    Assert.NotEmpty(country.HolidayList);
                    // Every date falls in the file's year at midnight, and every name has text.
                    Assert.All(country.HolidayList, h => { Assert.Equal(year, h.Date.Year); Assert.Equal(TimeSpan.Zero, h.Date.TimeOfDay); Assert.False(string.IsNullOrWhiteSpace(h.Name)); });
                    // The file order must already be ascending: sorting must not move anything.
                    Assert.Equal(country.HolidayList.Select(h => h.Date).OrderBy(d => d), country.HolidayList.Select(h => h.Date));
                }
                // Comparing the sorted codes means every country in CodeTable appears once, with
                // no extras and no duplicates.
                Assert.Equal(CountryNameTable.CodeTable.Keys.OrderBy(k => k), data.CountryList.Select(c => c.CountryCode).OrderBy(k => k));
            }
        }
    }
}
