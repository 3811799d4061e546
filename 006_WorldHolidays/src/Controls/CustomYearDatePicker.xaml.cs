/*
 * Builds the page that the year picker opens, with three looping selectors for year, month and
 * day. The constructor gives each selector a data source and hands all three to the base page. An
 * override tells the base how to order them to match the current culture's short date pattern. The
 * page also hides its system tray placeholder whenever the device is not in portrait orientation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls.Primitives;

namespace WorldHolidays.Controls
{
    public partial class CustomYearDatePicker : DateTimePickerPageBase
    {
        private LoopingSelector lsMonth;
        private LoopingSelector lsDay;

        public CustomYearDatePicker()
        {
            InitializeComponent();
            PrimarySelector.DataSource = new YearDataSource();
            this.lsMonth = new LoopingSelector();
            this.lsMonth.DataSource = new MonthDataSource();
            this.lsDay = new LoopingSelector();
            this.lsDay.DataSource = new DayDataSource();
            // Hands the year, month and day selectors to the base page in that order, with year as
            // the primary selector.
            base.InitializeDateTimePickerPage(this.PrimarySelector, this.lsMonth, this.lsDay);
        }
        protected override System.Collections.Generic.IEnumerable<LoopingSelector> GetSelectorsOrderedByCulturePattern()
        {
            // Upper-casing the pattern lets lowercase letters such as d and y match the Y, M and D
            // keys, so a pattern that begins with the day puts the day selector first.
            return DateTimePickerPageBase.GetSelectorsOrderedByCulturePattern(
                System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToUpperInvariant(),
                new[] { 'Y', 'M', 'D' },
                new[] { this.PrimarySelector, this.lsMonth, this.lsDay });
        }
        protected override void OnOrientationChanged(Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            base.OnOrientationChanged(e);
            // Portrait is tested as a flag, so both portrait-up and portrait-down keep the
            // placeholder visible, while landscape collapses it.
            this.SystemTrayPlaceholder.Visibility = (e.Orientation & Microsoft.Phone.Controls.PageOrientation.Portrait) == Microsoft.Phone.Controls.PageOrientation.Portrait ? Visibility.Visible : Visibility.Collapsed;
        }

    }
}
