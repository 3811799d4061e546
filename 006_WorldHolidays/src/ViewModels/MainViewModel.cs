using System;
using System.Collections.Generic;
using System.Linq;
using ZenvoVo.MVVM;
using WorldHolidays.Models;
using WorldHolidays.Utilities;

namespace WorldHolidays.ViewModels
{
    /// <summary>
    /// One selected country with its holidays in the shown year (null when there is no data).
    /// </summary>
    public class CountryHolidays
    {
        public int CountryCode { get; private set; }
        public string CountryName { get; private set; }
        public List<Holiday> Holidays { get; private set; }

        public CountryHolidays(int code, int year)
        {
            CountryCode = code;
            CountryName = CountryNameTable.GetCountryName(code);
            Holidays = WorldHolidaysDataService.GetHolidaysData(year, code);
        }
    }

    /// <summary>
    /// ViewModel for the main page: the year, the selected countries and the holidays of the one shown.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private int _year = DateTime.Now.Year;
        public int Year
        {
            get { return _year; }
            set
            {
                if (value != _year)
                {
                    _year = value;
                    OnPropertyChanged("Year");
                    Update();
                }
            }
        }

        private List<CountryHolidays> _countries;
        public List<CountryHolidays> Countries
        {
            get { return _countries; }
        }

        private CountryHolidays _selectedCountry;
        public CountryHolidays SelectedCountry
        {
            get { return _selectedCountry; }
            set
            {
                if (value != _selectedCountry)
                {
                    _selectedCountry = value;
                    OnPropertyChanged("SelectedCountry");
                    OnPropertyChanged("HasNoData");
                }
            }
        }

        /// <summary>
        /// True when the shown country has no holidays for the year.
        /// </summary>
        public bool HasNoData
        {
            get { return SelectedCountry == null || SelectedCountry.Holidays == null || SelectedCountry.Holidays.Count == 0; }
        }

        public MainViewModel()
        {
            // The settings page goes back to this same page, so the view model follows the saved countries.
            Settings.Instance.PropertyChanged += delegate { Update(); };
            Update();
        }

        /// <summary>
        /// Reloads every selected country for the year and keeps the shown country when it is still selected.
        /// </summary>
        private void Update()
        {
            int shown = SelectedCountry != null ? SelectedCountry.CountryCode : -1;
            _countries = Settings.Instance.CountryCodes.Select(code => new CountryHolidays(code, Year)).ToList();
            OnPropertyChanged("Countries");
            SelectedCountry = _countries.FirstOrDefault(c => c.CountryCode == shown) ?? _countries.FirstOrDefault();
        }
    }
}
