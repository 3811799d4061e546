/*
 * Fetches weather, forward and reverse geocoding and nearby points of interest from Bing's mobile
 * search service and the MSN weather feed, and parses each XML reply with LINQ to XML. Both
 * weather methods block the calling thread on an AutoResetEvent until their completion handler has
 * filled the WeatherInfo that was passed as the request's user state. The two geocoding methods
 * return at once, and their parsers hand the result to APIManager.sharedAPIManager. The POI search
 * posts three paged requests and polls instance counters, which its completion handler bumps,
 * until every page has finished, the search is cancelled or it times out. Missing XML elements
 * surface as NullReferenceException, which is caught and logged, so a bad reply leaves default
 * values rather than failing the call.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Windows;
using System.Windows.Resources;
using System.Xml.Linq;
using System.Xml.Serialization;

using ScanSearchWP7.DataModel;
using ScanSearchWP7.Utils;
using System.Threading;
using Microsoft.Phone.Tasks;
using System.Globalization;

namespace ScanSearchWP7.Inteface
{
    /// <summary>
    /// Holds per-instance state for the two blocking weather calls and for the POI search, so a new
    /// GetPOIItems call on the same instance resets the counters that an earlier call may still be
    /// polling.
    /// </summary>
    public class BingSearchAPIManager
    {
        /// <summary>
        /// Host name shared by the REST endpoint below and the XML POST endpoint that GetPOIItems
        /// builds.
        /// </summary>
        private static string bingIpAddr = "api.m.bing.net";
        /// <summary>
        /// Base REST query with the application id and a fixed culture; every GET request appends
        /// its own parameters, each starting with '&amp;', to this string.
        /// </summary>
        private static string searchUrlBase = "http://" + bingIpAddr + "/SearchService/search.svc/rest/"
                                            + "?appId=" + "YOUR_BING_APP_ID"
                                            + "&culture=en-Us";

        private const string acceptEncoding = "gzip";

        /// <summary>
        /// Created lazily and shared by every Bing weather call on this instance; being auto-reset,
        /// each Set releases one WaitOne and then closes again.
        /// </summary>
        private AutoResetEvent weatherAsyncEvent;

        /// <summary>
        /// Read before each POI request is sent and on each pass of the wait loop; when it is true
        /// after the wait, open requests get CancelAsync. Nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool CancelPOILoading = false;
        /// <summary>
        /// Number of pages of the current POI search that have completed, whether or not they
        /// succeeded; the wait loop ends when it reaches the page count.
        /// </summary>
        private int poiPageCount = 0;
        /// <summary>
        /// Number of pages of the current POI search that parsed without an exception; published as
        /// numPOIPages when the search ends.
        /// </summary>
        private int successfulPoiPageCount = 0;
        /// <summary>
        /// The result list of the newest GetPOIItems call; completion handlers compare their user
        /// state with it to decide whether to touch the counters.
        /// </summary>
        private List<POIItem> pendingPoiList;

        /// <summary>
        /// Kept apart from weatherAsyncEvent so that a completed MSN request can never release a
        /// caller waiting on a Bing weather request, or the reverse.
        /// </summary>
        private AutoResetEvent msnWeatherAsyncEvent;

        // for the Location Delay case
        public WeatherInfo GetWeather(string cityName)
        {
            // The object is returned on every path; when the city name is empty or the request
            // fails, only CityName is set.
            WeatherInfo weatherInfo = new WeatherInfo();
            weatherInfo.CityName = cityName;

            if (string.IsNullOrEmpty(cityName))
            {
                Utils.Debug.WriteLine("No city name available to get weather");
                return weatherInfo;
            }

            Utils.Debug.WriteLine("Try to get weather of {0} using Bing ", cityName);
            // The city name is URL-encoded so that spaces or commas in it cannot split the query
            // parameters.
            string url = searchUrlBase + String.Format("&q=weather,{0}&domains=Weather", HttpUtility.UrlEncode(cityName));

            // Made before the request, as the answer may come before the request call returns.
            if (weatherAsyncEvent == null)
            {
                weatherAsyncEvent = new AutoResetEvent(false);
            }
            try
            {
                WebClient webClient = APIManager.sharedAPIManager.GetWebClient();
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(weatherClient_DownloadStringCompleted);
                // Passing weatherInfo as user state makes the completion handler fill the same
                // object this method returns after the wait.
                webClient.DownloadStringAsync(new Uri(url), weatherInfo);
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in sending request for weather :" + err);
                // Returns without waiting, because no completion will ever signal the event for a
                // request that was never sent.
                return weatherInfo;
            }

            // Waits with no timeout, so the call returns only once the completion handler has run
            // and set the event.
            weatherAsyncEvent.WaitOne();
            return weatherInfo;
        }

        // called in the main thread in response to the async server query
        private void weatherClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            Utils.Debug.WriteLine("weatherClient_DownloadStringCompleted");
            try
            {
                // On a network error nothing is parsed, so the caller receives the object with
                // only CityName set.
                if (e.Error == null)
                {
                    WeatherInfo weatherInfo = (WeatherInfo)e.UserState;
                    parseWeatherData(weatherInfo, e.Result);
                }
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in weatherClient_DownloadStringCompleted :" + err);
            }
            // Set outside the try so the blocked caller is released even when parsing throws, for
            // example a FormatException from int.Parse that the parser does not catch.
            weatherAsyncEvent.Set();
        }

        private void parseWeatherData(WeatherInfo weather, string xmldata)
        {
            // Replaced before parsing, so even a reply that fails early leaves an empty, non-null
            // forecast list.
            weather.Forecasts = new List<WeatherForecast>();

            XNamespace ns1 = "http://schemas.microsoft.com/MobileSearch/v1/Search/metadata";
            XElement xweatherdata = XElement.Parse(xmldata);
            if (xweatherdata != null)
            {
                try
                {
                    // If any element on this path is missing, Element returns null and the next
                    // call throws NullReferenceException, which the catch below logs, leaving the
                    // fields parsed so far.
                    XElement weatherConditions = xweatherdata
                        .Element(ns1 + "QueryResults")
                        .Element(ns1 + "Results")
                        .Element(ns1 + "DomainResults")
                        .Element(ns1 + "Results")
                        .Element(ns1 + "SearchResultBase")
                        .Element(ns1 + "WeatherConditions");

                    int index = 0;
                    foreach (XElement condition in weatherConditions.Elements())
                    {
                        // The first child holds the current conditions; every later child becomes
                        // one forecast day, in document order.
                        if (index == 0)
                        {
                            weather.TemperatureF = int.Parse(condition.Element(ns1 + "CurrentTemperature").Value);
                            weather.Condition = condition.Element(ns1 + "SkyCondition").Value;
                            weather.IconPath = condition.Element(ns1 + "SkyImageUrl").Value;
                            weather.WeatherStatus = parseWeatherString(weather.Condition);
                        }
                        else
                        {
                            WeatherForecast forecast = new WeatherForecast();
                            forecast.DayOfWeek = condition.Element(ns1 + "DayOfWeek").Value;
                            forecast.IconPath = condition.Element(ns1 + "SkyImageUrl").Value;

                            char[] delimiter = new char[] { '/' };
                            // The value is split on '/', so "75/58" gives a high of 75 and a low
                            // of 58; a value without '/' throws IndexOutOfRangeException, which
                            // escapes this catch and reaches the handler's.
                            string[] temp = condition.Element(ns1 + "HighLowTemperature").Value.Split(delimiter);
                            forecast.HighTemperature = int.Parse(temp[0], CultureInfo.InvariantCulture);
                            forecast.LowTemperature = int.Parse(temp[1], CultureInfo.InvariantCulture);
                            forecast.WeatherStatus = parseWeatherString(condition.Element(ns1 + "SkyCondition").Value);
                            weather.Forecasts.Add(forecast);
                        }
                        index++;
                    }
                    Utils.Debug.WriteLine("Current weather condition : {0}", weather.Condition);
                }
                catch(NullReferenceException e)
                {
                    Utils.Debug.WriteLine("Malformed or null response in weather search :" + e);
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on Bing's sky text; for example "Light Showers" gives
        /// CHANCE_OF_RAIN, while any text not listed, such as "light showers", falls to
        /// MOSTLY_SUNNY.
        /// </summary>
        private WeatherCondition parseWeatherString(string weather)
        {
            WeatherCondition retVal;
            switch (weather)
            {
                case "Mostly Cloudy":
                    retVal = WeatherCondition.MOSTLY_CLOUDY;
                    break;
                case "Showers":
                case "Light Showers":
                case "Afternoon Rain":
                case "Morning Rain":
                    retVal = WeatherCondition.CHANCE_OF_RAIN;
                    break;
                case "Rain":
                    retVal = WeatherCondition.RAIN;
                    break;
                case "Sunny (Clear)":
                case "Clear":
                    retVal = WeatherCondition.SUNNY;
                    break;
                case "Cloudy":
                    retVal = WeatherCondition.CLOUDY;
                    break;
                case "Fair":
                    retVal = WeatherCondition.MOSTLY_SUNNY;
                    break;
                case "Afternoon Cloudy":
                case "Partly Cloudy":
                    retVal = WeatherCondition.PARTLY_CLOUDY;
                    break;
                case "Thunderstorms":
                    retVal = WeatherCondition.THUNDERSTORM;
                    break;
                case "Scattered Thunderstorms":
                    retVal = WeatherCondition.CHANCE_OF_TSTORM;
                    break;
                case "Fog":
                    retVal = WeatherCondition.FOG;
                    break;

                default:
                    retVal = WeatherCondition.MOSTLY_SUNNY;
                    break;
            }

            return retVal;
        }

        // for the Location Delay case
        public void GetAddressFromLocation(double latitude, double longitude)
        {
            Utils.Debug.WriteLine("Try to get address at ({0}, {1})", latitude, longitude);
            // Invariant culture keeps '.' as the decimal mark whatever the phone's locale, and %20
            // separates the two values, so 47.6 and -122.3 give "latLong=47.6%20-122.3".
            String url = searchUrlBase + String.Format(CultureInfo.InvariantCulture, "&domains=ReverseGeocoding&properties=0&latLong={0}%20{1}", latitude, longitude);
            try
            {
                WebClient webClient = APIManager.sharedAPIManager.GetWebClient();
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(reverseGeocodingClient_DownloadStringCompleted);
                // No user state is passed; the result reaches the rest of the app only through the
                // APIManager callback made in parseReverseGeocodingData.
                webClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception e)
            {
                Utils.Debug.WriteLine("Error in sending request for reverse geocoding (url={0}) : {1} ", url, e.ToString());
            }
        }

        // called in the main thread in response to the async server query
        private void reverseGeocodingClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            Utils.Debug.WriteLine("reverseGeocodingClient_DownloadStringCompleted");
            try
            {
                if (e.Error == null)
                {
                    parseReverseGeocodingData(e.Result);
                }
                else
                {
                    // Errors are only logged, so the APIManager callback is not made for a failed
                    // request.
                    Utils.Debug.WriteLine("reverseGeocodingClient_DownloadStringCompleted returned error : " + e.Error.ToString());
                }
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in reverseGeocodingClient_DownloadStringCompleted :" + err);
            }
        }

        /// <summary>
        /// The callback to APIManager is made after the try, so a reply without the expected path
        /// still reports, with null address and city, or with the address alone when only Locality
        /// is missing.
        /// </summary>
        private void parseReverseGeocodingData(string xmldata)
        {
            XNamespace ns1 = "http://schemas.microsoft.com/MobileSearch/v1/Search/metadata";
            XElement root = XElement.Parse(xmldata);

            string address = null;
            string city = null;
            if (root != null)
            {
                try
                {
                    // Same null-chain approach as the weather parser: a missing step throws
                    // NullReferenceException, which is caught below.
                    XElement addressElem = root
                        .Element(ns1 + "QueryResults")
                        .Element(ns1 + "Results")
                        .Element(ns1 + "DomainResults")
                        .Element(ns1 + "TopLocation")
                        .Element(ns1 + "LocationInformation")
                        .Element(ns1 + "Address");

                    address = addressElem.Element(ns1 + "FormattedAddress").Value;
                    city = addressElem.Element(ns1 + "Locality").Value;
                }
                catch (NullReferenceException e)
                {
                    Utils.Debug.WriteLine("Malformed or null response in reverse-geocoding :" + e);
                }
                
                APIManager.sharedAPIManager.BingReverseGeocodeCompleted(address, city);
                Utils.Debug.WriteLine("City={0}, Address={1}", city, address);
            }
        }

        // for the Location Delay case
        public void GetLocationFromAddress(string address, double latitude, double longitude)
        {
            // An empty address returns without a request and without any call to
            // BingGeocodingCompleted.
            if (string.IsNullOrEmpty(address))
            {
                Utils.Debug.WriteLine("No address name available to get location");
                return;
            }

            Utils.Debug.WriteLine("Try to get location from address ({0})", address);
            // The address is URL-encoded into the q parameter and the reply is limited to the
            // Geocoding domain.
            string url = searchUrlBase + String.Format("&q={0}&domains=Geocoding", HttpUtility.UrlEncode(address));
           
            try
            {
                WebClient webClient = APIManager.sharedAPIManager.GetWebClient();
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(geocodingClient_DownloadStringCompleted);
                // As with reverse geocoding, the answer is delivered only by the completion
                // handler through APIManager.
                webClient.DownloadStringAsync(new Uri(url));
            }
            catch (Exception e)
            {
                Utils.Debug.WriteLine("Error in sending request for geocoding :" + e);
            }
        }

        // called in the main thread in response to the async server query
        private void geocodingClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            Utils.Debug.WriteLine("geocodingClient_DownloadStringCompleted");
            try
            {
                if (e.Error == null)
                {
                    parseGeocodingData(e.Result);
                }
                else
                {
                    Utils.Debug.WriteLine(e.Error);
                }
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in geocodingClient_DownloadStringCompleted :" + err);
            }
        }

        /// <summary>
        /// Reads the top location's coordinate, whose Latitude and Longitude children are in the
        /// Common namespace rather than the Search namespace.
        /// </summary>
        private void parseGeocodingData(string xmldata)
        {
            XNamespace ns1 = "http://schemas.microsoft.com/MobileSearch/v1/Search/metadata";
            XNamespace ns2 = "http://schemas.microsoft.com/MobileSearch/v1/Common/metadata";
            XElement root = XElement.Parse(xmldata);

            // These stay 0 when the reply lacks the coordinate path, so a malformed reply reports
            // (0, 0) to BingGeocodingCompleted.
            double latitude = 0;
            double longitude = 0;
            if (root != null)
            {
                try
                {
                    XElement coordinate = root
                        .Element(ns1 + "QueryResults")
                        .Element(ns1 + "Results")
                        .Element(ns1 + "DomainResults")
                        .Element(ns1 + "TopLocation")
                        .Element(ns1 + "LocationInformation")
                        .Element(ns1 + "Coordinate");
                    latitude = double.Parse(coordinate.Element(ns2 + "Latitude").Value, CultureInfo.InvariantCulture);
                    longitude = double.Parse(coordinate.Element(ns2 + "Longitude").Value, CultureInfo.InvariantCulture);

                }
                catch(NullReferenceException e)
                {
                    Utils.Debug.WriteLine("Malformed or null response in geocoding :" + e);
                }
  
                APIManager.sharedAPIManager.BingGeocodingCompleted(latitude, longitude);
                Utils.Debug.WriteLine("Location found from address : latitude={0}, longitude={1}", latitude, longitude);
            }
        }

        /// <summary>
        /// Blocks the calling thread until all pages finish, the search is cancelled or the timeout
        /// runs out, then returns one list built from all pages with duplicates removed; radius
        /// comes in meters.
        /// </summary>
        public List<POIItem> GetPOIItems(double latitude, double longitude, string query, double radius, POICategory category)
        {
            // The category becomes the numeric LocalID placed in the request body.
            int localId = GetLocalIdFromCategory(category);
            // POI requests use the XML POST endpoint instead of the REST GET base used by the
            // other calls.
            string urlbase = "http://" + bingIpAddr + "/SearchService/Search.svc/xml/";
            // Format slots: {0} latitude, {1} longitude, {2} LocalID, {3} result offset, {4} page
            // size, {5} radius in miles, {6} the query text.
            string searchFormat = @"
<ClientRequest xmlns=""http://schemas.microsoft.com/MobileSearch/v1/Search/metadata"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
<Context><ApplicationId>YOUR_BING_APP_ID</ApplicationId><Culture>en-us</Culture></Context>
<Queries><QueryInformation><Domains><DomainInformation><Domain>Local</Domain>
<Range><Count>{4}</Count><Start>{3}</Start></Range></DomainInformation></Domains>
<Locations><Location><EntityType>PopulatedPlace</EntityType>
<LocationInformation><Coordinate xmlns:a=""http://schemas.microsoft.com/MobileSearch/v1/Common/metadata"">
<a:Latitude>{0}</a:Latitude><a:Longitude>{1}</a:Longitude></Coordinate>
<LocationType>PopulatedPlace</LocationType><Offset>0</Offset></LocationInformation></Location></Locations>
<Properties xmlns:a=""http://schemas.microsoft.com/2003/10/Serialization/Arrays"">
<a:KeyValueOfstringstring><a:Key>Category</a:Key><a:Value>true</a:Value></a:KeyValueOfstringstring>
<a:KeyValueOfstringstring><a:Key>LocalID</a:Key><a:Value>{2}</a:Value></a:KeyValueOfstringstring></Properties>
<QueryString>{6}</QueryString>
<SearchRadius>{5}</SearchRadius></QueryInformation></Queries></ClientRequest>";
            
            // Both counters are instance fields that the upload handler increments, so they are
            // reset at the start of each call before any request goes out. The list marks this
            // call's answers, so late answers to an earlier call count for none.
            List<POIItem> poi_list = pendingPoiList = new List<POIItem>();
            successfulPoiPageCount = poiPageCount = 0;

            // With no free-text query, or one that starts with "category:", the text becomes a
            // single space, so only the LocalID category narrows the search.
            if (string.IsNullOrEmpty(query) || query.StartsWith("category:"))
            {
                query = " ";
            }
            // parsePOIData multiplies distances by the same factor to get meters back, so the
            // radius here goes out in miles.
            radius /= AppConfigManager.MeterPerMile;     // convert to (float) mile

            Utils.Debug.WriteLine("Try to get poi at ({0}, {1}), q={2}, id={3}, r={4}", latitude, longitude, query, localId, radius);

            // Three pages of ten: page i asks for Start = i * 10, so the pages start at 0, 10 and
            // 20, for at most 30 results.
            const int PAGE_COUNT = 3;
            const int COUNT_PER_PAGE = 10;
            WebClient[] webClient = new WebClient[PAGE_COUNT];

            for (int i = 0; i < PAGE_COUNT; ++i)
            {
                // Invariant culture keeps '.' in the numbers, and HtmlEncode escapes the query
                // because it sits inside XML text; for example "A&W" is sent as "A&amp;W".
                string search = String.Format(CultureInfo.InvariantCulture, searchFormat, latitude, longitude, localId, i * COUNT_PER_PAGE, COUNT_PER_PAGE, radius, HttpUtility.HtmlEncode(query));
                Utils.Debug.WriteLine("Sending POI request #{0}...", i);
                try
                {
                    // Breaking here leaves the later clients null; the wait loop then exits at
                    // once because the flag is still true.
                    if (CancelPOILoading)
                    {
                        break;
                    }

                    webClient[i] = APIManager.sharedAPIManager.GetWebClient();
                    webClient[i].Headers["Content-Type"] = "text/xml; charset=utf-8";
                    webClient[i].UploadStringCompleted += new UploadStringCompletedEventHandler(getPOIItem_UploadStringCompleted);
                    // poi_list as user state lets each completion add into this call's list and be
                    // matched against pendingPoiList.
                    webClient[i].UploadStringAsync(new Uri(urlbase), "POST", search, poi_list);
                    Utils.Debug.WriteLine("...request #{0} sent.", i);
                }
                catch (Exception e)
                {
                    Utils.Debug.WriteLine("Error in requesting POI{0} : {1} ", i, e.Message);
                    // Returns at once with whatever has already arrived and without setting
                    // numPOIPages; requests sent before the failure keep running and can still add
                    // to the returned list.
                    return poi_list;
                }
            }
            Utils.Debug.WriteLine("Sent all POI request. Now waiting for responses");

            // 1500 passes of 100 ms each, so the wait ends after about 150 seconds at most.
            int timeCount = 1500;   // 150 seconds
            // Also stops when MainPage reports the current thread as cancelled; in that case and
            // on timeout the requests are left running and not cancelled.
            while (poiPageCount < PAGE_COUNT && CancelPOILoading == false && MainPage.IsThreadCanceled(Thread.CurrentThread.ManagedThreadId) == false)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
                if (--timeCount <= 0)
                {
                    Utils.Debug.WriteLine("Retrieving POI timeout {0}/{1}", poiPageCount, PAGE_COUNT);
                    break;
                }
            }

            // Only an explicit cancel calls CancelAsync, and each call has its own empty catch so
            // that one failure does not stop the others from being cancelled.
            if (CancelPOILoading)
            {
                for (int i = 0; i < PAGE_COUNT; ++i)
                {
                    try
                    {
                        if (webClient[i] != null)
                        {
                            webClient[i].CancelAsync();
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // notify the total number of pages
            APIManager.sharedAPIManager.numPOIPages = successfulPoiPageCount;
            // The count is taken after the wait; pages that arrive later may still add to this
            // list.
            Utils.Debug.WriteLine("Total {0} POIs are gathered.", poi_list.Count);
            return poi_list;
        }

        // called in async manner depending on network latency
        private void getPOIItem_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // Runs once for each of the three POST requests, in whatever order the replies arrive.
            try
            {
                if (e.Error == null)
                {
                    List<POIItem> poi_list = (List<POIItem>)e.UserState;
                    parsePOIData(e.Result, poi_list);
                    // Reached only if parsePOIData did not throw; because the parser catches
                    // NullReferenceException itself, a malformed page that fails that way still
                    // counts as successful.
                    if (e.UserState == pendingPoiList)
                        ++successfulPoiPageCount;
                }
                else
                {
                    Utils.Debug.WriteLine(e.Error);
                }
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in getPOIItem_UploadStringCompleted :" + err.Message);
            }
            // Counted on every completion of the current call, including failed or throwing ones,
            // so the wait loop in GetPOIItems can reach PAGE_COUNT. Only successfulPoiPageCount
            // tells good pages from bad.
            if (e.UserState == pendingPoiList)
                ++poiPageCount;
        }
        /// <summary>
        /// Turns each business in one page into a POIItem and appends it to the shared list unless
        /// an entry with the same title and telephone is already there, which removes repeats
        /// across pages.
        /// </summary>
        private void parsePOIData(string xmldata, List<POIItem> poi_list)
        {
            XNamespace ns1 = "http://schemas.microsoft.com/MobileSearch/v1/Search/metadata";
            XNamespace ns2 = "http://schemas.microsoft.com/MobileSearch/v1/Common/metadata";

            // A page whose DomainResults is missing adds nothing but still returns normally, so
            // the handler counts it as successful.
            XElement root = XElement.Parse(xmldata);
            int count = 0;
            if (root != null)
            {
                try
                {
                    XElement items_all = root
                        .Element(ns1 + "QueryResults")
                        .Element(ns1 + "Results")
                        .Element(ns1 + "DomainResults");
                    if (items_all == null)
                    {
                        Utils.Debug.WriteLine("No POI is available for this source/category at this point");
                        return;
                    }
                    // If BusinessResults is missing, the foreach below throws
                    // NullReferenceException, which is caught; items already added from this page
                    // stay in the list.
                    XElement businessResults = items_all.Element(ns1 + "BusinessResults");

                    int gotCount = 0;
                    foreach (XElement business in businessResults.Elements())
                    {
                        double distance = double.Parse(business.Element(ns1 + "Distance").Value, CultureInfo.InvariantCulture);
                        distance *= AppConfigManager.MeterPerMile;       // convert mile to meter

                        POIItem newPOI = new POIItem();
                        XElement coordinate = business.Element(ns1 + "Coordinate");
                        newPOI.Latitude = double.Parse(coordinate.Element(ns2 + "Latitude").Value, CultureInfo.InvariantCulture);
                        newPOI.Longitude = double.Parse(coordinate.Element(ns2 + "Longitude").Value, CultureInfo.InvariantCulture);

                        newPOI.Title = business.Element(ns1 + "Title").Value;
                        // Each of these Value reads throws NullReferenceException if its element
                        // is missing, which ends the page at the catch below.
                        newPOI.Address = business.Element(ns1 + "Address").Element(ns1 + "FormattedAddress").Value;
                        newPOI.Telephone = business.Element(ns1 + "PhoneNumber").Value;

                        ++gotCount;

                        // Example: if page 0 and page 1 both return the same title with the same
                        // phone number, only the first one is kept.
                        bool duplicate = false;
                        foreach (POIItem poi in poi_list)
                        {
                            if (poi.Title == newPOI.Title && poi.Telephone == newPOI.Telephone)
                            {
                                duplicate = true;
                                break;
                            }
                        }
                        if (duplicate == false)
                        {
                            // The lock is taken on the list itself, the same object that
                            // GetPOIItems returns.
                            lock (poi_list)
                            {
                                poi_list.Add(newPOI);
                            }
                        }
                    }
                    
                    // TotalResultsCount is read only for the log line; the value does not leave
                    // this method.
                    count = int.Parse(items_all.Element(ns1 + "TotalResultsCount").Value, CultureInfo.InvariantCulture);
                    Utils.Debug.WriteLine("POI data received (total {0} results available)", count);
                }
                catch (NullReferenceException e)
                {
                    Utils.Debug.WriteLine("Malformed or null response in getting poi : {0}\n{1}", xmldata, e);
                }
            }
        }

        /// <summary>
        /// Maps each category to its LocalID; a category not listed gets the same id as
        /// POI_RESTAURANT.
        /// </summary>
        private int GetLocalIdFromCategory(POICategory category)
        {
            int ret = 0;
            switch (category)
            {
                case POICategory.POI_RESTAURANT:
                    ret = 11168;
                    break;
                case POICategory.POI_COFFEE:
                    ret = 648;
                    break;
                case POICategory.POI_DRINK:
                    ret = 284;
                    break;
                case POICategory.POI_HOTEL:
                    ret = 1372;
                    break;
                case POICategory.POI_TRANSIT:
                    ret = 2717;
                    break;
                case POICategory.POI_CONVENIENCE:
                    ret = 738;
                    break;
                case POICategory.POI_BANK:
                    ret = 270;
                    break;
                case POICategory.POI_SCHOOL:
                    ret = 11017;
                    break;
                case POICategory.POI_SHOPPING:
                    ret = 1614;
                    break;
                case POICategory.POI_MEDICAL:
                    ret = 1364;
                    break;
                case POICategory.POI_PHARMACY:
                    ret = 13070;
                    break;
                case POICategory.POI_POLICE:
                    ret = 13548;
                    break;
                case POICategory.POI_GOVERNMENT:
                    ret = 12206;
                    break;
                default:
                    ret = 11168;
                    break;
            };
            return ret;
        }

        // for Controller/Helper
        public WeatherInfo GetWeather(double latitude, double longitude)
        {
            // Unlike the Bing weather call, CityName starts empty and is filled from the reply.
            WeatherInfo weatherInfo = new WeatherInfo();
            weatherInfo.IsDataNotAvailable = false;
            weatherInfo.CityName = "";

            // Latitude and longitude are formatted with invariant culture, the culture comes from
            // MainPage.currentCulture, and degree type F matches the TemperatureF field that is
            // filled.
            string url = string.Format(CultureInfo.InvariantCulture, "http://weather.partners.msn.com/find.aspx?outputview=standard&weasearchstr={0},{1}&culture={2}&weadegreetype=F&src=galralio-windowsph7", latitude, longitude, MainPage.currentCulture.Name);
            Utils.Debug.WriteLine("Try to get weather of {0},{1} using MSN weather (url={2})", latitude, longitude, url);

            // Made before the request, as the answer may come before the request call returns.
            if(msnWeatherAsyncEvent == null)
            {
                msnWeatherAsyncEvent = new AutoResetEvent(false);
            }
            try
            {
                WebClient webClient = APIManager.sharedAPIManager.GetWebClient();
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(msnWeatherClient_DownloadStringCompleted);
                // weatherInfo travels as user state so the handler fills the object this method
                // returns.
                webClient.DownloadStringAsync(new Uri(url), weatherInfo);
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in sending request for weather :" + err);
                return weatherInfo;
            }

            // Waits without a timeout until msnWeatherClient_DownloadStringCompleted sets the
            // event.
            msnWeatherAsyncEvent.WaitOne();
            return weatherInfo;
        }

        // called in the main thread in response to the async server query
        private void msnWeatherClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            Utils.Debug.WriteLine("msnWeatherClient_DownloadStringCompleted");
            try
            {
                if (e.Error == null)
                {
                    WeatherInfo weatherInfo = (WeatherInfo)e.UserState;
                    // On a network error nothing is parsed, so the caller receives CityName empty
                    // and IsDataNotAvailable false.
                    parseMsnWeatherData(weatherInfo, e.Result);
                }
            }
            catch (Exception err)
            {
                Utils.Debug.WriteLine("Error in msnWeatherClient_DownloadStringCompleted :" + err);
            }
            // Set outside the try so that the blocked caller is released even when parsing throws.
            msnWeatherAsyncEvent.Set();
        }

        private void parseMsnWeatherData(WeatherInfo weather, string xmldata)
        {
            // Reset first, so the early return for unavailable regions and any parse failure both
            // leave an empty forecast list.
            weather.Forecasts = new List<WeatherForecast>();

            XElement xweatherdata = XElement.Parse(xmldata);
            if (xweatherdata != null)
            {
                try
                {
                    // The reply is read from the first "weather" child of the root; if there is
                    // none, the next line throws NullReferenceException, which the catch below
                    // logs.
                    XElement weatherElem = xweatherdata.Element("weather");

                    weather.CityName = weatherElem.Attribute("weatherlocationname").Value;

                    // Checks the suffix of the reported location name; the early return leaves
                    // temperature, condition and attribution at their defaults.
                    if (weather.CityName.EndsWith("CHN") || weather.CityName.EndsWith("TWN"))
                    {
                        // in CN and TW data are not available
                        weather.IsDataNotAvailable = true;
                        return;
                    }

                    weather.Attribution = weatherElem.Attribute("attribution2").Value;
                    string url = weatherElem.Attribute("imagerelativeurl").Value;

                    XElement currentWeather = weatherElem.Element("current");
                    // A missing attribute is caught below as NullReferenceException, but a
                    // non-numeric value throws FormatException, which reaches the handler's catch
                    // instead.
                    weather.TemperatureF = int.Parse(currentWeather.Attribute("temperature").Value);
                    weather.Condition = currentWeather.Attribute("skytext").Value;
                    weather.WeatherStatus = parseMsnWeatherSkyCode(int.Parse(currentWeather.Attribute("skycode").Value));

                    int index = 0;
                    // Every forecast element becomes one entry, in document order; its daytime sky
                    // code sets the forecast status.
                    foreach (XElement forecast_e in weatherElem.Elements("forecast"))
                    {
                        WeatherForecast forecast = new WeatherForecast();
                        forecast.DayOfWeek = forecast_e.Attribute("shortday").Value;
                        forecast.HighTemperature = int.Parse(forecast_e.Attribute("high").Value, CultureInfo.InvariantCulture);
                        forecast.LowTemperature = int.Parse(forecast_e.Attribute("low").Value, CultureInfo.InvariantCulture);
                        forecast.WeatherStatus = parseMsnWeatherSkyCode(int.Parse(forecast_e.Attribute("skycodeday").Value));

                        weather.Forecasts.Add(forecast);
                        ++index;
                    }
                    Utils.Debug.WriteLine("Current weather condition : {0}", weather.Condition);
                }
                catch (NullReferenceException e)
                {
                    Utils.Debug.WriteLine("Malformed or null response in weather search :" + e);
                }
            }
        }

        /// <summary>
        /// Maps MSN numeric sky codes; any code not listed, for example 12, 44 or 0, falls to
        /// MOSTLY_SUNNY.
        /// </summary>
        private WeatherCondition parseMsnWeatherSkyCode(int code)
        {
            WeatherCondition retVal;
            switch (code)
            {
                case 27:    // mostly cloudy (night)
                case 28:    // mostly cloudy (day)
                    retVal = WeatherCondition.MOSTLY_CLOUDY;
                    break;
                case 39:    // scattered showers (day)
                case 45:    // scattered showers (night)
                case 9:     // drizzle
                case 11:    // showers
                    retVal = WeatherCondition.CHANCE_OF_RAIN;
                    break;
                case 8:     // freezing drizzle
                case 10:    // freezing rain
                case 40:    // showers (day)
                    retVal = WeatherCondition.RAIN;
                    break;
                case 32:    // sunny
                case 36:    // hot
                    retVal = WeatherCondition.SUNNY;
                    break;
                case 26:    // cloudy
                    retVal = WeatherCondition.CLOUDY;
                    break;
                case 31:    // clear (night)
                case 33:    // fair (night)
                case 34:    // fair (day)
                    retVal = WeatherCondition.MOSTLY_SUNNY;
                    break;
                case 29:    // partly cloudy (night)
                case 30:    // partly cloudy (day)
                    retVal = WeatherCondition.PARTLY_CLOUDY;
                    break;
                case 1:     // tropical storm
                case 2:     // hurricane
                case 3:     // severe thunderstorms
                case 4:     // thunderstorms
                case 35:    // mixed rain and hail
                case 17:    // hail
                    retVal = WeatherCondition.THUNDERSTORM;
                    break;
                case 5:     // mixed rain and snow
                case 6:     // mixed rain and sleet
                case 7:     // mixed snow and sleet
                case 13:    // snow flurries
                case 14:    // light snow showers
                case 15:    // blowing snow
                case 16:    // snow
                case 18:    // sleet
                case 42:    // scattered snow showers
                case 43:    // heavy snow
                case 41:    // heavy snow (day)
                case 46:    // snow showers (night)
                    retVal = WeatherCondition.SNOW;
                    break;
                case 37:    // isolated thunderstorm
                case 38:    // scattered thunderstorms
                case 47:    // thundershowers (night)
                    retVal = WeatherCondition.CHANCE_OF_TSTORM;
                    break;
                case 20 :   // foggy
                    retVal = WeatherCondition.FOG;
                    break;
                case 19:    // dust
                    retVal = WeatherCondition.DUST;
                    break;
                case 21 :   // haze
                case 22 :   // smoky
                case 23:    // blustery
                case 24:    // windy
                    retVal = WeatherCondition.HAZE;
                    break;
                case 25:    // cold
                    retVal = WeatherCondition.ICY;
                    break;
                default:
                    retVal = WeatherCondition.MOSTLY_SUNNY;
                    break;
            }

            return retVal;
        }
    }
}
