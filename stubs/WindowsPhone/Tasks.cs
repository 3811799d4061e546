// Stand-in for the phone's launchers (Microsoft.Phone.Tasks): Show prints what the phone would open; the app is
// Deactivated while it is open and Activated when the user comes back, its page hearing OnNavigatedFrom on leaving
// and OnNavigatedTo (Back) on return, as on the phone.
namespace Microsoft.Phone.Tasks
{
    internal static class Launcher
    {
        internal static void Open(string what)
        {
            StandIn.Device.Print("task: " + what);
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                Microsoft.Phone.Controls.PhoneApplicationFrame.Current?.LeaveApp();
                Microsoft.Phone.Shell.PhoneApplicationService.Current?.RaiseDeactivated();
                Microsoft.Phone.Shell.PhoneApplicationService.Current?.RaiseActivated();
                Microsoft.Phone.Controls.PhoneApplicationFrame.Current?.ReturnToApp();
            });
        }
    }

    public sealed class WebBrowserTask
    {
        public string URL { get; set; }
        /// <summary>WP7.0's browser task decodes the URL once: the address the browser opens.</summary>
        public void Show() { Launcher.Open("browser " + System.Uri.UnescapeDataString(URL ?? "")); }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Launcher.Open("email to " + To
                + (string.IsNullOrEmpty(Subject) ? "" : " subject: " + Subject)
                + (string.IsNullOrEmpty(Body) ? "" : " body: " + Body));
        }
    }
}
