// Stand-in for the Silverlight for Windows Phone Toolkit's ToggleSwitch (Microsoft.Phone.Controls): a header
// and an on/off state; a tap flips it and raises Checked or Unchecked.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
    public partial class ToggleSwitch : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), null);
        /// <summary>
        /// A null IsChecked raises Unchecked in this stub, unlike the toolkit's ToggleSwitch, which
        /// raises Indeterminate.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleSwitch), new PropertyMetadata(false,
            (d, e) => { var t = (ToggleSwitch)d; (true.Equals(e.NewValue) ? t.Checked : t.Unchecked)?.Invoke(t, new RoutedEventArgs { OriginalSource = t }); }));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (IsEnabled) IsChecked = IsChecked != true;
        }
    }
}
