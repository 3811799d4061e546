/*
 * Shows a list of holidays as one HolidayMonthView per calendar month, rebuilt whenever a new
 * ItemsSource is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WorldHolidays.Models;

namespace WorldHolidays.Controls
{
    public partial class HolidayListView : UserControl
    {
        #region ItemsSource

        public List<Holiday> ItemsSource
        {
            get { return (List<Holiday>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource", typeof(List<Holiday>), typeof(HolidayListView),
            new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        /// <summary>
        /// Runs only when the property value changes, so editing the same List in place does not
        /// refresh the view; a new list has to be assigned.
        /// </summary>
        public static void OnItemsSourcePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            HolidayListView control = d as HolidayListView;
            control.Update();
        }

        #endregion

        public HolidayListView()
        {
            InitializeComponent();
        }

        private void Update()
        {
            //clear current children
            this.ItemsPanel.Children.Clear();


            // Null or empty input leaves the panel empty.
            if (ItemsSource == null || ItemsSource.Count == 0)
                return;

            // Groups by month number only, January to December; the year is ignored, months with
            // no holiday get no view, and holidays keep their list order within a month.
            for (int i = 1; i <= 12; i++)
            {
                //get the item for this month
                var list = ItemsSource.Where(h => h.Date.Month == i).ToList();
                if (list == null || list.Count() == 0)
                    continue;
                HolidayMonthView view = new HolidayMonthView() { Margin = new Thickness(0, 0, 0, 30) };
                //update
                view.Holidays = list;

                //add to children
                this.ItemsPanel.Children.Add(view);
            }

            // Lays out the new children before scrolling back to the top-left corner.
            this.ScrollViewer.UpdateLayout();
            this.ScrollViewer.ScrollToVerticalOffset(0);
            this.ScrollViewer.ScrollToHorizontalOffset(0);
        }
    }
}
