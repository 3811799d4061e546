/*
 * Holds the photo list a view binds to, rebuilt in place by Photo_LoadData from the first photo
 * URL plus two parallel comment arrays. Each Clear and Add on the ObservableCollection raises a
 * change notification, and the same collection instance is kept.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Voice_to_Text
{
    public class ImgViewModel : INotifyPropertyChanged
    {
        public ImgViewModel()
        {
            Photo_Items = new ObservableCollection<Photo_ItemViewModel>();
        }

        public ObservableCollection<Photo_ItemViewModel> Photo_Items
        {
            get;
            private set;
        }

        public bool IsPhotoDataLoaded
        {
            get;
            private set;
        }

        public void Photo_LoadData(string[] photoURL, string[][] strcmt)
        {
            // A null URL array returns before Clear, so the previous items stay.
            if (photoURL == null) return;

            this.Photo_Items.Clear();

            this.Photo_Items.Add(new Photo_ItemViewModel() { PhotoOne = photoURL[0] });

            // With no comments the list holds only the photo item, and IsPhotoDataLoaded keeps its
            // old value.
            if (strcmt == null) return;

            // Item i pairs strcmt[0][i] with strcmt[1][i], so strcmt[1] must be at least as long;
            // two entries give three items in all.
            for (int i = 0; i < strcmt[0].Length; i++) {
                this.Photo_Items.Add(new Photo_ItemViewModel() { PhotoTwo = strcmt[0][i], PhotoThree = strcmt[1][i] });
            }
            
            this.IsPhotoDataLoaded = true;

        }//End of Photo_LoadData

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }// End of ImgViewModel
}// End of namespace
