using System;
using System.Runtime.Serialization;

namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// A place found around the user. The drawing values are metres (x east, y south) and degrees
    /// from the position the search was made at. Serializable, as it is kept in the application
    /// state, the map page's state and the POI file.
    /// </summary>
    [DataContract]
    public class POIItem
    {
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public double Longitude { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string Telephone { get; set; }
        [DataMember]
        public double xDrawingOffset { get; set; }
        [DataMember]
        public double yDrawingOffset { get; set; }
        [DataMember]
        public double drawingRadius { get; set; }
        [DataMember]
        public double drawingHeading { get; set; }
        [DataMember]
        public CategoryInfoItem categoryInfo { get; set; }
        [DataMember]
        public int MyListId { get; set; }
    }

    /// <summary>
    /// A POI category with its search terms and the images each view draws it with.
    /// </summary>
    [DataContract]
    public class CategoryInfoItem
    {
        [DataMember]
        public POICategory Category { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string[] Query { get; set; }
        [DataMember]
        public string DefaultIconPath { get; set; }
        [DataMember]
        public string SelectedIconPath { get; set; }
        [DataMember]
        public string LandViewIconPath { get; set; }
        [DataMember]
        public string FrontViewIconPath { get; set; }
        [DataMember]
        public string TwoDIconPath { get; set; }
        [DataMember]
        public string AppBarIconPath { get; set; }
        [DataMember]
        public bool IsQueued { get; set; }
        [DataMember]
        public bool IsSelected { get; set; }

        /// <summary>
        /// The category of places found by a text search.
        /// </summary>
        public static readonly CategoryInfoItem EtcCategoryItem = new CategoryInfoItem
        {
            Category = POICategory.POI_ETC,
            DisplayName = ScanSearchWP7.Resources.Strings.STR_COM_MENU_SEARCH,
            Query = new string[] { "" },
            DefaultIconPath = "../Images/Category/LB_SC_etc_default.png",
            SelectedIconPath = "../Images/Category/LB_SC_etc_selected.png",
            LandViewIconPath = "../Images/LandPOI/icon2_etc.png",
            FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_etc.png",
            TwoDIconPath = "../Images/2DPOI/street_category_2Dset_etc.png",
            AppBarIconPath = "Images/Icon/Category/LB_SC_etc.png"
        };
    }

    /// <summary>
    /// An entry of the history and favourites list; its MyListId keys the place or the match kept
    /// by POIManager or MatchingResultManager.
    /// </summary>
    [DataContract]
    public class MyListItem
    {
        [DataMember]
        public int MyListId { get; set; }
        [DataMember]
        public ObjectType ObjectType { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public string ImagePath { get; set; }
        [DataMember]
        public bool IsFavorite { get; set; }
    }
}
