// Stand-in for the phone's Marketplace and phone-call launchers (Microsoft.Phone.Tasks.MarketplaceHubTask,
// PhoneCallTask). Launchers print what the phone would open, as the others in Tasks.cs do.
namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications = 1, Music = 2 }

    public sealed class MarketplaceHubTask
    {
        public MarketplaceContentType ContentType { get; set; } = MarketplaceContentType.Applications;
        public void Show() { Launcher.Open("marketplace hub " + ContentType.ToString().ToLowerInvariant()); }
    }

    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
        public void Show() { Launcher.Open("phone call " + PhoneNumber + (string.IsNullOrEmpty(DisplayName) ? "" : " (" + DisplayName + ")")); }
    }
}
