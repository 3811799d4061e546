// Stand-in for Silverlight's resources, styles and templates, and the string conversions XAML attributes need.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace System.Windows
{
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        public object this[object key] { get { return items[key]; } set { items[key] = value; } }
        public ICollection<object> Keys { get { return items.Keys; } }
        public ICollection<object> Values { get { return items.Values; } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        /// <summary>
        /// A key that is already present is overwritten here, whereas Silverlight's
        /// ResourceDictionary.Add throws ArgumentException for a duplicate key. The KeyValuePair
        /// overload below shares this behaviour.
        /// </summary>
        public void Add(object key, object value) { items[key] = value; }
        public void Add(KeyValuePair<object, object> item) { Add(item.Key, item.Value); }
        public void Clear() { items.Clear(); }
        public bool Contains(object key) { return items.ContainsKey(key); }
        public bool Contains(KeyValuePair<object, object> item) { return items.ContainsKey(item.Key); }
        public bool ContainsKey(object key) { return items.ContainsKey(key); }
        public void CopyTo(KeyValuePair<object, object>[] array, int arrayIndex) { ((ICollection<KeyValuePair<object, object>>)items).CopyTo(array, arrayIndex); }
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        public bool Remove(object key) { return items.Remove(key); }
        public bool Remove(KeyValuePair<object, object> item) { return items.Remove(item.Key); }
        public bool TryGetValue(object key, out object value) { return items.TryGetValue(key, out value); }
    }

    [ContentProperty("Setters")]
    public class Style : DependencyObject
    {
        public Style() { Setters = new List<Setter>(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public List<Setter> Setters { get; private set; }

        /// <summary>Sets each setter's value where the element has no local value of its own.</summary>
        internal void ApplyTo(FrameworkElement element)
        {
            BasedOn?.ApplyTo(element);
            foreach (var s in Setters)
            {
                var dp = s.Property as DependencyProperty ?? DependencyProperty.Find(element.GetType(), s.Property as string ?? "");
                if (dp == null || element.HasLocalValue(dp)) continue;
                element.SetValueCore(dp, s.Value is string text ? ValueConverter.Parse(text, dp.PropertyType) : s.Value);
            }
        }
    }

    public class Setter : DependencyObject
    {
        /// <summary>A DependencyProperty, or its name until the style's target type is known.</summary>
        public object Property { get; set; }
        public object Value { get; set; }
    }

    /// <summary>XAML kept as written and instantiated on demand.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement Root;
        internal XamlContext Context;

        internal FrameworkElement Instantiate(DependencyObject templatedParent)
        {
            if (Root == null) return null;
            return (FrameworkElement)XamlLoader.LoadTemplate(this, templatedParent);
        }
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Instantiate(null); }
    }

    public class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    /// <summary>Converts XAML attribute text and bound values to a property's type.</summary>
    internal static class ValueConverter
    {
        internal static object Coerce(object value, Type type)
        {
            if (value == null || type == typeof(object) || type.IsInstanceOfType(value)) return value;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            if (under.IsInstanceOfType(value)) return value;
            if (value is string s) return Parse(s, under);
            if (under == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (under.IsEnum) return Enum.ToObject(under, value);
            if (under == typeof(Brush) && value is Color c) return new SolidColorBrush(c);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under)) return Convert.ChangeType(value, under, CultureInfo.InvariantCulture);
            return value;
        }

        internal static object Parse(string text, Type type)
        {
            var under = Nullable.GetUnderlyingType(type) ?? type;
            var t = text.Trim();
            if (under == typeof(string) || under == typeof(object)) return text;
            if (under.IsEnum) return Enum.Parse(under, t.Replace(" ", ""), true);
            if (under == typeof(double)) return t == "Auto" ? double.NaN : t.EndsWith("Infinity") ? (t.StartsWith("-") ? double.NegativeInfinity : double.PositiveInfinity) : double.Parse(t, CultureInfo.InvariantCulture);
            if (under == typeof(bool)) return bool.Parse(t);
            if (under == typeof(Uri)) return new Uri(t, UriKind.RelativeOrAbsolute);
            if (under == typeof(TimeSpan)) return TimeSpan.Parse(t, CultureInfo.InvariantCulture);
            if (under == typeof(Duration)) return t == "Forever" ? Duration.Forever : t == "Automatic" ? Duration.Automatic : new Duration(TimeSpan.Parse(t, CultureInfo.InvariantCulture));
            if (under == typeof(Thickness)) { var n = Numbers(t); return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]); }
            if (under == typeof(CornerRadius)) { var n = Numbers(t); return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]); }
            if (under == typeof(Point)) { var n = Numbers(t); return new Point(n[0], n[1]); }
            if (under == typeof(Size)) { var n = Numbers(t); return new Size(n[0], n[1]); }
            if (under == typeof(Rect)) { var n = Numbers(t); return new Rect(n[0], n[1], n[2], n[3]); }
            if (under == typeof(GridLength)) return GridLength.Parse(t);
            if (under == typeof(Color)) return Color.Parse(t);
            if (typeof(Brush).IsAssignableFrom(under)) return new SolidColorBrush(Color.Parse(t));
            if (typeof(ImageSource).IsAssignableFrom(under)) return new Media.Imaging.BitmapImage(new Uri(t, UriKind.RelativeOrAbsolute));
            if (under == typeof(FontFamily)) return new FontFamily(t);
            if (under == typeof(PropertyPath)) return new PropertyPath(t);
            if (typeof(IConvertible).IsAssignableFrom(under)) return Convert.ChangeType(t, under, CultureInfo.InvariantCulture);
            var parse = under.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { t });
            throw new XamlParseException("Cannot convert '" + text + "' to " + type.Name);
        }

        static double[] Numbers(string t)
        {
            return t.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft) { TopLeft = topLeft; TopRight = topRight; BottomRight = bottomRight; BottomLeft = bottomLeft; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }

        internal static GridLength Parse(string t)
        {
            if (t == "Auto") return Auto;
            if (t.EndsWith("*")) return new GridLength(t == "*" ? 1 : double.Parse(t.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(t, CultureInfo.InvariantCulture));
        }
    }

    public struct Duration
    {
        readonly TimeSpan? span; readonly int kind;
        public Duration(TimeSpan timeSpan) { span = timeSpan; kind = 0; }
        Duration(int kind) { span = null; this.kind = kind; }
        public static Duration Forever { get { return new Duration(1); } }
        public static Duration Automatic { get { return new Duration(2); } }
        /// <summary>
        /// For Forever or Automatic this returns TimeSpan.Zero, whereas the library's
        /// Duration.TimeSpan throws InvalidOperationException when the duration holds no time span.
        /// </summary>
        public TimeSpan TimeSpan { get { return span ?? TimeSpan.Zero; } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }
}
