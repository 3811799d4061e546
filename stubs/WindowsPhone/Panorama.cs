// Stand-in for the phone's Panorama and PanoramaItem (Microsoft.Phone.Controls). Nothing scrolls: every item
// is on the screen at once, each showing its header above its content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Microsoft.Phone.Controls
{
    public partial class Panorama : ItemsControl { }

    [ContentProperty("Content")]
    public partial class PanoramaItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PanoramaItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        internal override FrameworkElement BuildDefaultVisual()
        {
            var panel = new StackPanel();
            panel.Children.Add(Bind(new ContentPresenter(), ContentPresenter.ContentProperty, HeaderProperty));
            panel.Children.Add(base.BuildDefaultVisual());
            return panel;
        }
    }
}
