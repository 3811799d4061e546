/*
 * Bootstraps the phone application: the constructor hooks lifetime and unhandled-exception events,
 * caps the frame rate at 15, detects a light theme from the host background, loads the stored
 * device configuration and then builds the root frame. Lifetime handlers move page state between
 * MainPage's static fields and PhoneApplicationService.State, saving on Deactivated and restoring
 * on Activated, and tear down the camera and sensors on Deactivated and Closing. An obscured
 * screen starts a 10-second timer whose tick suspends camera, street view and sensors; Unobscured
 * cancels the timer or reactivates them. The device configuration is held in static fields and is
 * read from and written to an eight-line text file in isolated storage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.InteropServices;
using Microsoft.Phone.Shell;
using ScanSearchWP7.DataModel;
using System.Threading;
using ScanSearchWP7.Utils;
using System.Collections.Generic;
using ScanSearchWP7.Sensors;
using System.Windows.Threading;
using System.Device.Location;
using Debug = ScanSearchWP7.Utils.Debug;

namespace ScanSearchWP7
{
    /// <summary>
    /// Exception type that Application_UnhandledException treats specially: when it reaches that
    /// handler with no debugger attached, a message box is shown and the exception is left
    /// unhandled.
    /// </summary>
    public class NotLGDeviceException : Exception
    {
        public NotLGDeviceException() :base()
        {

        }
    }

    public partial class App : Application
    {
        /// <summary>
        /// Lifetime service created in the constructor; its UserIdleDetectionMode is changed once
        /// the first navigation completes.
        /// </summary>
        PhoneApplicationService appService = null;
        /// <summary>
        /// Set to false here; nothing in this class changes it.
        /// </summary>
        public static bool isApplicationExiting = false;

        /// <summary>
        /// Nullable so that null can stand for "not yet known", apart from true and false; this
        /// class never assigns it.
        /// </summary>
        public static bool? isUpdateAvailable = null;

        /// <summary>
        /// Flag for running either a full version or a lite version.
        /// </summary>
        public static bool IsFullVersion = false;

        /// <summary>
        /// Version for update check
        /// </summary>
        public static string updateCheckVerison = "1.0.0.";
        static string internalVersionString = updateCheckVerison + "0p";

        /// <summary>
        /// Version for display
        /// </summary>
        public static string displayVersionString = "Ver 1.2(1002)";

        public static string shortVersionString = internalVersionString;

        /// <summary>
        /// Device configuration for target phone
        /// </summary>
        public static DeviceConfiguration deviceConfiguration = null;

        /// <summary>
        /// Filled from the first line of the settings file and written back as that line by
        /// SavePermanentApplicationSettings.
        /// </summary>
        public static bool isLocationAllowed = false;

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Order matters below: LoadPermanentApplicationSettings must run before
            // deviceConfiguration is dereferenced, because the field starts out null and is only
            // created inside that method.
            Debug.WriteLine("Start constructing application");

            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;
                       
            // Standard XAML initialization
            InitializeComponent();

            // Initialize Phone libraries (to enable advanced back key support and RTL support)
            Devices.Initialize();

            // Exit only logs; cleanup of camera and sensors happens in the Closing and Deactivated
            // handlers.
            Exit += new EventHandler(App_Exit);
            appService = new PhoneApplicationService();
            appService.Activated += new EventHandler<ActivatedEventArgs>(appService_Activated);
            appService.Deactivated += new EventHandler<DeactivatedEventArgs>(appService_Deactivated);
            appService.Launching += new EventHandler<LaunchingEventArgs>(appService_Launching);
            appService.Closing += new EventHandler<ClosingEventArgs>(appService_Closing);

            // Registering the service as a lifetime object is what makes it raise the Launching,
            // Activated, Deactivated and Closing events wired just above.
            ApplicationLifetimeObjects.Add(appService);

            // 화면 최대 FPS 조절
            // 현재는 15로 설정
            // 원래 기본값은 30
            Current.Host.Settings.MaxFrameRate = 15;

            Debug.WriteLine("OSVersion : " + Environment.OSVersion.ToString());
            Debug.WriteLine("MaxFrameRate : " + Current.Host.Settings.MaxFrameRate);
            
            //Check Theme
            Color bgColor = Application.Current.Host.Background;
            // Only an exact match with pure white counts as the light theme; any other background
            // color sets isLightTheme to false.
            if (bgColor.Equals(Colors.White))
            {
                isLightTheme = true;
            }
            else
            {
                isLightTheme = false;
            }

            Debug.WriteLine("Background color : {0}, isLightTheme : {1}", Application.Current.Host.Background.ToString(), isLightTheme);


            // Load permanent application settings from isolated storage
            LoadPermanentApplicationSettings();


            // Check full or lite version thing
            if(deviceConfiguration.isDefault == false)
            {
                // Reading from settings was successful.
                // So, check that the device configuration is not the 'LITE' (non-full) version
                if (deviceConfiguration.supportedFeatures != 1)
                {
                    // Full version is enabled only when the loader parsed the file through to
                    // setting isDefault false and supportedFeatures is not 1; for example a stored
                    // line "3" parses to 3 and enables it, while "1" keeps the lite mode.
                    IsFullVersion = true;
                }
            }
            

            // Initialize the phone application
            InitializePhoneApplication();
        }

        /// <summary>
        /// Guard that keeps InitializePhoneApplication from creating a second root frame if it is
        /// called again.
        /// </summary>
        bool phoneApplicationInitialized = false;

        /// <summary>
        /// Computed once in the constructor from the host background; not updated if the theme
        /// changes while running.
        /// </summary>
        public static bool isLightTheme;

        /// <summary>
        /// True between Launching or Activated and the next Deactivated or Closing.
        /// </summary>
        public static bool isApplicationForeground = false;

        /// <summary>
        /// Closing ends the process, so nothing is saved to State here; the camera is disposed and
        /// MainPage.cam nulled so no later code can reach a disposed camera.
        /// </summary>
        void appService_Closing(object sender, ClosingEventArgs e)
        {
            Debug.WriteLine("Application closing " + e);
            isApplicationForeground = false;
            SensorManager.sharedSensorManager.Dispose();
            if (MainPage.cam != null)
            {
                MainPage.cam.Dispose();
                MainPage.cam = null;
            }
            try
            {
                SensorManager.sharedSensorManager.Dispose();
            }
            catch
            {

            }

            // Blocks the calling thread for 500 ms before the handler returns.
            Thread.Sleep(500);
        }

        /// <summary>
        /// A fresh launch restores nothing; it only resets the foreground and obscured flags.
        /// </summary>
        void appService_Launching(object sender, LaunchingEventArgs e)
        {
            Debug.WriteLine("Application launching " + e);
            isApplicationForeground = true;
            isApplicationObscured = false;
        }

        /// <summary>
        /// Deactivation stops any pending obscured timer so it cannot fire while suspended, saves
        /// page state to State, then shuts down camera, street view events and sensors.
        /// </summary>
        void appService_Deactivated(object sender, DeactivatedEventArgs e)
        {
            Debug.WriteLine("Application deactivated " + e);
            isApplicationForeground = false;
            if (obscuredTimer != null)
            {
                try
                {
                    obscuredTimer.Stop();
                }
                catch
                {
                }

                obscuredTimer = null;
            }

            // POI items are saved only when present; if absent, Activated gets null back from
            // loadPhoneStatus, matching the null it had.
            if (MainPage.poiItems != null)
            {
                savePhoneStatus("PoiItems", MainPage.poiItems);
            }
            // These three values are saved on every deactivation, and Activated relies on that,
            // because it unboxes them straight into bool and double.
            savePhoneStatus("IsCustomLocation", MainPage.isCustomLocation);
            savePhoneStatus("Latitude", SensorManager.sharedSensorManager.latitude);
            savePhoneStatus("Longitude", SensorManager.sharedSensorManager.longitude);
            // The page may not exist yet, for example when deactivated before the first navigation
            // finished.
            if (MainPage.mainPageInstance != null)
            {
                MainPage.mainPageInstance.DeactivateCamera();
                MainPage.mainPageInstance.DeactivateStreetViewEvents();
            }

            try
            {
                SensorManager.sharedSensorManager.Dispose();
            }
            catch
            {

            }

            Thread.Sleep(500);
        }


        /// <summary>
        /// Restores what appService_Deactivated stored; the location goes into MainPage's
        /// latitudeBeforeIdle and lontitudeBeforeIdle fields, not back into the sensor manager.
        /// </summary>
        void appService_Activated(object sender, ActivatedEventArgs e)
        {
            Debug.WriteLine("Application activated " + e);
            isApplicationForeground = true;
            isApplicationObscured = false;

            // A reference cast passes null through, so a missing PoiItems key leaves
            // MainPage.poiItems null.
            MainPage.poiItems = (List<POIItem>)loadPhoneStatus("PoiItems");
            
            // Restore status
            MainPage.isCustomLocation = (bool)loadPhoneStatus("IsCustomLocation");
            // Unboxing needs a boxed double under the key; Deactivated always stores the sensor
            // manager's latitude and longitude here.
            MainPage.latitudeBeforeIdle = (double)loadPhoneStatus("Latitude");
            MainPage.lontitudeBeforeIdle = (double)loadPhoneStatus("Longitude");
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Outside the debugger a failed navigation is ignored here.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        private void App_Exit(object sender, EventArgs e)
        {
            Debug.WriteLine("Application exits...");
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Under the debugger the exception is logged and broken into, and Handled stays false.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debug.WriteLine(e.ExceptionObject.Message + Environment.NewLine + e.ExceptionObject.StackTrace);
                Debugger.Break();
            }
            else if(e.ExceptionObject is NotLGDeviceException)
            {
                // Handled is left false for this case too, so after the message box the exception
                // still counts as unhandled.
                MessageBox.Show("Sorry, this application only works on LG's phone.", "Error", MessageBoxButton.OK);
            }
            else
            {
                // Every other exception is marked handled without any message or log, so the
                // application keeps running.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The root frame of the Phone Application.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

      

        /// <summary>
        /// Handler for application unobscured event
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">Event params</param>
        private void RootFrame_Unobscured(object sender, System.EventArgs e)
        {
            // Stopping the timer before its 10-second tick means a short obscuring, e.g. locked
            // and unlocked after 4 seconds, never suspends anything.
            Debug.WriteLine("RootFrame_Unobscured : Stop timer");
            if (obscuredTimer != null)
            {
                try
                {
                    obscuredTimer.Stop();
                }
                catch { }
                obscuredTimer = null;
            }

            // Reactivation happens only if the timer actually fired; the flag is cleared
            // afterwards so a second Unobscured does nothing.
            if (isApplicationObscured)
            {
                if (MainPage.mainPageInstance != null)
                {
                    MainPage.mainPageInstance.ReactivateCamera();
                    MainPage.mainPageInstance.ReactivateSensors();
                    MainPage.mainPageInstance.ReactivateStreetViewEvents();
                }
                isApplicationObscured = false;
            }
        }

        /// <summary>
        /// True only after obscuredTimer_Tick has suspended camera, street view and sensors;
        /// cleared by Unobscured, Launching and Activated.
        /// </summary>
        public static bool isApplicationObscured;

        /// <summary>
        /// Non-null only while a countdown is pending; the handlers null it after stopping it so
        /// the next Obscured event starts a new countdown.
        /// </summary>
        DispatcherTimer obscuredTimer;

        /// <summary>
        /// Handler for application obscured event
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">Event params</param>
        private void RootFrame_Obscured(object sender, Microsoft.Phone.Controls.ObscuredEventArgs e)
        {
            // Repeated Obscured events while a timer exists do not restart it, so the 10 seconds
            // count from the first one.
            Debug.WriteLine("RootFrame_Obscured : Start timer");
            
            if (obscuredTimer == null)
            {
                obscuredTimer = new DispatcherTimer();
                obscuredTimer.Interval = TimeSpan.FromSeconds(10);
                obscuredTimer.Tick += new EventHandler(obscuredTimer_Tick);

                obscuredTimer.Start();
            }
        }

        /// <summary>
        /// Example: screen locked at t=0 and unlocked at t=15; this fires at t=10 and suspends
        /// everything, and the unlock at t=15 brings it back through RootFrame_Unobscured.
        /// </summary>
        void obscuredTimer_Tick(object sender, EventArgs e)
        {
            Debug.WriteLine("obscuredTimer_Tick : Go into semi-sleep mode..");
            
            // Timeout expired..
            try
            {
                // Stopping in the tick makes the DispatcherTimer fire only once per obscuring.
                obscuredTimer.Stop();
            }
            catch
            {

            }
            obscuredTimer = null;

            // Set before the Deactivate calls so that RootFrame_Unobscured knows to reactivate.
            isApplicationObscured = true;
            
            if (MainPage.mainPageInstance != null)
            {
                MainPage.mainPageInstance.DeactivateCamera();
                MainPage.mainPageInstance.DeactivateStreetViewEvents();
                MainPage.mainPageInstance.DeactivateSensors();
            }
        }

        /// <summary>
        /// Called from the constructor; the frame is wired here, and it becomes visible only after
        /// its first navigation.
        /// </summary>
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // CompleteInitializePhoneApplication assigns RootVisual on the first Navigated event
            // and then removes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Hooks the lock-screen handling implemented by RootFrame_Obscured, obscuredTimer_Tick
            // and RootFrame_Unobscured.
            RootFrame.Obscured += RootFrame_Obscured;
            RootFrame.Unobscured += RootFrame_Unobscured;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;

            Debug.WriteLine("Application orientation : " + RootFrame.Orientation);
        }

        /// <summary>
        /// Runs once, on the first completed navigation; later navigations no longer reach it
        /// because the handler unsubscribes itself.
        /// </summary>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            try
            {
                // With idle detection disabled the phone does not lock the screen on user
                // inactivity; any exception from this setter is swallowed.
                appService.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            catch
            {
            
            }
        }

        /// <summary>
        /// Save key-value data in PhoneApplicationService
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void savePhoneStatus(string key, object value)
        {
            // Replaces any existing entry by removing it first, because Dictionary.Add throws on a
            // duplicate key; any failure is logged and the value is not stored.
            PhoneApplicationService service = PhoneApplicationService.Current;
            try
            {
                if (service.State.ContainsKey(key) == true)
                {
                    service.State.Remove(key);
                }

                service.State.Add(key, value);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error in savePhoneStatus : " + e);
            }
        }

        /// <summary>
        /// Load the object from PhoneApplicationService by using unique key
        /// </summary>
        /// <param name="key">unique key used when saving the object</param>
        /// <returns>object associated with the key.</returns>
        public static object loadPhoneStatus(string key)
        {

            // Returns null both when the key is missing and when lookup throws, so a caller cannot
            // tell a stored null from an absent key.
            PhoneApplicationService service = PhoneApplicationService.Current;
            object obj = null;
            try
            {
                if(!service.State.TryGetValue(key, out obj))
                {
                    obj = null;
                }
            }
            catch(Exception e)
            {
                Debug.WriteLine("Error in loadPhoneStatus : " + e);
            }

            return obj;
        }

        /// <summary>
        /// Load permanent application settings from isolated storage
        /// </summary>
        public static void LoadPermanentApplicationSettings()
        {
            // A fresh DeviceConfiguration replaces the old one on each call, so any failure below
            // leaves its default values; isLocationAllowed, by contrast, is not reset and keeps
            // its previous value.
            deviceConfiguration = new DeviceConfiguration();

            try
            {
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Start time for the elapsed-milliseconds figure logged after parsing.
                    long timestamp = Debug.GetCurrentTimestampInMs();
                    // With no file nothing is read, and isDefault stays at its DeviceConfiguration
                    // default.
                    if (file.FileExists("permanentsettings.dat") == true)
                    {
                        // The file exists..

                        using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream("permanentsettings.dat", System.IO.FileMode.Open, file))
                        {
                            // The content of the file : 
                            // First Line : isLocationAllowed
                            // Second Line : supportedFeatures
                            // Third Line : supportedPoiSource
                            // Fourth Line : defaultPoiSource
                            // Fifth Line : defaultDistanceUnit
                            // Sixth Line : defaultTemperatureUnit
                            // Seventh Line : defaultCountry
                            // Eighth Line : defaultOperator

                            if (stream.Length > 0)
                            {
                                // Reached only for a non-empty file; an empty file is treated like
                                // a missing one.
                                StreamReader reader = new StreamReader(stream);
                                

                                try
                                {

                                    // Each line is read and applied independently; if the file
                                    // ends early, the remaining fields keep their defaults and
                                    // isDefault is still set false below.
                                    string line;
                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        // Numeric lines are hexadecimal; only a value of exactly 1
                                        // allows location, so "0" or "2" both give false.
                                        isLocationAllowed = (int.Parse(line, System.Globalization.NumberStyles.HexNumber) == 1) ? true : false;
                                    }
                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        // Hex parse, e.g. "1F" gives 31; a malformed line throws
                                        // FormatException, skipping the remaining lines and the
                                        // isDefault assignment while the fields already parsed
                                        // keep their values.
                                        deviceConfiguration.supportedFeatures = int.Parse(line, System.Globalization.NumberStyles.HexNumber);
                                    }

                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        deviceConfiguration.supportedPoiSource = int.Parse(line, System.Globalization.NumberStyles.HexNumber);
                                    }

                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        deviceConfiguration.defaultPoiSource = int.Parse(line, System.Globalization.NumberStyles.HexNumber);
                                    }

                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        deviceConfiguration.defaultDistanceUnit = int.Parse(line, System.Globalization.NumberStyles.HexNumber);
                                    }

                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        deviceConfiguration.defaultTemperatureUnit = int.Parse(line, System.Globalization.NumberStyles.HexNumber);
                                    }

                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        // The last two lines are kept as raw text with no parsing.
                                        deviceConfiguration.defaultCountry = line;
                                    }

                                    if ((line = reader.ReadLine()) != null)
                                    {
                                        deviceConfiguration.defaultOperator = line;
                                    }

                                    // Marks the configuration as read from the file, which the
                                    // constructor's full-version check requires.
                                    deviceConfiguration.isDefault = false;
                                }
                                catch(Exception e)
                                {
                                    Debug.WriteLine("Error in reading permanent app setting : " + e);
                                }

                                try
                                {
                                    // Disposing the reader also closes the underlying isolated
                                    // storage stream.
                                    reader.Dispose();
                                }
                                catch
                                {

                                }
                                // Logged only when the file existed and was non-empty.
                                Debug.WriteLine("Permanent app setting (in {1} msec): {0} ", deviceConfiguration.ToString(), Debug.GetCurrentTimestampInMs() - timestamp);
                            }                            
                        }
                    }
                    
                }
            }
            catch(Exception e)
            {
                Debug.WriteLine("LoadPermanentApplicationSettings error : " + e);
            }
        }


        /// <summary>
        /// Writes the same eight lines in the same order that LoadPermanentApplicationSettings
        /// reads; deviceConfiguration must already be set, which the constructor ensures by loading
        /// first.
        /// </summary>
        public static void SavePermanentApplicationSettings()
        {
            try
            {
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Create file in isolated storage

                    using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream("permanentsettings.dat", System.IO.FileMode.Create, file))
                    {
                        // FileMode.Create above empties any existing file, so if writing fails
                        // part-way the file can be left shorter than eight lines.
                        StreamWriter writer = new StreamWriter(stream);
                        {
                            // The content of the file : 
                            // First Line : isLocationAllowed
                            // Second Line : supportedFeatures
                            // Third Line : supportedPoiSource
                            // Fourth Line : defaultPoiSource
                            // Fifth Line : defaultDistanceUnit
                            // Sixth Line : defaultTemperatureUnit
                            // Seventh Line : defaultCountry
                            // Eighth Line : defaultOperator

                            try
                            {

                                // "{0:X}" writes uppercase hex without prefix, e.g. 31 becomes
                                // "1F", which the loader's HexNumber parse reads back as 31.
                                writer.WriteLine("{0:X}", (isLocationAllowed) ? 1 : 0);
                                writer.WriteLine("{0:X}", deviceConfiguration.supportedFeatures);
                                writer.WriteLine("{0:X}", deviceConfiguration.supportedPoiSource);
                                writer.WriteLine("{0:X}", deviceConfiguration.defaultPoiSource);
                                writer.WriteLine("{0:X}", deviceConfiguration.defaultDistanceUnit);
                                writer.WriteLine("{0:X}", deviceConfiguration.defaultTemperatureUnit);
                                // Country and operator must not contain line breaks or they would
                                // shift the line layout; a null here writes an empty line, which
                                // reads back as an empty string.
                                writer.WriteLine(deviceConfiguration.defaultCountry);
                                writer.WriteLine(deviceConfiguration.defaultOperator);

                                // Flushing pushes the buffered text into the stream before the
                                // writer and stream are disposed.
                                writer.Flush();
                            }
                            catch (Exception e)
                            {
                                Debug.WriteLine("Error in writing permanent app setting : " + e);
                            }

                            try
                            {
                                writer.Dispose();
                            }
                            catch
                            {

                            }
                                                        
                        }
                    }                    
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("SavePermanentApplicationSettings error : " + e);
            }
        }
    }
}
