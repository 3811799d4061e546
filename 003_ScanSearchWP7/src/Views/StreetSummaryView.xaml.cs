using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// The summary of a tapped cluster, shared in form by the front and land views: the list of its
    /// places and a card with the selected one. Picking a place in the list or flicking the card
    /// selects it (SelectionChanged); tapping the card asks for its detail (Tap). Closed is raised
    /// once the close animation is over.
    /// </summary>
    public partial class StreetSummaryView : UserControl
    {
        /// <summary>
        /// A flick of at least this many pixels across the card moves to the next or previous place.
        /// </summary>
        const double FlickDistance = 50.0;

        public event EventHandler Tap;
        public event EventHandler Closed;
        public event EventHandler SelectionChanged;

        /// <summary>
        /// The panel this view was added to, null while it is not in one. The hosting view sets it.
        /// </summary>
        public UIElement ParentElement { get; set; }

        public POIItem selectedPOIItem;
        public bool IsVisible;

        private ClusterControl _cluster;

        public StreetSummaryView()
        {
            InitializeComponent();

            this.poiList.SelectionChanged += new SelectionChangedEventHandler(poiList_SelectionChanged);
            this.summaryCard.MouseLeftButtonUp += new MouseButtonEventHandler(summaryCard_MouseLeftButtonUp);
            this.summaryCard.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(summaryCard_ManipulationCompleted);
            this.CloseAnimation.Completed += new EventHandler(CloseAnimation_Completed);
        }

        /// <summary>
        /// Setting a cluster lists its places, nearest first, and selects the first.
        /// </summary>
        public ClusterControl Cluster
        {
            get { return _cluster; }
            set
            {
                _cluster = value;
                this.poiList.ItemsSource = null;
                if (_cluster == null)
                    return;
                this.poiList.ItemsSource = _cluster.Items;
                SetSelectedIndex(0);
            }
        }

        public void SetSelectedIndex(int index)
        {
            if (_cluster == null || index < 0 || index >= _cluster.Items.Count)
                return;
            this.poiList.SelectedIndex = index;
            // Also shown when the index was already selected, as the list raises nothing then.
            ShowSelected(index);
        }

        void poiList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.poiList.SelectedIndex >= 0)
                ShowSelected(this.poiList.SelectedIndex);
        }

        void ShowSelected(int index)
        {
            POIItem poi = _cluster.Items[index];
            bool changed = (poi != selectedPOIItem);
            selectedPOIItem = poi;

            this.indexText.Text = String.Format("{0}/{1}", index + 1, _cluster.Items.Count);
            this.titleText.Text = poi.Title;
            this.addressText.Text = poi.Address;
            this.telephoneText.Text = poi.Telephone;
            this.distanceText.Text = AppConfigManager.sharedAppConfigManager.getDistanceString(poi.drawingRadius);

            if (changed && SelectionChanged != null)
                SelectionChanged(this, null);
        }

        void summaryCard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (selectedPOIItem != null && Tap != null)
                Tap(this, e);
        }

        void summaryCard_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (_cluster == null)
                return;
            double dx = e.TotalManipulation.Translation.X;
            int index = this.poiList.SelectedIndex;
            // A flick to the left shows the next place, to the right the previous one.
            if (dx <= -FlickDistance && index < _cluster.Items.Count - 1)
                SetSelectedIndex(index + 1);
            else if (dx >= FlickDistance && index > 0)
                SetSelectedIndex(index - 1);
            else
                return;
            e.Handled = true;
        }

        public void StartOpenAnimation()
        {
            this.IsVisible = true;
            this.Visibility = Visibility.Visible;
            this.CloseAnimation.Stop();
            this.OpenAnimation.Begin();
        }

        /// <summary>
        /// Does nothing while closed, so a close asked for by both views after one of them closed
        /// does not raise Closed again.
        /// </summary>
        public void StartCloseAnimation()
        {
            if (!this.IsVisible)
                return;
            this.IsVisible = false;
            this.OpenAnimation.Stop();
            this.CloseAnimation.Begin();
        }

        void CloseAnimation_Completed(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            if (Closed != null)
                Closed(this, e);
        }
    }
}
