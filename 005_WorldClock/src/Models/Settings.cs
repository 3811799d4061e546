/*
 * Holds the user's saved regions as one process-wide ObservableCollection, persisted in
 * IsolatedStorageSettings under the key "SavedList" as a string produced by
 * ClassSerializationHelper. The static constructor loads it on first use of the class. Callers
 * change SavedList in place and then call Save to write it back.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using WorldClock.Resources;

namespace WorldClock.Models
{
    public static class Settings
    {
        static Settings()
        {
            Load();
        }

        public static ObservableCollection<Region> SavedList { get; private set; }

        public static void Load()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("SavedList"))
            {
                string xml = IsolatedStorageSettings.ApplicationSettings["SavedList"] as string;
                // Load assigns a new collection instance, so CollectionChanged handlers attached
                // to the previous instance are not carried over.
                SavedList = ClassSerializationHelper.ClassSerializationHelper<ObservableCollection<Region>>.Deserialize(xml);
            }
            else
            {
                SavedList = new ObservableCollection<Region>();
            }
        }      

        public static void Save()
        {
            string xml = ClassSerializationHelper.ClassSerializationHelper<ObservableCollection<Region>>.Serialize(SavedList);
            IsolatedStorageSettings.ApplicationSettings["SavedList"] = xml;
            // Calling Save commits the updated dictionary to storage right away.
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }
}
