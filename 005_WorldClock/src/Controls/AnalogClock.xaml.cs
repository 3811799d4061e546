/*
 * Turns the Time dependency property into rotations of the three hands. Every change of Time runs
 * OnTimePropertyChanged, which sets the HourAngle, MinuteAngle and SecondAngle transforms, so the
 * hands move only when something sets Time.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WorldClock.Controls
{
    /// <summary>
    /// A clock face whose hands show Time. Only the hour, minute and second of Time are used.
    /// </summary>
    public partial class AnalogClock : UserControl
    {
        public readonly static DependencyProperty TimeProperty = DependencyProperty.Register("Time",
                                                                                             typeof(DateTime),
                                                                                             typeof(AnalogClock),
                                                                                             new PropertyMetadata(new PropertyChangedCallback(OnTimePropertyChanged)));

        public DateTime Time
        {
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public AnalogClock()
        {
            InitializeComponent();
        }

        private static void OnTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalogClock clock = d as AnalogClock;
            DateTime time = (DateTime)e.NewValue;

            // 30 degrees an hour plus the minutes' share, e.g. 15:30 gives (3 + 0.5) * 30 = 105.
            clock.HourAngle.Angle = (time.Hour % 12 + time.Minute / 60.0) * 30;
            // 6 degrees a minute with no share from the seconds, so the minute hand steps once a
            // minute.
            clock.MinuteAngle.Angle = time.Minute * 6;
            clock.SecondAngle.Angle = time.Second * 6;
        }
    }
}
