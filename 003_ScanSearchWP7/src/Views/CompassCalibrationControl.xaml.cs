using System;
using System.Windows;
using System.Windows.Controls;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// The prompt to calibrate the compass, laid over the front and land views while the compass
    /// reports a low confidence. The main page adds and removes it.
    /// </summary>
    public partial class CompassCalibrationControl : UserControl
    {
        public CompassCalibrationControl()
        {
            InitializeComponent();
        }
    }
}
