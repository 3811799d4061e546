// Stand-in for the place and weather services 003's street mode calls, answered from the data set (Data/places.txt,
// categories.txt, weather.txt, addresses.txt): Google local search (JSON, ajax.googleapis.com), Bing MobileSearch local
// search (POST XML) and geocoding (api.m.bing.net), CityVox local search (XML in ISO-8859-1, local.search.ke.voila.fr)
// and MSN weather (weather.partners.msn.com). Places are filtered by category or text and by distance from the position
// the request names, nearest first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace StandIn.WebServices
{
    public sealed partial class Services
    {
        static readonly XNamespace Common = "http://schemas.microsoft.com/MobileSearch/v1/Common/metadata";
        const double MetresPerMile = 1609.344;
        /// <summary>The farthest a city may be from the position for its weather to be given.</summary>
        const double MaxWeatherDistance = 100000;

        public sealed class Category
        {
            public string Key, LocalId, Activity;
            public string[] Names;
        }

        public sealed class Place
        {
            public double Latitude, Longitude;
            public Category Category;
            public string Name, Street, Postcode, City, State, Phone;

            public string FormattedAddress
            {
                get { return Street + ", " + (State.Length > 0 ? City + ", " + State + " " + Postcode : Postcode + " " + City); }
            }
        }

        /// <summary>The street services' answer, or null when the request is for another service.</summary>
        Answer StreetAnswer(Request r, string host, string path)
        {
            if (host == "ajax.googleapis.com" && path == "/ajax/services/search/local") return GoogleLocal(Request.Fields(r.Url.Query));
            if (host == "api.m.bing.net" && path == "/searchservice/search.svc/xml/" && r.Method == "POST") return BingLocal(r);
            if (host == "api.m.bing.net" && path == "/searchservice/search.svc/rest/"
                && string.Equals(Request.Fields(r.Url.Query).GetValueOrDefault("domains"), "Geocoding", StringComparison.OrdinalIgnoreCase))
                return Geocode(Request.Fields(r.Url.Query).GetValueOrDefault("q") ?? "");
            if (host == "local.search.ke.voila.fr" && path == "/fr/windowsphone7/xml/fullxml") return CityVox(r);
            if (host == "weather.partners.msn.com" && path == "/find.aspx") return Weather(Request.Fields(r.Url.Query));
            return null;
        }

        /// <summary>q = "category:a OR b ..." (places of a category named so) or text; within the sspn box around sll; 8 a page (rsz=large, else 4) from start.</summary>
        Answer GoogleLocal(Dictionary<string, string> q)
        {
            var sll = Numbers(q.GetValueOrDefault("sll"));
            var sspn = Numbers(q.GetValueOrDefault("sspn"));
            if (sll.Length != 2 || sspn.Length != 2) return WebServices.Answer.Text(400, "text/plain", "sll and sspn must be \"lat,lng\"");
            var query = q.GetValueOrDefault("q") ?? "";
            bool byCategory = query.StartsWith("category:", StringComparison.OrdinalIgnoreCase);
            if (byCategory) query = query.Substring("category:".Length);
            var size = q.GetValueOrDefault("rsz") == "large" ? 8 : 4;
            int.TryParse(q.GetValueOrDefault("start"), out var start);
            var found = Nearest(Places().Where(p => InSpan(p, sll, sspn) && Matches(p, query, byCategory)), sll[0], sll[1]).Skip(start).Take(size);
            // Each result holds only a few of the fields of Google's GlocalSearch results. Fields
            // such as url, region, country and addressLines are left out. The phone type is always
            // empty.
            return GoogleAnswer(found.Select(p => (object)new
            {
                GsearchResultClass = "GlocalSearch",
                lat = p.Latitude.ToString(CultureInfo.InvariantCulture),
                lng = p.Longitude.ToString(CultureInfo.InvariantCulture),
                titleNoFormatting = p.Name,
                streetAddress = p.Street,
                city = p.City,
                phoneNumbers = new[] { new { type = "", number = p.Phone } },
            }));
        }

        /// <summary>Whether the place lies in the sspn box ("lat,lng" spans) around sll.</summary>
        static bool InSpan(Place p, double[] sll, double[] sspn) { return Math.Abs(p.Latitude - sll[0]) <= sspn[0] / 2 && Math.Abs(p.Longitude - sll[1]) <= sspn[1] / 2; }

        /// <summary>Google local search's JSON answer holding these results.</summary>
        static Answer GoogleAnswer(IEnumerable<object> results)
        {
            // Google's AJAX search answers also carried a cursor object inside responseData, with
            // the page list and estimated result count. This stub sends only results, so a client
            // that pages by the cursor finds none here.
            var json = JsonSerializer.Serialize(new { responseData = new { results }, responseDetails = (string)null, responseStatus = 200 });
            return WebServices.Answer.Text(200, "text/javascript; charset=utf-8", json);
        }

        /// <summary>A ClientRequest: around Latitude/Longitude within SearchRadius miles, QueryString text (blank: the LocalID category), Range Start/Count.</summary>
        Answer BingLocal(Request r)
        {
            var body = XElement.Parse(Encoding.UTF8.GetString(r.Body));
            string Value(string name) { return body.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? ""; }
            var properties = body.Descendants().Where(e => e.Name.LocalName == "KeyValueOfstringstring")
                .ToDictionary(e => e.Elements().First(k => k.Name.LocalName == "Key").Value, e => e.Elements().First(k => k.Name.LocalName == "Value").Value);
            double lat = Number(Value("Latitude")), lon = Number(Value("Longitude")), radius = Number(Value("SearchRadius")) * MetresPerMile;
            int start = (int)Number(Value("Start")), count = (int)Number(Value("Count"));
            var text = Value("QueryString").Trim();
            var localId = properties.GetValueOrDefault("LocalID");
            var found = Nearest(Places().Where(p => text.Length > 0 ? Matches(p, text, false) : p.Category.LocalId == localId), lat, lon)
                .Where(p => Distance(lat, lon, p.Latitude, p.Longitude) <= radius).ToList();
            var results = new XElement(Search + "Results");
            if (found.Count > 0)
                results.Add(new XElement(Search + "DomainResults",
                    new XElement(Search + "BusinessResults", found.Skip(start).Take(count).Select(p => new XElement(Search + "BusinessResult",
                        new XElement(Search + "Title", p.Name),
                        new XElement(Search + "Address", new XElement(Search + "FormattedAddress", p.FormattedAddress)),
                        new XElement(Search + "PhoneNumber", p.Phone),
                        new XElement(Search + "Coordinate", new XElement(Common + "Latitude", Text(p.Latitude)), new XElement(Common + "Longitude", Text(p.Longitude))),
                        new XElement(Search + "Distance", (Distance(lat, lon, p.Latitude, p.Longitude) / MetresPerMile).ToString("0.00", CultureInfo.InvariantCulture))))),
                    new XElement(Search + "TotalResultsCount", found.Count)));
            return WebServices.Answer.Xml(new XElement(Search + "SearchResponse", new XElement(Search + "QueryResults", results)));
        }

        /// <summary>The coordinate of the first address, or place by its name and address, holding every word of q; no domain results when none does.</summary>
        Answer Geocode(string q)
        {
            var words = q.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var candidates = Addresses().Select(a => (a.FormattedAddress, a.Latitude, a.Longitude))
                .Concat(Places().Select(p => (FormattedAddress: p.Name + ", " + p.FormattedAddress, p.Latitude, p.Longitude)));
            var hit = candidates.Where(c => words.Length > 0 && words.All(w => Contains(c.FormattedAddress, w))).ToList();
            var results = new XElement(Search + "Results");
            if (hit.Count > 0)
                results.Add(new XElement(Search + "DomainResults",
                    new XElement(Search + "TopLocation",
                        new XElement(Search + "LocationInformation",
                            new XElement(Search + "Address", new XElement(Search + "FormattedAddress", hit[0].FormattedAddress)),
                            new XElement(Search + "Coordinate", new XElement(Common + "Latitude", Text(hit[0].Latitude)), new XElement(Common + "Longitude", Text(hit[0].Longitude)))))));
            return WebServices.Answer.Xml(new XElement(Search + "SearchResponse", new XElement(Search + "QueryResults", results)));
        }

        /// <summary>act (French activity, URL-encoded in ISO-8859-1) near xc (longitude), yc (latitude) within rad metres; nearest first with geosort=on.</summary>
        Answer CityVox(Request r)
        {
            var q = r.Url.Query.TrimStart('?').Split('&').Select(f => f.Split(new[] { '=' }, 2))
                .ToDictionary(f => f[0], f => f.Length > 1 ? System.Web.HttpUtility.UrlDecode(f[1], Encoding.Latin1) : "", StringComparer.OrdinalIgnoreCase);
            double lon = Number(q.GetValueOrDefault("xc")), lat = Number(q.GetValueOrDefault("yc")), radius = Number(q.GetValueOrDefault("rad"));
            var act = q.GetValueOrDefault("act") ?? "";
            var found = Places().Where(p => act.Length > 0 && Same(p.Category.Activity, act) && Distance(lat, lon, p.Latitude, p.Longitude) <= radius);
            if (q.GetValueOrDefault("geosort") == "on") found = Nearest(found, lat, lon);
            var doc = new XDocument(new XDeclaration("1.0", "ISO-8859-1", null), new XElement("response",
                new XElement("service", new XAttribute("name", "SUBSCRIBER"), found.Select(p => new XElement("item",
                    new XElement("name", p.Name),
                    new XElement("telmain", p.Phone),
                    new XElement("address", new XAttribute("GX", Text(p.Longitude)), new XAttribute("GY", Text(p.Latitude)),
                        new XElement("street", p.Street),
                        new XElement("loc", new XAttribute("zipcode", p.Postcode), p.City)))))));
            return new WebServices.Answer { ContentType = "text/xml; charset=ISO-8859-1", Body = Encoding.Latin1.GetBytes(doc.Declaration + doc.ToString(SaveOptions.DisableFormatting)) };
        }

        /// <summary>weasearchstr = "lat,lng": the nearest city's weather now and for the days from today, in weadegreetype (F or C), days named in culture.</summary>
        Answer Weather(Dictionary<string, string> q)
        {
            var at = Numbers(q.GetValueOrDefault("weasearchstr"));
            if (at.Length != 2) return WebServices.Answer.Text(400, "text/plain", "weasearchstr must be \"lat,lng\"");
            bool celsius = string.Equals(q.GetValueOrDefault("weadegreetype"), "C", StringComparison.OrdinalIgnoreCase);
            CultureInfo culture;
            try { culture = CultureInfo.GetCultureInfo(q.GetValueOrDefault("culture") ?? "en-US"); }
            catch (CultureNotFoundException) { culture = CultureInfo.GetCultureInfo("en-US"); }
            string Degrees(string f) { return celsius ? ((int)Math.Round((int.Parse(f, CultureInfo.InvariantCulture) - 32) / 1.8)).ToString(CultureInfo.InvariantCulture) : f; }

            var city = File.ReadAllLines(DataFile("weather.txt")).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|'))
                .Select(f => (f, d: Distance(at[0], at[1], Number(f[1]), Number(f[2])))).Where(c => c.d <= MaxWeatherDistance).OrderBy(c => c.d).Select(c => c.f).FirstOrDefault();
            var root = new XElement("weatherdata");
            if (city != null)
            {
                var today = DateTime.Today;
                // The temperatures, sky codes and forecasts are the fixed values of weather.txt.
                // Only the forecast dates and day names follow the current date, so each request
                // for the same city gives the same weather.
                root.Add(new XElement("weather",
                    new XAttribute("weatherlocationname", city[0]), new XAttribute("degreetype", celsius ? "C" : "F"),
                    new XAttribute("imagerelativeurl", "http://weather.partners.msn.com/images/"), new XAttribute("attribution2", "Weather: web services stand-in"),
                    new XElement("current", new XAttribute("temperature", Degrees(city[3])), new XAttribute("skycode", city[4]), new XAttribute("skytext", city[5]),
                        new XAttribute("day", culture.DateTimeFormat.GetDayName(today.DayOfWeek))),
                    city[6].Split(';').Select((day, i) => day.Split('/')).Select((day, i) => new XElement("forecast",
                        new XAttribute("low", Degrees(day[1])), new XAttribute("high", Degrees(day[0])), new XAttribute("skycodeday", day[2]),
                        new XAttribute("date", today.AddDays(i).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                        new XAttribute("shortday", culture.DateTimeFormat.GetAbbreviatedDayName(today.AddDays(i).DayOfWeek))))));
            }
            return WebServices.Answer.Xml(root);
        }

        /// <summary>categories.txt: "key|names|LocalID|activity".</summary>
        public List<Category> Categories()
        {
            return Lines("categories.txt").Select(f => new Category { Key = f[0], Names = f[1].Split(','), LocalId = f[2], Activity = f[3] }).ToList();
        }

        /// <summary>places.txt: "latitude|longitude|category|name|street|postcode|city|state|phone".</summary>
        public List<Place> Places()
        {
            var categories = Categories().ToDictionary(c => c.Key);
            return Lines("places.txt").Select(f => new Place
            {
                Latitude = Number(f[0]), Longitude = Number(f[1]), Category = categories[f[2]],
                Name = f[3], Street = f[4], Postcode = f[5], City = f[6], State = f[7], Phone = f[8],
            }).ToList();
        }

        IEnumerable<string[]> Lines(string file)
        {
            return File.ReadAllLines(DataFile(file)).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|').Select(f => f.Trim()).ToArray());
        }

        /// <summary>Whether a place answers the query: any of its "a OR b" alternatives (quotes dropped) names the place's
        /// category, or, for a text search, is part of the place's name.</summary>
        static bool Matches(Place p, string query, bool byCategory)
        {
            return query.Split(new[] { " OR " }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim().Trim('"').Trim()).Where(t => t.Length > 0)
                .Any(t => p.Category.Names.Any(n => Same(n, t)) || (!byCategory && Contains(p.Name, t)));
        }

        static IEnumerable<Place> Nearest(IEnumerable<Place> places, double lat, double lon)
        {
            return places.OrderBy(p => Distance(lat, lon, p.Latitude, p.Longitude));
        }

        static readonly CompareInfo Compare = CultureInfo.InvariantCulture.CompareInfo;
        const CompareOptions Loose = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
        static bool Same(string a, string b) { return Compare.Compare(a, b, Loose) == 0; }
        static bool Contains(string text, string part) { return Compare.IndexOf(text, part, Loose) >= 0; }

        static double Number(string s)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
        }

        static double[] Numbers(string s)
        {
            return (s ?? "").Split(',').Select(f => double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? (double?)v : null)
                .Where(v => v != null).Select(v => v.Value).ToArray();
        }

        static string Text(double d) { return d.ToString(CultureInfo.InvariantCulture); }
    }
}
