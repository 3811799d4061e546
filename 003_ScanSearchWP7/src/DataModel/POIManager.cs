/*
 * Keeps the history list's places the same way MatchingResultManager keeps its matches, and holds
 * ListFile, the isolated-storage reader and writer both managers share. Load gives null instead of
 * failing when the file is missing, empty or unreadable, so a manager falls back to an empty list;
 * Save lets storage errors reach its caller. A round trip works only when Save is given an object
 * of the type Load is later asked for, since Save serializes by runtime type and Load by T.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// The places of the history list, keyed by their MyListId and saved to "poilist.dat".
    /// </summary>
    [DataContract]
    public class POIManager
    {
        const string FileName = "poilist.dat";
        static POIManager _sharedPOIManager;

        [DataMember]
        public List<POIItem> POIItems { get; set; }

        public static POIManager sharedPOIManager
        {
            get
            {
                if (_sharedPOIManager == null)
                {
                    _sharedPOIManager = ListFile.Load<POIManager>(FileName) ?? new POIManager();
                    if (_sharedPOIManager.POIItems == null)
                        _sharedPOIManager.POIItems = new List<POIItem>();
                }
                return _sharedPOIManager;
            }
        }

        /// <summary>
        /// Null when no place has that id.
        /// </summary>
        public POIItem GetPOIItem(int myListId)
        {
            return POIItems.Find(item => item.MyListId == myListId);
        }

        public void RemovePoiItem(int myListId)
        {
            if (POIItems.RemoveAll(item => item.MyListId == myListId) > 0)
                SaveToFile();
        }

        public void SaveToFile()
        {
            ListFile.Save(FileName, this);
        }
    }

    /// <summary>
    /// Reads and writes a list holder to a file of the isolated storage with DataContractSerializer,
    /// as MyListManager does.
    /// </summary>
    static class ListFile
    {
        internal static T Load<T>(string fileName) where T : class
        {
            try
            {
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!isoFile.FileExists(fileName))
                        return null;
                    using (IsolatedStorageFileStream inFile = new IsolatedStorageFileStream(fileName, System.IO.FileMode.Open, isoFile))
                    {
                        // An empty stream would make ReadObject throw, so it is treated like a
                        // missing file instead of being logged as an error.
                        if (inFile.Length == 0)
                            return null;
                        return new DataContractSerializer(typeof(T)).ReadObject(inFile) as T;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.WriteLine("Error reading {0} : {1}", fileName, e.Message);
                // Returning null drops whatever the unreadable file held; the next save replaces
                // it with the list in memory.
                return null;
            }
        }

        internal static void Save(string fileName, object list)
        {
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream outFile = new IsolatedStorageFileStream(fileName, System.IO.FileMode.Create, isoFile))
            {
                // FileMode.Create truncates an existing file, so every save rewrites the whole
                // list rather than appending to it.
                new DataContractSerializer(list.GetType()).WriteObject(outFile, list);
            }
        }
    }
}
