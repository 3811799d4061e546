// Stand-in for Silverlight media types (System.Windows.Media, .Imaging, .Shapes): plain objects, nothing is drawn.
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }

        internal static Color Parse(string t)
        {
            if (t.StartsWith("#"))
            {
                var hex = t.Substring(1);
                if (hex.Length == 6) hex = "FF" + hex;
                uint v = uint.Parse(hex, NumberStyles.HexNumber);
                return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            var p = typeof(Colors).GetProperty(t, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            // A name that is not among the few Colors below gives opaque black here, where
            // Silverlight's XAML reader reports an error for an unknown name.
            return p != null ? (Color)p.GetValue(null) : FromArgb(255, 0, 0, 0);
        }
    }

    /// <summary>
    /// Silverlight's Colors also has Blue, Green, Yellow and many more; here those names are not
    /// defined.
    /// </summary>
    public static class Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
    }

    public partial class Brush : DependencyObject { }

    public partial class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public partial class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
    }

    public partial class GeneralTransform : DependencyObject
    {
        /// <summary>
        /// Only TranslateTransform overrides this, so a RotateTransform or ScaleTransform hands the
        /// point back unchanged, unlike Silverlight, which rotates or scales it.
        /// </summary>
        public virtual Point Transform(Point point) { return point; }
    }

    public partial class Transform : GeneralTransform { }

    public partial class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), null);
        public double Angle { get { return (double)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public partial class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);
        public TranslateTransform() { }
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
        public override Point Transform(Point point) { return new Point(point.X + X, point.Y + Y); }
    }

    public partial class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
    }

    public abstract partial class ImageSource : DependencyObject { }
}

namespace System.Windows.Media.Imaging
{
    public partial class BitmapSource : ImageSource { }

    public partial class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract partial class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(Shape), null);
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        /// <summary>
        /// A plain property that starts at 0 here, while Silverlight's StrokeThickness defaults to
        /// 1.
        /// </summary>
        public double StrokeThickness { get; set; }
    }

    public partial class Ellipse : Shape { }
    public partial class Rectangle : Shape { }

    public partial class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}

namespace System.Windows.Ink { internal static class InkNamespace { } }
namespace System.Windows.Media.Effects { internal static class EffectsNamespace { } }
namespace System.Windows.Documents { internal static class DocumentsNamespace { } }
