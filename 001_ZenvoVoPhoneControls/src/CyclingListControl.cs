/*
 * Shows a list of items as a horizontal strip of content presenters that the user drags, flings or
 * taps to select one, wrapping from the last item to the first and back. Items come from
 * ItemsSource, copied into Items, and UpdateItemContainer builds one presenter per item, then
 * waits for a layout pass to measure the strip. When the strip is wider than the control, bitmap
 * copies of its tail and head are placed before and after it so the wrap looks continuous.
 * Scrolling moves a TranslateTransform on the container, either directly or through a storyboard.
 * The manipulation handlers pick the next presenter, scroll to it and set SelectedItem, whose
 * change callback restyles the presenters and raises SelectionChanged, while the
 * _isUpdatingContainer, _isScrolling and _isManipulating flags keep a selection change from
 * starting its own scroll during a rebuild, scroll or drag.
 */
namespace ZenvoVo.Phone.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Content set in XAML goes to Items; the template must supply a StackPanel named
    /// ContainerPanel, or the control builds no presenters at all.
    /// </summary>
    [TemplatePart(Name = ContainerPanelName, Type = typeof(StackPanel))]
    [ContentProperty("Items")]
    public class CyclingListControl : Control
    {
        #region Fields
        
        /// <summary>
        /// The direction.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register(
            "Direction", 
            typeof(int), 
            typeof(CyclingListControl), 
            new PropertyMetadata(0));

        /// <summary>
        /// The selected index property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", 
            typeof(int), 
            typeof(CyclingListControl), 
            new PropertyMetadata(OnSelectedIndexChanged));

        /// <summary>
        /// The selected item property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", 
            typeof(object), 
            typeof(CyclingListControl), 
            new PropertyMetadata(OnSelectedItemChanged));

        /// <summary>
        /// The data source for cycling panel.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", 
            typeof(IEnumerable), 
            typeof(CyclingListControl), 
            new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// The selected item template property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemTemplateProperty = DependencyProperty.Register(
            "SelectedItemTemplate", 
            typeof(DataTemplate), 
            typeof(CyclingListControl), 
            new PropertyMetadata(OnSelectedItemTemplateChanged));

        /// <summary>
        /// The item template property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", 
            typeof(DataTemplate), 
            typeof(CyclingListControl), 
            new PropertyMetadata(OnItemTemplateChanged));

        /// <summary>Represents the name for ContainerPanel part in CyclingList control</summary>
        internal const string ContainerPanelName = "ContainerPanel";

        /// <summary>List of content presenters that represents each item in CyclingList control</summary>
        protected List<ContentPresenter> CyclingListItems;

        /// <summary>Represents a template part that called "ContainerPanel"</summary>
        protected StackPanel ContainerPanel;

        /// <summary>Represents nested panel inside ContainerPanel</summary>
        protected StackPanel ItemsPanel;

        /// <summary>Represents an object that holds an image for smooth preview when manipulation started</summary>
        protected Image LeftDummyImage;

        /// <summary>Represents an object that holds an image for smooth preview when manipulation started</summary>
        protected Image RightDummyImage;

        /// <summary>Represents a storyboard for scrolling animation</summary>
        protected Storyboard ScrollStoryboard;

        /// <summary>Indicates whether the items are wider than the control</summary>
        protected bool IsOverflow;
        
        /// <summary>
        /// The single animation in ScrollStoryboard, driving X of the container's
        /// TranslateTransform; drag steps and ScrollTo each rewrite its Duration and By before
        /// beginning the storyboard.
        /// </summary>
        private DoubleAnimation animation;

        /// <summary>Keeps track of the loaded status</summary>
        private bool _isLoaded;

        /// <summary>Keeps track of the manipulation status</summary>
        private bool _isManipulating;

        /// <summary>Keeps track of the rebuilding status</summary>
        private bool _isUpdatingContainer;

        /// <summary>Keeps track of the scrolling status</summary>
        private bool _isScrolling;

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        public int Direction 
        {
            // Holds the sign of the last scroll: ScrollTo sets 1 or -1 from the target item's left
            // edge when it animates, and 0 for a direct jump.
            get
            {
                return (int) this.GetValue(DirectionProperty);
            }

            set
            {
                this.SetValue(DirectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected index.
        /// </summary>
        /// <value>
        /// The selected index.
        /// </value>
        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }

            set
            {
                this.SetValue(SelectedIndexProperty, value);
            }
        }

        protected static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public object SelectedItem
        {
            get
            {
                return this.GetValue(SelectedItemProperty);
            }

            set
            {
                this.SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Items are matched with IndexOf, so by Equals; when the new value equals an item, it is
        /// replaced by the instance stored in Items, which re-enters this callback.
        /// </summary>
        protected static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cyclingListControl = d as CyclingListControl;

            int newValueIndex = cyclingListControl.Items.IndexOf(e.NewValue);
            int oldValueIndex = cyclingListControl.Items.IndexOf(e.OldValue);
            
            if (newValueIndex != -1)
            {
                cyclingListControl.SelectedItem = cyclingListControl.Items[newValueIndex];
            }

            // E.g. setting an equal copy of item 2 re-enters with old = the copy and new =
            // Items[2], both at index 2, so only the outer call raises SelectionChanged; going
            // from one value missing from Items to another (both -1) raises nothing.
            if (newValueIndex != oldValueIndex)
            {
                var routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue);
                cyclingListControl.OnSelectionChanged(routedPropertyChangedEventArgs);
            }
        }

        /// <summary>
        /// Gets or sets the data source for cycling panel.
        /// </summary>
        /// <value>
        /// The items source.
        /// </value>
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(ItemsSourceProperty);
            }

            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// All the work happens in the instance method, which refills Items and rebuilds the
        /// presenters.
        /// </summary>
        protected static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cyclingListControl = d as CyclingListControl;
            cyclingListControl.OnItemsSourceChanged();
        }

        /// <summary>
        /// Gets or sets the selected item template.
        /// </summary>
        /// <value>
        /// The selected item template.
        /// </value>
        public DataTemplate SelectedItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(SelectedItemTemplateProperty);
            }

            set
            {
                this.SetValue(SelectedItemTemplateProperty, value);
            }
        }
        protected static void OnSelectedItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets the item template.
        /// </summary>
        /// <value>
        /// The item template.
        /// </value>
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ItemTemplateProperty);
            }

            set
            {
                this.SetValue(ItemTemplateProperty, value);
            }
        }
        protected static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public List<object> Items { get; private set; }

        #endregion
        #region Public Events
        /// <summary>
        /// Occurs when selection changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> SelectionChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Items starts empty; no presenters exist until a template supplies ContainerPanel.
        /// </summary>
        public CyclingListControl()
        {
            this.DefaultStyleKey = typeof(CyclingListControl);
            this.IsOverflow = false;

            Items = new List<object>();

            Loaded += (d, e) => { _isLoaded = true; };
            Unloaded += (d, e) => { _isLoaded = false; };
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Returns early without a ContainerPanel, leaving CyclingListItems null, which
        /// OnSelectionChanged checks. Otherwise it creates the inner horizontal strip, the
        /// transform, the manipulation handlers and the storyboard, and ends by building the
        /// presenters.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ContainerPanel = GetTemplateChild(ContainerPanelName) as StackPanel;
            
            if (ContainerPanel == null)
            {
                return;
            }

            CyclingListItems = new List<ContentPresenter>();
            ItemsPanel = new StackPanel { Orientation = Orientation.Horizontal };

            // An existing TranslateTransform is reused; any other or no transform is replaced,
            // since every scroll casts RenderTransform to TranslateTransform.
            var translateTransform = ContainerPanel.RenderTransform as TranslateTransform;
            if (translateTransform == null)
            {
                translateTransform = new TranslateTransform();
                ContainerPanel.RenderTransform = translateTransform;
            }

            ManipulationCompleted += OnManipulationCompleted;
            ManipulationDelta += OnManipulationDelta;
            ManipulationStarted += OnManipulationStarted;

            ScrollStoryboard = new Storyboard();
            animation = new DoubleAnimation();

            animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            animation.EasingFunction = new QuarticEase();
            Storyboard.SetTarget(animation, ContainerPanel);
            // Targeting the container rather than the strip moves the dummy images and the strip
            // together.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            ScrollStoryboard.Children.Add(animation);
            ScrollStoryboard.Completed += OnScrollStoryboardCompleted;

            // The clip follows the actual size, so it needs no explicit Width and Height and keeps up
            // with later resizes.
            SizeChanged += (s, e) => Clip = new RectangleGeometry { Rect =  new Rect(0, 0, this.ActualWidth, this.ActualHeight) };

            // Built here too, because Items may have been filled from ItemsSource before the
            // template part existed, when UpdateItemContainer returned early.
            UpdateItemContainer();
        }

        #region Manipulation events

        /// <summary>
        /// A new drag is ignored while one is already tracked or a scroll animation is still
        /// running, so the strip is not grabbed in the middle of a snap.
        /// </summary>
        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;

            if (_isManipulating || ScrollStoryboard.GetCurrentState() == ClockState.Active)
            {
                return;
            }

            _isManipulating = true;
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;

            // Drag steps only move the strip when it overflows; a strip that fits stays in place.
            if (!_isManipulating || !IsOverflow)
            {
                return;
            }

            var translatePoint = e.CumulativeManipulation.Translation;

            ContentPresenter nextItem;
            // Snaps once the total drag passes half the selected presenter's width, e.g. 110 px
            // against a 200 px presenter; Math.Max falls back to presenter 0 when SelectedItem is
            // not in Items. Items and CyclingListItems share indexes because both are filled by
            // the same loop in UpdateItemContainer.
            if (Math.Abs(translatePoint.X) > (CyclingListItems[Math.Max(Items.IndexOf(SelectedItem), 0)]).ActualWidth / 2)
            {
                // A drag to the left (negative X) gives the following item, a drag to the right
                // the previous one.
                nextItem = this.FindNextItem(Math.Sign(e.CumulativeManipulation.Translation.X));
                this.ScrollTo(nextItem, true);

                if (nextItem != null)
                {
                    // Set after ScrollTo has raised _isScrolling, so OnSelectionChanged does not
                    // start a second, direct scroll.
                    SelectedItem = Items[CyclingListItems.IndexOf(nextItem)];   
                }

                // Clearing the flag ends this drag: later deltas and the completed event then do
                // nothing.
                _isManipulating = false;
            }
            else 
            {
                // Below the threshold the strip follows the finger: each step is animated by its
                // own distance at 600 px per second, e.g. a 30 px step over 0.05 s.
                animation.Duration = TimeSpan.FromSeconds((Math.Abs(e.DeltaManipulation.Translation.X) / 600));
                animation.By = e.DeltaManipulation.Translation.X;
                ScrollStoryboard.Begin();
            }
        }

        /// <summary>
        /// Returns the presenter after the selected one for a negative direction, the one before it
        /// for a positive direction, and null for zero. Passing an end wraps: with 5 items, index 4
        /// moving on gives 0 and index 0 moving back gives 4. On a wrap the transform jumps by the
        /// strip width onto the copy showing the same pixels, so the following scroll keeps moving
        /// the same way.
        /// </summary>
        private ContentPresenter FindNextItem(int direction)
        {
            ContentPresenter nextItem = null;

            if (direction < 0)
            {
                var nextIndex = Items.IndexOf(SelectedItem) + 1;

                if (nextIndex == CyclingListItems.Count)
                {
                    nextIndex = 0;
                    if (IsOverflow)
                    {
                        (ContainerPanel.RenderTransform as TranslateTransform).X += ItemsPanel.ActualWidth;
                    }
                }

                nextItem = CyclingListItems[nextIndex];
            }
            else if (direction > 0)
            {
                var nextIndex = Items.IndexOf(SelectedItem) - 1;

                if (nextIndex == -1)
                {
                    nextIndex += CyclingListItems.Count;
                    if (IsOverflow)
                    {
                        (ContainerPanel.RenderTransform as TranslateTransform).X -= ItemsPanel.ActualWidth;
                    }
                }

                // False when SelectedItem is not in Items, since the index is then -2, and also
                // when there are no presenters; the result stays null.
                if (nextIndex >= 0)
                {
                    nextItem = (CyclingListItems[nextIndex]);                    
                }
            }

            return nextItem;
        }

        /// <summary>
        /// Attached to the control, each presenter and each dummy image, so sender tells where a
        /// tap landed. Does nothing unless a drag is still tracked; a snap in OnManipulationDelta
        /// has already cleared it.
        /// </summary>
        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Handled = true;

            if (!_isManipulating)
            {
                return;
            }

            ContentPresenter nextItem = null;
            // A completion with no translation at all is treated as a tap.
            if (e.TotalManipulation.Translation == new Point(0, 0))
            {
                if (CyclingListItems.Contains(sender as ContentPresenter))
                {
                    nextItem = sender as ContentPresenter;
                }
                else
                {
                    // A tap on a copy picks the matching real presenter and moves the transform by
                    // the strip width so that presenter stands where the copy was, before the
                    // scroll to it starts.
                    if (sender == this.LeftDummyImage)
                    {
                        // The left copy shows the strip's tail, so its points lie that much further
                        // into the strip.
                        double tail = ItemsPanel.ActualWidth - Math.Min(ItemsPanel.ActualWidth, this.ActualWidth);
                        // With a 1000 px strip in a 480 px control the tail is 520, so a tap at x
                        // = 100 on the left copy maps to x = 620 in the strip.
                        nextItem = this.FindTappedItem(new Point(e.ManipulationOrigin.X + tail, e.ManipulationOrigin.Y));
                        (ContainerPanel.RenderTransform as TranslateTransform).X -= ItemsPanel.ActualWidth;
                    }
                    else if (sender == this.RightDummyImage)
                    {
                        // The right copy begins with the strip's head, so its points map straight
                        // onto the strip.
                        nextItem = this.FindTappedItem(e.ManipulationOrigin);
                        (ContainerPanel.RenderTransform as TranslateTransform).X += ItemsPanel.ActualWidth;
                    }
                }
            }
            else
            {
                // A release with speed of 150 or more along X moves one item in the fling's
                // direction; a slower release snaps back to the current selection.
                if (Math.Abs(e.FinalVelocities.LinearVelocity.X) >= 150)
                {
                    nextItem = this.FindNextItem(Math.Sign(e.FinalVelocities.LinearVelocity.X));
                }
                else
                {
                    var index = Math.Max(Items.IndexOf(SelectedItem), 0);
                    nextItem = CyclingListItems[index];
                }
            }

            if (nextItem != null)
            {
                this.ScrollTo(nextItem, true);
                SelectedItem = Items[CyclingListItems.IndexOf(nextItem)];
            }

            _isManipulating = false;
        }

        /// <summary>
        /// Walks the presenters left to right, summing their widths, and returns the one whose span
        /// holds point.X. Bounds are exclusive, so with widths 100 and 150, x = 120 gives the
        /// second presenter, while x = 100, a negative x or a point past 250 gives null and the
        /// caller leaves the selection alone.
        /// </summary>
        private ContentPresenter FindTappedItem(Point point)
        {
            double offset = 0;
            ContentPresenter item = null;

            double width = 0;
            foreach (var presenter in CyclingListItems)
            {
                width = presenter.ActualWidth;
                if (point.X > offset && point.X < offset + width)
                {
                    item = presenter;
                    break;
                }
                else
                {
                    offset += width;
                }
            }
            
            return item;
        }

        #endregion
        #endregion

        #region Protected Methods

        /// <summary>
        /// Rebuilds the strip from Items: drops the old presenters and dummy images with their
        /// handlers, then adds one presenter per item, all using ItemTemplate until UpdateItemStyle
        /// runs. Relies on OnApplyTemplate having created ItemsPanel and CyclingListItems, which it
        /// does whenever ContainerPanel is set.
        /// </summary>
        private void UpdateItemContainer()
        {
            if (ContainerPanel == null)
            {
                return;
            }

            // While this flag is set, style updates and scroll-on-select are skipped until the
            // layout handler clears it.
            _isUpdatingContainer = true;

            ContainerPanel.Children.Clear();
            ItemsPanel.Children.Clear();
            // Handlers come off before the old presenters are dropped, so a discarded presenter no
            // longer reaches OnManipulationCompleted.
            CyclingListItems.ForEach(item => item.ManipulationCompleted -= OnManipulationCompleted);
            CyclingListItems.Clear();

            if (this.LeftDummyImage != null)
            {
                this.LeftDummyImage.ManipulationCompleted -= this.OnManipulationCompleted;
            }
            if (this.RightDummyImage != null)
            {
                RightDummyImage.ManipulationCompleted -= this.OnManipulationCompleted;
            }
            
            foreach (var item in Items)
            {
                // The presenter's content is the item itself; UpdateItemStyle relies on this when
                // comparing Content with SelectedItem.
                var control = new ContentPresenter { ContentTemplate = ItemTemplate, Content = item };
                control.ManipulationCompleted += OnManipulationCompleted;
                CyclingListItems.Add(control);

                ItemsPanel.Children.Add(control);
            }

            ContainerPanel.Children.Add(ItemsPanel);
            // The strip's size is only known after layout, so the rest of the setup waits for the
            // next layout pass, which comes whether or not the size changed, and then unhooks itself.
            ContainerPanel.LayoutUpdated -= this.ContainerPanel_LayoutUpdated;
            ContainerPanel.LayoutUpdated += this.ContainerPanel_LayoutUpdated;
        }

        /// <summary>
        /// Runs once after each rebuild. If the strip fits, the transform is reset to 0; if it is
        /// wider than the control, two bitmaps of the visible size are rendered from the container
        /// and placed as copies on either side of the strip.
        /// </summary>
        private void ContainerPanel_LayoutUpdated(object sender, EventArgs e)
        {
            _isUpdatingContainer = false;

            ContainerPanel.LayoutUpdated -= this.ContainerPanel_LayoutUpdated;

            // The visible size: e.g. a 1000 px strip in a 480 px control gives a width of 480.
            double width = Math.Min(ItemsPanel.ActualWidth, this.ActualWidth);
            double height = Math.Min(ItemsPanel.ActualHeight, this.ActualHeight);

            IsOverflow = ItemsPanel.ActualWidth > this.ActualWidth;

            if (IsOverflow)
            {
                var dummyBitmap = new WriteableBitmap((int)width, (int)height);
                // Rendered before the copies are inserted, when the container holds only the
                // strip, so this copy shows the strip's first width pixels.
                dummyBitmap.Render(ContainerPanel, null);
                dummyBitmap.Invalidate();
                this.RightDummyImage = new Image() { Source = dummyBitmap };

                dummyBitmap = new WriteableBitmap((int)width, (int)height);
                // Shifted left by the strip width minus width, e.g. 480 - 1000 = -520, so this
                // copy shows the strip's last width pixels.
                dummyBitmap.Render(ContainerPanel, new TranslateTransform { X = width - ItemsPanel.ActualWidth, Y = 0 });
                dummyBitmap.Invalidate();
                this.LeftDummyImage = new Image() { Source = dummyBitmap };

                // The order becomes left copy, strip, right copy, so the tail shows before the
                // head and the head after the tail.
                ContainerPanel.Children.Insert(0, this.LeftDummyImage);
                ContainerPanel.Children.Insert(2, this.RightDummyImage);

                this.LeftDummyImage.ManipulationCompleted += this.OnManipulationCompleted;
                this.RightDummyImage.ManipulationCompleted += this.OnManipulationCompleted;

                this.UpdateItemStyle();

                // Brings the selected presenter, or the first when none is selected, to the left
                // edge without animation; X then moves back by a further width, the size of the
                // left copy now placed before the strip.
                var selectedIndex = Math.Max(Items.IndexOf(SelectedItem), 0);
                this.ScrollTo(CyclingListItems[selectedIndex], false);

                (ContainerPanel.RenderTransform as TranslateTransform).X -= width;
            }
            else
            {
                (ContainerPanel.RenderTransform as TranslateTransform).X = 0;
                this.UpdateItemStyle();
            }
        }

        /// <summary>
        /// Moves the transform so the item's left edge lands on the control's left edge, measured
        /// from the item's current position relative to the control; does nothing for null or when
        /// the strip fits. E.g. an item at 300 animates By -300 with Direction 1, and an item at
        /// -120 moves right with Direction -1.
        /// </summary>
        protected void ScrollTo(ContentPresenter item, bool useTransition)
        {
            if (item == null || !IsOverflow)
            {
                return;
            }

            var transform = item.TransformToVisual(this);
            double left = transform.Transform(new Point(0, 0)).X;

            if (useTransition)
            {
                // Stays set until the storyboard completes, so OnSelectionChanged skips its direct
                // scroll in the meantime.
                _isScrolling = true;
                // Duration is reset because drag steps leave it at their own short length.
                animation.Duration = TimeSpan.FromSeconds(0.5);
                animation.By = -left;

                ScrollStoryboard.Begin();

                Direction= Math.Sign(left);
            }
            else
            {
                (ContainerPanel.RenderTransform as TranslateTransform).X -= left;
                Direction = 0;
            }
        }

        private void OnScrollStoryboardCompleted(object sender, EventArgs e)
        {
            _isScrolling = false;

            // A finished storyboard holds its end value over X until stopped, so the direct moves
            // of X would be lost; the end value is kept as X itself.
            var translateTransform = ContainerPanel.RenderTransform as TranslateTransform;
            double x = translateTransform.X;
            ScrollStoryboard.Stop();
            translateTransform.X = x;
        }

        /// <summary>
        /// Gives the selected presenter SelectedItemTemplate and the rest ItemTemplate, comparing
        /// by reference. Skipped while a rebuild waits for layout; the layout handler calls it
        /// again afterwards.
        /// </summary>
        protected void UpdateItemStyle()
        {
            try
            {
                if (ItemsPanel == null || _isUpdatingContainer)
                {
                    return;
                }

                // Each presenter is styled by its own content, so an Items list changed directly,
                // no longer matching the presenters, cannot leave presenters unstyled.
                for (int i = 0; i < CyclingListItems.Count; i++)
                {
                    if (this.SelectedItem == CyclingListItems[i].Content)
                    {
                        CyclingListItems[i].ContentTemplate = SelectedItemTemplate;
                    }
                    else
                    {
                        CyclingListItems[i].ContentTemplate = ItemTemplate;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called when selection changed.
        /// </summary>
        /// <param name="args">The args.</param>
        protected virtual void OnSelectionChanged(RoutedPropertyChangedEventArgs<object> args)
        {
            // A selection set from outside, with no rebuild, scroll or drag under way, jumps the
            // strip to the new item. The index is taken now, but the jump is posted to the
            // dispatcher and runs after the current work.
            if (CyclingListItems != null && !_isUpdatingContainer && !_isScrolling && !_isManipulating)
            {
                var selectedIndex = Math.Max(Items.IndexOf(this.SelectedItem), 0);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.ScrollTo(CyclingListItems[selectedIndex], false);
                    });
            }

            this.UpdateItemStyle();

            // Raised after restyling, with the old and new values passed on from the property
            // callback.
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, args);
            }
        }

        /// <summary>
        /// Items is a separate list; this method refills it only when ItemsSource itself is set,
        /// and a null source leaves it empty.
        /// </summary>
        protected void OnItemsSourceChanged()
        {
            Items.Clear();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    Items.Add(item);
                }
            }

            // Rebuilding also redoes the overflow check and the copies once the next layout pass
            // runs.
            UpdateItemContainer();
        }

        #endregion
    }
}
