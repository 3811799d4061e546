/*
 * A one-way converter that turns a GMT offset in hours, a double, into a label such as GMT+8 or
 * GMT-3:30.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WorldClock.Converters
{
	public class GMTToStringConverter : System.Windows.Data.IValueConverter
	{
	    #region IValueConverter Members

	    public object Convert (object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
	    {
            double gmt = (double)value;
            string sign = gmt >= 0 ? "+" : "-";

            // Working on the absolute value keeps Hours and Minutes non-negative, so the sign
            // comes only from the prefix. For example, -3.5 becomes "GMT-3:30", 5.75 becomes
            // "GMT+5:45", and 0 becomes "GMT+0".
            TimeSpan ts = TimeSpan.FromHours(Math.Abs(gmt));

            if (0 == ts.Minutes)
                return string.Format("GMT{0}{1}", sign, ts.Hours);
            else
                return string.Format("GMT{0}{1}:{2}", sign, ts.Hours, ts.Minutes);
	    }

	    public object ConvertBack (object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
	    {
	        throw new NotImplementedException();
	    }

	    #endregion
	}
}
