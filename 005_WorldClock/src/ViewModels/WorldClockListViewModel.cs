/*
 * Backs the saved-clocks page. It exposes the shared Settings.SavedList directly, along with an
 * EmptyMessage visibility that is Visible only while that list is empty. The visibility is
 * recomputed whenever SavedList is read and on every CollectionChanged of the shared collection,
 * which the constructor subscribes to. DeleteRegionCommand removes a region and persists the list.
 */
using System.Collections.Generic;
using System.Windows;
using ZenvoVo.CommandPattern;
using ZenvoVo.MVVM;
using WorldClock.Models;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace WorldClock.ViewModels
{
    public class WorldClockListViewModel : ViewModelBase
    {
        public WorldClockListViewModel()
        {
            // The subscription is on the static Settings.SavedList itself, so regions added from
            // the search page are seen here.
            Settings.SavedList.CollectionChanged += new NotifyCollectionChangedEventHandler(SavedList_CollectionChanged);
        }

        private void SavedList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EmptyMessageBoxVisibilityState();
        }
        
        private void EmptyMessageBoxVisibilityState()
        {
            if (Settings.SavedList.Count == 0)
                EmptyMessage = Visibility.Visible;
            else
                EmptyMessage = Visibility.Collapsed;
        }

        public ObservableCollection<Region> SavedList 
        { 
            get 
            {
                // Reading the list sets EmptyMessage as a side effect, so the first binding shows
                // the right state before any collection change occurs.
                EmptyMessageBoxVisibilityState();
                return Settings.SavedList; 
            } 
        }

        private Visibility _emptyMessage = Visibility.Collapsed;
        public Visibility EmptyMessage
        {
            get { return _emptyMessage; }
            set
            {
                // The change is raised on every assignment, even when the value is the same.
                _emptyMessage = value;
                OnPropertyChanged("EmptyMessage");
            }
        }

        private InstantCommand<Region> _deleteRegionCommand;
        public System.Windows.Input.ICommand DeleteRegionCommand
        {
            get
            {
                if (_deleteRegionCommand == null)
                    _deleteRegionCommand = new InstantCommand<Region>(DeleteRegion);

                return _deleteRegionCommand;
            }
        }

        private void DeleteRegion(Region region)
        {
            // Remove returns false and changes nothing for a region that is not in the list, but
            // Save still runs.
            Settings.SavedList.Remove(region);
            Settings.Save();
        }
    }
}
