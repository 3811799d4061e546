// Stand-in for the phone's own sensors and radios as the platform reads them: the GPS fix, the accelerometer's
// gravity vector, the compass heading and its confidence, the network type and the lock screen. The stand-in
// phone (stubs/Phone) sets them from its commands (gps, tilt, compass, network, lock, unlock); the platform
// stand-ins (System.Device.Location, Microsoft.Devices.Sensors, Microsoft.Phone.Net.NetworkInformation, the LG
// compass) read them and raise their events.
using System;
using System.Collections.Generic;
using Microsoft.Phone.Net.NetworkInformation;

namespace StandIn
{
    public static class DeviceInputs
    {
        static readonly object gate = new object();

        /// <summary>The GPS fix (latitude, longitude); null until the phone is given one or when location is off.</summary>
        public static (double Latitude, double Longitude)? Position { get; private set; }
        /// <summary>False after `gps off`: the location service is disabled.</summary>
        public static bool LocationOn { get; private set; } = true;
        /// <summary>Gravity in g along the phone's axes; (-1, 0, 0) is upright in landscape.</summary>
        public static (double X, double Y, double Z) Gravity { get; private set; } = (-1, 0, 0);
        /// <summary>Compass heading in degrees (0..359) and the compass's confidence (0 = needs calibration, 2 = good).</summary>
        public static int Heading { get; private set; }
        public static int Confidence { get; private set; } = 2;
        /// <summary>The network serving Internet requests (wifi by default).</summary>
        public static NetworkInterfaceType Network { get; private set; } = NetworkInterfaceType.Wireless80211;
        public static bool IsLocked { get; private set; }

        internal static event Action PositionChanged;
        internal static event Action NetworkChanged;
        internal static event Action GravityChanged;
        /// <summary>Stand-ins to stop when a new device session starts (sensor timers).</summary>
        internal static readonly List<IDisposable> Running = new List<IDisposable>();

        /// <summary>A new device session: no fix, location on, upright, compass north and good, wifi, unlocked.</summary>
        internal static void Reset()
        {
            List<IDisposable> running;
            lock (gate)
            {
                Position = null; LocationOn = true; Gravity = (-1, 0, 0); Heading = 0; Confidence = 2;
                Network = NetworkInterfaceType.Wireless80211; IsLocked = false;
                PositionChanged = null; NetworkChanged = null; GravityChanged = null;
                running = new List<IDisposable>(Running);
                Running.Clear();
            }
            foreach (var r in running) r.Dispose();
            System.Windows.Media.CompositionTarget.Reset();
            DeviceNetworkInformation.Reset();
            Microsoft.Phone.InteropServices.ComBridge.Reset();
            Microsoft.Phone.Camera.Reset();
        }

        /// <summary>`gps lat lon`: a fix at that position (location on).</summary>
        public static void Gps(double latitude, double longitude)
        {
            lock (gate) { Position = (latitude, longitude); LocationOn = true; }
            PositionChanged?.Invoke();
        }

        /// <summary>`gps off`: the location service is disabled.</summary>
        public static void GpsOff()
        {
            lock (gate) { Position = null; LocationOn = false; }
            PositionChanged?.Invoke();
        }

        /// <summary>`tilt x y z`: the phone is held so that gravity reads (x, y, z) g.</summary>
        public static void Tilt(double x, double y, double z)
        {
            lock (gate) Gravity = (x, y, z);
            GravityChanged?.Invoke();
        }

        /// <summary>`compass deg [confidence]`.</summary>
        public static void Compass(double degrees, int confidence)
        {
            lock (gate)
            {
                Heading = ((int)Math.Round(degrees) % 360 + 360) % 360;
                Confidence = confidence;
            }
        }

        /// <summary>`network wifi|cell|none`.</summary>
        public static void SetNetwork(NetworkInterfaceType type)
        {
            lock (gate) { if (Network == type) return; Network = type; }
            NetworkChanged?.Invoke();
        }

        /// <summary>`lock`: the lock screen covers the app (the frame is Obscured).</summary>
        public static void Lock()
        {
            if (IsLocked) return;
            IsLocked = true;
            Microsoft.Phone.Controls.PhoneApplicationFrame.Current?.RaiseObscured(true);
        }

        /// <summary>`unlock`: the app is on the screen again (Unobscured).</summary>
        public static void Unlock()
        {
            if (!IsLocked) return;
            IsLocked = false;
            Microsoft.Phone.Controls.PhoneApplicationFrame.Current?.RaiseUnobscured();
        }

        internal static void Register(IDisposable running) { lock (gate) Running.Add(running); }
        internal static void Unregister(IDisposable running) { lock (gate) Running.Remove(running); }
    }
}

namespace Microsoft.Phone.Controls
{
    public partial class PhoneApplicationFrame
    {
        internal void RaiseObscured(bool locked) { Obscured?.Invoke(this, new ObscuredEventArgs { IsLocked = locked }); }
        internal void RaiseUnobscured() { Unobscured?.Invoke(this, EventArgs.Empty); }
    }
}
