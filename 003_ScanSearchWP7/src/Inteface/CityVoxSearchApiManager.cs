/*
 * Queries a remote local-search service for points of interest around a coordinate and returns
 * them as POIItem objects. GetPOIItems builds the request URL and starts an asynchronous download.
 * It then blocks, polling a counter that the completion handler raises, until the answer arrives,
 * CancelPOILoading is set or the wait runs out. The handler parses the XML into the list passed as
 * the download's user state. Only an answer belonging to the latest call moves the shared counters
 * poiPageCount and successfulPoiPageCount, which are tied to that call through pendingPoiList.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Globalization;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Inteface
{
    public class CityVoxSearchApiManager
    {
        /// <summary>
        /// Only the wait loop reads this flag, and nothing here sets it back to false. Once it is
        /// set, every later call stops waiting at once and returns whatever its list holds.
        /// </summary>
        public bool CancelPOILoading = false;

        public List<POIItem> GetPOIItems(double latitude, double longitude, string query, double radius, POICategory category)
        {
            string category_string = GetCategoryString(category);
            // InvariantCulture keeps '.' as the decimal separator whatever the phone's culture, so
            // 48.85 is never written as 48,85. Longitude goes in as xc and latitude as yc.
            string poi_url = searchUrlBase + string.Format(CultureInfo.InvariantCulture,
                "bhv=searchspa&act={0}&xc={1}&yc={2}&rad={3}&geosort=on", category_string, longitude, latitude, radius);
            // Reset on each call; the handler raises them and the wait below reads poiPageCount.
            // The list marks this call's answer, so a late answer to an earlier call counts for
            // none.
            List<POIItem> poi_list = pendingPoiList = new List<POIItem>();
            poiPageCount = 0;
            successfulPoiPageCount = 0;

            if (string.IsNullOrEmpty(query) || query.StartsWith("category:"))
                query = " ";

            //convert radius into miles
            radius = radius / AppConfigManager.MeterPerMile;

            Debug.WriteLine("Try to get poi at ({0}, {1}), q={2}, category={3}, r={4}", latitude, longitude, query, category_string, radius);

            Debug.WriteLine("Request url : " + poi_url);

            // Send the information to the server for processing
            try
            {
                WebClient client = APIManager.sharedAPIManager.GetWebClient();
                client.Encoding = Encoding.GetEncoding("ISO-8859-1");
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(getPOIItem_DownloadStringCompleted);
                // The list travels as user state, so the handler fills this call's own list.
                client.DownloadStringAsync(new Uri(poi_url), poi_list);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error in sending request for poi :" + e);
                return poi_list;
            }
            Debug.WriteLine("Sent all POI request. Now waiting for responses");
            // This counts 100 ms polls, so the wait lasts up to about 150 seconds, and the calling
            // thread is blocked the whole time. If the completion event is dispatched to this same
            // thread, it cannot run before the loop ends.
            int timeout = 1500;

            while ((poiPageCount < 1) && (CancelPOILoading == false))
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
                if (--timeout <= 0)
                {
                    Debug.WriteLine("Retrieving POI timeout {0}/{1}", poiPageCount, 1);
                    break;
                }
            }
            // This is 1 when this call's answer arrived without a download error and its XML could
            // be loaded; on error, timeout or cancel it is 0.
            APIManager.sharedAPIManager.numPOIPages = successfulPoiPageCount;
            Debug.WriteLine("Total {0} POIs are gathered.", poi_list.Count);
            return poi_list;
        }

        /// <summary>
        /// Parsing the response result for the poi queries
        /// </summary>
        private void getPOIItem_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    // An answer to an earlier call still fills that call's own list here, even if
                    // its caller has already returned.
                    List<POIItem> poi_List = (List<POIItem>)e.UserState;
                    parsePOIData(e.Result, poi_List);
                    if (e.UserState == pendingPoiList)
                        successfulPoiPageCount++;
                }
                else
                    Debug.WriteLine(e.Error);
    
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error in getPOIItem_UploadStringCompleted :" + ex.Message);
            }
            // This is counted after an error too, so the waiting call stops at once instead of
            // running to its timeout.
            if (e.UserState == pendingPoiList)
                poiPageCount++;
        }

        /// <summary>
        /// Parse POI data from xml
        /// </summary>
        void parsePOIData(string xmldata, List<POIItem> poi_list)
        {
            // Malformed XML throws here, outside the try below. The completion handler catches it
            // and leaves successfulPoiPageCount unchanged.
            XElement root = XElement.Parse(xmldata);
            if (root != null)
            {
                try
                {
                    int poiCount = 0;
                    foreach (XElement response in root.Elements("service"))
                    {
                        // Only items under a service element named SUBSCRIBER are read.
                        if (response.Attribute("name").Value == "SUBSCRIBER")
                        {
                            foreach (XElement element in response.Elements("item"))
                            {
                                POIItem poiItem = new POIItem();
                                poiItem.Title = element.Element("name").Value;
                                poiItem.Telephone = element.Element("telmain").Value;
                                XElement add = element.Element("address");
                                // GY holds latitude and GX longitude, matching yc and xc in the
                                // request.
                                poiItem.Latitude = double.Parse(add.Attribute("GY").Value, CultureInfo.InvariantCulture);
                                poiItem.Longitude = double.Parse(add.Attribute("GX").Value, CultureInfo.InvariantCulture);
                                // The address joins street, zip code and locality with single
                                // spaces.
                                poiItem.Address = add.Element("street").Value + " " + add.Element("loc").Attribute("zipcode").Value + " " + add.Element("loc").Value;
                                poiCount++;
                                // The list is locked because it also belongs to the caller of
                                // GetPOIItems, while this code runs in the completion handler.
                                lock (poi_list)
                                {
                                    poi_list.Add(poiItem);
                                }
                            }
                        }
                    }
                }
                catch (NullReferenceException e)
                {
                    Debug.WriteLine("Malformed or null response in getting poi : {0}\n{1}", xmldata,e);
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Exception in getting poi : " + e);
                }
            }
        }
        string GetCategoryString(POICategory category)
        {
            // Maps the category to the act value of the query string. Values containing a %-escape
            // are inserted as written, and unlisted categories fall back to restaurants.
            switch (category)
            {
                case POICategory.POI_RESTAURANT:
                    return "restaurants";
                case POICategory.POI_COFFEE:
                    return "salons de the";
                case POICategory.POI_DRINK:
                    return "bars";
                case POICategory.POI_HOTEL:
                    return "h%F4tels";
                case POICategory.POI_TRANSIT:
                    return "gare sncf";
                case POICategory.POI_CONVENIENCE:
                    return "";
                case POICategory.POI_BANK:
                    return "banques";
                case POICategory.POI_SCHOOL:
                    return "ecoles";
                case POICategory.POI_SHOPPING:
                    return "";
                case POICategory.POI_MEDICAL:
                    return "h%F4pitaux";
                case POICategory.POI_PHARMACY:
                    return "pharmacies";
                case POICategory.POI_POLICE:
                    return "police";
                case POICategory.POI_GOVERNMENT:
                    return "";
                default:
                    return "restaurants";
            }
        }
        private string searchUrlBase = "http://local.search.ke.voila.fr/fr/windowsphone7/xml/fullxml?";
        int poiPageCount = 0, successfulPoiPageCount = 0;
        List<POIItem> pendingPoiList;
    }

}
