/*
 * Holds four photo strings for data binding and raises PropertyChanged when one is set to a
 * different value, so bound views refresh only on real changes; every setter routes through the
 * private notifier with its public property name.
 */
using System.ComponentModel;

namespace Voice_to_Text
{
    public class Photo_ItemViewModel : INotifyPropertyChanged
    {
        private string _Photo_One;
        public string PhotoOne
        {
            get
            {
                return _Photo_One;
            }
            set
            {
                // Strings compare by value, so assigning an equal string, or null over null,
                // stores nothing and raises no event.
                if (value != _Photo_One)
                {
                    _Photo_One = value;
                    // The name must match the public property, not the backing field, or bindings
                    // will not update.
                    NotifyPropertyChanged("PhotoOne");
                }
            }
        }

        private string _Photo_Two;
        public string PhotoTwo
        {
            get
            {
                return _Photo_Two;
            }
            set
            {
                if (value != _Photo_Two)
                {
                    _Photo_Two = value;
                    NotifyPropertyChanged("PhotoTwo");
                }
            }
        }

        private string _Photo_Three;
        public string PhotoThree
        {
            get
            {
                return _Photo_Three;
            }
            set
            {
                if (value != _Photo_Three)
                {
                    _Photo_Three = value;
                    NotifyPropertyChanged("PhotoThree");
                }
            }
        }


        private string _Photo_Four;
        public string PhotoFour
        {
            get
            {
                return _Photo_Four;
            }
            set
            {
                if (value != _Photo_Four)
                {
                    _Photo_Four = value;
                    NotifyPropertyChanged("PhotoFour");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copies the handler to a local so an unsubscribe between the null check and the call
            // cannot invoke null; with no subscribers nothing is raised.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
