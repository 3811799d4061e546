/*
 * Gathers the app's network lookups behind one lazily created shared instance: nearby places,
 * weather, address and location lookups, server login and update checks, image and barcode
 * matching, and social-network sign-in and posting. Place searches either go to four paged Google
 * local-search requests that this class sends and then waits on, or are handed to the Bing or
 * CityVox managers, chosen by AppConfigManager's POISource string. GetGooglePOIItems, Login,
 * UpdateCheck and the two matching methods return their answer to the calling thread, while
 * address and location lookups and the social-network calls report later through the
 * FindAddressCompleted, FindLocationCompleted, SNSSignInCompleted and SNSPostCompleted events. The
 * server session from Login is reused for 30 minutes, and the social-network session values saved
 * by a successful SNSSignInAsync are passed to SNSPostAsync.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO;
using System.Collections.Generic;
using System.Text;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Utils;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.Xml.Linq;
using System.Threading;
using System.Windows.Resources;
using GALRALIO_SocialNet;


namespace ScanSearchWP7.Inteface
{
	public class APIManager
	{
		/// <summary>
		/// Instance handed out by sharedAPIManager; it is created on the first read of that
		/// property, together with the two static search managers.
		/// </summary>
		private static APIManager _sharedAPIManager;
		
		/// <summary>
		/// Server session key set by Login; IsLoggedIn treats it as valid only while it is
		/// non-empty and under 30 minutes old.
		/// </summary>
		string SessionKey;
		/// <summary>
		/// Number of Google result pages that came back, failed or unparsable pages included;
		/// GetPOIItems resets it to 0 and only the Google path sets it again.
		/// </summary>
		public int numPOIPages = 0;
		bool _cancelPOILoading = false;
		/// <summary>
		/// Setting the flag also forwards it to the Bing and CityVox managers when they exist, so
		/// one assignment reaches whichever source is active; the Google wait loop in
		/// GetGooglePOIItems reads it on each poll.
		/// </summary>
		public bool CancelPOILoading { 
			get { return _cancelPOILoading; }
			set {
				_cancelPOILoading = value;
				if (bingSearchAPIManager != null) {
					bingSearchAPIManager.CancelPOILoading = value;
				}
				
				if (cityVoxSearchApiManager != null) {
					cityVoxSearchApiManager.CancelPOILoading = value;
				}
			}
		}
		
		
		// LGE Social Network
		string lge_sns_sessionKey;
		/// <summary>
		/// Filled from the array returned after a successful social sign-in and passed, with
		/// lge_sns_sessionKey and lge_sns_userID, to every later post.
		/// </summary>
		string lge_sns_sessionID;
		string lge_sns_userID;
		
		
		/// <summary>
		/// Static and shared by all instances, but assigned only inside sharedAPIManager; an
		/// APIManager built with the public constructor alone sees them as null until that property
		/// is read.
		/// </summary>
		private static BingSearchAPIManager bingSearchAPIManager;
		private static CityVoxSearchApiManager cityVoxSearchApiManager;

		/// <summary>
		/// Time of the last successful Login; starting at construction time has no effect on its
		/// own, because IsLoggedIn also needs a session key.
		/// </summary>
		DateTime lastLoggedInTime = DateTime.Now;
		/// <summary>
		/// Both flags are set by SNSSignInAsync on its background thread once the sign-in result is
		/// known.
		/// </summary>
		public bool twitterLoggedIn = false;
		public bool facebookLoggedIn = false;
		public APIManager() { }

		/// <summary>
		/// Shared by the four Google page requests of one search: each completion handler adds its
		/// POIs and bumps the counters while holding a lock on poiList, and GetGooglePOIItems polls
		/// receivedPageCount to know when every page has answered.
		/// </summary>
		class POIResultContext
		{
			public List<POIItem> poiList;
			public int receivedPageCount;
			/// <summary>
			/// receivedPageCount counts every finished page, failures included; validPageCount
			/// counts only pages that parsed.
			/// </summary>
			public int validPageCount;
		}

		public delegate void FindAddressHanlder (object sender, string address, string city);
		/// <summary>
		/// Raised from BingReverseGeocodeCompleted with the address and city found for a
		/// coordinate.
		/// </summary>
		public event FindAddressHanlder FindAddressCompleted;
		public delegate void FindLocationHandler (object sender, List<POIItem> poiItems);
		/// <summary>
		/// Raised with the POIs found for an address, either from the Google response handler or
		/// from BingGeocodingCompleted.
		/// </summary>
		public event FindLocationHandler FindLocationCompleted;
		
		public static APIManager sharedAPIManager
		{
			get
			{
				// The first read builds the instance and both search managers; later reads return
				// the same instance without rebuilding them.
				if (_sharedAPIManager == null)
				{
					_sharedAPIManager = new APIManager();
					bingSearchAPIManager = new BingSearchAPIManager();
					cityVoxSearchApiManager = new CityVoxSearchApiManager();
				}
				return _sharedAPIManager;
			}
		}
		
		private bool IsLoggedIn {
			get {
				// Example: a key stored 29 minutes ago still counts as logged in, while one stored
				// 31 minutes ago makes Login send a new request.
				if (! String.IsNullOrEmpty(this.SessionKey)) {
					if (DateTime.Now - this.lastLoggedInTime < TimeSpan.FromMinutes(30)) {
						return true;
					}
				}
				
				return false;
			}
		}

		public WebClient GetWebClient()
		{
			// Each call returns a new WebClient, so every request gets its own client and its own
			// list of completion handlers.
			lock (this) {
				return new WebClient();
			}
		}	
		
		
		/// <summary>
		/// Builds six POIs at fixed meter offsets north, east and west of the given point, with no
		/// network call. The meter offsets become degrees by dividing them by the meters-per-degree
		/// values from AppConfigManager.
		/// </summary>
		public List<POIItem> makeFakePOIItem(double latitude, double longitude, int radius)
		{
			// 6 locations
			List<POIItem> poiList = new List<POIItem>();
			
			POIItem poi = new POIItem();
			// 200 m north: if GetMeterPerLatitude returned 111000, the offset is 200 / 111000,
			// about 0.0018 degrees of latitude.
			poi.Latitude = latitude + 200d/AppConfigManager.GetMeterPerLatitude(latitude);
			poi.Longitude = longitude;
			poi.Title = "North";
			poiList.Add(poi);
			
			poi = new POIItem();
			poi.Latitude = latitude;
			// East and west offsets divide by the per-longitude value, which is still computed
			// from the latitude because a degree of longitude spans fewer meters away from the
			// equator.
			poi.Longitude = longitude + 200d/AppConfigManager.GetMeterPerLongitude(latitude);
			poi.Title = "East";
			poiList.Add(poi);
			
			poi = new POIItem();
			poi.Latitude = latitude;
			poi.Longitude = longitude - 200d/AppConfigManager.GetMeterPerLongitude(latitude);
			poi.Title = "West";
			poiList.Add(poi);
			
			poi = new POIItem();
			// North2 and North3 sit 220 m north, 10 m west and 10 m east of the center line.
			poi.Latitude = latitude + 220d/AppConfigManager.GetMeterPerLatitude(latitude);
			poi.Longitude = longitude - 10d/AppConfigManager.GetMeterPerLongitude(latitude);
			poi.Title = "North2";
			poiList.Add(poi);
			
			poi = new POIItem();
			poi.Latitude = latitude + 220d/AppConfigManager.GetMeterPerLatitude(latitude);
			poi.Longitude = longitude + 10d/AppConfigManager.GetMeterPerLongitude(latitude);
			poi.Title = "North3";
			poiList.Add(poi);
			
			poi = new POIItem();
			poi.Latitude = latitude + 250d/AppConfigManager.GetMeterPerLatitude(latitude);
			poi.Longitude = longitude;
			poi.Title = "North0";
			poiList.Add(poi);
						
			return poiList;
		}

		/// <summary>
		/// 지도 상에서 POI 정보를 가져온다. (Google Local API 이용)
		/// 일단 radius로 0/8/16/24 이렇게 4페이지를 뽑아와서 포함해는 것으로 구성.
		/// </summary>
		/// <param name="latitude">지도 중심 x 좌표(위도)</param>
		/// <param name="longitude">지도 중심 y 좌표(경도)</param>
		/// <param name="query">검색어</param>
		/// <param name="radiusMeter">넓이(radius in meters)</param>
		/// <returns>POI 리스트</returns>
		List<POIItem> GetGooglePOIItems (double latitude, double longitude, string query, double radiusMeter)
		{
			Debug.WriteLine ("start GetGooglePOIItems (lat={0},lng={1},r={2})", latitude, longitude, radiusMeter);
			POIResultContext resultContext = new POIResultContext ();
			resultContext.poiList = new List<POIItem> ();
			
			// 위도 1도 = 111,000m , 1m = 9.00900901e-06
			int meterPerLat = AppConfigManager.GetMeterPerLatitude (latitude);
			int meterPerLon = AppConfigManager.GetMeterPerLongitude (latitude);

			// sspn takes the search span in degrees through placeholders {4} and {5}, and start
			// takes the page offset. With a 500 m radius and 111000 meters per degree of latitude,
			// the span is 2 × 500 / 111000, about 0.009 degrees.
			string baseapi = "http://ajax.googleapis.com/ajax/services/search/local?v=1.0&q={0}&sll={1},{2}&sspn={4},{5}&rsz=large&start={3}";
			// The query is URL-encoded before it goes into the template, so spaces or '&' in it
			// cannot split the query string.
			query = HttpUtility.UrlEncode (query);
			// InvariantCulture keeps '.' as the decimal mark, so a latitude of 37.5 is never
			// written as 37,5 under a comma-decimal phone culture. The four URLs differ only in
			// start: 0, 8, 16 and 24.
			string api1 = string.Format (CultureInfo.InvariantCulture, baseapi, query, latitude, longitude, "0", (2 * radiusMeter / meterPerLat), (2 * radiusMeter / meterPerLon));
			string api2 = string.Format (CultureInfo.InvariantCulture, baseapi, query, latitude, longitude, "8", (2 * radiusMeter / meterPerLat), (2 * radiusMeter / meterPerLon));
			string api3 = string.Format (CultureInfo.InvariantCulture, baseapi, query, latitude, longitude, "16", (2 * radiusMeter / meterPerLat), (2 * radiusMeter / meterPerLon));
			string api4 = string.Format (CultureInfo.InvariantCulture, baseapi, query, latitude, longitude, "24", (2 * radiusMeter / meterPerLat), (2 * radiusMeter / meterPerLon));

			Debug.WriteLine ("Sending POI 1 request to google :" + api1);
			WebClient client = GetWebClient ();
			client.Encoding = Encoding.UTF8;
			client.OpenReadCompleted += new OpenReadCompletedEventHandler (client_OpenReadCompleted);
			// resultContext travels as the user state, which is how client_OpenReadCompleted finds
			// the shared list and counters.
			client.OpenReadAsync (new Uri (api1), resultContext);
			// Checked after each send: if the current thread has been marked canceled, every
			// client sent so far is canceled, errors from CancelAsync are ignored, and an empty
			// list is returned.
			if (MainPage.IsThreadCanceled (Thread.CurrentThread.ManagedThreadId)) {
				try {
					client.CancelAsync ();
				} catch {
				}
				Debug.WriteLine ("POI thread is canceled ");
				resultContext.poiList.Clear ();
				return resultContext.poiList;
			}
			
			// A 100 ms pause separates consecutive page requests.
			Thread.Sleep (100);
			

			Debug.WriteLine ("Sending POI 2 request to google :" + api2);
			WebClient client2 = GetWebClient ();
			client2.Encoding = Encoding.UTF8;
			client2.OpenReadCompleted += new OpenReadCompletedEventHandler (client_OpenReadCompleted);
			client2.OpenReadAsync (new Uri (api2), resultContext);
			if (MainPage.IsThreadCanceled (Thread.CurrentThread.ManagedThreadId)) {
				try {
					client.CancelAsync ();
				} catch {
				}
				try {
					client2.CancelAsync ();
				} catch {
				}
				Debug.WriteLine ("POI thread is canceled ");
				resultContext.poiList.Clear ();
				return resultContext.poiList;
			}
			
			Thread.Sleep (100);
			
			
			Debug.WriteLine ("Sending POI 3 request to google :" + api3);
			WebClient client3 = GetWebClient ();
			client3.Encoding = Encoding.UTF8;
			client3.OpenReadCompleted += new OpenReadCompletedEventHandler (client_OpenReadCompleted);
			client3.OpenReadAsync (new Uri (api3), resultContext);
			if (MainPage.IsThreadCanceled (Thread.CurrentThread.ManagedThreadId)) {
				try {
					client.CancelAsync ();
				} catch {
				}
				try {
					client2.CancelAsync ();
				} catch {
				}
				try {
					client3.CancelAsync ();
				} catch {
				}
				Debug.WriteLine ("POI thread is canceled ");
				resultContext.poiList.Clear ();
				return resultContext.poiList;
			}
			
			Thread.Sleep (100);
			
			Debug.WriteLine ("Sending POI 4 request to google :" + api4);
			WebClient client4 = GetWebClient ();
			client4.Encoding = Encoding.UTF8;
			client4.OpenReadCompleted += new OpenReadCompletedEventHandler (client_OpenReadCompleted);
			client4.OpenReadAsync (new Uri (api4), resultContext);
			if (MainPage.IsThreadCanceled (Thread.CurrentThread.ManagedThreadId)) {
				try {
					client.CancelAsync ();
				} catch {
				}
				try {
					client2.CancelAsync ();
				} catch {
				}
				try {
					client3.CancelAsync ();
				} catch {
				}
				try {
					client4.CancelAsync ();
				} catch {
				}
				Debug.WriteLine ("POI thread is canceled ");
				resultContext.poiList.Clear ();
				return resultContext.poiList;
			}

			// All four requests are in flight; from here the method only waits for their handlers.
			Debug.WriteLine ("Sent all POI request. Waiting for response from google ");
			int count = 0;
			// Polls every 200 ms until four pages have answered, CancelPOILoading is set, or this
			// thread is canceled. The count check breaks after 752 sleeps, so the wait ends after
			// about 150 seconds even if a page never answers.
			while (resultContext.receivedPageCount < 4 && !CancelPOILoading && !MainPage.IsThreadCanceled (Thread.CurrentThread.ManagedThreadId)) {
				Thread.Sleep (TimeSpan.FromMilliseconds (200));
				if (count++ > 750) {
					break;
				}
			}
			// Because received pages are counted rather than successful ones, failed pages are
			// included; if the wait was cut short, the list holds only what had arrived by then.
			numPOIPages = resultContext.receivedPageCount;

			Debug.WriteLine ("end GetGooglePOIItems received_pages={0}, received_pois={1}", numPOIPages, resultContext.poiList.Count);					
			return resultContext.poiList;
		}

		/// <summary>
		/// Runs once per Google page response. An error only counts the page as received. Otherwise
		/// the JSON is read as GooglePOIResults, and each result becomes a POIItem with
		/// coordinates, plain title, street address and a phone number.
		/// </summary>
		void client_OpenReadCompleted (object sender, OpenReadCompletedEventArgs e)
		{
			// Returning here does not count the page as received, so the waiting loop then ends
			// only through its own cancel checks or its time limit.
			if (MainPage.IsThreadCanceled (Thread.CurrentThread.ManagedThreadId))
				return;
			POIResultContext resultContext = e.UserState as POIResultContext;			
			if (e.Error != null) {
				// Every counter update in this handler takes the same lock on poiList, so updates
				// from different pages do not interleave.
				lock (resultContext.poiList)
					resultContext.receivedPageCount++;
			} else {
				try {
					lock (resultContext.poiList) // 다른 스레드에서 기다리고 있음. 쓰레드 안전한가? 일단은 문제 없을 것.
					{
						DataContractJsonSerializer ser = new DataContractJsonSerializer (typeof(GooglePOIResults));
						GooglePOIResults results = ser.ReadObject (e.Result) as GooglePOIResults;
						foreach (GoogleResult goo in results.responseData.results) {
							POIItem poi = new POIItem ();
							poi.Latitude = goo.lat;
							poi.Longitude = goo.lng;
							poi.Title = goo.titleNoFormatting;
							poi.Address = goo.streetAddress;
							// Only the first phone number is kept; a POI without numbers leaves
							// Telephone unset.
							if (goo.phoneNumbers != null && goo.phoneNumbers.Count > 0)
								poi.Telephone = goo.phoneNumbers [0].number;
							resultContext.poiList.Add (poi);
						}
						resultContext.receivedPageCount++;
						resultContext.validPageCount++;
					}
				} catch {
					// A page that fails to parse still counts as received, so the wait can end.
					lock (resultContext.poiList)
						resultContext.receivedPageCount++;
				}
			}
		}
		
		// {{ Middle Layer for Google
		/// <summary>
		/// Returns list of poi's arround the coordinate. (서버에 요청을 보낸다)
		/// </summary>
		/// <param name="latitude">Latitude of the center point</param>
		/// <param name="longitude">Longitude of the center point</param>
		/// <param name="query">keyword</param>
		/// <param name="radius">Radius in meters to search</param>
		/// <param name="category">category</param>
		/// <returns>list of nearby POIs</returns>
		public List<POIItem> GetPOIItems (double latitude, double longitude, string query, double radius, POICategory category)
		{
			// Reset first, so a Bing or CityVox search does not report the page count left from an
			// earlier Google search.
			numPOIPages = 0;
			// The source name must match exactly, case included: "google" falls through to the
			// unknown-source branch and yields an empty list.
			if (AppConfigManager.sharedAppConfigManager.POISource == "Google") {
				return GetGooglePOIItems (latitude, longitude, query, radius);
			} else if (AppConfigManager.sharedAppConfigManager.POISource == "Bing") {
				return bingSearchAPIManager.GetPOIItems (latitude, longitude, query, radius, category);
			} else if (AppConfigManager.sharedAppConfigManager.POISource == "CityVox") {
				return cityVoxSearchApiManager.GetPOIItems (latitude, longitude, query, radius, category);
			}
			Debug.WriteLine ("Unknown poi source : " + AppConfigManager.sharedAppConfigManager.POISource);
			return new List<POIItem> ();
		}

		public WeatherInfo GetWeather (string cityName)
		{
			// Weather always comes from the Bing manager, whatever POISource says.
			return bingSearchAPIManager.GetWeather (cityName);
		}

		public WeatherInfo GetWeather (double lat, double lng)
		{
			return bingSearchAPIManager.GetWeather (lat, lng);

		}
		AutoResetEvent weatherAsyncEvent;
		/// <summary>
		/// Auto-reset: each Set releases one WaitOne and the event returns to unsignaled for the
		/// next check.
		/// </summary>
		AutoResetEvent updateCheckAsyncEvent;

		/// <summary>
		/// Fills the WeatherInfo passed as user state from XML whose weather element holds
		/// current_conditions and forecast_conditions children. A parse error is swallowed and
		/// leaves the object partly filled.
		/// </summary>
		void weatherClient_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			WeatherInfo current = e.UserState as WeatherInfo;
			if (e.Error == null) {
				try {
					string raw = e.Result;
					XElement root = XElement.Parse (raw);
					if (root != null) {
						XElement weatherElem = root.Element ("weather");
						if (weatherElem != null) {
							XElement currentConditionsElem = weatherElem.Element ("current_conditions");
							if (currentConditionsElem != null) {
								current.Condition = (currentConditionsElem.Element ("condition").Attribute ("data").Value);
								// Temperatures are parsed with InvariantCulture, so "-16" reads as
								// -16 whatever the phone culture.
								current.TemperatureF = Int32.Parse (currentConditionsElem.Element ("temp_f").Attribute ("data").Value, CultureInfo.InvariantCulture);
								string icon = (currentConditionsElem.Element ("icon").Attribute ("data").Value);
								// http://www.google.com/ig/images/weather/clear.gif
								// http://www.google.com/ig/images/weather/sunny.jpg
								icon = icon.Substring (icon.LastIndexOf ("/") + 1);
								// Keeps the file name and drops its last four characters, the dot
								// and extension: "/ig/images/weather/light_snow.gif" becomes
								// "light_snow".
								icon = icon.Substring (0, icon.Length - 4);
								current.IconPath = icon;
								
								// Next 3 days forecast
								// <forecast_conditions>
								// <day_of_week data="Mon" />
								// <low data="-16" />
								// <high data="-10" />
								// <icon data="/ig/images/weather/light_snow.gif" />
								// <condition data="Light Snow" />
								// </forecast_conditions>
								current.Forecasts = new List<WeatherForecast> ();
								IEnumerable<XElement> forecasts = weatherElem.Elements ("forecast_conditions");
								foreach (XElement forecast in forecasts) {
									WeatherForecast fcast = new WeatherForecast ();
									fcast.DayOfWeek = forecast.Element ("day_of_week").Attribute ("data").Value;
									fcast.LowTemperature = Int32.Parse (forecast.Element ("low").Attribute ("data").Value, CultureInfo.InvariantCulture);
									fcast.HighTemperature = Int32.Parse (forecast.Element ("high").Attribute ("data").Value, CultureInfo.InvariantCulture);
									
									string iconpath = forecast.Element ("icon").Attribute ("data").Value;
									// Same trimming as for the current icon, done once per
									// forecast day.
									iconpath = iconpath.Substring (iconpath.LastIndexOf ("/") + 1);
									iconpath = iconpath.Substring (0, iconpath.Length - 4);
									fcast.IconPath = iconpath;
									
									current.Forecasts.Add (fcast);
								}
								
							}
						}
					}
				} catch {
					
				}
			}
			weatherAsyncEvent.Set ();
		}

		
		// {{ Server communication
		public bool Login ()
		{
			// A session under 30 minutes old is reused without contacting the server.
			if (this.IsLoggedIn)
				return true;
			
			string url = "http://api.lookupservice.example/user/login-device";
			
			// The unique ID is uppercased, and country and operator are joined with no comma
			// between them, so the value has the form WP7,version,ID,countryoperator,culture.
			string device_id = string.Format ("WP7,{0},{1},{2}{3},{4}",
					App.shortVersionString, 
					AppConfigManager.sharedAppConfigManager.UniqueID.ToString().ToUpper(),
					App.deviceConfiguration.defaultCountry,
					App.deviceConfiguration.defaultOperator,
					MainPage.currentCulture);
			
			Dictionary<string, string> arg = new Dictionary<string, string> ();
			arg.Add ("device_id", device_id);
			Debug.WriteLine ("Logging in with param : " + device_id);
			
			try {
				// Success needs a Result/SessionKey element in the XML reply. Any other reply, or
				// an exception, returns false and leaves the previous SessionKey in place.
				string returnStr = HttpClient.SendHttpPost (url, arg); 
				if (! String.IsNullOrEmpty (returnStr)) {
					XElement root = XElement.Parse (returnStr);
					if (root != null) {
						XElement result = root.Element ("Result");
						if (result != null) {
							XElement sessionKey = result.Element ("SessionKey");
							if (sessionKey != null) {
								this.SessionKey = sessionKey.Value;
								// Restarts the 30-minute window that IsLoggedIn checks.
								lastLoggedInTime = DateTime.Now;
								Debug.WriteLine ("Log in succeeed");
								return true;
							}
						}
					}
				}
				Debug.WriteLine ("Login failed, message=" + returnStr);
				return false;
			} catch (Exception e) {
				Debug.WriteLine ("Error in logging in to server. : " + e.Message);
				return false;
			}
		}
		
		/// <summary>
		/// Returns true when the server lists a different version for this edition. It blocks until
		/// the download handler signals updateCheckAsyncEvent, so that handler has to be able to
		/// run while this thread waits.
		/// </summary>
		public bool UpdateCheck ()
		{
			
			string url = "http://api.lookupservice.example/update.xml";
			
			Debug.WriteLine ("Update checking ");
			
			string[] ret;
			
			// Made before the request, as the answer may come before the request call returns.
			if (updateCheckAsyncEvent == null)
				updateCheckAsyncEvent = new AutoResetEvent (false);
			try {
				WebClient updateCheckerClient = GetWebClient ();
				updateCheckerClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler (updateCheckerClient_DownloadStringCompleted);
				// Two slots passed as user state: index 0 receives fullVersion and index 1
				// receives streetOnly; both stay null if the reply lacks them.
				ret = new string[2];
				updateCheckerClient.DownloadStringAsync (new Uri (url), ret);
			} catch (Exception e) {
				Debug.WriteLine ("Error in sending update checker packet :" + e);
				return false;
			}

			// No timeout here: the wait ends only when the handler sets the event, which it does
			// on every exit, errors included.
			updateCheckAsyncEvent.WaitOne ();

			Debug.WriteLine ("Newest version is reported as : {0},{1}", ret[0], ret[1]);
			
			// Either value missing means the reply could not be used, and that counts as no
			// update.
			if (string.IsNullOrEmpty (ret[0]) || string.IsNullOrEmpty (ret[1]))
				return false;
			
			// Only the entry for the installed edition is compared. Example: with
			// App.updateCheckVerison "1.2", a server value of "1.2.5" starts with it and gives
			// false, while "1.3" gives true.
			if (App.IsFullVersion) {
				if (!ret[0].StartsWith (App.updateCheckVerison))
					return true;
			} else {
				if (!ret[1].StartsWith (App.updateCheckVerison))
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Expects a root element containing wp7, with fullVersion and streetOnly children. It
		/// writes their values into the array from UpdateCheck and sets updateCheckAsyncEvent on
		/// every exit.
		/// </summary>
		void updateCheckerClient_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				if (e.Error != null) {
					updateCheckAsyncEvent.Set ();
					return;
				}

				XElement root = XElement.Parse (e.Result);
				if (root == null) {
					updateCheckAsyncEvent.Set ();
					return;
				}
				
				XElement scansearch = root.Element ("wp7");
				if (scansearch == null) {
					updateCheckAsyncEvent.Set ();
					return;
				}
				
				XElement full = scansearch.Element ("fullVersion");
				XElement street = scansearch.Element ("streetOnly");
				
				if (full == null || street == null) {
					updateCheckAsyncEvent.Set ();
					return;
				}
				
				string[] ret = ((string[])e.UserState);
				ret [0] = full.Value;
				ret [1] = street.Value;
			} catch (Exception ex) {
				Debug.WriteLine ("Error in updateCheckerClient_DownloadStringCompleted. : " + ex.Message);
			}
			updateCheckAsyncEvent.Set ();
			
		}
		
		/// <summary>
		/// Only starts the Bing reverse geocode; the result comes back later through
		/// BingReverseGeocodeCompleted and FindAddressCompleted.
		/// </summary>
		public void FindAddressAsync (double latitude, double longitude, bool withinKorea)
		{
			bingSearchAPIManager.GetAddressFromLocation (latitude, longitude);
		}

		/// <summary>
		/// Passes a finished reverse geocode on to FindAddressCompleted subscribers, if there are
		/// any.
		/// </summary>
		public void BingReverseGeocodeCompleted (string address, string city)
		{
			if (FindAddressCompleted != null) {
				FindAddressCompleted (this, address, city);
			}
		}
		
		// Matching
		internal MatchingResultItem GetImageMatchingResult (Stream imageStream, ObjectType objectType, double latitude, double longitude)
		{
			// Uploads the image and coordinates as a multipart request to the scan endpoint for
			// its type, then turns the XML reply into a MatchingResultItem. It returns null for an
			// empty reply, an empty item when the reply cannot be parsed or lacks Result/Content,
			// and a filled item otherwise.
			string url = "";
			if (objectType == ObjectType.BOOK) {
				url = string.Format ("http://wmapi.lookupservice.example/scan/book", SessionKey);
			} else if (objectType == ObjectType.MOVIE) {
				url = string.Format ("http://wmapi.lookupservice.example/scan/movie", SessionKey);
			} else if (objectType == ObjectType.MUSIC) {
				url = string.Format ("http://wmapi.lookupservice.example/scan/music", SessionKey);
			} else {
				Debug.WriteLine ("Invalid object type for matching : " + objectType);
			}
			
			Debug.WriteLine ("Sending request to image matching server. Size={0} bytes.", imageStream.Length);
			Dictionary<string, object> arg = new Dictionary<string, object> ();
			arg.Add ("upload_img", imageStream);
			// Coordinates are sent as InvariantCulture strings, for example 37.5665 rather than
			// 37,5665.
			arg.Add ("latitude", latitude.ToString (CultureInfo.InvariantCulture));
			arg.Add ("longitude", longitude.ToString (CultureInfo.InvariantCulture));
			
			string returnStr;
			// This method disposes the caller's stream once the upload is done or has failed,
			// so the stream can't be reused afterwards.
			try {
				returnStr = HttpClient.SendHttpMultipart (url, arg); 
			} finally {
				imageStream.Dispose ();
			}

			if (!String.IsNullOrEmpty (returnStr)) {
				Debug.WriteLine ("Received valid response from image matching server");
				try {
					XElement root = XElement.Parse (returnStr);
					if (root != null) {
						XElement resultElem = root.Element ("Result");
						if (resultElem != null) {
							XElement contentElem = resultElem.Element ("Content");
							if (contentElem != null) {
								MatchingResultItem ret = new MatchingResultItem ();

								XElement elem = null;
								// A missing child element becomes an empty string rather than
								// null.
								string contentId = (elem = contentElem.Element ("ContentId")) != null ? elem.Value : "";
								string title = (elem = contentElem.Element ("Title")) != null ? elem.Value : "";
								string imageUrl = (elem = contentElem.Element ("ImageUrl")) != null ? elem.Value : "";
								string buyIconUrl = (elem = contentElem.Element ("BuyIconUrl")) != null ? elem.Value : "";
								string buyTitle = (elem = contentElem.Element ("BuyTitle")) != null ? elem.Value : "";
								string buyUrl = (elem = contentElem.Element ("BuyUrl")) != null ? elem.Value : "";

								ret.objectType = objectType;
								// long.Parse throws on an empty or non-numeric ContentId; the
								// catch below then returns an empty item.
								ret.ContentId = long.Parse (contentId);
								ret.Title = title;
								ret.ImageURL = imageUrl;
								ret.BuyIconUrl = buyIconUrl;
								ret.BuyTitle = buyTitle;
								ret.BuyUrl = buyUrl;
								
								// Each type maps its own fields onto SubTitle1 to SubTitle3; any
								// other type leaves them unset.
								switch (objectType) {
								case ObjectType.MUSIC:
									{
										string singer = (elem = contentElem.Element ("Singer")) != null ? elem.Value : "";
										string genre = (elem = contentElem.Element ("Genre")) != null ? elem.Value : "";
										string releaseDate = (elem = contentElem.Element ("ReleaseDate")) != null ? elem.Value : "";
										ret.SubTitle1 = singer;
										ret.SubTitle2 = genre;
										ret.SubTitle3 = releaseDate;
										break;
									}
								case ObjectType.BOOK:
									{
										string writer = (elem = contentElem.Element ("Writer")) != null ? elem.Value : "";
										string publishers = (elem = contentElem.Element ("Publishers")) != null ? elem.Value : "";
										string translator = (elem = contentElem.Element ("Translator")) != null ? elem.Value : "";
										string releaseDate = (elem = contentElem.Element ("ReleaseDate")) != null ? elem.Value : "";
										// Example: writer W and translator T give "W | T", and
										// with no translator SubTitle1 is just W. SubTitle2 joins
										// publisher and release date in the same way.
										ret.SubTitle1 = string.Format ("{0}{1}", writer, (translator != "" ? (" | " + translator) : ""));
										ret.SubTitle2 = string.Format ("{0}{1}", publishers, (releaseDate != "" ? (" | " + releaseDate) : ""));
										ret.SubTitle3 = "";
										break;
									}
								case ObjectType.MOVIE:
									{
										string director = (elem = contentElem.Element ("Director")) != null ? elem.Value : "";
										string actor = (elem = contentElem.Element ("Actor")) != null ? elem.Value : "";
										string genre = (elem = contentElem.Element ("Genre")) != null ? elem.Value : "";
										ret.SubTitle1 = genre;
										ret.SubTitle2 = director;
										ret.SubTitle3 = actor;
										break;
									}
								}
								
								string price = "";
								double stars = 0;
								// Price and rating sit beside Content under Result, not inside it;
								// without ComparePrice, Price stays empty.
								XElement comparePriceElem = resultElem.Element ("ComparePrice");
								if (comparePriceElem != null) {
									price = (elem = comparePriceElem.Element ("Price")) != null ? elem.Value : "";
								}
								
								XElement reviewsElem = resultElem.Element ("Reviews");
								if (reviewsElem != null) {
									// Only the first Review element's Rating is read.
									var reviewElem = reviewsElem.Element ("Review");
									if (reviewElem != null) {
										var rateElem = reviewElem.Element ("Rating");
										string ratingText = (elem = rateElem) != null ? elem.Value : "";
										// Strips the "평점" label so the remainder parses as a
										// number, e.g. "평점4.5" gives 4.5; no number leaves 0.
										ratingText = ratingText.Replace ("평점", "");
										double.TryParse (ratingText, NumberStyles.Float, CultureInfo.InvariantCulture, out stars);
									}
								}

								
								ret.Price = price;
								ret.Rating = stars;
								return ret;
							}
							return new MatchingResultItem ();
						} 
						return new MatchingResultItem ();
					}
				} catch (Exception e) {
					Debug.WriteLine ("Error parsing image matching result : " + e.Message);
				}
				// Reached after a parse exception. An empty item here means the server answered
				// without usable content, which callers can tell apart from the null returned for
				// an empty reply.
				return new MatchingResultItem ();
			} else {
				Debug.WriteLine ("Received NULL response from image matching server");
				return null;
			}
			
		}

		/// <summary>
		/// Looks up an address near the given point. With the Google source it sends one
		/// local-search request, and the answer is raised through FindLocationCompleted; any other
		/// source is handed to the Bing manager.
		/// </summary>
		public void FindLocationFromAddressAsync (string address, double latitude, double longitude)
		{
			if (AppConfigManager.sharedAppConfigManager.POISource == "Google") {
				// Uses a fixed span of 0.000001 degrees instead of one derived from a radius, and
				// asks only for the first page, start 0.
				string baseapi = "http://ajax.googleapis.com/ajax/services/search/local?v=1.0&q={0}&sll={1},{2}&sspn=0.000001,0.000001&rsz=large&start={3}";
				string api = string.Format (CultureInfo.InvariantCulture, baseapi, HttpUtility.UrlEncode (address), latitude, longitude, "0");
				
				WebClient client = GetWebClient ();
				client.OpenReadCompleted += new OpenReadCompletedEventHandler (clientFindLocation_OpenReadCompleted);
				client.OpenReadAsync (new Uri (api));
			} else {
				bingSearchAPIManager.GetLocationFromAddress (address, latitude, longitude);
			}
		}

		/// <summary>
		/// Parses the Google reply the same way as client_OpenReadCompleted and raises
		/// FindLocationCompleted with the list. Any error is swallowed and no event is raised,
		/// including a failed request whose Result throws when read.
		/// </summary>
		void clientFindLocation_OpenReadCompleted (object sender, OpenReadCompletedEventArgs e)
		{
			try {
				List<POIItem> resultPoi = new List<POIItem> ();
				
				DataContractJsonSerializer ser = new DataContractJsonSerializer (typeof(GooglePOIResults));
				GooglePOIResults results;
				// The response stream is disposed as soon as the JSON has been read.
				using (Stream stream = e.Result)
					results = ser.ReadObject (stream) as GooglePOIResults;
				foreach (GoogleResult goo in results.responseData.results) {
					POIItem poi = new POIItem ();
					poi.Latitude = goo.lat;
					poi.Longitude = goo.lng;
					poi.Title = goo.titleNoFormatting;
					poi.Address = goo.streetAddress;
					if (goo.phoneNumbers != null && goo.phoneNumbers.Count > 0)
						poi.Telephone = goo.phoneNumbers [0].number;
					resultPoi.Add (poi);
				}
				
				if (FindLocationCompleted != null)
					FindLocationCompleted (this, resultPoi);
			} catch {
				
			}
		}

		/// <summary>
		/// Wraps a geocoded coordinate in a one-item list whose POI has only latitude and longitude
		/// set, then raises FindLocationCompleted with it.
		/// </summary>
		public void BingGeocodingCompleted (double latitude, double longitude)
		{
			try {
				List<POIItem> resultPoi = new List<POIItem> ();
				POIItem poi = new POIItem ();
				poi.Latitude = latitude;
				poi.Longitude = longitude;
				resultPoi.Add (poi);
				
				if (FindLocationCompleted != null)
					FindLocationCompleted (this, resultPoi);
			} catch {
				
			}
		}
		
		// Social Network
		public delegate void SNSResultHandler (object sender, bool success);
		public event SNSResultHandler SNSSignInCompleted;
		public event SNSResultHandler SNSPostCompleted;
		
		public enum SNSType { Twitter, FaceBook };
		/// <summary>
		/// Signs in on a new background thread, so SNSSignInCompleted is raised on that thread, not
		/// on the UI thread.
		/// </summary>
		public void SNSSignInAsync (SNSType snsType, string username, string password)
		{
			System.Threading.Thread th = new System.Threading.Thread (() => {			// async 쓰레드로
				Debug.WriteLine ("Starting SNSSignInAsync thread");
				try {
					GALRALIO_SNS_Mgr sns_Manager = new GALRALIO_SNS_Mgr ();
					// GALRALIO_SNS_Mgr takes 1 for Twitter and 0 for Facebook.
					int lge_sns_type = 0;
					switch (snsType) {
					case SNSType.Twitter:
						lge_sns_type = 1;
						break;
					case SNSType.FaceBook:
						lge_sns_type = 0;
						break;
					}
					
					// The first answer comes back from this call; null, empty or "fail" ends the
					// attempt at once.
					string ret = sns_Manager.GALRALIO_SNS_Mgr_Login (username, password, lge_sns_type);

					
					Debug.WriteLine ("LGE_SNS_Mgr_Login returned " + ret);
					
					// With no subscriber the thread stops here, so twitterLoggedIn,
					// facebookLoggedIn and the lge_sns fields keep their old values.
					if (SNSSignInCompleted == null)
						return;
					
					
					if (String.IsNullOrEmpty (ret) || ret == "fail") {
						SNSSignInCompleted (sns_Manager, false);
						return;
					}
					
					String login_result = "";
					// Polls for the final result once a second, up to 90 tries, so the wait lasts
					// about 90 seconds; a result that is still empty after that falls into the
					// failure branch.
					for (int i = 0; i < 90; ++i) {
						login_result = sns_Manager.GALRALIO_SNS_Mgr_Login_Result ();
						if (!String.IsNullOrEmpty (login_result)) {
							break;
						}
						Thread.Sleep (1000);
					}
					
					Debug.WriteLine ("LGE_SNS_Mgr_Login_Result returned " + login_result);
					
					if (login_result == "success") {
						if (snsType == SNSType.Twitter)
							twitterLoggedIn = true;
						else if (snsType == SNSType.FaceBook)
							facebookLoggedIn = true;
						
						// The parameterless overload returns the session key, session id and user
						// id at indexes 0 to 2, and SNSPostAsync sends them with every post.
						String[] retval = sns_Manager.GALRALIO_SNS_Mgr_Login ();
						lge_sns_sessionKey = retval [0];
						lge_sns_sessionID = retval [1];
						lge_sns_userID = retval [2];
						
						SNSSignInCompleted (sns_Manager, true);
					} else {
						if (snsType == SNSType.Twitter)
							twitterLoggedIn = false;
						else if (snsType == SNSType.FaceBook)
							facebookLoggedIn = false;
						SNSSignInCompleted (sns_Manager, false);
					}
				} catch (Exception e) {
					Debug.WriteLine ("SNSSignInAsync()" + e.Message);
					if (SNSSignInCompleted != null)
						SNSSignInCompleted (this, false);
				}
			}
			);
			th.Start ();
		}
		
		/// <summary>
		/// Posts on a new background thread using the session values saved by the last successful
		/// SNSSignInAsync; before any sign-in those values are null.
		/// </summary>
		public void SNSPostAsync (SNSType snsType, string username, string password, string message)
		{
			System.Threading.Thread th = new System.Threading.Thread (() => {			// async 쓰레드로
				Debug.WriteLine ("Starting SNSPostAsync thread");
				try {
					GALRALIO_SNS_Mgr sns_Manager = new GALRALIO_SNS_Mgr ();
					int lge_sns_type = 0;
					switch (snsType) {
					case SNSType.Twitter:
						lge_sns_type = 1;
						break;
					case SNSType.FaceBook:
						lge_sns_type = 0;
						break;
					}

					Debug.WriteLine ("Posting to {0} message : {1}", (lge_sns_type == 1 ? "Twitter" : "Facebook"), message);

					string ret = sns_Manager.GALRALIO_SNS_Mgr_Post (username, password, lge_sns_userID, lge_sns_type, message, lge_sns_sessionKey, lge_sns_sessionID);
					Debug.WriteLine ("LGE_SNS_Mgr_Post returned " + ret);
				
					if (SNSPostCompleted == null)
						return;
				
					if (String.IsNullOrEmpty (ret) || ret == "fail") {
						SNSPostCompleted (sns_Manager, false);
						return;
					}
				
					string post_result = "";
					// Same polling as sign-in, 90 tries one second apart; anything other than
					// "success" reports failure.
					for (int i = 0; i < 90; ++i) {
						post_result = sns_Manager.GALRALIO_SNS_Mgr_Post_Result ();
						if (!String.IsNullOrEmpty (post_result)) {
							break;
						}
						Thread.Sleep (1000);
					}
				
					Debug.WriteLine ("LGE_SNS_Mgr_Post_Result returned : " + post_result);
				
					if (post_result == "success") {
						SNSPostCompleted (sns_Manager, true);
					} else {
						SNSPostCompleted (sns_Manager, false);
					}
					return;
				} catch (Exception e) {
					Debug.WriteLine ("SNSPostAsync()" + e.Message);
					if (SNSPostCompleted != null)
						SNSPostCompleted (this, false);
				}
			}
			);
			th.Start ();
		}
		// }}
		
		
		// {{ Barcode
		
		internal MatchingResultItem GetBarCodeResult (string barCode)
		{
			// A server session is needed first. It returns null if Login fails or the reply is
			// empty, an empty item if the reply cannot be parsed or lacks Result/Content, and a
			// PRODUCT item otherwise.
			if (Login ()) {
				string url = string.Format ("http://wmapi.lookupservice.example/barcode/product.php?barcode={0}", barCode);
				// Posts with no form arguments; the barcode travels only in the query string.
				string returnStr = HttpClient.SendHttpPost (url, null);
				if (!String.IsNullOrEmpty (returnStr)) {
					try {
						XElement root = XElement.Parse (returnStr);
						if (root != null) {
							XElement resultElem = root.Element ("Result");
							if (resultElem != null) {
								XElement contentElem = resultElem.Element ("Content");
								if (contentElem != null) {
									MatchingResultItem ret = new MatchingResultItem ();
									XElement elem = null;
									string contentId = (elem = contentElem.Element ("ContentId")) != null ? elem.Value : "";
									string title = (elem = contentElem.Element ("Title")) != null ? elem.Value : "";
									string imageUrl = (elem = contentElem.Element ("ImageUrl")) != null ? elem.Value : "";

									if (title != null) {
										// "$$" collapses to "$" before HTML decoding, so
										// "Caf&eacute; $$5" becomes "Café $5".
										title = title.Replace ("$$", "$");
									}
									title = System.Net.HttpUtility.HtmlDecode (title);
									ret.objectType = ObjectType.PRODUCT;
									// As with image matching, a missing or non-numeric ContentId
									// throws, and the catch then returns an empty item.
									ret.ContentId = long.Parse (contentId);
									ret.Title = title;
									ret.ImageURL = imageUrl;
									
									XElement sellerElem = contentElem.Element ("Seller");
									if (sellerElem != null) {
										string minPrice = (elem = sellerElem.Element ("Min")) != null ? elem.Value : "";
										string maxPrice = (elem = sellerElem.Element ("Max")) != null ? elem.Value : "";
										string sellerCount = (elem = sellerElem.Element ("Count")) != null ? elem.Value : "";
										// Example: Min 1000 and Max 2500 give "1000 ~ 2500", and
										// Count 4 adds SubTitle3 "from 4 sellers". Without a
										// Seller element both stay unset.
										ret.SubTitle2 = String.Format ("{0} ~ {1}", minPrice, maxPrice);
										if (!String.IsNullOrEmpty (sellerCount))
											ret.SubTitle3 = String.Format ("from {0} sellers", sellerCount);
									}

									return ret;
									
								}
							}
						}
					} catch { 
					}
					return new MatchingResultItem ();
				} else {
					return null;
				}
			}
			return null;
			
		}
		// }}
	}
}
