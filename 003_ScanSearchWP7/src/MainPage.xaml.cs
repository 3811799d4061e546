/*
 * Runs a landscape camera page in two kinds of mode. In street mode, points of interest near the
 * device are drawn over the camera preview in front, land, radar or sky views, chosen from
 * SensorManager's current view mode. In the book, music, movie and product modes, a captured frame
 * or a barcode read through the camera driver is sent to APIManager, and the match is shown in
 * ObjectView. Sensor events for location, network, compass confidence and view mode call GetPOI,
 * which starts ThreadMakePOIControls on a worker thread and then builds clusters on the UI thread
 * through the Dispatcher. Older POI and barcode threads are cut off with the CancelPOILoading flag
 * and the static canceledThreadList of thread IDs. The camera is created in OnNavigatedTo and
 * disposed on leaving, and the category, settings and search overlays swap the application bar out
 * through HideAppBar and RestoreAppBar.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Input;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using System.Xml.Linq;

using ScanSearchWP7.Views;
using ScanSearchWP7.Sensors;
using ScanSearchWP7.Utils;
using ScanSearchWP7.Inteface;
using ScanSearchWP7.DataModel;

using Microsoft.Phone.Net.NetworkInformation;

namespace ScanSearchWP7
{
    public partial class MainPage : PhoneApplicationPage
    
    {
        /// <summary>
        /// Minimum gap, in milliseconds, between two "no POI" or "no network" message boxes. GetPOI
        /// and ThreadMakePOIControls compare it with poiFailedPopupLastShownTime, so within 5000 ms
        /// of one popup a second one is suppressed.
        /// </summary>
        private const long POI_FAILED_MESSAGE_INTERVAL_IN_MS = 5000;
        /// <summary>
        /// Milliseconds that GetPOI waits in Join for the previous POI thread before marking it
        /// canceled. The join runs inside a Dispatcher callback, so this also bounds how long the
        /// UI thread blocks.
        /// </summary>
        private const int THREAD_TIMEOUT = 10;

        // CompassCalibration을 위해 생성 
        private CompassCalibrationControl     compassCalControl;

        // View port 이벤트 핸들러
        private RadarView radarView;
        //SensorManager : Device에서 받는 데이터 관리 
        private SensorManager sharedSensorManager;
        // API함수 manager
        private APIManager sharedAPIManager;
        /// <summary>
        /// Set to the page in the constructor. The compass properties below lock on this object,
        /// and other classes can reach the page through it.
        /// </summary>
        public static MainPage mainPageInstance;

        //카메라 뷰어
        public static List<POIItem>    poiItems                 = null;
        /// <summary>
        /// Static so that other pages can read and set these values without a reference to the page
        /// instance.
        /// </summary>
        public static bool             isCustomLocation         = false;
        public static double           latitudeBeforeIdle       = 0.0;
        public static double           lontitudeBeforeIdle      = 0.0;
        CameraVisualizer               cameraVisualizer         = null;
        /// <summary>
        /// Static and shared: replaced in InitCamera, disposed and set to null in OnNavigatedFrom,
        /// DeactivateCamera and Dispose. The barcode thread checks it for null before each poll.
        /// </summary>
        public static PhotoCamera      cam                      = null;
        private bool                   cameraInitialized;
        // 업데이트 지원 팝업을 보여졌는지?
        public static bool             wasUpdatePopupShown      = false;

        // 앞화면 뷰
        FrontView                      frontView                = null;
        LandView                       landView                 = null;
        SkyView                        skyView                  = null;
        ObjectView                     objectView               = null;
        StatusView                     statusView               = null;
        SearchingMessageView           searchingMessageView     = null;
        public POIItem                 currentSummaryViewPoi    = null;
        private bool                   viewModeInitialized;

        //--poi 값 put 쓰레드 끝내기 위해------------
        private static List<int> canceledThreadList = new List<int>(); // 무조건 끝낼 thread Id target
        /// <summary>
        /// The worker that last ran ThreadMakePOIControls. GetPOI joins or cancels it before
        /// starting a new one.
        /// </summary>
        Thread threadPOI;

        /// <summary>
        /// Timestamp, in milliseconds from Debug.GetCurrentTimestampInMs, of the last POI failure
        /// popup. It starts at 0, so the first failure always passes the interval check.
        /// </summary>
        private long                   poiFailedPopupLastShownTime = 0;
        private bool                   initializeInProcess;
        private bool                   loadedControl;
        /// <summary>
        /// Set when a POI load was asked for but could not run yet, for example with no network
        /// status, on the location page, or after a category change. OnNavigatedTo, settings close
        /// and the network-up transition consume it by calling GetPOI.
        /// </summary>
        public static bool             refreshPOINeeded         = false;
        /// <summary>
        /// Updated only in sharedSensorManager_NetworkStatusChanged. It is true for Wi-Fi,
        /// Ethernet, GSM or CDMA broadband, and false otherwise.
        /// </summary>
        public  static bool            networkConnected         = false;
        private PageOrientation        currentOrientation       =  PageOrientation.LandscapeLeft;
        private string                 imageMatchingImagePath;
        public static     LandViewBackgroundType landViewBackgroundType = LandViewBackgroundType.CAMERA;
        /// <summary>
        /// Index map: 0 POI category, 1 search, 2 number input, 3 favorites, 4 settings.
        /// changeAppBarButtons picks a subset of these by index.
        /// </summary>
        ApplicationBarIconButton[] appBarButton                 = new ApplicationBarIconButton[5];
        FeaturesToolbar                featuresToolbar;
        Image                          googleLogoImage;
        private Image                  networkIconImage;
        public static ImageSource      networkIconImageSource;
        /// <summary>
        /// Static so that the toolbar and other controls can set the active scan type.
        /// ChangeViewMode and the app bar builder branch on it.
        /// </summary>
        public  static ObjectType      currentSelectedObjectType = ObjectType.STREET;
        /// <summary>
        /// The object type that ChangeViewMode last laid out. For non-street types, a call with an
        /// unchanged type returns early and the layout is not rebuilt.
        /// </summary>
        public  ObjectType             previousSelectedObjectType;


        CategoryManager                categoryManager;
        CategorySelectionControl       categorySelectionControl;
        private POICategory            currentShownCategory;

        SettingsControl                settingsControl;

        // in Barcode Scanning
        Thread                         barcodeScanThread;
        bool                           barcodeScanning;
        private ScanningBarControl     scanningBarControl;

        //App bar정의 
        IApplicationBar                defaultAppBar;

        public static CultureInfo currentCulture;

        /// <summary>
        /// Keys for custom camera driver properties. modeGuid is written with 3 before barcode
        /// polling and with 0 afterwards, while arg1Guid and arg2Guid are read as the two halves of
        /// a barcode in threadScanBarcode.
        /// </summary>
        private static Guid modeGuid = new Guid("{0628C1E6-8E1B-453C-9EAC-6EF33E56B3FE}");
        private static Guid arg1Guid = new Guid("{B308BCDA-35AD-41D7-B7B3-03C881F26155}");
        private static Guid arg2Guid = new Guid("{0EAAFB4E-584F-4AFD-A29A-3D305EB3B6A1}");
        /// <summary>
        /// Read once in cam_Initialized while the device configuration is still the default.
        /// </summary>
        private static Guid mccmncGuid = new Guid("{E9B45C5F-236F-4553-BDD1-D675857B608A}");
        private static Guid previewFpsGuid = new Guid("{1FE440AB-874A-48d1-979A-923B017E4D45}");

        /// <summary>
        /// True from the moment a picture is taken for image matching until the scanning bar
        /// finishes, or until the capture fails. cam_ShutterPressed ignores the shutter while it is
        /// set. Access to it takes lock(this).
        /// </summary>
        bool isAlreadyRequestedImageMatching = false;
        /// <summary>
        /// Both flags are set together by ChangeViewMode when the view changes during an image
        /// match. The scanning bar's finish handler clears only the first and the matching thread
        /// clears only the second, and each skips its own UI update while either flag is set.
        /// Whichever runs first still sees the other flag set, so both updates are dropped. If the
        /// thread finishes first, it clears flag 2 and skips UpdateMatchingResult; the bar then
        /// sees flag 1, clears it and skips ShowSearchingView.
        /// </summary>
        bool isViewChangedInMachingTime1 = false;
        bool isViewChangedInMachingTime2 = false;

        /// <summary>
        /// Backing fields for the locked compass properties below. They are read and written from
        /// sensor callbacks as well as from the UI thread.
        /// </summary>
        private bool _isShowingCompassCalcControl;
        private bool _isAlreadyCalculatedCompass;
        /// <summary>
        /// Last layout number applied by changeAppBarButtons (1 to 4). It starts at 0, so the first
        /// call always builds the bar.
        /// </summary>
        private int _oldAppBarConfig;
        /// <summary>
        /// Lowest compass confidence for which the calibration control was shown. It starts at 10,
        /// so the first drop below 1 always shows the control.
        /// </summary>
        private int _lastHandledConfLevel = 10;

        #region Initalize
        /// <summary>
        /// Builds the page, hooks the orientation, back-key and Loaded events, and puts the camera
        /// preview control at the bottom of ViewFinder. Camera and sensor setup happen later, in
        /// OnNavigatedTo and in InitScanSearch from Loaded. If the visualizer cannot be created,
        /// the field stays null.
        /// </summary>
        public MainPage()
        {
            Debug.WriteLine("MainPage: Start constructing main page");


            mainPageInstance = this;

            this.SupportedOrientations = SupportedPageOrientation.Landscape;
            
            InitializeComponent();
            Debug.WriteLine("MainPage : InitializeComponent done");

            // Set again after InitializeComponent, so that Landscape is the value in force
            // whatever the markup assigned.
            this.SupportedOrientations = SupportedPageOrientation.Landscape;

            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(MainPage_OrientationChanged);
            this.BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(MainPage_BackKeyPress);
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            // CameraVisualizer  define and insert into ViewFinder(Grid)
            try
            {
                cameraVisualizer = new CameraVisualizer();
                // Index 0 is first in ViewFinder's child order, so the preview renders beneath
                // every other child.
                ViewFinder.Children.Insert(0, cameraVisualizer);
            }
            catch(Exception ex)
            {
                Debug.WriteLine("Error initializing CameraVisualizer : " + ex.Message);
                cameraVisualizer = null;
            }

            Visibility = Visibility.Visible;

            currentCulture = Thread.CurrentThread.CurrentCulture;
            Debug.WriteLine("Current culture : {0}, {1}", currentCulture.DisplayName, currentCulture.Name);
        }

        /// <summary>
        /// Creates a fresh PhotoCamera, disposing any previous one first, wires its events and
        /// attaches it to the visualizer. cameraInitialized is reset to false here and becomes true
        /// only in cam_Initialized. Any exception is logged and swallowed, which can leave cam null
        /// or half set up.
        /// </summary>
        private void InitCamera()
        {
            try
            {
                // Removing and re-inserting at index 0 returns the preview to the bottom of
                // ViewFinder if other children were inserted in front of it since the last call.
                ViewFinder.Children.Remove(cameraVisualizer);
                ViewFinder.Children.Insert(0, cameraVisualizer);
                
                if (cam != null)
                {
                    Debug.WriteLine("InitCamera : cam is not null. Dispose previous camera instance.");
                    cam.Dispose();
                }
                
                Debug.WriteLine("InitCamera : Create new instance of PhotoCamera");
                cam = new Microsoft.Phone.PhotoCamera();
                cam.ShutterPressed += new EventHandler(cam_ShutterPressed);
                cam.AutoFocusButtonPressed += new EventHandler(cam_AutoFocusButtonPressed);
                cam.AutoFocusButtonReleased += new EventHandler(cam_AutoFocusButtonReleased);
                cam.ImageSavedToDisk += new EventHandler<ContentReadyEventArgs>(cam_ImageSavedToDisk);
                cam.ThumbnailSavedToDisk += new EventHandler<ContentReadyEventArgs>(cam_ThumbnailSavedToDisk);
                cam.ImageAcquired += new EventHandler(cam_ImageAcquired);
                cam.Initialized += new EventHandler(cam_Initialized);
                cameraInitialized = false;
                cameraVisualizer.SetSource(cam);
            
                Debug.WriteLine("Initializing camera done ");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error initializing camera : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// One-time setup, run from MainPage_Loaded: sensors, category manager, the five app bar
        /// buttons, the features toolbar (full version only) and the status view.
        /// initializeInProcess guards against a second Loaded event re-entering while this is
        /// running.
        /// </summary>
        private void InitScanSearch()
        {
            Debug.WriteLine("Start InitScanSearch()");

            initializeInProcess = true;

            // When location use is not yet allowed, the splash page is requested through the
            // Dispatcher. This thread then waits up to 20 × 300 ms = 6 s for the camera's
            // Initialized event before going on.
            if (!App.isLocationAllowed)
            {
                ShowAllowLocationPage();
                for (int i = 0; i < 20; i++)
                {
                    if (cameraInitialized)
                        break;
                    Thread.Sleep(300);
                }
            }

            loadedControl = true;
            viewModeInitialized = false;

            // The APIManager and CategoryManager singletons are shared with other pages; this page
            // only subscribes to them and reads them.
            sharedAPIManager = APIManager.sharedAPIManager;

            InitializeSensors();

            categoryManager = CategoryManager.sharedCategoryManager();
            categoryManager.SetSelected(AppConfigManager.sharedAppConfigManager.LastPoiCategory);

            // The new bar is stored in defaultAppBar but not shown yet; changeAppBarButtons fills
            // and installs it the first time ChangeViewMode runs.
            ApplicationBar menu = new ApplicationBar();
            menu.BackgroundColor = Colors.Black;
            menu.ForegroundColor = Colors.White;
            //Settings
            appBarButton[4] = new ApplicationBarIconButton(new Uri("Images/Icon/appbar.feature.settings.rest.png", UriKind.Relative));
            appBarButton[4].Text = ScanSearchWP7.Resources.Strings.STR_ENTER_MENU_JAVA_SETTINGS_2;
            //Favorites
            appBarButton[3] = new ApplicationBarIconButton(new Uri("Images/Icon/appbar.favs.rest.png", UriKind.Relative));
            appBarButton[3].Text = ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_FAVORITES_ATT_NORMAL;
                    
            //Input Number
            appBarButton[2] = new ApplicationBarIconButton(new Uri("Images/Icon/LB_SM_barcordNum_default.png", UriKind.Relative));
            appBarButton[2].Text = "Input number";

            //Search
            appBarButton[1] = new ApplicationBarIconButton(new Uri("Images/Icon/appbar.feature.search.rest.png", UriKind.Relative));
            appBarButton[1].Text = ScanSearchWP7.Resources.Strings.STR_COM_MENU_SEARCH;

            //POI Category
            appBarButton[0] = new ApplicationBarIconButton(new Uri(categoryManager.selectedCategory.AppBarIconPath, UriKind.Relative));
            appBarButton[0].Text = ScanSearchWP7.Resources.Strings.STR_FORMSTITLE_UTILITY_CATEGORY_COMMON_NORMAL;

            appBarButton[0].Click += new EventHandler(mainPage_CategoryClicked);
            appBarButton[1].Click += new EventHandler(mainPage_SearchClicked);
            // The number-input button reuses the search handler, which switches the text box to a
            // numeric input scope when the product type is active.
            appBarButton[2].Click += new EventHandler(mainPage_SearchClicked); // Input Number Button
            appBarButton[3].Click += new EventHandler(mainPage_FavoritesClicked);
            appBarButton[4].Click += new EventHandler(mainPage_SettingsClicked);

            defaultAppBar = menu;

            currentShownCategory = categoryManager.selectedCategory.Category;
            Debug.WriteLine("MainPage : AppBar initialized");
            // Get previous usage status
            if (!App.IsFullVersion)
            {
                // Without the full version, the object type is forced back to street and no
                // features toolbar is created, so the scan modes cannot be reached from this page.
                currentSelectedObjectType = ObjectType.STREET;
            }
            else
            {
                currentSelectedObjectType = AppConfigManager.sharedAppConfigManager.LastObjectType;

                featuresToolbar = new FeaturesToolbar();
                featuresToolbar.Init();
                featuresToolbar.ViewModeChanged += 
                    new EventHandler(featuresToolbar_ViewModeChanged);
                featuresToolbar.SetValue(Grid.ColumnProperty, 0);
                RootGrid.Children.Add(featuresToolbar);

                Debug.WriteLine("MainPage: Features toolbar initialized");
            }

            // The status view is kept even when not shown, because ChangeViewMode re-adds it to
            // Container for the front and land views and GetPOI returns early while it is null.
            statusView = new StatusView();
            statusView.CalibrationClick +=
                new EventHandler(statusView_CalibrationClick);
            statusView.DistanceClick +=
                new EventHandler(statusView_DistanceClick);

            Debug.WriteLine("MainPage: StatusView initialized");

            searchText.KeyUp += new KeyEventHandler(searchText_KeyUp);

            initializeInProcess = false;
        }

        /// <summary>
        /// Subscribes this page to every SensorManager event, then starts the manager and the
        /// accelerometer. It is called again from OnNavigatedTo and ReactivateSensors when the
        /// singleton has been replaced, so that events come from the current instance.
        /// </summary>
        internal void InitializeSensors()
        {
            sharedSensorManager = SensorManager.sharedSensorManager;
            sharedSensorManager.mainPage = this;
            sharedSensorManager.ViewModeChanged += 
                new EventHandler(sharedSensorManager_ViewModeChanged);
            sharedSensorManager.NetworkStatusChanged +=
                new EventHandler(sharedSensorManager_NetworkStatusChanged);
            sharedSensorManager.AddressChanged +=
                new EventHandler(sharedSensorManager_AddressChanged);
            sharedSensorManager.LocationChanged +=
                new EventHandler(sharedSensorManager_LocationChanged);
            sharedSensorManager.CompassConfLevelChanged +=
                new EventHandler(sharedSensorManager_CompassConfLevelChanged);
            sharedSensorManager.UpdateIsAvailable += 
                new EventHandler(sharedSensorManager_UpdateIsAvailable);
            sharedSensorManager.LocationDisabled +=
                new EventHandler(sharedSensorManager_LocationDisabled);
            sharedSensorManager.Init();
            sharedSensorManager.initAccelerometer();

            Debug.WriteLine("MainPage: SensorManager initialized");
        }

        /// <summary>
        /// Leaving the page stops the street view handlers and disposes the camera. The camera is
        /// rebuilt by InitCamera on the next OnNavigatedTo.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Debug.WriteLine("OnNavigateFrom " + e.Uri);

            // Deactivating all events for reducing power consumption
            DeactivateStreetViewEvents();

            if (cam != null)
            {
                Debug.WriteLine("Disposing camera navigating from main page");
                cam.Dispose();
                cam = null;
            }

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// On every return to this page: re-create the camera unless the app is exiting, re-attach
        /// to a replaced SensorManager, re-enable street view events once loaded, reset an open
        /// settings panel to its main page, and run any pending POI refresh.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Debug.WriteLine("OnNavigatedTo" + e.Uri);

            this.SupportedOrientations = SupportedPageOrientation.Landscape;
            base.OnNavigatedTo(e);

            if (App.isApplicationExiting)
                return;

            InitCamera();

            // A non-null field that differs from the current singleton means the old manager was
            // replaced while the page was away.
            if (sharedSensorManager != null && sharedSensorManager != SensorManager.sharedSensorManager)
            {
                Debug.WriteLine("Invalid SensorManager : init new one ");
                InitializeSensors();
            }
           
            if (loadedControl == true)
                ReactivateStreetViewEvents(); // 메인 화면으로 되돌아 왔을때 이벤트를 다시 생성한다.

            if (settingsControl != null)
                settingsControl.ShowMainSetting();

            if (refreshPOINeeded)
            {
                refreshPOINeeded = false;
                GetPOI(null);
            }
        }

        /// <summary>
        /// Rotates the viewfinder grid by the given degrees about its centre. The existing
        /// RotateTransform is reused when there is one; otherwise a new one is installed with
        /// origin (0.5, 0.5), so 180 flips the preview in place instead of swinging it around a
        /// corner.
        /// </summary>
        private void RotateViewfinder(double rotateAngle)
        {
            RotateTransform transform;

            if (ViewFinder.RenderTransform != null && ViewFinder.RenderTransform is RotateTransform)
            {
                transform = (RotateTransform)ViewFinder.RenderTransform;
            }
            else
            {
                transform = new RotateTransform();
                ViewFinder.RenderTransform = transform;
                ViewFinder.RenderTransformOrigin = new Point(0.5, 0.5);
            }
            transform.Angle = rotateAngle;
        }

        /// <summary>
        /// Replaces the visible bar with an empty black one and keeps the current bar in
        /// defaultAppBar for RestoreAppBar. Callers close any other overlay first, so the bar saved
        /// here is the real one and not an earlier empty bar.
        /// </summary>
        private void HideAppBar()
        {
            ApplicationBar tempApp = new ApplicationBar();

            tempApp.BackgroundColor = Colors.Black;
            tempApp.ForegroundColor = Colors.White;
            
            defaultAppBar = this.ApplicationBar;

            this.ApplicationBar = tempApp;           
           
        }

        private void RestoreAppBar()
        {
            this.ApplicationBar = defaultAppBar;
        }


        /// <summary>
        /// Runs when the search box loses focus: hides the search grid, puts the blinder back
        /// behind the preview content, and shows the overlays and the app bar again.
        /// </summary>
        void searchText_LostFocus(object sender, RoutedEventArgs e)
        {            
            searchGrid.Visibility = Visibility.Collapsed;
            if (radarView != null)
                radarView.Visibility = Visibility.Visible;
 
            // Re-inserting at index 0 sends the blinder to the back. mainPage_SearchClicked uses
            // Add to bring it to the front, where it covers the preview while typing.
            ViewFinder.Children.Remove(viewFinderBlinder);
            ViewFinder.Children.Insert(0, viewFinderBlinder);

            Container.Visibility = Visibility.Visible;
            RestoreAppBar();
        }

        /// <summary>
        /// Enter closes the search UI in the same way as losing focus, then dispatches the text by
        /// object type: street runs a POI search with it as the query, and product looks it up as a
        /// barcode number. Empty text or any other type only closes the UI.
        /// </summary>
        void searchText_KeyUp(object sender, KeyEventArgs e) 
        {
            
            if (e.Key == Key.Enter)
            {
                searchGrid.Visibility = Visibility.Collapsed;
                ViewFinder.Children.Remove(viewFinderBlinder);
                ViewFinder.Children.Insert(0, viewFinderBlinder);

                Container.Visibility = Visibility.Visible;
                RestoreAppBar();

                if (currentSelectedObjectType == ObjectType.STREET)
                {

                    if (radarView != null)
                        radarView.Visibility = Visibility.Visible;
                    if (!string.IsNullOrEmpty(searchText.Text))
                        GetPOI(searchText.Text);
                }
                else if (currentSelectedObjectType == ObjectType.PRODUCT) // product search
                {
                    if (!string.IsNullOrEmpty(searchText.Text))
                        GetBarCodeInfo(searchText.Text);
                }
            }
        }
        #endregion Initialize

        #region Sleep Application Resources
        
        internal void DeactivateCamera()
        {
            if (cam != null)
            {
                cam.Dispose();
                cam = null;
            }
        }

        internal void ReactivateCamera()
        {
            InitCamera();
        }

        /// <summary>
        /// Turns off input on the front, land and radar views, whichever exist. It is paired with
        /// ReactivateStreetViewEvents around overlays and navigation.
        /// </summary>
        internal void DeactivateStreetViewEvents()
        {
            if (frontView != null)
                frontView.EnableEventHandlers(false);
            if (landView != null)
                landView.EnableEventHandlers(false);
            if (radarView != null)
                radarView.EnableEventHandlers(false);
        }

        /// <summary>
        /// Re-enables only the views that belong to the current mode: front view for VIEW_FRONT,
        /// land view for VIEW_LAND, and radar for either. Nothing is enabled for the sky view, for
        /// non-street object types, or when sensors are gone.
        /// </summary>
        internal void ReactivateStreetViewEvents()
        {
            if (currentSelectedObjectType == ObjectType.STREET && sharedSensorManager != null)
            {
                if (sharedSensorManager.CurrentViewMode == ViewMode.VIEW_FRONT
                    && frontView != null)
                    frontView.EnableEventHandlers(true);
                if (sharedSensorManager.CurrentViewMode == ViewMode.VIEW_LAND
                    && landView != null)
                    landView.EnableEventHandlers(true);
                if (sharedSensorManager.CurrentViewMode == ViewMode.VIEW_FRONT ||
                    sharedSensorManager.CurrentViewMode == ViewMode.VIEW_LAND)
                {
                    if (radarView != null)
                        radarView.EnableEventHandlers(true);
                }
            }
        }

        /// <summary>
        /// Disposes the SensorManager and drops the reference. Handlers that check
        /// sharedSensorManager for null then return early until ReactivateSensors attaches again.
        /// </summary>
        internal void DeactivateSensors()
        {
            if (sharedSensorManager != null)
                sharedSensorManager.Dispose();
            sharedSensorManager = null;
        }

        internal void ReactivateSensors()
        {
            InitializeSensors();
        }
        #endregion Sleep Application Resources

        #region AppBarMethods
        
        /// <summary>
        /// Toggles the category picker. When it opens, the settings panel and the searching message
        /// are closed first and street input is paused. When it is already open, only its close
        /// animation starts, and the closed event does the cleanup.
        /// </summary>
        private void mainPage_CategoryClicked(object sender, EventArgs e)
        {
            if (categorySelectionControl == null)
            {
                categorySelectionControl = new CategorySelectionControl();

                // Closing settings before HideAppBar restores the real bar, so HideAppBar saves
                // that bar and not the settings' empty one.
                if (settingsControl != null)
                    settingsControl_SettingsControlClosed(null, null);
                
                if (searchingMessageView != null)
                {
                    Container.Children.Remove(searchingMessageView);
                    searchingMessageView = null;
                }

                DeactivateStreetViewEvents();

                categorySelectionControl.mainPage = this;
                categorySelectionControl.CategorySelectionControlClosed += 
                    new EventHandler(categorySelectionControl_CategorySelectionControlClosed);
                CategorySelectorContainer.Children.Add(categorySelectionControl);
                categorySelectionControl.StartOpenAnimation();
                categorySelectionControl.Focus();
                HideAppBar();

            }
            else
            {
                categorySelectionControl.StartCloseAnimation();
            }
        }

        /// <summary>
        /// Toggles the search box. Opening closes settings, category and the searching message,
        /// puts the blinder on top, hides the overlays and radar, and sets a numeric or text input
        /// scope by object type. Closing reverses the visibility changes without restoring the app
        /// bar, which searchText_LostFocus does.
        /// </summary>
        private void mainPage_SearchClicked(object sender, EventArgs e)
        {
            if (searchGrid.Visibility == Visibility.Collapsed)
            {
                // setting & category 화면을 닫음
                if (settingsControl != null)
                    settingsControl_SettingsControlClosed(null, null);

                if (categorySelectionControl != null)
                    categorySelectionControl_CategorySelectionControlClosed(null, null);
               
                if (searchingMessageView != null)
                {
                        Container.Children.Remove(searchingMessageView);
                        searchingMessageView = null;
                }

                ViewFinder.Children.Remove(viewFinderBlinder);
                ViewFinder.Children.Add(viewFinderBlinder);
                Container.Visibility = Visibility.Collapsed;

                if (radarView != null)
                    radarView.Visibility = Visibility.Collapsed;
                searchGrid.Visibility = Visibility.Visible;
                searchText.Focus();
                searchText.Text = "";
                if (currentSelectedObjectType == ObjectType.PRODUCT)
                {
                    searchText.InputScope = new InputScope()  
                    {Names = { new InputScopeName() { NameValue = InputScopeNameValue.Number, },}};
                }
                else
                {
                    searchText.InputScope = new InputScope()  
                        {Names = { new InputScopeName() { NameValue = InputScopeNameValue.Text, },}};
                }


                // Removing before adding keeps a single LostFocus subscription no matter how many
                // times search is opened.
                searchText.LostFocus -= new RoutedEventHandler(searchText_LostFocus);
                searchText.LostFocus += new RoutedEventHandler(searchText_LostFocus);

                HideAppBar();
            }
            else
            {
                searchGrid.Visibility = Visibility.Collapsed;
                if (radarView != null)
                    radarView.Visibility = Visibility.Visible;

                ViewFinder.Children.Remove(viewFinderBlinder);
                ViewFinder.Children.Insert(0, viewFinderBlinder);
                Container.Visibility = Visibility.Visible;
            }
        }

        private void mainPage_FavoritesClicked(object sender, EventArgs e)
        {
        
            ShowMyListPage(currentSelectedObjectType);
        }
        
        /// <summary>
        /// Toggles the settings panel, in the same way as the category picker. Opening also stops
        /// the object view guide and summary and, in product mode, stops barcode polling through
        /// objectView_BarcodeCanStop. settingsControl_SettingsControlClosed undoes these steps.
        /// </summary>
        private void mainPage_SettingsClicked(object sender, EventArgs e)
        {
            if (settingsControl == null)
            {
                settingsControl = new SettingsControl();

                if (categorySelectionControl != null)
                    categorySelectionControl_CategorySelectionControlClosed(null, null);
                
                if (searchingMessageView != null)
                {
                        Container.Children.Remove(searchingMessageView);
                        searchingMessageView = null;

                }

                DeactivateStreetViewEvents();

                settingsControl.mainPage = this;
                settingsControl.SettingsControlClosed += 
                    new EventHandler(settingsControl_SettingsControlClosed);
                CategorySelectorContainer.Children.Add(settingsControl);
                settingsControl.StartOpenAnimation();
                settingsControl.Focus();
                settingsControl.ShowMainSetting();
                HideAppBar();
                if(objectView != null) {
                    objectView.DisableGuide();
                if (currentSelectedObjectType == ObjectType.PRODUCT)
                    objectView_BarcodeCanStop(null, null);
                    if (objectView != null)
                        objectView.disableSummaryView();
                }
            }
            else
                {
                settingsControl.StartCloseAnimation();
            }
        }

        /// <summary>
        /// Closed handler for the category picker, also called directly with nulls to force it
        /// shut. When the chosen category differs from the one shown, it swaps the category icon
        /// and reloads POIs. The choice is saved as the last category either way.
        /// </summary>
        private void categorySelectionControl_CategorySelectionControlClosed(
            object sender, EventArgs e)
        {         
            RestoreAppBar();
            ReactivateStreetViewEvents();

            if (categorySelectionControl != null)
            {
                CategoryInfoItem item = 
                    categorySelectionControl.SelectedItem;
                categorySelectionControl.Visibility =
                    Visibility.Collapsed;
                categorySelectionControl = null;

                if (currentShownCategory != item.Category)
                {
                    currentShownCategory = item.Category;
                    appBarButton[0].IconUri = new Uri(item.AppBarIconPath, UriKind.Relative);
                    refreshPOINeeded = true;
                    GetPOI(null);
                }

                // Saved even when unchanged, so the next start selects the same category in
                // InitScanSearch.
                AppConfigManager.sharedAppConfigManager.LastPoiCategory = item.Category;
            }
        }

        /// <summary>
        /// Closed handler for settings, also called directly to force it shut. It refreshes the
        /// distance text, flags the land view to rescale, restores the bar and street events, runs
        /// a pending POI refresh, and resumes the object guide and, in product mode, barcode
        /// polling.
        /// </summary>
        private void settingsControl_SettingsControlClosed(
            object sender, EventArgs e)
        {
            statusView.UpdateDistanceText();
            if (landView != null)
                landView.scaleChanged = true;
            RestoreAppBar();
            ReactivateStreetViewEvents();
            settingsControl.Visibility = Visibility.Collapsed;
            settingsControl = null;

            if (refreshPOINeeded)
            {
                refreshPOINeeded = false;
                GetPOI(null);
            }

            if(objectView != null)  {
                objectView.ShowGuide();
                if (currentSelectedObjectType == ObjectType.PRODUCT)
                    objectView_BarcodeCanStart(null, null);
            }
        }
        #endregion AppBarMethods
        
        #region CameraEvent
        /// <summary>
        /// The hardware shutter starts an image match only in the book, music and movie modes, with
        /// no settings panel open, and while no match is already running.
        /// </summary>
        void cam_ShutterPressed(object sender, EventArgs e)
        {
            if (currentSelectedObjectType == ObjectType.BOOK ||
                currentSelectedObjectType == ObjectType.MUSIC ||
                currentSelectedObjectType == ObjectType.MOVIE)
            {
                if (settingsControl == null)
                {
                    // The flag is read under the same lock that buttonTakePicture_Click and the
                    // scanning bar's finish handler use to write it.
                    lock (this)
                    {
                        if (isAlreadyRequestedImageMatching == true)
                            return;
                    }
                    buttonTakePicture_Click(null, null);
                }
            }
        }

        void cam_AutoFocusButtonReleased(object sender, EventArgs e)
        {
        }

        void cam_AutoFocusButtonPressed(object sender, EventArgs e)
        {
        }

        void cam_AutoFocusCompleted(object sender, Microsoft.Phone.AutoFocusCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Raised once the camera is ready, on a thread other than the UI thread. If the device
        /// configuration is still the default, it reads the custom property, splits it and, when
        /// that yields a non-default configuration, saves it. UI work is then sent to the
        /// Dispatcher, and cameraInitialized is set last.
        /// </summary>
        void cam_Initialized(object sender, EventArgs e)
        {
            Debug.WriteLine("Camera initialized event");
            
            // Device Id로 부터 MCC/MNC를 찾아서 선을 반환한다.
            if (App.deviceConfiguration.isDefault) {
                try
                { 
                    long mccmncValue = cam.GetCustomProperty(mccmncGuid);
                    Debug.WriteLine("MCC/MNC value pairs : {0:X}", mccmncValue);
                    // The value is split with a shift and a mask: bits above the low 12 form the
                    // first argument and the low 12 bits the second. For 0x1C2005, that gives
                    // 0x1C2 = 450 and 0x005 = 5.
                    App.deviceConfiguration = 
                        DeviceConfiguration.GetFromMccMnc((int)(mccmncValue >> 12), (int)(mccmncValue & 0xFFF));
                    if (!App.deviceConfiguration.isDefault)
                        App.SavePermanentApplicationSettings(); // 나중에 App이 기동될때 사용하기 위해 Device Config정보를 쿠키에 기록한다.
                    Debug.WriteLine("Actual device configuration obtained : " + App.deviceConfiguration.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Error retrieving MCC/MNC value : " + ex.ToString());
                    // The exception is thrown inside a Dispatcher callback, so it surfaces on the
                    // UI thread and not on the camera event thread.
                    Dispatcher.BeginInvoke((Action)(() =>
                        { throw new NotLGDeviceException(); }));
                }
                    

            }

            // UI Thread로 Processing을 위임한다.
            Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The first ready camera hides the loading screen and, if no sensor event has
                    // picked a view yet, shows the front view.
                    loadingScreen.Visibility = Visibility.Collapsed;
                    if (!viewModeInitialized)
                        ChangeViewMode(ViewMode.VIEW_FRONT);
                    ViewFinder.Children.Remove(viewFinderBlinder);
                    ViewFinder.Children.Insert(0, viewFinderBlinder);

                    Debug.WriteLine("Preview visualization started");
                }));

            // This flag is what InitScanSearch polls while it waits for the camera.
            cameraInitialized = true;
        }

        void cam_ImageAcquired(object sender, EventArgs e) {
            Debug.WriteLine("Image Acquired ");
        }
        
        // 사진을 찍으면 밑으로 이어서 비동기로 call된다. caputuredImage는 async이다 
        
        void cam_ThumbnailSavedToDisk(
            object sender, ContentReadyEventArgs e)
        {
            Debug.WriteLine("ThumbnailSavedToDisk ");
            // Stored in the field because the Dispatcher callback below reads it later.
            // buttonTakePicture_Click resets it to null before each capture.
            imageMatchingImagePath = e.RelativePath;         

            Dispatcher.BeginInvoke((Action)(() =>
            {
                scanningBarControl = new ScanningBarControl();
                scanningBarControl.ScanningFinished +=
                    delegate(object oo, EventArgs ee)
                    {
                        if (objectView != null)
                            objectView.ShowSearchingView(null);
                        Container.Children.Remove(scanningBarControl);
                    };
                Container.Children.Add(scanningBarControl);
                try
                {
                    // The file is opened on the UI thread, and the stream is handed to a new
                    // thread so that the network upload in threadScanObject does not block the UI.
                    if (IsolatedStorageFile.GetUserStoreForApplication().FileExists(imageMatchingImagePath))
                    {
                        IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
                        Stream src = file.OpenFile(imageMatchingImagePath, System.IO.FileMode.Open, FileAccess.Read);
                        Thread t = new Thread(
                            () =>
                            {
                                threadScanObject(src);
                            }
                            );
                        t.Start();
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Error loading image for image matching : " + ex.Message);
                }
            }));
        }

        void cam_ImageSavedToDisk(object sender, ContentReadyEventArgs e)
        {
            Debug.WriteLine("ImageSavedToDisk ");
        }

        #endregion

        #region SystemCallBack

        /// <summary>
        /// Back key order: close the category picker, then let settings handle or close, then in
        /// street mode close an open summary on the current view, then hide search. Otherwise the
        /// app is marked as exiting and sensors and camera are disposed, and the back navigation
        /// goes ahead. Object modes let ObjectView handle the key first.
        /// </summary>
        void MainPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Debug.WriteLine("MainPage_BackKeyPress");
            if (categorySelectionControl != null)
            {
                // If the category selection control is open, close it
                categorySelectionControl.StartCloseAnimation();
                e.Cancel = true;
            }
            else if (settingsControl != null)
            {
                // HandleBackKey returning true means settings consumed the key itself; false means
                // the panel should close.
                if (settingsControl.HandleBackKey())
                {
                    e.Cancel = true;
                }
                else
                {
                    // If the
                    // settings control is open, close it
                    settingsControl.StartCloseAnimation();
                    e.Cancel = true;
                }
            }
            else if (currentSelectedObjectType == ObjectType.STREET)
            {
                // Summary View Force Close
                if (sharedSensorManager != null && sharedSensorManager.CurrentViewMode == ViewMode.VIEW_FRONT
                    && frontView != null && frontView.HandleBackKeyPress())
                {
                    e.Cancel = true;
                }
                else if (sharedSensorManager != null && sharedSensorManager.CurrentViewMode == ViewMode.VIEW_LAND
                    && landView != null && landView.HandleBackKeyPress())
                {
                    e.Cancel = true;
                }
                // Search View Force Close
                else if (searchGrid.Visibility == Visibility.Visible)
                {
                    searchGrid.Visibility = Visibility.Collapsed;
                    e.Cancel = true;
                }
                else
                {
                    // Setting the exit flag first makes the sensor and orientation handlers and
                    // OnNavigatedTo return early during shutdown.
                    App.isApplicationExiting = true;
                    Dispose();
                }
            }
            else
            {
                if (objectView != null && objectView.HandleBackKeyPress())
                {
                    e.Cancel = true;
                }
                else
                {
                    App.isApplicationExiting = true;
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Releases the SensorManager and the camera. It is used only on the exit path from the
        /// back key, and is separate from IDisposable.
        /// </summary>
        void Dispose() 
        {
            Debug.WriteLine("Disposing resources..");
            if (sharedSensorManager != null)
                    sharedSensorManager.Dispose();
            sharedSensorManager = null;
            if (cam != null)
            {
                cam.Dispose();
                cam = null;
            }
        }

        /// <summary>
        /// LandscapeRight shifts RootGrid 70 px to the left, moves the toolbar and network icon to
        /// grid column 2 and rotates the preview 180°. LandscapeLeft restores offset 0, column 0
        /// and 0°. An open settings or category panel replays its open animation so it lays out for
        /// the new side.
        /// </summary>
        void MainPage_OrientationChanged(
            object sender, OrientationChangedEventArgs e)
        {
            Debug.WriteLine("MainPage_OrientationChanged " + e.Orientation);

            if (App.isApplicationExiting || !App.isApplicationForeground)
                return;


            if (e.Orientation == PageOrientation.LandscapeRight)
            {
                RootGrid.SetValue(Canvas.LeftProperty, -70.0);
                if (networkIconImage != null)
                    networkIconImage.SetValue(Grid.ColumnProperty, 2);
                if (featuresToolbar != null)
                    featuresToolbar.SetValue(Grid.ColumnProperty, 2);
                RotateViewfinder(180);
                if (settingsControl != null)
                    settingsControl.StartOpenAnimation();
                else if (categorySelectionControl != null)
                    categorySelectionControl.StartOpenAnimation();
            }
            else if (e.Orientation == PageOrientation.LandscapeLeft)
            {
                RootGrid.SetValue(Canvas.LeftProperty, 0.0);
                if (networkIconImage != null)
                    networkIconImage.SetValue(Grid.ColumnProperty, 0);
                if (featuresToolbar != null)
                    featuresToolbar.SetValue(Grid.ColumnProperty, 0);
                RotateViewfinder(0);
                if (settingsControl != null)
                    settingsControl.StartOpenAnimation();
                else if (categorySelectionControl != null)
                    categorySelectionControl.StartOpenAnimation();
            }
            // Stored so that land views and the network icon created later start with the right
            // orientation.
            currentOrientation = e.Orientation;
            if (landView != null)
            {
                landView.Orientation = e.Orientation;
            }
        }

        /// <summary>
        /// Loaded can be raised more than once; setup runs only on the first time and never while a
        /// setup is still running.
        /// </summary>
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("MainPage_Loaded (loadedControl={0}) ", loadedControl);

            if (!loadedControl && !initializeInProcess)
                InitScanSearch();
        }
        #endregion

        #region SensorCallback
        /// <summary>
        /// Sensor-driven view changes are ignored while exiting or in the background; otherwise the
        /// page lays out the mode the sensor manager now reports.
        /// </summary>
        void sharedSensorManager_ViewModeChanged(
            object sender, EventArgs e)
        {
            if (App.isApplicationExiting || !App.isApplicationForeground)
                return;


            if (sharedSensorManager != null)
                ChangeViewMode(sharedSensorManager.CurrentViewMode);
        }

        /// <summary>
        /// Each location fix is saved as the last location, starts a weather fetch on its own
        /// thread, turns the GPS icon on when accuracy is non-zero, and reloads POIs for the new
        /// position. Every fix therefore starts a fresh POI search.
        /// </summary>
        void sharedSensorManager_LocationChanged(object sender, EventArgs e)
        {
            if (sharedSensorManager == null)
                return;
            
            if (App.isApplicationExiting || !App.isApplicationForeground)
                return;

            Debug.WriteLine("sharedSensorManager_LocationChanged");

            AppConfigManager.sharedAppConfigManager.LastLocationLatitude =
                sharedSensorManager.latitude;
            AppConfigManager.sharedAppConfigManager.LastLocationLongitude =
                sharedSensorManager.longitude;
            // Update current weather information
            Thread thWeather = new Thread(ThreadGetWeather);
            thWeather.Start();

            if (statusView != null)
            {
                if (sharedSensorManager.accuracy != 0.0)
                    statusView.IsIconOn = true;
                else
                    statusView.IsIconOn = false;
                GetPOI(null);
            }
        }

        /// <summary>
        /// Shows the reverse-geocoded address from the sensor manager in the status view.
        /// </summary>
        void sharedSensorManager_AddressChanged(object sender, EventArgs e)
        {
            if (sharedSensorManager == null)
                return;
            
            if (App.isApplicationExiting || !App.isApplicationForeground)
                return;

            if (statusView != null)
            {
                statusView.Address = sharedSensorManager.CurrentAddress;
            }
        }

        /// <summary>
        /// The network icon is created lazily and updated on the UI thread, while networkConnected
        /// is computed right away on the calling thread. Only a change from disconnected to
        /// connected triggers a POI reload, so staying connected across events does not refetch.
        /// </summary>
        void sharedSensorManager_NetworkStatusChanged(object sender, EventArgs e)
        {
            if (sharedSensorManager == null)
                return;
            
            if (App.isApplicationExiting || !App.isApplicationForeground)
                return;

            Debug.WriteLine("sharedSensorManager_NetworkStatusChanged");
            // The null check is repeated inside the callback because the sensors may be disposed
            // before the Dispatcher runs it.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (sharedSensorManager == null)
                    return;
                // Creating the icon here also marks the network status as known to GetPOI, which
                // pends requests while the icon is null and the manager reports no connection.
                if (networkIconImage == null)
                {
                    networkIconImage = new Image();
                    networkIconImage.VerticalAlignment = VerticalAlignment.Top;
                    networkIconImage.HorizontalAlignment = HorizontalAlignment.Center;
                    networkIconImage.Margin = new Thickness(15, 5, 0, 0);
                    networkIconImage.Stretch = Stretch.None;
                    if (currentOrientation == PageOrientation.LandscapeRight)
                        networkIconImage.SetValue(Grid.ColumnProperty, 2);
                    else
                        networkIconImage.SetValue(Grid.ColumnProperty, 0);
                    RootGrid.Children.Add(networkIconImage);
                }

                ImageSourceConverter c = new ImageSourceConverter();
                if (c == null)
                    return;
                // Icon choice: Wi-Fi or Ethernet show the Wi-Fi-on image, GSM or CDMA broadband
                // show the 3G image, and None or any other type show Wi-Fi-off.
                if (sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.Wireless80211 ||
                    sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.Ethernet)
                {
                    networkIconImageSource = (ImageSource)c.ConvertFromString("Images/Icon/icon_wifi_on.png");
                }
                else if (sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.None)
                {
                    networkIconImageSource = (ImageSource)c.ConvertFromString("Images/Icon/icon_wifi_off.png");
                }
                else if (sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.MobileBroadbandGsm ||
                    sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.MobileBroadbandCdma)
                {
                    networkIconImageSource = (ImageSource)c.ConvertFromString("Images/Icon/icon_3G.png");
                }
                else
                {
                    networkIconImageSource = (ImageSource)c.ConvertFromString("Images/Icon/icon_wifi_off.png");
                }
                networkIconImage.Source = networkIconImageSource;
            }));
            
            bool oldValue = networkConnected;
            if (sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.Wireless80211 ||
                sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.Ethernet ||
                sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.MobileBroadbandGsm ||
                sharedSensorManager.CurrentNetworkType == NetworkInterfaceType.MobileBroadbandCdma
                )
            {
                networkConnected = true;
            }
            else
            {
                networkConnected = false;
            }

            if (oldValue == false && networkConnected == true)
            {
                refreshPOINeeded = true;
                GetPOI(null);
            }
        }

        /// <summary>
        /// Read by other classes, so get and set lock on the page instance to keep the value
        /// consistent across sensor and UI threads.
        /// </summary>
        public bool IsShowingCompassCalcControl
        {
            get
            {
                lock (mainPageInstance) // MainPage.xaml.cs의 singleton객체
                {
                    return _isShowingCompassCalcControl;
                }
            }
            set
            {
                lock (mainPageInstance)
                {
                    _isShowingCompassCalcControl = value;
                }
            }
        }

        public bool IsAlreadyCalculatedCompass
        {
            get
            {

                lock (mainPageInstance) // MainPage.xaml.cs의 singleton객체
                {
                    return _isAlreadyCalculatedCompass;
                }
            }
            set
            {
                lock (mainPageInstance)
                {
                    _isAlreadyCalculatedCompass = value;
                }
            }
        }

        /// <summary>
        /// Adds a new calibration overlay to Container. It must run on the UI thread.
        /// ChangeViewMode and GetPOI re-add the overlay after they rebuild Container.
        /// </summary>
        public void ShowCompassCalcControl()
        {
            IsShowingCompassCalcControl = true;
            compassCalControl = new CompassCalibrationControl();
            Container.Children.Add(compassCalControl);
        }

        /// <summary>
        /// Removal goes through the Dispatcher, so the field is cleared and the flag reset only
        /// when the UI thread runs it. Until then, compassCalControl still reads as non-null.
        /// </summary>
        public void DisableCompasCalcControl()
        {
            Dispatcher.BeginInvoke(() =>
                {
                    Container.Children.Remove(compassCalControl);
                    compassCalControl = null;
                    IsShowingCompassCalcControl = false;
                });
        }

        /// <summary>
        /// Shows the calibration overlay when confidence falls below 1 in the street front or land
        /// view and no overlay is present, and removes it when confidence reaches 1 or more. A show
        /// happens only when the level is lower than the last one handled. A drop to 0 shows it and
        /// records 0; a recovery to 2 hides it and records 2; a later drop to 0 is below 2 and
        /// shows it again.
        /// </summary>
        void sharedSensorManager_CompassConfLevelChanged(object sender, EventArgs e)
        {
            if (sharedSensorManager == null)
                return;

            if (App.isApplicationExiting || !App.isApplicationForeground)
                return;

            int newConfidenceLevel = sharedSensorManager.compassConfidenceLevel;

            Debug.WriteLine("CompassConfLevelChanged : " + newConfidenceLevel);

            if (newConfidenceLevel < 1
                && compassCalControl == null)
            {
                if (currentSelectedObjectType == ObjectType.STREET
                    && (sharedSensorManager.CurrentViewMode == ViewMode.VIEW_FRONT
                    || sharedSensorManager.CurrentViewMode == ViewMode.VIEW_LAND)
                   )
                {

                    // 2 를 넣으면 처음 Compass 깎였을때 한번 늦다.
                    if (newConfidenceLevel < _lastHandledConfLevel)
                    {
                        _lastHandledConfLevel = newConfidenceLevel;
                        ShowCompassCalcControl();
                    }
                }
            }
            else if (newConfidenceLevel >= 1
                && compassCalControl != null)
            {
                // Recording the recovered level re-arms the show branch for the next drop below
                // it.
                _lastHandledConfLevel = newConfidenceLevel;
                DisableCompasCalcControl();
            }
        }

        /// <summary>
        /// Asks on the UI thread whether to update; OK opens the Marketplace hub for applications.
        /// </summary>
        void sharedSensorManager_UpdateIsAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    string message = ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_THEREARE_ATT_NORMAL + "\n" + 
                        ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_DOYOU2_ATT_NORMAL;
                    MessageBoxResult result = MessageBox.Show(
                        message, 
                        ScanSearchWP7.Resources.Strings.STR_POPUPLIST_DM_UPDATENOW_COMMON_NORMAL,
                        MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        GotoMarketplaceForUpdate();
                    }
                });
        }

        void sharedSensorManager_LocationDisabled(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(ScanSearchWP7.Resources.Strings.STR_LOCATION_ALERT_DISABLED_CONTENT,
                    ScanSearchWP7.Resources.Strings.STR_LOCATION_ALERT_DISABLED_TITLE, MessageBoxButton.OK);
                });
        }
        #endregion SensorCallbackHandler

        #region UIControlCallback
        /// <summary>
        /// Triggered when the toolbar changes the object type. The view mode is re-read from the
        /// sensors, and ChangeViewMode lays out the new type.
        /// </summary>
        void featuresToolbar_ViewModeChanged(object sender, EventArgs e)
        {
            if (sharedSensorManager != null)
                ChangeViewMode(sharedSensorManager.CurrentViewMode);
        }

        void objectView_SummaryTapped(object sender, EventArgs e)
        {
            ShowDetailMatchingResultPage(objectView.MatchingResult);
        }

        void landView_SummaryTapped(object sender, POIItem poiItem)
        {
            ShowDetailPage(poiItem);
        }

        /// <summary>
        /// Opens the settings panel straight on the distance page. Unlike the app bar path, it does
        /// not close other overlays first, and it does nothing if settings are already open.
        /// </summary>
        void statusView_DistanceClick(object sender, EventArgs e)
        {
            if (settingsControl == null)
            {
                settingsControl = new SettingsControl();
                settingsControl.mainPage = this;
                settingsControl.SettingsControlClosed +=
                    new EventHandler(settingsControl_SettingsControlClosed);
                CategorySelectorContainer.Children.Add(settingsControl);
                settingsControl.StartOpenAnimation();
                settingsControl.Focus();
                settingsControl.ShowDistanceSetting();
                HideAppBar();
            }
        }

        void statusView_CalibrationClick(object sender, EventArgs e)
        {
            // Tells any running POI worker to drop its result before leaving for the calibration
            // page.
            sharedAPIManager.CancelPOILoading = true;
            Uri uri = new Uri("/Views/CalibrationLocationPage.xaml", UriKind.Relative);
            try
            {
                NavigationService.Navigate(uri);
            }
            catch { }
        }
        #endregion UIControlCallbackHandler

        #region HTTPRequest
        // BarCode인식시, 해당 Barcode String의 정보를 가져옴.
        private void GetBarCodeInfo(string barCode)
        {
            // Shows the searching view right away, then runs the blocking barcode lookup on a new
            // thread and passes the result to the object view from that thread.
            if (objectView != null)
            {
                objectView.ShowSearchingView(null);
            }

            Thread thread = new Thread(
                () =>
                {
                    MatchingResultItem matchingResult = sharedAPIManager.GetBarCodeResult(barCode);
                    if (objectView != null)
                    {
                        objectView.UpdateMatchingResult(matchingResult);
                    }
                }
                );
            thread.Start();
        }

        // Camera Image Macthing
        private void GetImageMatchingResult(WriteableBitmap input_image)
        {
            // Everything runs on the UI thread: it adds a scanning bar animation, encodes the
            // bitmap to JPEG in memory, and starts threadScanObject on a new thread. When the bar
            // finishes, it shows the searching view unless the view changed during matching,
            // removes itself, and clears isAlreadyRequestedImageMatching to allow the next
            // capture.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                scanningBarControl = new ScanningBarControl();
                scanningBarControl.ScanningFinished +=
                    delegate(object oo, EventArgs ee)
                    {
                        if (objectView != null && settingsControl == null)
                        {
                            if (isViewChangedInMachingTime1 || isViewChangedInMachingTime2 )
                            {
                                isViewChangedInMachingTime1 = false;
                            }
                            else
                                objectView.ShowSearchingView(null);
                        }
                        Container.Children.Remove(scanningBarControl);

                        lock (this)
                        {
                            isAlreadyRequestedImageMatching = false;
                        }
                    };
                Container.Children.Add(scanningBarControl);

                try
                {
                    MemoryStream mem_stream = new MemoryStream();

                    // Quality 80 on a scale of 0 to 100. The size is the bitmap's own, which is
                    // 480 × 480 from buttonTakePicture_Click.
                    input_image.SaveJpeg(
                        mem_stream, 
                        input_image.PixelWidth,
                        input_image.PixelHeight,
                        0,  // ignored in WP7 : rotation
                        80  // JPEG quality
                    );
                    // SaveJpeg leaves the position at the end, so the stream is rewound before the
                    // upload reads it from the start.
                    mem_stream.Seek(0, System.IO.SeekOrigin.Begin);

                    Thread thread = new Thread(
                        () =>
                            {
                                threadScanObject(mem_stream);
                            }
                        );
                    thread.Start();

                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Error loading image for image matching : " + ex.Message);
                }
            }));

        }

        // POI정보를 가져옴 , 동시접속방지 , UI반응 방지 , clustering
        private void GetPOI(string searchStr)
        {
            // Runs in three stages. It checks location permission, the status view and the
            // network, and sets refreshPOINeeded and returns when they fail. It then posts the
            // searching message. Last, it posts a UI step that clears the old clusters, cancels
            // the old worker and starts ThreadMakePOIControls with searchStr, where null means a
            // category search.
            if (!App.isLocationAllowed)
                return;

            if (statusView == null)
                return;
            
            // With no icon yet, sharedSensorManager_NetworkStatusChanged has not run, so
            // networkConnected is not meaningful. The request is pended, and that handler replays
            // it when the network comes up.
            if (networkIconImage == null && !sharedSensorManager.IsNetworkConnected)
            {
                // 네트워크 상태가 결정되지 않은 상태면 나중에 다시 시도.
                Debug.WriteLine("GetPOI: network status is not known. Pended.");
                refreshPOINeeded = true;
                return;
            }

            if (!networkConnected)
            {
                // 네트워크 연결 실패
                Debug.WriteLine("GetPOI: Network is not connected.");
                // With 5000 ms as the interval, a second failure 3 s after a popup is silent, and
                // one 6 s after shows again.
                if (Debug.GetCurrentTimestampInMs() - poiFailedPopupLastShownTime > 
                    POI_FAILED_MESSAGE_INTERVAL_IN_MS)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MessageBox.Show(ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_NO2_ATT_NORMAL);
                    }));
                    poiFailedPopupLastShownTime = Debug.GetCurrentTimestampInMs();
                }
                return;
            }

            // ----- Show 'Loading Screen' as soon as possible
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (searchingMessageView == null)
                    searchingMessageView = new SearchingMessageView();
                string distanceString =
                    AppConfigManager.sharedAppConfigManager.getDistanceString(0);
                // Both branches use the same format string: a category search shows the category's
                // display name, and a text search shows the typed query, each with the distance
                // text.
                if (String.IsNullOrEmpty(searchStr))
                    searchingMessageView.Message = 
                        String.Format(ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_SEARCH3_ATT_NORMAL,
                          categoryManager.selectedCategory.DisplayName, distanceString);
                else
                    searchingMessageView.Message =
                        String.Format(ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_SEARCH3_ATT_NORMAL, 
                           searchStr, distanceString);
                ShowLogoIfNecessary();

                // The message is put on screen only in street mode with no overlay or search box
                // open. It is still created, so ChangeViewMode can show it later.
                if (currentSelectedObjectType == ObjectType.STREET
                    && categorySelectionControl == null
                    && settingsControl == null
                    && searchGrid.Visibility == Visibility.Collapsed)
                {
                    Container.Children.Remove(searchingMessageView);
                    Container.Children.Add(searchingMessageView);
                }
                
                // Removing and adding again keeps the calibration overlay above the searching
                // message.
                if (compassCalControl != null && currentSelectedObjectType == ObjectType.STREET && sharedSensorManager != null)
                {
                    if (sharedSensorManager.CurrentViewMode == ViewMode.VIEW_FRONT
                        || sharedSensorManager.CurrentViewMode == ViewMode.VIEW_LAND)
                    {
                        Container.Children.Remove(compassCalControl);
                        Container.Children.Add(compassCalControl);
                    }
                }
            }));
            // ---------------------------------------------------

            refreshPOINeeded = false;

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Old clusters and the open summary are cleared before the new load, so stale POIs
                // are not shown while it runs.
                lock (this)
                {
                    if (frontView != null)
                        frontView.ClearFrontClusters();
                    if (landView != null)
                        landView.ClearLandClusters();
                    if (radarView != null)
                        radarView.ClearPoints();
                    currentSummaryViewPoi = null;
                }

                //-----------poi 값 put 쓰레드 끝내기 위해---------
                if (threadPOI != null)
                {
                    // POI를 요청하는 스레드가 이미 있으면 Cancel시킨다.
                    Debug.WriteLine("CancelPOILoading waiting");
                    // The flag tells the running worker to drop its result. It is cleared again
                    // before the new thread starts, so a worker that is still running after that
                    // must be told through the canceled ID list.
                    sharedAPIManager.CancelPOILoading = true;
                    // A 10 ms join: a worker still blocked in the network call will usually
                    // outlive it, and its ID is then put in the canceled list so it exits after
                    // its fetch.
                    bool joinResult = threadPOI.Join(THREAD_TIMEOUT);
                    if (joinResult == false)
                    {
                        Debug.WriteLine("Failed to terminate previous POI thread (id={0})", threadPOI.ManagedThreadId);
                        // ThreadPOI가 아직 유효하다면 무효화 시켜주어야 한다.
                        AddToCanceledThreadList(threadPOI.ManagedThreadId);
                    }
                    Debug.WriteLine("CancelPOILoading done");
                }
                
                sharedAPIManager.CancelPOILoading = false;
                threadPOI = new Thread(ThreadMakePOIControls);
                // The ID may be one a canceled thread had before it ended; the new thread is not
                // canceled.
                lock (canceledThreadList)
                    canceledThreadList.Remove(threadPOI.ManagedThreadId);
                threadPOI.Start(searchStr);
            }
            ));
        }

        private void searchingMessageView_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            searchingMessageView.Message = String.Format("찾는중");
        }
        
        // HTTP GET을 통해 현재 Lat/Lon 기반 날씨 정보를 갖고옴
        void ThreadGetWeather()
        {
            // Runs on its own thread for each location change. The weather result is stored into a
            // SkyView, created if needed, on the UI thread. Any exception, such as no network, is
            // ignored, so the sky view keeps its previous weather.
            try
            {
                WeatherInfo weather = sharedAPIManager.GetWeather(
                    sharedSensorManager.latitude, sharedSensorManager.longitude);

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (skyView == null)
                        skyView = new SkyView();
                    skyView.weatherInfo = 
                        weather;
                }));
            }
            // if internet fails we don't have weather anyway,
            // just return silently in this case (weatherResponse is null)
            catch
            {
            }
        }

        /// <summary>
        /// Worker body for GetPOI. It fetches items for the current position and range, by category
        /// query when searchStr is null or by text otherwise, converts each to metre offsets,
        /// distance and heading, drops those out of range, sorts by distance, and builds the front,
        /// land and radar clusters on the UI thread. Every exception is caught and only logged.
        /// </summary>
        void ThreadMakePOIControls(object searchStr)
        {
            try
            {
                // Position and range are captured once, so the filtering and the later clustering
                // use the same origin even if the sensors move meanwhile.
                double currentLatitude = sharedSensorManager.latitude;
                double currentLongitude = sharedSensorManager.longitude;
                int thread_id = Thread.CurrentThread.ManagedThreadId;
                List<POIItem> items = null;
                double distance_meter = AppConfigManager.sharedAppConfigManager.MaxRange;

                Debug.WriteLine("ThreadMakePOIControls start (id={0})", thread_id);

                if (searchStr == null)
                {
                    items = sharedAPIManager.GetPOIItems(
                        currentLatitude,
                        currentLongitude,
                        "category:" + categoryManager.poiQueryForGoogle,
                        distance_meter,
                        categoryManager.selectedCategory.Category
                    );
                }
                else
                {
                    items = sharedAPIManager.GetPOIItems(
                        currentLatitude,
                        currentLongitude,
                        searchStr.ToString(),
                        distance_meter,
                        categoryManager.selectedCategory.Category
                    );
                }
                // 스레드가 불필요하게 되면 여기서 작업은 종료한다.
                if (sharedAPIManager.CancelPOILoading || IsThreadCanceled(thread_id))
                {
                    // A result from a superseded or canceled request is dropped before it reaches
                    // poiItems or the views.
                    Debug.WriteLine("ThreadMakePOIControls (id={0}) canceled ", thread_id);
                    return;
                }

                if (items != null)
                {
                    // Metres per degree depend on latitude; both factors are taken at the device's
                    // latitude and applied to every item.
                    int meterPerLatitude = AppConfigManager.GetMeterPerLatitude(currentLatitude);
                    int meterPerLongitude = AppConfigManager.GetMeterPerLongitude(currentLatitude);

                    List<POIItem> removalList = new List<POIItem>();
                    foreach (POIItem item in items)
                    {
                        // x grows eastward and y grows southward, screen style. An item 0.001°
                        // north and 0.001° east with 111000 m and 88000 m per degree gets x = 88,
                        // y = -111, and radius √(88² + 111²) ≈ 141.7 m.
                        item.xDrawingOffset =
                            (item.Longitude - currentLongitude) * meterPerLongitude;
                        item.yDrawingOffset =
                            (currentLatitude - item.Latitude) * meterPerLatitude;
                        item.drawingRadius = Math.Sqrt(item.xDrawingOffset * item.xDrawingOffset +
                            item.yDrawingOffset * item.yDrawingOffset);

                        // Remove POI items that are outside the range
                        if (distance_meter < item.drawingRadius)
                        {
                            // Collected first and removed after the loop, because the list cannot
                            // change while foreach walks it.
                            removalList.Add(item);
                        }
                        else
                        {

                            // atan2(-y, x) gives degrees counterclockwise from east, and
                            // subtracting 90 moves zero to north. North comes out as 90 - 90 = 0,
                            // west as 180 - 90 = 90, and east as 0 - 90 = -90, which becomes 270
                            // below. South gives -90 - 90 = -180, which becomes 180.
                            item.drawingHeading = Math.Atan2(
                                -item.yDrawingOffset, item.xDrawingOffset) * 180 / Math.PI - 90;
                            item.drawingHeading = (item.drawingHeading < 0) ?
                                item.drawingHeading + 360 : item.drawingHeading;
                            item.categoryInfo = categoryManager.selectedCategory;
                        }
                    }
                    foreach (POIItem item in removalList)
                    {
                        items.Remove(item);
                    }
                    removalList.Clear();
                }
                //------------------
                // No list at all is shown as an empty one, so the searching message goes and the
                // failure popup below is shown.
                if (items == null)
                    items = new List<POIItem>();
                // Nearest first, ordered by drawingRadius.
                items.Sort((POIItem a, POIItem b) =>
                {
                    // Sort the items by the distance from the device
                    return a.drawingRadius.CompareTo(b.drawingRadius);
                });
                // Published as the static list before the UI step runs, so the views and other
                // pages read this sorted, filtered set.
                poiItems = items;
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Views may not exist yet if no street layout ran; they are created here with
                    // the same handlers ChangeViewMode attaches, so clustering always has targets.
                    if (frontView == null)
                    {
                        frontView = new FrontView(this);
                        frontView.SummaryTapped +=
                            new FrontView.SummaryTapEvent(landView_SummaryTapped);
                        frontView.SummaryWillOpen +=
                            new EventHandler(landView_SummaryWillOpen);
                        frontView.SummaryDidClose +=
                            new EventHandler(landView_SummaryDidClose);
                    }
                    if (radarView == null)
                    {
                        radarView = new RadarView();
                    }
                    if (landView == null)
                    {
                        landView = new LandView(this);
                        landView.SummaryWillOpen +=
                            new EventHandler(landView_SummaryWillOpen);
                        landView.SummaryTapped +=
                            new LandView.SummaryTapEvent(landView_SummaryTapped);
                        landView.SummaryDidClose +=
                            new EventHandler(landView_SummaryDidClose);
                        landView.Orientation = currentOrientation;
                    }

                    // POI item list
                    if (searchingMessageView != null)
                    {
                        Container.Children.Remove(searchingMessageView);
                        searchingMessageView = null;
                    }

                    Debug.WriteLine("Start clustering");
                    // A category search passes the selected category for the cluster icons, and a
                    // text search passes null.
                    if (searchStr == null)
                    {
                        frontView.CreateFrontCluster(categoryManager.selectedCategory,
                            poiItems, currentLatitude, currentLongitude, (int)distance_meter);
                        landView.CreateLandCluster(categoryManager.selectedCategory,
                            poiItems, currentLatitude, currentLongitude, (int)distance_meter);
                        radarView.MakePoints(poiItems, (int)distance_meter);
                    }
                    else
                    {
                        frontView.CreateFrontCluster(null,
                            poiItems, currentLatitude, currentLongitude, (int)distance_meter);
                        landView.CreateLandCluster(null,
                            poiItems, currentLatitude, currentLongitude, (int)distance_meter);
                        radarView.MakePoints(poiItems, (int)distance_meter);
                    }
                    Debug.WriteLine("End clustering");

                    Debug.WriteLine("ThreadMakePOIControls end");

                    // The empty-result popup shows only for a live request in a non-sky street
                    // view with a camera, and at most once per 5000 ms. It tells apart receiving
                    // no POI pages at all from receiving pages with no POIs in them.
                    if (poiItems.Count == 0 && !IsThreadCanceled(thread_id) &&
                        currentSelectedObjectType == ObjectType.STREET &&
                        sharedSensorManager.CurrentViewMode != ViewMode.VIEW_SKY &&
                        cam != null &&
                        (Debug.GetCurrentTimestampInMs() - poiFailedPopupLastShownTime > POI_FAILED_MESSAGE_INTERVAL_IN_MS))
                    {
                        if (APIManager.sharedAPIManager.numPOIPages == 0)
                        {
                            Debug.WriteLine("No POI response was received.");
                            MessageBox.Show(ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_NO2_ATT_NORMAL);
                        }
                        else
                        {
                            Debug.WriteLine("POI response was received, but no POI was contained.");
                            MessageBox.Show(ScanSearchWP7.Resources.Strings.STR_CONTENTS_CAMERA_NO4_ATT_NORMAL);
                        }
                        poiFailedPopupLastShownTime = Debug.GetCurrentTimestampInMs();
                    }
                }));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("at ThreadMakePOIControls() " + ex.Message);
            }
        }

        // ------------ POI 가져오는 thread의 Id 넣기,빼기, 대조
        static internal void AddToCanceledThreadList(int thread_id)
        {
            // Marks a thread ID as canceled. POI and barcode workers check this list at their exit
            // points.
            lock (canceledThreadList)
                canceledThreadList.Add(thread_id);
        }

        /// <summary>
        /// True when the ID was marked canceled. The starting code removes a new thread's ID before
        /// Start, so a reused ID from an old canceled thread does not cancel the new one.
        /// </summary>
        static internal bool IsThreadCanceled(int thread_id)
        {
            lock (canceledThreadList)
            {
                if (canceledThreadList.Contains(thread_id))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion HTTPRequest
        
        #region ChangeViewMode <-  각종 view별 recycling
        /// <summary>
        /// Lays out Container for the current object type and view mode. The non-product barcode
        /// shutdown happens at once; the rest runs on the UI thread: close summaries when the type
        /// changed, flag a running image match, rebuild the children for street, object or product,
        /// and update the app bar.
        /// </summary>
        internal void ChangeViewMode(ViewMode currentViewMode)
        {
            Debug.WriteLine("ChangeViewMode {0},{1}", currentSelectedObjectType, currentViewMode);
            viewModeInitialized = true;

            // Leaving product mode stops the barcode loop through its flag and removes the
            // product-only barcode handlers; they are added again when product mode returns.
            if (currentSelectedObjectType != ObjectType.PRODUCT)
            {
                barcodeScanning = false;
                if (objectView != null)
                {
                    objectView.BarcodeCanStart -= new EventHandler(objectView_BarcodeCanStart);
                    objectView.BarcodeCanStop -= new EventHandler(objectView_BarcodeCanStop);
                }
            }

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The comparison is made before the branches below update
                // previousSelectedObjectType, so it detects a real type switch.
                if (objectView != null && previousSelectedObjectType !=
                        currentSelectedObjectType)
                {
                    objectView.disableSummaryView();
                    objectView.ShowGuide();
                    if (settingsControl != null)
                        Dispatcher.BeginInvoke((Action)(() =>
                            {
                                settingsControl.StartCloseAnimation();
                            }));
                }

                // Both flags are set, so the scanning bar and the matching thread each discard
                // their result from the match now under way.
                if (isAlreadyRequestedImageMatching == true)
                {
                    lock (this)
                    {
                        isViewChangedInMachingTime1 = true;
                        isViewChangedInMachingTime2 = true;
                    }
                }

                if (currentSelectedObjectType == ObjectType.STREET)
                {
                    previousSelectedObjectType = ObjectType.STREET;
                    // Front view: full-opacity preview, then clusters, radar and status, in that
                    // order, above it. Front input is enabled and land input disabled. The
                    // searching message, the open summary and the calibration overlay are put back
                    // on top, since Clear removed them.
                    if (currentViewMode == ViewMode.VIEW_FRONT)
                    {
                        cameraVisualizer.Opacity = 1.0;

                        if (frontView == null)
                        {
                            frontView = new FrontView(this);
                            frontView.SummaryTapped +=
                                new FrontView.SummaryTapEvent(landView_SummaryTapped);
                            frontView.SummaryWillOpen +=
                                new EventHandler(landView_SummaryWillOpen);
                            frontView.SummaryDidClose +=
                                new EventHandler(landView_SummaryDidClose);
                        }
                        if (radarView == null)
                        {
                            radarView = new RadarView();
                        }

                        // Clear drops every overlay, including the logo, the searching message and
                        // the calibration control, so each is re-added below when it applies.
                        Container.Children.Clear();
                        Container.Children.Add(frontView);
                        Container.Children.Add(radarView);
                        Container.Children.Add(statusView);
                        radarView.SetValue(Canvas.LeftProperty, AppConfigManager.RadarViewLeft);
                        statusView.SetValue(Canvas.TopProperty, AppConfigManager.StatusViewTop);

                        frontView.EnableEventHandlers(true);
                        if (landView != null)
                            landView.EnableEventHandlers(false);
                        radarView.EnableEventHandlers(true);
                        ShowLogoIfNecessary();

                        if (searchingMessageView != null)
                        {
                            Container.Children.Remove(searchingMessageView);
                            Container.Children.Add(searchingMessageView);
                        }

                        if (currentSummaryViewPoi != null)
                        {
                            frontView.MakeVisibleSummaryView(currentSummaryViewPoi);
                        }

                        if (compassCalControl != null)
                        {
                            Container.Children.Add(compassCalControl);
                        }
                    }
                    else if (currentViewMode == ViewMode.VIEW_LAND)
                    {
                        // The land view dims the preview to 30% opacity so the drawn map stays
                        // readable.
                        cameraVisualizer.Opacity = 0.3;

                        if (radarView == null)
                        {
                            radarView = new RadarView();
                        }
                        if (landView == null)
                        {
                            landView = new LandView(this);
                            landView.SummaryWillOpen +=
                                new EventHandler(landView_SummaryWillOpen);
                            landView.SummaryTapped +=
                                new LandView.SummaryTapEvent(landView_SummaryTapped);
                            landView.SummaryDidClose +=
                                new EventHandler(landView_SummaryDidClose);
                            landView.Orientation = currentOrientation;
                        }
                        
                        Container.Children.Clear();
                        Container.Children.Add(landView);
                        Container.Children.Add(radarView);
                        Container.Children.Add(statusView);
                        radarView.SetValue(Canvas.LeftProperty, AppConfigManager.RadarViewLeft);
                        statusView.SetValue(Canvas.TopProperty, AppConfigManager.StatusViewTop);
                        if (frontView != null)
                            frontView.EnableEventHandlers(false);
                        landView.EnableEventHandlers(true);
                        radarView.EnableEventHandlers(true);
                        ShowLogoIfNecessary();

                        if (searchingMessageView != null)
                        {
                            Container.Children.Remove(searchingMessageView);
                            Container.Children.Add(searchingMessageView);
                        }

                        if (currentSummaryViewPoi != null)
                        {
                            landView.MakeVisibleSummaryView(currentSummaryViewPoi);
                        }

                        if (compassCalControl != null)
                        {
                            Container.Children.Add(compassCalControl);
                        }
                    }
                    else if (currentViewMode == ViewMode.VIEW_SKY)
                    {
                        // The sky view shows only the SkyView and turns off all street input, so
                        // touches do not reach the hidden clusters or radar.
                        cameraVisualizer.Opacity = 1.0;

                        if (skyView == null)
                        {
                            skyView = new SkyView();
                        }

                        Container.Children.Clear();
                        Container.Children.Add(skyView);

                        DeactivateStreetViewEvents();

                        if (searchingMessageView != null)
                        {
                            Container.Children.Remove(searchingMessageView);
                        }
                    }
                }
                else if (currentSelectedObjectType == ObjectType.BOOK ||
                    currentSelectedObjectType == ObjectType.MOVIE ||
                    currentSelectedObjectType == ObjectType.MUSIC)
                {
                    // Returning here also skips changeAppBarButtons, so an unchanged object type
                    // leaves the bar as it is.
                    if (previousSelectedObjectType == currentSelectedObjectType)
                        return;
                    else
                        previousSelectedObjectType = currentSelectedObjectType;

                    cameraVisualizer.Opacity = 1.0;

                    if (objectView == null)
                    {
                        objectView = new ObjectView();
                        objectView.SummaryTapped +=
                            new EventHandler(objectView_SummaryTapped);
                        objectView.buttonTakePicture.Click +=
                            new RoutedEventHandler(buttonTakePicture_Click);
                    }
                    objectView.ChangeObjectView(currentSelectedObjectType);
                    Container.Children.Clear();
                    Container.Children.Add(objectView);

                    DeactivateStreetViewEvents();

                    if (searchingMessageView != null)
                    {
                        Container.Children.Remove(searchingMessageView);
                    }
                }
                else if (currentSelectedObjectType == ObjectType.PRODUCT)
                {
                    if (previousSelectedObjectType == currentSelectedObjectType)
                        return;
                    else
                        previousSelectedObjectType = currentSelectedObjectType;

                    cameraVisualizer.Opacity = 1.0;

                    if (objectView == null)
                    {
                        objectView = new ObjectView();
                        objectView.SummaryTapped +=
                            new EventHandler(objectView_SummaryTapped);
                        objectView.buttonTakePicture.Click +=
                            new RoutedEventHandler(buttonTakePicture_Click);
                    }
                    // Added again on each switch into product mode, to match the removal that runs
                    // whenever the type is not product.
                    objectView.BarcodeCanStart +=
                        new EventHandler(objectView_BarcodeCanStart);
                    objectView.BarcodeCanStop +=
                        new EventHandler(objectView_BarcodeCanStop);
                    objectView.ChangeObjectView(currentSelectedObjectType);
                    Container.Children.Clear();
                    Container.Children.Add(objectView);

                    DeactivateStreetViewEvents();

                    if (searchingMessageView != null)
                    {
                        Container.Children.Remove(searchingMessageView);
                    }
                }
                // Runs for street on every call and for the other types only when the type
                // changed.
                changeAppBarButtons(currentSelectedObjectType);
            }));
        }

        /// <summary>
        /// Change AppBar buttons with current object type
        /// </summary>
        /// <param name="objectType"></param>
        internal void changeAppBarButtons(ObjectType objectType)
        {
            // Layouts: 1 is street front or land (favorites, search, category), 2 is product
            // (favorites, number input), 3 is book, music or movie (favorites), and 4 is sky
            // (settings only). Settings is always first. The bar is rebuilt only when the layout
            // number changes.
            int newAppBarConfig;

            if (objectType == ObjectType.STREET)
            {
                if (SensorManager.sharedSensorManager.CurrentViewMode == ViewMode.VIEW_SKY)
                {
                    newAppBarConfig = 4;
                }
                else
                {
                    newAppBarConfig = 1;
                }
            }
            else if (objectType == ObjectType.PRODUCT)
            {
                newAppBarConfig = 2;
            }
            else {
                newAppBarConfig = 3;
            }

            if (newAppBarConfig != _oldAppBarConfig)
            {
                // Edits defaultAppBar in place, so the bar that RestoreAppBar brings back already
                // has the new buttons.
                IApplicationBar bar = defaultAppBar;
                bar.Buttons.Clear();
                bar.Buttons.Add(appBarButton[4]); // Settings는 항상 추가
                switch (newAppBarConfig)
                {
                    case 1 :    // Street view mode
                        bar.Buttons.Add(appBarButton[3]);
                        bar.Buttons.Add(appBarButton[1]);
                        bar.Buttons.Add(appBarButton[0]);
                        break;
                    case 2 :    // Barcode Input mode
                        bar.Buttons.Add(appBarButton[3]);
                        bar.Buttons.Add(appBarButton[2]);
                        break;
                    case 3 :    // Object scanning mode
                        bar.Buttons.Add(appBarButton[3]);
                        break;
                    case 4 :    // Sky view mode
                        break;
                }
                this.ApplicationBar = bar;
                _oldAppBarConfig = newAppBarConfig;
            }
        }
        #endregion

        #region summaryCallback
        /// <summary>
        /// The status view is hidden while a summary card is open, and shown again when it closes.
        /// </summary>
        void landView_SummaryWillOpen(object sender, EventArgs e)
        {
            if (statusView != null)
                statusView.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the summary on both street views and forgets the POI, so ChangeViewMode does not
        /// reopen it on the next layout.
        /// </summary>
        void landView_SummaryDidClose(object sender, EventArgs e)
        {
            if (statusView != null)
                statusView.Visibility = Visibility.Visible;
            if (frontView != null)
                frontView.MakeHiddenSummaryView();
            if (landView != null)
                landView.MakeHiddenSummaryView();
            
            currentSummaryViewPoi = null;
        }

        public void landView_SummaryShown(ClusterControl control)
        {
        }

        public void frontView_SummaryShown(ClusterControl control)
        {
        }

        /// <summary>
        /// Grabs the current preview frame on the UI thread, crops the centre 480 × 480 of the 640
        /// × 480 frame, converts it to grey and sends it to GetImageMatchingResult. The in-progress
        /// flag is set first and cleared only on failure here; a successful scan clears it when the
        /// scanning bar finishes.
        /// </summary>
        void buttonTakePicture_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    lock (this)
                    {
                        isAlreadyRequestedImageMatching = true;
                    }
                    if (objectView != null)
                        objectView.disableSummaryView();
                    try
                    {
                        cam.Focus();
                    }
                    catch
                    {
                        Debug.WriteLine("Failed to performa auto-focus. Proceed without AF");
                    }
                    imageMatchingImagePath = null;

                    if (objectView != null)
                        objectView.HideGuide();

                    // The frame is read at 640 × 480, which the crop loop below depends on: 80 +
                    // 480 + 80 = 640 pixels per row.
                    WriteableBitmap input_image = new WriteableBitmap(640, 480);
                    cam.GetCurrentFrame(input_image);
                    WriteableBitmap bitmap = new WriteableBitmap(480, 480);

                    int[] inPixels = input_image.Pixels;
                    int[] outPixels = bitmap.Pixels;
                    int width = bitmap.PixelWidth;
                    int height = bitmap.PixelHeight;

                    // Skips 80 pixels at each row's start and end and keeps the middle 480. Row 0
                    // copies input 80 to 559, and row 1 starts at 640 + 80 = 720.
                    int outNoScaleOffset = 0;
                    int outIndex = 0;
                    for (int row = 0; row < height; row++)
                    {
                        outNoScaleOffset += 80;
                        for (int col = 0; col < width; col++)
                        {
                            int argb = inPixels[outNoScaleOffset++];
                            // The grey value is the integer mean of R, G and B. R = 30, G = 60, B
                            // = 90 gives 60, written as 0x3C into all three colour bytes.
                            int avgColor = (((argb >> 16) & 0xFF) + ((argb >> 8) & 0xFF) + (argb & 0xFF)) / 3;
                            outPixels[outIndex++] = (avgColor << 16) | (avgColor << 8) | avgColor;
                        }
                        outNoScaleOffset += 80;
                    }

                    GetImageMatchingResult(bitmap);
 
                }
                catch (Exception exp)
                {
                    Debug.WriteLine(exp.Message);
                    // No scan was started, so the next press may start one.
                    lock (this)
                    {
                        isAlreadyRequestedImageMatching = false;
                    }
                }
            }
            ));
        }
        #region BarCode
        /// <summary>
        /// Clearing the flag makes threadScanBarcode's polling loop end at its next check, within
        /// about 50 ms.
        /// </summary>
        void objectView_BarcodeCanStop(object sender, EventArgs e)
        {
            if (barcodeScanning)
            {
                barcodeScanning = false;
            }
        }
        /// <summary>
        /// Starts a new barcode polling thread only if none is running by this page's flag. A
        /// previous thread that is still alive is marked canceled, so it skips the camera mode
        /// reset and the result it may still produce.
        /// </summary>
        void objectView_BarcodeCanStart(object sender, EventArgs e)
        {
            if (!barcodeScanning)
            {
                barcodeScanning = true;
                if (barcodeScanThread != null)
                {
                    if (barcodeScanThread.IsAlive)
                    {
                        MainPage.AddToCanceledThreadList(barcodeScanThread.ManagedThreadId);
                    }

                }
                barcodeScanThread = new Thread(
                        () =>
                        {
                            threadScanBarcode();
                        }
                    );
                lock (canceledThreadList)
                    canceledThreadList.Remove(barcodeScanThread.ManagedThreadId);
	            barcodeScanThread.Start();
            }            
        }
        #endregion

        /// <summary>
        /// Runs on a worker thread. It uploads the image with the object type and current position
        /// and hands the match to the object view, unless settings are open or the view changed
        /// during matching.
        /// </summary>
        private void threadScanObject(Stream imageStream)
        {
            MatchingResultItem matchingResult =
                sharedAPIManager.GetImageMatchingResult(
                    imageStream, currentSelectedObjectType,
                    sharedSensorManager.latitude, sharedSensorManager.longitude);
            if (objectView != null && settingsControl == null)
            {
                lock (this)
                {
                    // See the note on the two flags: this thread clears the second one and drops
                    // its result.
                    if (isViewChangedInMachingTime1 || isViewChangedInMachingTime2 )
                    {
                        isViewChangedInMachingTime2 = false;
                    }
                    else
                        objectView.UpdateMatchingResult(matchingResult);
                }
            }
        }

        /// <summary>
        /// Worker loop for product mode. It returns at once if a summary is showing or there is no
        /// camera. Otherwise it switches the camera driver to mode 3, polls the two result
        /// properties every 50 ms until both are non-zero, scanning is stopped or the thread is
        /// canceled, and then looks up any barcode read.
        /// </summary>
        private void threadScanBarcode()
        {
            string     barcodeString = null;
            int        thread_id = Thread.CurrentThread.ManagedThreadId;

            if (objectView != null && objectView.IsSummaryViewVisible())
            {
                barcodeScanning = false;
                return;
            }

            if (cam == null)
            {
                barcodeScanning = false;
                return;
            }

            try
            {
                // Three attempts, 500 ms apart; the exception from the last one goes to the outer
                // catch, which ends the scan without polling.
                for (int retryCount = 2; retryCount >= 0; retryCount--)
                {
                    try
                    {
                        cam.SetCustomProperty(modeGuid, 3);
                        Debug.WriteLine("Set camera driver to barcode scan mode");
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Exception 발생시 0.5초후에 다시 시도
                        if (retryCount == 0)
                            throw (ex);
                    }
                    Thread.Sleep(500);
                }

                // Kept across iterations, so a failed read leaves the previous values in place.
                long arg1 = 0;
                long arg2 = 0;
                int focus_retry = 0;

                while (barcodeScanning)
                {
                    if (cam == null)
                        break;

                    // The sleep sets the polling rate, at most about 20 reads a second. Reads are
                    // skipped while the app is in the background.
                    Thread.Sleep(50);
                    if (App.isApplicationForeground)
                    {
                        try
                        {
                            arg1 = cam.GetCustomProperty(arg1Guid);
                            arg2 = cam.GetCustomProperty(arg2Guid);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Error in getting barcode scan result : " + e.ToString());
                        }
                        if (arg1 != 0 && arg2 != 0)
                        {
                            // arg2 is zero-padded to five digits and appended to arg1. With arg1 =
                            // 12345 and arg2 = 678, the text is 1234500678, which has 10
                            // characters and becomes 001234500678. An 11-character text gets one
                            // leading zero, so both cases end at 12 digits.
                            barcodeString = String.Format("{0}{1:00000}", arg1, arg2);
                            if (barcodeString.Length == 10)
                                barcodeString = "00" + barcodeString;
                            else if (barcodeString.Length == 11)
                                barcodeString = "0" + barcodeString;
                            Debug.WriteLine("Valid barcode is recognized : " + barcodeString);
                            break;
                        }
                        else
                        {
                            // 해당 Thread를 Cancle할 수 있는 시점에 Cancle한다.
                            // Barcode를 Read하지 못했을때.
                            
                            if (++focus_retry > 30)     // focuse를 30번 잡으면 Auto Focus를 다시 실행함.
                            {
                                // Thirty failed reads at 50 ms each is about 1.5 s between
                                // auto-focus retries, plus the time of the property reads.
                                focus_retry = 0;
                                try
                                {
                                    cam.Focus();
                                }
                                catch
                                {
                                    Debug.WriteLine("Failed to performa auto-focus. Proceed without AF");
                                }
                            }
                        }
                        if (IsThreadCanceled(thread_id))
                        {
                            break;
                        }
                    }
                }
                // Mode 0 is written back only when the loop ended because scanning was stopped,
                // and only by a thread that was not replaced.
                if (cam != null && barcodeScanning == false && !IsThreadCanceled(thread_id))
                {
                    cam.SetCustomProperty(modeGuid, 0);
                    Debug.WriteLine("Set camera driver to normal mode");
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error in setting barcode scan mode : " + e.ToString());
            }
            // Cleared on the way out, so the next BarcodeCanStart starts a new thread instead of
            // seeing a running scan; a thread that a newer one replaced leaves it to that one.
            if (!IsThreadCanceled(thread_id))
                barcodeScanning = false;
            
            // Exit if Application is in background mode
            if (!App.isApplicationForeground)
                return;

            // The searching view is shown before the blocking lookup. A thread canceled during the
            // lookup does not overwrite what the newer thread shows.
            if (!String.IsNullOrEmpty(barcodeString) && objectView != null)
            {
                objectView.ShowSearchingView(barcodeString);
                MatchingResultItem matchingResult =
                    sharedAPIManager.GetBarCodeResult(barcodeString);
                if (!IsThreadCanceled(thread_id))
                {
                    objectView.UpdateMatchingResult(matchingResult);
                }
            }
        }
        #endregion

        #region StartChildUI
        /// <summary>
        /// Opens the favorites page; the object type argument is not passed on to it.
        /// </summary>
        void ShowMyListPage(ObjectType objectType)
        {
            try
            {
                Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Uri uri = new Uri(
                            "/Views/FavoriteView.xaml",
                            UriKind.Relative);
                        NavigationService.Navigate(uri); 

                    }));
            }
            catch { }
        }

        void ShowDetailPage(POIItem poiItem)
        {
            // The POI is stored in the my-list first, and the id returned is passed as sel, with
            // nb fixed at 1, to the detail page.
            int mylistid = MyListManager.sharedMyListManager.AddStreetDataToMyList (poiItem);
            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    Uri uri = new Uri(
                        String.Format(
                            "/Views/DetailStreetPage.xaml?sel={0}&nb={1}",
                            mylistid, 1),UriKind.Relative);
                    NavigationService.Navigate(uri);                    
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            }));
        }

        /// <summary>
        /// The detail page is opened on the match's my-list id.
        /// </summary>
        void ShowDetailMatchingResultPage(MatchingResultItem matchingResult)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    Uri uri = new Uri(
                        "/Views/DetailBookPage.xaml?sel=" + matchingResult.MyListId,
                        UriKind.Relative);
                    NavigationService.Navigate(uri);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            }));
        }

        void ShowSettingPage()
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    Uri uri = new Uri(
                        "/Views/SettingPage.xaml", UriKind.Relative);
                    NavigationService.Navigate(uri);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            }));
        }

        /// <summary>
        /// Sets refreshPOINeeded before opening the splash page, so OnNavigatedTo reloads POIs when
        /// the user comes back.
        /// </summary>
        void ShowAllowLocationPage()
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                refreshPOINeeded = true;
                try
                {
                    Uri uri = new Uri(
                        "/Views/SplashPage.xaml", UriKind.Relative);
                    NavigationService.Navigate(uri);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            }));
        }
        #endregion StartChildUI

        #region Utility Functions

        /// <summary>
        /// Opens the Marketplace hub filtered to applications; this is the OK path of the update
        /// prompt.
        /// </summary>
        internal void GotoMarketplaceForUpdate()
        {
            MarketplaceHubTask mpTask = new MarketplaceHubTask();
            mpTask.ContentType = MarketplaceContentType.Applications;
            mpTask.Show();
        }

        /// <summary>
        /// Shows the attribution logo only when the POI source is the string Google, the mode is
        /// street, and the view is front or land. Otherwise it removes the logo. The image is
        /// created once at (10, 10) and reused.
        /// </summary>
        internal void ShowLogoIfNecessary()
        {
            // Google을 사용중일때 Attribution logo를 보여준다.
            if (AppConfigManager.sharedAppConfigManager.POISource == "Google" &&
                currentSelectedObjectType == ObjectType.STREET &&
                sharedSensorManager != null &&
                (sharedSensorManager.CurrentViewMode == ViewMode.VIEW_FRONT ||
                 sharedSensorManager.CurrentViewMode == ViewMode.VIEW_LAND)
                )
            {
                if (googleLogoImage == null)
                {
                    ImageSourceConverter c1 = new ImageSourceConverter();
                    googleLogoImage = new Image();
                    googleLogoImage.Source = (ImageSource)c1.ConvertFromString("Images/poweredbyGOOGLE3.png");
                    googleLogoImage.SetValue(Canvas.LeftProperty, 10.0);
                    googleLogoImage.SetValue(Canvas.TopProperty, 10.0);

                    Container.Children.Add(googleLogoImage);
                }
                else
                {
                    // Removing and adding again moves the logo to the top of Container after other
                    // overlays were added.
                    Container.Children.Remove(googleLogoImage);
                    Container.Children.Add(googleLogoImage);
                }
            }
            else
            {
                if (googleLogoImage != null)
                {
                    Container.Children.Remove(googleLogoImage);
                }
            }
        }
        #endregion Utility Functions
    }
}
