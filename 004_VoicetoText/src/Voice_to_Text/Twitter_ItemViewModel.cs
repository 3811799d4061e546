/*
 * Keeps six string slots, TwitterOne through TwitterSix, and announces each change through
 * PropertyChanged so bound views update. It follows the same store-then-notify pattern as the
 * other item view models, and each setter skips the event when the new value equals the old one.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class Twitter_ItemViewModel : INotifyPropertyChanged
        {

        /// <summary>
        /// Starts null; bound views see null until the setter first runs.
        /// </summary>
        private string _Twitter_One;
        public string TwitterOne
        {
            get
            {
                return _Twitter_One;
            }
            set
            {
                // Equal content means no event: assigning "hi" while "hi" is stored leaves
                // listeners untouched.
                if (value != _Twitter_One)
                {
                    _Twitter_One = value;
                    // The event is raised after the field is written, so a handler that reads
                    // TwitterOne inside the callback already gets the new value.
                    NotifyPropertyChanged("TwitterOne");
                }
            }
        }

        private string _Twitter_Two;
        public string TwitterTwo
        {
            get
            {
                return _Twitter_Two;
            }
            set
            {
                if (value != _Twitter_Two)
                {
                    _Twitter_Two = value;
                    NotifyPropertyChanged("TwitterTwo");
                }
            }
        }

        private string _Twitter_Three;
        public string TwitterThree
        {
            get
            {
                return _Twitter_Three;
            }
            set
            {
                if (value != _Twitter_Three)
                {
                    _Twitter_Three = value;
                    NotifyPropertyChanged("TwitterThree");
                }
            }
        }
        private string _Twitter_Four;
        public string TwitterFour
        {
            get
            {
                return _Twitter_Four;
            }
            set
            {
                if (value != _Twitter_Four)
                {
                    _Twitter_Four = value;
                    NotifyPropertyChanged("TwitterFour");
                }
            }
        }
        private string _Twitter_Five;
        public string TwitterFive
        {
            get
            {
                return _Twitter_Five;
            }
            set
            {
                if (value != _Twitter_Five)
                {
                    _Twitter_Five = value;
                    NotifyPropertyChanged("TwitterFive");
                }
            }
        }
        private string _Twitter_Six;
        public string TwitterSix
        {
            get
            {
                return _Twitter_Six;
            }
            set
            {
                if (value != _Twitter_Six)
                {
                    _Twitter_Six = value;
                    NotifyPropertyChanged("TwitterSix");
                }
            }
        }

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Private, so only these setters raise the event; outside code cannot force a refresh of a
        /// slot without assigning a different value.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // Without subscribers the event field is null and nothing is raised.
            if (null != handler)
            {
                // The arguments carry only the name, so handlers must read the property back to
                // learn the new value.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
