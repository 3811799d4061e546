// Stand-in pieces another work tree owns; the integrator replaces this file with that tree's version.
// System.Device.Location (003's GPS) is imported by 004's settings page, which takes nothing from it.
namespace System.Device.Location { internal static class PendingLocationNamespace { } }
// The phone's network state (003's tree owns Microsoft.Phone.Net.NetworkInformation and the phone's `network`
// command), as the 004 stand-ins read it: the network is on unless something sets None.
namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Wireless80211, MobileBroadbandGsm }

    public class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get; set; } = NetworkInterfaceType.Wireless80211;
        public static bool GetIsNetworkAvailable() { return NetworkInterfaceType != NetworkInterfaceType.None; }
    }
}
