using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;

namespace WorldHolidays.Models
{
    /// <summary>
    /// The chosen countries, kept in the isolated storage settings. Setting CountryCodes tells the main page.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        private const string CountryCodesKey = "CountryCodes";

        private static Settings _instance;
        public static Settings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Settings();
                return _instance;
            }
        }

        private List<int> _countryCodes;
        public List<int> CountryCodes
        {
            get { return _countryCodes; }
            set
            {
                _countryCodes = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CountryCodes"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private Settings()
        {
            // First run: Japan, United Kingdom and United States, in the order the settings page saves.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(CountryCodesKey))
                _countryCodes = (List<int>)IsolatedStorageSettings.ApplicationSettings[CountryCodesKey];
            else
                _countryCodes = new List<int> { 26, 9, 1 };
        }

        public void Save()
        {
            IsolatedStorageSettings.ApplicationSettings[CountryCodesKey] = CountryCodes;
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }
}
