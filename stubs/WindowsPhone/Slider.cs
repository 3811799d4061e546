// Stand-in for Silverlight's RangeBase (System.Windows.Controls.Primitives) and Slider: a value kept between
// Minimum and Maximum, ValueChanged on a change; a horizontal drag across a slider moves its value by the share
// of its width.
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase),
            new PropertyMetadata(0.0, (d, e) => ((RangeBase)d).Coerce()));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase),
            new PropertyMetadata(1.0, (d, e) => ((RangeBase)d).Coerce()));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase),
            new PropertyMetadata(0.0, (d, e) => ((RangeBase)d).Changed((double)e.OldValue, (double)e.NewValue)));

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double SmallChange { get; set; } = 0.1;
        public double LargeChange { get; set; } = 1;
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue) { OriginalSource = this });
        }

        bool coercing;
        double coercedFrom;

        /// <summary>A value outside the range is kept at its end; ValueChanged tells the change as it stands.</summary>
        void Changed(double oldValue, double newValue)
        {
            // The clamped value replaces the requested one for good, so widening the range later
            // does not bring it back. Silverlight's RangeBase remembers the requested Value and
            // Maximum and moves back toward them when Minimum or Maximum changes.
            var kept = Math.Max(Minimum, Math.Min(Math.Max(Minimum, Maximum), newValue));
            if (kept != newValue)
            {
                coercing = true;
                coercedFrom = oldValue;
                try { Value = kept; } finally { coercing = false; }
                return;
            }
            if (coercing) oldValue = coercedFrom;
            if (oldValue != newValue) OnValueChanged(oldValue, newValue);
        }

        void Coerce()
        {
            if (Maximum < Minimum) Maximum = Minimum;
            if (Value < Minimum) Value = Minimum;
            else if (Value > Maximum) Value = Maximum;
        }
    }
}

namespace System.Windows.Controls
{
    public class Slider : Primitives.RangeBase
    {
        public Slider() { Maximum = 10; }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            var length = Orientation == Orientation.Horizontal ? ActualWidth : ActualHeight;
            var moved = Orientation == Orientation.Horizontal ? e.DeltaManipulation.Translation.X : -e.DeltaManipulation.Translation.Y;
            if (length > 0) Value += moved / length * (Maximum - Minimum);
            e.Handled = true;
        }
    }
}
