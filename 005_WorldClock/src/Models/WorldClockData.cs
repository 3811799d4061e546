/*
 * The XML shape of the bundled region list: a regions root element holding repeated region
 * elements, each read into a Region.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorldClock.Models
{
    [XmlRoot("regions")]
    public class WorldClockData
    {
        public WorldClockData()
        {
            Regions = new List<Region>();
        }

        [XmlElement("region")]
        public List<Region> Regions { get; set; }
    }
}
