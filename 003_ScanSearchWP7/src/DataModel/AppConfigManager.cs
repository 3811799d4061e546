/*
 * Holds the app's user preferences in the isolated-storage application settings, reached through
 * one lazily created instance from sharedAppConfigManager. The constructor derives the default
 * units, search range and provider name from App.deviceConfiguration. Each property getter reads
 * its key, adds that default when the key is absent, and returns the default when reading throws.
 * Setters write and save at once, and the unit, range and auto-change setters then raise
 * AppConfigChanged. Password values are kept as ProtectedData-encrypted bytes, and plain strings
 * found under those keys are converted on first read. Helpers turn metres into display strings and
 * latitude into metres per degree.
 */
using System;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;

using ScanSearchWP7.Utils;
using ScanSearchWP7.Controls;


namespace ScanSearchWP7.DataModel
{
    public class AppConfigManager
    {
        /// <summary>
        /// (int)1609.347 is folded at compile time and truncates to 1609, so every mile conversion
        /// below uses 1609 metres, including the 3-mile default range of 4827 m.
        /// </summary>
        public const int MeterPerMile = (int)1609.347;
        public const int FeetPerMile = 5280;
        public const double SearchingMessageViewLeft = 80;
        public const double SearchingMessageViewTop = 0;

        /// <summary>
        /// The constructor body runs after field initializers and assigns this field from the
        /// device configuration, so the true given here is always replaced.
        /// </summary>
        public bool DefaultDisplayTemperatureInCelsius = true;
        public double DefaultLatitude = 47.605671;
        public double DefaultLongitude = -122.330661;
        /// <summary>
        /// These three are assigned only in the constructor; the POISource, DisplayDistanceInMiles
        /// and MaxRange getters use them as seed values when their keys are absent.
        /// </summary>
        public string DefaultSearchEngine;
        public bool DefaultDisplayDistanceInMiles;
        public double DefaultSearchRange;

        /// <summary>
        /// Metres per degree of longitude at latitudes 0, 10, ..., 90, one entry per ten degrees.
        /// GetMeterPerLongitude interpolates between neighbouring entries, and the final 0 is the
        /// entry used for 90 degrees.
        /// </summary>
        public static int[] MeterPerLongitudeTable = {
				111320, 109640, 104650, 96490,
				85390, 71700, 55800, 38190, 19390, 0
		};

        public const int MaxHistoryItem = 200;

        public static int LandViewClusteringFactor = 75;
        public static int LandViewScaler = 4;
        public static double StatusViewTop = 410;
        public static double RadarViewLeft = 530;

        // internal member
        private static AppConfigManager _sharedAppConfigManager = null;
        /// <summary>
        /// Read directly by the four setters that raise AppConfigChanged, and replaced atomically
        /// by the event accessors below.
        /// </summary>
        private EventHandler appConfigChanged;   // Event delegate.

        /// <summary>
        /// Custom accessors let subscribing and unsubscribing run without a lock. Each builds a new
        /// delegate and installs it only if the field still holds the delegate it started from.
        /// </summary>
        public event EventHandler AppConfigChanged
        {
            add
            {
                EventHandler handler = appConfigChanged;
                EventHandler previous;
                EventHandler newHandler;

                // Compare-exchange loop: the retry repeats when another thread changed appConfigChanged between
                // the read and the write, so concurrent subscribers do not drop each other's
                // handlers.
                do
                {
                    previous = handler;
                    newHandler = (EventHandler)Delegate.Combine(previous, value);
                    handler = Interlocked.CompareExchange(ref appConfigChanged, newHandler, previous);
                }
                while ((object)handler != (object)previous);
            }
            // Mirrors add. Delegate.Remove drops the last occurrence of value, or returns the same
            // list if value is absent, and the same compare-exchange retry applies.
            remove
            {
                EventHandler handler = appConfigChanged;
                EventHandler previous;
                EventHandler newHandler;

                do
                {
                    previous = handler;
                    newHandler = (EventHandler)Delegate.Remove(previous, value);
                    handler = Interlocked.CompareExchange(ref appConfigChanged, newHandler, previous);
                }
                while ((object)handler != (object)previous);
            }
        }   // End addEvent



        /// <summary>
        /// The application-wide settings dictionary, assigned only in sharedAppConfigManager after
        /// construction. If loading it throws, it stays null, and then every getter falls into its
        /// catch block and returns its default while setters do nothing.
        /// </summary>
        private IsolatedStorageSettings userSettings;

