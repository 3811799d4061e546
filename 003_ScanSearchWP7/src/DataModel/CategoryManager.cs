/*
 * Holds the app's fixed catalogue of point-of-interest categories as one shared instance, tracks
 * which category is selected, and turns the selected category's search terms into one combined
 * query string. sharedCategoryManager builds the catalogue on its first call through FromFile,
 * which fills a list in code with twelve CategoryInfoItem entries and preselects restaurant.
 * Callers change the choice with SetSelected and read it back through selectedCategory.
 * poiQueryForGoogle reads selectedCategory and joins its Query array with OR. Because the instance
 * is shared, a selection made anywhere is seen by every later caller.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Resources;

namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// Only Items carries DataMember, so it is the single member a data contract serializer writes
    /// or reads; selectedCategory and poiQueryForGoogle are computed from it on every read.
    /// </summary>
    [DataContract]
    public class CategoryManager
    {
        /// <summary>
        /// Backing store for Items. It is null until FromFile or the Items setter fills it, and the
        /// getters and SetSelected below enumerate it with no null check, so it must be filled
        /// before they are used.
        /// </summary>
        private List<CategoryInfoItem> list;

        /// <summary>
        /// Leaves the list null; FromFile assigns it right after construction, and a serializer
        /// fills it through Items.
        /// </summary>
        public CategoryManager()
        {
        }
        /// <summary>
        /// Cached shared instance, kept in a static field so it lasts as long as the process once
        /// created.
        /// </summary>
        private static CategoryManager _categoryManager;
        /// <summary>
        /// Builds the catalogue on the first call only and returns that same object on every later
        /// call, so a selection made through SetSelected stays in place between callers.
        /// </summary>
        public static CategoryManager sharedCategoryManager()
        {
            if (_categoryManager == null) 
            {
                _categoryManager = FromFile();
            }
            return _categoryManager;
        }
        /// <summary>
        /// Hands out the list itself, so assigning a new list also replaces what selectedCategory,
        /// SetSelected and poiQueryForGoogle work on.
        /// </summary>
        [DataMember]
        public List<CategoryInfoItem> Items
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
            }
        }

        /// <summary>
        /// Returns the first item whose IsSelected is true. When no item is flagged it falls back
        /// to the first item, and only an empty list gives null. With the built-in catalogue this
        /// returns restaurant until SetSelected picks another category.
        /// </summary>
        public CategoryInfoItem selectedCategory
        {
            get
            {
                foreach (CategoryInfoItem item in Items)
                {
                    if (item.IsSelected == true)
                    {
                        return item;
                    }
                }
                // Reached when no flag is set, for example after SetSelected was given a category
                // with no entry and cleared every flag; the first entry becomes the default.
                if (Items.Count > 0)
                    return Items[0];

                return null;
            }
        }
        
        /// <summary>
        /// Makes the matching category the selected one by setting every other item's flag to false
        /// in the same pass. A category with no entry leaves all flags cleared, and
        /// selectedCategory then reports the first item. If two entries share a category, both are
        /// flagged and selectedCategory returns the earlier one.
        /// </summary>
        public void SetSelected(POICategory category)
        {
            foreach (CategoryInfoItem item in Items)
            {
                if (item.Category == category)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
        }
        
        /// <summary>
        /// Joins the selected category's Query terms with " OR " between them and no separator at
        /// the end. For example, {"Bank","Banques","Banken"} gives "Bank OR Banques OR Banken".
        /// Terms that carry their own double quotes, such as the multiword ones, are copied
        /// unchanged. Returns null only when selectedCategory is null.
        /// </summary>
        public string poiQueryForGoogle
        {
            get
            {
                CategoryInfoItem item = selectedCategory;
                if (item != null)
                {
                    StringBuilder sb = new StringBuilder();
                    int i = 0;
                    // Writes every term except the last, each followed by the separator. i is
                    // declared outside the loop so it still holds the last index afterwards. For a
                    // one-term array the loop runs zero times and i stays 0.
                    for(i=0; i<item.Query.Length-1; i++)
                    {
                        sb.AppendFormat("{0} OR ", item.Query[i]);
                    }
                    // Appends the last term with no separator. This needs at least one term,
                    // because with an empty Query i would stay 0 and index past the end of the
                    // array.
                    sb.Append(item.Query[i]);
                    return sb.ToString();
                }
                return null;
            }
        }
        
        /// <summary>
        /// Builds the catalogue in code. The twelve categories keep the order they are added in,
        /// which also sets the fallback used by selectedCategory. Each entry pairs a display name
        /// from the string resources with search terms in several languages and six image paths for
        /// the views that draw it.
        /// </summary>
        private static CategoryManager FromFile()
        {
            {
                CategoryManager _category = null;
                // _category was set to null on the line above, so this block always runs.
                if (_category == null)
                {
                    _category = new CategoryManager();
                    _category.list = new List<CategoryInfoItem>();

                    // Restaurant is the only entry created with IsSelected true, which makes it
                    // the initial selection; every entry sets IsQueued to true.
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_RESTAURANT,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_RESTAURANT,
                        Query = new string[] {"Restaurant", "식당", "음식점", "Ristoranti", "Restaurantes"},
                        DefaultIconPath = "../Images/Category/LB_SC_food_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_food_selected.png", 
                        LandViewIconPath = "../Images/LandPOI/icon2_food.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_food.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_food.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_food.png",
                        IsQueued = true,
                        IsSelected = true
                    });

                    // Follows the same shape as the entry above. Of the six image paths, only
                    // AppBarIconPath lacks the leading ../, so new entries should keep each path
                    // in the same form as the existing ones.
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_COFFEE,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_COFFEE,
                        Query = new string[]{"Coffee", "커피", "\"Café et thé\"", "Cafés", "Caffè"},
                        DefaultIconPath = "../Images/Category/LB_SC_coffee_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_coffee_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_coffee.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_coffee.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_coffee.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_coffee.png",
                        IsQueued = true
                    });

                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_DRINK,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_DRINK,
                        Query = new string[] {"Taverns","Bars","\"Cocktail lounges\"","Pubs","Cocktail","\"Bares y pubs\"","주류", "술집", "호프", "주점"},
                        DefaultIconPath = "../Images/Category/LB_SC_drink_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_drink_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_drink.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_drink.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_drink.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_drink.png",
                        IsQueued = true
                    });
                    
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_HOTEL,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_HOTEL,
                        Query = new string[]{"Hotel","Accommodations","Hôtels","bergements","Pensionen","Hoteles","alojamiento","모텔", "호텔", "숙박"},
                        DefaultIconPath = "../Images/Category/LB_SC_motel_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_motel_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_motel.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_motel.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_motel.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_motel.Png",
                        IsQueued = true
                    });
                    
                    // Every term here is a quoted phrase, so poiQueryForGoogle produces a chain of
                    // quoted phrases joined by OR for this category.
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_TRANSIT,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_TRANSIT,
                        Query = new string[]{"\"Bus Station\"","\"Transit Station\"","\"Train Station\"","\"Gare sncf.\"","\"버스 정거장\""},
                        DefaultIconPath = "../Images/Category/LB_SC_Publictransit_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_Publictransit_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_publictransit.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_publictransit.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_publictransit.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_Publictransit.png",
                        IsQueued = true
                    });
                    
                    // Entries only add to the list; nothing here checks for a repeated Category,
                    // so adding a duplicate would give SetSelected two items to flag.
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_BANK,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_BANK,
                        Query = new string[]{"Bank","Banques","Banken","Banche","Bancos","은행"},
                        DefaultIconPath = "../Images/Category/LB_SC_bank_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_bank_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_bank.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_bank.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_bank.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_bank.png",
                        IsQueued = true
                    });

                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_SCHOOL,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_SCHOOL,
                        Query = new string[]{ "School", "Écoles", "Schulen", "Scuole", "Colegios", "학교", "고등학교", "대학교" },
                        DefaultIconPath = "../Images/Category/LB_SC_school_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_school_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_school.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_school.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_school.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_school.png",
                        IsQueued = true
                    });
                    
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_SHOPPING,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_SHOPPING,
                        Query = new string[]{"Shopping","Einkaufen","Comercio","Grocery","Outlet","\"Department Store\"","Supermarket","백화점", "쇼핑"},
                        DefaultIconPath = "../Images/Category/LB_SC_mart_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_mart_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_mart.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_mart.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_shopping.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_mart.png",
                        IsQueued = true
                    });
                    
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_MEDICAL,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_MEDICAL,
                        Query = new string[]{"Hospital","\"Medical Centers\"","Hôpitaux","Ärzte","Krankenhäuser","Ospedal","Hospitales","병원"},
                        DefaultIconPath = "../Images/Category/LB_SC_hospital_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_hospital_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_hospital.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_hospital.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_hospital.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_hospital.png",
                        IsQueued = true
                    });
                    
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_PHARMACY,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_PHARMACY,
                        Query = new string[]{"Pharmacy","Apotheken","Farmacie","Farmacias","약국"},
                        DefaultIconPath = "../Images/Category/LB_SC_Pharmacies_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_Pharmacies_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_pharmacies.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_pharmacies.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_pharmacies.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_Pharmacies.png",
                        IsQueued = true
                    });
                    
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_POLICE,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_POLICE,
                        Query = new string[]{"Police","sheriff","Polizei","Polizia","Policía","경찰서"},
                        DefaultIconPath = "../Images/Category/LB_SC_police_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_police_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_police.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_police.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_police.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_police.png",
                        IsQueued = true
                    });
                    
                    // Government is added last, so it sits at the end of the list and becomes
                    // selectedCategory's fallback only if it is the list's sole item.
                    _category.list.Add(new CategoryInfoItem
                    {
                        Category = POICategory.POI_GOVERNMENT,
                        DisplayName = ScanSearchWP7.Resources.Strings.STR_POI_GOVERNMENT,
                        Query = new string[]{"Government","Community","\"Organisations gouvernementales\"","Ämter","\"Enti governativ\"","Gobiern","정부"},
                        DefaultIconPath = "../Images/Category/LB_SC_govermment_default.png",
                        SelectedIconPath = "../Images/Category/LB_SC_govermment_selected.png",
                        LandViewIconPath = "../Images/LandPOI/icon2_government.png",
                        FrontViewIconPath = "../Images/FrontPOI/hdpi_street_category_1set_government.png",
                        TwoDIconPath = "../Images/2DPOI/street_category_2Dset_government.png",
                        AppBarIconPath = "Images/Icon/Category/LB_SC_govermment.png",
                        IsQueued = true
                    });
                }
                // Returns the newly built instance, which sharedCategoryManager caches so this
                // construction happens once through that path.
                return _category;
            }
        }
    }
}
