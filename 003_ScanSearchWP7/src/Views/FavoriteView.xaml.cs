/*
 * Shows the saved my-list items in a pivot with two list boxes: allList is bound to the shared
 * MyListManager's MyListItems, and favoriteList is bound to its FilterByFavorite result. On each
 * arrival the page calls SortByDate on the manager and restores the pivot tab it saved in page
 * State on its last departure. It then rebinds both lists through updateList, which also toggles
 * the empty-list captions. Tapping an item opens a street or book-style detail page by its
 * MyListId. Checkboxes collect ids into checkedList; the delete button unmarks or removes those
 * items depending on the pivot tab, then rebinds and clears the ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

using ScanSearchWP7.DataModel;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Views
{
    public partial class FavoriteView : PhoneApplicationPage
    {
        /// <summary>
        /// Ids of items whose checkbox is checked, in check order; deleteButtonClick consumes them
        /// and then clears the list.
        /// </summary>
        List<Int32> checkedList;
        /// <summary>
        /// Last item picked in either list; the navigation lambdas read this field when the
        /// dispatcher runs them, not when the tap happened.
        /// </summary>
        MyListItem selectedMyListItem;
        MyListManager mylistManager;

        public FavoriteView()
        {
            InitializeComponent();

            mylistManager = MyListManager.sharedMyListManager;

            // Both lists share one handler, which reads SelectedItem from whichever ListBox raised
            // the event.
            this.allList.MouseLeftButtonUp += new MouseButtonEventHandler(List_MouseLeftButtonUp);
            this.favoriteList.MouseLeftButtonUp += new MouseButtonEventHandler(List_MouseLeftButtonUp);
            this.BindingValidationError += new EventHandler<ValidationErrorEventArgs>(FavoriteView_BindingValidationError);
            // Binding the page to the manager lets the XAML bindings resolve against its
            // properties.
            this.DataContext = mylistManager;
            (this.ApplicationBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_DELETE;
            // Uppercases whatever caption the XAML gave the page title.
            favoritePageText.Text = favoritePageText.Text.ToUpper();
            checkedList = new List<Int32>();
        }

        /// <summary>
        /// Binding validation errors raised within the page reach this handler and are ignored.
        /// </summary>
        private void FavoriteView_BindingValidationError(object sender, ValidationErrorEventArgs e)
        {
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            try
            {
                // Saved into page State so OnNavigatedTo can reopen the same tab; any failure
                // while saving is swallowed, and the tab then falls back to 0.
                this.State["PivotIndex"] = this.pivotControl1.SelectedIndex;
            }
            catch (Exception)
            {
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);        // call to base class

            //== load successed myLists ==//
            mylistManager.SortByDate();

            // Defaults to tab 0 when nothing was saved, as on a first visit; the cast below
            // expects a boxed Int32, which is what OnNavigatedFrom stores.
            object pivotIndexObj = 0;
            try
            {
                if (!this.State.TryGetValue("PivotIndex", out pivotIndexObj))
                {
                    pivotIndexObj = 0;
                }
            }
            catch (Exception)
            {
            }
            this.pivotControl1.SelectedIndex = (Int32)pivotIndexObj;

            // Rebinding after the sort makes both lists show the current order and content.
            updateList();
        }

        void updateList()
        {
            // 1. Reload data context if any item deselected from database
            this.allList.ItemsSource = null;
            // Each ItemsSource is cleared before it is reassigned, so the ListBox rebinds even
            // when the manager hands back the same collection instance as before.
            this.favoriteList.ItemsSource = null;

            this.allList.ItemsSource = mylistManager.MyListItems;
            this.favoriteList.ItemsSource = mylistManager.FilterByFavorite();

            //2. Reset Empty String's visibility
            this.emptyHistoryString.Visibility = (this.allList.Items.Count == 0) ? Visibility.Visible : Visibility.Collapsed;

            // Each caption is visible only when its own list is empty; for example, three items
            // and no favorites give a collapsed emptyHistoryString and a visible
            // emptyFavoritesString.
            this.emptyFavoritesString.Visibility = (this.favoriteList.Items.Count == 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        //== Event Hander ==//
        void List_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem gives null when nothing is selected or the item is not a MyListItem,
            // and the tap then does nothing.
            selectedMyListItem = (sender as ListBox).SelectedItem as MyListItem;

            if (selectedMyListItem != null)
            {
                // Streets open DetailStreetPage with nb fixed at 0. Book, movie, music and product
                // items share DetailBookPage, and any other type is ignored.
                if (selectedMyListItem.ObjectType == ObjectType.STREET)
                {
                    try
                    {
                        // Navigation is queued on the dispatcher rather than done inside the mouse
                        // handler; the try covers only the queuing, not the navigation that runs
                        // later.
                        Dispatcher.BeginInvoke(() =>
                        {
                            Uri toNavigate = new Uri(String.Format("/Views/DetailStreetPage.xaml?sel={0}&nb={1}", selectedMyListItem.MyListId, 0), UriKind.Relative);
                            NavigationService.Navigate(toNavigate);
                        });
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine(exc.Message);
                    }
                }
                else if (selectedMyListItem.ObjectType == ObjectType.BOOK ||
                    selectedMyListItem.ObjectType == ObjectType.MOVIE ||
                    selectedMyListItem.ObjectType == ObjectType.MUSIC ||
                    selectedMyListItem.ObjectType == ObjectType.PRODUCT)
                {
                    try
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            Uri toNavigate = new Uri(String.Format("/Views/DetailBookPage.xaml?sel={0}", selectedMyListItem.MyListId), UriKind.Relative);
                            NavigationService.Navigate(toNavigate);
                        });
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine(exc.Message);
                    }
                }
            }
        }

        void deleteButtonClick(object sender, EventArgs e)
        {
            Debug.WriteLine("Mylist : Delete button clicked. Remove " + checkedList.ToString());

            if (checkedList.Count == 0)
            {
                Debug.WriteLine("No list to delete ");
                return;
            }

            // On tab 0 the checked ids are only unmarked as favorites; on any other tab they are
            // removed from the manager.
            if (this.pivotControl1.SelectedIndex == 0)
            {
                foreach (Int32 id in checkedList)
                {
                    mylistManager.DeselectFavorites(id);
                }
            }
            else
            {
                foreach (Int32 id in checkedList)
                {
                    mylistManager.RemoveMyListItem(id);
                }
            }

            // Rebinding drops the affected rows and updates the empty captions; clearing
            // afterwards ensures the same ids are not acted on again.
            updateList();       // Reload

            checkedList.Clear();
        }

        private void CheckItem_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox is expected to sit directly in a StackPanel whose DataContext is the
            // row's MyListItem, which supplies the id.
            MyListItem item = ((sender as CheckBox).Parent as StackPanel).DataContext as MyListItem;

            int selectedIndex = this.pivotControl1.SelectedIndex;
            // Zeroes the left margin of favoriteList when tab 0 is selected, or of allList when
            // tab 1 is, and keeps the other sides of the margin unchanged.
            if (selectedIndex == 0)
            {
                Thickness margin = this.favoriteList.Margin;
                margin.Left = 0;
                this.favoriteList.Margin = margin;
            }
            else if (selectedIndex == 1)
            {
                Thickness margin = this.allList.Margin;
                margin.Left = 0;
                this.allList.Margin = margin;
            }

            checkedList.Add(item.MyListId);
        }

        private void CheckItem_Unchecked(object sender, RoutedEventArgs e)
        {
            MyListItem item = ((sender as CheckBox).Parent as StackPanel).DataContext as MyListItem;
            // List.Remove drops only the first matching id and does nothing when the id is absent.
            checkedList.Remove(item.MyListId);
        }
    }
}
