// Stand-in for Silverlight's element tree: UIElement, FrameworkElement, routed events, value types.
// No renderer and no layout engine: ActualWidth/ActualHeight come from Width/Height, else from the parent.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    /// <summary>
    /// Unlike Silverlight's Thickness, this stub defines no == or != operators, so comparing two
    /// Thickness values needs Equals.
    /// </summary>
    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return X + "," + Y; }
        public override bool Equals(object obj) { return obj is Point p && p.X == X && p.Y == Y; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
    }

    public struct Size
    {
        /// <summary>
        /// Negative sizes are kept as given in this stub, whereas Silverlight's Size constructor
        /// throws ArgumentException for a negative width or height.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        /// <summary>
        /// Negative widths and heights are kept as given in this stub, whereas Silverlight's Rect
        /// constructor throws ArgumentException for them.
        /// </summary>
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public partial class RoutedEventArgs : EventArgs
    {
        internal bool HandledCore;
        public object OriginalSource { get; internal set; }

        /// <summary>Where the finger touched, in the touched element (OriginalSource).</summary>
        internal Point TouchPoint;
        internal Point TouchPointIn(UIElement relativeTo) { return OriginalSource is UIElement source ? source.TransformToVisual(relativeTo).Transform(TouchPoint) : TouchPoint; }
    }

    public partial class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public partial class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previous, Size current) { PreviousSize = previous; NewSize = current; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    /// <summary>The routed (bubbling) input events the stand-in raises.</summary>
    internal enum RoutedKind { MouseLeftButtonDown, MouseLeftButtonUp, Tap, Hold }

    public partial class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> Hold;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>Logical and visual parent (one tree here).</summary>
        internal DependencyObject ParentCore;
        internal bool IsLoaded;

        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>Elements that inherit from this one but are not drawn in it (context menus).</summary>
        internal List<UIElement> LogicalExtras;

        internal IEnumerable<UIElement> InheritanceChildren { get { return LogicalExtras == null ? VisualChildren : VisualChildren.Concat(LogicalExtras); } }

        internal virtual void OnRouted(RoutedKind kind, RoutedEventArgs e) { }

        internal void RaiseRouted(RoutedKind kind, RoutedEventArgs e)
        {
            Media.VisualTreeHelper.Touched = this;
            Bubble(e, el => el.OnRouted(kind, e), el =>
            {
                switch (kind)
                {
                    case RoutedKind.MouseLeftButtonDown: el.MouseLeftButtonDown?.Invoke(el, (MouseButtonEventArgs)e); break;
                    case RoutedKind.MouseLeftButtonUp: el.MouseLeftButtonUp?.Invoke(el, (MouseButtonEventArgs)e); break;
                    case RoutedKind.Tap: el.Tap?.Invoke(el, (GestureEventArgs)e); break;
                    case RoutedKind.Hold: el.Hold?.Invoke(el, (GestureEventArgs)e); break;
                }
            });
        }

        /// <summary>Bubbles an event from this (touched) element up the tree: on each element its class handler, then
        /// its += handlers; Handled stops the rest.</summary>
        internal void Bubble(RoutedEventArgs e, Action<UIElement> classHandler, Action<UIElement> handlers)
        {
            e.OriginalSource = this;
            for (var el = this; el != null && !e.HandledCore; el = el.ParentCore as UIElement)
            {
                classHandler(el);
                if (e.HandledCore) break;
                handlers(el);
            }
        }

        /// <summary>
        /// Raised only on this element in this stub, whereas in Silverlight GotFocus and LostFocus
        /// are routed events that also bubble up to every ancestor.
        /// </summary>
        internal void RaiseFocus(bool got) { (got ? GotFocus : LostFocus)?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        /// <summary>Adopts a child into the tree: inheritance, then Loaded if this element is live.</summary>
        internal void AddChild(UIElement child)
        {
            if (child == null) return;
            child.ParentCore = this;
            child.OnInheritedContextChanged();
            if (IsLoaded) child.RaiseLoaded();
            (this as FrameworkElement)?.QueueLayoutUpdated();
        }

        internal void RemoveChild(UIElement child)
        {
            if (child == null || child.ParentCore != this) return;
            child.ParentCore = null;
            if (child.IsLoaded) child.RaiseUnloaded();
            child.OnInheritedContextChanged();
            (this as FrameworkElement)?.QueueLayoutUpdated();
        }

        internal virtual void OnInheritedContextChanged() { }

        internal virtual void RaiseLoaded()
        {
            IsLoaded = true;
            foreach (var c in VisualChildren.ToList()) if (!c.IsLoaded) c.RaiseLoaded();
        }

        internal virtual void RaiseUnloaded()
        {
            IsLoaded = false;
            foreach (var c in VisualChildren.ToList()) if (c.IsLoaded) c.RaiseUnloaded();
        }

        /// <summary>
        /// Does nothing in this stub, whereas Silverlight runs a measure and arrange pass at once,
        /// which can raise SizeChanged and LayoutUpdated before it returns.
        /// </summary>
        public void UpdateLayout() { }
    }

    public partial class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null, (d, e) => ((Style)e.NewValue)?.ApplyTo((FrameworkElement)d)));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }

        public DependencyObject Parent { get { return ParentCore; } }

        public double ActualWidth { get { return Actual(true); } }
        public double ActualHeight { get { return Actual(false); } }

        /// <summary>
        /// Margins, minimum and maximum sizes and the element's content are ignored here, and an
        /// element with no parent gets the screen size, whereas Silverlight reports 0 until a
        /// layout pass has sized the element.
        /// </summary>
        internal virtual double Actual(bool width)
        {
            var own = width ? Width : Height;
            if (!double.IsNaN(own)) return own;
            var parent = ParentCore as FrameworkElement;
            if (parent != null) return parent.Actual(width);
            return Microsoft.Phone.Controls.PhoneApplicationFrame.ScreenSize(width);
        }

        public ResourceDictionary Resources { get { return resources ?? (resources = new ResourceDictionary()); } set { resources = value; } }
        ResourceDictionary resources;
        internal ResourceDictionary ResourcesIfAny { get { return resources; } }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;

        /// <summary>Names registered by the XAML (or template) that this element is the root of.</summary>
        internal Dictionary<string, object> NameScope;
        /// <summary>The control whose template made this element, for TemplateBinding.</summary>
        internal DependencyObject TemplatedParent;

        /// <summary>
        /// Walks up through every enclosing name scope in this stub, so a name from an outer XAML
        /// is found from inside a template, whereas Silverlight searches only the name scope the
        /// element belongs to.
        /// </summary>
        public object FindName(string name)
        {
            for (DependencyObject el = this; el != null; el = (el as UIElement)?.ParentCore)
            {
                var fe = el as FrameworkElement;
                if (fe != null && fe.NameScope != null && fe.NameScope.TryGetValue(name, out var found)) return found;
            }
            return null;
        }

        internal override object GetUnsetValue(DependencyProperty dp)
        {
            if (dp == DataContextProperty)
            {
                var parent = ParentCore as FrameworkElement;
                return parent != null ? parent.DataContext : null;
            }
            return base.GetUnsetValue(dp);
        }

        internal override void OnPropertyChangedCore(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == DataContextProperty) PropagateDataContext();
            if (e.Property == WidthProperty || e.Property == HeightProperty) RaiseSizeChanged();
        }

        /// <summary>The layout pass that follows a change of the live tree, as on the phone: LayoutUpdated comes through the dispatcher.</summary>
        internal void QueueLayoutUpdated() { if (IsLoaded) Dispatcher?.BeginInvoke(() => LayoutUpdated?.Invoke(this, EventArgs.Empty)); }

        /// <summary>
        /// PreviousSize is always 0 by 0 in this stub, and the event fires at once when Width or
        /// Height is set and on each load, whereas Silverlight raises it after a layout pass with
        /// the real previous size.
        /// </summary>
        internal void RaiseSizeChanged() { SizeChanged?.Invoke(this, new SizeChangedEventArgs(new Size(), new Size(ActualWidth, ActualHeight))); }

        internal override void OnInheritedContextChanged()
        {
            if (bindings != null && bindings.TryGetValue(DataContextProperty, out var own)) { own.Refresh(); return; }
            if (HasLocalValue(DataContextProperty)) { RefreshBindings(); return; }
            PropagateDataContext();
        }

        void PropagateDataContext()
        {
            RefreshBindings();
            foreach (var c in InheritanceChildren.ToList()) c.OnInheritedContextChanged();
        }

        void RefreshBindings()
        {
            foreach (var b in Bindings) if (b.UsesInheritedSource && b.Property != DataContextProperty) b.Refresh();
        }

        internal override void RaiseLoaded()
        {
            (this as Control)?.ApplyTemplate();
            base.RaiseLoaded();
            foreach (var b in Bindings) if (b.UsesInheritedSource) b.Refresh();
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            LayoutUpdated?.Invoke(this, EventArgs.Empty);
            RaiseSizeChanged();
        }

        internal override void RaiseUnloaded()
        {
            base.RaiseUnloaded();
            Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}

namespace System.Windows.Input
{
    public partial class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
        public Point GetPosition(UIElement relativeTo) { return TouchPointIn(relativeTo); }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public partial class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
        public Point GetPosition(UIElement relativeTo) { return TouchPointIn(relativeTo); }
    }
}
