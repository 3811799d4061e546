/*
 * Holds nine independent string slots, FacebookOne through FacebookNine, for data binding. Each
 * setter stores its value and then raises PropertyChanged with its own name, so a bound view
 * refreshes only the slot that changed. All slots start null, and nothing here limits what they
 * may contain. Every setter goes through the single private NotifyPropertyChanged, which is the
 * only place the event is fired.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class Facebook_ItemViewModel : INotifyPropertyChanged
        {

        /// <summary>
        /// Backing field; writing it directly skips the setter, so no PropertyChanged is raised.
        /// </summary>
        private string _Facebook_One;
        public string FacebookOne
        {
            get
            {
                return _Facebook_One;
            }
            set
            {
                // String != compares contents, not references, so assigning an equal string (or
                // null over null) raises no event: "abc" over "abc" is silent, while "abc" over
                // "abd" notifies.
                if (value != _Facebook_One)
                {
                    _Facebook_One = value;
                    // The literal must match the property name exactly; a typo still compiles, but
                    // listeners that filter on the name would never see the update.
                    NotifyPropertyChanged("FacebookOne");
                }
            }
        }

        private string _Facebook_Two;
        public string FacebookTwo
        {
            get
            {
                return _Facebook_Two;
            }
            set
            {
                if (value != _Facebook_Two)
                {
                    _Facebook_Two = value;
                    NotifyPropertyChanged("FacebookTwo");
                }
            }
        }

        private string _Facebook_Three;
        public string FacebookThree
        {
            get
            {
                return _Facebook_Three;
            }
            set
            {
                if (value != _Facebook_Three)
                {
                    _Facebook_Three = value;
                    NotifyPropertyChanged("FacebookThree");
                }
            }
        }
        private string _Facebook_Four;
        public string FacebookFour
        {
            get
            {
                return _Facebook_Four;
            }
            set
            {
                if (value != _Facebook_Four)
                {
                    _Facebook_Four = value;
                    NotifyPropertyChanged("FacebookFour");
                }
            }
        }
        private string _Facebook_Five;
        public string FacebookFive
        {
            get
            {
                return _Facebook_Five;
            }
            set
            {
                if (value != _Facebook_Five)
                {
                    _Facebook_Five = value;
                    NotifyPropertyChanged("FacebookFive");
                }
            }
        }
        private string _Facebook_Six;
        public string FacebookSix
        {
            get
            {
                return _Facebook_Six;
            }
            set
            {
                if (value != _Facebook_Six)
                {
                    _Facebook_Six = value;
                    NotifyPropertyChanged("FacebookSix");
                }
            }
        }

        private string _Facebook_Seven;
        public string FacebookSeven
        {
            get
            {
                return _Facebook_Seven;
            }
            set
            {
                if (value != _Facebook_Seven)
                {
                    _Facebook_Seven = value;
                    NotifyPropertyChanged("FacebookSeven");
                }
            }
        }
        private string _Facebook_Eight;
        public string FacebookEight
        {
            get
            {
                return _Facebook_Eight;
            }
            set
            {
                if (value != _Facebook_Eight)
                {
                    _Facebook_Eight = value;
                    NotifyPropertyChanged("FacebookEight");
                }
            }
        }
        private string _Facebook_Nine;
        public string FacebookNine
        {
            get
            {
                return _Facebook_Nine;
            }
            set
            {
                if (value != _Facebook_Nine)
                {
                    _Facebook_Nine = value;
                    NotifyPropertyChanged("FacebookNine");
                }
            }
        }

        #region INotifyPropertyChanged Member

        /// <summary>
        /// Listeners get only the property name in the event arguments, not the old or new value,
        /// so they must read the property to get it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed on another thread
        /// between the null check and the call cannot leave a null delegate to be invoked.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // With no subscribers the event is null, and the change is simply stored without
            // notification.
            if (null != handler)
            {
                // The sender is this instance, so one handler can serve several view models and
                // tell them apart.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
