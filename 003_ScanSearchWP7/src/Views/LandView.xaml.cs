/*
 * Draws a top-down radar of point-of-interest clusters around the user and lets the user pan and
 * pinch-zoom it. CreateLandCluster and RedoLandCluster group the POIs into LandClusterControl
 * children at the current scaleFactor. The manipulation handlers store the gesture's pan in
 * ptOffset and ptBasis and its pinch zoom in visualScaleFactor. A per-frame
 * CompositionTarget.Rendering handler reads those fields and the sensor heading, then rebuilds the
 * range rings, moves the clusters, the centre marker and the "my location" arrow, and refreshes
 * the distance labels. Tapping a cluster opens a lazily created StreetSummaryView, whose events
 * are passed on to the owner and to MainPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Ink;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using System.Diagnostics;

using System.Xml.Linq;

using ScanSearchWP7.DataModel;
using ScanSearchWP7.Sensors;
using ScanSearchWP7.Utils;
using ScanSearchWP7.Views;

namespace ScanSearchWP7.Views
{
    public partial class LandView : UserControl
    {
        /// <summary>
        /// Bounds for scaleFactor. They are applied only when a pinch is folded in at gesture end;
        /// CreateLandCluster sets scaleFactor without clamping.
        /// </summary>
        const double minScaleFactor = 0.24;
        const double maxScaleFactor = 12.0;

        public PageOrientation Orientation { get; set; }

        /// <summary>
        /// Holds the same clusters, in the same order, that are added to POIContainer. The
        /// rendering loop and MakeVisibleSummaryView search this list, not the container.
        /// </summary>
        List<LandClusterControl> clusters = new List< LandClusterControl> ();

      
        private ScanSearchWP7.Sensors.SensorManager sharedSensorManager = ScanSearchWP7.Sensors.SensorManager.sharedSensorManager;

        /// <summary>
        /// Zoom from the pinch in progress, relative to scaleFactor. It scales the rings at once
        /// and is multiplied into scaleFactor, then reset to 1.0, when the gesture ends.
        /// </summary>
        double visualScaleFactor = 1.0;
        /// <summary>
        /// Cluster radius times this value, divided by AppConfigManager.LandViewScaler, gives a
        /// distance in pixels. For example, CreateLandCluster with radius 1000 sets it to 1.2.
        /// </summary>
        double scaleFactor = 1.0;
        /// <summary>
        /// The scaleFactor that the current clusters were built with. It is set at the end of
        /// CreateLandCluster and RedoLandCluster.
        /// </summary>
        double currentClusterScaleFactor = 1.0;
        int maxRadius;

        /// <summary>
        /// ptBasis collects the pan of finished gestures. ptOffset holds only the gesture in
        /// progress. Both are kept in axes rotated for the landscape orientation, and
        /// CompositionTarget_Rendering turns them back into screen offsets.
        /// </summary>
        Point ptBasis = new Point(0, 0);
        Point ptOffset = new Point(0, 0);

        StreetSummaryView streetSummaryView;


        public delegate void SummaryTapEvent(object sender, POIItem poi);
        public event SummaryTapEvent SummaryTapped;
        public event EventHandler SummaryWillOpen;
        public event EventHandler SummaryDidClose;
        
        double drawingHeading = 0;
        /// <summary>
        /// Starts at 361 so that, for a heading in the usual 0–360 range, the first rendered frame
        /// sees a change and places the clusters.
        /// </summary>
        double _previousDrawingHeading = 361;

        MainPage mainPage;

        /// <summary>
        /// When set, the next frame rewrites the distance labels and clears the flag. It is public,
        /// so callers can also force a refresh.
        /// </summary>
        public bool scaleChanged = false;
        /// <summary>
        /// Guards EnableEventHandlers so that each handler is attached at most once and detached
        /// only if it was attached.
        /// </summary>
        bool isEventEnabled = false;

        /// <summary>
        /// The initial scaleFactor maps the configured MaxRange onto 1200 units. CreateLandCluster
        /// later replaces it using its own radius.
        /// </summary>
        public LandView(MainPage main_page)
        {
            InitializeComponent();

            mainPage = main_page;
            this.Loaded += new RoutedEventHandler(LandView_Loaded);
            scaleFactor = 1200 / DataModel.AppConfigManager.sharedAppConfigManager.MaxRange;
            scaleChanged = true;
        }

        /// <summary>
        /// The larger visualScaleFactor differs from _previousScaleFactor, so the next frame
        /// redraws the rings at the new zoom.
        /// </summary>
        private void testButton1_Click(object sender, RoutedEventArgs e)
        {
            visualScaleFactor += 0.2;
        }

        /// <summary>
        /// Detaching with new delegate instances works because C# delegates compare equal when they
        /// have the same target and method. Rendering stops entirely while the handlers are
        /// disabled.
        /// </summary>
        public void EnableEventHandlers(bool enable)
        {
            if (enable)
            {
                if (!isEventEnabled)
                {
                    CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
                    this.ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(LandView_ManipulationStarted);
                    this.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(LandView_ManipulationDelta);
                    this.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(LandView_ManipulationCompleted);
                }
                isEventEnabled = true;
            }
            else
            {
                if (isEventEnabled)
                {
                    CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
                    this.ManipulationStarted -= new EventHandler<ManipulationStartedEventArgs>(LandView_ManipulationStarted);
                    this.ManipulationDelta -= new EventHandler<ManipulationDeltaEventArgs>(LandView_ManipulationDelta);
                    this.ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(LandView_ManipulationCompleted);
                }
                isEventEnabled = false;
            }
        }

        void LandView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Ends a gesture. It folds the pan into ptBasis and, if needed, the pinch into
        /// scaleFactor, then rebuilds the clusters at the new scale.
        /// </summary>
        void LandView_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Adding in LandscapeRight and subtracting in LandscapeLeft matches the opposite signs
            // used in ManipulationDelta. In either orientation, ptBasis.Y then grows by the screen
            // X translation, and -ptBasis.X grows by the screen Y translation. In other
            // orientations the pan is dropped.
            if (Orientation == PageOrientation.LandscapeRight)
            {
                ptBasis.X += ptOffset.X;
                ptBasis.Y += ptOffset.Y;
            }
            else if (Orientation == PageOrientation.LandscapeLeft)
            {
                ptBasis.X -= ptOffset.X;
                ptBasis.Y -= ptOffset.Y;
            }

            ptOffset = new Point(0, 0);

            // Example: scaleFactor 1.2 with a pinch that reached visualScaleFactor 2.0 gives 2.4,
            // which lies inside the 0.24–12 clamp. The rings then return to scale 1.0, and
            // RedoLandCluster regroups the clusters, since items that fit together at one scale
            // may not at another.
            if (currentClusterScaleFactor != visualScaleFactor)
            {
                scaleFactor *= visualScaleFactor;
                
                if(scaleFactor < minScaleFactor)
                {
                    scaleFactor = minScaleFactor;
                }
                else if(scaleFactor > maxScaleFactor)
                {
                    scaleFactor = maxScaleFactor;
                }

                visualScaleFactor = 1.0;

                if (MainPage.poiItems != null)
                {
                    RedoLandCluster(MainPage.poiItems);
                }

                scaleChanged = true;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Values from the previous frame. CompositionTarget_Rendering compares against them so
        /// that it rebuilds rings and moves clusters only when something changed.
        /// </summary>
        double _previousAbsoluteX = 0.0;
        double _previousAbsoluteY = 0.0;
        double _previousScaleFactor = 0.0;

        /// <summary>
        /// Translation is cumulative from the gesture start, so ptOffset is overwritten each call
        /// rather than added to. Scale is a per-call delta and is multiplied into
        /// visualScaleFactor.
        /// </summary>
        void LandView_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (Orientation == PageOrientation.LandscapeRight)
            {
                ptOffset.X = -e.CumulativeManipulation.Translation.Y;
                ptOffset.Y = e.CumulativeManipulation.Translation.X;
            }
            else if (Orientation == PageOrientation.LandscapeLeft)
            {
                ptOffset.X = e.CumulativeManipulation.Translation.Y;
                ptOffset.Y = -e.CumulativeManipulation.Translation.X;
            }

            // Per-event scale steps outside 0.8–1.2 on either axis are ignored. This drops sudden
            // jumps. An accepted step uses the geometric mean of the X and Y scales, so 1.1 and
            // 1.0 give about 1.0488.
            if (e.DeltaManipulation.Scale.X > 0.8 && e.DeltaManipulation.Scale.X < 1.2 && e.DeltaManipulation.Scale.Y > 0.8 && e.DeltaManipulation.Scale.Y < 1.2)
            {
                visualScaleFactor = visualScaleFactor * Math.Sqrt(e.DeltaManipulation.Scale.X * e.DeltaManipulation.Scale.Y);

                Utils.Debug.WriteLine("ScaleFactor={0}, visualScaleFactor={1} ", scaleFactor, visualScaleFactor);
            }

            e.Handled = true;
            
        }

        void LandView_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Runs every frame while enabled. Pan and zoom changes rebuild the rings, the location
        /// arrow and the centre marker. Pan, zoom or heading changes move the clusters. Label text
        /// changes only when scaleChanged is set.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            double newAbsoluteX = 0;
            double newAbsoluteY = 0;
            double _absX = 0, _absY = 0;

            // Turns the stored rotated offsets back into screen pixels. newAbsoluteX and
            // newAbsoluteY come out as the total finger translation since the last reset, the same
            // way in both landscape orientations.
            if (Orientation == PageOrientation.LandscapeRight)
            {
                newAbsoluteX = ptOffset.Y + ptBasis.Y;
                newAbsoluteY = -ptOffset.X - ptBasis.X;
            }
            else if (Orientation == PageOrientation.LandscapeLeft)
            {
                newAbsoluteX = -ptOffset.Y + ptBasis.Y;
                newAbsoluteY = ptOffset.X - ptBasis.X;
            }

            drawingHeading = sharedSensorManager.adjustedHeadingDegree;

            // The rings use the live visualScaleFactor, but this check does not look at the
            // heading, because the rings are circles around the origin.
            if (_previousAbsoluteX != newAbsoluteX || _previousAbsoluteY != newAbsoluteY || _previousScaleFactor != visualScaleFactor)
            {
                scaleTransform.ScaleX = visualScaleFactor;
                scaleTransform.ScaleY = visualScaleFactor;
                _absX = Math.Abs(newAbsoluteX);
                _absY = Math.Abs(newAbsoluteY);
                // The arrow appears once the origin is half a 640×480 screen away horizontally or
                // vertically, measured in unscaled pan pixels.
                if (_absX >= 320 || _absY >= 240)
                {
                    // atan2 measures from +X in screen axes, where Y points down. Example: the
                    // origin straight below (0, 400) gives 90°, so the rotation is 0.
                    double angle = Math.Atan2(newAbsoluteY, newAbsoluteX);
                    double angleToRotate = 180 * angle / Math.PI;
                    myLocationButtonRotation.Angle = angleToRotate - 90;
                    myLocationButton.Visibility = Visibility.Visible;
                }
                else
                {
                    myLocationButton.Visibility = Visibility.Collapsed;
                }
                // The marker follows the pan without the zoom factor, and it is hidden beyond 620
                // by 540 pixels.
                if (_absX >= 620 || _absY >= 540) //if overflow, remove
                {
                    centerEllipse.Visibility = Visibility.Collapsed;
                }
                else
                {
                    centerEllipseTranslateTransform.X = newAbsoluteX;
                    centerEllipseTranslateTransform.Y = newAbsoluteY;
                    centerEllipse.Visibility = Visibility.Visible;
                }

                // Taking the pan modulo 10 keeps each background image within 20 pixels of its
                // place, while still shifting it with the finger. With C#'s sign-keeping %, a pan
                // of -23 gives -3 - 10 = -13, and a pan of 23 gives -7.
                bgImage1.SetValue(Canvas.LeftProperty, newAbsoluteX % 10 - 10);
                bgImage1.SetValue(Canvas.TopProperty, newAbsoluteY % 10 - 10);
                bgImage2.SetValue(Canvas.LeftProperty, newAbsoluteX % 10 - 10);
                bgImage2.SetValue(Canvas.TopProperty, newAbsoluteY % 10 + 240);

                // Ring spacing is halfInterval. At visualScaleFactor 1.0, interval is 300 and
                // halfInterval is 150.
                int interval = (int)(300 * visualScaleFactor + 0.5);
                int halfInterval = interval / 2;

                // When the ring centre is off screen, these give its distance past the nearest
                // vertical and horizontal edges. They are negative while the centre is on screen.
                int onScreenX = Math.Abs((int)(newAbsoluteX * visualScaleFactor)) - 320;
                int onScreenY = Math.Abs((int)(newAbsoluteY * visualScaleFactor)) - 240;

                int i;
                // Enough rings to span 800 pixels, starting near the nearest visible one. With no
                // pan at zoom 1.0, numCircles is (800 + 75) / 150 = 5, and firstCircle is (0 - 400
                // + 75) / 150 = -2, clamped to 0. Only i = 3 and 4, radii 450 and 600, pass the
                // next check.
                int numCircles = (800 + halfInterval/2) / halfInterval;
                int firstCircle = (int)((Math.Sqrt(newAbsoluteX * newAbsoluteX + newAbsoluteY * newAbsoluteY) * visualScaleFactor - 400 + halfInterval/2) / halfInterval);

                if (firstCircle < 0) firstCircle = 0;

                ellipseContainer.Children.Clear();

                for (i = firstCircle; i < firstCircle + numCircles; i++)
                {
                    // The three innermost ring indices are never drawn.
                    if (i > 2)
                    {
                        int radius = halfInterval * i;

                        // Rings under 640 px are drawn whole. Larger ones are drawn only as one
                        // arc between the two screen edges at the corner facing the centre, and
                        // not at all while they stay beyond either edge.
                        if (radius < 640)
                        {
                            Ellipse ellipse = new Ellipse();
                            ellipse.Style = (Style)this.Resources["ellipseStyle"];

                            ellipse.Width = 2 * radius;
                            ellipse.Height = 2 * radius;

                            ellipse.SetValue(Canvas.LeftProperty, 320.0 - radius + newAbsoluteX * visualScaleFactor);
                            ellipse.SetValue(Canvas.TopProperty, 240.0 - radius + newAbsoluteY * visualScaleFactor);

                            ellipseContainer.Children.Add(ellipse);
                        }
                        else if (radius > onScreenX && radius > onScreenY)
                        {
                            // These give how far the ring reaches past the two nearest edges.
                            // Example: a pan of (500, 400) at zoom 1.0 gives onScreenX 180 and
                            // onScreenY 160. For radius 750, xOffset is 732 - 180 = 552 and
                            // yOffset is 728 - 160 = 568. The first-quadrant arc then runs from
                            // (640, -88) to (88, 480).
                            int xOffset = (int)(Math.Sqrt(radius * radius - onScreenY * onScreenY)) - onScreenX;
                            int yOffset = (int)(Math.Sqrt(radius * radius - onScreenX * onScreenX)) - onScreenY;

                            Path path = new Path();

                            PathGeometry pathGeometry = new PathGeometry();
                            PathFigureCollection pFigureCollection = new PathFigureCollection();

                            PathFigure pFigure = new PathFigure();

                            PathSegmentCollection pSegmentCollection = new PathSegmentCollection();

                            ArcSegment arcSegment = new ArcSegment();

                            arcSegment.Size = new Size(radius, radius);

                            //1st quadrant
                            if (newAbsoluteX >= 0 && newAbsoluteY >= 0)
                            {
                                pFigure.StartPoint = new Point(640, 480 - yOffset);
                                arcSegment.Point = new Point(640 - xOffset, 480);
                            }

                            //2nd quadrant
                            else if (newAbsoluteX >= 0 && newAbsoluteY < 0)
                            {
                                pFigure.StartPoint = new Point(640 - xOffset, 0);
                                arcSegment.Point = new Point(640, yOffset);
                            }

                            //3rd quadrant
                            else if (newAbsoluteX < 0 && newAbsoluteY < 0)
                            {
                                pFigure.StartPoint = new Point(0, yOffset);
                                arcSegment.Point = new Point(xOffset, 0);
                            }

                            //4th quadrant
                            else if (newAbsoluteX < 0 && newAbsoluteY >= 0)
                            {
                                pFigure.StartPoint = new Point(xOffset, 480);
                                arcSegment.Point = new Point(0, 480 - yOffset);
                            }

                            pSegmentCollection.Add(arcSegment);

                            path.Style = (Style)this.Resources["ellipticalPathStyle"];


                            pFigure.Segments = pSegmentCollection;
                            pFigureCollection.Add(pFigure);
                            pathGeometry.Figures = pFigureCollection;

                            path.Data = pathGeometry;

                            ellipseContainer.Children.Add(path);
                            
                        }
                    }
                }
            }


            // Unlike the ring check, this one also includes the heading, so turning the device
            // moves the clusters without redrawing the rings.
            if (_previousAbsoluteX != newAbsoluteX || _previousAbsoluteY != newAbsoluteY || _previousDrawingHeading != drawingHeading || _previousScaleFactor != visualScaleFactor)
            {
                // The inverse of the live zoom, applied to each cluster's own scale transform; for
                // example, 2.0 gives 0.5.
                double poiScale = 1.0 / visualScaleFactor;

                foreach (LandClusterControl cluster in clusters)
                {
                    double headingMargin = -180;
                    // Subtracting -180 adds half a turn. Because Y points down, sin and cos of the
                    // total place a cluster with heading plus bearing 0 straight up from the
                    // origin, not below it.
                    double newY = Math.Cos(Math.PI / 180 * (drawingHeading + cluster.HeadingDegree - headingMargin));
                    double newX = Math.Sin(Math.PI / 180 * (drawingHeading + cluster.HeadingDegree - headingMargin));
                    // Positions use scaleFactor, not visualScaleFactor, so clusters only change
                    // distance after the rebuild at gesture end. The translate puts the cluster's
                    // centre on the computed point and adds the pan. It replaces the
                    // CompositeTransform set at creation.
                    double tmpRadius = cluster.Radius * scaleFactor / DataModel.AppConfigManager.LandViewScaler;
                    TranslateTransform trans = new TranslateTransform();
                    trans.X = newX * tmpRadius - cluster.Width / 2;
                    trans.Y = newY * tmpRadius - cluster.Height / 2;
                    trans.X += newAbsoluteX;
                    trans.Y += newAbsoluteY;

                    cluster.RenderTransform = trans;
                    cluster.poiScaleTransform.ScaleX = poiScale;
                    cluster.poiScaleTransform.ScaleY = poiScale;
                    
                }
            }


            //draw scale only when changed
            if (scaleChanged)
            {
                // The labels give the distance covered by 150 and 300 pixels at the committed
                // scaleFactor; they are the inverse of the cluster radius formula.
                string s1 = AppConfigManager.sharedAppConfigManager.getDistanceString(150 * DataModel.AppConfigManager.LandViewScaler / scaleFactor);
                string s2 = AppConfigManager.sharedAppConfigManager.getDistanceString(300 * DataModel.AppConfigManager.LandViewScaler / scaleFactor);
                distance1Left.Text = s1;
                distance1Right.Text = s1;
                distance2Left.Text = s2;
                distance2Right.Text = s2;
                scaleChanged = false;
            }
            

            // Saved after every frame, including frames that changed nothing, so the next frame
            // compares against the latest state.
            _previousAbsoluteX = newAbsoluteX;
            _previousAbsoluteY = newAbsoluteY;
            _previousDrawingHeading = drawingHeading;
            _previousScaleFactor = visualScaleFactor;
        }

        /// <summary>
        /// Clears both the finished and the in-progress pan. The zoom is kept. The next frame sees
        /// the change and recentres everything.
        /// </summary>
        void myLocationButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ptBasis.X = 0;
            ptBasis.Y = 0;
            ptOffset.X = 0;
            ptOffset.Y = 0;
        }

        /// <summary>
        /// Closing the summary first stops it from showing a cluster that is no longer in the view.
        /// </summary>
        public void ClearLandClusters()
        {
            if (streetSummaryView != null)
            {
                streetSummaryView.StartCloseAnimation();
            }
            POIContainer.Children.Clear();

            clusters.Clear();
        }

        /// <summary>
        /// Starts a fresh view. It resets pan and zoom, sets scaleFactor from radius (1200.0 / 1000
        /// = 1.2), and groups poiItems into clusters. A null categoryInfo falls back to the Etc
        /// category, and every cluster gets the same category.
        /// </summary>
        internal void CreateLandCluster(CategoryInfoItem categoryInfo, List<POIItem> poiItems, double currentLatitude, double currentLongitude, int radius)
        {
            maxRadius = radius;
            scaleFactor = 1200.0 / radius;
            ptBasis.X = 0;
            ptBasis.Y = 0;
            ptOffset.X = 0;
            ptOffset.Y = 0;
            visualScaleFactor = 1.0;
            scaleChanged = true;

            POIContainer.Children.Clear();

            

            if (categoryInfo == null)
            {
                categoryInfo = CategoryInfoItem.EtcCategoryItem;
            }

            int numClusters = 0;

            clusters.Clear();

            

            // Greedy grouping in list order. Each POI joins the first existing cluster whose
            // CanContainPOIItem accepts it; otherwise it starts a new cluster. The result
            // therefore depends on the order of poiItems. An empty list leaves no clusters.
            foreach (POIItem poiItem in poiItems)
            {
                
                bool isAdded = false;

                for (int i = 0; i < numClusters; i++)
                {
                    LandClusterControl cluster = clusters[i];

                    bool possible = cluster.CanContainPOIItem(poiItem);
                    if (possible)
                    {
                        cluster.AddItem(poiItem);
                        isAdded = true;

                        break;
                    }

                }

                if (!isAdded)
                {
                    // Each new cluster is built with the current scaleFactor, wired to open the
                    // summary on tap, and added to both the list and the visual container.
                    LandClusterControl newCluster = new LandClusterControl(scaleFactor);
                    newCluster.CategoryInfo = categoryInfo;
                    newCluster.MouseLeftButtonUp += new MouseButtonEventHandler(newCluster_MouseLeftButtonUp);
                    newCluster.AddItem(poiItem);
                    CompositeTransform ct = new CompositeTransform();
                    ct.TranslateX = newCluster.DrawingOffset.X;
                    ct.TranslateY = newCluster.DrawingOffset.Y;

                    newCluster.RenderTransform = ct;

                    clusters.Add(newCluster);
                    POIContainer.Children.Add(newCluster);
                    numClusters++;
                }
            }

            // Runs only after all items are assigned, so each cluster prepares its drawing with
            // its final contents.
            foreach (LandClusterControl cluster in clusters)
            {
                cluster.InitBeforeFirstDrawing();
            }

            currentClusterScaleFactor = scaleFactor;
        }

        /// <summary>
        /// Regroups the POIs at the current scaleFactor without touching pan, zoom or the labels.
        /// ManipulationCompleted calls it after a pinch.
        /// </summary>
        internal void RedoLandCluster(List<POIItem> poiItems)
        {
            Utils.Debug.WriteLine("RedoLandCluster, scaleFactor=" + scaleFactor);
            CategoryInfoItem categoryInfo = CategoryInfoItem.EtcCategoryItem;

            // Keeps the category of the clusters being replaced. With no previous clusters it
            // falls back to the Etc category.
            if (clusters != null && clusters.Count > 0 && clusters[0] != null)
            {
                categoryInfo = clusters[0].CategoryInfo;
            }

            POIContainer.Children.Clear();

            int numClusters = 0;

            clusters.Clear();
            

            foreach (POIItem poiItem in poiItems)
            {

                bool isAdded = false;

                for (int i = 0; i < numClusters; i++)
                {
                    LandClusterControl cluster = clusters[i];

                    bool possible = cluster.CanContainPOIItem(poiItem);
                    if (possible)
                    {
                        cluster.AddItem(poiItem);
                        isAdded = true;

                        break;
                    }

                }

                if (!isAdded)
                {
                    LandClusterControl newCluster = new LandClusterControl(scaleFactor);
                    newCluster.CategoryInfo = categoryInfo;
                    newCluster.MouseLeftButtonUp += new MouseButtonEventHandler(newCluster_MouseLeftButtonUp);
                    newCluster.AddItem(poiItem);
                    CompositeTransform ct = new CompositeTransform();
                    ct.TranslateX = newCluster.DrawingOffset.X;
                    ct.TranslateY = newCluster.DrawingOffset.Y;

                    newCluster.RenderTransform = ct;

                    clusters.Add(newCluster);
                    POIContainer.Children.Add(newCluster);
                    numClusters++;
                }
            }

            foreach (LandClusterControl cluster in clusters)
            {
                cluster.InitBeforeFirstDrawing();
            }

            currentClusterScaleFactor = scaleFactor;
        }

        /// <summary>
        /// SummaryWillOpen is raised, and the view is created and attached, before the
        /// empty-cluster check. A cluster without a first POI therefore still raises the event, but
        /// no summary opens.
        /// </summary>
        void ShowSummaryView(LandClusterControl cluster)
        {
            if (this.SummaryWillOpen != null)
            {
                this.SummaryWillOpen(this, null);
            }

            // Created once and then reused, so its Tap, Closed and SelectionChanged handlers are
            // attached a single time.
            if (streetSummaryView == null)
            {
                streetSummaryView = new StreetSummaryView();
                streetSummaryView.Tap += new EventHandler(landSummaryView_Tap);
                streetSummaryView.Closed += new EventHandler(landSummaryView_Closed);
                streetSummaryView.SelectionChanged += landSummaryView_SelectionChanged;
            }

            // ParentElement records that the view has been added to LayoutRoot, so later calls do
            // not add it twice.
            if (streetSummaryView.ParentElement == null)
            {
                LayoutRoot.Children.Add(streetSummaryView);
                streetSummaryView.ParentElement = LayoutRoot;
            }

            if (cluster.firstPOIItem == null)
            {
                return;
            }

            streetSummaryView.Cluster = cluster;
            streetSummaryView.SetValue(Canvas.TopProperty, 0.0);
            streetSummaryView.StartOpenAnimation();
            // Reports the cluster's first POI to MainPage as the current selection.
            // SelectionChanged updates it when the user moves through the list.
            mainPage.currentSummaryViewPoi = cluster.firstPOIItem;
        }

        /// <summary>
        /// Opens the summary on a given POI rather than on a tapped cluster. It does not raise
        /// SummaryWillOpen and does not update mainPage.currentSummaryViewPoi.
        /// </summary>
        public void MakeVisibleSummaryView(POIItem current_poi)
        {
            if (streetSummaryView == null)
            {
                streetSummaryView = new StreetSummaryView();
                streetSummaryView.Tap += new EventHandler(landSummaryView_Tap);
                streetSummaryView.Closed += new EventHandler(landSummaryView_Closed);
                streetSummaryView.SelectionChanged += landSummaryView_SelectionChanged;
            }

            if (streetSummaryView.ParentElement == null)
            {
                LayoutRoot.Children.Add(streetSummaryView);
                streetSummaryView.ParentElement = LayoutRoot;
            }

            LandClusterControl tmpCluster = null;
            int tmpIndex = -1;
            // The first cluster whose Items contains the POI wins. IndexOf uses the item's
            // equality, so the object need not be the same instance.
            foreach( LandClusterControl cluster in clusters )
            {
                tmpIndex = cluster.Items.IndexOf(current_poi);
                if( tmpIndex >= 0 )
                {
                    tmpCluster = cluster;
                    break;
                }
            }

            // If the POI is in no cluster, it only logs, and the summary stays as it was.
            if (tmpCluster == null || tmpIndex == -1)
            {
                Utils.Debug.WriteLine("LandView:MakeVisibleSummaryView : no poi is found in land cluster ");
                return;
            }

            streetSummaryView.Cluster = tmpCluster;
            streetSummaryView.SetSelectedIndex(tmpIndex);
            streetSummaryView.SetValue(Canvas.TopProperty, 0.0);
            streetSummaryView.StartOpenAnimation();
        }

        /// <summary>
        /// Only starts the close animation; SummaryDidClose is raised later, when the view reports
        /// Closed.
        /// </summary>
        public void MakeHiddenSummaryView()
        {
            if (streetSummaryView != null)
            {
                streetSummaryView.StartCloseAnimation();
            }
        }

        /// <summary>
        /// Passes the summary's Closed event on to listeners of this view.
        /// </summary>
        void landSummaryView_Closed(object sender, EventArgs e)
        {
            if (this.SummaryDidClose != null)
            {
                this.SummaryDidClose(this, null);
            }
        }

        /// <summary>
        /// Passes on the POI currently selected in the summary, not the cluster's first item.
        /// </summary>
        void landSummaryView_Tap(object sender, EventArgs e)
        {
            if (SummaryTapped != null)
            {
                SummaryTapped(this, streetSummaryView.selectedPOIItem);
            }
        }

        /// <summary>
        /// Keeps MainPage's record of the current POI in step as the user moves through the
        /// summary.
        /// </summary>
        void landSummaryView_SelectionChanged(object sender, EventArgs e)
        {
            mainPage.currentSummaryViewPoi = streetSummaryView.selectedPOIItem;
        }

        void newCluster_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowSummaryView(sender as LandClusterControl);
        }

        /// <summary>
        /// Returns true when the back press was used to close a visible summary, so the caller
        /// should not go on to navigate back.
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
