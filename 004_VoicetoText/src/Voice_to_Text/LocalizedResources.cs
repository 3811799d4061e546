/*
 * Exposes one Strings object for binding through LocalizedStrings. The backing field is static, so
 * all instances share it, and assigning it raises PropertyChanged on the instance used, even when
 * the same object is assigned again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Voice_to_Text.Resources;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class LocalizedResources : INotifyPropertyChanged
    {
        static private Strings _strings = new Strings();
        public Strings LocalizedStrings
        {
            get
            {
                return _strings;
            }
            set
            {
                _strings = value;
                OnPropertyChanged("LocalizedStrings");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
