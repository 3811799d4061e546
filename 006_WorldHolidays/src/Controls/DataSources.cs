/*
 * Supplies the items of looping date and time pickers: each subclass steps a DateTimeWrapper one
 * unit forward or back in its own field, and the base class wraps the result or returns null to
 * end the list in that direction. The base class also keeps the selected item and reports changes
 * through SelectionChanged.
 */
using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace WorldHolidays.Controls
{
    abstract class DataSource : ILoopingSelectorDataSource
    {
        private DateTimeWrapper _selectedItem;

        /// <summary>
        /// Returns the date delta steps from relativeDate (GetNext passes 1, GetPrevious -1), or
        /// null when no item lies in that direction.
        /// </summary>
        protected abstract DateTime? GetRelativeTo(DateTime relativeDate, int delta);

        #region Implementation of ILoopingSelectorDataSource

        /// <summary>
        /// relativeTo must be a DateTimeWrapper, or the cast throws.
        /// </summary>
        public object GetNext(object relativeTo)
        {
            DateTime? relativeToValue = GetRelativeTo(((DateTimeWrapper)relativeTo).DateTime, 1);
            if (!relativeToValue.HasValue)
            {
                return null;
            }

            return new DateTimeWrapper(relativeToValue.Value);
        }

        public object GetPrevious(object relativeTo)
        {
            DateTime? relativeToValue = GetRelativeTo(((DateTimeWrapper)relativeTo).DateTime, -1);
            if (!relativeToValue.HasValue)
            {
                return null;
            }

            return new DateTimeWrapper(relativeToValue.Value);
        }

        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // A new wrapper holding the same DateTime does not replace the current one; a new date
                // raises SelectionChanged.
                if (value != _selectedItem)
                {
                    var newSelectedItem = (DateTimeWrapper)value;
                    if (newSelectedItem == null || _selectedItem == null ||
                        newSelectedItem.DateTime != _selectedItem.DateTime)
                    {
                        // On the first selection the previous item is null; the event lists it as
                        // removed and the new wrapper as added.
                        object previousSelectedItem = _selectedItem;
                        _selectedItem = newSelectedItem;
                        var handler = SelectionChanged;
                        if (handler != null)
                            handler(this, new SelectionChangedEventArgs(new object[] { previousSelectedItem }, new object[] { _selectedItem }));
                    }
                }
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        #endregion
    }

    class YearDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            // Years 1601 and 3000 have no neighbours in either direction.
            if (1601 == relativeDate.Year ||
                3000 == relativeDate.Year)
            {
                return null;
            }

            // Wraps inside 2010–2050: 2010 minus one gives 2009, mapped to 2051 + (2009 - 2010) =
            // 2050; 2050 plus one gives 2051, mapped to 2009 + 1 = 2010.
            int year = relativeDate.Year + delta;
            //change to 2051-2010
            if (year < 2010)
                year = 2051 + (year - 2010);
            else if (year > 2050)
                year = 2009 + (year - 2050);

            // Clamps the day, so 29 February 2012 steps forward to 28 February 2013.
            int day = Math.Min(relativeDate.Day, DateTime.DaysInMonth(year, relativeDate.Month));

            return new DateTime(year, relativeDate.Month, day,
                                relativeDate.Hour, relativeDate.Minute, relativeDate.Second);
        }
    }
    class MonthDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            const int monthsPerYear = 12;
            // Wraps without changing the year: December plus one gives (12 + 11 + 1) % 12 + 1 = 1,
            // and January minus one gives 12; 31 January then clamps to the last day of February.
            int month = ((monthsPerYear + relativeDate.Month - 1 + delta) % monthsPerYear) + 1;
            int day = Math.Min(relativeDate.Day, DateTime.DaysInMonth(relativeDate.Year, month));
            return new DateTime(relativeDate.Year, month, day,
                    relativeDate.Hour, relativeDate.Minute, relativeDate.Second);
        }
    }

    class DayDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            int daysInMonth = DateTime.DaysInMonth(relativeDate.Year, relativeDate.Month);
            // Wraps within the month: in a 30-day month, day 30 plus one gives (30 + 29 + 1) % 30
            // + 1 = 1, with month and year unchanged.
            int day = ((daysInMonth + relativeDate.Day - 1 + delta) % daysInMonth) + 1;
            return new DateTime(relativeDate.Year, relativeDate.Month, day,
                    relativeDate.Hour, relativeDate.Minute, relativeDate.Second);
        }
    }

    class TwelveHourDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            const int hoursPerHalfDay = 12;

            // Stays in the same half of the day: hour 23 plus one gives 36 % 12 = 0, then 12 is
            // added back because 23 is at least 12, giving 12; hour 11 plus one gives 0. Seconds
            // reset to zero.
            int hour = ((hoursPerHalfDay + relativeDate.Hour + delta) % hoursPerHalfDay);
            hour += ((hoursPerHalfDay <= relativeDate.Hour) ? hoursPerHalfDay : 0);

            return new DateTime(relativeDate.Year, relativeDate.Month, relativeDate.Day,
                    hour, relativeDate.Minute, 0);
        }
    }

    class MinuteDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            const int minutesPerHour = 60;

            // Wraps 59 to 0 and back without carrying into the hour.
            int minute = ((minutesPerHour + relativeDate.Minute + delta) % minutesPerHour);
            return new DateTime(relativeDate.Year, relativeDate.Month, relativeDate.Day,
                    relativeDate.Hour, minute, 0);
        }
    }

    class AmPmDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            const int hoursPerDay = 24;

            // Moves 12 hours per step and returns null outside 0–23, so from hour 9 the next item
            // is 21 and there is none before it.
            int hour = relativeDate.Hour + (delta * (hoursPerDay / 2));
            if (hour < 0 || hoursPerDay <= hour)
            {
                return null;
            }

            return new DateTime(relativeDate.Year, relativeDate.Month, relativeDate.Day,
                    hour, relativeDate.Minute, 0);
        }
    }

    class TwentyFourHourDataSource : DataSource
    {
        protected override DateTime? GetRelativeTo(DateTime relativeDate, int delta)
        {
            const int hoursPerDay = 24;

            int hour = ((hoursPerDay + relativeDate.Hour + delta) % hoursPerDay);
            return new DateTime(relativeDate.Year, relativeDate.Month, relativeDate.Day,
                    hour, relativeDate.Minute, 0);
        }
    }
}
