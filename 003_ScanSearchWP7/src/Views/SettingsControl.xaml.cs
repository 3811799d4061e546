/*
 * Runs a slide-in settings panel for the main page. A list of SettingsItem rows is built once at
 * construction. The rows are refreshed from the shared AppConfigManager each time the main list is
 * shown, and drawn as title buttons with value text. A tap on a row goes through ShowSubSetting,
 * which swaps in a choice list, the about section or the distance slider, or leaves the panel for
 * mail, navigation or the marketplace. Choice taps write straight to AppConfigManager, while the
 * slider keeps a pending distance in distanceMeter that is stored as MaxRange on back or close.
 * HandleBackKey returns from a sub view to the main list, and the close animation raises
 * SettingsControlClosed when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using ScanSearchWP7;
using ScanSearchWP7.Resources;
using ScanSearchWP7.Utils;
using System.Device.Location;
using ScanSearchWP7.DataModel;
using App_Strings = ScanSearchWP7.Resources.Strings;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// One row of the settings panel. selections holds either the choices offered in the sub view
    /// or a single display string that UpdateSettingsValues overwrites (search range, user name).
    /// It stays null for rows that show no value line.
    /// </summary>
    public class SettingsItem
    {
        public string title { get; set; }
        public string[] selections { get; set; }
        public SettingsList id;
        /// <summary>
        /// Index into selections. ShowMainSetting reads selections[currentValue] directly, so it
        /// has to stay inside the array bounds.
        /// </summary>
        public int currentValue = 0;
    }

    public partial class SettingsControl : UserControl
    {
        /// <summary>
        /// Has to be assigned by the owner before the open or close animations run or a navigation
        /// row is tapped, because those read its Orientation and NavigationService.
        /// </summary>
        public MainPage mainPage;
        private List<SettingsItem> settingsItem;

        /// <summary>
        /// Pending search range in meters. The slider sets it, and FinishDistanceSetting or
        /// StartCloseAnimation copies it into MaxRange.
        /// </summary>
        double distanceMeter = 0;
        /// <summary>
        /// MaxRange as it was when the slider view opened. rangeSlider_ValueChanged compares
        /// against it to decide whether points of interest need reloading.
        /// </summary>
        double oldDistance = 0;

        /// <summary>
        /// The row whose sub view is showing, or null while the main list is up. HandleBackKey uses
        /// it to decide whether to consume the back key.
        /// </summary>
        private SettingsItem currentSettingTarget = null;

        public event EventHandler SettingsControlClosed;

        /// <summary>
        /// Blocks repeat taps on rows that leave the panel (mail, navigation, update) until
        /// ShowMainSetting rebuilds the list and clears it.
        /// </summary>
        private bool isEventProcessing = false;

        public SettingsControl()
        {
            InitializeComponent();

            settingsTitle.Text = App_Strings.STR_TITLETEXT_COMMON_SETTINGS_COMMON_NORMAL;

            settingsItem = new List<SettingsItem>();
            // The rows are built only here, so the update flag and the supported sources are read
            // once per control instance.
            LoadDefaultSettingsItems();

            rangeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(rangeSlider_ValueChanged);

            // A tap on clickableCanvas closes the panel. LayoutRoot marks its taps handled so they
            // do not bubble further up the visual tree.
            clickableCanvas.MouseLeftButtonUp += (clickableCanvas_MouseLeftButtonUp);
            LayoutRoot.MouseLeftButtonUp += (LayoutRoot_MouseLeftButtonUp);
        }



        void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        void clickableCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // The close animation ends up raising SettingsControlClosed, and it also commits the
            // pending distance.
            StartCloseAnimation();
        }


        /// <summary>
        /// Rebuilds the main list. Values are refreshed from config first, so each value line
        /// matches stored settings. The sub view target and the repeat-tap guard are reset along
        /// with it.
        /// </summary>
        public void ShowMainSetting()
        {
            UpdateSettingsValues();
            settingsList.Children.Clear();
            currentSettingTarget = null;

            isEventProcessing = false;

            aboutCanvas.Visibility = System.Windows.Visibility.Collapsed;

            foreach (SettingsItem setting in settingsItem)
            {
                TextBlock settingText = new TextBlock();
                settingText.Text = setting.title + "                       "; // To avoid wide accessible
                settingText.Style = (Style)Resources["settingsItemStyle"];

                Button settingButton = new Button();
                settingButton.Style = (Style)Resources["settingsItemButtonStyle"];
                settingButton.Content = settingText;
                settingButton.Click += new RoutedEventHandler(mainSettingButton_Click);
                settingButton.Tag = setting;
                settingsList.Children.Add(settingButton);

                // Rows without selections (about, report bug, update) get only a title button. The
                // value line is a plain TextBlock, so a tap on it is detected through the
                // manipulation handlers below.
                if (setting.selections != null)
                {
                    TextBlock settingValueText = new TextBlock();
                    settingValueText.Text = setting.selections[setting.currentValue] + "                       ";
                    settingValueText.Style = (Style)Resources["settingsValueStyle"];
                    settingValueText.Tag = setting;
                    settingValueText.ManipulationStarted += text_ManipulationStarted;
                    settingValueText.ManipulationCompleted += text_ManipulationCompleted;

                    settingsList.Children.Add(settingValueText);
                }
            }

            // Repaint the setting items
            settingsCanvas.SetValue(Canvas.HeightProperty, 100.0 * settingsItem.Count);
        }



        void mainSettingButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            SettingsItem item = btn.Tag as SettingsItem;
            Debug.WriteLine("Settings selected " + item.title);
            ShowSubSetting(item);
        }

        /// <summary>
        /// Remembers which value text a touch began on, so the Completed handler only acts when the
        /// gesture started and ended on the same element.
        /// </summary>
        private object _manipulationStartedObject = null;
        void text_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            _manipulationStartedObject = sender;

            // Left unhandled so the manipulation keeps routing to parent elements, which lets a
            // drag still scroll.
            e.Handled = false;
        }

        void text_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (_manipulationStartedObject == sender)
            {
                ManipulationDelta delta = e.TotalManipulation;

                // Counts as a tap only if the total movement stays strictly under 5 units on both
                // axes. For example, a 12-unit vertical drag skips this block and stays unhandled.
                if ((-5 < delta.Translation.X && delta.Translation.X < 5) &&
                    (-5 < delta.Translation.Y && delta.Translation.Y < 5))
                {
                    TextBlock txtBlock = sender as TextBlock;
                    SettingsItem item = txtBlock.Tag as SettingsItem;
                    Debug.WriteLine("Settings selected " + item.title);
                    e.Handled = true;
                    ShowSubSetting(item);
                    return;
                }
            }

            e.Handled = false;
        }


        /// <summary>
        /// Dispatches on the row id. Unit and source rows show a title plus one button per
        /// selection, with the current one styled as selected. The other ids show the about view or
        /// the slider, or leave the panel. An id matching no branch leaves the panel unchanged.
        /// </summary>
        public void ShowSubSetting(SettingsItem item)
        {
            if (item.id == SettingsList.INFORMATION_SOURCE
                || item.id == SettingsList.DISTANCE_UNIT
                || item.id == SettingsList.TEMPERATURE_UNIT)
            {
                // 높이 초기화
                settingsCanvas.SetValue(Canvas.HeightProperty, settingsCanvas.MinHeight);

                settingsList.Children.Clear();
                // Stored so that subSettingButton_Click knows which row to update and
                // HandleBackKey knows a sub view is open.
                currentSettingTarget = item;

                TextBlock settingText = new TextBlock();
                settingText.Text = item.title + "                       ";
                settingText.Style = (Style)Resources["subSettingsTitleStyle"];

                settingsList.Children.Add(settingText);

                for (int i = 0; i < item.selections.Length; i++)
                {
                    Button settingButton = new Button();
                    settingButton.Style = (Style)Resources["subSettingButtonStyle"];

                    TextBlock subSettingText = new TextBlock();
                    subSettingText.Text = item.selections[i] + "                       ";
                    // The choice index is read back from this content TextBlock's Tag in
                    // subSettingButton_Click.
                    subSettingText.Tag = i;

                    settingButton.Tag = i;
                    settingButton.Click += new RoutedEventHandler(subSettingButton_Click);
                    settingButton.Content = subSettingText;

                    if (i == item.currentValue)
                    {
                        subSettingText.Style = (Style)Resources["subSettingsSelectedStyle"];
                    }
                    else
                    {
                        subSettingText.Style = (Style)Resources["subSettingsUnselectedStyle"];
                    }

                    settingsList.Children.Add(settingButton);
                }
                return;
            }

            // The about view keeps only the title in the list and reveals aboutCanvas with the
            // version text. HandleBackKey hides aboutCanvas again.
            if (item.id == SettingsList.ABOUT)
            {
                // 높이 초기화
                settingsCanvas.SetValue(Canvas.HeightProperty, settingsCanvas.MinHeight);

                // no subsetting..
                settingsList.Children.Clear();

                TextBlock settingText = new TextBlock();
                settingText.Text = item.title + "                       ";
                settingText.Style = (Style)Resources["subSettingsTitleStyle"];

                settingsList.Children.Add(settingText);

                currentSettingTarget = item;

                // show about section..
                this.versionString.Text = App.displayVersionString;
                this.aboutCanvas.Visibility = Visibility.Visible;
                return;
            }

            // Opens the mail composer with a preset recipient and subject prefix. The guard makes
            // further taps no-ops until the main list is rebuilt.
            if (item.id == SettingsList.REPORT_BUG)
            {
                if (isEventProcessing)
                    return;
                isEventProcessing = true;


                EmailComposeTask emailComposeTask = new EmailComposeTask();
                emailComposeTask.To = "bugs@support.example";
                emailComposeTask.Subject = "[WP7BUG] ";
                emailComposeTask.Show();

                return;
            }

            // Opens the slider view. The value is committed later by back or close, not here.
            if (item.id == SettingsList.SEARCH_BOUNDARY)
            {
                // 높이 초기화
                settingsCanvas.SetValue(Canvas.HeightProperty, settingsCanvas.MinHeight);

                currentSettingTarget = item;
                ShowDistanceSetting();
                return;
            }

            // Goes to the sign-in page, with the site passed as a query parameter.
            if (item.id == SettingsList.TWITTER_ID)
            {
                if (isEventProcessing)
                    return;

                isEventProcessing = true;

                mainPage.NavigationService.Navigate(new Uri("/Views/SNSSignPage.xaml?site=twitter", UriKind.Relative));

                return;
            }

            if (item.id == SettingsList.FACEBOOK_ID)
            {
                if (isEventProcessing)
                    return;

                isEventProcessing = true;

                mainPage.NavigationService.Navigate(new Uri("/Views/SNSSignPage.xaml?site=facebook", UriKind.Relative));

                return;
            }


            // The main page handles the marketplace hand-off. The guard stops repeated launches.
            if (item.id == SettingsList.UPDATE_NOW)
            {
                if (isEventProcessing)
                    return;

                isEventProcessing = true;

                mainPage.GotoMarketplaceForUpdate();

                return;
            }

        }

        /// <summary>
        /// Applies a tapped choice to the current row and to config, then redraws the same sub view
        /// so the selected style moves to the new choice.
        /// </summary>
        void subSettingButton_Click(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("subSettingButton_Click");

            Button btn = sender as Button;
            TextBlock txt = btn.Content as TextBlock;

            int selected = (int)txt.Tag;

            currentSettingTarget.currentValue = selected;

            if (currentSettingTarget.id == SettingsList.INFORMATION_SOURCE)
            {
                String currentSource = AppConfigManager.sharedAppConfigManager.POISource;

                // Only a real change of source flags the main page to reload, so tapping the
                // current source again does nothing more.
                if (currentSource != currentSettingTarget.selections[selected])
                {
                    AppConfigManager.sharedAppConfigManager.POISource = currentSettingTarget.selections[selected];
                    MainPage.refreshPOINeeded = true;
                }
            }
            else if (currentSettingTarget.id == SettingsList.DISTANCE_UNIT)
            {
                // Index 0 is the mile entry in the row's selections. Switching to miles caps
                // MaxRange at 3 × MeterPerMile to fit the mile slider's 3.0 maximum. Switching to
                // meters raises it to at least 50 m, which is the km slider's 0.05 minimum.
                AppConfigManager.sharedAppConfigManager.DisplayDistanceInMiles = (selected == 0);
                if (selected == 0)
                {
                    // was in Km
                    if (AppConfigManager.sharedAppConfigManager.MaxRange > (3.0 * AppConfigManager.MeterPerMile))
                        AppConfigManager.sharedAppConfigManager.MaxRange = distanceMeter = (3.0 * AppConfigManager.MeterPerMile);
                }
                else
                {
                    // was in Mile
                    if (AppConfigManager.sharedAppConfigManager.MaxRange < 50)
                        AppConfigManager.sharedAppConfigManager.MaxRange = distanceMeter = 50;
                }
                
            }
            else if (currentSettingTarget.id == SettingsList.TEMPERATURE_UNIT)
            {
                // Matches the selections order Fahrenheit, Celsius, so index 1 means Celsius.
                AppConfigManager.sharedAppConfigManager.IsWeatherTemperatureCelsius = (selected == 1);
            }

            ShowSubSetting(currentSettingTarget);
        }

        

        /// <summary>
        /// Shows the slider view. The stored range is captured into both distanceMeter and
        /// oldDistance, then the slider is set up in miles or kilometers. Setting Value can raise
        /// rangeSlider_ValueChanged, and the slider coerces any value outside Minimum..Maximum.
        /// </summary>
        public void ShowDistanceSetting()
        {
            settingsList.Children.Clear();

            TextBlock settingText = new TextBlock();
            settingText.Text = App_Strings.STR_CONTENTS_CAMERA_SEARCH_ATT_NORMAL + "                       ";
            settingText.Style = (Style)Resources["subSettingsTitleStyle"];

            settingsList.Children.Add(settingText);

            oldDistance = distanceMeter = AppConfigManager.sharedAppConfigManager.MaxRange;

            setDistanceButtonText();


            if (AppConfigManager.sharedAppConfigManager.DisplayDistanceInMiles)
            {
                // Slider units are miles. The 3.0 maximum is the same cap applied when the unit is
                // switched to miles.
                rangeSlider.SmallChange = 0.0189;
                rangeSlider.LargeChange = 0.15;
                rangeSlider.Maximum = 3.0;
                rangeSlider.Minimum = 0.0189;
                rangeSlider.Value = AppConfigManager.sharedAppConfigManager.MaxRange / AppConfigManager.MeterPerMile;

                rulerImageMeter.Visibility = System.Windows.Visibility.Collapsed;
                rulerImageMile.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Slider units are kilometers. For example, a MaxRange of 1200 m puts the slider
                // at 1.2.
                rangeSlider.Maximum = 5;
                rangeSlider.Minimum = 0.05;                                // about 50m?
                rangeSlider.SmallChange = 0.05;                        //  1 / 20
                rangeSlider.LargeChange = 0.5;

                rangeSlider.Value = AppConfigManager.sharedAppConfigManager.MaxRange / 1000.0;

                rulerImageMeter.Visibility = System.Windows.Visibility.Visible;
                rulerImageMile.Visibility = System.Windows.Visibility.Collapsed;
            }

            distanceSettingCanvas.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Commits the pending slider distance as the stored search range.
        /// </summary>
        public void FinishDistanceSetting()
        {
            AppConfigManager.sharedAppConfigManager.MaxRange = distanceMeter;
        }

        /// <summary>
        /// Converts the slider value to meters, e.g. 0.75 in km mode gives 750. Any value different
        /// from oldDistance sets the reload flag, and nothing here clears that flag afterwards.
        /// </summary>
        void rangeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (AppConfigManager.sharedAppConfigManager.DisplayDistanceInMiles)
            {
                distanceMeter = e.NewValue * AppConfigManager.MeterPerMile;
            }
            else
            {
                distanceMeter = e.NewValue * 1000.0;
            }
            if (distanceMeter != oldDistance)
            {
                MainPage.refreshPOINeeded = true;
            }
            setDistanceButtonText();
        }

        /// <summary>
        /// Formats the pending distance through AppConfigManager, so the label follows the current
        /// unit setting.
        /// </summary>
        private void setDistanceButtonText()
        {
            currentRange.Text = AppConfigManager.sharedAppConfigManager.getDistanceString(distanceMeter);
        }

        /// <summary>
        /// Returns true after closing a sub view and showing the main list. Returning false tells
        /// the caller to handle back itself. Leaving the slider view this way commits the pending
        /// distance.
        /// </summary>
        public bool HandleBackKey()
        {
            // hand over back events..
            if (currentSettingTarget != null)
            {
                if (currentSettingTarget.id == SettingsList.SEARCH_BOUNDARY)
                {
                    distanceSettingCanvas.Visibility = Visibility.Collapsed;
                    FinishDistanceSetting();
                }
                else if (currentSettingTarget.id == SettingsList.ABOUT)
                {
                    aboutCanvas.Visibility = Visibility.Collapsed;
                }

                // to another UI
                ShowMainSetting();
                currentSettingTarget = null;

                return true;
            }

            // not handled
            return false;
        }

        /// <summary>
        /// Syncs each row's currentValue and display string with stored config before the main list
        /// is drawn.
        /// </summary>
        private void UpdateSettingsValues()
        {
            AppConfigManager config = AppConfigManager.sharedAppConfigManager;

            for (int j = 0; j < settingsItem.Count; j++)
            {
                SettingsItem item = settingsItem[j];

                switch (item.id)
                {
                    case SettingsList.INFORMATION_SOURCE:
                        // If the stored source matches no entry, the first entry is shown. If
                        // several match, the last match wins.
                        item.currentValue = 0;
                        for (int i = 0; i < item.selections.Length; i++)
                        {
                            if (AppConfigManager.sharedAppConfigManager.POISource == item.selections[i])
                            {
                                item.currentValue = i;
                            }
                        }
                        break;
                    case SettingsList.SEARCH_BOUNDARY:
                        // Also resets the pending distance to the stored range, discarding any
                        // value that was never committed.
                        distanceMeter = AppConfigManager.sharedAppConfigManager.MaxRange;
                        item.selections[0] = AppConfigManager.sharedAppConfigManager.getDistanceString(distanceMeter);
                        break;
                    case SettingsList.TEMPERATURE_UNIT:
                        if (AppConfigManager.sharedAppConfigManager.IsWeatherTemperatureCelsius)
                            item.currentValue = 1;
                        else
                            item.currentValue = 0;
                        break;
                    case SettingsList.DISTANCE_UNIT:
                        if (AppConfigManager.sharedAppConfigManager.DisplayDistanceInMiles)
                            item.currentValue = 0;
                        else
                            item.currentValue = 1;
                        break;
                    case SettingsList.FACEBOOK_ID:
                        // An empty user name keeps the default prompt text in selections.
                        if (String.IsNullOrEmpty(config.FaceBookUsername))
                        {
                        }
                        else
                        {
                            item.selections[0] = config.FaceBookUsername;
                        }
                        break;
                    case SettingsList.TWITTER_ID:
                        if (String.IsNullOrEmpty(config.TwitterUsername))
                        {
                        }
                        else
                        {
                            item.selections[0] = config.TwitterUsername;
                        }
                        break;
                    case SettingsList.ABOUT:
                        break;
                    case SettingsList.REPORT_BUG:
                        break;
                    default:
                        Debug.WriteLine("Unknown setting item : " + item.id);
                        break;
                }
            }
        }

        /// <summary>
        /// The order of the Add calls is the display order. The update row is listed first, and
        /// only when an update is available.
        /// </summary>
        public void LoadDefaultSettingsItems()
        {
            if (App.isUpdateAvailable == true)
            {
                settingsItem.Add(new SettingsItem
                {
                    id = SettingsList.UPDATE_NOW,
                    title = App_Strings.STR_POPUPLIST_DM_UPDATENOW_COMMON_NORMAL
                });
            }

            SettingsItem poiSoureSettinsItem = new SettingsItem
            {
                id = SettingsList.INFORMATION_SOURCE,
                title = App_Strings.STR_CONTENTS_CAMERA_INFORMSRC_ATT_NORMAL
            };

            List<String> settingValues = new List<String>();

            // Each source is offered only if its bit is set in the device's supported source mask.
            // A fixed order makes the first supported source index 0, which is the fallback used
            // by UpdateSettingsValues.
            if ((App.deviceConfiguration.supportedPoiSource & (int)POISource.SOURCE_CITYVOX) != 0)
                settingValues.Add("CityVox");     // this should be default

            if ((App.deviceConfiguration.supportedPoiSource & (int)POISource.SOURCE_BING) != 0)
                settingValues.Add("Bing");         // next choice

            if ((App.deviceConfiguration.supportedPoiSource & (int)POISource.SOURCE_GOOGLE) != 0)
                settingValues.Add("Google");         // next choice

            poiSoureSettinsItem.selections = settingValues.ToArray();  // (정책)

            settingsItem.Add(poiSoureSettinsItem);    
            settingsItem.Add(new SettingsItem
            {
                id = SettingsList.DISTANCE_UNIT,
                title = App_Strings.STR_SETTING_DISTANCEUNIT,
                selections = new string[] { "Mile", App_Strings.STR_CONTENTS_CAMERA_METER_ATT_NORMAL }
            });

            // The single entry is replaced with the formatted MaxRange by UpdateSettingsValues
            // before each showing.
            settingsItem.Add(new SettingsItem
            {
                id = SettingsList.SEARCH_BOUNDARY,
                title = App_Strings.STR_CONTENTS_CAMERA_SEARCH_ATT_NORMAL,
                selections = new string[] { "3 miles" }
            });

            settingsItem.Add(new SettingsItem
            {
                id = SettingsList.TEMPERATURE_UNIT,
                title = App_Strings.STR_CONTENTS_CAMERA_SKYVIEWTEMP_ATT_NORMAL,
                selections = new string[] { "Fahrenheit", "Celsius" }
            });


            // Shows the prompt text until a user name is stored, at which point
            // UpdateSettingsValues replaces it.
            settingsItem.Add(new SettingsItem
            {
                id = SettingsList.TWITTER_ID,
                title = "Twitter",
                selections = new string[] { App_Strings.STR_SHARE_SETUPID }
            });

            settingsItem.Add(new SettingsItem
            {
                id = SettingsList.ABOUT,
                title = App_Strings.STR_CONTENTS_CAMERA_ABOUTSS_ATT_NORMAL
            });

            settingsItem.Add(new SettingsItem
            {
                id = SettingsList.REPORT_BUG,
                title = App_Strings.STR_CONTENTS_CAMERA_REPORTBUGS_ATT_NORMAL
            });
            
        }

        /// <summary>
        /// Tells the owner the panel has finished closing. Sender and args are passed as null.
        /// </summary>
        private void closeAnimation_Completed(object sender, EventArgs e)
        {
            if (SettingsControlClosed != null)
                this.SettingsControlClosed(null, null);
        }

        /// <summary>
        /// Only the two landscape orientations play an open animation. LandscapeLeft uses the
        /// resource storyboard and LandscapeRight uses the named one.
        /// </summary>
        public void StartOpenAnimation()
        {
            if (mainPage.Orientation == PageOrientation.LandscapeLeft)
            {
                Storyboard openAnimation = (Storyboard)Resources["OpenAnimation"];
                openAnimation.Begin();
            }
            else if (mainPage.Orientation == PageOrientation.LandscapeRight)
            {
                OpenLeftAnimation.Begin();
            }
        }

        public void StartCloseAnimation()
        {
            if (mainPage.Orientation == PageOrientation.LandscapeLeft)
            {
                Storyboard closeAnimation = (Storyboard)Resources["CloseAnimation"];

                // Removing the handler before adding it keeps exactly one subscription, even
                // across repeated closes.
                closeAnimation.Completed -= closeAnimation_Completed;
                closeAnimation.Completed += closeAnimation_Completed;

                closeAnimation.Begin();
            }
            else if (mainPage.Orientation == PageOrientation.LandscapeRight)
            {
                CloseLeftAnimation.Completed -= closeAnimation_Completed;
                CloseLeftAnimation.Completed += closeAnimation_Completed;

                CloseLeftAnimation.Begin();
            }

            // The distance is committed whatever the orientation, even when no close animation
            // runs.
            AppConfigManager.sharedAppConfigManager.MaxRange = distanceMeter;

        }

        /// <summary>
        /// Opens the introduction page in the browser, with the current culture name passed as the
        /// lang query value.
        /// </summary>
        private void introLink_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask wbt = new WebBrowserTask();
            wbt.URL = String.Format("http://www.product-site.example/wp7/?lang={0}", MainPage.currentCulture.Name);
            Debug.WriteLine("Showing ScanSearch introduction page : " + wbt.URL);

            wbt.Show();
        }
    }
}
