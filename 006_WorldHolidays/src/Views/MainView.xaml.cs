/*
 * Code-behind for the main page: it keeps the MainViewModel set as its DataContext and opens the
 * settings page from the settings button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ZenvoVo.Phone.Controls;
using WorldHolidays.Utilities;
using WorldHolidays.Models;
using WorldHolidays.ViewModels;

namespace WorldHolidays.Views
{
    public partial class MainView : PhoneApplicationPage
    {
        private MainViewModel _viewModel;

        // Constructor
        public MainView()
        {
            InitializeComponent();
            // Null if the DataContext set during InitializeComponent is not a MainViewModel.
            _viewModel = DataContext as MainViewModel;
        }

        private void SettingButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/WorldHolidays;component/Views/SettingsView.xaml", UriKind.RelativeOrAbsolute));
        }

     
    }
}
