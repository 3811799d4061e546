using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// A group of places drawn as one icon on the land view's plane. The plane shows metres at
    /// scaleFactor / LandViewScaler pixels each, the scale the land view places clusters with.
    /// </summary>
    public partial class LandClusterControl : ClusterControl
    {
        private double _scaleFactor;

        public LandClusterControl(double scaleFactor)
        {
            InitializeComponent();
            _scaleFactor = scaleFactor;
        }

        /// <summary>
        /// A place joins this cluster when it would be drawn less than LandViewClusteringFactor
        /// pixels from the cluster's first place.
        /// </summary>
        internal bool CanContainPOIItem(POIItem poiItem)
        {
            if (firstPOIItem == null)
                return false;

            double dx = poiItem.xDrawingOffset - firstPOIItem.xDrawingOffset;
            double dy = poiItem.yDrawingOffset - firstPOIItem.yDrawingOffset;
            double pixels = Math.Sqrt(dx * dx + dy * dy) * _scaleFactor / AppConfigManager.LandViewScaler;
            return pixels < AppConfigManager.LandViewClusteringFactor;
        }

        /// <summary>
        /// Called once every place has been added: sorts them, then shows the category icon, the
        /// nearest place's title and, for more than one place, their number.
        /// </summary>
        public void InitBeforeFirstDrawing()
        {
            this.InitializeControls();
            ImageSourceConverter conv = new ImageSourceConverter();
            this.poiIconImage.Source = (ImageSource)conv.ConvertFromString(this.CategoryInfo.LandViewIconPath);
            this.titleText.Text = this.firstPOIItem.Title;
            if (this.Items.Count > 1)
            {
                this.countText.Text = this.Items.Count.ToString();
                this.countText.Visibility = Visibility.Visible;
            }
        }
    }
}
