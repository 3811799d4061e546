using System;
using System.Windows;
using System.Windows.Controls;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// A line that sweeps once over the 480×480 square sent for matching. It starts when it is
    /// shown and raises ScanningFinished when the sweep is over; the main page then removes it.
    /// </summary>
    public partial class ScanningBarControl : UserControl
    {
        public event EventHandler ScanningFinished;

        public ScanningBarControl()
        {
            InitializeComponent();

            this.ScanningAnimation.Completed += new EventHandler(ScanningAnimation_Completed);
            this.Loaded += new RoutedEventHandler(ScanningBarControl_Loaded);
        }

        void ScanningBarControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScanningAnimation.Begin();
        }

        void ScanningAnimation_Completed(object sender, EventArgs e)
        {
            if (ScanningFinished != null)
                ScanningFinished(this, e);
        }
    }
}
