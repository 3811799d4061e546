/*
 * Main page of a voice-to-text app. It gates first use behind a licence overlay, then loads saved
 * memos and a cached Twitter timeline, and refreshes that timeline in the background when stored
 * credentials are marked as valid. The Twitter, SMS, e-mail and memo buttons each set _strType and
 * open a recording popup driven by a Nuance dictation command. Recognition results, errors and
 * end-of-speech arrive through static events that are subscribed on Loaded and removed on
 * Unloaded. A result sends its text and _strType to the result page. Input is blocked through
 * _boolAllEnable while a timeline fetch is running.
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
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using System.Windows.Resources;
using Microsoft.Phone.Notification;

using System.Threading;
using ObneTra;

using com.nuance.nmsp.client.sdk;
using com.nuance.nmsp.client.sdk.oem;
using com.nuance.nmsp.client.sdk.components.general;
using com.nuance.nmsp.client.sdk.components.resource.@internal;
using com.nuance.nmsp.client.sdk.components.resource;

using com.nuance.nmsp.client.sdk.components.audio;


using com.nuance.nmsp.client.sdk.oem.threading;

using com.nuance.nmsp.client.sdk.components.general.oem;

using com.nuance.nmsp.client.util.dictationresult;
using nuance;


namespace Voice_to_Text
{
    public partial class MainPage : PhoneApplicationPage, INuanceCommandResult
    {
        // strings
        private string _eula = Voice_to_Text.Resources.Strings.STR_GUIDETEXT_UTILITY_EULA1_ATT_NORMAL;
        /// <summary>
        /// The five licence text blocks are filled from these resource strings in the constructor,
        /// one string per block.
        /// </summary>
        private string _eula2 = Voice_to_Text.Resources.Strings.STR_GUIDETEXT_UTILITY_EULA2_ATT_NORMAL;
        private string _eula3 = Voice_to_Text.Resources.Strings.STR_GUIDETEXT_UTILITY_EULA3_ATT_NORMAL;
        private string _eula4 = Voice_to_Text.Resources.Strings.STR_GUIDETEXT_UTILITY_EULA4_ATT_NORMAL;
        private string _eula5 = Voice_to_Text.Resources.Strings.STR_GUIDETEXT_UTILITY_EULA5_ATT_NORMAL;
        /// <summary>
        /// Welcome text joins the two resource strings with a blank line between them. It is saved
        /// as the first memo on first boot.
        /// </summary>
        private string _welcome = Voice_to_Text.Resources.Strings.STR_INFORMATION_UTILITY_ABOUTVOICE_ATT_MLINE + "\n\n" + Voice_to_Text.Resources.Strings.STR_INFORMATION_UTILITY_WHATS_ATT_MLINE;
        
        // In MainPage, show and manage Memos in VMMemo List
        private static List<VMemo> _MainVMemo;

        /// <summary>
        /// Being static, this flag keeps its value for the whole process, so the saved timeline is
        /// read from storage only on the first page load and not when the page is recreated.
        /// </summary>
        private static int _TWcatching = 0;                 // For catching TW List in First.

        // save boolean
        private INuanceCommand nuance_command;
        /// <summary>
        /// Static copy of nuance_command so that VtT_Nuance_deactivate can shut the command down
        /// without a page instance.
        /// </summary>
        private static INuanceCommand nuance_command_static;
        /// <summary>
        /// Static so that other pages can read the latest result through Nuance_dictationResult
        /// after this page navigates away.
        /// </summary>
        private static DictationResult nuance_dictationResult;
        private static Sentence nuance_sentence = null;
        private bool _boolMainAggre_Cancel = false;          // For canceling procession.
        /// <summary>
        /// True once the licence has been accepted, either stored earlier or just now. Loaded and
        /// Unloaded only subscribe to events and clean up when it is set.
        /// </summary>
        private bool _boolEULA;
        /// <summary>
        /// Gate for nearly every input handler. It is false while a timeline fetch is in progress
        /// and becomes true again when VtT_RegAcc_TWGetList_Result runs. It also starts out false
        /// until the load thread sets it.
        /// </summary>
        private bool _boolAllEnable;
        /// <summary>
        /// Position of the selected memo in _MainVMemo. It is -1 when nothing is selected.
        /// </summary>
        private int _nMemoIndex = -1;
        /// <summary>
        /// Taken from the stored end-point detection setting, where any value other than "OFF"
        /// means true. It selects the taller popup layout and turns on automatic end-of-speech
        /// detection in the Nuance command.
        /// </summary>
        private bool _boolMainEndPointDetection;
        
        // TW
        private string[][] _strlistTW;
        /// <summary>
        /// Storage directory for the timeline columns. _strlistTW[0..5] are saved there as ID,
        /// Name, Photo, Feed, Date and NickName.
        /// </summary>
        private string _TWListDirectory = "TWLISTDIR";
        
        /// <summary>
        /// Target of the next dictation, one of "TWITTER", "REPLYTWITTER", "SMS", "EMAIL" or
        /// "MEMO". It is sent unchanged to the result page as VtT_Type.
        /// </summary>
        private string _strType = string.Empty;

        private string _strTW_ID = string.Empty;
        private string _strTW_Pass = string.Empty;
        /// <summary>
        /// Session values are read from storage along with the credentials and passed to every
        /// timeline fetch.
        /// </summary>
        private string _sessionTWKey = string.Empty;
        private string _sessionTWID = string.Empty;
        private string _userTWID = string.Empty;
        private string _userTWName = string.Empty;
        /// <summary>
        /// Row index of the last tapped timeline entry. It is used as the second index into every
        /// column of _strlistTW.
        /// </summary>
        private int _listLoc = -1;

        // Timer for TB Refresh Menu PopUp
        private DispatcherTimer _TB_RefreshMenuPopUpTimer;

        /// <summary>
        /// Exposes the last dictation result. It is set in VtT_Nuance_CommandResult before the UI
        /// is updated.
        /// </summary>
        public static DictationResult Nuance_dictationResult
        {
            get { return nuance_dictationResult; }
        }

        /// <summary>
        /// The first sentence of the last non-null result, taken with sentenceAt(0).
        /// </summary>
        public static Sentence Nuance_sentence
        {
            get { return nuance_sentence; }
        }

        /// <summary>
        /// Builds the page and decides whether the licence overlay is needed. Event subscriptions
        /// and data loading are left to VtT_Load_MainPage_Thread_Fun, which Loaded starts only
        /// after acceptance.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // Localised texts are assigned right after InitializeComponent, because the named
            // controls do not exist before that call.
            init_MainPageStrings();

            // The check reports back through NotLGDevice. A false result shows a message and quits
            // the app.
            ObneTra.CheckIfLGDevice.StartChecking(LayoutRoot, NotLGDevice);

            VtT_IsolateSpace_Mgr _IsoObj = new VtT_IsolateSpace_Mgr();

            VtT_EULA_Content_TextBlock.Text = _eula;
            VtT_EULA_Content_TextBlock2.Text = _eula2;
            VtT_EULA_Content_TextBlock3.Text = _eula3;
            VtT_EULA_Content_TextBlock4.Text = _eula4;
            VtT_EULA_Content_TextBlock5.Text = _eula5;

            // An empty stored value means the licence was never accepted. In that case the overlay
            // is shown and _boolEULA stays false, so Loaded does not start loading.
            if (_IsoObj.VtT_Isolate_Load("LGE_SETTING", "Setting_EULA").Equals(""))
            {
                VtT_EULA_BG.Visibility = Visibility.Visible;
                _boolEULA = false;
            }
            else
            {
                _boolEULA = true;
            }

            DataContext = App.ViewModel;
            
            // Timer used to detect a long press on the timeline title. ManipulationStarted starts
            // it, and if one second passes before ManipulationCompleted stops it, the tick opens
            // the refresh menu.
            _TB_RefreshMenuPopUpTimer = new DispatcherTimer();
            _TB_RefreshMenuPopUpTimer.Tick += VtT_Main_TB_RefreshMenuPopUp_Timer_Tick;
            _TB_RefreshMenuPopUpTimer.Interval = new TimeSpan(0, 0, 1);
            // The timer stays stopped until a touch on the title starts it.
            _TB_RefreshMenuPopUpTimer.Stop();
        }

        // EULA button - Agree
        private void VtT_EULA_Agree_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Accepting stores "yes", so that later constructions skip the overlay. The load
            // thread is started here directly because Loaded has already run while _boolEULA was
            // false.
            VtT_IsolateSpace_Mgr _IsoObj = new VtT_IsolateSpace_Mgr();

            _IsoObj.VtT_Isolate_Save("LGE_SETTING", "Setting_EULA", "yes");
            _boolEULA = true;

            Thread MainThread = new Thread(VtT_Load_MainPage_Thread_Fun);
            MainThread.Start();
            
            VtT_EULA_BG.Visibility = Visibility.Collapsed;
        }
        // EULA button - Don't Agree
        private void VtT_EULA_DisAgree_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Declining quits the app, so the licence can never stay unanswered with the page in
            // use.
            App.Quit();
        }



        /// <summary>
        /// Callback for the device check. It is marshalled to the UI thread because a message box
        /// and App.Quit must run there.
        /// </summary>
        private void NotLGDevice(bool result)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (!result)
                {
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_SORRY_ATT_NORMAL);
                    App.Quit();
                }
            });
        }
        
        /// <summary>
        /// Removes the handlers from the static Nuance and timeline events and shuts the command
        /// down. Each Loaded adds them again, so without this step returning to the page would
        /// attach every handler twice and keep the old command alive.
        /// </summary>
        private void MainPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_boolEULA)
            {
                NuanceOneShotCommand.Nuance_CommandResult -= VtT_Nuance_CommandResult;
                NuanceResolveDictationCommand.Nuance_CommandResult -= VtT_Nuance_CommandResult;
                NuanceCommand.Nuance_CommandResultShow -= VtT_Nuance_ErrCommandResult;
                NuanceCommand.Nuance_EndOfSpeech -= VtT_Nuance_EndOfSpeech;
                VtT_SNS_AggreMgr.VtT_SNS_AggreTWMgrGetListResultShow -= VtT_RegAcc_TWGetList_Result;

                VtT_Nuance_cleanup();
            }
        }
        /// <summary>
        /// Clears the lost-connection flag, so a timeline fetch started from this load is not
        /// discarded because of an earlier connection error.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            _boolMainAggre_Cancel = false;
            if (_boolEULA)
            {
                Thread MainThread = new Thread(VtT_Load_MainPage_Thread_Fun);
                MainThread.Start();
            }
            LayoutRoot.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The thread only posts work to the Dispatcher, so all of the setup below runs on the UI
        /// thread. It creates a new dictation command, subscribes the handlers, creates the welcome
        /// memo on first boot, shows cached and stored data, starts a timeline fetch when needed
        /// and sets up the popup layout.
        /// </summary>
        private void VtT_Load_MainPage_Thread_Fun()
        {
            Dispatcher.BeginInvoke(() =>
            {
                // A new command is created on every load, matching the shutdown in
                // MainPage_Unloaded.
                nuance_command = new NuanceResolveDictationCommand(this);
                nuance_command_static = nuance_command;
                NuanceOneShotCommand.Nuance_CommandResult += VtT_Nuance_CommandResult;
                NuanceResolveDictationCommand.Nuance_CommandResult += VtT_Nuance_CommandResult;
                NuanceCommand.Nuance_CommandResultShow += VtT_Nuance_ErrCommandResult;
                NuanceCommand.Nuance_EndOfSpeech += VtT_Nuance_EndOfSpeech;
                VtT_SNS_AggreMgr.VtT_SNS_AggreTWMgrGetListResultShow += VtT_RegAcc_TWGetList_Result;

                VtT_IsolateSpace_Mgr _IsoObj = new VtT_IsolateSpace_Mgr();
                VtT_SNS_AggreMgr VtT_SNS_AggreMgrObj = new VtT_SNS_AggreMgr();
                VtT_Memo_Mgr VtT_Memo_MgrObj = new VtT_Memo_Mgr();

                String _strEndPointDetection = "";
                // Any exception thrown inside this block is caught and discarded. The steps after
                // the failing one are then skipped, and the page keeps whatever visibility and
                // flags it had already set.
                try
                {
                    String _strFirstBoot = "";
                    String _strWelcomeName = "";

                    _strFirstBoot = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "Setting_FirstBoot");
                    _strWelcomeName = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "Setting_WelcomeName");
                    // The welcome memo is written only when both keys are empty. Storing its file
                    // name afterwards keeps it from being recreated on later boots.
                    if (_strFirstBoot.Equals("") && _strWelcomeName.Equals(""))
                    {
                        _strWelcomeName = VtT_Memo_MgrObj.VtT_Memo_Save(_welcome, "", -1).sFileName;
                        _IsoObj.VtT_Isolate_Save("LGE_SETTING", "Setting_FirstBoot", "no");
                        _IsoObj.VtT_Isolate_Save("LGE_SETTING", "Setting_WelcomeName", _strWelcomeName);
                    }

                    if (_TWcatching == 0)
                    {
                        _strlistTW = _IsoObj.VtT_Isolate_TWArrLoad();
                        _TWcatching = 1;
                        // The stored list is handed to the view model only when its ID column is
                        // present. Setting IsTWDataLoaded to false afterwards makes the credential
                        // check below still fetch a fresh timeline while the cached one is on
                        // screen.
                        if (_strlistTW[0] != null)
                        {
                            App.ViewModel.Twitter_LoadData(_strlistTW);
                            App.ViewModel.IsTWDataLoaded = false;
                        }
                    }

                    // _MainVMemo is kept in the same order as the memo list box, so a selected
                    // index can be used on it directly in ListBox_SelectionChanged.
                    _MainVMemo = App.ViewModel.Memo_LoadData();
                    if (App.ViewModel.IsMemoDataLoaded)
                    {
                        Memo_NoResult_TextBox.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Memo_NoResult_TextBox.Visibility = Visibility.Visible;
                    }

                    // Stored credentials are used only if the last sign-in was recorded as
                    // "Success". Otherwise they are emptied (after a sign-out too) and the
                    // set-up-account button is shown.
                    _strTW_ID = _strTW_Pass = string.Empty;
                    if (_IsoObj.VtT_Isolate_Load("LGE_SETTING", "Twitter_SuccFail").Equals("Success"))
                    {
                        _strTW_ID = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "Twitter_ID");
                        _strTW_Pass = _IsoObj.VtT_Isolate_LoadProtected("LGE_SETTING", "Twitter_Pass");
                        _sessionTWKey = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "TWSession_Key");
                        _sessionTWID = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "TWSession_ID");
                        _userTWID = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "TWUser_ID");
                        _userTWName = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "TWUser_Name");
                    }

                    // Both the ID and the password must be non-empty for the account to count as
                    // set up. Otherwise the set-up button replaces the share button and the
                    // timeline is hidden.
                    if (!_strTW_ID.Equals("") && !_strTW_Pass.Equals(""))
                    {
                        VtT_Main_Twitter_Share_Btn.Visibility = Visibility.Visible;
                        VtT_Main_Twitter_NoAccount_Btn.Visibility = Visibility.Collapsed ;
                        
                        Twitter_ListBox.Visibility = Visibility.Visible;

                        // A fetch starts only when the view model has no fresh data. It disables
                        // input until VtT_RegAcc_TWGetList_Result re-enables it.
                        if (!App.ViewModel.IsTWDataLoaded)
                        {
                            MainWP7Progress.IsIndeterminate = true;
                            MainWP7Progress.Visibility = Visibility.Visible;
                            _boolAllEnable = false;
                            _boolMainAggre_Cancel = false;
                            VtT_SNS_AggreMgrObj.GALRALIO_VtT_SNS_GetList(_strTW_ID, _strTW_Pass, 1, 1, _sessionTWKey, _sessionTWID);	//Twitter
                        }
                    }
                    else
                    {
                        VtT_Main_Twitter_Share_Btn.Visibility = Visibility.Collapsed;
                        VtT_Main_Twitter_NoAccount_Btn.Visibility = Visibility.Visible;
                        Twitter_ListBox.Visibility = Visibility.Collapsed;

                        _boolAllEnable = true;
                    }


                    _strEndPointDetection = _IsoObj.VtT_Isolate_Load("LGE_SETTING", "Setting_EndPointDetection");
                    // Only the exact value "OFF" selects the short layout. With detection on, the
                    // popup is 60 pixels taller (240 instead of 180), and every button's top
                    // margin moves down by the same 60 (160 instead of 100) to make room for the
                    // auto-guide text.
                    if (_strEndPointDetection.Equals("OFF"))
                    {
                        _boolMainEndPointDetection = false;
                        VtT_PopUp.Height = 180;
                        VtT_PopUp_Done_Btn.Margin = new Thickness(14, 100, 0, 0);
                        VtT_PopUp_Cancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                        VtT_PopUp_Speak_Btn.Margin = new Thickness(14, 100, 0, 0);
                        VtT_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                        VtT_PopUp_SignIn_Btn.Margin = new Thickness(14, 100, 0, 0);
                        VtT_PopUp_SignInCancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                    }
                    else
                    {
                        _boolMainEndPointDetection = true;
                        VtT_PopUp.Height = 240;
                        VtT_PopUp_Done_Btn.Margin = new Thickness(14, 160, 0, 0);
                        VtT_PopUp_Cancel_Btn.Margin = new Thickness(240, 160, 0, 0);
                        VtT_PopUp_Speak_Btn.Margin = new Thickness(14, 160, 0, 0);
                        VtT_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 160, 0, 0);
                        VtT_PopUp_SignIn_Btn.Margin = new Thickness(14, 160, 0, 0);
                        VtT_PopUp_SignInCancel_Btn.Margin = new Thickness(240, 160, 0, 0);
                    }
                }
                catch (System.Exception)
                {
                }
            });
        }

        /// <summary>
        /// Handles the single refresh item in the long-press menu. The menu is closed first. A
        /// fetch starts only when credentials are loaded, otherwise the menu just closes.
        /// </summary>
        private void VtT_Main_TB_Refresh_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_boolAllEnable)
            {
                _TB_RefreshMenuPopUpTimer.Stop();
                VtT_TB_RefreshMenuPopUp_StoryBoard.Stop();
                VtT_MenuPopUp_Canvas_BG.Visibility = Visibility.Collapsed;
                VtT_Main_TB_Refresh.Visibility = Visibility.Collapsed;
                if (!_strTW_ID.Equals("") && !_strTW_Pass.Equals(""))
                {
                    MainWP7Progress.IsIndeterminate = true;
                    MainWP7Progress.Visibility = Visibility.Visible;
                    _boolAllEnable = false;
                    _boolMainAggre_Cancel = false;
                    VtT_SNS_AggreMgr VtT_SNS_AggreMgrObj = new VtT_SNS_AggreMgr();
                    VtT_SNS_AggreMgrObj.GALRALIO_VtT_SNS_GetList(_strTW_ID, _strTW_Pass, 1, 1, _sessionTWKey, _sessionTWID);	//Twitter
                }
                // Resetting the selection lets the same item be chosen again next time, because
                // SelectionChanged fires only when the selection changes.
                VtT_Main_TB_Refresh.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Runs once a press on the title has lasted one second. The timer is stopped so that the
        /// menu opens only once per press.
        /// </summary>
        private void VtT_Main_TB_RefreshMenuPopUp_Timer_Tick(object sender, EventArgs args)
        {
            if (_boolAllEnable)
            {
                _TB_RefreshMenuPopUpTimer.Stop();
                VtT_MenuPopUp_Canvas_BG.Visibility = Visibility.Visible;
                VtT_Main_TB_Refresh.Visibility = Visibility.Visible;
                VtT_TB_RefreshMenuPopUp_StoryBoard.Begin();
            }
        }
        private void VtT_Main_TB_MenuPopUp_Timer_Tick(object sender, EventArgs args)
        {
            return;
        }
        /// <summary>
        /// Tapping outside the menu closes it and stops any pending timer or animation.
        /// </summary>
        private void VtT_MenuPopUp_Canvas_BG_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _TB_RefreshMenuPopUpTimer.Stop();
            VtT_TB_RefreshMenuPopUp_StoryBoard.Stop();
            VtT_MenuPopUp_Canvas_BG.Visibility = Visibility.Collapsed;
            VtT_Main_TB_Refresh.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Long presses are only tracked while input is enabled.
        /// </summary>
        private void Main_TB_Title_TextBox_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if (_boolAllEnable)
                _TB_RefreshMenuPopUpTimer.Start();
        }

        private void Main_TB_Title_TextBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (_boolAllEnable)
                _TB_RefreshMenuPopUpTimer.Stop();
        }

        /// <summary>
        /// Removes the memo at _nMemoIndex on the UI thread and reloads the list, so _MainVMemo
        /// matches the stored memos again. It relies on _nMemoIndex being a valid index into
        /// _MainVMemo.
        /// </summary>
        private void VtT_Load_MainPage_MemoDelThread_Fun()
        {
            Dispatcher.BeginInvoke(() =>
            {
                VtT_Memo_Mgr VtT_Memo_MgrObj = new VtT_Memo_Mgr();

                VtT_Memo_MgrObj.VtT_Memo_Remove(_MainVMemo.ElementAt(_nMemoIndex).sFileName);
                _MainVMemo = App.ViewModel.Memo_LoadData();
            });
        }

        /// <summary>
        /// Opens the comment page for the tapped timeline row. For row 2, for example, it reads
        /// _strlistTW[0][2] through _strlistTW[5][2].
        /// </summary>
        private void Twitter_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_boolAllEnable)
            {
                // A reset to -1 also raises SelectionChanged, and that case is ignored here.
                if (Twitter_ListBox.SelectedIndex < 0)
                    return;

                _listLoc = Twitter_ListBox.SelectedIndex;
                // Picture, NickName, RealName and Cmt are escaped so that their text cannot break
                // the query string. CmtID and Time are added as they are.
                string cmd = "/VtT_TwitterCommentPage.xaml?" +
                             "CmtID=" + _strlistTW[0][_listLoc] +
                             "&Picture=" + Uri.EscapeDataString(_strlistTW[2][_listLoc]) +
                             "&NickName=" + Uri.EscapeDataString(_strlistTW[5][_listLoc]) +
                             "&RealName=" + Uri.EscapeDataString(_strlistTW[1][_listLoc]) +
                             "&Cmt=" + Uri.EscapeDataString(_strlistTW[3][_listLoc]) +
                             "&Time=" + _strlistTW[4][_listLoc];

                NavigationService.Navigate(new Uri(cmd, UriKind.Relative));
                Twitter_ListBox.SelectedIndex = -1;
            }
        }

        // Twitter Reply
        private void VtT_Main_Twitter_Reply_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only sets the target type and does not start recording.
            _strType = "REPLYTWITTER";
        }

        // Twitter
        private void VtT_Main_TW_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without stored credentials, the popup is turned into a sign-in prompt and recording
            // does not start.
            if (_boolAllEnable)
            {
                _strType = "TWITTER";
                if (_strTW_ID.Equals("") || _strTW_Pass.Equals(""))
                {
                    // VtT_Hide_PopUp first collapses every popup button, so afterwards only the
                    // sign-in pair is visible.
                    VtT_Hide_PopUp();
                    VtT_PopUp.Height = 240;
                    VtT_PopUp_SignIn_Btn.Visibility = Visibility.Visible;
                    VtT_PopUp_SignInCancel_Btn.Visibility = Visibility.Visible;
                    VtT_PopUp_TextBox.FontSize = 25;
                    VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YOURACCOUNT_ATT_NORMAL;
                    VtT_Grid_BG.Visibility = Visibility.Visible;
                    VtT_PopUp.Visibility = Visibility.Visible;
                    VtT_PopUp_StoryBoard.Begin();
                }
                else
                {
                    VtT_Start_Recording();
                }
            }
        }
        // SMS
        private void VtT_Main_SMS_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_boolAllEnable)
            {
                _strType = "SMS";
                VtT_Start_Recording();
            }
        }
        // EMAIL
        private void VtT_Main_EMail_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // There is no _boolAllEnable check here, so _strType is updated even while input is
            // blocked. VtT_Start_Recording still does nothing in that state.
            _strType = "EMAIL";
            VtT_Start_Recording();
        }
        // MEMO
        private void VtT_Main_Memo_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_boolAllEnable)
            {
                _strType = "MEMO";
                VtT_Start_Recording();
            }
        }
        // SETTINGS
        private void VtT_Main_Setting_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_boolAllEnable)
            {
                NavigationService.Navigate(new Uri("/VtT_Setting_Page.xaml", UriKind.Relative));
            }
        }


        #region Social Network
        

        /// <summary>
        /// Does the same as VtT_Main_TW_Btn_MouseLeftButtonUp: a sign-in prompt without
        /// credentials, recording with them.
        /// </summary>
        private void VtT_Main_Twitter_Share_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_boolAllEnable)
            {
                _strType = "TWITTER";
                if (_strTW_ID.Equals("") || _strTW_Pass.Equals(""))
                {
                    VtT_Hide_PopUp();
                    VtT_PopUp.Height = 240;
                    VtT_PopUp_SignIn_Btn.Visibility = Visibility.Visible;
                    VtT_PopUp_SignInCancel_Btn.Visibility = Visibility.Visible;
                    VtT_PopUp_TextBox.FontSize = 25;
                    VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YOURACCOUNT_ATT_NORMAL;
                    VtT_Grid_BG.Visibility = Visibility.Visible;
                    VtT_PopUp.Visibility = Visibility.Visible;
                    VtT_PopUp_StoryBoard.Begin();
                }
                else
                {
                    VtT_Start_Recording();
                }
            }
        }
        #endregion

        private void VtT_Main_Memo_Share_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_boolAllEnable)
            {
                _strType = "MEMO";
                VtT_Start_Recording();
            }
        }
        #region "Voice Recognition" code

        // Done (popup)
        private void VtT_PopUp_Done_Btn_Click(object sender, RoutedEventArgs e)
        {
            // VtT_End_Recording hides the progress bar. It is shown again right after, so the
            // order of these steps leaves it visible while the result is processed.
            VtT_End_Recording();
            MainWP7Progress.IsIndeterminate = true;
            MainWP7Progress.Visibility = Visibility.Visible;
            VtT_PopUp.Height = 180;
            VtT_PopUp_TextBox.FontSize = 30;
            VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_PROCESSING_ISLAM_NORMAL;
            VtT_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            // With Done hidden, Cancel is moved to the left edge and the popup shrinks to the
            // 180-pixel height.
            VtT_PopUp_Cancel_Btn.Margin = new Thickness(16, 100, 0, 0);
            VtT_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            App._soundProcessinst.Play();
        }
        // Cancel (popup)
        private void VtT_PopUp_Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_Cancel_Recording();
            VtT_Hide_PopUp();
        }
        // Speak (popup)
        private void VtT_PopUp_Speak_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Retry after a recognition error: the error buttons are swapped back to Done and
            // Cancel before recording starts again.
            VtT_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_Done_Btn.Visibility = Visibility.Visible;
            VtT_PopUp_Cancel_Btn.Visibility = Visibility.Visible;
            VtT_Start_Recording();
         }
        // Cancel (popup error state)
        private void VtT_PopUp_ErrCancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_Cancel_Recording();
            VtT_Hide_PopUp();
        }
        // Sign In (popup)
        private void VtT_PopUp_SignIn_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The sign-in page is only opened for the Twitter type. In every case the popup and
            // its sign-in buttons are closed.
            if (_strType.Equals("TWITTER"))
            {
                string cmd = "/VtT_SNS_SignIn_Page.xaml?" +
                             "SNS_Name=Twitter" +
                             "&Where=Main" +
                             "&Value=NoVal";
                NavigationService.Navigate(new Uri(cmd, UriKind.Relative));
            }
            VtT_PopUp.Visibility = Visibility.Collapsed;
            VtT_Grid_BG.Visibility = Visibility.Collapsed;
            VtT_PopUp_SignIn_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_SignInCancel_Btn.Visibility = Visibility.Collapsed;
        }
        // Sign In Cancel (popup)
        private void VtT_PopUp_SignInCancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_Hide_PopUp();
        }
        // Hardware back button
        private void MainPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the popup is open, Back cancels the recording and closes the popup instead of
            // leaving the page.
            if (VtT_PopUp.Visibility == System.Windows.Visibility.Visible)
            {
                e.Cancel = true;
                VtT_Cancel_Recording();
                VtT_Hide_PopUp();
            }
        }

        // If Recognition is finished, Hide PopUp
        private void VtT_Hide_PopUp()
        {
            // Collapses the popup, its backdrop and all of its buttons. Callers that show the
            // popup again must turn on the buttons they need themselves.
            VtT_PopUp.Visibility = Visibility.Collapsed;
            VtT_Grid_BG.Visibility = Visibility.Collapsed;
            VtT_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_SignIn_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_SignInCancel_Btn.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region "Authentication" Code
        /// <summary>
        /// Handles the result of a timeline fetch, raised through a static event. Its work is
        /// posted to the UI thread. "success" stores and shows the list, "cancel" is silent, and
        /// any other value shows an error message. Input is re-enabled in every case.
        /// </summary>
        private void VtT_RegAcc_TWGetList_Result(string strResult, string[][] strTW)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // _boolMainAggre_Cancel is set when recognition reports a lost connection and
                // cleared when a new fetch starts. A timeline result arriving while it is set is
                // dropped, but input is still re-enabled so the page does not stay locked.
                if (_boolMainAggre_Cancel)
                {
                    _boolAllEnable = true;
                    return;
                }
                MainWP7Progress.IsIndeterminate = false;
                MainWP7Progress.Visibility = Visibility.Collapsed;

                if (strResult.Equals("success"))
                {
                    // The new list replaces _strlistTW before the two threads start, because both
                    // read the field when their posted work runs.
                    _strlistTW = strTW;

                    Thread TWThread = new Thread(VtT_Save_TWList_Thread_Fun);
                    TWThread.Start();
                    // Clear and add timeline widget for main view
                    Thread MainPageTWGetListThread = new Thread(MainPageTWGetListThread_Fun);
                    MainPageTWGetListThread.Start();

                    VtT_Main_Twitter_Share_Btn.Visibility = Visibility.Visible;
                    VtT_Main_Twitter_NoAccount_Btn.Visibility = Visibility.Collapsed;
                    Twitter_ListBox.Visibility = Visibility.Visible;
                }
                else if(!strResult.Equals("cancel"))
                {
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_CANTGET_ATT_NORMAL + " " + Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_WERE_ATT_NORMAL);
                }
                _boolAllEnable = true;
            });
        }
        /// <summary>
        /// Posts to the UI thread a save of the six timeline columns, each under its own name in
        /// _TWListDirectory.
        /// </summary>
        private void VtT_Save_TWList_Thread_Fun()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                VtT_IsolateSpace_Mgr _IsoObj = new VtT_IsolateSpace_Mgr();
                _IsoObj.VtT_Isolate_ArrSave(_TWListDirectory, "ID", _strlistTW[0]);
                _IsoObj.VtT_Isolate_ArrSave(_TWListDirectory, "Name", _strlistTW[1]);
                _IsoObj.VtT_Isolate_ArrSave(_TWListDirectory, "Photo", _strlistTW[2]);
                _IsoObj.VtT_Isolate_ArrSave(_TWListDirectory, "Feed", _strlistTW[3]);
                _IsoObj.VtT_Isolate_ArrSave(_TWListDirectory, "Date", _strlistTW[4]);
                _IsoObj.VtT_Isolate_ArrSave(_TWListDirectory, "NickName", _strlistTW[5]);
            });
        }
        /// <summary>
        /// Posts to the UI thread the reload of the timeline view model from _strlistTW.
        /// </summary>
        private void MainPageTWGetListThread_Fun()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
            App.ViewModel.Twitter_LoadData(_strlistTW);
        });
        }
        #endregion

        #region "Voice Recognition" Code
        /// <summary>
        /// Starts a dictation and shows the listening popup. Nothing happens while input is
        /// blocked. The end-point setting and the app culture, used for both language arguments,
        /// are passed to the command before recording starts.
        /// </summary>
        private void VtT_Start_Recording()
        {
            if (_boolAllEnable)
            {
                // Clears the lost-connection flag, so a connection error from an earlier recording
                // does not cause later timeline results to be dropped.
                _boolMainAggre_Cancel = false;
                nuance_command.Nuance_enableEndpointDictation(_boolMainEndPointDetection);
                nuance_command.Nuance_selectLanguage(App._curCulture, App._curCulture);
                nuance_command.Nuance_startRecording();
                // Uses the same two layouts as the load thread: 240-pixel popup with buttons at
                // 160, or 180-pixel popup with buttons at 100.
                if (_boolMainEndPointDetection)
                {
                    VtT_PopUp.Height = 240;
                    VtT_PopUp_Done_Btn.Margin = new Thickness(14, 160, 0, 0);
                    VtT_PopUp_Cancel_Btn.Margin = new Thickness(240, 160, 0, 0);
                    VtT_PopUp_Speak_Btn.Margin = new Thickness(14, 160, 0, 0);
                    VtT_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 160, 0, 0);
                    VtT_PopUp_SignIn_Btn.Margin = new Thickness(14, 160, 0, 0);
                    VtT_PopUp_SignInCancel_Btn.Margin = new Thickness(240, 160, 0, 0);
                }
                else
                {
                    VtT_PopUp.Height = 180;
                    VtT_PopUp_Done_Btn.Margin = new Thickness(14, 100, 0, 0);
                    VtT_PopUp_Cancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                    VtT_PopUp_Speak_Btn.Margin = new Thickness(14, 100, 0, 0);
                    VtT_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                    VtT_PopUp_SignIn_Btn.Margin = new Thickness(14, 100, 0, 0);
                    VtT_PopUp_SignInCancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                }
                VtT_PopUp_TextBox.FontSize = 30;
                VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
                VtT_PopUp.Visibility = Visibility.Visible;
                VtT_Grid_BG.Visibility = Visibility.Visible;
                VtT_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
                VtT_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
                VtT_PopUp_StoryBoard.Begin();
                if (_boolMainEndPointDetection)
                    VtT_PopUp_AutoGuideTextBox.Visibility = Visibility.Visible;
                else
                    VtT_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
                VtT_PopUp_Done_Btn.Visibility = Visibility.Visible;
                VtT_PopUp_Cancel_Btn.Visibility = Visibility.Visible;
                App._soundListeninst.Play();
            }
        }
        /// <summary>
        /// Stops recording on the command. The result or error comes back later through
        /// VtT_Nuance_CommandResult or VtT_Nuance_ErrCommandResult.
        /// </summary>
        private void VtT_End_Recording()
        {
            App._soundDoneinst.Play();
            MainWP7Progress.IsIndeterminate = false;
            MainWP7Progress.Visibility = Visibility.Collapsed;
            nuance_command.Nuance_stopRecording();
        }
        /// <summary>
        /// Stops the processing sound, then tells the command to ignore its result and cancels it.
        /// The null check covers calls made before the load thread has created a command.
        /// </summary>
        private void VtT_Cancel_Recording()
        {
            App._soundProcessinst.Stop();
            App._soundCancelinst.Play();
            if (nuance_command != null)
            {
                nuance_command.Nuance_IgnoreResult(true);
                nuance_command.Nuance_cancelCommand();
            }
            MainWP7Progress.IsIndeterminate = false;
            MainWP7Progress.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Raised when the command detects the end of speech. It switches the popup to the same
        /// processing state as the Done button, with Cancel moved to a left margin of 14.
        /// </summary>
        private void VtT_Nuance_EndOfSpeech()
        {
            MainWP7Progress.IsIndeterminate = true;
            MainWP7Progress.Visibility = Visibility.Visible;
            VtT_PopUp.Height = 180;
            VtT_PopUp_TextBox.FontSize = 30;
            VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_PROCESSING_ISLAM_NORMAL;
            VtT_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_PopUp_Cancel_Btn.Margin = new Thickness(14, 100, 0, 0);
            VtT_PopUp_Cancel_Btn.Visibility = Visibility.Visible;
            App._soundProcessinst.Play();
        }
        /// <summary>
        /// Shuts down this page's command. It is called from Unloaded.
        /// </summary>
        private void VtT_Nuance_cleanup()
        {
            if (nuance_command != null)
            {
                nuance_command.Nuance_shutdown();
            }
        }
        /// <summary>
        /// Static counterpart of VtT_Nuance_cleanup. It shuts down the command last stored in
        /// nuance_command_static.
        /// </summary>
        public static void VtT_Nuance_deactivate()
        {
            if (nuance_command_static != null)
            {
                nuance_command_static.Nuance_shutdown();
            }
        }

        /// <summary>
        /// The result is stored in the static field before the posted UI work runs, so that work
        /// and Nuance_dictationResult see the same value. A non-null result closes the popup and
        /// navigates to the result page with the escaped result text and _strType.
        /// </summary>
        void VtT_Nuance_CommandResult(DictationResult dictationResult)
        {
            nuance_dictationResult = dictationResult;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    App._soundProcessinst.Stop();
                    MainWP7Progress.IsIndeterminate = false;
                    MainWP7Progress.Visibility = Visibility.Collapsed;

                    if (nuance_dictationResult != null)
                    {
                        nuance_sentence = nuance_dictationResult.sentenceAt(0);

                        VtT_Hide_PopUp();

                        string cmd = "/VtT_RecogResult_Page.xaml?" +
                                     "VtT_Result=" + Uri.EscapeDataString(nuance_dictationResult.ToString()) +
                                     "&VtT_Type=" + _strType;

                        NavigationService.Navigate(new Uri(cmd, UriKind.Relative));
                    }
                    else
                    {

                        // A null result shuts the command down and creates a fresh one, so the
                        // next recording starts from a new command object.
                        nuance_command.Nuance_shutdown();
                        nuance_command = new NuanceResolveDictationCommand(this);
                    }
                });
        }


        /// <summary>
        /// Maps the exact error strings from the command to popup states. The retry pair (Speak and
        /// ErrCancel) is shown first, then each branch either adjusts it or closes the whole popup
        /// with a message.
        /// </summary>
        void VtT_Nuance_ErrCommandResult(string strError)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                App._soundProcessinst.Stop();
                MainWP7Progress.IsIndeterminate = false;
                MainWP7Progress.Visibility = Visibility.Collapsed;
                VtT_PopUp_Speak_Btn.Visibility = Visibility.Visible;
                VtT_PopUp_ErrCancel_Btn.Visibility = Visibility.Visible;

                VtT_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
                VtT_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
                VtT_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;



                if (strError.CompareTo("Connection Failed!") == 0)
                {
                    // This setting makes a timeline fetch that is still pending be discarded when
                    // its result arrives.
                    _boolMainAggre_Cancel = true;
                    VtT_Cancel_Recording();
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NOCONNECTION_ATT_NORMAL + "\n" + Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YOU_ATT_NORMAL);
                    VtT_Hide_PopUp();
                }
                else if (strError.CompareTo("No speech detected. Please try again.") == 0)
                {
                    VtT_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;

                    // The popup grows to 210 pixels and the retry buttons move to a top margin of
                    // 140 to fit the longer "did not hear" text.
                    VtT_PopUp.Height = 210;
                    VtT_PopUp_Speak_Btn.Margin = new Thickness(16, 140, 0, 0);
                    VtT_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 140, 0, 0);
                    VtT_PopUp_TextBox.FontSize = 25;
                    VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_DIDNOT_ATT_NORMAL;
                }
                else if (strError.CompareTo("Interpretation failed for the command") == 0)
                {
                    VtT_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;
                    VtT_PopUp.Height = 180;
                    VtT_PopUp_Speak_Btn.Margin = new Thickness(14, 100, 0, 0);
                    VtT_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100, 0, 0);
                    VtT_PopUp_TextBox.FontSize = 25;
                    VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_SORRY1_ATT_NORMAL;
                }
                else if (strError.CompareTo("Timed out waiting for result") == 0)
                {
                    // Timeout and any error text not listed above both cancel the command and
                    // close the popup before the message box blocks.
                    VtT_Cancel_Recording();
                    VtT_Hide_PopUp();
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_IM_TIMEOUT_ATT_NORMAL + " " + Voice_to_Text.Resources.Strings.STR_POP_MULTIMEDIA_TRY_LATER);
                }
                else
                {
                    VtT_Cancel_Recording();
                    VtT_Hide_PopUp();
                    MessageBox.Show(Voice_to_Text.Resources.Strings.TOKEN_MENU_MEMORYSTATUS_TEMP +
                        " " + Voice_to_Text.Resources.Strings.JAVA_MA_VND_MSG_ERROR +
                        " " + Voice_to_Text.Resources.Strings.STR_POP_MULTIMEDIA_TRY_LATER);
                }
            });
        }


        // Memo List
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Opens the result page for the tapped memo, sending its escaped text and its file
            // name. _nMemoIndex is kept for VtT_Load_MainPage_MemoDelThread_Fun.
            if (_boolAllEnable)
            {
                _nMemoIndex = VtT_Memo_ListBox.SelectedIndex;
                if (_nMemoIndex < 0)
                    return;

                NavigationService.Navigate(
                    new Uri(
                        "/VtT_RecogResult_Page.xaml?" +
                        "VtT_MemoValue=" + Uri.EscapeDataString(_MainVMemo[_nMemoIndex].sVRText) +
                        "&VtT_MemoFileName=" + _MainVMemo[_nMemoIndex].sFileName
                    , UriKind.Relative));
                // Resetting the selection lets the same memo be opened again.
                VtT_Memo_ListBox.SelectedIndex = -1;
            }
        }
        #endregion


        /// <summary>
        /// Opens the sign-in page with the same query that the popup's sign-in button builds.
        /// </summary>
        private void VtT_Main_Twitter_NoAccount_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new Uri("/VtT_SNS_SignIn_Page.xaml?" + "SNS_Name=Twitter&Where=Main&Value=NoVal", 
                UriKind.Relative));
        }

        
        /// <summary>
        /// Assigns localised texts to the page controls. The popup text and button contents set
        /// here are later replaced by the recording and error handlers as the popup changes state.
        /// </summary>
        private void init_MainPageStrings()
        {
            Main_JustPosting_Title_TextBox.Text = Voice_to_Text.Resources.Strings.STR_GUIDETEXT_UTILITY_JUSTSPEAK_ATT_NORMAL;
            tbMemo.Text = Voice_to_Text.Resources.Strings.RES_STR_MEMO_MEMO;
            tbMessaging.Text = Voice_to_Text.Resources.Strings.RES_STR_ROOTMENU_SMS;
            tbSettings.Text = Voice_to_Text.Resources.Strings.STR_COM_MENU_SETTINGS;
            tbSetUpAccount.Text = Voice_to_Text.Resources.Strings.STR_TITLETEXT_UTILITY_SETUP_ATT_NORMAL;
            Main_Memo_Title_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_MEMOS_ATT_NORMAL;
            VtT_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
            VtT_PopUp_AutoGuideTextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_AFTERFINISHING_ATT_NORMAL;
            VtT_PopUp_Done_Btn.Content = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            VtT_PopUp_Cancel_Btn.Content = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
            VtT_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            VtT_PopUp_ErrCancel_Btn.Content = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
            VtT_PopUp_SignIn_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_CAMERA_SIGNIN_ATT_NORMAL;
            VtT_PopUp_SignInCancel_Btn.Content = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
            tbRefresh.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_REFRESH_ATT_SHORT;
            tbNewMemo.Text = Voice_to_Text.Resources.Strings.LGE_RES_STR_CALL_M_NEW_MEMO;
            tbWhatHappen.Text = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_WHATSHAPPENING_ATT_NORMAL;
            Memo_NoResult_TextBox.Text = Voice_to_Text.Resources.Strings.STR_FIELD_PIM_NOMEMOS;
            VtT_EULA_Agree_Btn.Content = Voice_to_Text.Resources.Strings.android_005622;
            VtT_EULA_DisAgree_Btn.Content = Voice_to_Text.Resources.Strings.android_006037;
        }
    }
}
