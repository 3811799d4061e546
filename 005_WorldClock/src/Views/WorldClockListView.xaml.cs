/*
 * The main list page. It creates WorldClockListViewModel as its DataContext, navigates to the
 * search page from Add_Click, and handles the per-item menu. Each menu handler reads the Region
 * from the clicked MenuItem's DataContext. Delete goes through the view model's command, while the
 * three DST handlers set Region.DST to 0, 1 or 2 directly and then persist Settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WorldClock.Models;
using WorldClock.ViewModels;

namespace WorldClock.Views
{
    public partial class WorldClockListView : PhoneApplicationPage
    {
        private WorldClockListViewModel _viewModel;

        public WorldClockListView()
        {
            InitializeComponent();

            _viewModel = new WorldClockListViewModel();
            DataContext = _viewModel;
        }

        private void Add_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/WorldClock;component/Views/RegionSearchView.xaml", UriKind.RelativeOrAbsolute));
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // The sender is cast to MenuItem without a check. Its DataContext is the Region of the
            // list entry whose menu was opened.
            var currentRegion = menuItem.DataContext as Region;

            if (_viewModel != null)
                _viewModel.DeleteRegionCommand.Execute(currentRegion);
        }

        private void TurnOffDST_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var currentRegion = menuItem.DataContext as Region;

            if (currentRegion != null)
            {
                // The Region object inside Settings.SavedList is changed in place, so Save
                // serializes the new offset. A TimeDisplayControl showing that same object picks
                // up the change on its next one-second tick.
                currentRegion.DST = 0;
                Settings.Save();
            }
        }

        private void Plus1HourDST_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var currentRegion = menuItem.DataContext as Region;

            if (currentRegion != null)
            {
                // Same as TurnOffDST_Click but with a one-hour offset, which Update adds on top of
                // GMT.
                currentRegion.DST = 1;
                Settings.Save();
            }
        }

        private void Plus2HoursDST_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var currentRegion = menuItem.DataContext as Region;

            if (currentRegion != null)
            {
                // A two-hour offset, shown by the DST tag as "DST +2".
                currentRegion.DST = 2;
                Settings.Save();
            }
        }
    }
}
