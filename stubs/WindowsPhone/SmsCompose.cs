// Stand-in for the phone's SMS launcher (Microsoft.Phone.Tasks.SmsComposeTask): prints what it would open.
namespace Microsoft.Phone.Tasks
{
    public sealed class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }

        public void Show() { Launcher.Open("sms to " + To + (string.IsNullOrEmpty(Body) ? "" : " body: " + Body)); }
    }
}
