// Stand-in for Silverlight's path geometry and composite transform (System.Windows.Media: PathGeometry, PathFigure,
// ArcSegment, LineSegment and their collections, CompositeTransform; System.Windows.Shapes.Path): plain values,
// nothing is drawn; the composite transform maps points (scale and rotation about its centre, then translation).
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public abstract class PathSegment : DependencyObject { }

    /// <summary>
    /// Only Point and Size exist here, as plain properties with no change notification or binding,
    /// while Silverlight's ArcSegment also has RotationAngle, IsLargeArc and SweepDirection, all as
    /// dependency properties.
    /// </summary>
    public sealed class ArcSegment : PathSegment
    {
        public Point Point { get; set; }
        public Size Size { get; set; }
    }

    public sealed class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public sealed class PathSegmentCollection : Collection<PathSegment> { }

    [ContentProperty("Segments")]
    public sealed class PathFigure : DependencyObject
    {
        public Point StartPoint { get; set; }
        public PathSegmentCollection Segments { get; set; } = new PathSegmentCollection();
    }

    public sealed class PathFigureCollection : Collection<PathFigure> { }

    [ContentProperty("Figures")]
    public sealed class PathGeometry : Geometry
    {
        public PathFigureCollection Figures { get; set; } = new PathFigureCollection();
    }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);

        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        /// <summary>
        /// CenterX and CenterY are plain properties here rather than dependency properties as in
        /// Silverlight, and SkewX and SkewY are absent, so Transform applies no skew.
        /// </summary>
        public double CenterX { get; set; }
        public double CenterY { get; set; }

        public override Point Transform(Point point)
        {
            double x = (point.X - CenterX) * ScaleX, y = (point.Y - CenterY) * ScaleY;
            double a = Rotation * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
            return new Point(x * cos - y * sin + CenterX + TranslateX, x * sin + y * cos + CenterY + TranslateY);
        }
    }
}

namespace System.Windows.Shapes
{
    public sealed class Path : Shape
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Media.Geometry), typeof(Path), null);
        public Media.Geometry Data { get { return (Media.Geometry)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
    }
}
