// Stand-in for the phone's location service (System.Device.Location: GeoCoordinate, GeoCoordinateWatcher) and
// accelerometer (Microsoft.Devices.Sensors.Accelerometer), fed by the stand-in phone's `gps` and `tilt`.
// A watcher raises its events on the UI thread when it was made there (else on a worker thread); the
// accelerometer reports 50 times a second on a worker thread while started, as on the phone.
using System;
using System.Threading;
using StandIn;

namespace System.Device.Location
{
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }
    public enum GeoPositionAccuracy { Default, High }

    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();
        double latitude = double.NaN, longitude = double.NaN;

        public GeoCoordinate() { HorizontalAccuracy = VerticalAccuracy = Altitude = Speed = Course = double.NaN; }
        public GeoCoordinate(double latitude, double longitude) : this() { Latitude = latitude; Longitude = longitude; }
        public GeoCoordinate(double latitude, double longitude, double altitude) : this(latitude, longitude) { Altitude = altitude; }

        public double Latitude
        {
            get { return latitude; }
            set { if (value > 90 || value < -90) throw new ArgumentOutOfRangeException("Latitude"); latitude = value; }
        }

        public double Longitude
        {
            get { return longitude; }
            set { if (value > 180 || value < -180) throw new ArgumentOutOfRangeException("Longitude"); longitude = value; }
        }

        public double Altitude { get; set; }
        /// <summary>
        /// Unlike the .NET GeoCoordinate, these accuracy, speed and course properties take any
        /// value. The library throws ArgumentOutOfRangeException for a negative accuracy or speed,
        /// or for a course outside 0 to 360. It also stores a horizontal or vertical accuracy of 0
        /// as NaN.
        /// </summary>
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
        public bool IsUnknown { get { return Equals(Unknown); } }

        /// <summary>Great-circle distance in metres (haversine).</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            // Only the two latitudes are checked here, so a coordinate whose longitude alone is
            // NaN gives a NaN distance. The .NET GeoCoordinate throws ArgumentException when any
            // of the four latitudes and longitudes is NaN.
            if (double.IsNaN(Latitude) || double.IsNaN(other.Latitude)) throw new ArgumentException("The coordinate is unknown");
            const double r = 6376500.0;
            double rad = Math.PI / 180;
            double dLat = (other.Latitude - Latitude) * rad, dLon = (other.Longitude - Longitude) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Latitude * rad) * Math.Cos(other.Latitude * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return r * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public bool Equals(GeoCoordinate other)
        {
            if (ReferenceEquals(other, null)) return false;
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj) { return Equals(obj as GeoCoordinate); }
        public override int GetHashCode() { return Latitude.GetHashCode() ^ Longitude.GetHashCode(); }
        public static bool operator ==(GeoCoordinate a, GeoCoordinate b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(GeoCoordinate a, GeoCoordinate b) { return !(a == b); }
        public override string ToString() { return IsUnknown ? "Unknown" : Latitude.ToString("G", Globalization.CultureInfo.InvariantCulture) + ", " + Longitude.ToString("G", Globalization.CultureInfo.InvariantCulture); }
    }

    public class GeoPosition<T>
    {
        public GeoPosition() : this(DateTimeOffset.MinValue, default(T)) { }
        public GeoPosition(DateTimeOffset timestamp, T position) { Timestamp = timestamp; Location = position; }
        public T Location { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; private set; }
    }

    /// <summary>
    /// The location service. Started, it reports Initializing, then Ready and the position once the phone has a
    /// fix; a later fix farther than MovementThreshold metres from the last reported one raises PositionChanged;
    /// `gps off` reports Disabled.
    /// </summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        readonly Windows.Threading.Dispatcher ui;
        bool started;
        GeoCoordinate reported;

        public GeoCoordinateWatcher() : this(GeoPositionAccuracy.Default) { }

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
            DesiredAccuracy = desiredAccuracy;
            var dispatcher = Windows.Deployment.Current?.Dispatcher;
            ui = dispatcher != null && dispatcher.CheckAccess() ? dispatcher : null;
            Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);
            Status = GeoPositionStatus.Disabled;
        }

        public GeoPositionAccuracy DesiredAccuracy { get; private set; }
        public double MovementThreshold { get; set; }
        public GeoPositionStatus Status { get; private set; }
        public GeoPosition<GeoCoordinate> Position { get; private set; }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        public void Start() { Start(false); }

        public void Start(bool suppressPermissionPrompt)
        {
            if (started) return;
            started = true;
            DeviceInputs.PositionChanged += Update;
            if (DeviceInputs.LocationOn) SetStatus(GeoPositionStatus.Initializing);
            Update();
        }

        public void Stop()
        {
            if (!started) return;
            started = false;
            DeviceInputs.PositionChanged -= Update;
            Status = GeoPositionStatus.Disabled;
        }

        public void Dispose() { Stop(); }

        /// <summary>Takes the phone's current fix or its location being off.</summary>
        void Update()
        {
            if (!started) return;
            var fix = DeviceInputs.Position;
            if (!DeviceInputs.LocationOn)
            {
                reported = null;
                Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, GeoCoordinate.Unknown);
                SetStatus(GeoPositionStatus.Disabled);
                return;
            }
            if (fix == null) return;
            var now = new GeoCoordinate(fix.Value.Latitude, fix.Value.Longitude) { HorizontalAccuracy = 10 };
            SetStatus(GeoPositionStatus.Ready);
            if (reported != null && reported.GetDistanceTo(now) < MovementThreshold) return;
            reported = now;
            var position = Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, now);
            Raise(() => PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(position)));
        }

        void SetStatus(GeoPositionStatus status)
        {
            if (Status == status) return;
            Status = status;
            Raise(() => StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(status)));
        }

        void Raise(Action raise)
        {
            if (ui != null) ui.BeginInvoke(() => { if (started) raise(); });
            else StandIn.Device.Background(() => { if (started) raise(); });
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    /// <summary>
    /// The phone's SensorState also has NotSupported and NoPermissions, which this stub lacks. An
    /// Accelerometer here only ever shows Disabled, or Ready after Start.
    /// </summary>
    public enum SensorState { Ready, Initializing, NoData, Disabled }

    public class AccelerometerReadingEventArgs : EventArgs
    {
        internal AccelerometerReadingEventArgs(double x, double y, double z) { X = x; Y = y; Z = z; Timestamp = DateTimeOffset.Now; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public DateTimeOffset Timestamp { get; private set; }
    }

    /// <summary>The accelerometer: while started, ReadingChanged every 20 ms on a worker thread with the phone's
    /// gravity vector (set by `tilt`; a tilt is also reported at once).</summary>
    public sealed class Accelerometer : IDisposable
    {
        Timer timer;
        int reading;

        public SensorState State { get; private set; } = SensorState.Disabled;
        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start()
        {
            if (timer != null) return;
            State = SensorState.Ready;
            timer = new Timer(_ => Report(), null, 20, 20);
            DeviceInputs.GravityChanged += Tilted;
            DeviceInputs.Register(this);
        }

        public void Stop()
        {
            if (timer == null) return;
            timer.Dispose();
            timer = null;
            State = SensorState.Disabled;
            DeviceInputs.GravityChanged -= Tilted;
            DeviceInputs.Unregister(this);
        }

        public void Dispose() { Stop(); }

        void Tilted() { Device.Background(Report); }

        void Report()
        {
            if (timer == null || Interlocked.Exchange(ref reading, 1) == 1) return;
            try
            {
                var g = DeviceInputs.Gravity;
                ReadingChanged?.Invoke(this, new AccelerometerReadingEventArgs(g.X, g.Y, g.Z));
            }
            finally { Interlocked.Exchange(ref reading, 0); }
        }
    }
}
