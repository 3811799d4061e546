/*
 * Holds seven separate comment strings for data binding, and raises PropertyChanged when one of
 * them is set to a different value. Each public property wraps its own private field. Its setter
 * compares the incoming string with the stored one before writing, so a bound view hears only
 * about real changes. Every setter goes through the one private NotifyPropertyChanged helper and
 * passes its own property name as a literal, which must match the property name exactly for
 * bindings to refresh.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class ItemFBCommentViewModel : INotifyPropertyChanged
    {
        private string _FacebookComment_One;

        public string FacebookCommentOne
        {
            get { return _FacebookComment_One; }
            set
            {
                // String inequality compares contents, so assigning equal text (or null over null)
                // stores nothing and raises no event.
                if (value != _FacebookComment_One)
                {
                    _FacebookComment_One = value;
                    // This literal has to stay identical to the property name. A renamed property
                    // with an old literal would stop refreshing any control bound to it, and no
                    // error would show.
                    NotifyPropertyChanged("FacebookCommentOne");
                }
            }
        }
        private string _FacebookComment_Two;
        public string FacebookCommentTwo
        {
            get { return _FacebookComment_Two; }
            set
            {
                if (value != _FacebookComment_Two)
                {
                    _FacebookComment_Two = value;
                    NotifyPropertyChanged("FacebookCommentTwo");
                }
            }
        }

        private string _FacebookComment_Three;
        public string FacebookCommentThree
        {
            get { return _FacebookComment_Three; }
            set
            {
                if (value != _FacebookComment_Three)
                {
                    _FacebookComment_Three = value;
                    NotifyPropertyChanged("FacebookCommentThree");
                }
            }
        }

        private string _FacebookComment_Four;
        public string FacebookCommentFour
        {
            get { return _FacebookComment_Four; }
            set
            {
                if (value != _FacebookComment_Four)
                {
                    _FacebookComment_Four = value;
                    NotifyPropertyChanged("FacebookCommentFour");
                }
            }
        }

        private string _FacebookComment_Five;
        public string FacebookCommentFive
        {
            get { return _FacebookComment_Five; }
            set
            {
                if (value != _FacebookComment_Five)
                {
                    _FacebookComment_Five = value;
                    NotifyPropertyChanged("FacebookCommentFive");
                }
            }
        }
        private string _FacebookComment_Six;
        public string FacebookCommentSix
        {
            get { return _FacebookComment_Six; }
            set
            {
                if (value != _FacebookComment_Six)
                {
                    _FacebookComment_Six = value;
                    NotifyPropertyChanged("FacebookCommentSix");
                }
            }
        }
        private string _FacebookComment_Seven;
        public string FacebookCommentSeven
        {
            get { return _FacebookComment_Seven; }
            set
            {
                if (value != _FacebookComment_Seven)
                {
                    _FacebookComment_Seven = value;
                    NotifyPropertyChanged("FacebookCommentSeven");
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Null until some binding or listener subscribes, which is why the helper below checks it
        /// before raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means a listener that unsubscribes between the
            // null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion



    }
}
