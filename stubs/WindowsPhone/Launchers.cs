// Stand-in for the phone's Marketplace and phone-call launchers (Microsoft.Phone.Tasks.MarketplaceHubTask,
// PhoneCallTask), the Marketplace licence (Microsoft.Phone.Marketplace) and the device's extended properties
// (Microsoft.Phone.Info). Launchers print what the phone would open, as the others in Tasks.cs do.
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

namespace Microsoft.Phone.Marketplace
{
    /// <summary>The app's Marketplace licence: the stand-in phone runs full (not trial) apps.</summary>
    public sealed class LicenseInformation
    {
        public bool IsTrial() { return false; }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>The device's extended properties: its maker, from the phone's device profile.</summary>
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            if (TryGetValue(propertyName, out var value)) return value;
            throw new System.ArgumentOutOfRangeException("propertyName");
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = propertyName == "DeviceManufacturer" ? (StandIn.Device.MccMnc != null ? "LG" : "Phone maker") : null;
            return propertyValue != null;
        }
    }
}
