/*
 * Shows one POIItem on a map with two pushpins: one at the item and one at the device position
 * read from SensorManager. The item comes from DataContext, which DetailStreetPage sets on the
 * frame, or else from page State saved in OnNavigatedFrom when the page is revisited. Zoom level
 * is chosen from the item's drawingRadius. Menu item 0 switches the map between road and aerial
 * modes and changes its label to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Core;
using Microsoft.Phone.Controls.Maps.Platform;

using System.Device.Location;
using System.Net.NetworkInformation;
using ScanSearchWP7.Sensors;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    public partial class MapViewer : PhoneApplicationPage
    {
        /// <summary>
        /// Follows the current map mode and sets the menu label. It starts false, so the first
        /// toggle switches to aerial.
        /// </summary>
        private bool isAerialViewOn = false;
        Pushpin targetPin;
        Pushpin currentPin;
        /// <summary>
        /// Kept in page State so the map can be rebuilt when DataContext is empty.
        /// </summary>
        POIItem currentPoiItem = null;

        public MapViewer()
        {
            InitializeComponent();            
            ApplicationName.Text = ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_MAP_ATT_NORMAL;
            this.updateHiddenMenu();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            try
            {
                State["CurrentPoiItem"] = currentPoiItem;
            }
            catch { }
        }
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The State path also sets the title text and the map center before ChangeLocation. A
            // missing or non-POIItem entry ends in an exception that is ignored, leaving the map
            // unchanged.
            if (DataContext != null)
            {
                currentPoiItem = DataContext as POIItem;
                this.ChangeLocation(currentPoiItem);
            }
            else
            {
                try
                {
                    object tempPoiItem;
                    if (State.TryGetValue("CurrentPoiItem", out tempPoiItem))
                    {
                        currentPoiItem = tempPoiItem as POIItem;
                        this.poiTitle.Text = currentPoiItem.Title;
                        this.map.Center = new GeoCoordinate(currentPoiItem.Latitude, currentPoiItem.Longitude);
                        this.ChangeLocation(currentPoiItem);
                    }
                }
                catch { }
            }
        }

        internal void ChangeLocation(POIItem poiItem)
        {
            Location targetCenter = new Location();
            targetCenter.Latitude = poiItem.Latitude;
            targetCenter.Longitude = poiItem.Longitude;

            Location currentCenter = new Location();
            currentCenter.Latitude = ScanSearchWP7.Sensors.SensorManager.sharedSensorManager.latitude;
            currentCenter.Longitude = ScanSearchWP7.Sensors.SensorManager.sharedSensorManager.longitude;

            // Larger radius gives a wider view. Below 400 it is zoom 16, below 800 it is 15, below
            // 1600 it is 14, below 3000 it is 13, and anything else is 12. For example, 1000 gives
            // 14.
            double gotoZoom = 12;
            
            if (poiItem.drawingRadius < 400.0)
            {
                gotoZoom = 16;
            }
            else if (poiItem.drawingRadius < 800.0)
            {
                gotoZoom = 15;
            }
            else if (poiItem.drawingRadius < 1600.0)
            {
                gotoZoom = 14;
            }
            else if (poiItem.drawingRadius < 3000.0)
            {
                gotoZoom = 13;
            }

            this.map.SetView(targetCenter, gotoZoom); 

            // Each pin is created once and reused. It is removed before being added again, so each
            // pin appears once among the map children however often ChangeLocation runs.
            if (currentPin == null)
            {
                currentPin = new Pushpin();
            }
            else
            {
                this.map.Children.Remove(currentPin);
            }
            currentPin.Content = ScanSearchWP7.Resources.Strings.STR_CALIBRATION_MYLOCATION;
            currentPin.Location = currentCenter;
            this.map.Children.Add(currentPin);

            if (targetPin == null)
            {
                targetPin = new Pushpin();
            }
            else
            {
                this.map.Children.Remove(targetPin);
            }

            targetPin.Content = poiItem.Title;
            targetPin.Location = targetCenter;
            this.map.Children.Add(targetPin);
        }

        private void updateHiddenMenu()
        {
            string label;
            if (this.isAerialViewOn == true)
            {
                label = ScanSearchWP7.Resources.Strings.STR_CALIBRATION_AERIAL_OFF;
            }
            else
            {
                label = ScanSearchWP7.Resources.Strings.STR_CALIBRATION_AERIAL_ON;
            }
            // Menu item 0 must be the aerial toggle; its label names the action the next tap will
            // take.
            ApplicationBarMenuItem applicationBarMenuItem = this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
            applicationBarMenuItem.Text = label;
        }

        private void aerialViewToggle_Click(object sender, EventArgs e)
        {
            // Swaps the map between RoadMode and AerialMode, flips the flag, then refreshes the
            // menu label.
            if (this.isAerialViewOn == true)
            {
                this.isAerialViewOn = false;
                MapMode mapMode = new RoadMode();
                this.map.Mode = mapMode;
            }
            else
            {
                this.isAerialViewOn = true;
                MapMode mapMode = new AerialMode();
                this.map.Mode = mapMode;
            }
            this.updateHiddenMenu();
        }
        
    }
}
