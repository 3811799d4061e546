/*
 * Shows a prompt about using the phone's location. Tapping the link opens a web page in the phone
 * browser. The allow and cancel buttons raise WantClose with true or false, so the host decides
 * what to do with the answer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ScanSearchWP7.Resources;
using Microsoft.Phone.Tasks;
using ScanSearchWP7.Common;

namespace ScanSearchWP7.Views
{
    public partial class AllowLocationPage : UserControl
    {
        /// <summary>
        /// The allow argument is true when raised from the allow button and false when raised from
        /// cancel.
        /// </summary>
        public delegate void WantCloseHandler(object sender, bool allow);
        public event WantCloseHandler WantClose;

        public AllowLocationPage()
        {
            InitializeComponent();
        }

        private void allowLocation_Click(object sender, MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = "http://go.microsoft.com/fwlink/?LinkId=158212";
            webBrowserTask.Show();
        }

        private void allowLocation_allow(object sender, RoutedEventArgs e)
        {
            // With no subscriber, a tap on either button does nothing.
            if (WantClose != null)
                WantClose(this, true);
        }

        private void allowLocation_cancel(object sender, RoutedEventArgs e)
        {
            if (WantClose != null)
                WantClose(this, false);
        }
    }
}
