using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ScanSearchWP7.DataModel;
using ScanSearchWP7.Sensors;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// The street view over the camera picture: each cluster of places stands where its bearing
    /// meets the camera's field of view, and nearer clusters are drawn larger and lower. The
    /// summary of a tapped cluster works as in the land view.
    /// </summary>
    public partial class FrontView : UserControl
    {
        /// <summary>
        /// Horizontal field of view of the camera in landscape, in degrees, across the 800 px
        /// screen. Clusters further aside than half of it are hidden.
        /// </summary>
        const double CameraFieldOfView = 60.0;
        const double ScreenWidth = 800.0;
        /// <summary>
        /// Top of a cluster at the range's edge and of one at the user; nearer ones sit lower.
        /// </summary>
        const double FarTop = 60.0;
        const double NearTop = 220.0;
        /// <summary>
        /// Scale of a cluster at the range's edge; one at the user is drawn at 1.
        /// </summary>
        const double FarScale = 0.5;
        /// <summary>
        /// Width of a cluster's icon at scale 1, used to centre it on its bearing.
        /// </summary>
        const double ClusterWidth = 120.0;

        public delegate void SummaryTapEvent(object sender, POIItem poi);
        public event SummaryTapEvent SummaryTapped;
        public event EventHandler SummaryWillOpen;
        public event EventHandler SummaryDidClose;

        List<FrontClusterControl> clusters = new List<FrontClusterControl>();
        StreetSummaryView streetSummaryView;
        MainPage mainPage;
        int maxRange = 1;
        bool isEventEnabled = false;
        double _previousHeading = 361;

        public FrontView(MainPage main_page)
        {
            InitializeComponent();

            mainPage = main_page;
        }

        /// <summary>
        /// Subscribes the per-frame handler at most once; it is static, so it holds this view
        /// until disabled.
        /// </summary>
        public void EnableEventHandlers(bool enable)
        {
            if (enable)
            {
                if (!isEventEnabled)
                {
                    CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
                    // Places are drawn again at once when the view comes back.
                    _previousHeading = 361;
                }
                isEventEnabled = true;
            }
            else
            {
                if (isEventEnabled)
                    CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
                isEventEnabled = false;
            }
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            double heading = SensorManager.sharedSensorManager.adjustedHeadingDegree;
            if (heading == _previousHeading)
                return;
            _previousHeading = heading;
            PlaceClusters(heading);
        }

        /// <summary>
        /// drawingHeading grows counterclockwise from north (east is 270), while the compass
        /// heading grows clockwise, so the angle of a cluster right of the view's centre is
        /// -(drawingHeading + heading), taken into -180..180.
        /// </summary>
        void PlaceClusters(double heading)
        {
            double pixelsPerDegree = ScreenWidth / CameraFieldOfView;
            foreach (FrontClusterControl cluster in clusters)
            {
                double angle = -(cluster.HeadingDegree + heading) % 360.0;
                if (angle < -180.0) angle += 360.0;
                else if (angle >= 180.0) angle -= 360.0;

                if (Math.Abs(angle) > CameraFieldOfView / 2)
                {
                    cluster.Visibility = Visibility.Collapsed;
                    continue;
                }

                double ratio = Math.Min(1.0, cluster.Radius / maxRange);
                double scale = 1.0 - (1.0 - FarScale) * ratio;
                cluster.controlScale.ScaleX = scale;
                cluster.controlScale.ScaleY = scale;
                cluster.SetValue(Canvas.LeftProperty, ScreenWidth / 2 + angle * pixelsPerDegree - ClusterWidth * scale / 2);
                cluster.SetValue(Canvas.TopProperty, NearTop - (NearTop - FarTop) * ratio);
                cluster.Visibility = Visibility.Visible;
            }
        }

        public void ClearFrontClusters()
        {
            if (streetSummaryView != null)
            {
                streetSummaryView.StartCloseAnimation();
            }
            POIContainer.Children.Clear();

            clusters.Clear();
        }

        /// <summary>
        /// Groups the places, nearest first, into the first cluster that takes each one, and adds
        /// the clusters farthest first so the nearer ones are drawn on top.
        /// </summary>
        internal void CreateFrontCluster(CategoryInfoItem categoryInfo, List<POIItem> poiItems, double currentLatitude, double currentLongitude, int range)
        {
            maxRange = Math.Max(1, range);

            POIContainer.Children.Clear();
            clusters.Clear();

            // A text search has no category; its places share the Etc icons.
            if (categoryInfo == null)
            {
                categoryInfo = CategoryInfoItem.EtcCategoryItem;
            }

            foreach (POIItem poiItem in poiItems)
            {
                bool isAdded = false;
                foreach (FrontClusterControl cluster in clusters)
                {
                    if (cluster.CanContainPOIItem(poiItem, range))
                    {
                        cluster.AddItem(poiItem);
                        isAdded = true;
                        break;
                    }
                }

                if (!isAdded)
                {
                    FrontClusterControl newCluster = new FrontClusterControl();
                    newCluster.CategoryInfo = categoryInfo;
                    newCluster.MouseLeftButtonUp += new MouseButtonEventHandler(newCluster_MouseLeftButtonUp);
                    newCluster.AddItem(poiItem);
                    clusters.Add(newCluster);
                }
            }

            foreach (FrontClusterControl cluster in clusters)
            {
                cluster.PrepareBeforFirstDrawing();
            }
            for (int i = clusters.Count - 1; i >= 0; i--)
            {
                POIContainer.Children.Add(clusters[i]);
            }

            _previousHeading = SensorManager.sharedSensorManager.adjustedHeadingDegree;
            PlaceClusters(_previousHeading);
        }

        void ShowSummaryView(FrontClusterControl cluster)
        {
            if (this.SummaryWillOpen != null)
            {
                this.SummaryWillOpen(this, null);
            }

            AttachSummaryView();

            if (cluster.firstPOIItem == null)
            {
                return;
            }

            streetSummaryView.Cluster = cluster;
            streetSummaryView.SetValue(Canvas.TopProperty, 0.0);
            streetSummaryView.StartOpenAnimation();
            mainPage.currentSummaryViewPoi = cluster.firstPOIItem;
            mainPage.frontView_SummaryShown(cluster);
        }

        void AttachSummaryView()
        {
            if (streetSummaryView == null)
            {
                streetSummaryView = new StreetSummaryView();
                streetSummaryView.Tap += new EventHandler(frontSummaryView_Tap);
                streetSummaryView.Closed += new EventHandler(frontSummaryView_Closed);
                streetSummaryView.SelectionChanged += frontSummaryView_SelectionChanged;
            }

            // Added once; ParentElement tells that it is already in LayoutRoot.
            if (streetSummaryView.ParentElement == null)
            {
                LayoutRoot.Children.Add(streetSummaryView);
                streetSummaryView.ParentElement = LayoutRoot;
            }
        }

        /// <summary>
        /// Reopens the summary at a place, as the land view does when the view mode changes while
        /// a summary is open.
        /// </summary>
        public void MakeVisibleSummaryView(POIItem current_poi)
        {
            AttachSummaryView();

            foreach (FrontClusterControl cluster in clusters)
            {
                int index = cluster.Items.IndexOf(current_poi);
                if (index >= 0)
                {
                    streetSummaryView.Cluster = cluster;
                    streetSummaryView.SetSelectedIndex(index);
                    streetSummaryView.SetValue(Canvas.TopProperty, 0.0);
                    streetSummaryView.StartOpenAnimation();
                    return;
                }
            }
            Utils.Debug.WriteLine("FrontView:MakeVisibleSummaryView : no poi is found in front cluster ");
        }

        public void MakeHiddenSummaryView()
        {
            if (streetSummaryView != null)
            {
                streetSummaryView.StartCloseAnimation();
            }
        }

        void frontSummaryView_Closed(object sender, EventArgs e)
        {
            if (this.SummaryDidClose != null)
            {
                this.SummaryDidClose(this, null);
            }
        }

        void frontSummaryView_Tap(object sender, EventArgs e)
        {
            if (SummaryTapped != null)
            {
                SummaryTapped(this, streetSummaryView.selectedPOIItem);
            }
        }

        void frontSummaryView_SelectionChanged(object sender, EventArgs e)
        {
            mainPage.currentSummaryViewPoi = streetSummaryView.selectedPOIItem;
        }

        void newCluster_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowSummaryView(sender as FrontClusterControl);
        }

        /// <summary>
        /// True when Back closed the summary.
        /// </summary>
        internal bool HandleBackKeyPress()
        {
            if (streetSummaryView != null && streetSummaryView.IsVisible)
            {
                streetSummaryView.StartCloseAnimation();
                return true;
            }
            return false;
        }
    }
}
