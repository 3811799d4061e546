/*
 * Keeps the POI sources and feature lists a device supports in two forms, an enum list and a
 * combined long bitmask, along with one default of each. setDefault fills in a fixed Bing/Google
 * and five-feature setup. setPoiSource and setFeatureList rebuild the lists from a bitmask by
 * testing each known flag in turn. Every setter clears its list before adding, so a later call
 * replaces the earlier configuration instead of appending to it.
 */
using System.Collections.Generic;

namespace ScanSearchWP7.DataModel
{
    public class DeviceConfig
    {
        public POISource defaultPoiSource;
        public long allPoiSource;
        public List<POISource> supportedPoiSource = new List<POISource>();

        public FeatureList defaultFeatureList;
        public long allFeatureList;
        public List<FeatureList> supportedFeatureList = new List<FeatureList>();

        // default device setting
        public void setDefault()
        {
            // Cleared first so that calling setDefault after another setter leaves no duplicate or
            // stale entries.
            supportedPoiSource.Clear();
            supportedPoiSource.Add(POISource.BING);
            supportedPoiSource.Add(POISource.GOOGLE);
            defaultPoiSource = POISource.BING;

            supportedFeatureList.Clear();
            supportedFeatureList.Add(FeatureList.STREET);
            supportedFeatureList.Add(FeatureList.BOOK);
            supportedFeatureList.Add(FeatureList.MOVIE);
            supportedFeatureList.Add(FeatureList.MUSIC);
            supportedFeatureList.Add(FeatureList.PRODUCT);
            defaultFeatureList = FeatureList.STREET;

            // all
            allPoiSource = ((long)POISource.SOURCE_BING | (long)POISource.SOURCE_GOOGLE );
            // Bitwise OR does not depend on order, so this mask covers the same five features
            // added to the list above even though they are combined in a different order.
            allFeatureList = ((long)FeatureList.SUPPORTED_STREET | (long)FeatureList.SUPPORTED_MUSIC | (long)FeatureList.SUPPORTED_BOOK
                | (long)FeatureList.SUPPORTED_MOVIE | (long)FeatureList.SUPPORTED_PRODUCT);
        }

        /// <summary>
        /// Flags are tested in the fixed order Bing, Google, Cityvox, so the list follows that
        /// order whatever the mask; a mask with SOURCE_BING and SOURCE_GOOGLE set yields [BING,
        /// GOOGLE]. default_src is cast straight to POISource, and allPoiSource keeps the raw mask,
        /// including any bits not tested here.
        /// </summary>
        public void setPoiSource(long supported_src, long default_src)
        {
            supportedPoiSource.Clear();

            if ((supported_src & (long)POISource.SOURCE_BING) > 0)
            {
                supportedPoiSource.Add(POISource.BING);
            }
            if ((supported_src & (long)POISource.SOURCE_GOOGLE) > 0)
            {
                supportedPoiSource.Add(POISource.GOOGLE);
            }
            if ((supported_src & (long)POISource.SOURCE_CITYVOX) > 0)
            {
                supportedPoiSource.Add(POISource.CITYVOX);
            }
            defaultPoiSource = (POISource)default_src;

            allPoiSource = supported_src;
        }

        /// <summary>
        /// Works like setPoiSource: the list is filled in the order STREET, BOOK, MOVIE, MUSIC,
        /// PRODUCT for whichever SUPPORTED_ flags are set, and the raw mask is kept in
        /// allFeatureList.
        /// </summary>
        public void setFeatureList(long supported_feature, long default_feature)
        {
            supportedFeatureList.Clear();
            if ((supported_feature & (long)FeatureList.SUPPORTED_STREET) > 0)
            {
                supportedFeatureList.Add(FeatureList.STREET);
            }
            if ((supported_feature & (long)FeatureList.SUPPORTED_BOOK) > 0)
            {
                supportedFeatureList.Add(FeatureList.BOOK);
            }
            if ((supported_feature & (long)FeatureList.SUPPORTED_MOVIE) > 0)
            {
                supportedFeatureList.Add(FeatureList.MOVIE);
            }
            if ((supported_feature & (long)FeatureList.SUPPORTED_MUSIC) > 0)
            {
                supportedFeatureList.Add(FeatureList.MUSIC);
            }
            if ((supported_feature & (long)FeatureList.SUPPORTED_PRODUCT) > 0)
            {
                supportedFeatureList.Add(FeatureList.PRODUCT);
            }
            defaultFeatureList = (FeatureList)default_feature;

            allFeatureList = supported_feature;
        }
    }
}
