/*
 * Backs the search page. Keyword holds the normalized search text. SearchResult re-runs
 * WorldClockDataService.SearchRegion on every read, so announcing SearchResult after a Keyword
 * change is what makes the bound list refresh. SelectRegionCommand adds the chosen region to
 * Settings.SavedList, saves it and navigates back. If the region is already in the list, it shows
 * a message and stays on the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvoVo.CommandPattern;
using ZenvoVo.MVVM;
using WorldClock.Models;
using System.Windows.Input;
using WorldClock.Resources;
using System.Windows;
using Microsoft.Phone.Controls;

namespace WorldClock.ViewModels
{
    public class RegionSearchViewModel : ViewModelBase
    {
        public IEnumerable<Region> SearchResult { get { return WorldClockDataService.SearchRegion(Keyword); } }

        private string _keyword = string.Empty;
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                string temp = string.Empty;
                if (value != null)
                    temp = value.Trim().ToLower();
                else
                    temp = string.Empty;

                // Comparing after normalization means "Tokyo " followed by "tokyo" raises nothing.
                // A null value is stored as empty, which matches every region.
                if (_keyword != temp)
                {
                    _keyword = temp;
                    // Only SearchResult is announced, because the results are what the page binds
                    // to.
                    OnPropertyChanged("SearchResult");
                }
            }
        }

        private InstantCommand<Region> _selectRegionCommand;
        public ICommand SelectRegionCommand
        {
            get
            {
                if (_selectRegionCommand == null)
                    _selectRegionCommand = new InstantCommand<Region>(SelectRegion);

                return _selectRegionCommand;
            }
        }

        private void SelectRegion(Region region)
        {
            // The duplicate check relies on Contains, which uses Region's Equals.
            if (Settings.SavedList.Contains(region))
            {
                MessageBox.Show(string.Format("{0} {1}", region.City, AppResources.ExistList));
                return;
            }

            Settings.SavedList.Add(region);
            // The region is added before Save so the new entry is included in what gets
            // serialized, and only then does the page go back.
            Settings.Save();

            (Application.Current.RootVisual as PhoneApplicationFrame).GoBack();
        }
    }
}
