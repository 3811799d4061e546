/*
 * Status bar control showing an address, a distance label and a location icon. It forwards its
 * calibration and distance button clicks to listeners through two events. The location icon blinks
 * from construction until IsIconOn is first set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    public partial class StatusView : UserControl
    {
        public event EventHandler CalibrationClick;
        public event EventHandler DistanceClick;

        /// <summary>
        /// The getter reports only visibility. The setter also stops the blink animation for good,
        /// since nothing here restarts it.
        /// </summary>
        public bool IsIconOn
        {
            get
            {
                return onLocImage.Visibility == Visibility.Visible;
            }
            set
            {
                locIconBlinkAnimation.Stop();
                if (value == true)
                {
                    onLocImage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    onLocImage.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        public StatusView()
        {
            this.InitializeComponent();

            this.calibrationButton.Click += new RoutedEventHandler(calibrationButton_Click);
            this.distanceButton.Click += new RoutedEventHandler(distanceButton_Click);
            UpdateDistanceText();
            this.locIconBlinkAnimation.Begin();
        }

        /// <summary>
        /// Re-raises the click with this control as sender; with no subscribers the click is
        /// ignored.
        /// </summary>
        void distanceButton_Click(object sender, RoutedEventArgs e)
        {
            if(DistanceClick != null )
                DistanceClick(this, e);
        }

        void calibrationButton_Click(object sender, RoutedEventArgs e)
        {
            if (CalibrationClick != null)
                CalibrationClick(this, e);
        }

        public string Address
        {
            get
            {
                return this.addressText.Text;
            }
            set
            {
                this.addressText.Text = value;
            }
        }

        public bool UpdateDistanceText()
        {
            return setDistanceButtonText();
        }

        /// <summary>
        /// Always formats a distance of 0.0 and returns true only when the resulting text differs
        /// from what was shown before, so callers can tell whether the label changed.
        /// </summary>
        private bool setDistanceButtonText()
        {
            var old = this.distanceTextBlock.Text;
            this.distanceTextBlock.Text = AppConfigManager.sharedAppConfigManager.getDistanceString(0.0);
            return (old == this.distanceTextBlock.Text) ? false : true;
        }
    }
}
