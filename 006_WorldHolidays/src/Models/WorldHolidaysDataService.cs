using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Resources;
using System.Windows;

namespace WorldHolidays.Models
{
    /// <summary>
    /// The Holiday Data Service
    /// Get data for a country with a specific year and country code
    /// </summary>
    public static class WorldHolidaysDataService
    {
        private static WorldHolidaysYearData CachedData;
        private static int CachedYear;
        //force to read data from XML Config File
        static WorldHolidaysDataService()
        {
            CachedYear = -1;
            CachedData = null;
        }

        /// <summary>
        /// Only one year is cached at a time. Switching years reloads and parses the whole file.
        /// </summary>
        public static List<Holiday> GetHolidaysData(int year, int code)
        {
            //It's better that cache all records on a year instead of only one country.
            if (year != CachedYear)
            {
                // Any error from a missing or malformed file is swallowed. CachedYear is set only
                // after a successful parse, so the same year is tried again on the next call.
                try
                {
                    //build data again
                    StreamResourceInfo sri = App.GetResourceStream(new Uri(
                        string.Format("WorldHolidays;component/Data/{0}.xml", year),
                        UriKind.RelativeOrAbsolute));
                    XmlSerializer xs = new XmlSerializer(typeof(WorldHolidaysYearData));
                    WorldHolidaysYearData result;
                    using (sri.Stream)
                        result = xs.Deserialize(sri.Stream) as WorldHolidaysYearData;
                    CachedData = result;
                    CachedYear = year;
                }
                catch (Exception)//do not process
                {
                    // No data for this year: drop the cached year so that none of its holidays are shown.
                    CachedData = null;
                    CachedYear = -1;
                }
            }

            // Null means no data or no matching country. Callers must handle null, not an empty
            // list.
            if (CachedData == null)
                return null;

            CountryData country =
                CachedData.CountryList.Where(c => c.CountryCode == code).FirstOrDefault();
            if (country == null)
                return null;

            // Returns the cached list itself, so changes made by a caller affect every later call
            // for this year.
            return country.HolidayList;
        }
    }

    [XmlRoot("WorldHolidayXmlData")]
    public class WorldHolidaysYearData
    {
        [XmlAttribute]
        public string Year { get; set; }
        [XmlElement]
        public List<CountryData> CountryList { get; set; }
    }

    public class CountryData
    {
        /// <summary>
        /// Matches the numeric keys of CountryNameTable.
        /// </summary>
        [XmlAttribute(AttributeName = "Country")]
        public int CountryCode { get; set; }
        [XmlElement]
        public List<Holiday> HolidayList { get; set; }
    }

    public class Holiday
    {
        [XmlElement]
        public DateTime Date { get; set; }
        [XmlElement]
        public string Name { get; set; }
    }
}
