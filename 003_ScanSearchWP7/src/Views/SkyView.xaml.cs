/*
 * Weather panel that shows the current conditions and up to four forecast days. Setting
 * weatherInfo, or any AppConfigChanged event from the shared AppConfigManager, calls
 * UpdateWeather, which posts the rendering to the UI dispatcher. Until a WeatherInfo with both a
 * city name and a condition arrives, a loading or no-data message is shown instead of the weather
 * grid. Temperatures follow the app's Celsius setting. Tapping the panel opens a mobile Bing
 * weather search for the city in the browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ScanSearchWP7.DataModel;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Ink;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Device.Location;
using Microsoft.Phone.Shell;
using ScanSearchWP7.Resources;
using Microsoft.Phone.Tasks;
using ScanSearchWP7.Network;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Views
{
    public partial class SkyView : UserControl
    {
        AppConfigManager _appConfig;

        public SkyView()
        {
            InitializeComponent();
            _appConfig = AppConfigManager.sharedAppConfigManager;
            // Re-renders on configuration changes so the temperature unit follows the current
            // setting.
            _appConfig.AppConfigChanged += new EventHandler(SkyView_AppConfigChanged);
            // The grid stays hidden until UpdateWeather has complete data to show.
            weatherGrid.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        void SkyView_AppConfigChanged(object sender, EventArgs e)
        {
            this.UpdateWeather();
        }
            

        WeatherInfo _weatherInfo;
        public WeatherInfo weatherInfo
        {
            get { return _weatherInfo; }
            set
            {
                _weatherInfo = value;
                UpdateWeather();
            }
        }

        public void UpdateWeather()
        {
            // BeginInvoke queues the work on the UI thread, so the setter can be used from a
            // non-UI thread. The lambda reads _weatherInfo when it runs, so the value assigned
            // last before then is what gets shown.
            Dispatcher.BeginInvoke(() =>
            {
                // Incomplete data means a null WeatherInfo or an empty city or condition. In that
                // case IsDataNotAvailable picks the no-data message over the loading message, and
                // both branches hide the grid and clear the attribution text.
                if (_weatherInfo == null || String.IsNullOrEmpty(_weatherInfo.CityName) || String.IsNullOrEmpty(_weatherInfo.Condition))
                {
                    // If Sky is not alreay updated, just show the message.
                    if (_weatherInfo != null && _weatherInfo.IsDataNotAvailable)
                    {
                        loadingMessage.Text = Strings.STR_POPUPMESSAGE_NO_WEATHER_DATA;
                        weatherAttribution.Text = "";
                    }
                    else
                    {
                        loadingMessage.Text = Strings.STR_CONTENTS_CAMERA_LOADING_ATT_NORMAL;
                        weatherAttribution.Text = "";
                    }
                    loadingMessage.Visibility = System.Windows.Visibility.Visible;
                    weatherGrid.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }

                weatherGrid.Visibility = System.Windows.Visibility.Visible;
                loadingMessage.Visibility = System.Windows.Visibility.Collapsed;

                // populate display info
                // current weather
                currentImage.Source = IconManager.GetWeatherIcon(_weatherInfo.WeatherStatus);

                if (!_appConfig.IsWeatherTemperatureCelsius)
                {
                    // The custom format "0°F" rounds to a whole number and appends the literal
                    // suffix, so 71.6 shows as "72°F".
                    currentTemperatureTextBlock.Text = _weatherInfo.TemperatureF.ToString("0°F");
                }
                else
                {
                    currentTemperatureTextBlock.Text = _weatherInfo.TemperatureC.ToString("0°C");
                }

                cityNameTextBlock.Text = _weatherInfo.CityName;
                if (_weatherInfo.Condition == null)
                {
                    skyConditionTextBlock.Text = "";
                }
                else
                {
                    skyConditionTextBlock.Text = _weatherInfo.Condition;
                }

                // When the attribution is empty, the block keeps the text and visibility it
                // already had.
                if (!String.IsNullOrEmpty(_weatherInfo.Attribution))
                {
                    weatherAttribution.Visibility = System.Windows.Visibility.Visible;
                    weatherAttribution.Text = _weatherInfo.Attribution;
                }

                // xaml control for forecast info
                Image[] imageControls = { forecast1Image, forecast2Image, forecast3Image, forecast4Image };
                TextBlock[] tempControls = { forecast1TemperatureTextBlock, forecast2TemperatureTextBlock, forecast3TemperatureTextBlock, forecast4TemperatureTextBlock };
                TextBlock[] dayControls = { forecast1DayTextBlock, forecast2DayTextBlock, forecast3DayTextBlock, forecast4DayTextBlock };

                // Fills the four slots in order and stops at four, so extra forecasts are ignored.
                // With fewer than four, the unused slots keep their previous content.
                int display_num = 0;
                if (_weatherInfo.Forecasts != null)
                {
                    foreach (WeatherForecast forecast in _weatherInfo.Forecasts)
                    {
                        imageControls[display_num].Source = IconManager.GetWeatherIcon(forecast.WeatherStatus);

                        if (!_appConfig.IsWeatherTemperatureCelsius)
                        {
                            tempControls[display_num].Text = forecast.GetTemperatureFString();
                        }
                        else
                        {
                            tempControls[display_num].Text = forecast.GetTemperatureCString();
                        }
                        dayControls[display_num].Text = forecast.DayOfWeek;
                        display_num++;
                        if (display_num >= 4)
                        {
                            break;
                        }
                    }
                }
            });
        }

        private void weatherInfo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WebBrowserTask task = new WebBrowserTask();
            // The city name is URL-encoded and a null name becomes an empty string, so the query
            // always carries a dl value.
            task.URL = string.Format("http://m.bing.com/search/search.aspx?Q=weather&d=&dl={0}&pq=weather&a=results&MID=1", HttpUtility.UrlEncode(_weatherInfo.CityName ?? ""));
            Debug.WriteLine("Go to weather detail web page : "+task.URL);
            task.Show();
            return;
        }
    }
}