        /// <summary>
        /// Encodes the string as UTF-8 and encrypts it with ProtectedData, passing no extra
        /// entropy. A null value stays null, so a null password is stored as a null value rather
        /// than as bytes.
        /// </summary>
        private static byte[] ProtectString(string value)
        {
            if (value == null)
                return null;
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null);
        }

        /// <summary>
        /// Reads one of the password keys in one of three stored shapes. A missing key gets an
        /// encrypted empty string added without Save, and "" is returned. A byte array is decrypted
        /// and decoded as UTF-8. A plain string is encrypted in place and saved, then its text is
        /// returned.
        /// </summary>
        private string ReadProtectedSetting(string key)
        {
            object stored;
            if (!userSettings.TryGetValue<object>(key, out stored))
            {
                userSettings.Add(key, ProtectString(""));
                return "";
            }
            // A stored null, or a value of any type other than string, is not a byte array either.
            // In that case text is also null, so null is returned and nothing is rewritten.
            byte[] data = stored as byte[];
            if (data == null)
            {
                string text = stored as string;
                if (text != null)
                {
                    userSettings[key] = ProtectString(text);
                    userSettings.Save();
                }
                return text;
            }
            // If decryption throws, the exception reaches the calling property. Its catch returns
            // "" and leaves the stored bytes as they are, because Add fails on the existing key.
            byte[] plain = ProtectedData.Unprotect(data, null);
            return Encoding.UTF8.GetString(plain, 0, plain.Length);
        }

        /// <summary>
        /// Private, so instances come only from sharedAppConfigManager. Only the device-dependent
        /// defaults are set here; userSettings is attached afterwards by the caller.
        /// </summary>
        private AppConfigManager()
        {
            DefaultDisplayDistanceInMiles = App.deviceConfiguration.defaultDistanceUnit==(int)DistanceUnit.DISTANCEUINT_MILE;
            DefaultDisplayTemperatureInCelsius = App.deviceConfiguration.defaultTemperatureUnit==(int)TemperatureUnit.TEMPERATUREUNIT_CENTIGRADE;
            // A miles user gets 3 * 1609 = 4827 m and anyone else gets 5 * 1000 = 5000 m. Either
            // way the range is kept in metres.
            DefaultSearchRange = DefaultDisplayDistanceInMiles?(3.0 * MeterPerMile): (5 * 1000.0f);

            // Maps the configured source code to a provider name. Codes 2, 1 and 4 each have a
            // case, and any other code gets the same name as code 2.
            switch (App.deviceConfiguration.defaultPoiSource)
            {
                case 2: DefaultSearchEngine = "Google"; break;
                case 1: DefaultSearchEngine = "Bing"; break;
                case 4: DefaultSearchEngine = "CityVox"; break;
                default: DefaultSearchEngine = "Google"; break;
            }
        
        }   // End AppConfigManager
        
        
        
        /// <summary>
        /// Creates the instance on first use, attaches the storage settings, then logs how long
        /// loading them took. If the constructor throws, the field stays null, null is returned,
        /// and the next access tries again. If only the settings load throws, the instance is kept
        /// with userSettings null.
        /// </summary>
        public static AppConfigManager sharedAppConfigManager
        {
            get
            {
                if (_sharedAppConfigManager == null)
                {
                    try
                    {
                        _sharedAppConfigManager = new AppConfigManager();
                        Int64 time_start = Debug.GetCurrentTimestampInMs();
                        _sharedAppConfigManager.userSettings = IsolatedStorageSettings.ApplicationSettings;    
                        Debug.WriteLine("ApplicationSettings has been loaded. (elapsed time = {0})", Debug.GetCurrentTimestampInMs() - time_start);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Error initializing user setting :" + ex.Message);
                    }
                }

                return _sharedAppConfigManager;
            }
        }   // End sharedAppConfigManager



        /// <summary>
        /// Returns the stored Guid. When none exists, a new one is generated and added without
        /// Save, so later reads in the same run return that same value. Any exception yields
        /// Guid.Empty instead.
        /// </summary>
        public Guid UniqueID
        {
            get
            {
                try
                {
                    Guid uuid = new Guid();
                    if (!userSettings.TryGetValue<Guid>("UniqueID", out uuid))
                    {
                        uuid = Guid.NewGuid();
                        userSettings.Add("UniqueID", uuid);
                    }
                    return uuid;
                }
                catch { return Guid.Empty; }
            }

        }   // End get UnqueID


