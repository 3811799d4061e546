// Stand-in for the phone's network information (Microsoft.Phone.Net.NetworkInformation: NetworkInterface,
// NetworkInterfaceType, DeviceNetworkInformation), fed by the stand-in phone's `network wifi|cell|none`
// (wifi by default). A change raises NetworkAvailabilityChanged on a worker thread, as on the phone.
using System;
using StandIn;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None = 0, Unknown = 1, Ethernet = 6, Wireless80211 = 71, MobileBroadbandGsm = 145, MobileBroadbandCdma = 146
    }

    public enum ConnectState { Disconnected, Connected }
    public enum NetworkNotificationType { InterfaceConnected, InterfaceDisconnected }

    /// <summary>The phone's connection: the type of the network that serves Internet requests.</summary>
    public class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get { return DeviceInputs.Network; } }
        public static bool GetIsNetworkAvailable() { return DeviceInputs.Network != NetworkInterfaceType.None; }
    }

    public sealed class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(NetworkInterfaceType type, ConnectState state) { InterfaceType = type; InterfaceState = state; }
        public NetworkInterfaceType InterfaceType { get; private set; }
        public ConnectState InterfaceState { get; private set; }
    }

    public sealed class NetworkNotificationEventArgs : EventArgs
    {
        internal NetworkNotificationEventArgs(NetworkNotificationType type, NetworkInterfaceInfo info) { NotificationType = type; NetworkInterface = info; }
        public NetworkNotificationType NotificationType { get; private set; }
        public NetworkInterfaceInfo NetworkInterface { get; private set; }
    }

    public static class DeviceNetworkInformation
    {
        static NetworkInterfaceType last = NetworkInterfaceType.Wireless80211;

        static EventHandler<NetworkNotificationEventArgs> changed;

        /// <summary>Raised on a worker thread when the phone's connection changes: the old one went, the new one came.</summary>
        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged
        {
            add { if (changed == null) { last = DeviceInputs.Network; DeviceInputs.NetworkChanged += Changed; } changed += value; }
            remove { changed -= value; if (changed == null) DeviceInputs.NetworkChanged -= Changed; }
        }

        static void Changed()
        {
            var old = last;
            var now = last = DeviceInputs.Network;
            var handlers = changed;
            if (handlers == null) return;
            Device.Background(() =>
            {
                if (old != NetworkInterfaceType.None)
                    handlers(null, new NetworkNotificationEventArgs(NetworkNotificationType.InterfaceDisconnected, new NetworkInterfaceInfo(old, ConnectState.Disconnected)));
                if (now != NetworkInterfaceType.None)
                    handlers(null, new NetworkNotificationEventArgs(NetworkNotificationType.InterfaceConnected, new NetworkInterfaceInfo(now, ConnectState.Connected)));
            });
        }

        internal static void Reset() { changed = null; last = NetworkInterfaceType.Wireless80211; }
    }
}
