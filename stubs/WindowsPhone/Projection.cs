// Stand-in for Silverlight's System.Windows.Media projections and clip geometry (PlaneProjection, RectangleGeometry)
// and UIElement.Projection, Clip and TransformToVisual. Nothing is drawn; the values are kept.
using System.Windows.Media;

namespace System.Windows.Media
{
    public abstract partial class Projection : DependencyObject { }

    public sealed partial class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Register("RotationX", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Register("RotationY", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty GlobalOffsetZProperty = DependencyProperty.Register("GlobalOffsetZ", typeof(double), typeof(PlaneProjection), null);

        public double RotationX { get { return (double)GetValue(RotationXProperty); } set { SetValue(RotationXProperty, value); } }
        public double RotationY { get { return (double)GetValue(RotationYProperty); } set { SetValue(RotationYProperty, value); } }
        public double GlobalOffsetZ { get { return (double)GetValue(GlobalOffsetZProperty); } set { SetValue(GlobalOffsetZProperty, value); } }
    }

    public abstract partial class Geometry : DependencyObject { }

    public sealed partial class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }
}

namespace System.Windows
{
    public partial class UIElement
    {
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), null);
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);

        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }

        /// <summary>
        /// Maps points in this element to points in <paramref name="visual"/>. With no layout engine element positions are
        /// unknown (taken as 0); only the render transforms up the tree move the origin.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            var from = OriginInRoot(this);
            var to = visual != null ? OriginInRoot(visual) : new Point();
            return new TranslateTransform { X = from.X - to.X, Y = from.Y - to.Y };
        }

        static Point OriginInRoot(UIElement element)
        {
            var p = new Point();
            for (var el = element; el != null; el = el.ParentCore as UIElement)
                if (el.RenderTransform != null) p = el.RenderTransform.Transform(p);
            return p;
        }
    }
}
