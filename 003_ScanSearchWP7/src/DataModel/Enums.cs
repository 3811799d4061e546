namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// What the camera is used for. Saved in the settings as LastObjectType.
    /// </summary>
    public enum ObjectType
    {
        STREET,
        BOOK,
        MOVIE,
        MUSIC,
        PRODUCT
    }

    /// <summary>
    /// The street view shown for the way the phone is held: upright, flat or pointing up.
    /// </summary>
    public enum ViewMode
    {
        VIEW_FRONT,
        VIEW_LAND,
        VIEW_SKY
    }

    /// <summary>
    /// POI categories; POI_ETC is the category of a text search.
    /// </summary>
    public enum POICategory
    {
        POI_RESTAURANT,
        POI_COFFEE,
        POI_DRINK,
        POI_HOTEL,
        POI_TRANSIT,
        POI_CONVENIENCE,
        POI_BANK,
        POI_SCHOOL,
        POI_SHOPPING,
        POI_MEDICAL,
        POI_PHARMACY,
        POI_POLICE,
        POI_GOVERNMENT,
        POI_ETC
    }

    /// <summary>
    /// The SOURCE_ values are the bits of the device configuration (1 Bing, 2 Google, 4 CityVox);
    /// the plain values name a source in a list.
    /// </summary>
    public enum POISource
    {
        BING = 0,
        GOOGLE = 1,
        CITYVOX = 2,
        SOURCE_BING = 1,
        SOURCE_GOOGLE = 2,
        SOURCE_CITYVOX = 4
    }

    /// <summary>
    /// The SUPPORTED_ values are the bits of the device configuration; street alone (1) is the
    /// street-only version. The plain values name a feature in a list.
    /// </summary>
    public enum FeatureList
    {
        STREET = 0,
        BOOK = 1,
        MOVIE = 2,
        MUSIC = 3,
        PRODUCT = 4,
        SUPPORTED_STREET = 1,
        SUPPORTED_BOOK = 2,
        SUPPORTED_MOVIE = 4,
        SUPPORTED_MUSIC = 8,
        SUPPORTED_PRODUCT = 16
    }

    /// <summary>
    /// Device configuration codes: 0 is miles, as AppConfigManager reads it.
    /// </summary>
    public enum DistanceUnit
    {
        DISTANCEUINT_MILE = 0,
        DISTANCEUINT_METER = 1
    }

    /// <summary>
    /// Device configuration codes: 1 is Celsius, as AppConfigManager reads it.
    /// </summary>
    public enum TemperatureUnit
    {
        TEMPERATUREUNIT_FAHRENHEIT = 0,
        TEMPERATUREUNIT_CENTIGRADE = 1
    }

    /// <summary>
    /// What the land view draws under its plane.
    /// </summary>
    public enum LandViewBackgroundType
    {
        CAMERA
    }
}

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// The items of the settings panel.
    /// </summary>
    public enum SettingsList
    {
        INFORMATION_SOURCE,
        DISTANCE_UNIT,
        SEARCH_BOUNDARY,
        TEMPERATURE_UNIT,
        TWITTER_ID,
        FACEBOOK_ID,
        ABOUT,
        REPORT_BUG,
        UPDATE_NOW
    }
}
