/*
 * Converts a bool binding value to Visibility for one-way bindings: true gives Visible, false
 * gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WorldHolidays.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value makes the cast throw.
            return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Two-way bindings through this converter throw here.
            throw new NotImplementedException();
        }
    }
}
