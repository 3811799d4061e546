// Stand-in for the lookup service's scan server as 003 calls it (wmapi.lookupservice.example): the image scan (a
// multipart JPEG, field upload_img, posted to /scan/book, /scan/movie or /scan/music) finds the catalog cover of that
// kind most like the picture, comparing small grey thumbnails (SkiaSharp) by correlation, and answers that item or,
// below the threshold, a result with no content ("not found"); the barcode lookup (/barcode/product.php?barcode=...)
// answers the product with that barcode, its sellers' price range, or no content. The catalog is Data/catalog.xml
// with its cover images in Data/covers/, served at /covers/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using SkiaSharp;

namespace StandIn.WebServices
{
    public sealed partial class Services
    {
        /// <summary>Thumbnails are compared at this size (pixels a side).</summary>
        const int ThumbSize = 16;
        /// <summary>The least correlation (-1..1) of the thumbnails for a cover to count as the one scanned.</summary>
        const double MatchThreshold = 0.8;

        /// <summary>The last picture sent to the image scan, as received (JPEG bytes).</summary>
        public byte[] LastScan { get; private set; }

        Answer Scan(Request r, string path)
        {
            if (path.StartsWith("/scan/") && r.Method == "POST") return ScanImage(r, path.Substring("/scan/".Length));
            if (path == "/barcode/product.php" && r.Method == "POST") return Barcode(r);
            if (path.StartsWith("/covers/") && File.Exists(DataFile(path.Substring(1))))
                return new Answer { ContentType = "image/jpeg", Body = File.ReadAllBytes(DataFile(path.Substring(1))) };
            return WebServices.Answer.NotFound(r);
        }

        XElement Catalog() { return XElement.Load(DataFile("catalog.xml")); }

        static XElement Found(params object[] content) { return new XElement("Response", new XElement("Result", content)); }

        Answer ScanImage(Request r, string kind)
        {
            var image = FilePart(r, "upload_img");
            if (image == null) return WebServices.Answer.Text(400, "text/plain", "upload_img must be a JPEG file");
            LastScan = image;
            var scanned = Thumbnail(image);
            if (scanned == null) return WebServices.Answer.Text(400, "text/plain", "upload_img is not an image");
            var best = Catalog().Elements("cover").Where(c => (string)c.Attribute("kind") == kind)
                .Select(c => (cover: c, score: Correlation(scanned, Thumbnail(File.ReadAllBytes(DataFile((string)c.Attribute("image")))))))
                .OrderByDescending(x => x.score).FirstOrDefault();
            if (best.cover == null || best.score < MatchThreshold) return WebServices.Answer.Xml(Found());
            var cover = best.cover;
            return WebServices.Answer.Xml(Found(
                new XElement("Content", cover.Elements(), new XElement("ImageUrl", "http://wmapi.lookupservice.example/" + (string)cover.Attribute("image"))),
                new XElement("ComparePrice", new XElement("Price", (string)cover.Attribute("price"))),
                new XElement("Reviews", new XElement("Review", new XElement("Rating", (string)cover.Attribute("rating"))))));
        }

        /// <summary>The product of that barcode, its title HTML-encoded as the service sends titles.</summary>
        Answer Barcode(Request r)
        {
            var code = Request.Fields(r.Url.Query).TryGetValue("barcode", out var v) ? v : "";
            var product = Catalog().Elements("product").FirstOrDefault(p => (string)p.Attribute("barcode") == code);
            if (product == null) return WebServices.Answer.Xml(Found());
            var content = new XElement("Content", product.Elements());
            content.Element("Title").Value = WebUtility.HtmlEncode(content.Element("Title").Value);
            return WebServices.Answer.Xml(Found(content));
        }

        /// <summary>The bytes of a multipart/form-data file field, or null.</summary>
        static byte[] FilePart(Request r, string name)
        {
            if (!r.Headers.TryGetValue("Content-Type", out var type) || type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) < 0) return null;
            var boundary = Encoding.ASCII.GetBytes("\r\n--" + type.Substring(type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"'));
            var body = new byte[] { 13, 10 }.Concat(r.Body).ToArray();
            for (int at = IndexOf(body, boundary, 0); at >= 0;)
            {
                int head = at + boundary.Length + 2, next = IndexOf(body, boundary, head);
                if (next < 0) return null;
                int blank = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), head);
                if (blank > 0 && blank < next && Encoding.UTF8.GetString(body, head, blank - head).Contains("name=\"" + name + "\""))
                    return body.Skip(blank + 4).Take(next - blank - 4).ToArray();
                at = next;
            }
            return null;
        }

        static int IndexOf(byte[] data, byte[] part, int from)
        {
            for (int i = from; i <= data.Length - part.Length; i++)
            {
                int j = 0;
                while (j < part.Length && data[i + j] == part[j]) j++;
                if (j == part.Length) return i;
            }
            return -1;
        }

        /// <summary>The image shrunk to ThumbSize a side by averaging, each pixel the mean of red, green and blue; null if it does not decode.</summary>
        static double[] Thumbnail(byte[] jpeg)
        {
            using (var image = SKBitmap.Decode(jpeg))
            {
                if (image == null) return null;
                var sum = new double[ThumbSize * ThumbSize];
                var count = new int[sum.Length];
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        var p = image.GetPixel(x, y);
                        int i = y * ThumbSize / image.Height * ThumbSize + x * ThumbSize / image.Width;
                        sum[i] += (p.Red + p.Green + p.Blue) / 3.0;
                        count[i]++;
                    }
                return sum.Select((v, i) => v / Math.Max(1, count[i])).ToArray();
            }
        }

        /// <summary>Pearson correlation of two thumbnails: 1 for the same picture at any brightness and contrast; 0 when either is flat.</summary>
        static double Correlation(double[] a, double[] b)
        {
            double ma = a.Average(), mb = b.Average(), ab = 0, aa = 0, bb = 0;
            for (int i = 0; i < a.Length; i++)
            {
                ab += (a[i] - ma) * (b[i] - mb);
                aa += (a[i] - ma) * (a[i] - ma);
                bb += (b[i] - mb) * (b[i] - mb);
            }
            return aa < 1e-6 || bb < 1e-6 ? 0 : ab / Math.Sqrt(aa * bb);
        }
    }
}
