/*
 * Detail page for one POIItem, picked by the numeric "sel" query value and bound as the page's
 * DataContext. It fills a nearby list from MainPage.poiItems, hides the phone row when there is no
 * number, and hands the item to the map, phone, SMS, email, share and browser tasks. Favorite
 * state lives on the matching MyListManager entry: each favorite handler changes it, calls
 * SaveToFile, then calls updateFavoriteIcon to rebuild the image and app bar button. The selected
 * pivot index is kept in page State between navigations. The favorites button is taken off the app
 * bar while the nearby pivot is loaded and put back when it unloads.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Sensors;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Threading;
using ScanSearchWP7.Utils;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using System.Device.Location;
using System.Globalization;
using System.Net.NetworkInformation;
using Microsoft.MobilePartner.Controls.PivotControl;

namespace ScanSearchWP7.Views
{
    public partial class DetailStreetPage : PhoneApplicationPage
    {
        /// <summary>
        /// Entry from MyListManager for the shown POIItem, looked up again by every favorite
        /// handler. When it is null, no favorite change or icon update takes place.
        /// </summary>
        private MyListItem myListItem;

        /// <summary>
        /// Favorites button removed while the nearby pivot is loaded, and the index it had, so
        /// nearbyPivot_Unloaded can put it back in the same slot.
        /// </summary>
        private ApplicationBarIconButton favoritesButton;
        private int favoritesButtonIndex;

        public POIItem POIItem
        {
            get;
            set;
        }

        private EmailComposeTask email_task = new EmailComposeTask();
        
        /// <summary>
        /// App bar buttons are labelled by position (0 share, 1 add, 2 the third label), so these
        /// indexes must match the button order the page declares.
        /// </summary>
        public DetailStreetPage()
        {
            InitializeComponent();

            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_SHARE;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_ADD;
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_FAVORITES_ATT_NORMAL;

            nearbyList.MouseLeftButtonUp += new MouseButtonEventHandler(nearbyList_MouseLeftButtonUp);

            // Starts out as button 1, the slot updateFavoriteIcon later replaces.
            this.favoritesButton = this.ApplicationBar.Buttons[1] as ApplicationBarIconButton;            
        }

        /// <summary>
        /// Tapping a nearby item adds it to MyList, then opens a new DetailStreetPage for it with
        /// sel set to its MyListId and nb set to 0.
        /// </summary>
        void nearbyList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            POIItem selected_item = (sender as ListBox).SelectedItem as POIItem;
            if (selected_item != null)
            {
                MyListManager lm = MyListManager.sharedMyListManager; 
                lm.AddStreetDataToMyList(selected_item);
                try
                {
                    // BeginInvoke queues the navigation to run after this input handler has
                    // returned.
                    this.Dispatcher.BeginInvoke(() =>
                        {                            
                            Uri uri = new Uri(string.Format("/Views/DetailStreetPage.xaml?sel={0}&nb={1}", selected_item.MyListId, 0), UriKind.Relative);
                            NavigationService.Navigate(uri);
                        });                               
                }
                catch (Exception ex)
                {                    
                    Debug.WriteLine(ex.Message);
                }
            }
        }

        /// handling Page State
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            try
            {
                // Restored in OnNavigatedTo so the page comes back on the same pivot; any failure
                // is ignored.
                this.State["PivotIndex"] = this.pivotControl.SelectedIndex;
            }
            catch { }
        }

                
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            object pivotIndexObj = 0;
            try
            {
                // On a miss, TryGetValue sets the out value to null, so it is reset to 0;
                // otherwise the (int) unboxing below would throw.
                if (this.State.TryGetValue("PivotIndex", out pivotIndexObj) == false)
                {
                    pivotIndexObj = 0;
                }
            }
            catch { }
            this.pivotControl.SelectedIndex = (int)pivotIndexObj;

            //To avoid POI Item conflict, Get all POI items if needed
            var poiItems = POIManager.sharedPOIManager.POIItems;
            string poiItemId = "";
            if (this.NavigationContext.QueryString.TryGetValue("sel", out poiItemId))
            {
                // Parsed with the invariant culture; a non-numeric value throws FormatException
                // here.
                int myListId = int.Parse(poiItemId, System.Globalization.CultureInfo.InvariantCulture);
                POIItem = POIManager.sharedPOIManager.GetPOIItem(myListId);
                // An id with no POIItem goes back to the previous page and returns before anything
                // is bound. If there is no back entry, the page stays unbound.
                if (POIItem == null)
                {                    
                    try
                    {
                        var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        if (rootFrame.CanGoBack)
                        {
                            rootFrame.GoBack();
                        }
                    }
                    catch { } 
                    return;
                }

                //update Favorite Icon 
                this.updateFavoriteIcon();
            }

            string poiItemIndex = "";
            int nearlyIndex = 0;
            if (this.NavigationContext.QueryString.TryGetValue("nb", out poiItemIndex))
            {
                nearlyIndex = int.Parse(poiItemIndex, System.Globalization.CultureInfo.InvariantCulture);                
            }


            // XAML bindings on the page read their values from this item.
            this.DataContext = this.POIItem;

            // Null and empty numbers are treated alike, so the phone row shows only when there is
            // something to dial.
            if (string.IsNullOrEmpty(POIItem.Telephone))
            {
                phoneListItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                phoneListItem.Visibility = Visibility.Visible;
            }

            // Takes the first 10 entries of MainPage.poiItems in order, skipping the shown item.
            // With 12 entries and the shown item third, the list gets entries 1, 2 and 4 through
            // 11.
            List<POIItem> items = new List<POIItem>();            
            if (MainPage.poiItems != null)
            {
                foreach (POIItem p in MainPage.poiItems)
                {
                    if(POIItem != p){
                        items.Add(p);
                        if (items.Count >= 10)
                            break;
                    }
                }
            }
            this.nearbyList.ItemsSource = items;
        }

        /// <summary>
        /// Acts on the Tag of the tapped ListBoxItem: "map" or "phone". Any other tag does nothing.
        /// SelectedItem must be a ListBoxItem, or the cast throws.
        /// </summary>
        private void ListBox_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ListBox list = sender as ListBox;
            ListBoxItem selectedItem = (ListBoxItem)list.SelectedItem;            
            if(selectedItem == null)
                return;

            switch (selectedItem.Tag.ToString())
            {
                case "map":
                    if (POIItem == null)
                    {
                        return;
                    }
                    try
                    {
                        Uri uri = new Uri("/Views/MapViewer.xaml", UriKind.Relative);
                        NavigationService.Navigate(uri);

                        // MapViewer.OnNavigatedTo reads its DataContext, which the page takes from
                        // the frame, so the item is placed on the frame here.
                        var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.DataContext = POIItem;
                    }
                    catch
                    {
                    }
                    break;
                case "phone":
                    //Make a phone call
                    if (POIItem == null)
                    {
                        return;
                    }
                    try
                    {
                        // Shows the system call prompt with the POI title and its number.
                        PhoneCallTask phoneCallTask = new PhoneCallTask();

                        phoneCallTask.DisplayName = POIItem.Title; //the name of the person to receive the call 
                        phoneCallTask.PhoneNumber = POIItem.Telephone; //the phone number to dial 
                        phoneCallTask.Show();
                    }
                    catch
                    {
                    }
                    break;
                default:
                    break;
            }            
        }

        /// <summary>
        /// Picks the favorite image by favorite state and theme (WB files for the light theme, BB
        /// for dark). It then replaces app bar slot 1 with a new button whose label and handler
        /// match the state: removeClick when already a favorite, addClick when not. The old button,
        /// and the handler attached to it, are dropped with it.
        /// </summary>
        void updateFavoriteIcon()
        {  
            MyListManager myListManager = MyListManager.sharedMyListManager;
            this.myListItem = myListManager.GetMyListItem(POIItem.MyListId);
            if (this.myListItem != null)
            {           
                ImageSourceConverter isConverter = new ImageSourceConverter();
                string imgSource;
                if (this.myListItem.IsFavorite)
                {
                    if (App.isLightTheme)
                    {                        
                        imgSource = "../Images/Icon/SDV_favorites_WBon.png";
                    }
                    else
                    {
                        imgSource = "../Images/Icon/SDV_favorites_BBon.png";
                    }
                    this.ApplicationBar.Buttons[1] = new ApplicationBarIconButton { IconUri = new Uri("/Images/Icon/appbar.favs.out.rest.png", UriKind.Relative), Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_REMOVE_FROM_FAVORITE };
                    (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Click += removeClick;                    
                }
                else
                {                   
                    if (App.isLightTheme)
                    {                        
                        imgSource = "../Images/Icon/SDV_favorites_WBoff.png";
                    }
                    else
                    {
                        imgSource = "../Images/Icon/SDV_favorites_BBoff.png";
                    }
                    this.ApplicationBar.Buttons[1] = new ApplicationBarIconButton { IconUri = new Uri("/Images/Icon/appbar.favs.addto.rest.png", UriKind.Relative), Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_ADD };
                    (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Click += addClick;
                }
                // ImageSourceConverter turns the relative path string into an ImageSource.
                this.addToFavoriteImage.Source = (ImageSource)isConverter.ConvertFromString(imgSource);
            }
        }

        /// <summary>
        /// Flips the favorite flag, unlike addClick and removeClick, which set it to a fixed value.
        /// It then saves the list and refreshes the icon and button.
        /// </summary>
        private void addToFavorite_Click(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("Add MyListItem to favorite ");
            MyListManager myListManager = MyListManager.sharedMyListManager;
            this.myListItem = myListManager.GetMyListItem(POIItem.MyListId);
            if (this.myListItem != null)
            {
                this.myListItem.IsFavorite = !this.myListItem.IsFavorite;
                myListManager.SaveToFile();
                this.updateFavoriteIcon();
            }
        }

        /// <summary>
        /// Opens a mobile Bing search for the POI title in the browser. The title is URL-encoded
        /// into the query, and the whole string is encoded again before it is passed to the task.
        /// </summary>
        private void BingLinkMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://m.bing.com/CommonPage.aspx?Q={0}&d=&dl=&pq=&a=results&MID=1", HttpUtility.UrlEncode(POIItem.Title)));
            webBrowserTask.Show();
        }

        /// <summary>
        /// Same as the Bing link, built on the Google mobile search address.
        /// </summary>
        private void GoogleLinkMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://www.google.com/m?q={0}", HttpUtility.UrlEncode(POIItem.Title)));
            webBrowserTask.Show();
        }

        /// <summary>
        /// Sets the flag to false rather than toggling it, so repeated taps leave it unchanged. It
        /// then saves and rebuilds the button as an add button.
        /// </summary>
        void removeClick(object sender, EventArgs e)
        {
            Debug.WriteLine("Remove MyListItem to favorite ");
            MyListManager myListManager = MyListManager.sharedMyListManager;
            this.myListItem = myListManager.GetMyListItem(POIItem.MyListId);
            if (this.myListItem != null)
            {
                this.myListItem.IsFavorite = false;
                myListManager.SaveToFile();
                this.updateFavoriteIcon();
            }
        }

        /// <summary>
        /// Mirror of removeClick: sets the flag to true, saves, and rebuilds the button as a remove
        /// button.
        /// </summary>
        void addClick(object sender, EventArgs e)
        {
            Debug.WriteLine("Add MyListItem to favorite ");
            MyListManager myListManager = MyListManager.sharedMyListManager;
            this.myListItem = myListManager.GetMyListItem(POIItem.MyListId);
            if (this.myListItem != null)
            {
                this.myListItem.IsFavorite = true;
                myListManager.SaveToFile();
                this.updateFavoriteIcon();
            }
        }

        void uploadClick(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// ShareListPage reads the item from its static currentShareItem field, so the field is set
        /// before navigating.
        /// </summary>
        void shareClick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    ShareListPage.currentShareItem = POIItem;
                    NavigationService.Navigate(new Uri("/Views/ShareListPage.xaml", UriKind.Relative));
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Opens the FavoriteView page on the dispatcher queue.
        /// </summary>
        void historyClick(object sender, EventArgs e)
        {
            try
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    Uri uri = new Uri("/Views/FavoriteView.xaml", UriKind.Relative);
                    NavigationService.Navigate(uri);
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Message body format is "Title - Address (Telephone)". With no phone number the
        /// parentheses stay empty, giving "Title - Address ()". Failures are shown in a message
        /// box.
        /// </summary>
        void messagingClick(object sender, EventArgs e)
        {
            try
            {
                SmsComposeTask sms_task = new SmsComposeTask { Body = POIItem.Title + " - " + POIItem.Address + " (" + POIItem.Telephone + ")" };
                sms_task.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same body as the SMS with an empty subject, in a new EmailComposeTask created for each
        /// click.
        /// </summary>
        void emailClick(object sender, EventArgs e)
        {
            try
            {
                EmailComposeTask email_task = new EmailComposeTask
                {
                    Subject = "",
                    Body = POIItem.Title + " - " + POIItem.Address + " (" + POIItem.Telephone + ")"
                };

                email_task.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
 
        /// <summary>
        /// Finds the favorites button by either of its two labels, records its index, and removes
        /// it from the app bar. The loop breaks right after Remove so the enumeration does not go
        /// on over the changed collection. The foreach cast assumes every app bar button is an
        /// ApplicationBarIconButton.
        /// </summary>
        private void nearbyPivot_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ApplicationBar.Buttons == null)
                return;

            foreach (ApplicationBarIconButton b in this.ApplicationBar.Buttons)
            {
                if (b.Text == ScanSearchWP7.Resources.Strings.STR_COM_SOFT_ADD ||
                    b.Text == ScanSearchWP7.Resources.Strings.STR_COM_SOFT_REMOVE_FROM_FAVORITE)
                {
                    this.favoritesButtonIndex = this.ApplicationBar.Buttons.IndexOf(b);
                    this.favoritesButton = b;
                    this.ApplicationBar.Buttons.Remove(b);
                    break;                    
                }
            }
        }

        /// <summary>
        /// Puts the stored button back at its recorded index when the nearby pivot unloads.
        /// </summary>
        private void nearbyPivot_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.ApplicationBar.Buttons == null)
                return;
            if (this.favoritesButton != null)
            {
                this.ApplicationBar.Buttons.Insert(this.favoritesButtonIndex, this.favoritesButton);
            }
        }
    }
}
