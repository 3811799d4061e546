using System;
using System.Windows;
using System.Windows.Controls;

using ScanSearchWP7.DataModel;
using ScanSearchWP7.Resources;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// The Book, Movie, Music and Product modes over the camera picture: a guide for the mode, the
    /// shutter button, and the summary of the last scan. In Product mode it tells the main page
    /// when barcode scanning may run (BarcodeCanStart: nothing is shown) and when it must stop
    /// (BarcodeCanStop: a summary is open). The main page calls ShowSearchingView,
    /// UpdateMatchingResult and IsSummaryViewVisible from its worker threads.
    /// </summary>
    public partial class ObjectView : UserControl
    {
        public event EventHandler SummaryTapped;
        public event EventHandler BarcodeCanStart;
        public event EventHandler BarcodeCanStop;

        private ObjectSummaryView summaryView;
        private ObjectType currentObjectType = ObjectType.BOOK;
        private MatchingResultItem _matchingResult;
        /// <summary>
        /// Set while another panel (settings) covers the view; the guide and barcode scanning
        /// then stay off until ShowGuide.
        /// </summary>
        private bool isGuideDisabled = false;

        public ObjectView()
        {
            InitializeComponent();
        }

        public MatchingResultItem MatchingResult
        {
            get { return _matchingResult; }
        }

        /// <summary>
        /// Shows the guide of the mode, with the shutter button for the cover modes only, and
        /// starts barcode scanning in Product mode.
        /// </summary>
        public void ChangeObjectView(ObjectType objectType)
        {
            currentObjectType = objectType;
            disableSummaryView();

            switch (objectType)
            {
                case ObjectType.BOOK:
                    guideTitleText.Text = Strings.STR_CONTENTS_CAMERA_BOOK_ATT_NORMAL;
                    guideText.Text = Strings.STR_CONTENTS_CAMERA_TOUCH1_ATT_NORMAL;
                    break;
                case ObjectType.MOVIE:
                    guideTitleText.Text = Strings.STR_CONTENTS_CAMERA_MOVIECLIP_ATT_NORMAL;
                    guideText.Text = Strings.STR_CONTENTS_CAMERA_TOUCH2_ATT_NORMAL;
                    break;
                case ObjectType.MUSIC:
                    guideTitleText.Text = Strings.STR_CONTENTS_CAMERA_MUSIC_ATT_NORMAL;
                    guideText.Text = Strings.STR_CONTENTS_CAMERA_TOUCH3_ATT_NORMAL;
                    break;
                case ObjectType.PRODUCT:
                    guideTitleText.Text = Strings.STR_CONTENTS_CAMERA_PRODUCT_ATT_NORMAL;
                    guideText.Text = "";
                    break;
            }
            buttonTakePicture.Visibility = (objectType == ObjectType.PRODUCT) ? Visibility.Collapsed : Visibility.Visible;
            ShowGuide();

            if (objectType == ObjectType.PRODUCT && BarcodeCanStart != null)
                BarcodeCanStart(this, null);
        }

        /// <summary>
        /// Opens the summary with "Searching.." (and the barcode, if one was read) while the
        /// lookup runs.
        /// </summary>
        public void ShowSearchingView(string search_string)
        {
            Dispatcher.BeginInvoke(() =>
            {
                HideGuide();
                AttachSummaryView();
                summaryView.StartOpenAnimation(search_string);
                if (currentObjectType == ObjectType.PRODUCT && BarcodeCanStop != null)
                    BarcodeCanStop(this, null);
            });
        }

        /// <summary>
        /// Shows a result in the summary. A found item is added to the list (history) first, so
        /// that it has the list id its detail page is opened with. A null result (no answer from
        /// the server) makes the summary show the network message.
        /// </summary>
        public void UpdateMatchingResult(MatchingResultItem matchingResult)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (matchingResult != null && matchingResult.Title != null)
                    MyListManager.sharedMyListManager.AddObjectDataToMyList(matchingResult);
                _matchingResult = matchingResult;

                HideGuide();
                AttachSummaryView();
                if (!summaryView.IsVisible)
                    summaryView.StartOpenAnimation(null);
                summaryView.MatchingResult = matchingResult;
            });
        }

        public void disableSummaryView()
        {
            if (summaryView != null && summaryView.IsVisible)
                summaryView.StartCloseAnimation();
        }

        public bool IsSummaryViewVisible()
        {
            return summaryView != null && summaryView.IsVisible;
        }

        public void ShowGuide()
        {
            isGuideDisabled = false;
            if (!IsSummaryViewVisible())
                guidePanel.Visibility = Visibility.Visible;
        }

        public void HideGuide()
        {
            guidePanel.Visibility = Visibility.Collapsed;
        }

        public void DisableGuide()
        {
            isGuideDisabled = true;
            HideGuide();
        }

        /// <summary>
        /// True when Back closed the summary.
        /// </summary>
        public bool HandleBackKeyPress()
        {
            if (IsSummaryViewVisible())
            {
                summaryView.StartCloseAnimation();
                return true;
            }
            return false;
        }

        void AttachSummaryView()
        {
            if (summaryView == null)
            {
                summaryView = new ObjectSummaryView();
                summaryView.Tap += new EventHandler(summaryView_Tap);
                summaryView.SummaryClosed += new EventHandler(summaryView_SummaryClosed);
            }
            // The summary takes itself out of its canvas when it closes.
            if (summaryView.ParentElement == null)
            {
                summaryContainer.Children.Add(summaryView);
                summaryView.ParentElement = summaryContainer;
            }
        }

        void summaryView_Tap(object sender, EventArgs e)
        {
            // Only a found item has a detail page.
            if (_matchingResult != null && _matchingResult.Title != null && SummaryTapped != null)
                SummaryTapped(this, e);
        }

        /// <summary>
        /// With the summary gone the mode is idle again: the guide comes back and, in Product
        /// mode, barcode scanning restarts, unless settings covers the view.
        /// </summary>
        void summaryView_SummaryClosed(object sender, EventArgs e)
        {
            if (isGuideDisabled)
                return;
            ShowGuide();
            if (currentObjectType == ObjectType.PRODUCT && BarcodeCanStart != null)
                BarcodeCanStart(this, null);
        }
    }
}
