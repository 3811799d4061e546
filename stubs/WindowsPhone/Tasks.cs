// Stand-in for the phone's launchers (Microsoft.Phone.Tasks): Show prints what the phone would open.
namespace Microsoft.Phone.Tasks
{
    public sealed class WebBrowserTask
    {
        public string URL { get; set; }
        public void Show() { StandIn.Device.Print("task: browser " + URL); }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            StandIn.Device.Print("task: email to " + To
                + (string.IsNullOrEmpty(Subject) ? "" : " subject: " + Subject)
                + (string.IsNullOrEmpty(Body) ? "" : " body: " + Body));
        }
    }
}
