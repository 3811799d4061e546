/*
 * Maps integer country codes to the display names shown on the settings page; the table is filled
 * once in the static constructor and read through GetCountryName or directly, as SettingsViewModel
 * does when building its country list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Resources;
using System.Windows;
using WorldHolidays.Resources;

namespace WorldHolidays.Utilities
{
    public static class CountryNameTable
    {
        /// <summary>
        /// Public and mutable, so any caller can add or remove entries; the settings page offers
        /// exactly the codes present here when SettingsViewModel is built.
        /// </summary>
        public static Dictionary<int, string> CodeTable;

        static CountryNameTable()
        {
            // Dictionary.Add throws on a repeated key, so each code may appear only once; a
            // duplicate would make the static constructor fail and every later use of the class
            // throw a TypeInitializationException.
            CodeTable = new Dictionary<int, string>();

            // Keys are the codes stored in settings when a country is checked; values are the
            // names the user sees.
            CodeTable.Add(37, "Argentina");
            CodeTable.Add(29, "Australia");
            CodeTable.Add(36, "Austria");
            CodeTable.Add(31, "Belguim");
            CodeTable.Add(33, "Brazil");
            CodeTable.Add(27, "Canada");
            CodeTable.Add(43, "Chile");
            CodeTable.Add(41, "China");
            CodeTable.Add(46, "Colombia");
            CodeTable.Add(58, "Costa Rica");
            CodeTable.Add(28, "Croatia");
            CodeTable.Add(51, "Czech Republic");
            CodeTable.Add(2, "Denmark");
            CodeTable.Add(52, "Dominican Republic");
            CodeTable.Add(49, "Ecuador");
            CodeTable.Add(55, "EI Salvador");
            CodeTable.Add(61, "Equatorial Guinea");
            CodeTable.Add(24, "Finland");
            CodeTable.Add(5, "France");
            CodeTable.Add(8, "Germany");
            CodeTable.Add(11, "Greece");
            CodeTable.Add(50, "Guatemala");
            CodeTable.Add(54, "Honduras");
            CodeTable.Add(42, "Hong Kong");
            CodeTable.Add(12, "Hungary");
            CodeTable.Add(32, "Ireland");
            CodeTable.Add(13, "Italy");
            CodeTable.Add(26, "Japan");
            CodeTable.Add(44, "Jordan");
            CodeTable.Add(69, "Malaysia");
            CodeTable.Add(40, "Mexico");
            CodeTable.Add(30, "New Zealand");
            CodeTable.Add(57, "Nicaragua");
            CodeTable.Add(18, "Norway");
            CodeTable.Add(60, "Panama");
            CodeTable.Add(56, "Paraguay");
            CodeTable.Add(47, "Peru");
            CodeTable.Add(67, "Philippines");
            CodeTable.Add(14, "Poland");
            CodeTable.Add(15, "Portugal");
            CodeTable.Add(19, "Romania");
            CodeTable.Add(20, "Russia");
            CodeTable.Add(63, "Singapore");
            CodeTable.Add(39, "Slovakia");
            CodeTable.Add(62, "South Africa");
            CodeTable.Add(70, "South Korea");
            CodeTable.Add(16, "Spain");
            CodeTable.Add(21, "Sweden");
            CodeTable.Add(10, "Switzerland");
            CodeTable.Add(71, "Taiwan");
            CodeTable.Add(4, "Turkey");
            CodeTable.Add(9, "United Kingdom");
            CodeTable.Add(1, "United States");
            CodeTable.Add(59, "Uruguay");
            CodeTable.Add(48, "Venezuela");
            
        }

        /// <summary>
        /// Returns null for a code not in the table, which CountrySettingInfo.CountryName passes on
        /// unchanged.
        /// </summary>
        public static String GetCountryName(int code)
        {
            if (CodeTable.ContainsKey(code))
                return CodeTable[code];
            return null;
        }
    }
}
