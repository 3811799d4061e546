// Stand-in for the web services 003 calls, answered by host and path from a small data set (Data/, or a folder
// the phone names, file by file): the lookup service's device login and update.xml (api.lookupservice.example)
// and Bing MobileSearch's reverse geocoding (api.m.bing.net), which names the address in the data nearest to
// the position. The answers take the shapes the app's parsers read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace StandIn.WebServices
{
    public sealed partial class Services
    {
        static readonly XNamespace Search = "http://schemas.microsoft.com/MobileSearch/v1/Search/metadata";
        /// <summary>The farthest an address may be from the position to be named for it.</summary>
        const double MaxAddressDistance = 50000;

        readonly string defaults = Path.Combine(AppContext.BaseDirectory, "WebServices");

        /// <summary>A folder whose files replace the default data files of the same name; null for the defaults.</summary>
        public string DataFolder;

        /// <summary>A data file: the named folder's, else the default one.</summary>
        public string DataFile(string name)
        {
            var own = DataFolder == null ? null : Path.Combine(DataFolder, name);
            return own != null && File.Exists(own) ? own : Path.Combine(defaults, name);
        }

        public Answer Answer(Request r)
        {
            var host = r.Url.Host.ToLowerInvariant();
            var path = r.Url.AbsolutePath.ToLowerInvariant();
            if (host == "api.lookupservice.example" && path == "/user/login-device" && r.Method == "POST") return Login(r);
            if (host == "api.lookupservice.example" && path == "/update.xml") return WebServices.Answer.Text(200, "text/xml; charset=utf-8", File.ReadAllText(DataFile("update.xml")));
            if (host == "wmapi.lookupservice.example") return Scan(r, path);
            if (GoogleAddress(r, host, path) is WebServices.Answer address) return address;
            var street = StreetAnswer(r, host, path);
            if (street != null) return street;
            if (host == "api.m.bing.net" && path == "/searchservice/search.svc/rest/") return BingRest(r);
            return WebServices.Answer.NotFound(r);
        }

        /// <summary>device_id = "WP7,version,unique id,country+operator,culture": a new session key.</summary>
        Answer Login(Request r)
        {
            var form = Request.Fields(Encoding.UTF8.GetString(r.Body));
            var id = form.TryGetValue("device_id", out var v) ? v.Split(',') : new string[0];
            if (id.Length != 5 || id[0] != "WP7" || !Guid.TryParse(id[2], out _))
                return WebServices.Answer.Xml(new XElement("Response", new XElement("Error", "Unknown device")));
            return WebServices.Answer.Xml(new XElement("Response", new XElement("Result", new XElement("SessionKey", Guid.NewGuid().ToString("N")))));
        }

        Answer BingRest(Request r)
        {
            var q = Request.Fields(r.Url.Query);
            q.TryGetValue("domains", out var domains);
            if (string.Equals(domains, "ReverseGeocoding", StringComparison.OrdinalIgnoreCase)) return ReverseGeocode(q);
            return WebServices.Answer.Text(400, "text/plain", "Unsupported domain " + domains);
        }

        /// <summary>latLong = "lat lon": the nearest address in the data, or no domain results when none is near.</summary>
        Answer ReverseGeocode(Dictionary<string, string> q)
        {
            var ll = (q.TryGetValue("latLong", out var v) ? v : "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ll.Length != 2 || !double.TryParse(ll[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(ll[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                return WebServices.Answer.Text(400, "text/plain", "latLong must be \"latitude longitude\"");
            var nearest = Addresses().Select(a => (a, d: Distance(lat, lon, a.Latitude, a.Longitude))).Where(x => x.d <= MaxAddressDistance)
                .OrderBy(x => x.d).Select(x => x.a).FirstOrDefault();
            var results = new XElement(Search + "Results");
            if (nearest != null)
                results.Add(new XElement(Search + "DomainResults",
                    new XElement(Search + "TopLocation",
                        new XElement(Search + "LocationInformation",
                            new XElement(Search + "Address",
                                new XElement(Search + "FormattedAddress", nearest.FormattedAddress),
                                new XElement(Search + "Locality", nearest.Locality))))));
            return WebServices.Answer.Xml(new XElement(Search + "SearchResponse", new XElement(Search + "QueryResults", results)));
        }

        public sealed class Address
        {
            public double Latitude, Longitude;
            public string FormattedAddress, Locality;
        }

        /// <summary>addresses.txt: one address a line, "latitude|longitude|formatted address|locality".</summary>
        public List<Address> Addresses()
        {
            return File.ReadAllLines(DataFile("addresses.txt")).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')).Select(f => new Address
            {
                Latitude = double.Parse(f[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(f[1], CultureInfo.InvariantCulture),
                FormattedAddress = f[2].Trim(),
                Locality = f[3].Trim(),
            }).ToList();
        }

        /// <summary>Great-circle distance in metres.</summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLon = (lon2 - lon1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
