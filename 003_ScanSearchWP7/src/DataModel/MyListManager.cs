/*
 * Keeps the app's saved list of scanned items as one shared instance. The instance is loaded
 * lazily from the isolated-storage file mylist.dat and rewritten in full after each change. Adding
 * an item first looks for an entry with the same title, may then evict the oldest entry, assigns
 * the next id from LastIndex and saves. The full street or object data is then recorded in
 * POIManager or MatchingResultManager under that same id. Removal deletes the entry from this
 * list, saves, then removes the matching record from that manager.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// The data contract serializes only the two DataMember properties; the static cached instance
    /// is never written to the file.
    /// </summary>
    [DataContract]
    public class MyListManager
    {
        /// <summary>
        /// Cache filled on the first read of sharedMyListManager; every later read returns this
        /// same object.
        /// </summary>
        static private MyListManager _myListManager = null;

        [DataMember]
        public List<MyListItem> MyListItems { get; set; }
        /// <summary>
        /// Highest id handed out so far. Each add raises it by one and uses the new value, e.g. 7
        /// gives the new item id 8. Nothing here lowers it, so ids of removed items are not handed
        /// out again, and saving it with the list lets numbering continue after a restart.
        /// </summary>
        [DataMember]
        public int LastIndex { get; set; }

        public MyListManager()
        {
        }

        public static MyListManager sharedMyListManager
        {
            get
            {
                if(_myListManager == null)
                {
                    _myListManager = FromFile();
                }
                return _myListManager;
            }
        }

        /// <summary>
        /// Returns the saved manager when mylist.dat exists, is non-empty and deserializes. A
        /// missing file, a zero-length file, a read exception or a null result all fall through to
        /// a new manager with an empty list.
        /// </summary>
        private static MyListManager FromFile()
        {
            // Read from file
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                long start = Debug.GetCurrentTimestampInMs();
                if (isoFile.FileExists("mylist.dat") == false)
                {
                    Debug.WriteLine("MyList file does not exist.");
                }
                else
                {
                    using (IsolatedStorageFileStream inFile = new IsolatedStorageFileStream("mylist.dat", System.IO.FileMode.Open, isoFile))
                    {
                        if (inFile.Length > 0)
                        {
                            DataContractSerializer ser = new DataContractSerializer(typeof(MyListManager));
                            MyListManager myListManager = null;
                            try
                            {
                                myListManager = ser.ReadObject(inFile) as MyListManager;
                                // inFile.Position after reading is logged as the number of bytes
                                // consumed.
                                Debug.WriteLine("MyList was successfully loaded (size={0}, time={1})", inFile.Position, Debug.GetCurrentTimestampInMs() - start);
                            }
                            catch (Exception e)
                            {
                                Debug.WriteLine("MyList could not be read : " + e.Message);
                            }
                            // Also reached after a caught exception, when myListManager is still
                            // null, so a bad file yields a fresh list instead of failing.
                            if (myListManager != null)
                            {
                                return myListManager;
                            }
                        }
                        else
                        {
                            Debug.WriteLine("MyList is empty");
                        }
                    }
                }
            }
            Debug.WriteLine("MyList : no data was read from file. Create one.");
            var _myListManager = new MyListManager();
            // The list is created here because the constructor leaves MyListItems null; LastIndex
            // starts at 0, so the first added item gets id 1.
            _myListManager.MyListItems = new List<MyListItem>();
            return _myListManager;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file, so each save writes the whole list and
        /// LastIndex again rather than appending.
        /// </summary>
        public void SaveToFile()
        {
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream outFile = new IsolatedStorageFileStream("mylist.dat", System.IO.FileMode.Create, isoFile))
                {
                    var ser = new DataContractSerializer(typeof(MyListManager));
                    ser.WriteObject(outFile, this);
                    Debug.WriteLine("MyList is saved to file. (pos={0})", outFile.Position);
                }
            }
        }

        /// <summary>
        /// Compares v2 to v1, reversing the usual order, so sorting puts the newest dates first: an
        /// item from yesterday comes before one from last week.
        /// </summary>
        private int compareByDate(MyListItem v1, MyListItem v2)
        {
            return v2.Date.CompareTo(v1.Date);
        }

        public void SortByDate()
        {
            MyListItems.Sort((v1, v2) => compareByDate(v1, v2));
        }

        /// <summary>
        /// Linear search by id; returns the first match, or null when none matches.
        /// </summary>
        public MyListItem GetMyListItem(int id)
        {
            foreach (MyListItem item in MyListItems)
            {
                if (item.MyListId == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first item with this id, saves, then deletes the linked record from the POI
        /// store for STREET items or from the matching-result store for any other type. An unknown
        /// id does nothing.
        /// </summary>
        public void RemoveMyListItem(int id)
        {
            foreach (MyListItem item in MyListItems)
            {
                if (item.MyListId == id)
                {
                    // The type is read before Remove so the right store can still be chosen
                    // afterwards.
                    var objType = item.ObjectType;
                    MyListItems.Remove(item);
                    SaveToFile();
                    if(objType == ObjectType.STREET)
                    {
                        POIManager.sharedPOIManager.RemovePoiItem(id);
                    }
                    else
                    {
                        MatchingResultManager.sharedMatchingResultManager.RemoveMatchingResultItem(id);
                    }
                    // Leaving the loop right after Remove is required: continuing to enumerate a
                    // List that was modified throws.
                    break;
                }
            }
        }

        /// <summary>
        /// Removes whatever is at the end of the list, which is the oldest item only if SortByDate
        /// ran just before, as in EnsureMemoryAvailability. An empty list is left unchanged and
        /// nothing is saved.
        /// </summary>
        public void RemoveLastItem()
        {
            if (MyListItems.Count > 0)
            {
                var id = MyListItems[MyListItems.Count - 1].MyListId;
                var objType = MyListItems[MyListItems.Count - 1].ObjectType;
                MyListItems.RemoveAt(MyListItems.Count - 1);
                SaveToFile();
                if (objType == ObjectType.STREET)
                {
                    POIManager.sharedPOIManager.RemovePoiItem(id);
                }
                else
                {
                    MatchingResultManager.sharedMatchingResultManager.RemoveMatchingResultItem(id);
                }
            }
        }

        /// <summary>
        /// Clears the favorite flag on the first item with this id; the file is saved even when no
        /// item matched.
        /// </summary>
        public void DeselectFavorites(int id)
        {
            foreach (MyListItem item in MyListItems)
            {
                if (item.MyListId == id)
                {
                    item.IsFavorite = false;
                    break;
                }
            }
            SaveToFile();
        }

        public bool Exists(int id)
        {
            foreach (MyListItem item in MyListItems)
            {
                if (item.MyListId == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matching is by Title only, using string equality, so a POI whose title equals any
        /// existing entry's gets that entry's id; -1 means no match.
        /// </summary>
        public int GetMyListId(POIItem item)
        {
            foreach (MyListItem oItem in MyListItems)
            {
                if (oItem.Title == item.Title)
                {
                    return oItem.MyListId;
                }
            }

            return -1;
        }
        /// <summary>
        /// Same title lookup for matching results, returning -1 when no entry has an equal title.
        /// </summary>
        public int GetMyListId(MatchingResultItem item)
        {
            foreach (MyListItem oItem in MyListItems)
            {
                if (oItem.Title == item.Title)
                {
                    return oItem.MyListId;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the id stored on poi: an existing entry's id, a newly assigned one, or 0 when
        /// EnsureMemoryAvailability fails and nothing is added.
        /// </summary>
        public int AddStreetDataToMyList(POIItem poi)
        {
            // ------------------------------------------------------
            // 기존에 추가된 street data인지 확인하고, 없으면 MyList에 추가한다.
            var myListManager = sharedMyListManager;
            var myListId = myListManager.GetMyListId(poi);
            if (myListId >= 0)
            {
                poi.MyListId = myListId;
                return myListId;
            }
            // This may evict the oldest entry, so the list stays bounded before the new item goes
            // in.
            if(!EnsureMemoryAvailability())
            {
                return 0;
            }
            var myListItem = new MyListItem();
            {
                myListItem.ObjectType = ObjectType.STREET;
                myListItem.Title = poi.Title;
                // Increments LastIndex and uses the incremented value as the new id in one
                // assignment.
                myListItem.MyListId = myListManager.LastIndex = myListManager.LastIndex + 1;
                myListItem.Date = DateTime.Now;
                // The entry's image is the POI category's 2D icon path.
                myListItem.ImagePath = poi.categoryInfo.TwoDIconPath;
                myListManager.MyListItems.Add(myListItem);
                myListManager.SaveToFile();
            }
            myListManager = null;

            // The POI keeps the same id so RemoveMyListItem can later find its record in
            // POIManager by that id.
            poi.MyListId = myListItem.MyListId;
            var poiMgr = POIManager.sharedPOIManager;
            poiMgr.POIItems.Add(poi);
            poiMgr.SaveToFile();
            poiMgr = null;

            Debug.WriteLine("{0} is added to MyList (id={1})", poi.Title, poi.MyListId);
            return poi.MyListId;
        }

        /// <summary>
        /// Object counterpart of AddStreetDataToMyList. The entry takes its type from the matching
        /// result and its image from ImageURL, and the full result is stored in
        /// MatchingResultManager. Returns 0 when EnsureMemoryAvailability fails.
        /// </summary>
        public int AddObjectDataToMyList(MatchingResultItem matchingResult)
        {
            // ------------------------------------------------------
            // 기존에 추가된 object data인지 확인하고, 없으면 MyList에 추가한다.
            MyListManager myListManager = sharedMyListManager;
            var myListId = myListManager.GetMyListId(matchingResult);
            if (myListId > 0)
            {
                matchingResult.MyListId = myListId;
                return myListId;
            }
            if (!EnsureMemoryAvailability())
            {
                return 0;
            }

            var myListItem = new MyListItem();
            {
                myListItem.ObjectType = matchingResult.objectType;
                myListItem.Title = matchingResult.Title;
                myListItem.MyListId = myListManager.LastIndex = myListManager.LastIndex + 1;
                myListItem.Date = DateTime.Now;
                myListItem.ImagePath = matchingResult.ImageURL;
                myListManager.MyListItems.Add(myListItem);
                myListManager.SaveToFile();
            }

            matchingResult.MyListId = myListItem.MyListId;
            var matchingResultMgr = MatchingResultManager.sharedMatchingResultManager;
            matchingResultMgr.MatchingResultItems.Add(matchingResult);
            matchingResultMgr.SaveToFile();

            Debug.WriteLine("{0} is added to MyList (id={1})", matchingResult.Title, matchingResult.MyListId);
            return matchingResult.MyListId;
        }

        /// <summary>
        /// With more than 200 items, or under 3 * 1024 * 1024 = 3,145,728 bytes free, the oldest item
        /// is removed before the add. Any exception, including a failed save, returns
        /// false and the caller adds nothing.
        /// </summary>
        private bool EnsureMemoryAvailability()
        {
            try
            {
                MyListManager myListManager = sharedMyListManager;
                // The sort stays in place on the shared list. Only one entry is removed per call,
                // so a list already several items over the limit shrinks by just one per add.
                myListManager.SortByDate();
                if (myListManager.MyListItems.Count > AppConfigManager.MaxHistoryItem)
                {
                    RemoveLastItem();
                    return true;
                }
                if (IsolatedStorageFile.GetUserStoreForApplication().AvailableFreeSpace < 3 * 1024 * 1024)
                {
                    RemoveLastItem();
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each filter is a deferred LINQ query over the live list, newest first. It runs only when
        /// enumerated, so changes made before then show up in the result.
        /// </summary>
        public IEnumerable<MyListItem> FilterByFavorite()
        {
            return MyListItems.Where(set => set.IsFavorite == true).OrderByDescending(set => set.Date);
        }

        /// <summary>
        /// Keeps only BOOK entries; the other type filters below differ only in the ObjectType they
        /// compare.
        /// </summary>
        public IEnumerable<MyListItem> FilterByBook()
        {
            return MyListItems.Where(set => set.ObjectType == ObjectType.BOOK).OrderByDescending(set => set.Date);
        }

        public IEnumerable<MyListItem> FilterByMusic()
        {
            return MyListItems.Where(set => set.ObjectType == ObjectType.MUSIC).OrderByDescending(set => set.Date);
        }

        public IEnumerable<MyListItem> FilterByMovie()
        {
            return MyListItems.Where(set => set.ObjectType == ObjectType.MOVIE).OrderByDescending(set => set.Date);
        }

        public IEnumerable<MyListItem> FilterByProduct()
        {
            return MyListItems.Where(set => set.ObjectType == ObjectType.PRODUCT).OrderByDescending(set => set.Date);
        }

        public IEnumerable<MyListItem> FilterByStreet()
        {
            // Street entries are the ones whose full data is kept in POIManager rather than
            // MatchingResultManager.
            return MyListItems.Where(set => set.ObjectType == ObjectType.STREET).OrderByDescending(set => set.Date);
        }
    }
}
