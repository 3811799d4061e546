using System;
using System.Device.Location;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using ScanSearchWP7.Controls;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Inteface;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Sensors
{
    /// <summary>
    /// The device as the app sees it: the position (GPS once location is allowed, else the custom
    /// location set on the calibration page or the last known one), the compass heading and its
    /// confidence, the view mode from the accelerometer, the network type, the address of the
    /// position and the update check. Every event is raised on the UI thread. After Dispose the
    /// shared instance is replaced by a new one on the next read.
    /// </summary>
    public class SensorManager
    {
        private static SensorManager _sharedSensorManager;

        public static SensorManager sharedSensorManager
        {
            get
            {
                if (_sharedSensorManager == null)
                    _sharedSensorManager = new SensorManager();
                return _sharedSensorManager;
            }
        }

        public MainPage mainPage;

        public event EventHandler ViewModeChanged;
        public event EventHandler NetworkStatusChanged;
        public event EventHandler AddressChanged;
        public event EventHandler LocationChanged;
        public event EventHandler CompassConfLevelChanged;
        public event EventHandler UpdateIsAvailable;
        public event EventHandler LocationDisabled;

        public double latitude;
        public double longitude;
        /// <summary>
        /// Metres of the last GPS fix; 0 until there is one.
        /// </summary>
        public double accuracy;
        public string CurrentAddress;
        public NetworkInterfaceType CurrentNetworkType = NetworkInterfaceType.None;
        public bool IsNetworkConnected;
        public int compassConfidenceLevel = 2;
        public ViewMode CurrentViewMode = ViewMode.VIEW_FRONT;
        /// <summary>
        /// The compass bearing turned to the direction the user faces on the landscape screen.
        /// </summary>
        public double adjustedHeadingDegree;

        // Degrees of tilt from upright: a view is entered past 60 and left within 45.
        const double TILT_ENTER = 60;
        const double TILT_LEAVE = 45;

        private GeoCoordinateWatcher watcher;
        private Accelerometer accelerometer;
        private Compass compass;
        private DispatcherTimer compassTimer;
        private bool initialized;
        private bool disposed;

        private SensorManager()
        {
            AppConfigManager config = AppConfigManager.sharedAppConfigManager;
            if (MainPage.isCustomLocation)
            {
                latitude = MainPage.latitudeBeforeIdle;
                longitude = MainPage.lontitudeBeforeIdle;
            }
            else
            {
                latitude = config.LastLocationLatitude;
                longitude = config.LastLocationLongitude;
            }
            CurrentAddress = config.LastLoctionAddress;
        }

        public void Init()
        {
            if (initialized || disposed)
                return;
            initialized = true;

            APIManager.sharedAPIManager.FindAddressCompleted += sharedAPIManager_FindAddressCompleted;
            DeviceNetworkInformation.NetworkAvailabilityChanged += DeviceNetworkInformation_NetworkAvailabilityChanged;
            ReadNetworkType();

            compass = new Compass();
            compass.LoadComObject();
            compass.Init();
            compassTimer = new DispatcherTimer();
            compassTimer.Interval = TimeSpan.FromMilliseconds(100);
            compassTimer.Tick += compassTimer_Tick;
            compassTimer.Start();

            if (App.isLocationAllowed)
                StartLocation();
            if (MainPage.isCustomLocation)
            {
                Post(() => Fire(LocationChanged));
                FindAddress();
            }
            if (!string.IsNullOrEmpty(CurrentAddress))
                Post(() => Fire(AddressChanged));

            CheckForUpdate();
        }

        /// <summary>
        /// Starts the GPS; called once location is allowed.
        /// </summary>
        public void StartLocation()
        {
            if (watcher != null || disposed)
                return;
            try
            {
                watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);
                watcher.MovementThreshold = 10;
                watcher.StatusChanged += watcher_StatusChanged;
                watcher.PositionChanged += watcher_PositionChanged;
                watcher.Start();
            }
            catch (Exception e)
            {
                Debug.WriteLine("SensorManager : GPS cannot start : " + e.Message);
            }
        }

        public void initAccelerometer()
        {
            if (accelerometer != null || disposed)
                return;
            try
            {
                accelerometer = new Accelerometer();
                accelerometer.ReadingChanged += accelerometer_ReadingChanged;
                accelerometer.Start();
            }
            catch (Exception e)
            {
                Debug.WriteLine("SensorManager : accelerometer cannot start : " + e.Message);
                accelerometer = null;
            }
        }

        /// <summary>
        /// The position chosen on the calibration page. It replaces the GPS position until the app
        /// ends.
        /// </summary>
        public void SetCustomLocation(double lat, double lon)
        {
            MainPage.isCustomLocation = true;
            latitude = lat;
            longitude = lon;
            Post(() => Fire(LocationChanged));
            FindAddress();
        }

        public void Dispose()
        {
            disposed = true;
            if (_sharedSensorManager == this)
                _sharedSensorManager = null;
            if (initialized)
            {
                APIManager.sharedAPIManager.FindAddressCompleted -= sharedAPIManager_FindAddressCompleted;
                DeviceNetworkInformation.NetworkAvailabilityChanged -= DeviceNetworkInformation_NetworkAvailabilityChanged;
            }
            if (watcher != null)
            {
                watcher.Stop();
                watcher.Dispose();
                watcher = null;
            }
            if (accelerometer != null)
            {
                try
                {
                    accelerometer.Stop();
                }
                catch { }
                accelerometer = null;
            }
            if (compassTimer != null)
            {
                compassTimer.Stop();
                compassTimer = null;
            }
            if (compass != null)
            {
                compass.Dispose();
                compass = null;
            }
        }

        /// <summary>
        /// The view for a reading in g: the tilt is the angle of the screen's normal above the
        /// horizon, -90 lying flat face up (land), 0 upright (front), 90 face down, looking at the
        /// sky. Between 45 and 60 degrees the current view stays, so it does not flicker.
        /// </summary>
        internal static ViewMode ViewModeFromTilt(double x, double y, double z, ViewMode current)
        {
            double tilt = Math.Atan2(z, Math.Sqrt(x * x + y * y)) * 180 / Math.PI;
            if (tilt <= -TILT_ENTER)
                return ViewMode.VIEW_LAND;
            if (tilt >= TILT_ENTER)
                return ViewMode.VIEW_SKY;
            if (Math.Abs(tilt) <= TILT_LEAVE)
                return ViewMode.VIEW_FRONT;
            return current;
        }

        void accelerometer_ReadingChanged(object sender, AccelerometerReadingEventArgs e)
        {
            ViewMode mode = ViewModeFromTilt(e.X, e.Y, e.Z, CurrentViewMode);
            if (mode == CurrentViewMode)
                return;
            Post(() =>
            {
                if (mode == CurrentViewMode)
                    return;
                // Lying the phone down switches to the land view only while that is enabled.
                if (mode == ViewMode.VIEW_LAND && !AppConfigManager.sharedAppConfigManager.IsAutoLandviewChanging)
                    return;
                CurrentViewMode = mode;
                Fire(ViewModeChanged);
            });
        }

        void compassTimer_Tick(object sender, EventArgs e)
        {
            if (compass == null)
                return;
            double degree = compass.degree;
            if (degree < 0)
                return;
            // The bearing is that of the phone's top edge; on the landscape screen the user faces
            // its right edge (landscape left) or its left edge (landscape right).
            bool right = mainPage != null && mainPage.Orientation == PageOrientation.LandscapeRight;
            adjustedHeadingDegree = (degree + (right ? 270 : 90)) % 360;
            int level = compass.confidenceLevel;
            if (level != compassConfidenceLevel)
            {
                compassConfidenceLevel = level;
                Fire(CompassConfLevelChanged);
            }
        }

        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            if (e.Status == GeoPositionStatus.Disabled)
                Post(() => Fire(LocationDisabled));
        }

        void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            GeoCoordinate location = e.Position.Location;
            if (location.IsUnknown)
                return;
            Post(() =>
            {
                if (MainPage.isCustomLocation)
                    return;
                latitude = location.Latitude;
                longitude = location.Longitude;
                accuracy = location.HorizontalAccuracy;
                Fire(LocationChanged);
                FindAddress();
            });
        }

        void FindAddress()
        {
            APIManager.sharedAPIManager.FindAddressAsync(latitude, longitude, false);
        }

        void sharedAPIManager_FindAddressCompleted(object sender, string address, string city)
        {
            if (string.IsNullOrEmpty(address))
                return;
            Post(() =>
            {
                CurrentAddress = address;
                AppConfigManager.sharedAppConfigManager.LastLoctionAddress = address;
                if (!string.IsNullOrEmpty(city))
                    AppConfigManager.sharedAppConfigManager.LastCityForWeather = city;
                Fire(AddressChanged);
            });
        }

        void DeviceNetworkInformation_NetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
        {
            ReadNetworkType();
        }

        /// <summary>
        /// Reading the network type may block, so it is read on a worker thread.
        /// </summary>
        void ReadNetworkType()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                NetworkInterfaceType type = NetworkInterface.NetworkInterfaceType;
                Post(() =>
                {
                    CurrentNetworkType = type;
                    IsNetworkConnected = type != NetworkInterfaceType.None;
                    Fire(NetworkStatusChanged);
                });
            });
        }

        /// <summary>
        /// Asks the update service once per run, on a worker thread, as the check waits for the
        /// answer.
        /// </summary>
        void CheckForUpdate()
        {
            if (App.isUpdateAvailable != null)
                return;
            App.isUpdateAvailable = false;
            Thread thread = new Thread(() =>
            {
                bool available = APIManager.sharedAPIManager.UpdateCheck();
                App.isUpdateAvailable = available;
                if (available)
                {
                    Post(() =>
                    {
                        if (MainPage.wasUpdatePopupShown)
                            return;
                        MainPage.wasUpdatePopupShown = true;
                        Fire(UpdateIsAvailable);
                    });
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        void Post(Action action)
        {
            UIThread.Run(() =>
            {
                if (!disposed)
                    action();
            });
        }

        void Fire(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
