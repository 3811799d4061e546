/*
 * Starts CheckIfLGDevice on LayoutRoot as the page is built and shows its answer in Result through
 * the Dispatcher.
 */
using Microsoft.Phone.Controls;

namespace ObneTraExample
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
            ObneTra.CheckIfLGDevice.StartChecking(LayoutRoot, OnCheckIfLGDevice);
        }

        // The check answers on the camera's thread.
        private void OnCheckIfLGDevice(bool result)
        {
            Dispatcher.BeginInvoke(() => Result.Text = result ? "LG device: yes" : "LG device: no");
        }
    }
}
