/*
 * Carries four string slots, MemoOne to MemoFour, each raising PropertyChanged with its own name
 * when set to a value that differs from the stored one, so bound controls re-read only that slot.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class Memo_ItemViewModel : INotifyPropertyChanged
        {

        private string _Memo_One;
        public string MemoOne
        {
            get
            {
                return _Memo_One;
            }
            set
            {
                // The comparison is by string content; setting the same text again, or null when
                // already null, fires nothing.
                if (value != _Memo_One)
                {
                    _Memo_One = value;
                    // Listeners match on this literal, so it has to stay identical to the property
                    // name if the property is renamed.
                    NotifyPropertyChanged("MemoOne");
                }
            }
        }

        private string _Memo_Two;
        public string MemoTwo
        {
            get
            {
                return _Memo_Two;
            }
            set
            {
                if (value != _Memo_Two)
                {
                    _Memo_Two = value;
                    NotifyPropertyChanged("MemoTwo");
                }
            }
        }

        private string _Memo_Three;
        public string MemoThree
        {
            get
            {
                return _Memo_Three;
            }
            set
            {
                if (value != _Memo_Three)
                {
                    _Memo_Three = value;
                    NotifyPropertyChanged("MemoThree");
                }
            }
        }
        private string _Memo_Four;
        public string MemoFour
        {
            get
            {
                return _Memo_Four;
            }
            set
            {
                if (value != _Memo_Four)
                {
                    _Memo_Four = value;
                    NotifyPropertyChanged("MemoFour");
                }
            }
        }

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // The local copy keeps the null check and the invocation on the same delegate even if
            // handlers are detached concurrently.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
