/*
 * Shows the current local time of one Region: a city and country caption, the short time, the long
 * date, the Clock element and an optional DST tag. Update derives the time from UtcNow plus the
 * region's GMT and DST offsets. It runs whenever TimeRegion changes and on each tick of one static
 * one-second DispatcherTimer shared by every instance. Each control adds its tick handler on
 * Loaded and removes it on Unloaded, so ticks refresh only loaded controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WorldClock.Models;

namespace WorldClock.Controls
{
    public partial class TimeDisplayControl : UserControl
    {
        public readonly static DependencyProperty TimeRegionProperty = DependencyProperty.Register("TimeRegion",
                                                                                                    typeof(Region),
                                                                                                    typeof(TimeDisplayControl),
                                                                                                    new PropertyMetadata(null, new PropertyChangedCallback(OnTimeRegionPropertyChanged)));

        /// <summary>
        /// Gets or sets the region whose time is displayed.
        /// </summary>
        /// <value>The region.</value>
        public Region TimeRegion
        {
            get { return (Region)GetValue(TimeRegionProperty); }
            set { SetValue(TimeRegionProperty, value); }
        }

        public static void OnTimeRegionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimeDisplayControl control = d as TimeDisplayControl;
            // Refreshes as soon as a region is bound instead of waiting up to a second for the
            // next tick.
            control.Update();
        }

        /// <summary>
        /// The timer is static, so all instances share one timer; Unloaded only detaches this
        /// instance's handler and does not stop it.
        /// </summary>
        private static DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public TimeDisplayControl()
        {
            InitializeComponent();

            // Registers events for controlling Timer's life-cycle
            Loaded += (d, e) =>
            {
                // The first control to load starts the shared timer; later ones find it enabled
                // and only subscribe.
                if (false == Timer.IsEnabled)
                    Timer.Start();

                Timer.Tick += onTimerTick;
            };

            Unloaded += (d, e) =>
            {
                Timer.Tick -= onTimerTick;
            };
        }

        private void onTimerTick(object sender, EventArgs e)
        {
            Update();
        }

        private void Update()
        {
            if (TimeRegion == null)
                return;

            // Both offsets are in hours and may be fractional; for example GMT 5.5 with DST 1 at
            // 10:00 UTC gives 16:30.
            DateTime currentTime = DateTime.UtcNow
                                           .AddHours(TimeRegion.GMT)
                                           .AddHours(TimeRegion.DST);

            CityCountryName.Text = string.Format("{0} / {1}", TimeRegion.City, TimeRegion.Country);
            // "t" and "D" are the culture's short time and long date patterns, so the output
            // follows the phone's regional settings.
            CurrentTime.Text = currentTime.ToString("t");
            CurrentDate.Text = currentTime.ToString("D");
            Clock.Time = currentTime;

            // With DST 0 the tag is collapsed; with DST 2 it reads "DST +2".
            if (0 == TimeRegion.DST)
                DST.Visibility = Visibility.Collapsed;
            else
            {
                DST.Text = string.Format("DST +{0}", TimeRegion.DST);
                DST.Visibility = Visibility.Visible;
            }
        }
    }
}
