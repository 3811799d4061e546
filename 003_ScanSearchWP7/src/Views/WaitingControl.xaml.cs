/*
 * Busy indicator that starts the RotateAnimation storyboard from its resources when Loaded fires,
 * so rotation begins once the control is in the visual tree.
 */
using System.Windows.Controls;

namespace ScanSearchWP7.Views
{
    public partial class WaitingControl : UserControl
    {
        public WaitingControl()
        {
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(WaitingControl_Loaded);
        }

        void WaitingControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var storyboard = this.Resources["RotateAnimation"] as System.Windows.Media.Animation.Storyboard;
            storyboard.Begin();
        }

    }
}
