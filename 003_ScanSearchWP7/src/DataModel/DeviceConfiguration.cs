/*
 * Derives a device's default settings from its mobile country code and network code. GetFromMccMnc
 * starts from the field initializers (metres, centigrade, street feature only, Google as default
 * POI source). It looks the pair up in the static mccMncTable through resolveMccMnc, then
 * overrides units, POI source and features when the country resolves to "US". That US branch also
 * sets the global App.IsFullVersion flag. ToString prints the numeric settings in hexadecimal for
 * logging.
 */
using System.Runtime.Serialization.Json;

namespace ScanSearchWP7.DataModel
{
    public class DeviceConfiguration
    {
        /// <summary>
        /// Stays true unless GetFromMccMnc resolves both an operator and a country.
        /// </summary>
        public bool isDefault = true;
        public int supportedFeatures = (int)FeatureList.SUPPORTED_STREET;
        public int supportedPoiSource = (int)(POISource.SOURCE_BING | POISource.SOURCE_GOOGLE) ;
        public int defaultPoiSource = (int)POISource.SOURCE_GOOGLE;

        public int defaultDistanceUnit = (int)DistanceUnit.DISTANCEUINT_METER;
        public int defaultTemperatureUnit = (int)TemperatureUnit.TEMPERATUREUNIT_CENTIGRADE;

        public string defaultCountry;
        public string defaultOperator;

        public override string ToString()
        {
            // The {n:X} specifiers print the bitmask and unit values as uppercase hexadecimal.
            return string.Format("suportedFeature={0:X}, supportedPoisource={1:X}, defaultPoiSource={2:X}, defaultDistanceUnit={3:X}, defaultTempUnit={4:X}, country={5}, mo={6}", 
                        supportedFeatures, supportedPoiSource, defaultPoiSource, defaultDistanceUnit, defaultTemperatureUnit, defaultCountry, defaultOperator);
        }

        /// <summary>
        /// Each row pairs moList[j] with mncList[j], so the two arrays must stay the same length
        /// and order. Leading zeros such as 038 or 051 are plain decimal literals in C#, equal to
        /// 38 and 51.
        /// </summary>
        static MccMncTable[] mccMncTable = 
            new MccMncTable[]{    
                new MccMncTable(){ country="US", mcc=784, moList=new string[]{"ATT", "TMO","SPT"}, mncList=new int[]{1040,038 ,0} },
                new MccMncTable(){ country="AT", mcc=562, moList=new string[]{"VDF"}, mncList=new int[]{01} },
                new MccMncTable(){ country="DE", mcc=610, moList=new string[]{"VDF", "DTG" }, mncList=new int[]{02, 01} },
                new MccMncTable(){ country="ES", mcc=532, moList=new string[]{"VDF", "TLF"}, mncList=new int[]{01, 07} },
                new MccMncTable(){ country="FR", mcc=520, moList=new string[]{"VDF", "ORG"}, mncList=new int[]{16, 01} },
                new MccMncTable(){ country="IT", mcc=546, moList=new string[]{"VDF", "TIM"}, mncList=new int[]{16, 01} },
                new MccMncTable(){ country="UK", mcc=564, moList=new string[]{"VDF", "ORG","DTG" }, mncList=new int[]{21,051, 048} },
                new MccMncTable(){ country="CH", mcc=552, moList=new string[]{"ORG"}, mncList=new int[]{03} },
                new MccMncTable(){ country="BE", mcc=515, moList=new string[]{"ORG"}, mncList=new int[]{16} },
                new MccMncTable(){ country="AU", mcc=1285, moList=new string[]{"TEL" }, mncList=new int[]{01} },
                new MccMncTable(){ country="CA", mcc=770, moList=new string[]{ "BEL", "TLS"}, mncList=new int[]{1552, 544}},
                new MccMncTable(){ country="SG", mcc=1317, moList=new string[]{"STL"}, mncList=new int[]{1} },
                new MccMncTable(){ country="SELSALIO", mcc=4095, moList=new string[]{"OPN"}, mncList=new int[]{4095} }
                
            };

        //mcc/mnc table for PoiSourceOrder and TemperatureUnit

        public class MccMncTable
        {
            public string country;
            public int mcc;
            public string[] moList;
            public int[] mncList;
        }

        /// <summary>
        /// Example: an mcc matching the US row with mnc 1040 gives country "US", operator "ATT" and
        /// isDefault false. The same mcc with an unlisted mnc gives operator "", so isDefault stays
        /// true, but the US overrides still apply because they test only the country. An unknown
        /// mcc leaves both strings empty and the initializer defaults untouched.
        /// </summary>
        public static DeviceConfiguration GetFromMccMnc(int mcc, int mnc)
        {
            DeviceConfiguration config = new DeviceConfiguration();
            string country, mo;
            resolveMccMnc(mcc, mnc, out country, out mo);
            config.defaultOperator = mo;
            config.defaultCountry = country;
            if (!string.IsNullOrEmpty(mo) && !string.IsNullOrEmpty(country))
            {
                config.isDefault = false;
            }

            if( country == "US" )
            {
                config.defaultDistanceUnit = (int)DistanceUnit.DISTANCEUINT_MILE;
                config.defaultTemperatureUnit = (int)TemperatureUnit.TEMPERATUREUNIT_FAHRENHEIT;
                config.defaultPoiSource = (int)POISource.SOURCE_BING;
                // Adds the music, book, movie and product flags to the street-only mask set by the
                // initializer.
                config.supportedFeatures |= (int)(FeatureList.SUPPORTED_MUSIC | FeatureList.SUPPORTED_BOOK | 
                                            FeatureList.SUPPORTED_MOVIE | FeatureList.SUPPORTED_PRODUCT);

                App.IsFullVersion = true;
            }

            return config;
        }

        /// <summary>
        /// Linear scan: the first row whose mcc matches sets the country, then its mncList is
        /// searched for the operator. Both outputs start as empty strings, so a missing mcc yields
        /// "" for both and a missing mnc yields "" for the operator only.
        /// </summary>
        private static void resolveMccMnc(int mcc, int mnc, out string country, out string mo)
        {
            country = "";
            mo = "";

            for (int i = 0; i < mccMncTable.Length; i++)
            {
                if (mcc == mccMncTable[i].mcc)
                {
                    country = mccMncTable[i].country;
                    for (int j = 0; j < mccMncTable[i].mncList.Length; j++)
                    {
                        if (mnc == mccMncTable[i].mncList[j])
                        {
                            mo = mccMncTable[i].moList[j];
                            return;
                        }
                    }
                    // Stops after the first row with a matching mcc, even when its mnc list had no
                    // match.
                    return;
                }
            }
        }
    }
}
