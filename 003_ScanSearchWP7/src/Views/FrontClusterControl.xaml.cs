/*
 * Front-view cluster control that accepts a point of interest when it lies close in both heading
 * and drawn distance to the cluster's first item. It also sets its icons and title before the
 * first drawing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    public partial class FrontClusterControl : ClusterControl
    {
        public FrontClusterControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Check if the poi item belongs to a same cluster
        /// </summary>
        /// <param name="range">maximum distance from the current cluster</param>
        internal bool CanContainPOIItem(POIItem poiItem, int range)
        {
            if (firstPOIItem != null)
            {
                // Items are compared with firstPOIItem only, not with every member. Headings count
                // as close across north too: 355 and 3 differ by 352, which is more than 351. The
                // radius limit uses integer division, so a range of 10 allows a gap under 2, and
                // any range below 4 allows none.
                if (Math.Abs(firstPOIItem.drawingHeading - poiItem.drawingHeading) < 9
                    || Math.Abs(firstPOIItem.drawingHeading - poiItem.drawingHeading) > 351) //headings are conteigous
                    if (Math.Abs(firstPOIItem.drawingRadius-poiItem.drawingRadius)<range/4)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Orders items by drawingRadius, nearest first, in the Comparison shape that List.Sort
        /// accepts.
        /// </summary>
        private static int compareDis(POIItem a, POIItem b)
        {
            if (a.drawingRadius < b.drawingRadius) return -1;
            if (a.drawingRadius > b.drawingRadius) return 1;
            return 0;
        }


        public void PrepareBeforFirstDrawing() 
        {
            this.InitializeControls();
            ImageSourceConverter conv = new ImageSourceConverter();
            this.poiIconImage.Source = (ImageSource)conv.ConvertFromString(this.CategoryInfo.FrontViewIconPath);
            // The stacked back image is set only for two or more items; with one item the back
            // image keeps its existing source.
            if (this.Items.Count == 2)
                this.poiBackIconImage.Source = (ImageSource)conv.ConvertFromString("../Images/FrontPOI/hdpi_street_category_2set.png");
            else if (this.Items.Count > 2)
                this.poiBackIconImage.Source = (ImageSource)conv.ConvertFromString("../Images/FrontPOI/hdpi_street_category_3set.png");
            // firstPOIItem must be set before this call.
            this.Title.Text = this.firstPOIItem.Title;
            this.TitleShadow.Text = this.firstPOIItem.Title;
        }
    }
}
