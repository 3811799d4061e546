/*
 * Loads the region catalog once, in the static constructor, by XML-deserializing the WorldTime.xml
 * component resource of the WorldClock assembly. It then answers keyword searches over that
 * catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WorldClock.Models
{
    public static class WorldClockDataService
    {
        private static WorldClockData _data;

        static WorldClockDataService()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WorldClockData));
            _data = (WorldClockData)serializer.Deserialize(App.GetResourceStream( new Uri("/WorldClock;component/WorldTime.xml", UriKind.RelativeOrAbsolute)).Stream);
        }

        public static IEnumerable<Region> SearchRegion(string keyword)
        {
            if (_data == null) return null;

            // Only City and Country are lowered here, so matching ignores case only when keyword
            // is already lower-case, as RegionSearchViewModel.Keyword makes it. An empty keyword
            // matches every region. The query is lazy and ordered by City.
            return _data.Regions
                        .Where(r => r.City.ToLower()
                                          .Contains(keyword) ||
                                    r.Country.ToLower()
                                             .Contains(keyword))
                        .OrderBy(r => r.City);
        }
    }
}
