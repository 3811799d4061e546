/*
 * Code-behind for the settings page: Done saves the checked countries through the view model and
 * goes back, while Cancel and the hardware Back key revert unsaved changes first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WorldHolidays.ViewModels;
using WorldHolidays.Resources;
namespace WorldHolidays.Views
{
    public partial class SettingsView : PhoneApplicationPage
    {
        private SettingsViewModel _viewModel;

        // Constructor
        public SettingsView()
        {
            InitializeComponent();
            _viewModel = DataContext as SettingsViewModel;
        }

        private void DoneButton_Click(object sender, EventArgs e)
        {
            // If saving throws, such as when no country is checked, GoBack is skipped and the user
            // stays on the page with the error message shown as a warning.
            try
            {
                if (_viewModel != null)
                    _viewModel.SaveChangesCommand.Execute(null);

                this.NavigationService.GoBack();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, AppResources.Warning, MessageBoxButton.OK);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            if (_viewModel != null)
                _viewModel.CancelChangesCommand.Execute(null);

            this.NavigationService.GoBack();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Reverts before the base call so the default back navigation proceeds with edits
            // discarded.
            if (_viewModel != null)
                _viewModel.CancelChangesCommand.Execute(null);
            base.OnBackKeyPress(e);
        }
    }
}
