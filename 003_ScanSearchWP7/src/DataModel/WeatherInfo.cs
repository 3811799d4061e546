/*
 * Plain data holders for weather: WeatherInfo carries a city's current reading in Fahrenheit plus
 * a list of WeatherForecast entries, each with its own low and high. Celsius values are never
 * stored; they are derived on demand from the Fahrenheit fields, so only the Fahrenheit values
 * need setting.
 */
using System;
using System.Net.NetworkInformation;
using System.Device.Location;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Net.NetworkInformation;
using System.ServiceModel.Syndication;
using Microsoft.Phone.Controls;
using ScanSearchWP7;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Utils;


namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// Values run 0 to 16 in the declared order. Reordering the members changes their numbers.
    /// </summary>
    public enum WeatherCondition
    {
        SUNNY = 0, MOSTLY_SUNNY, HAZE, CLOUDY, MOSTLY_CLOUDY, PARTLY_CLOUDY,
        RAIN, CHANCE_OF_RAIN, CHANCE_OF_TSTORM, MIST, FOG, ICY,
        THUNDERSTORM, CHANCE_OF_STORM, SNOW,
        FLURRIES, DUST
    }

    public class WeatherForecast
    {
        public int HighTemperature;
        public int LowTemperature;
        public string DayOfWeek;
        public string IconPath;
        public WeatherCondition WeatherStatus;

        internal string GetTemperatureFString()
        {
            // Low comes first, then high, each with its own unit suffix.
            return string.Format("{0}°F {1}°F", LowTemperature, HighTemperature);
        }

        internal string GetTemperatureCString()
        {
            // Integer subtraction, then division by 1.8 as a double, then truncation toward zero:
            // 50°F gives 18 / 1.8 = 10°C, and 31°F gives -0.55, which becomes 0°C.
            return string.Format("{0}°C {1}°C", (int)((LowTemperature - 32) / 1.8), (int)((HighTemperature - 32) / 1.8));
        }
    }

    public class WeatherInfo
    {
        public string CityName;
        public string Condition;
        public string IconPath;
        public WeatherCondition WeatherStatus;
        public int TemperatureF;
        public int TemperatureC
        {
            get{
                // Same truncating conversion as WeatherForecast: 212°F gives 180 / 1.8 = 100, and
                // 0°F gives -17.7, which becomes -17.
                return (int)((TemperatureF - 32) / 1.8);
            }
        }
        public List<WeatherForecast> Forecasts;
        public string Attribution;
        public bool IsDataNotAvailable;
    }
}
