// Stand-in for the phone's native COM bridge (Microsoft.Phone.InteropServices.ComBridge) and for the LG phone's
// compass component cocompass.dll with its COM interop pair ICompass/CoCompass (which the app names in its
// Sensors namespace). The component exists only on an LG phone profile; it is written in managed code and reads
// the stand-in phone's `compass <degrees> [confidence]`.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using StandIn;

namespace Microsoft.Phone.InteropServices
{
    public static class ComBridge
    {
        /// <summary>The native COM components the phone carries: an LG phone has its compass.</summary>
        static readonly Dictionary<string, Guid> components = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "cocompass.dll", new Guid("FD4CFCB5-EEF7-4bd6-9A22-D80CF7A94555") },
        };

        static readonly HashSet<string> registered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Makes a native COM dll's classes creatable; the dll must be on the phone under that class id.</summary>
        public static void RegisterComDll(string componentDllName, Guid classId)
        {
            if (Device.MccMnc == null || !components.TryGetValue(componentDllName, out var id))
                throw new System.IO.FileNotFoundException("No native component " + componentDllName + " on this phone", componentDllName);
            if (id != classId) throw new COMException("Class " + classId + " is not in " + componentDllName, unchecked((int)0x80040154));
            lock (registered) registered.Add(componentDllName);
        }

        internal static void Require(string componentDllName)
        {
            bool ok;
            lock (registered) ok = registered.Contains(componentDllName) && Device.MccMnc != null;
            if (!ok) throw new COMException("Class not registered", unchecked((int)0x80040154));
        }

        internal static void Reset() { lock (registered) registered.Clear(); }
    }
}

namespace ScanSearchWP7.Sensors
{
    public interface ICompass
    {
        void Open();
        void Start();
        void Stop();
        void SetTremblingFilterDegree(uint degree);
        void GetTremblingFilterDegree(out uint degree);
        /// <summary>The heading in degrees (0..359) and the confidence (0 = needs calibration .. 2 = good).</summary>
        void GetBearing(out uint degree, out uint confidence);
    }

    /// <summary>
    /// The compass component: created once cocompass.dll is registered with ComBridge; opened and started, it
    /// reports the phone's heading, holding the last reported one while the heading moves less than the
    /// trembling filter's degrees.
    /// </summary>
    public class CoCompass : ICompass
    {
        bool open, running;
        uint filter, reported;
        bool hasReported;

        public CoCompass() { Microsoft.Phone.InteropServices.ComBridge.Require("cocompass.dll"); }

        public void Open() { open = true; }

        public void Start()
        {
            if (!open) throw new COMException("The compass is not open", unchecked((int)0x80004005));
            running = true;
        }

        public void Stop() { running = false; hasReported = false; }

        public void SetTremblingFilterDegree(uint degree) { filter = degree; }

        public void GetTremblingFilterDegree(out uint degree) { degree = filter; }

        public void GetBearing(out uint degree, out uint confidence)
        {
            if (!running) throw new COMException("The compass is not started", unchecked((int)0x80004005));
            var now = (uint)DeviceInputs.Heading;
            var moved = Math.Abs((int)now - (int)reported);
            if (!hasReported || Math.Min(moved, 360 - moved) >= filter) { reported = now; hasReported = true; }
            degree = reported;
            confidence = (uint)DeviceInputs.Confidence;
        }
    }
}
