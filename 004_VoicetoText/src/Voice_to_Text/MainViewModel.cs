/*
 * Fills and edits three observable lists that a view can bind to. Two hold social posts built from
 * jagged string tables, and one holds memos read from a memo store. Twitter_LoadData and
 * Facebook_LoadData read one column per post across parallel rows, turn row 4's second counts into
 * relative time labels through DateConverter, and rebuild their list from scratch. Memo_AddData,
 * Memo_UpdateData and Memo_RemoveData edit the memo list in place by position, so their indexes
 * refer to its current order. The three loaded flags are plain auto-properties that raise no
 * change event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The collections are created once here and their setters are private. Views can bind once
        /// and see later loads through collection-change events.
        /// </summary>
        public MainViewModel()
        {
            this.Memo_Items  = new ObservableCollection<Memo_ItemViewModel>();
            this.TW_Items  = new ObservableCollection<Twitter_ItemViewModel>();
            this.FB_Items = new ObservableCollection<Facebook_ItemViewModel>();
        }

        public ObservableCollection<Memo_ItemViewModel> Memo_Items { get; private set; }
		public ObservableCollection<Twitter_ItemViewModel> TW_Items { get; private set; }
        public ObservableCollection<Facebook_ItemViewModel> FB_Items { get; private set; }

        public bool IsTWDataLoaded
        {
            get;
            set;
        }
        public bool IsFBDataLoaded
        {
            get;
            set;
        }
        public bool IsMemoDataLoaded
        {
            get;
            set;
        }   

        public void Twitter_LoadData(string[][] strTW)
        {
            // A null table returns at once, leaving the previous items and the loaded flag
            // unchanged.
            if (strTW == null)
            return;

            TW_Items.Clear();
            string[] strCalcTime=null;
            
			// Row 0 only sets the post count. Rows 2, 5, 4 and 3 are read at the same column j, so
			// each must be at least as long as row 0.
			for (int j = 0; j < strTW[0].Length; j++)
            {
                strCalcTime = DateConverter(strTW[4]);

                TW_Items.Add(new Twitter_ItemViewModel() {TwitterOne= strTW[2][j], TwitterTwo = strTW[5][j], TwitterThree = strCalcTime[j], TwitterFour = strTW[3][j] });
            }

            IsTWDataLoaded = true;
        }

        /// <summary>
        /// Row 10 holds each post's image count. Row 8 is one flat list of image entries shared by
        /// all posts, read in post order with nImageIndex as the cursor. For example, counts 2, 0, 1
        /// give post 0 entries [8][0] and [8][1], and post 2 entry [8][2].
        /// </summary>
        public void Facebook_LoadData(string[][] strFB)
        {
            int nImageNum;
            int nImageIndex = 0;
            int nImagePostCount = 0;

            if (strFB == null)
            return;

            FB_Items.Clear();
            string[] strCalcTime=null;
            
			for (int j = 0; j < strFB[0].Length; j++)
            {
                // Convert.ToInt32 throws on a count that is not integer text. The load then stops
                // part way, with the list already cleared.
                nImageNum = Convert.ToInt32(strFB[10][j]);

                strCalcTime = DateConverter(strFB[4]);

                // Writes "+" back into the caller's array, so this call changes row 5 of the table
                // that was passed in.
                if(strFB[5][j].Equals("0"))
                strFB[5][j] = "+";

                if (nImageNum > 0)
                {
                    if (nImageNum == 1)
                    {
                        FB_Items.Add(new Facebook_ItemViewModel() { FacebookOne = strFB[2][j], FacebookTwo = strFB[12][j], FacebookThree = strFB[5][j], FacebookFour = strCalcTime[j], FacebookFive = strFB[3][j], FacebookSix = strFB[8][nImageIndex] });
                        // Each post with images moves the cursor forward by exactly its count.
                        // This keeps later posts lined up with their own entries in row 8.
                        nImageIndex++;
                        nImagePostCount++;
                    }
                    else if (nImageNum == 2)
                    {
                        FB_Items.Add(new Facebook_ItemViewModel() { FacebookOne = strFB[2][j], FacebookTwo = strFB[12][j], FacebookThree = strFB[5][j], FacebookFour = strCalcTime[j], FacebookFive = strFB[3][j], FacebookSix = strFB[8][nImageIndex], FacebookSeven = strFB[8][nImageIndex + 1] });
                        nImageIndex = nImageIndex + 2;
                        nImagePostCount++;
                    }
                    else
                    {
                        // Three or more: the first three show, and the cursor moves past all of them.
                        FB_Items.Add(new Facebook_ItemViewModel() { FacebookOne = strFB[2][j], FacebookTwo = strFB[12][j], FacebookThree = strFB[5][j], FacebookFour = strCalcTime[j], FacebookFive = strFB[3][j], FacebookSix = strFB[8][nImageIndex], FacebookSeven = strFB[8][nImageIndex + 1], FacebookEight = strFB[8][nImageIndex + 2] });
                        nImageIndex = nImageIndex + nImageNum;
                        nImagePostCount++;
                    }
                }
                else
                {
                    // A count of zero or less gives an item with no image fields, and the cursor
                    // stays where it is.
                    FB_Items.Add(new Facebook_ItemViewModel() { FacebookOne = strFB[2][j], FacebookTwo = strFB[12][j], FacebookThree = strFB[5][j], FacebookFour = strCalcTime[j], FacebookFive = strFB[3][j] });
                }
            }

            IsFBDataLoaded = true;

        }
        
        /// <summary>
        /// Rebuilds the memo list in the store's order and returns the store's list. With no memos
        /// it empties the list and returns null, so callers must test for null. The flag is set
        /// only after a non-empty load.
        /// </summary>
        public List<VMemo> Memo_LoadData()
        {
            VtT_Memo_Mgr mgr = new VtT_Memo_Mgr();
            List<VMemo> lstData = mgr.VtT_Memo_GetList();

            if (lstData.Count > 0)
            {
                Memo_Items.Clear();
                foreach (VMemo entity in lstData)
                {
                    Memo_Items.Add(new Memo_ItemViewModel() { MemoOne = entity.sVRDispText, MemoTwo = entity.sDate });
                }

                IsMemoDataLoaded = true;

                return lstData;
            }
            else
            {
                Memo_Items.Clear();
                return null;
            }
        }

        /// <summary>
        /// New memos go to index 0, so the list runs newest first and every existing index shifts
        /// up by one.
        /// </summary>
        public void Memo_AddData(string in_strDisp,string in_strDate)
        {
            Memo_Items.Insert(0,new Memo_ItemViewModel() { MemoOne = in_strDisp, MemoTwo = in_strDate });
        }

        /// <summary>
        /// Listeners see a removal followed by an insertion at the same position. The index must be
        /// in 0..Count-1, or RemoveAt throws ArgumentOutOfRangeException.
        /// </summary>
        public void Memo_UpdateData(int in_nIndex, string in_strDisp, string in_strDate)
        {
            Memo_Items.RemoveAt(in_nIndex);
            Memo_Items.Insert(in_nIndex,new Memo_ItemViewModel() { MemoOne = in_strDisp, MemoTwo = in_strDate });
        }

        public void Memo_RemoveData(int in_nindex)
        {
            Memo_Items.RemoveAt(in_nindex);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Returns one label per input entry, in the same order. Each entry is read as seconds
        /// since the Unix epoch and compared with DateTime.Now. Convert.ToUInt64 throws on text
        /// that is not a non-negative whole number.
        /// </summary>
        private String[] DateConverter( String[] strDate )
        {
            DateTime adjustedTime, subtractedTime;
            TimeSpan timeSpan;
            String[] converted = new String[strDate.Length];

            // A DateTime with no Kind is treated as UTC by ToLocalTime. subtractedTime is
            // therefore the epoch as local time, and adding seconds gives local times that can be
            // compared with DateTime.Now.
            adjustedTime = new DateTime(1970, 1, 1, 0, 0, 0);
            subtractedTime = adjustedTime.ToLocalTime();

            for (int i = 0; i < strDate.Length; i++)
            {

                adjustedTime = subtractedTime.AddSeconds(Convert.ToUInt64(strDate[i]));
                timeSpan = DateTime.Now - adjustedTime;


                // Under the hour, more than one minute shows rounded minutes. For example, 150
                // seconds is 2.5 minutes, which Convert.ToInt16 rounds half to even, giving "2
                // minutes ago". Less than a minute shows rounded seconds. A timestamp later than
                // now gets the fixed seconds text.
                if (timeSpan.TotalMinutes <= 60)
                {
                    if (timeSpan.TotalMinutes > 1)
                    {
                        converted[i] = Convert.ToInt16(timeSpan.TotalMinutes).ToString() + " minutes ago";
                    }
                    else if (timeSpan.TotalMinutes < 1)
                    {
                        if (timeSpan.TotalMinutes < 0)
                        {
                            converted[i] = " 1 seconds ago";
                        }
                        else
                        {
                            converted[i] = Convert.ToInt16(timeSpan.TotalSeconds).ToString() + " seconds ago";
                        }
                    }
                    else if (timeSpan.TotalMinutes == 1)
                    {
                        converted[i] = "about a minute ago";

                    }
                    else if (timeSpan.TotalMinutes == 60)
                    {
                        converted[i] = "about an hour ago";
                    }
                }
                else if (timeSpan.TotalHours <= 24)
                {
                    converted[i] = Convert.ToInt16(timeSpan.TotalHours).ToString() + " hours ago";
                }
                else if (timeSpan.TotalDays <= 7)
                {
                    if (timeSpan.TotalDays < 7)
                    {
                        converted[i] = "on " + adjustedTime.DayOfWeek;
                    }
                    else if (timeSpan.TotalDays == 7)
                    {
                        converted[i] = "about a week ago";
                    }
                }
                else if (timeSpan.TotalDays < 14)
                {
                    converted[i] = "last " + adjustedTime.DayOfWeek;
                }
                else if (timeSpan.TotalDays <= 30.5)
                {
                    if (timeSpan.TotalDays < 30.5)
                    {
                        converted[i] = "about " + Convert.ToString(Convert.ToInt16(timeSpan.TotalDays / 7)) + " weeks ago";
                    }
                    else if (timeSpan.TotalDays == 30.5)
                    {
                        converted[i] = "about a month ago";
                    }

                }
                else if (timeSpan.TotalDays <= 365)
                {
                    if (timeSpan.TotalDays < 365)
                    {
                        converted[i] = "about " + Convert.ToString(Convert.ToInt16(timeSpan.TotalDays / 30.5)) + " months ago";
                    }
                    else if (timeSpan.TotalDays == 365)
                    {
                        converted[i] = "over a year ago";
                    }
                }
                else
                {
                    converted[i] = adjustedTime.ToShortDateString();
                }
            }
            return converted;

        }

    }
}
