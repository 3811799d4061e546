/*
 * Collects POIItems into one cluster and exposes the item used to place it. AddItem appends an
 * item and takes the drawing offset and firstPOIItem from the item at index 0. InitializeControls
 * is called once the items are added; it sorts them by drawingRadius and takes the heading and
 * radius from the nearest one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    public partial class ClusterControl : UserControl
    {
        /// <summary>
        /// _radius and _headingDegree are set only by InitializeControls, from the item with the
        /// smallest drawingRadius.
        /// </summary>
        private double _radius;                 // represents mean distance from first POI
        private double _headingDegree;          // represents mean bearing from first POI
        private List<POIItem> _items = new List<POIItem>();    // list of POIItem in this cluster
        protected Point _drawingOffset;         // POI screen drawing offset

        public ClusterControl()
        {
        }

        public POIItem firstPOIItem
        {
            get;
            protected set;
        }

        public List<POIItem> Items
        {
            get { return _items; }
        }
        public CategoryInfoItem CategoryInfo { get; set; }
        public double Radius { get { return _radius; } }
        public double HeadingDegree { get { return _headingDegree; } }
        public Point DrawingOffset { get { return _drawingOffset; } }

        public virtual void AddItem(POIItem poi_item)
        {
            _items.Add(poi_item);
            // InitializeControls does not recompute this offset, so it stays with the first item
            // added even if sorting moves another item to the front.
            _drawingOffset = new Point(_items[0].xDrawingOffset, _items[0].yDrawingOffset);
            firstPOIItem = _items[0];
        }

        /// <summary>
        /// Orders by ascending drawingRadius; List.Sort is not stable, so items with equal radii
        /// may change places.
        /// </summary>
        private static int compareDis(POIItem a, POIItem b)
        {
            if (a.drawingRadius < b.drawingRadius)
            {
                return -1;
            }
            else if (a.drawingRadius > b.drawingRadius)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public void InitializeControls()
        {
            // sort items by distance from cluster
            Items.Sort(compareDis);
            // Needs at least one item; an empty list makes Items[0] throw
            // ArgumentOutOfRangeException.
            firstPOIItem = Items[0];
            _headingDegree = firstPOIItem.drawingHeading;
            _radius = firstPOIItem.drawingRadius;
        }
    }
}
