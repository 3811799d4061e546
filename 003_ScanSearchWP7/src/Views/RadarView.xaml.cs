using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Sensors;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// A small round map of the places around the user, north up before it turns: each place is a
    /// point at its offset scaled so the search range touches the rim. The points turn against the
    /// heading every frame, so what lies ahead is at the top.
    /// </summary>
    public partial class RadarView : UserControl
    {
        /// <summary>
        /// Radius of the radar in pixels, half of its 120 px size.
        /// </summary>
        const double RadarRadius = 60.0;
        const double PointSize = 6.0;

        bool isEventEnabled = false;
        double _previousHeading = 361;

        public RadarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes the per-frame handler at most once, like the land view.
        /// </summary>
        public void EnableEventHandlers(bool enable)
        {
            if (enable)
            {
                if (!isEventEnabled)
                    CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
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
            // Turning right by the heading brings what lies ahead to the top.
            radarRotation.Angle = -heading;
            _previousHeading = heading;
        }

        public void ClearPoints()
        {
            pointContainer.Children.Clear();
        }

        /// <summary>
        /// One point per place. The offsets are metres east and south, so they map straight onto
        /// screen x and y; a place at maxRange sits on the rim.
        /// </summary>
        public void MakePoints(List<POIItem> poiItems, int maxRange)
        {
            pointContainer.Children.Clear();
            if (poiItems == null || maxRange <= 0)
                return;

            foreach (POIItem poi in poiItems)
            {
                Ellipse point = new Ellipse();
                point.Name = "radarPoint";
                point.Width = PointSize;
                point.Height = PointSize;
                point.Fill = new SolidColorBrush(Colors.White);
                point.SetValue(Canvas.LeftProperty, RadarRadius + poi.xDrawingOffset * RadarRadius / maxRange - PointSize / 2);
                point.SetValue(Canvas.TopProperty, RadarRadius + poi.yDrawingOffset * RadarRadius / maxRange - PointSize / 2);
                pointContainer.Children.Add(point);
            }
        }
    }
}
