/*
 * Toolbar control that re-raises its button clicks as its own events and shows the selected
 * category's icon on the category button. It also builds a search query from that category's terms
 * and chooses which buttons are visible for the current object type. Init must run after
 * construction: it fetches the shared CategoryManager, wires the click handlers and records the
 * current category as the baseline for updateSelectedCategory. StartOpenAnimation and
 * StartCloseAnimation play XAML storyboards and keep isCategorySelectionMode in step with them.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Resources;
using ScanSearchWP7.Utils;
using ScanSearchWP7.Sensors;

namespace ScanSearchWP7.Views
{
    public partial class OptionsToolbar : UserControl
    {
        public event EventHandler MyListButtonClicked;
        public event EventHandler SettingButtonClicked;
        public event EventHandler SearchButtonClicked;
        public event EventHandler CategorySelectionButtonClicked;

        public CategoryInfoItem CurrentCategoryInfo
        {
            get
            {
                // get CategoryInfoItem instance from CategoryManager.
                if (sharedCategoryManager == null)
                {
                    // Fetched on first use if Init has not yet stored the manager.
                    sharedCategoryManager = CategoryManager.sharedCategoryManager();
                }

                return sharedCategoryManager.selectedCategory;
            }
        }

        public string CurrentPOIQuery
        {
            get
            {
                // Unlike CurrentCategoryInfo, this getter does not fetch the manager, so Init or
                // CurrentCategoryInfo must have run first.
                CategoryInfoItem category_info = sharedCategoryManager.selectedCategory;
                // concat all query string in category_info with "OR".
                if (category_info != null)
                {
                    StringBuilder sb = new StringBuilder();
                    // last one is trimmed with out "OR"
                    int i = 0;
                    // Every term but the last gets a trailing " OR ": Query {"cafe","bar","pub"}
                    // becomes "cafe OR bar OR pub". A single term skips the loop, so i stays 0 and
                    // the result is just that term. At least one term is required, since Query[i]
                    // is read after the loop.
                    for (; i < category_info.Query.Length - 1; i++)
                    {
                        sb.AppendFormat("{0} OR ", category_info.Query[i]);
                    }
                    sb.Append(category_info.Query[i]);
                    return sb.ToString();
                }
                return null;
            }
        }
        private CategoryInfoItem oldCategoryInfoItem;
        private CategoryManager sharedCategoryManager;

        public OptionsToolbar()
        {
            InitializeComponent();
            // Starts closed, matching the state StartCloseAnimation leaves.
            isCategorySelectionMode = false;
        }

        public void Init()
        {
            sharedCategoryManager = CategoryManager.sharedCategoryManager();

            this.categorySelectButton.Click += categorySelectButton_Click;
            this.myListButton.Click += myListButton_Click;
            this.settingButton.Click += settingButton_Click;
            this.searchButton.Click += searchButton_Click;
            // The barcode button shares the search handler, so both buttons raise
            // SearchButtonClicked with this toolbar as sender.
            this.barcodeSearchButton.Click += searchButton_Click;
            oldCategoryInfoItem = CurrentCategoryInfo;
        }

        void searchButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchButtonClicked != null)
            {
                SearchButtonClicked(this, e);
            }
        }

        void sharedCategoryManager_CategorySettingChanged(object sender, EventArgs e)
        {
        }

        void settingButton_Click(object sender, RoutedEventArgs e)
        {
            if (SettingButtonClicked != null)
            {
                SettingButtonClicked(this, e);
            }
        }

        void myListButton_Click(object sender, RoutedEventArgs e)
        {
            if (MyListButtonClicked != null)
            {
                MyListButtonClicked(this, e);
            }
        }

        void categorySelectButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other events, this one is raised with a null sender and null arguments.
            if (CategorySelectionButtonClicked != null)
                CategorySelectionButtonClicked(null, null);
        }

        /// <summary>
        /// Rebuilds the category button's icon only when selected differs from the last category
        /// shown, and returns whether it did. In that case selected must be non-null, because its
        /// SelectedIconPath is read.
        /// </summary>
        public bool updateSelectedCategory(CategoryInfoItem selected)
        {
            if (oldCategoryInfoItem != selected)
            {
                // change icon of current category.
                ImageSourceConverter converter = new ImageSourceConverter();
                Image icon = new Image();
                icon.Stretch = Stretch.None;
                icon.Source = (ImageSource)converter.ConvertFromString(selected.SelectedIconPath);
                this.categorySelectButton.Content = icon;
                oldCategoryInfoItem = selected;
                return true;
            }
            return false;
        }

        public bool isCategorySelectionMode { get; set; }

        public void StartOpenAnimation()
        {
            // The storyboard is looked up by key in the control's resources. The flag is set as
            // soon as the animation begins, not when it finishes.
            Storyboard OpenAnimation = this.Resources["OpenAnimation"] as Storyboard;
            OpenAnimation.Begin();
            isCategorySelectionMode = true;
        }

        internal void StartCloseAnimation()
        {
            Storyboard CloseAnimation = this.Resources["CloseAnimation"] as Storyboard;
            CloseAnimation.Begin();
            isCategorySelectionMode = false;
        }

        /// <summary>
        /// Visibility rules: STREET in sky view hides all four buttons, and STREET in any other
        /// view shows category, search and my-list. PRODUCT shows barcode search and my-list, and
        /// every other type shows only my-list. The barcode button is visible only for PRODUCT.
        /// </summary>
        internal void ChangeObjectView(ObjectType objectType)
        {
            if (objectType == ObjectType.STREET)
            {
                if ( SensorManager.sharedSensorManager.CurrentViewMode  == ViewMode.VIEW_SKY)
                {
                    this.categorySelectButton.Visibility = Visibility.Collapsed;
                    this.myListButton.Visibility = Visibility.Collapsed;
                    this.searchButton.Visibility = Visibility.Collapsed;
                    this.barcodeSearchButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.categorySelectButton.Visibility = Visibility.Visible;
                    this.searchButton.Visibility = Visibility.Visible;
                    this.myListButton.Visibility = Visibility.Visible;
                    this.barcodeSearchButton.Visibility = Visibility.Collapsed;
                }
            }
            else if (objectType == ObjectType.PRODUCT)
            {
                this.categorySelectButton.Visibility = Visibility.Collapsed;
                this.searchButton.Visibility = Visibility.Collapsed;
                this.barcodeSearchButton.Visibility = Visibility.Visible;
                this.myListButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.categorySelectButton.Visibility = Visibility.Collapsed;
                this.searchButton.Visibility = Visibility.Collapsed;
                this.myListButton.Visibility = Visibility.Visible;
                this.barcodeSearchButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
