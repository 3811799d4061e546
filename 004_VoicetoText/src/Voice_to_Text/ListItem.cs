/*
 * Wraps one string for binding. Setting ItemText always raises PropertyChanged with the name
 * "ItemText", even when the new value equals the old one.
 */
namespace Voice_to_Text
{
    public class ListItem : System.ComponentModel.INotifyPropertyChanged
    {
        public string ItemText
        {
            get
            {
                return itemText;
            }
            set
            {
                itemText = value;
                onPropertyChanged(this, "ItemText");
            }
        }

        private string itemText;

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Raises the event with the given sender, and does nothing while no handler is subscribed.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }	// end of ListItem Class
}	// end of namespace
