// Stand-in for the phone's camera API in Microsoft.Phone (Camera, PhotoCamera with its key and capture events,
// CameraVisualizer, CameraSource). The camera answers custom properties from the phone's device profile: on an LG
// profile it answers the MCC/MNC property; on any other profile reading a custom property throws. What the camera
// sees is an image file the phone names (`camera`), fitted into the 640x480 preview on black (black when none); the
// phone presses the hardware shutter key (`shutter`) and shows barcodes (`barcode`), which the LG camera driver
// decodes while in barcode mode (mode property 3) and reports as two numbers: the digits but the last five, and the
// last five. Images are read with SkiaSharp.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SkiaSharp;

namespace Microsoft.Phone
{
    public enum CameraSource { PrimaryCamera, FrontCamera }

    public abstract class Camera : IDisposable
    {
        static readonly Guid MccMnc = new Guid("E9B45C5F-236F-4553-BDD1-D675857B608A");
        /// <summary>The LG driver's mode (3 = barcode scanning) and the two parts of the barcode it decoded (0 = none yet).</summary>
        static readonly Guid Mode = new Guid("0628C1E6-8E1B-453C-9EAC-6EF33E56B3FE");
        static readonly Guid Arg1 = new Guid("B308BCDA-35AD-41D7-B7B3-03C881F26155");
        static readonly Guid Arg2 = new Guid("0EAAFB4E-584F-4AFD-A29A-3D305EB3B6A1");
        const int FrameWidth = 640, FrameHeight = 480;
        /// <summary>The cameras opened (SetSource) and not disposed.</summary>
        static readonly List<Camera> open = new List<Camera>();
        /// <summary>What the lens sees: 640x480 opaque ARGB pixels; null when nothing (black).</summary>
        static int[] frame;
        readonly Dictionary<Guid, long> properties = new Dictionary<Guid, long>();

        public event EventHandler Initialized;

        public long GetCustomProperty(Guid property)
        {
            var value = StandIn.Device.MccMnc;
            if (value == null) throw new ArgumentException("The camera has no custom property " + property);
            if (property == MccMnc) return value.Value;
            lock (properties) return properties.TryGetValue(property, out var v) ? v : 0;
        }

        /// <summary>Setting the driver's mode starts it afresh: no barcode decoded.</summary>
        public void SetCustomProperty(Guid property, long value)
        {
            if (StandIn.Device.MccMnc == null) throw new ArgumentException("The camera has no custom property " + property);
            lock (properties)
            {
                properties[property] = value;
                if (property == Mode) { properties.Remove(Arg1); properties.Remove(Arg2); }
            }
        }

        public void Dispose() { lock (open) open.Remove(this); }

        /// <summary>Sets the camera up off the UI thread, as on the phone, then raises Initialized there.</summary>
        internal void Open()
        {
            lock (open) if (!open.Contains(this)) open.Add(this);
            StandIn.Device.Background(() => Initialized?.Invoke(this, EventArgs.Empty));
        }

        internal static Camera[] OpenCameras() { lock (open) return open.ToArray(); }

        /// <summary>A new device session: no camera open, nothing in front of the lens.</summary>
        internal static void Reset() { lock (open) open.Clear(); frame = null; }

        /// <summary>The phone's `camera`: the image file, fitted into the 640x480 frame on black, is what the lens sees.</summary>
        internal static void See(string imageFile)
        {
            using (var image = SKImage.FromEncodedData(imageFile) ?? throw new ArgumentException("not an image: " + imageFile))
            using (var surface = SKSurface.Create(new SKImageInfo(FrameWidth, FrameHeight, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                var scale = Math.Min((double)FrameWidth / image.Width, (double)FrameHeight / image.Height);
                float w = (float)(image.Width * scale), h = (float)(image.Height * scale);
                surface.Canvas.Clear(SKColors.Black);
                surface.Canvas.DrawImage(image, SKRect.Create((FrameWidth - w) / 2, (FrameHeight - h) / 2, w, h), new SKSamplingOptions(SKFilterMode.Linear));
                var pixels = new int[FrameWidth * FrameHeight];
                using (var snapshot = surface.Snapshot())
                using (var bitmap = SKBitmap.FromImage(snapshot))
                    System.Runtime.InteropServices.Marshal.Copy(bitmap.GetPixels(), pixels, 0, pixels.Length);
                frame = pixels;
            }
        }

        /// <summary>
        /// The phone's `barcode`: the LG driver of each open camera in barcode mode decodes it and reports the digits but
        /// the last five as one number and the last five as another (leading zeros are lost). False when no camera is
        /// scanning barcodes.
        /// </summary>
        internal static bool ShowBarcode(string digits)
        {
            bool read = false;
            foreach (var camera in OpenCameras())
                lock (camera.properties)
                {
                    if (!camera.properties.TryGetValue(Mode, out var mode) || mode != 3) continue;
                    camera.properties[Arg1] = digits.Length > 5 ? long.Parse(digits.Substring(0, digits.Length - 5)) : 0;
                    camera.properties[Arg2] = long.Parse(digits.Substring(Math.Max(0, digits.Length - 5)));
                    read = true;
                }
            return read;
        }

        /// <summary>The phone's `shutter`: the hardware camera key is pressed; each open photo camera raises ShutterPressed off the UI thread.</summary>
        internal static void PressShutter()
        {
            foreach (var camera in OpenCameras().OfType<PhotoCamera>()) StandIn.Device.Background(camera.RaiseShutterPressed);
        }

        /// <summary>The preview frame scaled (nearest pixel) to the size given.</summary>
        protected static void CopyFrame(int[] target, int width, int height)
        {
            var source = frame;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    target[y * width + x] = source == null ? unchecked((int)0xFF000000) : source[y * FrameHeight / height * FrameWidth + x * FrameWidth / width];
        }
    }

    public class PhotoCamera : Camera
    {
        public PhotoCamera() : this(CameraSource.PrimaryCamera) { }
        public PhotoCamera(CameraSource source) { Source = source; }
        public CameraSource Source { get; private set; }

        /// <summary>The hardware camera key and its half press.</summary>
        public event EventHandler ShutterPressed;
        public event EventHandler AutoFocusButtonPressed;
        public event EventHandler AutoFocusButtonReleased;
        /// <summary>A captured picture: acquired, then saved with its thumbnail (paths in the app's store).</summary>
        public event EventHandler ImageAcquired;
        public event EventHandler<ContentReadyEventArgs> ImageSavedToDisk;
        public event EventHandler<ContentReadyEventArgs> ThumbnailSavedToDisk;

        /// <summary>Focuses the lens; the preview is always sharp here.</summary>
        public void Focus() { }

        /// <summary>Copies the preview frame (640x480, what the camera sees) into the bitmap, scaled to its size.</summary>
        public void GetCurrentFrame(System.Windows.Media.Imaging.WriteableBitmap bitmap) { CopyFrame(bitmap.Pixels, bitmap.PixelWidth, bitmap.PixelHeight); }

        internal void RaiseShutterPressed() { ShutterPressed?.Invoke(this, EventArgs.Empty); }
    }

    public class ContentReadyEventArgs : EventArgs
    {
        internal ContentReadyEventArgs(string relativePath) { RelativePath = relativePath; }
        public string RelativePath { get; private set; }
    }

    public class AutoFocusCompletedEventArgs : EventArgs
    {
        internal AutoFocusCompletedEventArgs(bool succeeded) { Succeeded = succeeded; }
        public bool Succeeded { get; private set; }
    }

    public class CameraVisualizer : FrameworkElement
    {
        public void SetSource(Camera camera) { camera.Open(); }
    }
}
