// Stand-in for the phone's camera API in Microsoft.Phone (Camera, PhotoCamera, CameraVisualizer, CameraSource).
// The camera answers custom properties from the phone's device profile: on an LG profile it answers the
// MCC/MNC property; on any other profile reading a custom property throws.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Phone
{
    public enum CameraSource { PrimaryCamera, FrontCamera }

    public abstract class Camera : IDisposable
    {
        static readonly Guid MccMnc = new Guid("E9B45C5F-236F-4553-BDD1-D675857B608A");
        readonly Dictionary<Guid, long> properties = new Dictionary<Guid, long>();

        public event EventHandler Initialized;

        public long GetCustomProperty(Guid property)
        {
            var value = StandIn.Device.MccMnc;
            if (value == null) throw new ArgumentException("The camera has no custom property " + property);
            if (property == MccMnc) return value.Value;
            return properties.TryGetValue(property, out var v) ? v : 0;
        }

        public void SetCustomProperty(Guid property, long value)
        {
            if (StandIn.Device.MccMnc == null) throw new ArgumentException("The camera has no custom property " + property);
            properties[property] = value;
        }

        public void Dispose() { }

        /// <summary>Sets the camera up off the UI thread, as on the phone, then raises Initialized there.</summary>
        internal void Open() { StandIn.Device.Background(() => Initialized?.Invoke(this, EventArgs.Empty)); }
    }

    public class PhotoCamera : Camera
    {
        public PhotoCamera() : this(CameraSource.PrimaryCamera) { }
        public PhotoCamera(CameraSource source) { Source = source; }
        public CameraSource Source { get; private set; }
    }

    public class CameraVisualizer : FrameworkElement
    {
        public void SetSource(Camera camera) { camera.Open(); }
    }
}
