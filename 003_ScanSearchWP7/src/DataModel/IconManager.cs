/*
 * Maps a weather condition to one of the weather images bundled under ../Images/Weather and
 * returns it as an ImageSource. The condition can be given as a condition-name string or as a
 * WeatherCondition value. The string overload finds the name's index in one array and takes the
 * file at the same index in a second array. The enum overload picks the file in a switch. The two
 * overloads differ on unknown input: an unmatched string yields the cloud image, while an enum
 * value without a case yields the sun image.
 */
using System;
using System.Linq;
using System.Windows.Media .Imaging;
using System.Windows.Resources;
using System.Windows.Media;

namespace ScanSearchWP7.DataModel
{
    public class IconManager
    {
        /// <summary>
        /// Index-aligned with weatherLocalImagePath. Both arrays hold 18 entries, and entry i here
        /// selects entry i there, so adding or reordering a name needs the same change in both
        /// arrays.
        /// </summary>
        private static string[] weatherIconNames = { "sunny", "mostly_sunny", "haze", "cloudy", "mostly_cloudy", "partly_cloudy", "rain", "chance_of_rain", "chance_of_tstorm", "mist", "fog", "icy", "thunderstorm", "chance_of_storm", "snow", "flurries", "sandstorm", "dust" };

        /// <summary>
        /// The local images here have been give by the customer, we tried to match the meaning between images and weather conditions absence of additional ressources
        /// </summary>
        private static string[] weatherLocalImagePath = { "SV_widget_sun.png", "SV_widget_sun.png", "SV_widget_fog.png", "SV_widget_cloud.png", "SV_widget_cloud.png", "SV_widget_cloud.png", "SV_widget_rain.png", "SV_widget_rain.png", "SV_widget_tstorm.png",
                                                          "SV_widget_mist.png", "SV_widget_fog.png", "SV_widget_icy.png", "SV_widget_thunderstorm.png", "SV_widget_tstorm.png", "SV_widget_snow.png", "SV_widget_flurries.png", "SV_widget_sun.png", "SV_widget_sun.png" };

        public static ImageSource GetWeatherIcon(String iconName)
        {
            // Every call builds a new converter and a new image source from the relative path;
            // nothing is cached between calls.
            ImageSourceConverter conv = new ImageSourceConverter();
            //looking for icons on the local storage, to prevent from loading more images than needed into the memory
            for (int i = 0; i < weatherIconNames.Length; i++)
            {
                // The match is exact and case-sensitive. A null, empty or unlisted name matches
                // nothing and falls through to the cloud image. For example, "mist" sits at index
                // 9, which gives ../Images/Weather/SV_widget_mist.png.
                if (weatherIconNames[i] == iconName)
                {
                    return (ImageSource)conv.ConvertFromString(String.Format("../Images/Weather/{0}", weatherLocalImagePath[i]));
                }
            }
            return (ImageSource)conv.ConvertFromString("../Images/Weather/SV_widget_cloud.png");
        }

        public static ImageSource GetWeatherIcon(WeatherCondition cond)
        {
            ImageSourceConverter conv = new ImageSourceConverter();
            string imageName;
            // Several conditions share an image: RAIN and CHANCE_OF_RAIN both give the rain image,
            // and HAZE and FOG both give the fog image. Any value without a case takes the sun
            // image.
            switch (cond)
            {
                case WeatherCondition.SUNNY:
                case WeatherCondition.MOSTLY_SUNNY:
                    imageName = "SV_widget_sun.png";
                    break;
                case WeatherCondition.HAZE:
                    imageName = "SV_widget_fog.png";
                    break;
                case WeatherCondition.CLOUDY:
                case WeatherCondition.MOSTLY_CLOUDY:
                case WeatherCondition.PARTLY_CLOUDY:
                    imageName = "SV_widget_cloud.png";
                    break;
                case WeatherCondition.RAIN:
                case WeatherCondition.CHANCE_OF_RAIN:
                    imageName = "SV_widget_rain.png";
                    break;
                case WeatherCondition.CHANCE_OF_TSTORM:
                    imageName = "SV_widget_tstorm.png";
                    break;
                case WeatherCondition.MIST:
                    imageName = "SV_widget_mist.png";
                    break;
                case WeatherCondition.FOG:
                    imageName = "SV_widget_fog.png";
                    break;
                case WeatherCondition.ICY:
                    imageName = "SV_widget_icy.png";
                    break;
                case WeatherCondition.THUNDERSTORM:
                    imageName = "SV_widget_thunderstorm.png";
                    break;
                case WeatherCondition.CHANCE_OF_STORM:
                    imageName = "SV_widget_tstorm.png";
                    break;
                case WeatherCondition.SNOW:
                    imageName = "SV_widget_snow.png";
                    break;
                case WeatherCondition.FLURRIES:
                    imageName = "SV_widget_flurries.png";
                    break;
                default:
                    imageName = "SV_widget_sun.png";
                    break;
            }
            return (ImageSource)conv.ConvertFromString(String.Format("../Images/Weather/{0}", imageName));
        }

    }
}
