/*
 * Toolbar of five toggle buttons that picks the object type held in
 * MainPage.currentSelectedObjectType: street, book, music, movie, or product for the barcode
 * button. Init must be called after construction to sync the visuals and attach the click
 * handlers. Each click changes the type only when it differs, then UpdateCheckStatus redraws every
 * button, saves the type as AppConfigManager's LastObjectType and raises ViewModeChanged so the
 * parent can react.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ScanSearchWP7.Views
{
    public partial class FeaturesToolbar : UserControl
    {
        public FeaturesToolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calling Init more than once attaches every click handler again; the duplicate runs then
        /// see the type already selected and do nothing.
        /// </summary>
        public void Init()
        {
            // Runs before the handlers are attached and also raises ViewModeChanged, so
            // subscribers attached before Init are notified once of the initial type.
            UpdateCheckStatus();        // Update button's status

            streetButton.Click += new RoutedEventHandler(streetButton_Click);
            bookButton.Click += new RoutedEventHandler(bookButton_Click);
            musicButton.Click += new RoutedEventHandler(musicButton_Click);
            movieButton.Click += new RoutedEventHandler(movieButton_Click);
            barcodeButton.Click += new RoutedEventHandler(barcodeButton_Click);
        }             

        private void streetButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the already selected button changes nothing and raises no event.
            if (MainPage.currentSelectedObjectType != DataModel.ObjectType.STREET)
            {
                MainPage.currentSelectedObjectType = DataModel.ObjectType.STREET;
                UpdateCheckStatus();
            }
        }

        private void streetButton_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        private void bookButton_Click(object sender, RoutedEventArgs e)
        {
            if (MainPage.currentSelectedObjectType != DataModel.ObjectType.BOOK)
            {
                MainPage.currentSelectedObjectType = DataModel.ObjectType.BOOK;
                UpdateCheckStatus();
            }
        }

        private void bookButton_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        private void musicButton_Click(object sender, RoutedEventArgs e)
        {
            if (MainPage.currentSelectedObjectType != DataModel.ObjectType.MUSIC)
            {
                MainPage.currentSelectedObjectType = DataModel.ObjectType.MUSIC;
                UpdateCheckStatus();
            }
        }

        private void musicButton_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        private void movieButton_Click(object sender, RoutedEventArgs e)
        {
            if (MainPage.currentSelectedObjectType != DataModel.ObjectType.MOVIE)
            {
                MainPage.currentSelectedObjectType = DataModel.ObjectType.MOVIE;
                UpdateCheckStatus();
            }
        }

        private void movieButton_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        /// <summary>
        /// The barcode button selects the PRODUCT type.
        /// </summary>
        private void barcodeButton_Click(object sender, RoutedEventArgs e)
        {
            if (MainPage.currentSelectedObjectType != DataModel.ObjectType.PRODUCT)
            {
                MainPage.currentSelectedObjectType = DataModel.ObjectType.PRODUCT;
                UpdateCheckStatus();
            }
        }

        private void barcodeButton_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }


        /// <summary>
        /// Update check value
        /// </summary>
        private void UpdateCheckStatus()
        {
            // Update button status
            (streetButton.Content as Grid).Children[0].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.STREET) ? Visibility.Collapsed : Visibility.Visible;
            (streetButton.Content as Grid).Children[1].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.STREET) ? Visibility.Visible : Visibility.Collapsed;
            (bookButton.Content as Grid).Children[0].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.BOOK) ? Visibility.Collapsed : Visibility.Visible;
            (bookButton.Content as Grid).Children[1].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.BOOK) ? Visibility.Visible : Visibility.Collapsed;
            (musicButton.Content as Grid).Children[0].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.MUSIC) ? Visibility.Collapsed : Visibility.Visible;
            (musicButton.Content as Grid).Children[1].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.MUSIC) ? Visibility.Visible : Visibility.Collapsed;

            (movieButton.Content as Grid).Children[0].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.MOVIE) ? Visibility.Collapsed : Visibility.Visible;
            (movieButton.Content as Grid).Children[1].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.MOVIE) ? Visibility.Visible : Visibility.Collapsed;
            (barcodeButton.Content as Grid).Children[0].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.PRODUCT) ? Visibility.Collapsed : Visibility.Visible;
            (barcodeButton.Content as Grid).Children[1].Visibility = (MainPage.currentSelectedObjectType == DataModel.ObjectType.PRODUCT) ? Visibility.Visible : Visibility.Collapsed;

            // Every redraw also stores the current type as the last used one.
            DataModel.AppConfigManager.sharedAppConfigManager.LastObjectType = MainPage.currentSelectedObjectType;
            // Notify view mode change to the parent
            if (ViewModeChanged != null)
            {
                // Sends null as the event arguments; listeners read the new type from
                // MainPage.currentSelectedObjectType.
                ViewModeChanged(this, null);
            }
        }

        /// <summary>
        /// PubSub for notifying view mode change
        /// </summary>
        public event EventHandler ViewModeChanged;
    }
}
