/*
 * Displays one month's holidays: assigning Holidays stores the list and refreshes the title and
 * the list at once.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WorldHolidays.Models;

namespace WorldHolidays.Controls
{
    public partial class HolidayMonthView : UserControl
    {
        /// <summary>
        /// Write-only; callers are expected to pass holidays from a single month, since only the
        /// first item sets the title.
        /// </summary>
        public List<Holiday> Holidays
        {
            set 
            { 
                _holidays = value;
                Update();
            }
        }

        private List<Holiday> _holidays;


        public HolidayMonthView()
        {
            InitializeComponent();
        }

        private void Update()
        {
               if (_holidays == null || _holidays.Count == 0)
               {
                   MonthTitle.Text = string.Empty;
                   HolidayList.ItemsSource = null;
                   return;
               }
               
               // For a March holiday this gives "3 Mar", the abbreviation following the current
               // culture.
               MonthTitle.Text = _holidays[0].Date.Month + " "+ _holidays[0].Date.ToString("MMM");
               HolidayList.ItemsSource = _holidays;
            
        }
    }
}