        /// <summary>
        /// Follows the pattern shared by the settings getters. A missing key is seeded with the
        /// default through Add without Save. On an exception, the catch tries Add again, which
        /// throws on an existing key and is swallowed, so an unreadable stored value is left in
        /// place and true is returned.
        /// </summary>
        public bool IsAutoLandviewChanging
        {
            get
            {
                try
                {
                    bool value;
                    if (!userSettings.TryGetValue<bool>("IsAutoLandviewChanging", out value))
                    {
                        value = true;
                        userSettings.Add("IsAutoLandviewChanging", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("IsAutoLandviewChanging", true);
                    }
                    catch { }
                    return true;
                }
            }
            // Writes and saves immediately, then raises AppConfigChanged with null event args. The
            // event is raised even when the save threw, because the catch swallows the exception.
            set
            {
                try
                {
                    userSettings["IsAutoLandviewChanging"] = value;
                    userSettings.Save();
                }
                catch { }
                if (appConfigChanged != null)
                    appConfigChanged(this, null);
            }
        }   // End get IsAutoLandviewChanging


        /// <summary>
        /// Search range in metres, with DefaultSearchRange as its default. getDistanceString falls
        /// back to this value when given non-positive input.
        /// </summary>
        public double MaxRange
        {
            get
            {
                try
                {
                    double value;
                    if (!userSettings.TryGetValue<double>("MaxRange", out value))
                    {
                        value = DefaultSearchRange;
                        userSettings.Add("MaxRange", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("MaxRange", DefaultSearchRange);
                    }
                    catch { }
                    return DefaultSearchRange;
                }
            }
            // The value is stored exactly as given, with no range check, and subscribers are
            // notified afterwards.
            set
            {
                try
                {
                    userSettings["MaxRange"] = value;
                    userSettings.Save();
                }
                catch { }
                if (appConfigChanged != null)
                    appConfigChanged(this, null);
            }
        }   // End get MaxRange



        /// <summary>
        /// Defaults to ObjectType.STREET. Unlike the four notifying setters, this setter saves
        /// without raising AppConfigChanged.
        /// </summary>
        public ObjectType LastObjectType
        {
            get
            {
                try
                {
                    ObjectType value;
                    if (!userSettings.TryGetValue<ObjectType>("LastObjectType", out value))
                    {
                        value = ObjectType.STREET;
                        userSettings.Add("LastObjectType", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("LastObjectType", ObjectType.STREET);
                    }
                    catch { }
                    return ObjectType.STREET;

                }
            }
            set
            {
                try
                {
                    userSettings["LastObjectType"] = value;
                    userSettings.Save();
                }
                catch { }
            }

        }   // End get LastObjectType



        /// <summary>
        /// Seeded with DefaultLatitude when absent. Latitude and longitude live under separate keys
        /// and are saved by separate setter calls.
        /// </summary>
        public double LastLocationLatitude
        {
            get
            {
                try
                {
                    double value;
                    if (!userSettings.TryGetValue<double>("LastLocationLatitude", out value))
                    {
                        value = DefaultLatitude;
                        userSettings.Add("LastLocationLatitude", value);
                    }
                    return value;
                   
                }
                catch 
                {
                    try
                    {
                        userSettings.Add("LastLocationLatitude", DefaultLatitude);
                    }
                    catch { }
                    return DefaultLatitude;

                }
            }
            set
            {
                try
                {
                    userSettings["LastLocationLatitude"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get LastLocationLatitude




        public double LastLocationLongitude
        {
            get
            {
                try
                {
                    double value;
                    if (!userSettings.TryGetValue<double>("LastLocationLongitude", out value))
                    {
                        value = DefaultLongitude;
                        userSettings.Add("LastLocationLongitude", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("LastLocationLongitude", DefaultLongitude);
                    }
                    catch { }
                    return DefaultLongitude;
                }
            }
            set
            {
                try
                {
                    userSettings["LastLocationLongitude"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get LastLocationLongitude


        /// <summary>
        /// The key string matches the property name's spelling, so changing either one would stop
        /// reading values already saved under the old key.
        /// </summary>
        public string LastLoctionAddress
        {
            get
            {
                try
                {
                    string value;
                    if (!userSettings.TryGetValue<string>("LastLoctionAddress", out value))
                    {
                        value = "";
                        userSettings.Add("LastLoctionAddress", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("LastLoctionAddress", "");
                    }
                    catch { }
                    return "";
                }
            }
            set
            {
                try
                {
                    userSettings["LastLoctionAddress"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get LastLoctionAddress


        /// <summary>
        /// Defaults to the empty string, which is also what is returned when reading fails.
        /// </summary>
        public string LastCityForWeather
        {
            get
            {
                try
                {
                    string value;
                    if (!userSettings.TryGetValue<string>("LastCityForWeather", out value))
                    {
                        value = "";
                        userSettings.Add("LastCityForWeather", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("LastCityForWeather", "");
                    }
                    catch { }
                    return "";
                }
            }
            set
            {
                try
                {
                    userSettings["LastCityForWeather"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get LastLoctionForWeather


        /// <summary>
        /// Seeded from the device's temperature unit through DefaultDisplayTemperatureInCelsius,
        /// and its setter notifies subscribers.
        /// </summary>
        public bool IsWeatherTemperatureCelsius
        {
            get
            {
                try
                {
                    bool value;
                    if (!userSettings.TryGetValue<bool>("IsWeatherTemperatureCelsius", out value))
                    {
                        value = DefaultDisplayTemperatureInCelsius;
                        userSettings.Add("IsWeatherTemperatureCelsius", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("IsWeatherTemperatureCelsius", DefaultDisplayTemperatureInCelsius);
                    }
                    catch { }
                    return DefaultDisplayTemperatureInCelsius;
                }
            }
            set
            {
                try
                {
                    userSettings["IsWeatherTemperatureCelsius"] = value;
                    userSettings.Save();
                }
                catch { }
                if (appConfigChanged != null)
                    appConfigChanged(this, null);
            }
        }   // End get IsWeatherTemperatureCelsius



        /// <summary>
        /// Stored as plain text, unlike the password properties, which go through ProtectString and
        /// ReadProtectedSetting.
        /// </summary>
        public string TwitterUsername
        {
            get
            {
                try
                {
                    string value;
                    if (!userSettings.TryGetValue<string>("TwitterUsername", out value))
                    {
                        value = "";
                        userSettings.Add("TwitterUsername", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("TwitterUsername", "");
                    }
                    catch { }
                    return "";
                }
            }
            set
            {
                try
                {
                    userSettings["TwitterUsername"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get TwitterUsername


        /// <summary>
        /// Decrypts through ReadProtectedSetting. On any failure the catch adds an encrypted empty
        /// value if the key is absent and returns "".
        /// </summary>
        public string TwitterPassword
        {
            get
            {
                try
                {
                    return ReadProtectedSetting("TwitterPassword");
                }
                catch
                {
                    try
                    {
                        userSettings.Add("TwitterPassword", ProtectString(""));
                    }
                    catch { }
                    return "";
                }
            }
            set
            {
                try
                {
                    // Stored as encrypted bytes. Passing null stores null, which
                    // ReadProtectedSetting later returns as null.
                    userSettings["TwitterPassword"] = ProtectString(value);
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get TwitterPassword


        public string FaceBookUsername
        {
            get
            {
                try
                {
                    string value;
                    if (!userSettings.TryGetValue<string>("FaceBookUsername", out value))
                    {
                        value = "";
                        userSettings.Add("FaceBookUsername", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("FaceBookUsername", "");
                    }
                    catch { }
                    return "";
                }
            }
            set
            {
                try
                {
                    userSettings["FaceBookUsername"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get FaceBookUsername


        /// <summary>
        /// Same handling as TwitterPassword, under its own key.
        /// </summary>
        public string FaceBookPassword
        {
            get
            {
                try
                {
                    return ReadProtectedSetting("FaceBookPassword");
                }
                catch
                {
                    try
                    {
                        userSettings.Add("FaceBookPassword", ProtectString(""));
                    }
                    catch { }
                    return "";
                }
            }
            set
            {
                try
                {
                    userSettings["FaceBookPassword"] = ProtectString(value);
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get FaceBookPassword
        
        
        
        
        /// <summary>
        /// Stores the provider name itself rather than the numeric source code, seeded from
        /// DefaultSearchEngine.
        /// </summary>
        public string POISource
        {
            get
            {
                try
                {
                    string value;
                    if (!userSettings.TryGetValue<string>("POISource", out value))
                    {
                        value = DefaultSearchEngine;
                        userSettings.Add("POISource", value);
                    }
                    return value;
                }
                catch
                {
                    try
                    {
                        userSettings.Add("POISource", DefaultSearchEngine);
                    }
                    catch { }
                    return DefaultSearchEngine;
                }
            }
            set
            {
                try
                {
                    userSettings["POISource"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End get POISource


        /// <summary>
        /// Seeded from the device's distance unit. getDistanceString reads it on every call, and
        /// its setter notifies subscribers.
        /// </summary>
        public bool DisplayDistanceInMiles
        {
            get
            {
                try
                {
                    bool value;
                    if (!userSettings.TryGetValue<bool>("DisplayDistanceInMiles", out value))
                    {
                        value = DefaultDisplayDistanceInMiles;
                        userSettings.Add("DisplayDistanceInMiles", value);
                    }
                    return value;
                }
                catch
                {

                    try
                    {
                        userSettings.Add("DisplayDistanceInMiles", DefaultDisplayDistanceInMiles);
                    }
                    catch { }
                    return DefaultDisplayDistanceInMiles;
                }
            }
            set
            {
                try
                {
                    userSettings["DisplayDistanceInMiles"] = value;
                    userSettings.Save();
                }
                catch { }
                if (appConfigChanged != null)
                    appConfigChanged(this, null);
            }
        }   // End get IsDisplayDistanceInMiles

        

        /// <summary>
        /// Defaults to POICategory.POI_RESTAURANT, and it is saved without raising
        /// AppConfigChanged.
        /// </summary>
        public POICategory LastPoiCategory
        {
            get
            {
                try
                {
                    POICategory value;
                    if (!userSettings.TryGetValue<POICategory>("LastPoiCategory", out value))
                    {
                        value = POICategory.POI_RESTAURANT;
                        userSettings.Add("LastPoiCategory", value);
                    }
                    return value;
                    
                }
                catch
                {
                    try
                    {
                        userSettings.Add("LastPoiCategory", POICategory.POI_RESTAURANT);
                    }
                    catch { }
                    return POICategory.POI_RESTAURANT;
                }
            }
            set
            {
                try
                {
                    userSettings["LastPoiCategory"] = value;
                    userSettings.Save();
                }
                catch { }
            }
        }   // End LastPoiCategory



        /// <summary>
        /// Formats a distance given in metres in the unit chosen by DisplayDistanceInMiles. Zero or
        /// negative input is first replaced by MaxRange.
        /// </summary>
        public string getDistanceString(double meter)
        {
            string distanceString = "";

            if (meter <= 0) meter = MaxRange;
            if (DisplayDistanceInMiles)
            {                
                // Divides by the truncated 1609 m mile. Distances of 0.1 mile (about 161 m) and
                // more print with one decimal.
                double mile = meter / MeterPerMile;
                if (mile >= 0.1)
                {
                    distanceString = string.Format("{0:0.0} miles", mile);
                }
                else
                {
                    // Below 0.1 mile, feet are rounded to the nearest 10 by adding 5, truncating,
                    // then dropping the last digit. For 100 m: 100 / 1609 = 0.06215 mile, times
                    // 5280 = 328.2 ft, plus 5 = 333, then / 10 * 10 = "330 feet".
                    distanceString = string.Format("{0} feet", ((int)(mile * FeetPerMile + 5) / 10 * 10));
                }
            }
            else
            {
                // Metric output switches to kilometres at 500 m, so the shortest kilometre string
                // is (500 + 5) / 1000 = 0.505, shown as "0.5 km".
                if (meter >= 500)
                {
                    // For 1234 m: 1239 / 1000 = 1.239, which the format prints as "1.2 km".
                    distanceString = string.Format("{0:0.0} km", ((meter + 5) / 1000));
                }
                else
                {
                    // Rounds to the nearest 10 m. 123 becomes 128, int division gives 12 tens, so
                    // "120 m"; 127 becomes 132, so "130 m".
                    distanceString = string.Format("{0} m", ((int)(meter + 5) / 10 * 10));
                }
            }
            return distanceString;
        }   // End getDistanceString


        /// <summary>
        /// Returns one fixed figure for every latitude.
        /// </summary>
        public static int GetMeterPerLatitude(double latitude)
        {
            return 111099;
        }	// End get Meter Per Latitude

        /// <summary>
        /// Interpolates metres per degree of longitude from MeterPerLongitudeTable. Only the
        /// integer part of the absolute latitude is used, so 47.9 and -47.1 both count as 47.
        /// </summary>
        public static int GetMeterPerLongitude(double latitude)
        {
            int ddd = (int)(Math.Abs(latitude) / 10);
            int m = ((int)Math.Abs(latitude)) - (ddd * 10);

            // Keeps ddd + 1 inside the ten-entry table. At exactly 90, m is 0 and the result is
            // the 80-degree entry. Values past 90 still give a number rather than an index error.
            if (ddd >= 9)
            {
                ddd = 8;
            }
            // Blends the entry for the ten-degree band with the next one, with the units digit m
            // weighting the upper entry and 10 - m the lower. For 47.6: ddd = 4, m = 7, (85390 * 3
            // + 71700 * 7) / 10 = 75807. The products stay near 1.1 million, well inside int.
            return (MeterPerLongitudeTable[ddd] * (10 - m) + MeterPerLongitudeTable[ddd + 1] * m) / 10;

        }   // End getMeterPerLongitude

    }   // End class AppConfigManager




}   // End namespace
