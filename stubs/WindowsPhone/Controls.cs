// Stand-in for Silverlight's controls (System.Windows.Controls): object model and behaviour, no drawing.
// Built-in controls build their default visuals in code; others take their template from a style.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public partial class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;
        internal UIElementCollection(UIElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.AddChild(item); }
        protected override void SetItem(int index, UIElement item) { owner.RemoveChild(this[index]); base.SetItem(index, item); owner.AddChild(item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); owner.RemoveChild(old); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var c in old) owner.RemoveChild(c); }
    }

    [ContentProperty("Children")]
    public partial class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public partial class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), null);
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
    }

    public partial class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
    }

    public partial class RowDefinition : DependencyObject { public GridLength Height { get; set; } }
    public partial class ColumnDefinition : DependencyObject { public GridLength Width { get; set; } }

    public partial class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public Grid() { RowDefinitions = new List<RowDefinition>(); ColumnDefinitions = new List<ColumnDefinition>(); }
        public List<RowDefinition> RowDefinitions { get; private set; }
        public List<ColumnDefinition> ColumnDefinitions { get; private set; }
        public static void SetColumn(UIElement element, int value) { element.SetValue(ColumnProperty, value); }
    }

    [ContentProperty("Child")]
    public partial class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child { get { return child; } set { RemoveChild(child); child = value; AddChild(value); } }
        /// <summary>
        /// Background and CornerRadius are plain properties here, not dependency properties as in
        /// Silverlight, so no binding or animation can target them through a DependencyProperty.
        /// </summary>
        public Brush Background { get; set; }
        public CornerRadius CornerRadius { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { return child == null ? Enumerable.Empty<UIElement>() : new[] { child }; } }
    }

    [ContentProperty("Text")]
    public partial class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        /// <summary>
        /// Foreground and FontSize are plain properties here, unlike Silverlight's dependency
        /// properties, so no binding or animation can set them, and FontSize starts at 0.
        /// </summary>
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public partial class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }

    public partial class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), null);
        /// <summary>
        /// IsEnabled is not inherited here, so a disabled parent leaves its child controls enabled.
        /// In Silverlight those children take false from it.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true,
            (d, e) => ((Control)d).IsEnabledChanged?.Invoke(d, e)));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        protected object DefaultStyleKey { get; set; }

        internal FrameworkElement TemplateRoot;
        internal override IEnumerable<UIElement> VisualChildren { get { return TemplateRoot == null ? Enumerable.Empty<UIElement>() : new UIElement[] { TemplateRoot }; } }

        public bool ApplyTemplate()
        {
            // Once built, the visuals stay: a Template set later changes nothing here, whereas
            // Silverlight builds the tree again from the new template.
            if (TemplateRoot != null) return false;
            if (Template == null && DefaultStyleKey is Type key) ThemeStyles.Find(key)?.ApplyTo(this);
            TemplateRoot = Template != null ? Template.Instantiate(this) : BuildDefaultVisual();
            if (TemplateRoot == null) return false;
            AddChild(TemplateRoot);
            OnApplyTemplate();
            return true;
        }

        /// <summary>The visual a built-in control has without a template.</summary>
        internal virtual FrameworkElement BuildDefaultVisual() { return null; }

        public virtual void OnApplyTemplate() { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            if (TemplateRoot == null || TemplateRoot.NameScope == null) return null;
            return TemplateRoot.NameScope.TryGetValue(childName, out var found) ? found as DependencyObject : null;
        }

        static Control focused;
        /// <summary>Takes the focus: the control that had it (in this run of the phone) hears LostFocus first.</summary>
        public bool Focus()
        {
            // Focus always returns true here, even for a disabled control or one outside any
            // visual tree. For those, Silverlight returns false and moves no focus.
            if (focused == this) return true;
            var old = focused;
            focused = this;
            if (old != null && old.Dispatcher == Dispatcher) old.RaiseFocus(false);
            RaiseFocus(true);
            return true;
        }

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }

        internal override void OnRouted(RoutedKind kind, RoutedEventArgs e)
        {
            if (kind == RoutedKind.MouseLeftButtonDown) OnMouseLeftButtonDown((MouseButtonEventArgs)e);
            if (kind == RoutedKind.MouseLeftButtonUp) OnMouseLeftButtonUp((MouseButtonEventArgs)e);
        }

        /// <summary>Binds a property of a code-built visual to this control, as TemplateBinding does.</summary>
        internal T Bind<T>(T element, DependencyProperty target, DependencyProperty source) where T : DependencyObject
        {
            element.SetBindingExpression(target, new TemplateBindingExpression(element, target, this, source));
            return element;
        }
    }

    [ContentProperty("Content")]
    public partial class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl),
            new PropertyMetadata(null, (d, e) => ((ContentControl)d).OnContentChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        /// <summary>ContentControl's own default template: a lone ContentPresenter.</summary>
        internal override FrameworkElement BuildDefaultVisual()
        {
            var presenter = new ContentPresenter();
            Bind(presenter, ContentPresenter.ContentTemplateProperty, ContentTemplateProperty);
            return Bind(presenter, ContentPresenter.ContentProperty, ContentProperty);
        }
    }

    public partial class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter),
            new PropertyMetadata(null, (d, e) => ((ContentPresenter)d).Rebuild()));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter),
            new PropertyMetadata(null, (d, e) => ((ContentPresenter)d).Rebuild()));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        UIElement child;
        internal override IEnumerable<UIElement> VisualChildren { get { return child == null ? Enumerable.Empty<UIElement>() : new[] { child }; } }

        void Rebuild()
        {
            RemoveChild(child);
            child = null;
            var content = Content;
            // An element still held by another parent is taken from that parent here. Silverlight
            // throws when content already has a parent.
            if (content is UIElement element) { ClearValue(DataContextProperty); (element.ParentCore as UIElement)?.RemoveChild(element); child = element; }
            else
            {
                if (content != null) DataContext = content; else ClearValue(DataContextProperty);
                if (ContentTemplate != null) child = ContentTemplate.LoadContent() as UIElement;
                else if (content != null) child = new TextBlock { Text = content.ToString() };
            }
            AddChild(child);
        }
    }

    [ContentProperty("Content")]
    public partial class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl),
            new PropertyMetadata(null, (d, e) => { var u = (UserControl)d; u.RemoveChild((UIElement)e.OldValue); u.AddChild((UIElement)e.NewValue); }));
        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { return Content == null ? Enumerable.Empty<UIElement>() : new[] { Content }; } }
    }

    public partial class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public partial class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox),
            new PropertyMetadata("", (d, e) => ((TextBox)d).TextChanged?.Invoke(d, new TextChangedEventArgs { OriginalSource = d })));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public event TextChangedEventHandler TextChanged;
    }

    public partial class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), null);
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public event RoutedEventHandler Click;

        /// <summary>A button handles the press itself and raises Click on release.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) { e.Handled = true; }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            // There is no ClickMode property, so Click comes only on release, as with
            // Silverlight's default. Unlike Silverlight, the press need not have started on this
            // button.
            if (IsEnabled) OnClick();
        }

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            // CanExecute is checked only at click time and CanExecuteChanged is not watched.
            // Silverlight's ButtonBase also sets IsEnabled to false while the command cannot run.
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public partial class Button : ButtonBase { }

    public partial class HyperlinkButton : ButtonBase
    {
        /// <summary>
        /// There is no NavigateUri here, so a click only raises Click and runs Command.
        /// Silverlight's HyperlinkButton also navigates to its NavigateUri.
        /// </summary>
        public string TargetName { get; set; }
    }

    public partial class ToggleButton : ButtonBase
    {
        /// <summary>
        /// A change to null raises Unchecked here. Silverlight raises Indeterminate for null and
        /// also has IsThreeState, which this stub lacks.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false,
            (d, e) => { var t = (ToggleButton)d; (true.Equals(e.NewValue) ? t.Checked : t.Unchecked)?.Invoke(t, new RoutedEventArgs { OriginalSource = t }); }));
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        protected override void OnClick() { IsChecked = IsChecked != true; base.OnClick(); }
    }

    public partial class CheckBox : ToggleButton { }

    public partial class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }
        public double HorizontalOffset { get; private set; }
        /// <summary>
        /// Offsets are stored exactly as given. Silverlight clamps them to between 0 and the
        /// scrollable extent.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
        public void ScrollToHorizontalOffset(double offset) { HorizontalOffset = offset; }
    }

    public partial class ItemsPanelTemplate : FrameworkTemplate { }

    /// <summary>Hosts the items panel of the ItemsControl whose template holds it.</summary>
    public partial class ItemsPresenter : FrameworkElement
    {
        internal Panel Host;
        internal override IEnumerable<UIElement> VisualChildren { get { return Host == null ? Enumerable.Empty<UIElement>() : new UIElement[] { Host }; } }

        internal override void RaiseLoaded()
        {
            base.RaiseLoaded();
            if (Host != null) return;
            var owner = ParentCore;
            while (owner != null && !(owner is ItemsControl)) owner = (owner as UIElement)?.ParentCore;
            if (owner != null) ((ItemsControl)owner).Attach(this);
        }
    }

    public partial class ItemCollection : ObservableCollection<object> { }

    [ContentProperty("Items")]
    public partial class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl),
            new PropertyMetadata(null, (d, e) => ((ItemsControl)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), null);

        public ItemsControl()
        {
            Items = new ItemCollection();
            Items.CollectionChanged += (s, e) => { if (ItemsSource == null) ItemsChanged(e); };
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public ItemCollection Items { get; private set; }

        internal Panel Host;
        internal readonly List<object> ShownItems = new List<object>();
        internal readonly List<UIElement> Containers = new List<UIElement>();

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= SourceChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += SourceChanged;
            if (newValue == null) Items.Clear();
            ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) { ItemsChanged(e); }

        void ItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            Regenerate();
            OnItemsChanged(e);
        }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        internal void Regenerate()
        {
            ShownItems.Clear();
            ShownItems.AddRange(ItemsSource != null ? ItemsSource.Cast<object>() : Items);
            // With a source, Items holds the source's items (read-only on the phone).
            if (ItemsSource != null) { Items.Clear(); foreach (var item in ShownItems) Items.Add(item); }
            Containers.Clear();
            foreach (var item in ShownItems)
            {
                var container = IsItemItsOwnContainerOverride(item) ? (UIElement)item : (UIElement)GetContainerForItemOverride();
                PrepareContainerForItemOverride(container, item);
                Containers.Add(container);
            }
            FillHost();
        }

        void FillHost()
        {
            if (Host == null) return;
            Host.Children.Clear();
            foreach (var c in Containers) Host.Children.Add(c);
        }

        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }
        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var template = ItemTemplate;
            if (element == item) return;
            if (element is ContentControl cc) { cc.DataContext = item; cc.ContentTemplate = template; cc.Content = item; }
            else if (element is ContentPresenter cp) { cp.ContentTemplate = template; cp.Content = item; }
        }

        internal Panel CreateHost() { return ItemsPanel?.Instantiate(null) as Panel ?? new StackPanel(); }

        internal override FrameworkElement BuildDefaultVisual() { return new ItemsPresenter(); }

        internal void Attach(ItemsPresenter presenter)
        {
            Host = CreateHost();
            presenter.Host = Host;
            presenter.AddChild(Host);
            if (Containers.Count == 0 && (ItemsSource != null || Items.Count > 0)) Regenerate(); else FillHost();
        }
    }

    public partial class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public partial class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector),
            new PropertyMetadata(null, (d, e) => ((Selector)d).OnSelectedItemChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector),
            new PropertyMetadata(-1, (d, e) => { var s = (Selector)d; var i = (int)e.NewValue; s.SelectedItem = i >= 0 && i < s.ShownItems.Count ? s.ShownItems[i] : null; }));
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;

        void OnSelectedItemChanged(object oldItem, object newItem)
        {
            SelectedIndex = newItem == null ? -1 : ShownItems.IndexOf(newItem);
            for (int i = 0; i < Containers.Count; i++)
                if (Containers[i] is ListBoxItem li) li.IsSelected = i == SelectedIndex;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(oldItem == null ? new object[0] : new[] { oldItem }, newItem == null ? new object[0] : new[] { newItem }));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedItem != null && !ShownItems.Contains(SelectedItem)) SelectedItem = null;
        }
    }

    public partial class ListBox : Selector
    {
        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((ListBoxItem)element).Owner = this;
        }

        internal override FrameworkElement BuildDefaultVisual()
        {
            var root = new ScrollViewer { Content = new ItemsPresenter() };
            root.NameScope = new Dictionary<string, object> { { "ScrollViewer", root } };
            return root;
        }
    }

    public partial class ListBoxItem : ContentControl
    {
        internal ListBox Owner;
        /// <summary>
        /// A plain flag set by the owning Selector. Assigning it does not change the list's
        /// selection, whereas in Silverlight setting IsSelected selects or deselects the item.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>As on the phone, the press selects and is handled; the release bubbles on to the list's handlers.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (Owner != null) Owner.SelectedItem = Owner.ShownItems[Owner.Containers.IndexOf(this)];
        }
    }
}
