/*
 * Provides a date picker whose bindable Year stays in step with the base date Value, using the
 * custom year page as its picker page. Setting Year moves Value to 1 January of that year. Any
 * change to Value writes its year back to Year.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace WorldHolidays.Controls
{
    public class YearPicker : DateTimePickerBase
    {
        /// <summary>
        /// The default year is read once, when the type is first initialized, not for each
        /// instance.
        /// </summary>
        public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(int), typeof(YearPicker), new PropertyMetadata(DateTime.Now.Year, OnYearPropertyChanged));

        public int Year
        {
            get
            {
                return (int)GetValue(YearProperty);
            }
            set
            {
                SetValue(YearProperty, value);
            }
        }

        public static void OnYearPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            YearPicker monthYearPicker = d as YearPicker;
            // Writing Value triggers OnValueChanged, which sets Year to the same number. An
            // unchanged dependency property value raises no further callback, so the loop stops.
            monthYearPicker.Value = new DateTime(monthYearPicker.Year, 1, 1);
        }

        public YearPicker()
            : base()
        {
            this.DefaultStyleKey = typeof(YearPicker);
            // Today's date passes through OnValueChanged, so Year starts as the current year on
            // every new picker.
            this.Value = DateTime.Now.Date;
            base.PickerPageUri = new Uri("/WorldHolidays;component/Controls/CustomYearDatePicker.xaml", UriKind.RelativeOrAbsolute);
        }

        protected override void OnValueChanged(DateTimeValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // A null Value leaves Year at its last number.
            if (this.Value != null)
            {
                this.Year = base.Value.Value.Year;
            }
        }
    }
}
