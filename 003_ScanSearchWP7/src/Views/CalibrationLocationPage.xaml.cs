/*
 * Lets the user pick a position on a Bing map and stores it as the custom location of the shared
 * SensorManager. When the page loads with a network connection, a worker thread posts map creation
 * to the UI thread, which centres and pins the map on the sensor position. Pressing Enter in the
 * address box asks the shared APIManager to geocode the text near the current view, and the first
 * result recentres the map. Done reads the map location under a fixed viewport point, stores it
 * and navigates back. isViewChanging blocks Done while the map moves or a search is pending.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using Microsoft.Phone.Controls;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Inteface;
using ScanSearchWP7.Sensors;
using ScanSearchWP7.Utils;
using ScanSearchWP7.Common;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using ScanSearchWP7.Resources;

namespace ScanSearchWP7.Views
{
    public partial class CalibrationLocationPage : PhoneApplicationPage
    {
        /// <summary>
        /// Placeholder shown in the address box. GotFocus clears it only while the box still holds
        /// exactly this text, so anything the user typed is kept.
        /// </summary>
        static string addressBoxPlaceholder = Strings.STR_CONTENTS_CAMERA_PLZADDRESS_ATT_NORMAL;

        /// <summary>
        /// True between ViewChangeStart and ViewChangeEnd, and from a search request until its
        /// result arrives. While it is set, doneButton_Click returns early, so a map still in
        /// motion is never read.
        /// </summary>
        private bool isViewChanging = false;
        private bool isAerialViewOn = false;

        /// <summary>
        /// Created in code, not in markup. It stays null without a network or after a failed
        /// creation, so every handler that uses it checks for null first.
        /// </summary>
        private Map mapControl;
        private Thread mapLoaderThread;
        private bool mapLoaded;

        public CalibrationLocationPage()
        {
            InitializeComponent();
            addressTextBox.GotFocus += new RoutedEventHandler(addressTextBox_GotFocus);
            addressTextBox.KeyUp += new KeyEventHandler(addressTextBox_KeyUp);
            addressTextBox.Text = CalibrationLocationPage.addressBoxPlaceholder;
            myLocationText.Text = Strings.STR_CALIBRATION_MYLOCATION;

            this.Loaded += new RoutedEventHandler(CalibrationLocationPage_Loaded);
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(CalibrationLocationPage_OrientationChanged);
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = Strings.STR_COMMANDBUTTON_UTILITY_DONE_COMMON_NORMAL;

            Debug.WriteLine("CalibrationLocationPage constructed");
            networkIconImage.Source = MainPage.networkIconImageSource;
            // With isAerialViewOn still false, this sets the menu item to the "aerial on" text.
            updateHiddenMenu();
        }

        private void map_LoadingError(object sender, LoadingErrorEventArgs e)
        {
            Debug.WriteLine("CalibrationLocationPage : Loading error ");
        }

        private void map_ViewChangeStart(object sender, MapEventArgs e)
        {
            isViewChanging = true;
        }

        private void map_ViewChangeEnd(object sender, MapEventArgs e)
        {
            isViewChanging = false;
        }

        private void addressTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Focusing the map after starting the search takes focus from the text box. Any
            // exception from Focus is ignored.
            if (e.Key == Key.Enter)
            {
                this.Search(addressTextBox.Text);
                try
                {
                    mapControl.Focus();
                }
                catch { }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Debug.WriteLine("CalibrationLocationPage: OnNavigatedTo");
            // Back on the page, the answer to a search still in progress is taken again.
            APIManager.sharedAPIManager.FindLocationCompleted += new APIManager.FindLocationHandler(this.apiManager_FindLocationCompleted);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            Debug.WriteLine("CalibrationLocationPage: OnNavigatedFrom");
            loadingProgressBar.Visibility = Visibility.Collapsed;
            // The shared manager keeps no handler of a page that is gone.
            APIManager.sharedAPIManager.FindLocationCompleted -= new APIManager.FindLocationHandler(this.apiManager_FindLocationCompleted);
        }

        private void CalibrationLocationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            Debug.WriteLine("CalibrationLocationPage_OrientationChanged " + e.Orientation);

            // Only the two landscape orientations change the layout. Right narrows column 0 to 10
            // and moves the network icon and toolbar blank to column 2. Left widens column 0 to 80
            // and moves them back to column 0. Portrait keeps whatever layout was last set.
            if (e.Orientation == PageOrientation.LandscapeRight)
            {
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(10);

                if (networkIconImage != null)
                    networkIconImage.SetValue(Grid.ColumnProperty, 2);

                if (featuresToolbarBlank != null)
                    featuresToolbarBlank.SetValue(Grid.ColumnProperty, 2);
            }
            else if (e.Orientation == PageOrientation.LandscapeLeft)
            {
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(80);

                if (networkIconImage != null)
                    networkIconImage.SetValue(Grid.ColumnProperty, 0);

                if (featuresToolbarBlank != null)
                    featuresToolbarBlank.SetValue(Grid.ColumnProperty,0);
            }
        }

        /// <summary>
        /// Biases the address search to the location under viewport point (350, 270). The answer
        /// arrives later through apiManager_FindLocationCompleted.
        /// </summary>
        private void Search(string address)
        {
            if (this.mapControl == null)
            {
                return;
            }
            try
            {
                GeoCoordinate current = null;
                this.mapControl.TryViewportPointToLocation(new Point(350d, 270d), out current);
                this.isViewChanging = true;
                APIManager sharedAPIManager = APIManager.sharedAPIManager;
                // Removing before adding leaves exactly one subscription, even though
                // OnNavigatedTo has already subscribed, so each result is handled once.
                sharedAPIManager.FindLocationCompleted -= new APIManager.FindLocationHandler(this.apiManager_FindLocationCompleted);
                sharedAPIManager.FindLocationCompleted += new APIManager.FindLocationHandler(this.apiManager_FindLocationCompleted);
                sharedAPIManager.FindLocationFromAddressAsync(address, current.Latitude, current.Longitude);
                loadingProgressBar.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the first POI is used. An empty list leaves the view unchanged, but the progress
        /// bar is still hidden and the target image shown.
        /// </summary>
        private void apiManager_FindLocationCompleted(object sender, List<POIItem> poiItems)
        {
            isViewChanging = false;
            if (this.mapControl == null)
            {
                return;
            }
            if (poiItems.Count > 0)
            {
                POIItem poiItem = poiItems[0];
                Location location = new Location
                {
                    Latitude = poiItem.Latitude,
                    Longitude = poiItem.Longitude
                };

                try
                {
                    // Animation is turned off so SetView jumps straight to zoom 15 at the result.
                    // It is restored to Full afterwards for the user's own panning.
                    this.mapControl.AnimationLevel = AnimationLevel.None;
                    this.mapControl.SetView(location, 15d);
                    this.mapControl.AnimationLevel = AnimationLevel.Full;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("CalibrationLocationPage: Error SetView: " + e.ToString());
                }
            }
            loadingProgressBar.Visibility = Visibility.Collapsed;
            targetImage.Visibility = Visibility.Visible;
        }

        private void addressTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (addressTextBox.Text == CalibrationLocationPage.addressBoxPlaceholder)
            {
                addressTextBox.Text = "";
            }
        }

        private void doneButton_Click(object sender, EventArgs e)
        {
            Debug.WriteLine("Calibration done");

            // Done is ignored while a pan, zoom or search is in progress, so the user must tap
            // again once the map settles.
            if (isViewChanging)
                return;

            // Without a map, for example when the page loaded offline, Done neither stores a
            // location nor goes back.
            if (mapControl == null)
                return;

            GeoCoordinate current = null;
            // Point (280, 270) is the spot whose location is stored. If it cannot be mapped, the
            // custom location stays as it was but the page still navigates back.
            bool found = mapControl.TryViewportPointToLocation(new Point(280, 270), out current);
            if (found)
            {
                SensorManager sm = SensorManager.sharedSensorManager;
                sm.SetCustomLocation(current.Latitude, current.Longitude);

            }

            try
            {   
                // Goes back only when there is a page to return to. Any exception from the frame
                // is ignored.
                PhoneApplicationFrame frame = (PhoneApplicationFrame)Application.Current.RootVisual;
                if (frame.CanGoBack)
                    frame.GoBack();
            }
            catch { }
        }

        private void CalibrationLocationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("CalibrationLocationPage: Page Loaded");
            // Offline, no map is built, so mapControl stays null and Search, Done and the aerial
            // toggle all do nothing.
            if (!SensorManager.sharedSensorManager.IsNetworkConnected)
            {
                loadingProgressBar.Visibility = Visibility.Collapsed;
                Debug.WriteLine("Map cannot be viewed (network is not connected)");
            }
            else
            {
                loadingProgressBar.Visibility = Visibility.Visible;
                mapLoaded = false;
                // mapLoaded is cleared before the loader starts, and the dispatched initialisation
                // sets it true.
                mapLoaderThread = new Thread(new ThreadStart(initializeMapControl));
                mapLoaderThread.Start();
            }


            
        }

        /// <summary>
        /// Runs on the loader thread but only posts work to the UI thread through
        /// Dispatcher.BeginInvoke, because the map and page controls belong to that thread. The
        /// thread ends right after posting.
        /// </summary>
        private void initializeMapControl()
        {
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // A later Loaded event reuses the existing map instead of adding a second one
                    // to mapContainer.
                    if (mapControl == null)
                    {
                        mapControl = new Map();
                        mapControl.CredentialsProvider = new ApplicationIdCredentialsProvider("YOUR_BING_MAPS_KEY");
                        mapControl.Mode.ZoomLevel = 10;
                        // The map takes the container's declared Width and Height, so those must
                        // be set in markup for the map to get a size.
                        mapControl.Width = mapContainer.Width;
                        mapControl.Height = mapContainer.Height;

                        mapControl.ViewChangeStart += new EventHandler<MapEventArgs>(map_ViewChangeStart);
                        mapControl.ViewChangeEnd += new EventHandler<MapEventArgs>(map_ViewChangeEnd);
                        mapControl.LoadingError += new EventHandler<LoadingErrorEventArgs>(map_LoadingError);

                        mapContainer.Children.Add(mapControl);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Error initializing map control : " + e.ToString());
                    // After a failed creation, mapControl is reset to null, so the pin step below
                    // is skipped and the page behaves as if offline.
                    mapControl = null;
                }

                // Centres on the sensor position at zoom 15 and marks it with a pin, once: a later
                // Loaded keeps the pin and the user's view.
                if (mapControl != null && mapControl.Children.Count == 0)
                {
                    SensorManager sm = SensorManager.sharedSensorManager;

                    Location location = new Location();
                    location.Latitude = sm.latitude;
                    location.Longitude = sm.longitude;

                    Pushpin pin = new Pushpin();
                    pin.Location = location;
                    pin.PositionOrigin = new PositionOrigin(0.0, 1.0);

                    mapControl.SetView(location, 15);
                    mapControl.Children.Add(pin);
                }
                mapLoaded = true;
                // Runs whether or not creation succeeded, so the progress bar never stays visible
                // after loading.
                loadingProgressBar.Visibility = Visibility.Collapsed;
            });
        }

        private void updateHiddenMenu()
        {
            String text;
            // The menu text names the action the next tap performs: "aerial off" while aerial view
            // is on, and "aerial on" otherwise.
            if (isAerialViewOn)
                text = Strings.STR_CALIBRATION_AERIAL_OFF;
            else
                text = Strings.STR_CALIBRATION_AERIAL_ON;

            ApplicationBarMenuItem mapViewMenu = ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
            mapViewMenu.Text = text;
        }

        private void aerialViewToggle_Click(object sender, EventArgs e)
        {
            if (this.mapControl == null)
            {
                return;
            }
            // Each toggle replaces the map's Mode with a new RoadMode or AerialMode instance and
            // flips isAerialViewOn. updateHiddenMenu then keeps the menu text in step with it.
            if (isAerialViewOn)
            {
                isAerialViewOn = false;
                MapMode mapMode = new RoadMode();
                this.mapControl.Mode = mapMode;
            }
            else
            {
                isAerialViewOn = true;
                MapMode mapMode = new AerialMode();
                this.mapControl.Mode = mapMode;
            }
            updateHiddenMenu();
        }
    }
}
