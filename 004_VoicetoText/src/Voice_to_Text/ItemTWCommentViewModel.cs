/*
 * Holds six Twitter comment strings, using the same pattern. Each property keeps its own private
 * field, and writes and notifies only when the new string differs from the stored one. It reports
 * the change through one shared private helper, using its own name as a string literal. Listeners
 * attached to PropertyChanged, such as data bindings, get one event per real change and none when
 * an equal value is assigned again.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class ItemTWCommentViewModel : INotifyPropertyChanged
    {
        private string _TwitterComment_One;

        public string TwitterCommentOne
        {
            get { return _TwitterComment_One; }
            set
            {
                // Strings are compared by content. Setting the same text again, or null while the
                // field is still null, skips both the write and the event.
                if (value != _TwitterComment_One)
                {
                    _TwitterComment_One = value;
                    // This literal must match the property name exactly, or a binding on
                    // TwitterCommentOne will not refresh. The other five setters follow the same
                    // rule with their own names.
                    NotifyPropertyChanged("TwitterCommentOne");
                }
            }
        }
        private string _TwitterComment_Two;
        public string TwitterCommentTwo
        {
            get { return _TwitterComment_Two; }
            set
            {
                if (value != _TwitterComment_Two)
                {
                    _TwitterComment_Two = value;
                    NotifyPropertyChanged("TwitterCommentTwo");
                }
            }
        }

        private string _TwitterComment_Three;
        public string TwitterCommentThree
        {
            get { return _TwitterComment_Three; }
            set
            {
                if (value != _TwitterComment_Three)
                {
                    _TwitterComment_Three = value;
                    NotifyPropertyChanged("TwitterCommentThree");
                }
            }
        }

        private string _TwitterComment_Four;
        public string TwitterCommentFour
        {
            get { return _TwitterComment_Four; }
            set
            {
                if (value != _TwitterComment_Four)
                {
                    _TwitterComment_Four = value;
                    NotifyPropertyChanged("TwitterCommentFour");
                }
            }
        }

        private string _TwitterComment_Five;
        public string TwitterCommentFive
        {
            get { return _TwitterComment_Five; }
            set
            {
                if (value != _TwitterComment_Five)
                {
                    _TwitterComment_Five = value;
                    NotifyPropertyChanged("TwitterCommentFive");
                }
            }
        }
        private string _TwitterComment_Six;
        public string TwitterCommentSix
        {
            get { return _TwitterComment_Six; }
            set
            {
                if (value != _TwitterComment_Six)
                {
                    _TwitterComment_Six = value;
                    NotifyPropertyChanged("TwitterCommentSix");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            // Reading the event into a local before the null check keeps the test and the call on
            // the same delegate, even if subscribers change in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion



    }
}
