/*
 * Keeps the history list's matches in one shared instance. On first use it is read from isolated
 * storage through ListFile, and SaveToFile writes it back whole. A file that is missing, empty or
 * unreadable gives an empty list. MatchingResultItems is never null once the shared getter
 * returns, so lookups and removals need no null checks. Removing saves only when something was
 * removed; any other change to the list stays in memory until SaveToFile is called.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ScanSearchWP7.DataModel
{
    /// <summary>
    /// What the lookup service found for a cover or a barcode. An item without a Title means that
    /// nothing was found.
    /// </summary>
    [DataContract]
    public class MatchingResultItem
    {
        /// <summary>
        /// DataContractSerializer writes each [DataMember] under its member name, so renaming one
        /// makes files saved earlier load with that member at its default.
        /// </summary>
        [DataMember]
        public ObjectType objectType { get; set; }
        [DataMember]
        public long ContentId { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string SubTitle1 { get; set; }
        [DataMember]
        public string SubTitle2 { get; set; }
        [DataMember]
        public string SubTitle3 { get; set; }
        [DataMember]
        public string ImageURL { get; set; }
        [DataMember]
        public string BuyIconUrl { get; set; }
        [DataMember]
        public string BuyTitle { get; set; }
        [DataMember]
        public string BuyUrl { get; set; }
        [DataMember]
        public string Price { get; set; }
        [DataMember]
        public double Rating { get; set; }
        /// <summary>
        /// MyListId is the key for lookup and removal, but nothing here keeps it unique: Find
        /// returns the first match and RemoveAll drops every match.
        /// </summary>
        [DataMember]
        public int MyListId { get; set; }
    }

    /// <summary>
    /// The matches of the history list, keyed by their MyListId and saved to "matchinglist.dat".
    /// </summary>
    [DataContract]
    public class MatchingResultManager
    {
        const string FileName = "matchinglist.dat";
        static MatchingResultManager _sharedMatchingResultManager;

        [DataMember]
        public List<MatchingResultItem> MatchingResultItems { get; set; }

        public static MatchingResultManager sharedMatchingResultManager
        {
            get
            {
                if (_sharedMatchingResultManager == null)
                {
                    _sharedMatchingResultManager = ListFile.Load<MatchingResultManager>(FileName) ?? new MatchingResultManager();
                    // DataContractSerializer builds the object without running constructors, and
                    // the list has no initializer. So both a fresh manager and a file without the
                    // list element leave it null here.
                    if (_sharedMatchingResultManager.MatchingResultItems == null)
                        _sharedMatchingResultManager.MatchingResultItems = new List<MatchingResultItem>();
                }
                return _sharedMatchingResultManager;
            }
        }

        /// <summary>
        /// Null when no match has that id.
        /// </summary>
        public MatchingResultItem GetMatchingResultItem(int myListId)
        {
            return MatchingResultItems.Find(item => item.MyListId == myListId);
        }

        public void RemoveMatchingResultItem(int myListId)
        {
            if (MatchingResultItems.RemoveAll(item => item.MyListId == myListId) > 0)
                SaveToFile();
        }

        public void SaveToFile()
        {
            ListFile.Save(FileName, this);
        }
    }
}
