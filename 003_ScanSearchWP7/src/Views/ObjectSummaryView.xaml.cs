/*
 * Shows a search result summary as a pop-up control placed over a host element. StartOpenAnimation
 * shows it in a "Searching.." state with the result area hidden. Setting MatchingResult then fills
 * the title, subtitles and thumbnail, shows a not-found text, or shows a message box when the
 * result is null. Taps on the texts or the result grid raise Tap, while a tap elsewhere on the
 * root starts the close animation. When that animation completes, the control detaches itself from
 * a Canvas parent and raises SummaryClosed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    public partial class ObjectSummaryView : UserControl
    {
        /// <summary>
        /// Set true on open and false as soon as closing starts, before the close animation
        /// finishes.
        /// </summary>
        public bool IsVisible;
        public event EventHandler Tap;
        public event EventHandler SummaryClosed;
        private MatchingResultItem _matchingResult;
        /// <summary>
        /// Set by the host; when it is a Canvas, the control removes itself from it after closing
        /// and clears this reference.
        /// </summary>
        public UIElement ParentElement { get; set; }
        public ObjectSummaryView()
        {
            InitializeComponent();
            this.titleText.MouseLeftButtonUp += new MouseButtonEventHandler(titleText_MouseLeftButtonUp);
            this.subTitle1Text.MouseLeftButtonUp += new MouseButtonEventHandler(titleText_MouseLeftButtonUp);
            this.subTitle2Text.MouseLeftButtonUp += new MouseButtonEventHandler(titleText_MouseLeftButtonUp);
            this.subTitle3Text.MouseLeftButtonUp += new MouseButtonEventHandler(titleText_MouseLeftButtonUp);

            this.resultGrid.MouseLeftButtonUp += new MouseButtonEventHandler(resultGrid_MouseLeftButtonUp);
            this.LayoutRoot.MouseLeftButtonUp += new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonUp);
        }

        void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the tap handled keeps it from bubbling on to handlers further up the tree.
            e.Handled = true;
            StartCloseAnimation();
        }

        void titleText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Handled stops the routed event here, so a tap on the content does not also bubble up
            // to ancestor handlers; Tap is raised only when something has subscribed.
            e.Handled = true;
            if (Tap != null)
                Tap(this, e);
        }

        void resultGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (Tap != null)
                Tap(this, e);
        }

        public MatchingResultItem MatchingResult
        {
            get { return _matchingResult; }
            set
            {
                _matchingResult = value;

                // A null Title marks a lookup with no match, so the not-found texts replace the
                // item data.
                if (_matchingResult != null)
                {
                    if (_matchingResult.Title != null)
                    {
                        this.titleText.Text = _matchingResult.Title;
                        this.resultGrid.Visibility = Visibility.Visible;
                        this.subTitle1Text.Text = _matchingResult.SubTitle1;
                        this.subTitle2Text.Text = _matchingResult.SubTitle2;
                        this.subTitle3Text.Text = _matchingResult.SubTitle3;

                        ImageSourceConverter isc = new ImageSourceConverter();
                        // ConvertFromString builds an ImageSource from the ImageURL text.
                        this.imageThumb.Source = (ImageSource)isc.ConvertFromString(_matchingResult.ImageURL);

                        // For books, the third subtitle set just above is overwritten with the
                        // price.
                        if (_matchingResult.objectType == ObjectType.BOOK)
                        {
                            this.subTitle3Text.Text = _matchingResult.Price;
                        }
                    }
                    else
                    {
                        titleText.Text = ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_NO3_ATT_NORMAL;
                        resultGrid.Visibility = Visibility.Visible;
                        subTitle1Text.Text = "This item is not in our database. Please try other items.";
                        subTitle2Text.Text = "";
                        subTitle3Text.Text = "";
                        imageThumb.Source = null;
                    }
                }
                else
                {
                    // A null result only shows a message box and leaves the panel's texts as they
                    // were.
                    MessageBox.Show(ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_NO2_ATT_NORMAL);
                }
            }
        }

        internal void StartOpenAnimation(string search_string)
        {
            this.IsVisible = true;
            // The result grid stays collapsed until MatchingResult fills it. For example, "abc"
            // gives the title "Searching..[abc]", while a null or empty string gives
            // "Searching..".
            this.resultGrid.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(search_string))
            {
                this.titleText.Text = "Searching..";
            }
            else
            {
                this.titleText.Text = string.Format("Searching..[{0}]", search_string);
            }
            Storyboard stb = this.Resources["OpenAnimation"] as Storyboard;
            stb.Begin();
        }

        internal void StartCloseAnimation()
        {
            // Queued on the dispatcher, so closing runs after the current input event has
            // finished.
            this.Dispatcher.BeginInvoke(() =>
            {
                this.IsVisible = false;
                Storyboard stb = this.Resources["CloseAnimation"] as Storyboard;
                // Removing before adding keeps a single Completed subscription even when the panel
                // is closed repeatedly, so the completion logic runs once per close.
                stb.Completed -= new EventHandler(closeAnimation_Completed);
                stb.Completed += new EventHandler(closeAnimation_Completed);
                stb.Begin();
            });
        }

        void closeAnimation_Completed(object sender, EventArgs e)
        {
            // Only a Canvas parent is detached; any other ParentElement stays in place and stays
            // referenced.
            if (this.ParentElement != null && this.ParentElement is Canvas)
            {
                (this.ParentElement as Canvas).Children.Remove(this);
                this.ParentElement = null;
            }
            // SummaryClosed fires after the detach, whether or not the control had a parent.
            if (SummaryClosed != null)
                SummaryClosed(this, e);

        }
    }
}
