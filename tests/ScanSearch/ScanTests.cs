/*
 * Tests the scanning modes of the full version after consent. These cover the mode toolbar, cover
 * scans, barcode and typed-number lookups, the detail page with its links, favourites and history,
 * sharing and posting, the image sent for a scan, and the not-found and offline answers. Camera
 * pictures come from the covers folder beside the test binaries. Every lookup ends in Answered,
 * which polls the screen until a result grid or a message shows. For that reason, tests press back
 * before the next lookup; otherwise the old result would end the polling at once. Shows then
 * checks the summary's text lines exactly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;
using StandIn.Phone;
using Xunit;

namespace Tests.ScanSearch
{
    /// <summary>Book, Movie, Music cover scan and Product barcode on a US LG phone (full version).</summary>
    public class ScanTests
    {
        /// <summary>A cover of the web services' catalog, as a picture for the camera.</summary>
        static string Cover(string name) { return Path.Combine(AppContext.BaseDirectory, "WebServices", "covers", name + ".jpg"); }

        /// <summary>Runs the commands, then waits (at most 5 s) for the lookup's answer: a result in the summary, or a message.</summary>
        static string Answered(PhoneRun run, params string[] commands)
        {
            // The printout collects the commands' output and every poll, so the caller can search
            // any screen shown along the way.
            var printed = new StringBuilder();
            foreach (var c in commands) printed.Append(run.Do(c));
            // This polls up to 50 times with 0.1 s waits, about 5 s in all. It stops as soon as
            // the screen holds a result grid or a message. If neither comes, it returns anyway and
            // the caller's assertions fail.
            for (int i = 0; i < 50 && !run.Screen.Contains("Grid resultGrid") && !run.Screen.Contains("message:"); i++) printed.Append(run.Do("wait 0.1"));
            return printed.ToString();
        }

        /// <summary>The camera sees the cover and the shutter key is pressed.</summary>
        static string Scan(PhoneRun run, string cover) { return Answered(run, "camera " + Cover(cover), "shutter"); }

        /// <summary>The barcode is held in front of the camera until the driver is reading (at most 5 s), then its lookup is awaited.</summary>
        static string Barcode(PhoneRun run, string digits)
        {
            // The barcode command is repeated while the driver reports no scanning camera, for at
            // most 50 tries with 0.1 s between them. Answered is then called with no commands, so
            // it only polls for the lookup's result.
            for (int i = 0; i < 50 && run.Do("barcode " + digits).Contains("no camera is scanning barcodes"); i++) run.Do("wait 0.1");
            return Answered(run);
        }

        /// <summary>The summary on the screen shows these title and subtitles.</summary>
        static void Shows(PhoneRun run, string title, string sub1, string sub2, string sub3)
        {
            // Each name pairs with its expected text.
            foreach (var (name, text) in new[] { ("titleText", title), ("subTitle1Text", sub1), ("subTitle2Text", sub2), ("subTitle3Text", sub3) })
                Assert.Contains($"TextBlock {name} \"{text}\"\n", run.Screen);
        }

        /// <summary>
        /// The title shown when a lookup finds nothing. Tests check for it inside the output Scan
        /// or Barcode returns.
        /// </summary>
        const string NotFound = "TextBlock titleText \"No matching result.\"";

        [Fact]
        public void TheModeToolbarSwitchesModeAndGuideAndTheChoiceComesBack()
        {
            using var run = ScanSearchTests.Allowed();
            // The guide title and guide text are matched as adjacent lines, including the dump's
            // indentation between them.
            Assert.Contains("TextBlock guideTitleText \"Book\"\n            TextBlock guideText \"Touch to scan a book cover.\"", run.Do("tap bookButton"));
            Assert.Contains("TextBlock guideText \"Touch to scan an album cover.\"", run.Do("tap musicButton"));
            var product = run.Do("tap barcodeButton");
            Assert.Contains("TextBlock guideTitleText \"Product\"", product);
            // Product mode reads barcodes, so it offers no take-picture button.
            Assert.DoesNotContain("buttonTakePicture", product);
            var street = run.Do("tap streetButton");
            Assert.Contains("FrontView", street);
            // The street button switches to the camera views rather than to the object scan.
            Assert.DoesNotContain("ObjectView", street);
            run.Do("tap movieButton");
            // The mode chosen last is saved, so the restarted app opens with the movie guide.
            Assert.Contains("TextBlock guideText \"Touch to scan a movie poster.\"", ScanSearchTests.Restart(run, "310-410"));
        }

        [Fact]
        public void ACoverIsFoundWithTheShutterKeyOrButtonAndAnUnknownOneIsNot()
        {
            using var run = ScanSearchTests.Allowed();
            run.Do("tap bookButton");
            Scan(run, "book-river");
            Shows(run, "The River Atlas", "Ana Lind", "Northwind Press | 2009", "$14.99");
            run.Do("back", "tap musicButton", "camera " + Cover("music-blue"));
            // The on-screen button does the same lookup as the shutter key.
            Answered(run, "tap buttonTakePicture");
            Shows(run, "Blue Hours", "Nora Vesk", "Jazz", "2010");
            run.Do("back", "tap bookButton");
            // A movie poster scanned in book mode is not matched.
            Assert.Contains(NotFound, Scan(run, "movie-harbor"));
            // A cover whose review has no rating is still found.
            StreetTests.WebData(run, "catalog.xml", "<catalog><cover kind=\"book\" image=\"covers/book-river.jpg\" price=\"$1\"><ContentId>9</ContentId><Title>No Stars</Title></cover></catalog>");
            // Back clears the old result grid so that the next polling waits for the new answer.
            run.Do("back");
            Assert.Contains("TextBlock titleText \"No Stars\"", Scan(run, "book-river"));
        }

        [Fact]
        public void AProductIsFoundByItsBarcodeOrItsTypedNumber()
        {
            using var run = ScanSearchTests.Allowed();
            run.Do("tap barcodeButton");
            Barcode(run, "036000291452");
            Shows(run, "Crisp & Co. Oat Bars, 6 pack", "", "$3.49 ~ $4.99", "from 5 sellers");
            // Typing a number into searchText through the app bar is the second way to look up a
            // product; pressing enter starts the lookup.
            run.Do("back", "appbar Input number", "type searchText 001234500678");
            Answered(run, "enter searchText");
            Shows(run, "Lumen LED Desk Lamp", "", "$19.99 ~ $34.50", "from 3 sellers");
            run.Do("back");
            // A valid-looking code absent from the catalog still ends in the not-found summary.
            Assert.Contains(NotFound, Barcode(run, "012345678905"));
        }

        [Fact]
        public void TheDetailPageShowsTheItemItsLinksAndKeepsItInFavouritesAndHistory()
        {
            using var run = ScanSearchTests.Allowed();
            run.Do("tap movieButton");
            Scan(run, "movie-harbor");
            // Tapping the summary title opens the detail page for the found item.
            var detail = run.Do("tap titleText");
            Assert.StartsWith("== DetailBookPage ==", detail);
            foreach (var line in new[] { "titleText \"Night Harbor\"", "subTitle1Text \"Thriller\"", "subTitle2Text \"Ines Calo\"", "subTitle3Text \"Tom Rusk, Mia Vand\"",
                "priceText \"$9.99\"", "ratingText \"4\"", "buyTitleText \"Example Video\"", "googleLink \"Google\"", "yahooLink \"Yahoo\"", "wikipediaLink \"Wikipedia\"" })
                Assert.Contains("TextBlock " + line, detail);
            // The stand-in browser may show the address as encoded by the page; decoded it is the link.
            Assert.Contains("task: browser http://www.product-site.example/buy/2001", Uri.UnescapeDataString(run.Do("tap buyTitleText")));
            // The search links carry the title with spaces as plus signs. They are compared after
            // unescaping, like the buy link.
            foreach (var (link, address) in new[] { ("Bing", "m.bing.com/CommonPage.aspx?Q=Night+Harbor"),
                ("Barnes & Noble", "productsearch.barnesandnoble.com/search/results.aspx?WRD=Night+Harbor") })
                Assert.Contains(address, Uri.UnescapeDataString(run.Do("tap " + link)));
            // The app bar button switches to "Remove from favorites" once the item is kept.
            Assert.Contains("[Remove from favorites]", run.Do("appbar Add to favorites"));
            var favourites = run.Do("appbar Favorites");
            Assert.Contains("TextBlock \"Night Harbor\"", favourites);
            Assert.DoesNotContain("No favorites", favourites);
            // History lists the item as well, independently of favourites.
            var history = run.Do("tap History");
            Assert.Contains("ListBox allList", history);
            Assert.Contains("TextBlock \"Night Harbor\"", history);
            // After removing the favourite, the favourites page shows its empty text again.
            run.Do("back", "appbar Remove from favorites");
            favourites = run.Do("appbar Favorites");
            Assert.Contains("No favorites", favourites);
            Assert.DoesNotContain("Night Harbor", favourites);
        }

        [Fact]
        public void ShareSendsTheItemBySmsEmailOrTwitterAndUploadPostsIt()
        {
            using var run = ScanSearchTests.Allowed();
            // One saved account line for the social service lets the later post steps use it.
            File.WriteAllText(run.SocialFile, "account\ttwitter\tme\tsecret\t1001\tMe\tme\thttp://example.com/me.png\n");
            run.Do("tap bookButton");
            Scan(run, "book-stone");
            // The shared text has the form title, dash, authors, then publisher and year in
            // brackets, and it is the same for every channel.
            const string item = "Stone and Salt - Marek Halda | Jo Peel (Greyfield | 2010)";
            run.Do("tap titleText", "appbar Share");
            // The SMS and e-mail tasks get an empty recipient and the item as the body.
            Assert.Contains("task: sms to  body: " + item, run.Do("tap Messaging"));
            run.Do("back", "appbar Share");
            Assert.Contains("task: email to  body: " + item, run.Do("tap E-mail"));
            // The fields are typed before the sign-in tap, which must report the account saved
            // before a post is attempted.
            run.Do("back", "appbar Share", "tap Twitter", "type usernameBox me", "type passwordBox secret");
            Assert.Contains("message: Your information is saved.", Answered(run, "tap signInButton"));
            Assert.Contains("message: Successfully posted.", Answered(run, "tap sendButton"));
            run.Do("back");
            // Upload posts the same text through the same send button.
            Assert.Contains("message: Successfully posted.", Answered(run, "appbar Upload", "tap sendButton"));
            // Both the share post and the upload post are stored, so exactly two post lines end
            // with the item.
            Assert.Equal(2, File.ReadAllLines(run.SocialFile).Count(l => l.StartsWith("post\t") && l.EndsWith("\t" + item)));
        }

        [Fact]
        public void TheCentreSquareOfTheFrameIsUploadedInGrey()
        {
            // A 640x480 frame: white sides, a pure red 480x480 centre, whose grey (mean of red, green, blue) is 85.
            var frame = Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N") + ".png");
            // The temporary folder may not exist yet on a fresh machine.
            Directory.CreateDirectory(Path.GetDirectoryName(frame));
            using (var surface = SKSurface.Create(new SKImageInfo(640, 480)))
            {
                surface.Canvas.Clear(SKColors.White);
                // The red square starts at x = 80, (640 - 480) / 2, so it is exactly the centre
                // square of the frame.
                surface.Canvas.DrawRect(80, 0, 480, 480, new SKPaint { Color = SKColors.Red });
                using var png = surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(frame, png.ToArray());
            }
            using var run = ScanSearchTests.Allowed();
            try { Answered(run, "tap bookButton", "camera " + frame, "shutter"); }
            finally { File.Delete(frame); }
            using var sent = SKBitmap.Decode(PhoneDevice.WebServer.Services.LastScan);
            // Only the centre 480x480 square is sent, so the white side columns are cut off.
            Assert.Equal((480, 480), (sent.Width, sent.Height));
            // The four corners and the middle are checked, so any white column left in would show
            // at the edges.
            foreach (var (x, y) in new[] { (0, 0), (479, 0), (240, 240), (0, 479), (479, 479) })
            {
                var p = sent.GetPixel(x, y);
                // Pure red averages to 85, (255 + 0 + 0) / 3. The range of ±3 allows for rounding
                // and for the encoding of the sent image.
                Assert.InRange(p.Red, 82, 88);
                Assert.InRange(p.Green, 82, 88);
                Assert.InRange(p.Blue, 82, 88);
            }
        }

        [Fact]
        public void TheBarcodeIsTheDriversTwoNumbersWithTheFiveDigitPartPaddedAndTwelveDigitsRestored()
        {
            using var run = ScanSearchTests.Allowed();
            run.Do("tap barcodeButton");
            // 12345 and 00678: "1234500678", then two leading zeros.
            Assert.Contains("TextBlock titleText \"Lumen LED Desk Lamp\"", Barcode(run, "001234500678"));
            // Back clears the lamp's result so that polling waits for the next barcode.
            run.Do("back");
            // Thirteen digits pass as they are.
            Assert.Contains("TextBlock titleText \"Fineline Pencil Set\"", Barcode(run, "4006381333931"));
        }

        [Fact]
        public void NotFoundHasNoDetailPageNorHistoryAndNoAnswerIsANetworkError()
        {
            using var run = ScanSearchTests.Allowed();
            run.Do("tap musicButton");
            Assert.Contains(NotFound, Scan(run, "book-river"));
            // A not-found summary opens no detail page; the app stays on the main page.
            Assert.StartsWith("== MainPage ==", run.Do("tap titleText"));
            // The unmatched scan leaves no history entry.
            Assert.Contains("TextBlock emptyHistoryString \"No history\"", run.Do("appbar Favorites", "tap History"));
            // The two backs close History and Favorites. Turning the network off then makes the
            // next lookup fail with the network message instead of a result.
            run.Do("back", "back", "network none");
            Assert.Contains("message: No network connection. Check your network and try again.", Scan(run, "music-copper"));
        }
    }
}
