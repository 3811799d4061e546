/*
 * Shows the queued categories from the shared category manager as a tappable list and slides
 * itself in and out according to the main page's landscape orientation. LoadCategoryItems builds
 * one button per queued item and keeps the item in the button's Tag, and updateCategoryList later
 * only swaps the icons on those same buttons. A tap marks the new item selected, clears the old
 * one, refreshes the icons, plays a short pulse and then closes. The close storyboard's completion
 * raises CategorySelectionControlClosed. mainPage has to be set before either slide animation is
 * started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ScanSearchWP7.DataModel;
using Microsoft.Phone.Controls;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Views
{
    public partial class CategorySelectionControl : UserControl
    {
        public MainPage mainPage;

        public event EventHandler CategorySelectionControlClosed;

        private CategoryManager sharedCategoryManager;

        public CategorySelectionControl()
        {
            // Required to initialize variables
            this.InitializeComponent();

            // The list is built here, after InitializeComponent, because categoryList and the
            // style resources exist only once the XAML has been loaded.
            this.LoadCategoryItems();

            this.Loaded += new RoutedEventHandler(CategorySelectionControl_Loaded);

            this.clickableCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(clickableCanvas_MouseLeftButtonUp);

            this.LayoutRoot.MouseLeftButtonUp += new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonUp);
        }

        /// <summary>
        /// Marking the tap handled stops it from routing on to elements further up the tree.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Tapping this canvas dismisses the control with the same close animation that a selection
        /// uses.
        /// </summary>
        private void clickableCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            StartCloseAnimation();
        }

        void CategorySelectionControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private CategoryInfoItem _selectedItem;
        /// <summary>
        /// Read-only. It is set while the list is built or refreshed, and it is null when no queued
        /// item has IsSelected.
        /// </summary>
        public CategoryInfoItem SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
        }

        /// <summary>
        /// Rebuilds the buttons from scratch, and the shared manager is fetched only on the first
        /// call. Items that are not queued get no button. When several queued items are selected,
        /// the last one in manager order becomes _selectedItem.
        /// </summary>
        private void LoadCategoryItems()
        {
            if (this.sharedCategoryManager == null)
            {
                this.sharedCategoryManager = ScanSearchWP7.DataModel.CategoryManager.sharedCategoryManager();
            }

            ImageSourceConverter converter = new ImageSourceConverter();

            this.categoryList.Children.Clear();
            this._selectedItem = null;

            for (int i = 0; i < this.sharedCategoryManager.Items.Count; i++)
            {
                CategoryInfoItem item = this.sharedCategoryManager.Items[i];

                if (!item.IsQueued)
                {
                    continue;
                }

                // The icon goes in first and the title second, and updateCategoryList depends on
                // that order when it reads Children[0] as the Image.
                Image imgIcon = new Image();
                if (item.IsSelected)
                {
                    imgIcon.Source = (ImageSource)converter.ConvertFromString(item.SelectedIconPath);
                    this._selectedItem = item;
                }
                else
                {
                    imgIcon.Source = (ImageSource)converter.ConvertFromString(item.DefaultIconPath);
                }
                imgIcon.Style = this.Resources["CategoryImage"] as Style;

                TextBlock txtTitle = new TextBlock();
                // The display name gets trailing spaces added before it is shown.
                txtTitle.Text = item.DisplayName + "                  ";
                txtTitle.Style = this.Resources["CategoryText"] as Style;

                Button button = new Button();
                button.Style = this.Resources["CategoryItemButton"] as Style;

                StackPanel contnetPanel = new StackPanel();
                contnetPanel.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
                contnetPanel.SetValue(StackPanel.HeightProperty, 65.0);
                contnetPanel.SetValue(StackPanel.WidthProperty, 480.0);

                contnetPanel.Children.Add(imgIcon);
                contnetPanel.Children.Add(txtTitle);
                button.Content = contnetPanel;
                // The Tag is how the click and refresh handlers get from a button back to its
                // category item.
                button.Tag = item;
                button.Click += new RoutedEventHandler(categoryItemButton_Click);
                this.categoryList.Children.Add(button);
            }
        }

        /// <summary>
        /// Updates the icons in place without rebuilding the buttons. Clearing _selectedItem first
        /// means that afterwards it holds the last selected queued item, or null.
        /// </summary>
        private void updateCategoryList()
        {
            ImageSourceConverter converter = new ImageSourceConverter();

            this._selectedItem = null;
            for (int i = 0; i < this.categoryList.Children.Count; i++)
            {

                Button button = this.categoryList.Children[i] as Button;
                StackPanel stackPanel = button.Content as StackPanel;
                Image imgIcon = stackPanel.Children[0] as Image;


                CategoryInfoItem item = button.Tag as CategoryInfoItem;
                // If an item's IsQueued has turned false since the list was built, its button is
                // skipped and keeps the icon it already had.
                if (!item.IsQueued)
                {
                    continue;
                }

                if (item.IsSelected)
                {
                    imgIcon.Source = (ImageSource)converter.ConvertFromString(item.SelectedIconPath);
                    this._selectedItem = item;
                }
                else
                {
                    imgIcon.Source = (ImageSource)converter.ConvertFromString(item.DefaultIconPath);
                }
                imgIcon.Style = this.Resources["CategoryImage"] as Style;
            }
        }

        private void categoryItemButton_Click(object sender, RoutedEventArgs e)
        {
            Button senderButton = sender as Button;
            CategoryInfoItem selectedItem = senderButton.Tag as CategoryInfoItem;
            // The new item is marked first, then the previous one, if any, is cleared. Tapping
            // the item that is already selected skips the refresh.
            selectedItem.IsSelected = true;

            if (this._selectedItem != selectedItem)
            {
                if (this._selectedItem != null)
                    this._selectedItem.IsSelected = false;
                this.updateCategoryList();
            }

            // This runs even when the tapped item was already selected, so every tap pulses the
            // button and then closes the control.
            StartSelectedAnimation(senderButton);
        }

        private object _manipulationStartedObject;
        /// <summary>
        /// The sender is remembered so that the completion handler acts only when the gesture ends
        /// on the same element it started on.
        /// </summary>
        private void item_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            this._manipulationStartedObject = sender;
        }

        private void item_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {

            if (this._manipulationStartedObject == sender)
            {
                ManipulationDelta delta = e.TotalManipulation;

                // Movement under 4 units on both axes counts as a tap. For example, a drag of (3,
                // 2) selects the item, while (5, 0) is ignored.
                if (Math.Abs(delta.Translation.X) < 4.0  && Math.Abs(delta.Translation.Y) < 4.0)
                {
                    // The sender is expected to be a StackPanel whose Tag holds a
                    // CategoryInfoItem.
                    StackPanel senderSP = sender as StackPanel;
                    CategoryInfoItem selectedItem = senderSP.Tag as CategoryInfoItem;
                    selectedItem.IsSelected = true;

                    if (this._selectedItem != null &&
                        this._selectedItem != selectedItem)
                    {
                        this._selectedItem.IsSelected = false;
                        // Unlike the button path, a change here rebuilds the whole list through
                        // LoadCategoryItems.
                        this.LoadCategoryItems();
                    }

                    this.StartCloseAnimation();
                    e.Handled = true;

                }
            }
        }


        private void item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }


        #region Animation

        private void closeAnimation_Completed(object sender, EventArgs e)
        {
            if (this.CategorySelectionControlClosed != null)
            {
                // Both the sender and the arguments are passed as null, so subscribers cannot rely
                // on either.
                this.CategorySelectionControlClosed(null, null);
            }
        }

        // 슬라이드 Event Dispatcher
        public void StartOpenAnimation()
        {
            // LandscapeLeft uses the OpenAnimation resource and LandscapeRight uses
            // OpenLeftAnimation. In any other orientation nothing is played.
            if (mainPage.Orientation == PageOrientation.LandscapeLeft)
            {
                Storyboard storyboard = this.Resources["OpenAnimation"] as Storyboard;
                storyboard.Begin();
            }
            else if (mainPage.Orientation == PageOrientation.LandscapeRight)
            {
                this.OpenLeftAnimation.Begin();
            }
        }

        public void StartCloseAnimation()
        {
            if (mainPage.Orientation == PageOrientation.LandscapeLeft)
            {
                Storyboard storyboard = this.Resources["CloseAnimation"] as Storyboard;
                // Removing the handler before adding it keeps repeated closes from stacking
                // handlers and raising Closed more than once per run.
                storyboard.Completed -= new EventHandler(closeAnimation_Completed);
                storyboard.Completed += new EventHandler(closeAnimation_Completed);

                storyboard.Begin();
            }
            else if (mainPage.Orientation == PageOrientation.LandscapeRight)
            {
                this.CloseLeftAnimation.Completed -= new EventHandler(closeAnimation_Completed);
                this.CloseLeftAnimation.Completed += new EventHandler(closeAnimation_Completed);
                this.CloseLeftAnimation.Begin();
            }
        }

        /// <summary>
        /// Shrinks the button to 0.9 scale over 0.2 s, and AutoReverse brings it back to 1.0, so
        /// the pulse lasts 0.4 s in total before the close animation starts.
        /// </summary>
        public void StartSelectedAnimation(Button selected_item)
        {
            TimeSpan pulseLength = TimeSpan.FromSeconds(0.2);
            Duration pulseDuration = new Duration(pulseLength);

            DoubleAnimation animationX = new DoubleAnimation();

            DoubleAnimation animationY = new DoubleAnimation();

            //// First animation
            animationX.Duration = pulseDuration;


            //// Second animation
            animationY.Duration = pulseDuration;

            Storyboard myStoryboard = new Storyboard();

            myStoryboard.AutoReverse = true;
            myStoryboard.Duration = pulseDuration;

            ScaleTransform scaleTransform = new ScaleTransform();
            // A fresh ScaleTransform replaces the button's RenderTransform on each call, so the
            // pulse always starts from scale 1.0.
            selected_item.RenderTransform = scaleTransform;

            Storyboard.SetTarget(animationX, scaleTransform);
            Storyboard.SetTarget(animationY, scaleTransform);
            Storyboard.SetTargetProperty(animationX, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(animationY, new PropertyPath(ScaleTransform.ScaleYProperty));
            animationX.From = 1.0;
            animationX.To = 0.9;
            animationY.From = 1.0;
            animationY.To = 0.9;

            myStoryboard.Children.Add(animationX);
            myStoryboard.Children.Add(animationY);

            myStoryboard.Completed += (System.Object obj, EventArgs ea) =>
            {
                StartCloseAnimation();
            };

            myStoryboard.Begin();
        }

        #endregion
    }
}
