/*
 * Shows a looping carousel that keeps the selected item in the middle of five slots in a
 * horizontal StackPanel, with its wrapped-around neighbours on either side. Items mirrors
 * ItemsSource and follows its collection-change notifications. Once the template is applied, a
 * horizontal drag moves the panel's TranslateTransform; passing half an item width, or a flick on
 * release, animates the panel one slot left or right. When the animation completes, SelectedItem
 * becomes that slot's content, the panel jumps back to the middle slot without animation, and the
 * slots are refilled around the new selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZenvoVo.Phone.Controls
{
    /// <summary>
    /// Only the slot contents change when the selection moves; the five presenters themselves are
    /// created once and stay in place, and the panel always rests at slot 2.
    /// </summary>
    public class SlideControl : Control
    {
        #region dependency properties

        public TimeSpan AnimationDuration
        {
            get { return (TimeSpan)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        /// <summary>
        /// The duration is read once, when OnApplyTemplate builds the storyboard, so its change
        /// callback has nothing to update.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty =
            DependencyProperty.Register(
            "AnimationDuration",
            typeof(TimeSpan),
            typeof(SlideControl),
            new PropertyMetadata(TimeSpan.FromMilliseconds(500), OnAnimationDurationPropertyChanged));

        protected static void OnAnimationDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { }

        /// <summary>
        /// Width of each slot as a fraction of the control's ActualWidth; with 480 wide and 0.8,
        /// each presenter is 384 wide and one slot step moves the panel by 384.
        /// </summary>
        public double ItemWidthRatio
        {
            get { return (double)this.GetValue(ItemWidthRatioProperty); }
            set { this.SetValue(ItemWidthRatioProperty, value); }
        }

        public static readonly DependencyProperty ItemWidthRatioProperty =
            DependencyProperty.Register(
            "ItemWidthRatio",
            typeof(double),
            typeof(SlideControl),
            new PropertyMetadata(1.0, OnItemWidthRatioPropertyChanged));

        /// <summary>
        /// Both updates return early until the template and panel exist, so the ratio can be set
        /// from XAML before that.
        /// </summary>
        protected static void OnItemWidthRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SlideControl;
            control.updateItemPresenterSize();
            control.updateItemContainer();
        }


        /// <summary>
        /// Only written by OnSelectedItemChanged; its own callback is empty, so setting it does not
        /// move the selection.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
            "SelectedIndex",
            typeof(int),
            typeof(SlideControl),
            new PropertyMetadata(OnSelectedIndexChanged));

        protected static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
            "SelectedItem",
            typeof(object),
            typeof(SlideControl),
            new PropertyMetadata(OnSelectedItemChanged));

        /// <summary>
        /// Selection is tracked by the item's position in Items, and SelectionChanged is raised
        /// only when that position differs, which also refills the slots.
        /// </summary>
        protected static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SlideControl;

            int newValue = control.Items.IndexOf(e.NewValue);
            int oldValue = control.Items.IndexOf(e.OldValue);

            // Reassigning the same value does not re-enter this callback, so this only brings
            // SelectedIndex in line.
            if (newValue != -1)
            {
                control.SelectedItem = control.Items[newValue];
                control.SelectedIndex = newValue;
            }

            // An item not in Items yields -1, so replacing a listed item with an unlisted one (or
            // the reverse) still raises the event.
            if (newValue != oldValue)
            {
                var args = new RoutedPropertyChangedEventArgs<Object>(e.OldValue, e.NewValue);
                control.OnSelectionChanged(args);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(SlideControl),
            new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Forwards to the instance overload, which swaps the collection-change subscription and
        /// reloads Items.
        /// </summary>
        protected static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SlideControl;
            control.OnItemsSourceChanged(e.NewValue, e.OldValue);
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(SlideControl),
            new PropertyMetadata(OnItemTemplateChanged));

        protected static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { }

        #endregion dependency properties

        #region constructor

        /// <summary>
        /// Items starts empty so the refresh methods can read Count before any ItemsSource is set.
        /// </summary>
        public SlideControl()
        {
            this.DefaultStyleKey = typeof(SlideControl);

            Items = new List<Object>();
            _isTemplateApplied = false;
        }

        #endregion constructor

        #region override / event

        /// <summary>
        /// The template must contain a StackPanel with this name; otherwise the control never wires
        /// its gestures or slots.
        /// </summary>
        internal const string ContainerPanelName = "ContainerPanel";

        protected StackPanel _containerPanel;
        protected Storyboard _scrollStoryboard;
        /// <summary>
        /// Guards updateItemPresenterSize, which would otherwise walk the panel's children before
        /// the panel is looked up.
        /// </summary>
        protected bool _isTemplateApplied;

        /// <summary>
        /// The order matters: the transform must exist before the storyboard targets its X
        /// property, and the five presenters must exist before updateItemContainer writes to
        /// Children[0] through Children[4].
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _isTemplateApplied = true;

            // 대상 Control 지정
            _containerPanel = GetTemplateChild(ContainerPanelName) as StackPanel;

            if (_containerPanel == null)
                return;

            SetTranslateTransform(_containerPanel);
            LinkEvents();
            SetContentPresenters();
            SetScrollStoryboard();

            updateItemPresenterSize();
            updateItemContainer();
        }

        #region manipulation event handler

        private bool _dragging = false;

        /// <summary>
        /// A gesture that starts while the slide animation runs is ignored entirely, because
        /// _dragging stays false for its delta and completion.
        /// </summary>
        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;

            if (_scrollStoryboard.GetCurrentState() == ClockState.Active)
                return;

            // Stops the slot contents from taking taps while the panel is being dragged;
            // completion or the storyboard's end restores it.
            _containerPanel.IsHitTestVisible = false;
            _dragging = true;
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;

            if (!_dragging)
                return;

            if (_scrollStoryboard.GetCurrentState() == ClockState.Active)
                return;

            // The threshold is half a slot width: with 480 wide and ratio 1, a drag of more than
            // 240 triggers the slide.
            if (Math.Abs(e.CumulativeManipulation.Translation.X) > (ActualWidth * ItemWidthRatio) / 2.0)
            {
                // Dragging right reveals the left neighbour, so the panel slides to slot 1;
                // dragging left slides to slot 3.
                if (e.CumulativeManipulation.Translation.X > 0)
                {
                    ScrollTo(1, true);
                }
                else if (e.CumulativeManipulation.Translation.X < 0)
                {
                    ScrollTo(3, true);
                }

                // Ending the drag here makes the completion handler skip its own scroll; hit
                // testing stays off until the storyboard finishes.
                _dragging = false;
            }
            else
            {
                (_containerPanel.RenderTransform as TranslateTransform).X += e.DeltaManipulation.Translation.X;
            }
        }

        /// <summary>
        /// Reached only for drags that stayed under the half-width threshold.
        /// </summary>
        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Handled = true;

            if (!_dragging)
                return;

            // The gesture ends here, so a later one that starts during the slide stays ignored.
            _dragging = false;

            if (_scrollStoryboard.GetCurrentState() == ClockState.Active)
                return;

            _containerPanel.IsHitTestVisible = true;

            // move animation
            if (e.TotalManipulation.Translation != new Point(0, 0))
            {
                // On release the direction comes from the final velocity, not the distance, so a
                // short flick still changes the item, and a zero velocity animates back to the
                // middle slot.
                if (e.FinalVelocities.LinearVelocity.X > 0)
                {
                    ScrollTo(1, true);
                }
                else if (e.FinalVelocities.LinearVelocity.X < 0)
                {
                    ScrollTo(3, true);
                }
                else
                {
                    // A release with no translation at all (a tap) leaves the panel untouched.
                    ScrollTo(2, true);
                }
            }
        }

        #endregion manipulation event handler

        /// <summary>
        /// Each resize clips drawing to the control's bounds, so the off-screen slots of the wide
        /// panel stay hidden, then resizes the slots and jumps back to the middle slot.
        /// </summary>
        private void onSlideControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Clip = new RectangleGeometry { Rect = new Rect(0, 0, ActualWidth, ActualHeight) };
            updateItemPresenterSize();
            ScrollTo(2, false);
        }
        #endregion  override

        #region method

        /// <summary>
        /// The argument is only read; a newly created transform is assigned to _containerPanel.
        /// </summary>
        private void SetTranslateTransform(FrameworkElement element)
        {
            var transform = element.RenderTransform as TranslateTransform;

            if (transform == null)
            {
                transform = new TranslateTransform();
                _containerPanel.RenderTransform = transform;
            }
        }

        private void LinkEvents()
        {
            ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(OnManipulationStarted);
            ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(OnManipulationCompleted);
            ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta);
            SizeChanged += new SizeChangedEventHandler(onSlideControlSizeChanged);
        }

        /// <summary>
        /// A single DoubleAnimation on the panel's TranslateTransform.X, eased out; ScrollTo sets
        /// its To value before each run.
        /// </summary>
        private void SetScrollStoryboard()
        {
            _scrollStoryboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation
            {
                Duration = new Duration(AnimationDuration),
                EasingFunction = new QuarticEase
                {
                    EasingMode = EasingMode.EaseOut
                }
            };

            Storyboard.SetTarget(animation, _containerPanel);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            _scrollStoryboard.Children.Add(animation);
            _scrollStoryboard.Completed += new EventHandler(onScrollStoryboardCompleted);
        }

        /// <summary>
        /// The slot count that updateItemContainer and ScrollTo's slot numbers 1, 2 and 3 rely on.
        /// </summary>
        private readonly int ItemCount = 5;

        /// <summary>
        /// Each presenter takes the ItemTemplate value present at this moment.
        /// </summary>
        private void SetContentPresenters()
        {
            for (int i = 0; i < ItemCount; i++)
            {
                ContentPresenter contentPresenter = new ContentPresenter() { ContentTemplate = ItemTemplate };
                _containerPanel.Children.Add(contentPresenter);
            }
        }

        private void updateItemPresenterSize()
        {
            if (!_isTemplateApplied)
                return;

            foreach (ContentPresenter contentPresenter in _containerPanel.Children)
            {
                // Height follows the control, width follows the ratio, so ScrollTo's offsets line
                // up with slot edges.
                contentPresenter.Width = ActualWidth * ItemWidthRatio;
                contentPresenter.Height = ActualHeight;
            }
        }

        /// <summary>
        /// A local copy of ItemsSource; the slot mapping and selection lookup use this list, not
        /// the source.
        /// </summary>
        public List<Object> Items { get; private set; }

        /// <summary>
        /// Fills the five slots with the items at center-2 through center+2, wrapping at both ends
        /// of Items, and leaves only the middle slot hit-testable.
        /// </summary>
        private void updateItemContainer()
        {
            // With no items the slots keep whatever content they last had.
            if (_containerPanel == null || Items.Count == 0)
                return;

            int center = 0;
            int left = 0;
            int leftLeft = 0;
            int right = 0;
            int rightRight = 0;

            // A null selection shows Items[0] in the middle without setting SelectedItem.
            if (SelectedItem != null)
            {
                center = Items.IndexOf(SelectedItem);

                if (center == -1) // item이 변경되어 selectedItem에 반영되지 못한 item이 있을 경우
                {
                    // Setting Items[0] raises SelectionChanged, which re-enters this method with
                    // center 0 before the outer call fills the same slots again.
                    SelectedItem = null;
                    SelectedItem = Items[0];

                    center = 0;
                }
            }

            // Wrapping example with 3 items and center 0: left 2, leftLeft 1, right 1, rightRight
            // 2; with one item every slot shows Items[0].
            left = center - 1;
            if (left < 0)
                left = Items.Count - 1;

            leftLeft = left - 1;
            if (leftLeft < 0)
                leftLeft = Items.Count - 1;

            right = center + 1;
            if (right >= Items.Count)
                right = 0;

            rightRight = right + 1;
            if (rightRight >= Items.Count)
                rightRight = 0;

            (_containerPanel.Children[0] as ContentPresenter).Content = Items[leftLeft];
            (_containerPanel.Children[1] as ContentPresenter).Content = Items[left];
            (_containerPanel.Children[2] as ContentPresenter).Content = Items[center];
            (_containerPanel.Children[3] as ContentPresenter).Content = Items[right];
            (_containerPanel.Children[4] as ContentPresenter).Content = Items[rightRight];

            (_containerPanel.Children[0] as ContentPresenter).IsHitTestVisible = false;
            (_containerPanel.Children[1] as ContentPresenter).IsHitTestVisible = false;
            (_containerPanel.Children[3] as ContentPresenter).IsHitTestVisible = false;
            (_containerPanel.Children[4] as ContentPresenter).IsHitTestVisible = false;
            (_containerPanel.Children[2] as ContentPresenter).IsHitTestVisible = true;
        }

        /// <summary>
        /// Slot numbers run 0 to 4; slot 2 is the resting position that shows the selected item.
        /// </summary>
        protected void ScrollTo(int index, bool useTransition)
        {
            // Slot i sits i slot widths from the panel's left edge, so with width 480 and ratio 1,
            // slot 2 is at -960 and slot 1 at -480.
            double xTranslate = -index * ActualWidth * ItemWidthRatio;

            if (useTransition)
            {
                // Remembered so the completion handler knows which slot's content becomes the
                // selection.
                _newIndex = index;
                (_scrollStoryboard.Children[0] as DoubleAnimation).To = xTranslate;
                _scrollStoryboard.Begin();
            }
            else
            {
                (_containerPanel.RenderTransform as TranslateTransform).X = xTranslate;
            }
        }

        #endregion method

        #region public event

        public event RoutedPropertyChangedEventHandler<Object> SelectionChanged;

        /// <summary>
        /// Handlers run before the slots are refilled, so they still see the old contents.
        /// </summary>
        protected virtual void OnSelectionChanged(RoutedPropertyChangedEventArgs<Object> args)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, args);

            updateItemContainer();
        }

        /// <summary>
        /// Subscribing by a new delegate and removing by another works because delegates for the
        /// same method and target compare equal.
        /// </summary>
        protected void OnItemsSourceChanged(object newValue, object oldValue)
        {
            if (newValue is INotifyCollectionChanged)
                (newValue as INotifyCollectionChanged).CollectionChanged += new NotifyCollectionChangedEventHandler(onCollectionChanged);

            if (oldValue is INotifyCollectionChanged)
                (oldValue as INotifyCollectionChanged).CollectionChanged -= new NotifyCollectionChangedEventHandler(onCollectionChanged);

            // Items is rebuilt from the property value rather than newValue, which at this point
            // hold the same collection.
            Items.Clear();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    Items.Add(item);
                }
            }

            updateItemContainer();
        } 

        /// <summary>
        /// Changes are applied to Items by value, not by index: additions go to the end and
        /// removals drop the first equal item.
        /// </summary>
        private void onCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var item in e.NewItems)
                        {
                            Items.Add(item);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var item in e.OldItems)
                        {
                            Items.Remove(item);
                        }
                    }
                    break;

                // Reset empties Items, after which the refresh below returns without touching the
                // slots.
                case NotifyCollectionChangedAction.Reset:
                    {
                        Items.Clear();
                    }
                    break;
            }

            // Replace and Move leave Items as it was; only this refresh runs for them.
            updateItemContainer();
        }

        #endregion public event

        #region animation event

        /// <summary>
        /// Holds the target slot between ScrollTo and the storyboard's completion.
        /// </summary>
        private int _newIndex = 0;

        /// <summary>
        /// Turns the finished slide into a selection change, then resets the panel to the middle
        /// slot so the next drag starts from the same position.
        /// </summary>
        private void onScrollStoryboardCompleted(object sender, EventArgs e)
        {
            // This assignment refills the slots around the new item before the jump below, so the
            // item keeps its place on screen.
            SelectedItem = (_containerPanel.Children[_newIndex] as ContentPresenter).Content;
            // A finished storyboard holds its end value over X until stopped, which would hide the jump.
            _scrollStoryboard.Stop();
            ScrollTo(2, false);

            // Restores the hit testing that OnManipulationStarted turned off, including for drags
            // that ended in OnManipulationDelta.
            _containerPanel.IsHitTestVisible = true;
        }

        #endregion animation event

    }
}
