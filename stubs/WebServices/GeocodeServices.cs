// Stand-in for Google local search answering an address, as 003's calibration page asks it (q = the address, a
// near-zero sspn around sll): when no place of the data in the search box matches the text, the first address or
// place address that holds every word of the text is the one result, its coordinates and address, as Google's local
// search gave an address result for a query that named one. Bing's geocoding is in StreetServices (Geocode).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace StandIn.WebServices
{
    public sealed partial class Services
    {
        /// <summary>A Google local search that finds no place but names an address: that address; else null.</summary>
        Answer GoogleAddress(Request r, string host, string path)
        {
            if (host != "ajax.googleapis.com" || path != "/ajax/services/search/local") return null;
            var q = Request.Fields(r.Url.Query);
            var query = q.GetValueOrDefault("q") ?? "";
            double[] sll = Numbers(q.GetValueOrDefault("sll")), sspn = Numbers(q.GetValueOrDefault("sspn"));
            if (query.StartsWith("category:", StringComparison.OrdinalIgnoreCase) || sll.Length != 2 || sspn.Length != 2) return null;
            if (Places().Any(p => InSpan(p, sll, sspn) && Matches(p, query, false))) return null;
            var words = query.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var hit = Addresses().Select(a => (a.FormattedAddress, a.Latitude, a.Longitude, City: a.Locality))
                .Concat(Places().Select(p => (p.FormattedAddress, p.Latitude, p.Longitude, p.City)))
                .Where(c => words.Length > 0 && words.All(w => Contains(c.FormattedAddress, w))).Take(1).ToList();
            if (hit.Count == 0) return null;
            return GoogleAnswer(hit.Select(c => (object)new
            {
                GsearchResultClass = "GlocalSearch",
                lat = c.Latitude.ToString(CultureInfo.InvariantCulture),
                lng = c.Longitude.ToString(CultureInfo.InvariantCulture),
                titleNoFormatting = c.FormattedAddress,
                streetAddress = c.FormattedAddress.Split(',')[0],
                city = c.City,
            }));
        }
    }
}
