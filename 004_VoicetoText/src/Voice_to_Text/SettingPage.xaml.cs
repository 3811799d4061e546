/*
 * Settings page that reads stored values through VtT_IsolateSpace_Mgr when it loads, shows the
 * saved Twitter account name and sets the end-point-detection toggle from the stored value. Each
 * change of the toggle writes "ON" or "OFF" straight back to the same "LGE_SETTING" key, so there
 * is no separate save step. The Twitter button navigates to the sign-in page, and the layout root
 * is shown on load and collapsed when the back key is pressed.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using Voice_to_Text.Resources;
using Voice_to_Text;
using System.Windows.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Navigation;

namespace Voice_to_Text
{
    public partial class VtT_Setting_Page : PhoneApplicationPage
    {

        String _strSetting_EPD = string.Empty;
        String _strSetting_Ori = string.Empty;
        String _TW_username = string.Empty;

        /// <summary>
        /// Created in the constructor, so it already exists when the Loaded handler reads settings.
        /// </summary>
        VtT_IsolateSpace_Mgr _spaceMgr;

        public VtT_Setting_Page()
        {
            // Must come first, since the named elements filled in just below exist only after this
            // call.
            InitializeComponent();

            init_MainPageStrings();
            _spaceMgr = new VtT_IsolateSpace_Mgr();
        }


        private void VtT_Setting_Page_Loaded(object sender, RoutedEventArgs e)
        {

            _TW_username = _spaceMgr.VtT_Isolate_Load("LGE_SETTING", "Twitter_ID");
            // An empty result means no account has been stored; the fallback text is only shown,
            // never saved.
            if (_TW_username.Equals(""))
            {
                _TW_username = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NOACCOUNT_ATT_NORMAL;
            }
            Twitter_Acc.Text = _TW_username;

            _strSetting_EPD = _spaceMgr.VtT_Isolate_Load("LGE_SETTING", "Setting_EndPointDetection");
            _strSetting_Ori = _spaceMgr.VtT_Isolate_Load("LGE_SETTING", "Setting_Orientation");


            // A missing value (empty string) counts as "ON", so automatic end detection is on by
            // default.
            if( _strSetting_EPD.Equals("ON") || _strSetting_EPD.Equals("") )
            {
                VtT_Setting_EndType.IsChecked = true;
            }
            else
            {
                VtT_Setting_EndType.IsChecked = false;
            }

            VtT_Setting_LayoutRoot.Visibility = System.Windows.Visibility.Visible;
        }



        private void VtT_Setting_Page_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void VtT_Setting_Page_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            VtT_Setting_LayoutRoot.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void VtT_Setting_EndType_Checked(object sender, RoutedEventArgs e)
        {
            _spaceMgr.VtT_Isolate_Save("LGE_SETTING", "Setting_EndPointDetection", "ON");
        }

        private void VtT_Setting_EndType_Unchecked(object sender, RoutedEventArgs e)
        {
            _spaceMgr.VtT_Isolate_Save("LGE_SETTING", "Setting_EndPointDetection", "OFF");
        }

        private void VtT_Setting_TW_Btn_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The target page gets the network name, the calling page and a placeholder value as
            // query-string parameters.
            String URL = "/VtT_SNS_SignIn_Page.xaml?SNS_Name=Twitter&Where=Setting&Value=NoVal";
            NavigationService.Navigate(new Uri(URL, UriKind.Relative));
        }
 


        #region stringtable settings

        /// <summary>
        /// Sets the page titles, the account label and the toggle header from the localized
        /// resource strings.
        /// </summary>
        private void init_MainPageStrings()
        {

            ApplicationTitle.Text = Voice_to_Text.Resources.Strings.STR_TITLETEXT_UTILITY_VOICETOTEXT_ATT_NORMAL;
            PageTitle.Text = Voice_to_Text.Resources.Strings.STR_COM_MENU_SETTINGS;
            textBlock1.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_SNACCOUNT_ATT_NORMAL;

            VtT_Setting_EndType.Header = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_AUTO_ATT_NORMAL;
        }

        #endregion


    }
}
