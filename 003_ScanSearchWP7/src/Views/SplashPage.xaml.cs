using Microsoft.Phone.Controls;
using ScanSearchWP7.Common;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// Shown on a start while location is not allowed: it hosts the consent control. Either answer
    /// goes back to the main page, which asks only once per run.
    /// </summary>
    public partial class SplashPage : PhoneApplicationPage
    {
        public SplashPage()
        {
            InitializeComponent();
            allowLocationPage.WantClose += allowLocationPage_WantClose;
        }

        void allowLocationPage_WantClose(object sender, bool allow)
        {
            LocationConsent.Answer(allow);
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
