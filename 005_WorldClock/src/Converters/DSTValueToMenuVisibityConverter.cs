/*
 * A one-way binding converter that collapses an element when the bound integer equals the integer
 * passed as ConverterParameter, and shows it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WorldClock.Converters
{
	public class DSTValueToMenuVisibityConverter : System.Windows.Data.IValueConverter
	{
	    #region IValueConverter Members

	    public object Convert (object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
	    {
            // The value must be a boxed int and the parameter a numeric string, or the casts and
            // parse throw. For example, value 1 with parameter "1" gives Collapsed, and with "0"
            // gives Visible.
            if ((int)value != int.Parse((string)parameter))
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
	    }

	    public object ConvertBack (object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
	    {
	        throw new NotImplementedException();
	    }

	    #endregion
	}
}
