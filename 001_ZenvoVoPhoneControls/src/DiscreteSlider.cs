using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace ZenvoVo.Phone.Controls
{
    /// <summary>
    /// Represents a control that allows a user to select from a range of discrete values.
    /// </summary>
    public class DiscreteSlider : Control
    {
        public static readonly DependencyProperty ThumbBrushProperty = DependencyProperty.Register("ThumbBrush", typeof(Brush), typeof(DiscreteSlider), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));
		/// <summary>
        /// Gets or sets the thumb brush.
        /// </summary>
        public Brush ThumbBrush
        {
            get { return (Brush)GetValue(ThumbBrushProperty); }
            set { SetValue(ThumbBrushProperty, value); }
        }

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(DiscreteSlider), new PropertyMetadata(100, OnMaximumPropertyChanged));
		/// <summary>
        /// Gets or sets the slider's maximum value.
        /// </summary>
        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        protected static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiscreteSlider source = d as DiscreteSlider;
            source.OnMaximumChanged((int)e.OldValue, (int)e.NewValue);
        }

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(DiscreteSlider), new PropertyMetadata(0, OnMinimumPropertyChanged));
		/// <summary>
        /// Gets or sets the slider's minimum value.
        /// </summary>
        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        protected static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiscreteSlider source = d as DiscreteSlider;
            source.OnMinimumChanged((int)e.OldValue, (int)e.NewValue);
        }

		public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(DiscreteSlider), new PropertyMetadata((double)1, OnStepPropertyChanged));
		/// <summary>
        /// Gets or sets the slider's step interval. Value will round to nearest step on value change events.
        /// </summary>
        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }
        protected static void OnStepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ; // No action taken in event handler
        }

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DiscreteSlider), new PropertyMetadata((double)0, OnValuePropertyChanged));
		/// <summary>
        /// Gets or sets the slider's value. Value triggers a value changed event and rounds to the nearest step multiplier.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        protected static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiscreteSlider source = d as DiscreteSlider;
            source.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteSlider" /> class.
        /// </summary>
        public DiscreteSlider()
        {
            // Selects the default style whose template supplies LayoutRoot, HorizontalTemplate and
            // Thumb.
            DefaultStyleKey = typeof(DiscreteSlider);
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="DiscreteSlider" /> control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
			_layoutRoot    = GetTemplateChild(LayoutRootName)    as Border;
			_horizontalTemplate    = GetTemplateChild(HorizontalTemplateName)    as Grid;
            _thumb         = GetTemplateChild(ThumbName)         as FrameworkElement;

			IsEnabledChanged += new DependencyPropertyChangedEventHandler(DiscreteSlider_IsEnabledChanged);
			
            // Touch handlers and the first fill are set up only when the template supplies
            // LayoutRoot.
            if (null != _layoutRoot)
            {
                ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(onManipulationStarted);
                ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(onManipulationDelta);
                ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(onManipulationCompleted);
				updateSlideVisual();
			}
			// Applies the visual state for the current IsEnabled, since IsEnabledChanged fires
			// only on later changes.
			SetIsEnabled(IsEnabled);
        }

		private void DiscreteSlider_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			SetIsEnabled((bool)e.NewValue);
		}

		private void SetIsEnabled(bool isEnabled)
		{
			if (isEnabled)
			{
				VisualStateManager.GoToState(this, "Normal", false);
			}
			else
			{
				VisualStateManager.GoToState(this, "Disabled", false);
			}
		}

		private void onManipulationStarted(object sender, ManipulationStartedEventArgs e)
		{
			// Marking the gesture handled stops parent controls from also reacting to the drag.
			e.Handled = true;
			// Each gesture starts from the current Value with nothing carried over.
			_cumulativeChange = 0;
		}

		private void onManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			e.Handled = true;
			_cumulativeChange += e.DeltaManipulation.Translation.X;
			// Converts the pixels dragged since the last value change into a fraction of the track
			// width. For example, a 40 px drag on a 400 px track moves the ratio by 0.1.
			double slideAmount = _cumulativeChange / _horizontalTemplate.ActualWidth;
			double currentRatio = (Value - Minimum) / (Maximum - Minimum);
			double desiredRatio = Math.Min(Math.Max(0d, currentRatio + slideAmount), 1d);
			double desiredValue = (desiredRatio) * (Maximum - Minimum) + Minimum;
			// Rounds to a whole multiple of Step counted from zero, not from Minimum. With Minimum
			// 1 and Step 5, a desired 7 becomes 5.
			double roundDesiredvalue = (int)Math.Round(desiredValue / Step) * Step;
			// Small drags keep adding up in _cumulativeChange until they cross half a step, so
			// slow drags still move the value.
			if (roundDesiredvalue != Value)
			{
				Value = roundDesiredvalue;
				// The new Value already includes the distance dragged so far. Clearing the total
				// here keeps that distance from being added a second time on the next delta.
				_cumulativeChange = 0;
			}
		}

		void onManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			e.Handled = true;
			// Only a tap with no movement jumps to the touched point. Drags are already applied by
			// onManipulationDelta.
			if (e.TotalManipulation.Translation != new Point(0, 0))
			{
				return;
			}

			// ManipulationOrigin is relative to the manipulation container. It must be mapped into
			// _layoutRoot before it can be compared with the track width.
			GeneralTransform gt = e.ManipulationContainer.TransformToVisual(_layoutRoot);
			Point p = gt.Transform(e.ManipulationOrigin);
			double desiredValue = p.X / _horizontalTemplate.ActualWidth * (Maximum - Minimum) + Minimum;
			// Clamped before rounding so a tap past either end lands on Minimum or Maximum rather
			// than off the track.
			desiredValue = Math.Max(Minimum, Math.Min(desiredValue, Maximum));
			double roundDesiredvalue = (int)Math.Round(desiredValue / Step) * Step;
			if (roundDesiredvalue != Value)
			{
				Value = roundDesiredvalue;
				_cumulativeChange = 0;
			}
		}

		/// <summary>
        /// Occurs when the value changed.
        /// </summary>
		public event RoutedPropertyChangedEventHandler<double> ValueChanged;
		/// <summary>
        /// Returns information about the value changed event.
        /// </summary>
		/// <param name="oldValue">Returns the slider's previous value.</param>
		/// <param name="newValue">Returns the slider's new value.</param>
		protected virtual void OnValueChanged(double oldValue, double newValue)
		{
			// An out-of-range value is replaced by its clamped value. Setting Value again
			// re-enters this method, so listeners see only the clamped change, and its reported
			// old value is the out-of-range one.
			if (newValue < Minimum || newValue > Maximum)
			{
                Value = Math.Min(Maximum, Math.Max(Minimum, newValue));
				return;
			}

			updateSlideVisual();
            RoutedPropertyChangedEventHandler<double> handler = ValueChanged;
			if (handler != null)
			{
				handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
			}
		}

		/// <summary>
        /// Returns information about the maximum changed event.
        /// </summary>
		/// <param name="oldMaximum">Returns the slider's previous maximum.</param>
		/// <param name="newMaximum">Returns the slider's new maximum.</param>
		protected virtual void OnMaximumChanged(int oldMaximum, int newMaximum)
		{
			// Keeps Maximum - Minimum positive, which every ratio and fill calculation divides by.
			if (newMaximum <= Minimum)
			{
				throw new Exception("Maximum must be greater than Minimum");
			}
			// Value is kept within the new range, and the fill is redrawn for it.
			Value = Math.Min(Value, newMaximum);
			updateSlideVisual();
		}

		/// <summary>
        /// Returns information about the minimum changed event.
        /// </summary>
		/// <param name="oldMinimum">Returns the slider's previous minimum.</param>
		/// <param name="newMinimum">Returns the slider's new minimum.</param>
		protected virtual void OnMinimumChanged(int oldMinimum, int newMinimum)
		{
            // Same rule as OnMaximumChanged, checked from the other side.
            if (newMinimum >= Maximum)
            {
                throw new Exception("Minimum cannot be greater than or equal to Maximum");
            }
            Value = Math.Max(Value, newMinimum);
            updateSlideVisual();
		}

		private void updateSlideVisual()
		{
			// Value can change before the template is applied. The fill is then drawn later from
			// OnApplyTemplate.
			if (null == _horizontalTemplate)
			{
				return;
			}

			// Fill ratio rounded to two decimals. With Minimum 0, Maximum 100 and Value 37, the
			// filled column gets 0.37 star and the rest gets 0.63 star.
			double width = Math.Round((Value - Minimum) / (Maximum - Minimum), 2);
			_horizontalTemplate.ColumnDefinitions[0].Width = new GridLength(width, GridUnitType.Star);
			_horizontalTemplate.ColumnDefinitions[1].Width = new GridLength(1-width, GridUnitType.Star);
		}

        private const string HorizontalTemplateName = "HorizontalTemplate";
        private const string LayoutRootName         = "LayoutRoot";
        private const string ThumbName              = "Thumb";
		private Grid _horizontalTemplate;
		private Border _layoutRoot;
        private FrameworkElement _thumb;
		private double _cumulativeChange;
    }
}
