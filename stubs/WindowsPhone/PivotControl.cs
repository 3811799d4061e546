// Stand-in for the partner pivot control (Microsoft.MobilePartner.Controls.PivotControl: PivotControl, PivotItem):
// a row of item headers and the selected item below them. Only the selected item is in the tree, so it is Loaded
// when it is shown and Unloaded when another is; tapping a header or flicking sideways selects an item.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.MobilePartner.Controls.PivotControl
{
    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem),
            new PropertyMetadata(null, (d, e) => ((PivotItem)d).Owner?.BuildHeaders()));
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        internal PivotControl Owner;
    }

    [ContentProperty("Items")]
    public class PivotControl : Control
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(PivotControl),
            new PropertyMetadata(0, (d, e) => ((PivotControl)d).Selected((int)e.OldValue)));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(PivotControl),
            new PropertyMetadata(null, (d, e) => ((PivotControl)d).BuildHeaders()));

        readonly StackPanel headers = new StackPanel { Orientation = Orientation.Horizontal };
        readonly Border shown = new Border();

        public PivotControl()
        {
            Items = new ItemCollection();
            Items.CollectionChanged += ItemsChanged;
        }

        public ItemCollection Items { get; private set; }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null; } }
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;

        internal override FrameworkElement BuildDefaultVisual()
        {
            var root = new StackPanel();
            root.Children.Add(headers);
            root.Children.Add(shown);
            BuildHeaders();
            Show();
            return root;
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in Items.OfType<PivotItem>()) item.Owner = this;
            BuildHeaders();
            Show();
        }

        /// <summary>The title, then one header per item; a header's tap selects its item.</summary>
        internal void BuildHeaders()
        {
            headers.Children.Clear();
            if (Title != null) headers.Children.Add(new TextBlock { Text = Title.ToString() });
            for (int i = 0; i < Items.Count; i++)
            {
                var index = i;
                var header = new TextBlock { Text = ((Items[i] as PivotItem)?.Header ?? Items[i])?.ToString() ?? "" };
                header.MouseLeftButtonUp += (s, e) => { e.Handled = true; SelectedIndex = index; };
                headers.Children.Add(header);
            }
        }

        void Selected(int oldIndex)
        {
            Show();
            var old = oldIndex >= 0 && oldIndex < Items.Count ? Items[oldIndex] : null;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, SelectedItem == null ? new object[0] : new[] { SelectedItem }));
        }

        void Show()
        {
            var item = SelectedItem as UIElement;
            if (shown.Child != item) shown.Child = item;
        }

        /// <summary>A sideways flick moves to the next item (leftwards) or the previous one, round the ends.</summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            var dx = e.TotalManipulation.Translation.X;
            if (Items.Count < 2 || Math.Abs(dx) < 100 || Math.Abs(dx) < Math.Abs(e.TotalManipulation.Translation.Y)) return;
            e.Handled = true;
            SelectedIndex = (SelectedIndex + (dx < 0 ? 1 : Items.Count - 1)) % Items.Count;
        }
    }
}
