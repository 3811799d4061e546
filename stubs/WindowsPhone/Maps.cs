// Stand-in for the Bing Maps control for Windows Phone (Microsoft.Phone.Controls.Maps, .Core, .Platform): a plain
// object model with no tiles and no drawing. The map keeps its centre, zoom, mode and children (pushpins, layers)
// and converts viewport points to locations by Web Mercator (256-pixel tiles) around its centre.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Phone.Controls.Maps.Core;
using Microsoft.Phone.Controls.Maps.Platform;

namespace Microsoft.Phone.Controls.Maps.Platform
{
    public class Location : GeoCoordinate
    {
        public Location() : base(0, 0) { }
        public Location(double latitude, double longitude) : base(latitude, longitude) { }
    }
}

namespace Microsoft.Phone.Controls.Maps.Core
{
    /// <summary>The map controls' common base.</summary>
    public abstract class MapBase : Control { }
}

namespace Microsoft.Phone.Controls.Maps
{
    public enum AnimationLevel { None, Full }

    /// <summary>How the map shows the world; the mode holds the zoom level (1..21).</summary>
    public abstract class MapMode
    {
        double zoom = 1;
        public double ZoomLevel { get { return zoom; } set { zoom = Math.Max(1, Math.Min(21, value)); } }
    }

    public class RoadMode : MapMode { }
    public class AerialMode : MapMode { }

    public abstract class CredentialsProvider
    {
        /// <summary>XAML text: an application id.</summary>
        public static CredentialsProvider Parse(string applicationId) { return new ApplicationIdCredentialsProvider(applicationId); }
    }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public ApplicationIdCredentialsProvider() { }
        public ApplicationIdCredentialsProvider(string applicationId) { ApplicationId = applicationId; }
        public string ApplicationId { get; set; }
    }

    public class MapEventArgs : EventArgs { }

    public class LoadingErrorEventArgs : EventArgs
    {
        internal LoadingErrorEventArgs(Exception error) { LoadingException = error; }
        public Exception LoadingException { get; private set; }
    }

    /// <summary>Which point of a pin sits on its location, as fractions of its size.</summary>
    public struct PositionOrigin
    {
        public PositionOrigin(double horizontalOrigin, double verticalOrigin) { X = horizontalOrigin; Y = verticalOrigin; }
        public double X { get; set; }
        public double Y { get; set; }
        public static PositionOrigin Center { get { return new PositionOrigin(0.5, 0.5); } }
        public static PositionOrigin BottomCenter { get { return new PositionOrigin(0.5, 1); } }
    }

    public class Pushpin : ContentControl
    {
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(GeoCoordinate), typeof(Pushpin), null);
        public GeoCoordinate Location { get { return (GeoCoordinate)GetValue(LocationProperty); } set { SetValue(LocationProperty, value); } }
        public PositionOrigin PositionOrigin { get; set; } = PositionOrigin.BottomCenter;
    }

    /// <summary>A layer of elements placed at locations (MapLayer.Position).</summary>
    public class MapLayer : Panel
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached("Position", typeof(GeoCoordinate), typeof(MapLayer), null);
        public static GeoCoordinate GetPosition(DependencyObject element) { return (GeoCoordinate)element.GetValue(PositionProperty); }
    }

    [ContentProperty("Children")]
    public class Map : MapBase
    {
        const double MaxLatitude = 85.05112878;
        GeoCoordinate center = new Location(0, 0);
        MapMode mode = new RoadMode();

        public Map() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; private set; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }

        public CredentialsProvider CredentialsProvider { get; set; }
        public AnimationLevel AnimationLevel { get; set; } = AnimationLevel.Full;

        public event EventHandler<MapEventArgs> ViewChangeStart;
        public event EventHandler<MapEventArgs> ViewChangeEnd;
        public event EventHandler<LoadingErrorEventArgs> LoadingError;

        /// <summary>The mode; a new mode keeps the view's zoom.</summary>
        public MapMode Mode
        {
            get { return mode; }
            set
            {
                if (value == null) throw new ArgumentNullException("Mode");
                value.ZoomLevel = mode.ZoomLevel;
                mode = value;
            }
        }

        public GeoCoordinate Center { get { return center; } set { SetView(value, ZoomLevel); } }
        public double ZoomLevel { get { return mode.ZoomLevel; } set { SetView(center, value); } }

        /// <summary>Moves the view: ViewChangeStart, the new centre and zoom, then ViewChangeEnd (at once without
        /// animation, else when the move has played, through the dispatcher).</summary>
        public void SetView(GeoCoordinate center, double zoomLevel)
        {
            if (center == null) throw new ArgumentNullException("center");
            ViewChangeStart?.Invoke(this, new MapEventArgs());
            this.center = new Location(Math.Max(-MaxLatitude, Math.Min(MaxLatitude, center.Latitude)), center.Longitude);
            mode.ZoomLevel = zoomLevel;
            if (AnimationLevel == AnimationLevel.None) ViewChangeEnd?.Invoke(this, new MapEventArgs());
            else Dispatcher.BeginInvoke(() => ViewChangeEnd?.Invoke(this, new MapEventArgs()));
        }

        /// <summary>The location under a point of the map's viewport (pixels from its top left); false outside it.</summary>
        public bool TryViewportPointToLocation(Point viewportPoint, out GeoCoordinate location)
        {
            location = null;
            double w = ActualWidth, h = ActualHeight;
            if (viewportPoint.X < 0 || viewportPoint.Y < 0 || viewportPoint.X > w || viewportPoint.Y > h) return false;
            double size = 256 * Math.Pow(2, ZoomLevel);
            double x = (center.Longitude + 180) / 360 * size + viewportPoint.X - w / 2;
            double sin = Math.Sin(center.Latitude * Math.PI / 180);
            double y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size + viewportPoint.Y - h / 2;
            if (y < 0 || y > size) return false;
            double lon = ((x / size * 360) % 360 + 360) % 360 - 180;
            double lat = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            location = new Location(lat, lon);
            return true;
        }
    }
}
