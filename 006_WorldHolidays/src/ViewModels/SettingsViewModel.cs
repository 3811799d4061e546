// Namespace
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZenvoVo.MVVM;
using ZenvoVo.CommandPattern;
using WorldHolidays.Resources;
using WorldHolidays.Utilities;
using WorldHolidays.Models;

namespace WorldHolidays.ViewModels
{
    /// <summary>
    /// ViewModel for a country item on the settings page
    /// </summary>
    public class CountrySettingInfo : INotifyPropertyChanged
    {
        private bool _isChecked;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so restoring the same state
        /// sends no notification.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }
        }

        /// <summary>
        /// Country Code
        /// </summary>
        public int CountryCode 
        { 
            // Set once by the constructor and not changeable afterwards.
            get; 
            private set; 
        }

        /// <summary>
        /// Country name
        /// </summary>
        public String CountryName
        {
            get 
            {
                // Looked up on every read rather than stored; null for a code missing from
                // CountryNameTable.
                return CountryNameTable.GetCountryName(CountryCode);
            }
        }

        /// <summary>
        /// Raised only for IsChecked; CountryName never notifies.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public CountrySettingInfo(int code)
        {
            CountryCode = code;
        }
    }

    /// <summary>
    /// ViewModel for the settings page, holding the list of selectable countries.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        //全部的国家
        private List<CountrySettingInfo> _countryList;
        public List<CountrySettingInfo> CountryList
        {
            get { return _countryList; }
            set { _countryList = value; }
        }

        /// <summary>
        /// To create the class
        /// </summary>
        public SettingsViewModel()
        {
            CountryList = new List<CountrySettingInfo>();
            // Builds one entry per code in CountryNameTable, checked when the saved settings
            // already contain that code; codes saved but absent from the table get no entry.
            foreach(KeyValuePair<int,string> pair in CountryNameTable.CodeTable)
            {
                 var item = new CountrySettingInfo(pair.Key);
                 item.IsChecked = Models.Settings.Instance.CountryCodes.Contains(pair.Key);
                 CountryList.Add(item);
            }
        }

        private ICommand _saveChangesCommand;
        /// <summary>
        /// Created on first read and cached, so every read returns the same command object.
        /// </summary>
        public ICommand SaveChangesCommand
        {
            get
            {
                if (_saveChangesCommand == null)
                    _saveChangesCommand = new InstantCommand(SaveChanges);
                return _saveChangesCommand;
            }
        }
       
        /// <summary>
        /// Collects the codes of checked entries in list order. With at least one, it replaces the
        /// saved code list and then persists the settings; with none, it throws with the
        /// MustCheckCountry message and leaves the saved settings untouched, which SettingsView
        /// shows as a warning.
        /// </summary>
        private void SaveChanges()
        {
            List<int> saved = new List<int>();
            CountryList.ForEach(delegate(CountrySettingInfo c)
            {
                if (c.IsChecked)
                {
                    saved.Add(c.CountryCode);
                }
            });
           
            // An empty selection is refused rather than saved, so a save here always keeps at
            // least one country.
            if (saved.Count > 0)
            {
                Models.Settings.Instance.CountryCodes = saved;
                Models.Settings.Instance.Save();
            }
            else
            {
                throw new Exception(AppResources.MustCheckCountry);
            }
        }

        private ICommand _cancelChangesCommand;
        /// <summary>
        /// Lazily created and cached like SaveChangesCommand.
        /// </summary>
        public ICommand CancelChangesCommand
        {
            get
            {
                if (_cancelChangesCommand == null)
                    _cancelChangesCommand = new InstantCommand(CancelChanges);
                return _cancelChangesCommand;
            }
        }
       
        /// <summary>
        /// Discards unsaved edits by resetting every checkbox to whether its code is in the saved
        /// settings; nothing is written.
        /// </summary>
        private void CancelChanges()
        {
            CountryList.ForEach(delegate(CountrySettingInfo c)
            {
                c.IsChecked = Models.Settings.Instance.CountryCodes.Contains(c.CountryCode);
            });
        }


    }
}
