// The stand-in phone's sensors, radios, camera and lock screen as commands (gps, tilt, compass, network, camera,
// shutter, barcode, lock, unlock), a two-finger pinch (pinch <name> <scale>), the keyboard's Enter key (enter <text
// box>), and the Internet an app reaches: for 003 the web services stand-in (stubs/WebServices) on a loopback port,
// made the app's HTTP proxy.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Net.NetworkInformation;
using StandIn.WebServices;

namespace StandIn.Phone
{
    public partial class PhoneDevice
    {
        static WebServer webServer;
        static readonly IWebProxy systemProxy = WebRequest.DefaultWebProxy;

        /// <summary>The web services the app is using (003), or null.</summary>
        public static WebServer WebServer { get; private set; }

        /// <summary>003 reaches its web services through the proxy; other apps reach the machine's network as it is.</summary>
        static void StartWebServices(string app, PhoneOptions options)
        {
            WebServer = null;
            WebRequest.DefaultWebProxy = systemProxy;
            if (app != "ScanSearchWP7") return;
            if (webServer == null)
            {
                webServer = StandIn.WebServices.WebServer.Start(new Services());
                webServer.Online = () => DeviceInputs.Network != NetworkInterfaceType.None;
            }
            webServer.Services.DataFolder = options.WebData;
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", webServer.Port);
            WebServer = webServer;
        }

        /// <summary>A device input command; false when the verb is none.</summary>
        bool DeviceInput(string verb, string arg)
        {
            var n = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (verb)
            {
                case "gps":
                    if (arg == "off") DeviceInputs.GpsOff();
                    else if (n.Length == 2 && Number(n[0], out var lat) && Number(n[1], out var lon)) DeviceInputs.Gps(lat, lon);
                    else log.Add("gps needs <lat> <lon> or off");
                    return true;
                case "tilt":
                    if (n.Length == 3 && Number(n[0], out var x) && Number(n[1], out var y) && Number(n[2], out var z)) DeviceInputs.Tilt(x, y, z);
                    else log.Add("tilt needs <x> <y> <z>");
                    return true;
                case "compass":
                    if (n.Length >= 1 && n.Length <= 2 && Number(n[0], out var deg) && (n.Length == 1 || int.TryParse(n[1], out _)))
                        DeviceInputs.Compass(deg, n.Length == 2 ? int.Parse(n[1], CultureInfo.InvariantCulture) : 2);
                    else log.Add("compass needs <degrees> [confidence]");
                    return true;
                case "network":
                    if (arg == "wifi") DeviceInputs.SetNetwork(NetworkInterfaceType.Wireless80211);
                    else if (arg == "cell") DeviceInputs.SetNetwork(NetworkInterfaceType.MobileBroadbandGsm);
                    else if (arg == "none") DeviceInputs.SetNetwork(NetworkInterfaceType.None);
                    else log.Add("network needs wifi, cell or none");
                    return true;
                case "camera":
                    if (!File.Exists(arg) || !Microsoft.Phone.Camera.See(arg)) log.Add("camera needs an image file: " + arg);
                    return true;
                case "shutter": Microsoft.Phone.Camera.PressShutter(); return true;
                case "barcode":
                    if (arg.Length == 0 || arg.Length > 18 || !arg.All(char.IsAsciiDigit)) log.Add("barcode needs <digits> (at most 18)");
                    else if (!Microsoft.Phone.Camera.ShowBarcode(arg)) log.Add("barcode: no camera is scanning barcodes");
                    return true;
                case "enter":
                    if (Find(arg) is System.Windows.Controls.TextBox box) box.RaiseKey(System.Windows.Input.Key.Enter);
                    else log.Add("no text box: " + arg);
                    return true;
                case "pinch":
                    var at = arg.LastIndexOf(' ');
                    var pinched = at > 0 ? Find(arg.Substring(0, at)) : null;
                    if (pinched == null || !Number(arg.Substring(at + 1), out var scale) || scale <= 0) log.Add("pinch needs <name> <scale>");
                    else Pinch(pinched, scale);
                    return true;
                case "lock": DeviceInputs.Lock(); return true;
                case "unlock": DeviceInputs.Unlock(); return true;
                default: return false;
            }
        }

        /// <summary>
        /// Two fingers on the element's centre spread (scale &gt; 1) or closed to that scale over half a second:
        /// ManipulationStarted, Deltas of at most 10% each with their Scale (the UI loop runs between them), Completed.
        /// </summary>
        void Pinch(UIElement element, double scale)
        {
            var at = Centre(element);
            element.RaiseManipulationStarted(new ManipulationStartedEventArgs(element, at));
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(Math.Log(scale)) / Math.Log(1.1)));
            double step = Math.Pow(scale, 1.0 / steps);
            for (int i = 1; i <= steps; i++)
            {
                Device.Pump(Crash);
                if (!Running) return;
                var e = new ManipulationDeltaEventArgs(element, at, new Point(), new Point());
                e.DeltaManipulation.Scale = new Point(step, step);
                e.CumulativeManipulation.Scale = new Point(Math.Pow(step, i), Math.Pow(step, i));
                element.RaiseManipulationDelta(e);
            }
            Device.Pump(Crash);
            if (!Running) return;
            var done = new ManipulationCompletedEventArgs(element, at, new Point(), new Point());
            done.TotalManipulation.Scale = new Point(scale, scale);
            element.RaiseManipulationCompleted(done);
        }

        static bool Number(string text, out double value) { return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value); }
    }
}
