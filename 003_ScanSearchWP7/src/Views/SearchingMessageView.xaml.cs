using System;
using System.Windows;
using System.Windows.Controls;
using ScanSearchWP7.DataModel;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// The "searching ... within ..." banner shown over the street views while places load. It
    /// places itself where the main page's container expects it.
    /// </summary>
    public partial class SearchingMessageView : UserControl
    {
        public SearchingMessageView()
        {
            InitializeComponent();

            this.SetValue(Canvas.LeftProperty, AppConfigManager.SearchingMessageViewLeft);
            this.SetValue(Canvas.TopProperty, AppConfigManager.SearchingMessageViewTop);
        }

        public string Message
        {
            get { return this.messageText.Text; }
            set { this.messageText.Text = value; }
        }
    }
}
