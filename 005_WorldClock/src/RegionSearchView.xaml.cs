/*
 * The search page. Each keystroke's lowered, trimmed text is passed through the dispatcher and a
 * DelayInvoker built with 500 milliseconds into RegionSearchViewModel.Keyword, whose change
 * refreshes the bound results. Choosing a result runs the view model's select command and then
 * clears the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WorldClock.Models;
using WorldClock.ViewModels;
using ZenvoVo.Utility;

namespace WorldClock
{
    public partial class RegionSearchView : PhoneApplicationPage
    {
        private RegionSearchViewModel _viewModel;

        public RegionSearchView()
        {
            InitializeComponent();

            _viewModel = new RegionSearchViewModel();
            DataContext = _viewModel;
        }

        private DelayInvoker _invoker = new DelayInvoker(TimeSpan.FromMilliseconds(500));

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is captured now, so each deferred call uses the text as it was at this
            // keystroke rather than reading the box later.
            string input = InputBox.Text.ToLower().Trim();

            if (_viewModel != null)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    _invoker.Invoke(() =>
                    {
                        _viewModel.Keyword = input;
                    });
                });
            }
        }

        private void CityList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel != null && CityList.SelectedItem != null)
            {
                _viewModel.SelectRegionCommand.Execute(CityList.SelectedItem as Region);
                // Clearing the selection raises SelectionChanged again with a null item, which the
                // guard above ignores. It also lets the same city be picked again later.
                CityList.SelectedItem = null;
            }
        }
    }
}
