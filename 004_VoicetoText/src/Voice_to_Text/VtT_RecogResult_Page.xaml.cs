/*
 * Shows dictated or saved text in an editable box and sends it on by posting to Twitter through
 * the shared SNS aggregator, opening an SMS or e-mail compose task, or saving and deleting memos.
 * Loaded reads the query string to pick a mode in `_vtt_recog_type`, and that mode drives the app
 * bar, the back key and the Done button. Loaded also subscribes to static Nuance and aggregator
 * events, and Unloaded removes those subscriptions. A recording starts on a new dictation command,
 * and its result arrives through those events, is marshalled to the UI thread and is appended to
 * the text. Selecting text lists the recognizer's alternatives, and picking one rebuilds the text.
 * `_vtt_recog_OriVal` and `_boolSavedOrNot` decide whether leaving the page asks to save, and
 * `_boolRecogRes_Cancel` makes late post results be ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Phone.BackgroundTransfer;

using com.nuance.nmsp.client.util;
using com.nuance.nmsp.client.util.dictationresult;
using nuance;

namespace Voice_to_Text
{
    public partial class VtT_RecogResult_Page : PhoneApplicationPage, nuance.INuanceCommandResult
    {
        // 노앙스 command instance
        private nuance.INuanceCommand nuance_command;

        // 노앙스 인식 결과 instance
        private com.nuance.nmsp.client.util.dictationresult.DictationResult nuance_dictationResult;
        /// <summary>
        /// The sentence that the alternatives list and text edits act on. It is taken from the
        /// previous page on Loaded and is reset to sentence 0 of the dictation result whenever text
        /// is selected.
        /// </summary>
        private com.nuance.nmsp.client.util.dictationresult.Sentence nuance_sentence;
        /// <summary>
        /// Alternatives for the current text selection. The list box is filled from this, and a
        /// list index maps straight back to `getAlternativeAt` of the same index.
        /// </summary>
        private com.nuance.nmsp.client.util.dictationresult.Alternatives nuance_alternatives;
        /// <summary>
        /// True while the result text box has focus. The back key uses it to drop focus instead of
        /// leaving, and alternatives are only listed while it is set.
        /// </summary>
        private bool _RecognizedResult_Text_focus;
        
        // 음성인식 결과     
        ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();

        /// <summary>
        /// False means the back key must ask whether to save before leaving. The Twitter, SMS,
        /// e-mail and memo result modes clear it on Loaded, and a completed Done or the save prompt
        /// sets it again.
        /// </summary>
        private bool _boolSavedOrNot = true;
        /// <summary>
        /// Baseline text used to detect edits. Because the field is static, one value is shared by
        /// every instance of this page and outlives a single page instance. TextChanged enables
        /// Save only while the box differs from it.
        /// </summary>
        private static string _vtt_recog_OriVal = string.Empty;

        /// <summary>
        /// Mirrors the stored end-point-detection setting. It picks the popup layout and is passed
        /// to each new dictation command.
        /// </summary>
        private bool _boolRecogEndPointDetection;
        private string _vtt_recog_type = string.Empty;
        private string _vtt_recog_Memo_Type = string.Empty;
        private string _vtt_recog_Memo_FileName = string.Empty;
        /// <summary>
        /// The Twitter credentials and session values below are filled only when the stored Twitter
        /// sign-in state reads "Success". Otherwise they stay empty, and the Share panel then
        /// treats Twitter as not signed in.
        /// </summary>
        private string _strRecogTW_ID = string.Empty;
        private string _strRecogTW_Pass = string.Empty;
        private string _strRecogCmtID = string.Empty;
        private string _strRecogRealName = string.Empty;
        private string _sessionTWKey = string.Empty;
        private string _sessionTWID = string.Empty;
        private string _userTWID = string.Empty;
        private string _userTWName = string.Empty;
        private string _strprefix = string.Empty;
        /// <summary>
        /// Set just before navigating to the Twitter sign-in page from the Share panel. The load
        /// thread checks it to rebuild the memo app bar and to post. Posting clears it so that the
        /// post is not sent a second time.
        /// </summary>
        private bool _boolTWShareSignIn;
        /// <summary>
        /// When true, post results and the cancelled recording's aftermath are ignored. It is set
        /// by the back key during posting and by a connection failure, and it is reset when
        /// recording or Done starts.
        /// </summary>
        private bool _boolRecogRes_Cancel;

        private VtT_Memo_Mgr _memoMgr = new VtT_Memo_Mgr();
        ApplicationBarIconButton AppBtn_Mic;
        ApplicationBarIconButton AppBtn_Done;
        ApplicationBarIconButton AppBtn_Share;
        ApplicationBarIconButton AppBtn_Delete;
        ApplicationBarMenuItem AppItem_Save;
        /// <summary>
        /// Created on the UI thread by the load thread's queued work, so it exists only after that
        /// work has run. The back key and the posting helpers call it without checking for null.
        /// </summary>
        VtT_SNS_AggreMgr _sns_aggre_mgr;
        // 생성자
        public VtT_RecogResult_Page()
        {
            // The strings are applied right after `InitializeComponent`, because the named popup
            // controls exist only after that call.
            InitializeComponent();

            // Widget 텍스트 리소스 언어별루 (ko-KR, en-US, fr-FR, it-IT, ru-RU, zh-CN)선언.
            init_MainPageStrings();
            //ApplicationBar
            this.ApplicationBar = new ApplicationBar();
            AppBtn_Mic = new ApplicationBarIconButton(new Uri("/Images/appbar.mic.rest.png", UriKind.Relative));
            AppBtn_Mic.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;
            AppBtn_Done = new ApplicationBarIconButton(new Uri("/Images/appbar.check.rest.png", UriKind.Relative));
            AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_COMMANDBUTTON_UTILITY_DONE_COMMON_;

            AppBtn_Share = new ApplicationBarIconButton(new Uri("/Images/appbar.share.rest.png", UriKind.Relative));
            AppBtn_Share.Text = Voice_to_Text.Resources.Strings.STR_VSC_SOFTMENU_SHARE;
            AppBtn_Delete = new ApplicationBarIconButton(new Uri("/Images/appbar.delete.rest.png", UriKind.Relative));
            AppBtn_Delete.Text = Voice_to_Text.Resources.Strings.STR_COM_SOFT_DELETE;
            AppItem_Save = new ApplicationBarMenuItem(Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_SAVE_ATT_SHORT);
            
            // The bar starts with only the Save menu item. Loaded clears it and adds the buttons
            // that the chosen mode needs.
            ApplicationBar.MenuItems.Add(AppItem_Save);

            // The buttons were just created, so these removals find nothing. Together with the
            // additions below they leave each click with exactly one handler.
            AppBtn_Mic.Click -= new EventHandler(VtT_RecogResult_AppBarReRecording);
            AppBtn_Done.Click -= new EventHandler(VtT_RecogResult_AppBarDone);
            AppBtn_Delete.Click -= new EventHandler(VtT_RecogResult_AppBarDelete);
            AppBtn_Share.Click -= new EventHandler(VtT_RecogResult_AppBarShare);
            AppItem_Save.Click -= new EventHandler(VtT_RecogResult_AppItemSave);

            AppBtn_Mic.Click += new EventHandler(VtT_RecogResult_AppBarReRecording);
            AppBtn_Done.Click += new EventHandler(VtT_RecogResult_AppBarDone);
            AppBtn_Delete.Click += new EventHandler(VtT_RecogResult_AppBarDelete);
            AppBtn_Share.Click += new EventHandler(VtT_RecogResult_AppBarShare);
            AppItem_Save.Click += new EventHandler(VtT_RecogResult_AppItemSave);

            // 가로/세로 화면 지원 
            this.SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
        }



        /// <summary>
        /// Shuts down the current dictation command and detaches from the static events. A static
        /// event keeps a reference to this page, so without these removals a page that has left
        /// would still get results.
        /// </summary>
        private void VtT_RecogResult_Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // For Nuance Stop canceling APIs 
            VtT_RecogRes_Nuance_cleanup();

            // 노앙스 Cancel 후 인식 결과
            NuanceOneShotCommand.Nuance_CommandResult -= VtT_RecogRes_Nuance_CommandResult;
            // Both command classes raise results through the same handler, so both subscriptions
            // must be removed to match the two made in Loaded.
            NuanceResolveDictationCommand.Nuance_CommandResult -= VtT_RecogRes_Nuance_CommandResult;

            // 노앙스 Error
            NuanceCommand.Nuance_CommandResultShow -= VtT_RecogRes_Nuance_ErrCommandResult;

            // 노앙스 EndOfSpeech
            NuanceCommand.Nuance_EndOfSpeech -= VtT_RecogRes_Nuance_EndOfSpeech;

            // Post results stop reaching this page once it is unloaded.
            VtT_SNS_AggreMgr.VtT_SNS_AggreMgrPostCmtResultShow -= VtT_RegAcc_Post_Result;
        }

        private void VtT_RecogResult_Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears any cancel left from a previous visit, so that new post results are handled.
            _boolRecogRes_Cancel = false;
            
            // 인식된 리스트 아이템 초기화 
            this.VtT_Recog_Update_ListBox.ItemsSource = items;

            RecogResWP7Progress.IsIndeterminate = false;
            RecogResWP7Progress.Visibility = Visibility.Collapsed;
            // The page passes itself as the result sink. Start_Recording replaces this command, so
            // the field always holds the latest command.
            nuance_command = new nuance.NuanceResolveDictationCommand(this);

            // 노앙스 Cancel 후 인식 결과
            NuanceOneShotCommand.Nuance_CommandResult += VtT_RecogRes_Nuance_CommandResult;
            NuanceResolveDictationCommand.Nuance_CommandResult += VtT_RecogRes_Nuance_CommandResult;

            // 노앙스 Error
            NuanceCommand.Nuance_CommandResultShow += VtT_RecogRes_Nuance_ErrCommandResult;

            // 노앙스 EndOfSpeech
            NuanceCommand.Nuance_EndOfSpeech += VtT_RecogRes_Nuance_EndOfSpeech;
            VtT_SNS_AggreMgr.VtT_SNS_AggreMgrPostCmtResultShow += VtT_RegAcc_Post_Result;

            // The thread only queues its body onto the dispatcher, so settings loading runs on the
            // UI thread after this handler returns and after the query-string setup below.
            Thread thrVtT_Recog_Load = new Thread(new ThreadStart(VtT_Load_RecogResPage_Thread_Fun));
            thrVtT_Recog_Load.Start();

            // QueryString가 있는경우.
            try
            {
                // "VtT_Result" marks a fresh dictation result from another page. "VtT_MemoValue"
                // marks a memo opened for editing. With neither key, the current text and mode are
                // kept.
                if (NavigationContext.QueryString.ContainsKey("VtT_Result"))
                {
                    VtT_RecogResult_TextBox.Text = NavigationContext.QueryString["VtT_Result"];
                    _vtt_recog_type = NavigationContext.QueryString["VtT_Type"];

                    // The dictation objects come from the static fields of the page that recorded
                    // them, so alternatives and edits apply to the passed text. Other modes leave
                    // them null, which disables the alternatives list.
                    switch (_vtt_recog_type)
                    {
                        case "TWITTER":
                        case "SMS":
                        case "EMAIL":
                        case "MEMO":
                            nuance_dictationResult = MainPage.Nuance_dictationResult;
                            nuance_sentence = MainPage.Nuance_sentence;
                            break;
                        case "REPLYTWITTER":
                            nuance_dictationResult = VtT_TwitterCommentPage.Nuance_dictationResult;
                            nuance_sentence = VtT_TwitterCommentPage.Nuance_sentence;
                            break;
                        default:
                            break;
                    }

                    // The mode sets the title, the Done label and whether leaving asks to save.
                    // Twitter, SMS, e-mail and memo start unsaved. Reply and retweet start as
                    // saved, so leaving them does not ask to save.
                    if (_vtt_recog_type.Equals("TWITTER"))
                    {
                        // Title 설정 
                        VtT_RecogRes_Title_TextBlock.Text = "Twitter";
                        // Done 버튼 = "게시";
                        AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_POST_ATT_SHORT;

                        // 저장여부 설정  
                        _boolSavedOrNot = false;
                    }
                    else if (_vtt_recog_type.Equals("SMS"))
                    {
                        // 타이틀 바 설정
                        VtT_RecogRes_Title_TextBlock.Text = Voice_to_Text.Resources.Strings.RES_STR_ROOTMENU_SMS;
                        AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_NEXT_ATT_SHORT;

                        // 저장여부 설정 
                        _boolSavedOrNot = false;
                    }
                    else if (_vtt_recog_type.Equals("EMAIL"))
                    {
                        // 타이틀 바 설정
                        VtT_RecogRes_Title_TextBlock.Text = "E-mail";
                        AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_NEXT_ATT_SHORT;

                        // E-mail and memo set the view model's IsTWDataLoaded flag to true. A
                        // successful post clears it, and the back key sets it for SMS and e-mail.
                        App.ViewModel.IsTWDataLoaded = true;

                        // 저장여부 설정
                        _boolSavedOrNot = false;
                    }
                    else if (_vtt_recog_type.Equals("MEMO"))
                    {
                        // 타이틀 바 설정
                        VtT_RecogRes_Title_TextBlock.Text = Voice_to_Text.Resources.Strings.RES_STR_MEMO_MEMO;
                        AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_SAVE_ATT_SHORT;

                        App.ViewModel.IsTWDataLoaded = true;

                        // 저장여부 설정
                        _boolSavedOrNot = false;
                    }
                    else if (_vtt_recog_type.Equals("REPLYTWITTER"))
                    {
                        // 타이틀 바 설정.
                        VtT_RecogRes_Title_TextBlock.Text = "Twitter";
                        AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_POST_ATT_SHORT;

                        // A reply needs the comment ID and the user name. If either key is
                        // missing, KeyNotFoundException skips the rest of this block, including
                        // the app-bar setup.
                        _strRecogCmtID = NavigationContext.QueryString["VtT_CmtID"];
                        _strRecogRealName = NavigationContext.QueryString["VtT_User"];
                        // For example, a user name of "user" and the text "hello" give the prefix
                        // "@user " and the box text "@user hello".
                        _strprefix = "@" + _strRecogRealName + " ";
                        VtT_RecogResult_TextBox.Text = _strprefix + VtT_RecogResult_TextBox.Text;

                        // 저장여부 설정
                        _boolSavedOrNot = true;
                    }
                    else if (_vtt_recog_type.Equals("RETWITTER"))
                    {
                        // 타이틀 바 설정.
                        VtT_RecogRes_Title_TextBlock.Text = "Twitter";
                        AppBtn_Done.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_POST_ATT_SHORT;

                        // 저장여부 설정
                        _boolSavedOrNot = true;
                    }

                    // Result modes show only Mic and Done, and they get no menu item.
                    ApplicationBar.Buttons.Clear();
                    ApplicationBar.MenuItems.Clear();
                    ApplicationBar.Buttons.Add(AppBtn_Mic);
                    ApplicationBar.Buttons.Add(AppBtn_Done);

                    // The baseline is recorded after any reply prefix, so the prefix alone does
                    // not count as an edit.
                    _vtt_recog_OriVal = VtT_RecogResult_TextBox.Text;
                }
                else if (NavigationContext.QueryString.ContainsKey("VtT_MemoValue"))
                {
                    // Both values are trimmed. A memo whose stored text has surrounding spaces
                    // therefore loads without them.
                    _vtt_recog_OriVal = NavigationContext.QueryString["VtT_MemoValue"].Trim();
                    _vtt_recog_Memo_FileName = NavigationContext.QueryString["VtT_MemoFileName"].Trim();
                    _vtt_recog_type = "SavedMemo";

                    // The query string is cleared here as well as below. A later Loaded on this
                    // context then finds neither key and leaves the edited memo alone.
                    NavigationContext.QueryString.Clear();

                    VtT_RecogResult_TextBox.Text = _vtt_recog_OriVal;
                    VtT_RecogRes_Title_TextBlock.Text = Voice_to_Text.Resources.Strings.RES_STR_MEMO_MEMO;

                    // Memo mode offers Mic, Share and Delete, with Save in the menu. Save starts
                    // disabled and is enabled by TextChanged once the text differs from the
                    // baseline.
                    ApplicationBar.Buttons.Clear();
                    ApplicationBar.MenuItems.Clear();
                    ApplicationBar.Buttons.Add(AppBtn_Mic);
                    ApplicationBar.Buttons.Add(AppBtn_Share);
                    ApplicationBar.Buttons.Add(AppBtn_Delete);
                    ApplicationBar.MenuItems.Add(AppItem_Save);
                    AppItem_Save.IsEnabled = false;
                }

                // Reached only when no key lookup failed. After a KeyNotFoundException the query
                // string is left as it was.
                NavigationContext.QueryString.Clear();
            }
            catch (System.Collections.Generic.KeyNotFoundException) { }

            // Share 
            VtT_RecogRes_Share_Page.Visibility = Visibility.Collapsed;

            // Main Grid 보이게 처리. 
            RecogResLayoutRoot.Visibility = Visibility.Visible;
        }

        // 메모장과 같이 로딩이 많이 걸리는 처리 작업을 백그라운드에서 처리하도록 코드 변경.
        private void VtT_Load_RecogResPage_Thread_Fun()
        {
            // EPD(End Point Detection) Setting 가져오기. 
            // 가시성 처리. 
            Dispatcher.BeginInvoke(() =>
            {
                // EPD on gives a popup 240 high with its buttons at top margin 160. EPD off gives
                // 180 and 100. The extra 60 (240-180 = 160-100) holds the auto-guide text that
                // Start_Recording shows when EPD is on.
                VtT_IsolateSpace_Mgr IsolateMgr = new VtT_IsolateSpace_Mgr();

                string strRecogEndPointDetection;
                strRecogEndPointDetection = IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "Setting_EndPointDetection");
                if (strRecogEndPointDetection.Equals("OFF"))
                {
                    _boolRecogEndPointDetection = false;
                    VtT_RecogRes_PopUp.Height = 180.0;
                    VtT_RecogRes_PopUp_Done_Btn.Margin = new Thickness(14, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_Cancel_Btn.Margin = new Thickness(240, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_Speak_Btn.Margin = new Thickness(14, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100.0, 0.0, 0.0);
                }
                else
                {
                    _boolRecogEndPointDetection = true;
                    VtT_RecogRes_PopUp.Height = 240.0;
                    VtT_RecogRes_PopUp_Done_Btn.Margin = new Thickness(14, 160.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_Cancel_Btn.Margin = new Thickness(240, 160.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_Speak_Btn.Margin = new Thickness(14, 160.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 160.0, 0.0, 0.0);
                }

                // A new aggregator is created on every load. Posting and cancelling go through
                // this instance, but its result event is static and so is shared.
                _sns_aggre_mgr = new VtT_SNS_AggreMgr();

                // Credentials load only when the stored state is "Success". Any other value leaves
                // them empty, and the Twitter share tap then opens the sign-in page.
                if (IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "Twitter_SuccFail").Equals("Success"))
                {
                    _strRecogTW_ID = IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "Twitter_ID");
                    _strRecogTW_Pass = IsolateMgr.VtT_Isolate_LoadProtected("LGE_SETTING", "Twitter_Pass");
                    _sessionTWKey = IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "TWSession_Key");
                    _sessionTWID = IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "TWSession_ID");
                    _userTWID = IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "TWUser_ID");
                    _userTWName = IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "TWUser_Name");
                }

                // Runs when the sign-in flag set by the Twitter share tap is found. It restores
                // the memo app bar that the Share panel cleared, and it posts only if sign-in now
                // reads "Success".
                if (_boolTWShareSignIn)
                {
                    ApplicationBar.Buttons.Add(AppBtn_Mic);
                    ApplicationBar.Buttons.Add(AppBtn_Share);
                    ApplicationBar.Buttons.Add(AppBtn_Delete);
                    ApplicationBar.MenuItems.Add(AppItem_Save);
                    AppItem_Save.IsEnabled = false;
                    if (IsolateMgr.VtT_Isolate_Load("LGE_SETTING", "Twitter_SuccFail").Equals("Success"))
                    {
                        VtT_RecogRes_PostingToSNS();
                    }
                }
            });
        }

        #region  Send Result
        /// <summary>
        /// Handles the aggregator's post result. "success" returns to the previous page.
        /// "connectfail" shows the no-connection message, and any other value shows the
        /// cannot-access message. Both failure paths re-enable the buttons and stay on the page.
        /// </summary>
        private void VtT_RegAcc_Post_Result(string strResult)
        {
            // The result can come from another thread, so UI work is queued on the dispatcher.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // A cancel requested from the back key or after a connection failure makes the
                // page ignore a post result that arrives late.
                if (_boolRecogRes_Cancel)
                {
                    return;
                }
                if (strResult.Equals("success"))
                {
                    RecogResWP7Progress.IsIndeterminate = false;
                    RecogResWP7Progress.Visibility = Visibility.Collapsed;
                    PostingMsgPopUp.Text = Voice_to_Text.Resources.Strings.STR_INFORMATION_UTILITY_POSTED_ATT_SHORT;

                    // Only a successful post clears the view model's IsTWDataLoaded flag.
                    App.ViewModel.IsTWDataLoaded = false;

                    RecogResLayoutRoot.Visibility = Visibility.Collapsed;
                    AppBtn_Mic.IsEnabled = true;
                    AppBtn_Done.IsEnabled = true;
                    AppBtn_Delete.IsEnabled = true;
                    AppBtn_Share.IsEnabled = true;

                    VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
                    VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
                    VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
                    NavigationService.GoBack();
                }
                else
                {
                    RecogResWP7Progress.IsIndeterminate = false;
                    RecogResWP7Progress.Visibility = Visibility.Collapsed;
                    MessageBox.Show(strResult.Equals("connectfail") ? Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NOCONNECTION_ATT_NORMAL + "\n" + Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YOU_ATT_NORMAL : Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_CANTACCESS_ATT_NORMAL);

                    VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
                    VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
                    AppBtn_Mic.IsEnabled = true;
                    AppBtn_Done.IsEnabled = true;
                    AppBtn_Delete.IsEnabled = true;
                    AppBtn_Share.IsEnabled = true;
                }
            });
        }
        #endregion

        // BackKey Pressed. 
        private void VtT_RecogResult_Page_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The back-key checks run in a fixed order: the recording popup, then the posting
            // popup, then text focus, then the Share panel, then unsaved changes. Only the first
            // match applies, and every branch except the last cancels navigation.
            if (_vtt_recog_type.Equals("SMS") || _vtt_recog_type.Equals("EMAIL"))
            {
                App.ViewModel.IsTWDataLoaded = true;
            }

            if (VtT_RecogRes_PopUp.Visibility == Visibility.Visible)
            { // 말하기를 취소하는 경우에 대해서 물어본다. 
                e.Cancel = true;
                // The SNS cancel is sent even while recording, so a post that is still running is
                // stopped too.
                _sns_aggre_mgr.GALRALIO_VtT_SNS_Cancel();
                VtT_RecogRes_Cancel_Recording();
                VtT_RecogRes_Hide_PopUp();
            }
            else if (VtT_RecogRes_Text_Grid_PopUp.Visibility == Visibility.Visible)
            {// 보내기를 취소하는 경우에 대해서 물어본다
                e.Cancel = true;
                _sns_aggre_mgr.GALRALIO_VtT_SNS_Cancel();
                // The cancel flag makes the post result handler ignore a result that arrives after
                // this cancel.
                _boolRecogRes_Cancel = true;
                AppBtn_Mic.IsEnabled = true;
                AppBtn_Done.IsEnabled = true;
                AppBtn_Share.IsEnabled = true;
                AppBtn_Delete.IsEnabled = true;
                AppItem_Save.IsEnabled = true;

                RecogResWP7Progress.IsIndeterminate = false;
                RecogResWP7Progress.Visibility = Visibility.Collapsed;

                VtT_RecogRes_Hide_PopUp();
            }
            else if (_RecognizedResult_Text_focus)
            {
                e.Cancel = true;
                // Moving focus to the list takes it from the text box. LostFocus then clears the
                // focus flag, so the next back press goes on to the later checks.
                VtT_Recog_Update_ListBox.Focus();
            }
            else if (VtT_RecogRes_Share_Page.Visibility == Visibility.Visible)
            { // 보내기를 취소하는 경우에 대해서 물어본다  
                e.Cancel = true;
                // Restores the memo app bar that the Share tap cleared.
                ApplicationBar.Buttons.Add(AppBtn_Mic);
                ApplicationBar.Buttons.Add(AppBtn_Share);
                ApplicationBar.Buttons.Add(AppBtn_Delete);
                ApplicationBar.MenuItems.Add(AppItem_Save);
                AppItem_Save.IsEnabled = false;
                VtT_RecogRes_Share_Page.Visibility = Visibility.Collapsed;
            }
            else if (!VtT_RecogResult_TextBox.Text.Equals(_vtt_recog_OriVal) &&
                _vtt_recog_type.Equals("SavedMemo") || !_boolSavedOrNot)
            {
                e.Cancel = true;
                // Text that is only spaces counts as empty: "   " shows the no-value message and
                // the page stays open.
                if (VtT_RecogResult_TextBox.Text.Trim().Equals(""))
                {
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_NOVALUE_ATT_SHORT);
                }
                else
                {
                    // Marks the text as saved before the prompt, so only the prompt's Yes or No
                    // buttons decide what happens next.
                    _boolSavedOrNot = true;
                    // The prompt reuses the recording popup at its small height and hides the
                    // recording buttons in favour of Yes and No. The app bar is disabled until the
                    // user answers.
                    VtT_RecogRes_PopUp.Height = 180.0;
                    VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SAVETHIS_ATT_NORMAL;
                    VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Visible;
                    VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Visible;

                    VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
                    VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
                    VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
                    VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;

                    VtT_RecogRes_PopUp_BackKey_Ok_Btn.Visibility = Visibility.Visible;
                    VtT_RecogRes_PopUp_BackKey_Cancel_Btn.Visibility = Visibility.Visible;

                    AppBtn_Mic.IsEnabled = false;
                    AppBtn_Done.IsEnabled = false;
                    AppBtn_Share.IsEnabled = false;
                    AppBtn_Delete.IsEnabled = false;
                    AppItem_Save.IsEnabled = false;

                    VtT_RecogRes_PopUp.Visibility = Visibility.Visible;
                    VtT_RecogRes_PopUp_StoryBoard.Begin();
                }
            }
            else
                this.RecogResLayoutRoot.Visibility = Visibility.Collapsed;
        }

        // 
        private void VtT_RecogResult_AppBarReRecording(object sender, EventArgs e)
        {
            // Starts a new recording. Its result is appended to the current text, not put in place
            // of it.
            VtT_RecogRes_Start_Recording();
        }

        //  
        private void VtT_RecogResult_AppBarDone(object sender, EventArgs e)
        {
            // Twitter's limit is checked before anything is queued. For example, a text of 141
            // characters shows the limit message and stops here.
            if (_vtt_recog_type.Equals("TWITTER"))
            {
                // Up to 140 characters can be posted; a longer text shows the limit message. The
                // posting helpers repeat this check.
                if (this.VtT_RecogResult_TextBox.Text.Length > 140)
                {
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_TWITTER_ATT_NORMAL);
                    return;
                }
            }
            // Clears a previous cancel, so the post result for this Done is handled.
            _boolRecogRes_Cancel = false;

            PostingMsgPopUp.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_POSTINGMESSAGE_ATT_NORMAL;

            // The thread only queues the send onto the dispatcher, so the send runs on the UI
            // thread after this handler returns.
            Thread thrVtT_RecogResDone = new Thread(new ThreadStart(VtT_RecogResDone_Thread_Fun));
            thrVtT_RecogResDone.Start();
        }

        //  
        private void VtT_RecogResDone_Thread_Fun()
        {
            Dispatcher.BeginInvoke(() =>
            {
                // Moving focus to the list takes focus from the text box, so the back key no
                // longer treats the text as focused.
                VtT_Recog_Update_ListBox.Focus();

                // Only a completely empty box stops the send. Whitespace-only text is sent, unlike
                // the back key check, which trims.
                if (VtT_RecogResult_TextBox.Text.Equals(""))
                {
                    return;
                }
                else
                {
                    // Marking the text saved and moving the baseline means the back key will not
                    // ask to save after Done.
                    _boolSavedOrNot = true;
                    _vtt_recog_OriVal = VtT_RecogResult_TextBox.Text; // 저장을 했으니 같도록 처리해준다. 

                    // Reply and retweet go through RePostingToSNS, plain Twitter goes through
                    // PostingToSNS, and SMS and e-mail open a compose task with the text as body.
                    // Memo saves and returns.
                    if (_vtt_recog_type.Equals("TWITTER"))
                    {
                        VtT_RecogRes_PostingToSNS();
                    }
                    else if (_vtt_recog_type.Equals("REPLYTWITTER") || _vtt_recog_type.Equals("RETWITTER"))
                    {
                        VtT_RecogRes_RePostingToSNS();
                    }
                    else if (_vtt_recog_type.Equals("SMS"))
                    {
                        SmsComposeTask smsTask = new SmsComposeTask();
                        smsTask.Body = VtT_RecogResult_TextBox.Text;
                        smsTask.Show();
                    }
                    else if (_vtt_recog_type.Equals("EMAIL"))
                    {
                        EmailComposeTask eMailTask = new EmailComposeTask();
                        eMailTask.Body = VtT_RecogResult_TextBox.Text;
                        eMailTask.Show();
                    }
                    else if (_vtt_recog_type.Equals("MEMO"))
                    {
                        // The memo is saved with 0 as the third argument. The Save menu passes -2
                        // and the back-key save passes -3. The returned VMemo supplies the display
                        // text and date added to the view model list.
                        VMemo vmemo = _memoMgr.VtT_Memo_Save(VtT_RecogResult_TextBox.Text, _vtt_recog_Memo_FileName, 0);

                        App.ViewModel.Memo_AddData(vmemo.sVRDispText, vmemo.sDate);

                        NavigationService.GoBack();
                    }
                }
            });
        }

        //  
        private void VtT_RecogResult_AppBarDelete(object sender, EventArgs e)
        {
            // Removes the memo by the file name it was opened with and clears IsMemoDataLoaded, so
            // the list is reloaded, then returns.
            _memoMgr.VtT_Memo_Remove(_vtt_recog_Memo_FileName);
            App.ViewModel.IsMemoDataLoaded = false;

            NavigationService.GoBack();
        }

        // 
        private void VtT_RecogResult_AppItemSave(object sender, EventArgs e)
        {
            // An empty box shows the no-value message and saves nothing. Whitespace is not trimmed
            // here.
            if (VtT_RecogResult_TextBox.Text.Equals(""))
            {
                MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_NOVALUE_ATT_SHORT);
                return;
            }
            _memoMgr.VtT_Memo_Save(VtT_RecogResult_TextBox.Text, _vtt_recog_Memo_FileName, -2);
            NavigationService.GoBack();
        }

        // 
        private void VtT_RecogResult_AppBarShare(object sender, EventArgs e)
        {
            VtT_Recog_Update_ListBox.Focus();
            if (VtT_RecogResult_TextBox.Text.Equals(""))
            {
                MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_NOVALUE_ATT_SHORT);
                return;
            }
            // An empty Twitter ID means no stored account, so the panel shows the no-account text
            // in its place.
            if (_strRecogTW_ID.Equals(""))
            {
                VtT_SharePage_TW_Acc.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NOACCOUNT_ATT_NORMAL;
            }
            else
            {
                VtT_SharePage_TW_Acc.Text = _strRecogTW_ID;
            }

            // The app bar stays empty while the Share panel is open. The back key and each share
            // target add the memo buttons back.
            ApplicationBar.Buttons.Clear();
            ApplicationBar.MenuItems.Clear();

            VtT_RecogRes_Share_Page.Visibility = Visibility.Visible;

            // Edited text is saved to the memo before sharing, and the baseline is moved to it, so
            // the shared text matches what is stored.
            if (!_vtt_recog_OriVal.Equals(VtT_RecogResult_TextBox.Text)) // modified text
            {
                _vtt_recog_OriVal = VtT_RecogResult_TextBox.Text;
                _memoMgr.VtT_Memo_Save(VtT_RecogResult_TextBox.Text, _vtt_recog_Memo_FileName, -2);
            }
        }

        /// <summary>
        /// Also reached from the load thread after sign-in, so the 140-character check is repeated
        /// here.
        /// </summary>
        private void VtT_RecogRes_PostingToSNS()
        {
            if (this.VtT_RecogResult_TextBox.Text.Length > 140)
            {
                MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_TWITTER_ATT_NORMAL);
                return;
            }

            // Posts when the mode is Twitter or the sign-in flag is set. The retweet branch makes
            // the same call. Posting clears the flag, so a later load does not post again.
            if (_vtt_recog_type.Equals("TWITTER") || _boolTWShareSignIn)
            {
                _sns_aggre_mgr.GALRALIO_VtT_SNS_Posting(_strRecogTW_ID, _strRecogTW_Pass, _userTWID, 1, VtT_RecogResult_TextBox.Text, _sessionTWKey, _sessionTWID);
                _boolTWShareSignIn = false;
            }
            else if (_vtt_recog_type.Equals("RETWITTER"))
            {
                _sns_aggre_mgr.GALRALIO_VtT_SNS_Posting(_strRecogTW_ID, _strRecogTW_Pass, _userTWID, 1, VtT_RecogResult_TextBox.Text, _sessionTWKey, _sessionTWID);
                _boolTWShareSignIn = false;
            }

            // 메모장에서 게시하는 경우.
            if (_vtt_recog_type.Equals("SavedMemo"))
            {
                AppBtn_Mic.IsEnabled = false;
                AppBtn_Share.IsEnabled = false;
                AppBtn_Delete.IsEnabled = false;
                AppItem_Save.IsEnabled = false;
            }
            else
            {
                AppBtn_Mic.IsEnabled = false;
                AppBtn_Done.IsEnabled = false;
            }

            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Visible;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Visible;
            RecogResWP7Progress.IsIndeterminate = true;
            RecogResWP7Progress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reply and retweet post from here. Other modes skip both calls but still show the posting
        /// popup.
        /// </summary>
        private void VtT_RecogRes_RePostingToSNS()
        {
            if (this.VtT_RecogResult_TextBox.Text.Length > 140)
            {
                MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_TWITTER_ATT_NORMAL);
                return;
            }
            if (_vtt_recog_type.Equals("REPLYTWITTER"))
            {
                string strTweetForReply = VtT_RecogResult_TextBox.Text;
                // The prefix is removed only if the text still starts with it. For example, "@user
                // hi" with the prefix "@user " sends "hi", and the user name travels as its own
                // argument. If the user deleted the prefix, the text is sent unchanged.
                string strReplyBody = strTweetForReply.StartsWith(_strprefix) ? strTweetForReply.Remove(0, _strprefix.Length) : strTweetForReply;
                _sns_aggre_mgr.GALRALIO_VtT_SNS_PostCmt(_strRecogTW_ID, _strRecogTW_Pass, 1, _strRecogCmtID, strReplyBody, _strRecogRealName, _sessionTWKey, _sessionTWID);
            }
            else if (_vtt_recog_type.Equals("RETWITTER"))
            {
                _sns_aggre_mgr.GALRALIO_VtT_SNS_Posting(_strRecogTW_ID, _strRecogTW_Pass, _userTWID, 1, VtT_RecogResult_TextBox.Text, _sessionTWKey, _sessionTWID);
            }
            
            AppBtn_Mic.IsEnabled = false;
            AppBtn_Done.IsEnabled = false;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Visible;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Visible;
            RecogResWP7Progress.IsIndeterminate = true;
            RecogResWP7Progress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the posting popup and progress and disables Mic and Done, without sending
        /// anything.
        /// </summary>
        private void VtT_RecogRes_RePostingPhotoToSNS()
        {
            AppBtn_Mic.IsEnabled = false;
            AppBtn_Done.IsEnabled = false;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Visible;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Visible;
            RecogResWP7Progress.IsIndeterminate = true;
            RecogResWP7Progress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stops the recording by hand and switches the popup to its processing state. Cancel moves
        /// to the left slot at (14, 100) because Done is hidden.
        /// </summary>
        private void VtT_RecogRes_PopUp_Done_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_RecogRes_End_Recording();
            RecogResWP7Progress.IsIndeterminate = true;
            RecogResWP7Progress.Visibility = Visibility.Visible;
            VtT_RecogRes_PopUp.Height = 180.0;
            VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_PROCESSING_ISLAM_NORMAL;
            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Cancel_Btn.Margin = new Thickness(14, 100.0, 0.0, 0.0);
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            App._soundProcessinst.Play();
        }

        /// <summary>
        /// Cancels the command and hides the popup along with every button that belongs to it.
        /// </summary>
        private void VtT_RecogRes_PopUp_Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_RecogRes_Cancel_Recording();
            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Retry after an error: the popup goes back to listening with Done and Cancel, and a new
        /// recording starts.
        /// </summary>
        private void VtT_RecogRes_PopUp_Speak_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
            VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;

            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Visible;
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            VtT_RecogRes_Start_Recording();
        }
        /// <summary>
        /// Does the same cleanup as the recording Cancel button, but for the error popup's cancel.
        /// </summary>
        private void VtT_RecogRes_PopUp_ErrCancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_RecogRes_Cancel_Recording();
            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Yes on the save prompt: hides the page, saves the memo and returns.
        /// </summary>
        private void VtT_RecogRes_PopUp_BackKey_Ok_Btn_Click(object sender, RoutedEventArgs e)
        {
            RecogResLayoutRoot.Visibility = Visibility.Collapsed;

            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_BackKey_Ok_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_BackKey_Cancel_Btn.Visibility = Visibility.Collapsed;

            // Join waits only for the thread to queue the save. The queued save then runs on the
            // UI thread after this handler returns, which is after GoBack has been called.
            Thread thrRecogRes_SaveMemo = new Thread(new ThreadStart(RecogRes_SaveMemo_Thread_Heldler));
            thrRecogRes_SaveMemo.Start();
            thrRecogRes_SaveMemo.Join();

            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
            NavigationService.GoBack();
        }
        /// <summary>
        /// Moves the baseline to the text and saves it under the memo file name, using -3 as the
        /// third argument.
        /// </summary>
        private void RecogRes_SaveMemo_Thread_Heldler()
        {
            Dispatcher.BeginInvoke(() =>
            {
                _vtt_recog_OriVal = VtT_RecogResult_TextBox.Text;
                _memoMgr.VtT_Memo_Save(VtT_RecogResult_TextBox.Text, _vtt_recog_Memo_FileName, -3);
            });

        }

        /// <summary>
        /// No on the save prompt: the baseline is set to the text so the edit no longer counts as
        /// unsaved, then the page returns without saving.
        /// </summary>
        private void VtT_RecogRes_PopUp_BackKey_Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            RecogResLayoutRoot.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_BackKey_Ok_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_BackKey_Cancel_Btn.Visibility = Visibility.Collapsed;

            _vtt_recog_OriVal = VtT_RecogResult_TextBox.Text;
            NavigationService.GoBack();
        }
        /// <summary>
        /// The error-post Yes and No buttons both only hide the popup and themselves.
        /// </summary>
        private void VtT_RecogRes_PopUp_ErrPost_no_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;

            VtT_RecogRes_PopUp_ErrPost_yes_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrPost_no_Btn.Visibility = Visibility.Collapsed;
        }
        private void VtT_RecogRes_PopUp_ErrPost_yes_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;

            VtT_RecogRes_PopUp_ErrPost_yes_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrPost_no_Btn.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// With either credential empty, the page goes to sign-in and sets the sign-in flag. The
        /// load thread then finishes the post.
        /// </summary>
        private void VtT_SharePage_TW_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_strRecogTW_ID.Equals("") || _strRecogTW_Pass.Equals(""))
            {
                this.NavigationService.Navigate(new Uri("/VtT_SNS_SignIn_Page.xaml?SNS_Name=Twitter&Where=Share&Value=NoVal", UriKind.Relative));
                _boolTWShareSignIn = true;
            }
            else
            {
                // 보관함에서 공유한 원본 글자수나 저장버튼없이 일단은 게시했을 때 140이 넘으면 
                // 5. 메모장 > '공유' 선택 > Twitter 게시 경우, 
                // 140자 초과의 Text를 게시 시도할 시 "Text는 140자 이하의 단문을 지원합니다." 토스트 메시지 출력되어야함.
                if (_vtt_recog_type.Equals("SavedMemo") && this.VtT_RecogResult_TextBox.Text.Length > 140)
                {
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_POPUPMESSAGE_UTILITY_TWITTER_ATT_NORMAL);
                }
                else
                {
                    // Restores the memo app bar and disables it while the post runs. The post
                    // result handler enables the buttons again.
                    ApplicationBar.Buttons.Add(AppBtn_Mic);
                    ApplicationBar.Buttons.Add(AppBtn_Share);
                    ApplicationBar.Buttons.Add(AppBtn_Delete);
                    ApplicationBar.MenuItems.Add(AppItem_Save);
                    AppItem_Save.IsEnabled = false;
                    AppBtn_Share.IsEnabled = false;
                    AppBtn_Delete.IsEnabled = false;
                    AppBtn_Mic.IsEnabled = false;
                    AppBtn_Done.IsEnabled = false;
                    VtT_RecogRes_Share_Page.Visibility = Visibility.Collapsed;

                    _sns_aggre_mgr.GALRALIO_VtT_SNS_Posting(_strRecogTW_ID, _strRecogTW_Pass, _userTWID, 1, VtT_RecogResult_TextBox.Text, _sessionTWKey, _sessionTWID);
                    VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Visible;
                    VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Visible;
                    RecogResWP7Progress.IsIndeterminate = true;
                    RecogResWP7Progress.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Opens the SMS composer with the text and restores the memo app bar, hiding the Share
        /// panel.
        /// </summary>
        private void VtT_SharePage_Msg_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SmsComposeTask smsTask = new SmsComposeTask();
            smsTask.Body = VtT_RecogResult_TextBox.Text;
            smsTask.Show();
            ApplicationBar.Buttons.Add(AppBtn_Mic);
            ApplicationBar.Buttons.Add(AppBtn_Share);
            ApplicationBar.Buttons.Add(AppBtn_Delete);
            ApplicationBar.MenuItems.Add(AppItem_Save);
            AppItem_Save.IsEnabled = false;
            VtT_RecogRes_Share_Page.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the e-mail composer with the text and restores the memo app bar, hiding the Share
        /// panel.
        /// </summary>
        private void VtT_SharePage_EMail_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EmailComposeTask eMailTask = new EmailComposeTask();
            eMailTask.Body = VtT_RecogResult_TextBox.Text;
            eMailTask.Show();
            ApplicationBar.Buttons.Add(AppBtn_Mic);
            ApplicationBar.Buttons.Add(AppBtn_Share);
            ApplicationBar.Buttons.Add(AppBtn_Delete);
            ApplicationBar.MenuItems.Add(AppItem_Save);
            AppItem_Save.IsEnabled = false;
            VtT_RecogRes_Share_Page.Visibility = Visibility.Collapsed;
        }

        // 리스트 마우스 처리.
        private void VtT_Recog_Update_ListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the elements under the touch point inside the list and sets each list item
            // there to a transparent background, so a press shows no highlight.
            IEnumerable<UIElement> items = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(RecogResLayoutRoot), VtT_Recog_Update_ListBox);
            ListBoxItem pressedItem;
            foreach (var item in items)
            {
                if (item is ListBoxItem)
                {
                    pressedItem = (ListBoxItem)item;
                    pressedItem.Background = new SolidColorBrush(Colors.Transparent);
                }
            }
        }
        /// <summary>
        /// Finds the list items under the release point and sets their background back to
        /// transparent.
        /// </summary>
        private void VtT_Recog_Update_ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IEnumerable<UIElement> items = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(RecogResLayoutRoot), VtT_Recog_Update_ListBox);
            ListBoxItem pressedItem;
            int selectedIndex;
            foreach (var item in items)
            {
                if (item is ListBoxItem)
                {
                    pressedItem = (ListBoxItem)item;
                    selectedIndex = VtT_Recog_Update_ListBox.Items.IndexOf(pressedItem.Content);
                    pressedItem.Background = new SolidColorBrush(Colors.Transparent);
                }
            }
        }

        // 리스트가 선택시에 처리. 
        private void VtT_Recog_Update_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection clears, for example after the list is
            // emptied. The chosen alternative replaces the selected words in the sentence, and the
            // box is rebuilt from the whole dictation result.
            if (nuance_sentence != null && VtT_Recog_Update_ListBox.SelectedIndex >= 0)
            {
                nuance_sentence.chooseAlternative(nuance_alternatives.getAlternativeAt(VtT_Recog_Update_ListBox.SelectedIndex));
                VtT_RecogResult_TextBox.Text = nuance_dictationResult.ToString();
            }
        }

        /// <summary>
        /// Sets the focus flag that the back key and the alternatives lookup depend on.
        /// </summary>
        private void VtT_RecogResult_TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _RecognizedResult_Text_focus = true;
        }
        private void VtT_RecogResult_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _RecognizedResult_Text_focus = false;
        }

        /// <summary>
        /// Passes each edit and caret position to the sentence so the alternatives stay aligned
        /// with the typed text. Save is then enabled only while the text differs from the baseline.
        /// </summary>
        private void VtT_RecogResult_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (nuance_dictationResult != null && nuance_sentence != null)
            {
                string newText = VtT_RecogResult_TextBox.Text;
                nuance_sentence.updateSentence(newText, VtT_RecogResult_TextBox.SelectionStart);
                VtT_RecogResult_TextBox.Text = newText;
            }
            if (_vtt_recog_OriVal.Equals(VtT_RecogResult_TextBox.Text))
                AppItem_Save.IsEnabled = false;
            else
                AppItem_Save.IsEnabled = true;   
        }
        /// <summary>
        /// Rebuilds the alternatives list for the current selection. The list is emptied first, so
        /// a collapsed selection or a lost focus leaves it empty.
        /// </summary>
        private void VtT_RecogResult_TextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            items.Clear();
            if (_RecognizedResult_Text_focus && nuance_dictationResult != null && VtT_RecogResult_TextBox.SelectedText.Length > 0)
            { 
                // Only the first sentence of the dictation result is used, and the current text is
                // synced into it before the lookup.
                nuance_sentence = nuance_dictationResult.sentenceAt(0);
                if (nuance_dictationResult != null && nuance_sentence != null)
                {
                    string newText = VtT_RecogResult_TextBox.Text;
                    nuance_sentence.updateSentence(newText, VtT_RecogResult_TextBox.SelectionStart);
                    VtT_RecogResult_TextBox.Text = newText;
                }
                // The range runs from the selection start to start plus length. For example,
                // selecting 5 characters from position 6 asks for alternatives over 6 to 11.
                nuance_alternatives = nuance_sentence.getAlternatives(VtT_RecogResult_TextBox.SelectionStart, VtT_RecogResult_TextBox.SelectionStart + VtT_RecogResult_TextBox.SelectionLength);
                for (int i = 0; i < nuance_alternatives.size(); i++)
                {
                    items.Add(new ListItem() { ItemText = nuance_alternatives.getAlternativeAt(i).ToString() });

                    // The list is enabled once it holds an entry.
                    if (VtT_Recog_Update_ListBox.Items.Count != 0)
                        VtT_Recog_Update_ListBox.IsEnabled = true;
                }
            }

        }

        // 팝업창 숨기기. 
        private void VtT_RecogRes_Hide_PopUp()
        {
            // Hides the popup, its overlay grids and its recording and error buttons, but not the
            // back-key Yes and No buttons.
            VtT_RecogRes_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;

            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
        }

        #region<Orientation Processing : Record Buttons>
        /// <summary>
        /// This is necessary to apply orientation.
        /// </summary>
        private void VtT_RecogResult_Page_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Landscape widens the layout: TopSquare is 655 with RightSquare at 631 (655 - 24),
            // and portrait uses 480 with 456 (480 - 24). Orientation names other than the two
            // landscapes and PortraitUp leave the layout unchanged.
            if ( e.Orientation.ToString().Equals("LandscapeRight") || e.Orientation.ToString().Equals("LandscapeLeft") )
            {
                VtT_RecogRes_Title_ProtrateBarImg.Visibility = Visibility.Collapsed;
                VtT_RecogRes_Title_LandscapeBarImg.Visibility = Visibility.Visible;

                TopSquare.Width = 655.0;
                RightSquare.Margin = new Thickness(631, 117, 0, 0);

                VtT_RecogResult_TextBox.Width = 633.0;
                VtT_RecogResult_TextBox.Height = 400.0;

                VtT_Recog_Update_ListBox.Width = 690.0;
            }
            else if (e.Orientation.ToString().Equals("PortraitUp"))
            {
                VtT_RecogRes_Title_LandscapeBarImg.Visibility = Visibility.Collapsed;
                VtT_RecogRes_Title_ProtrateBarImg.Visibility = Visibility.Visible;

                TopSquare.Width = 480.0;
                RightSquare.Margin = new Thickness(456, 117, 0, 0);

                VtT_RecogResult_TextBox.Width = 456.0;
                VtT_RecogResult_TextBox.Height = 664.0;

                VtT_Recog_Update_ListBox.Width = 480.0;
            }
        }
        #endregion

        #region<Nuance Methods(Setting,Starting,Stopping,Applying,Shutdown>
        // 리코딩시작
        private void VtT_RecogRes_Start_Recording()
        {
            // Flag - 우선 음성인식 결과창에서 취소시에 적용되는 것에 대해서, cancel시에 플래그가 출력되제 세팅된다. (2012/02/01)
            _boolRecogRes_Cancel = false;

            // Focus leaves the text box, and every app bar action is disabled until a result, a
            // cancel or an error arrives.
            VtT_Recog_Update_ListBox.Focus();
            AppBtn_Mic.IsEnabled = false;
            AppBtn_Done.IsEnabled = false;
            AppItem_Save.IsEnabled = false;
            AppBtn_Share.IsEnabled = false;
            AppBtn_Delete.IsEnabled = false;


            // A launcher (SMS, e-mail) deactivates the app, which shuts the shared Nuance manager
            // down, and Loaded does not run again on return: each recording starts on a new command.
            VtT_RecogRes_Nuance_cleanup();
            // A new command is created for each recording, and the previous one is shut down
            // first. Endpointing is set before the language and the start call, so the setting
            // applies to this recording.
            nuance_command = new nuance.NuanceResolveDictationCommand(this);
            nuance_command.Nuance_enableEndpointDictation(_boolRecogEndPointDetection);
            // The current app culture is passed as both language arguments.
            nuance_command.Nuance_selectLanguage(App._curCulture, App._curCulture);
            nuance_command.Nuance_startRecording();

            VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
            VtT_RecogRes_PopUp.Visibility = Visibility.Visible;
            VtT_RecogRes_Grid_PopUp.Visibility = Visibility.Visible;
            VtT_RecogRes_Text_Grid_PopUp.Visibility = Visibility.Visible;

            VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;

            VtT_RecogRes_PopUp_BackKey_Ok_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_BackKey_Cancel_Btn.Visibility = Visibility.Collapsed;

            // End-point detection shows the auto-guide text and uses the taller 240 layout.
            // Without it, the popup is 180 high with its buttons at top margin 100.
            if (_boolRecogEndPointDetection)
            {
                VtT_RecogRes_PopUp_AutoGuideTextBox.Visibility = Visibility.Visible;
                VtT_RecogRes_PopUp.Height = 240.0;
                VtT_RecogRes_PopUp_Done_Btn.Margin = new Thickness(14, 160.0, 0.0, 0.0);
                VtT_RecogRes_PopUp_Cancel_Btn.Margin = new Thickness(240, 160.0, 0.0, 0.0);
                VtT_RecogRes_PopUp_Speak_Btn.Margin = new Thickness(14, 160.0, 0.0, 0.0);
                VtT_RecogRes_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 160.0, 0.0, 0.0);
            }
            else
            {
                VtT_RecogRes_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
                VtT_RecogRes_PopUp.Height = 180.0;
                VtT_RecogRes_PopUp_Done_Btn.Margin = new Thickness(14, 100.0, 0.0, 0.0);
                VtT_RecogRes_PopUp_Cancel_Btn.Margin = new Thickness(240, 100.0, 0.0, 0.0);
                VtT_RecogRes_PopUp_Speak_Btn.Margin = new Thickness(14, 100.0, 0.0, 0.0);
                VtT_RecogRes_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100.0, 0.0, 0.0);
            }

            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Visible;
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            VtT_RecogRes_PopUp_StoryBoard.Begin();
            App._soundListeninst.Play();

        }

        // 리코딩완료
        private void VtT_RecogRes_End_Recording()
        {
            // Plays the done sound and shows progress before asking the command to stop. The
            // result then arrives through the result event.
            App._soundDoneinst.Play();

            RecogResWP7Progress.IsIndeterminate = true;
            RecogResWP7Progress.Visibility = Visibility.Visible;
            nuance_command.Nuance_stopRecording();
        }

        // Nuance Cleanup -> 노앙스 엔진을 종료하는 경우에 대해서 호출하는 부분을.
        private void VtT_RecogRes_Nuance_cleanup()
        {
            // Shuts down the current command. Start_Recording calls this just before replacing the
            // command, and Unloaded calls it on leaving.
            nuance_command.Nuance_shutdown();
        }

        // 리코딩 취소
        private void VtT_RecogRes_Cancel_Recording()
        {
            // The result is marked to be ignored before cancelling, so a result already on its way
            // is not appended. The buttons and progress go back to idle.
            App._soundProcessinst.Stop();
            App._soundCancelinst.Play();
            if (nuance_command != null)
            {
                nuance_command.Nuance_IgnoreResult(true);
                nuance_command.Nuance_cancelCommand();
            }

            AppBtn_Mic.IsEnabled = true;
            AppBtn_Done.IsEnabled = true;
            AppBtn_Share.IsEnabled = true;
            AppBtn_Delete.IsEnabled = true;
            AppItem_Save.IsEnabled = true;
            RecogResWP7Progress.IsIndeterminate = false;
            RecogResWP7Progress.Visibility = Visibility.Collapsed;
        }

        // 리코딩 EndOfSpeech.
        private void VtT_RecogRes_Nuance_EndOfSpeech()
        {
            // Raised by the engine when speech ends. It shows the same processing state as
            // pressing Done: the popup goes to 180 high and Cancel moves to the left slot.
            RecogResWP7Progress.IsIndeterminate = true;
            RecogResWP7Progress.Visibility = Visibility.Visible;
            VtT_RecogRes_PopUp.Height = 180.0;
            VtT_RecogRes_PopUp_TextBox.FontSize = 30;
            VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_PROCESSING_ISLAM_NORMAL;
            VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_RecogRes_PopUp_Cancel_Btn.Margin = new Thickness(14, 100.0, 0.0, 0.0);
            VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Visible;
            App._soundProcessinst.Play();
        }

        // 노앙스 인식 성공시에.
        private void VtT_RecogRes_Nuance_CommandResult(com.nuance.nmsp.client.util.dictationresult.DictationResult dictationResult)
        {
            // The result is stored before the dispatcher hop. The queued UI work then reads the
            // field, not the argument.
            nuance_dictationResult = dictationResult;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                App._soundProcessinst.Stop();
                AppBtn_Mic.IsEnabled = true;
                AppBtn_Done.IsEnabled = true;
                AppItem_Save.IsEnabled = true;
                AppBtn_Share.IsEnabled = true;
                AppBtn_Delete.IsEnabled = true;
                RecogResWP7Progress.IsIndeterminate = false;
                RecogResWP7Progress.Visibility = Visibility.Collapsed;

                if (nuance_dictationResult != null)
                {
                    VtT_RecogRes_Hide_PopUp();
                    // The result is appended after a space. For example, "hello" plus a result of
                    // "world" gives "hello world", and an empty box gets " world".
                    VtT_RecogResult_TextBox.Text += " " + nuance_dictationResult.ToString();
                }
                else
                    nuance_command = new nuance.NuanceResolveDictationCommand(this);
            });

        }

        // 노앙스 인식 에러시.
        private void VtT_RecogRes_Nuance_ErrCommandResult(string strError)
        {
            // Errors are matched by their exact message text. No-speech and interpretation failure
            // keep the popup open with Speak and Cancel for a retry. Connection failure, timeout
            // and anything else cancel the recording, hide the popup and show a message.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                App._soundProcessinst.Stop();

                RecogResWP7Progress.IsIndeterminate = false;
                RecogResWP7Progress.Visibility = Visibility.Collapsed;
                VtT_RecogRes_PopUp_Speak_Btn.Visibility = Visibility.Visible;
                VtT_RecogRes_PopUp_ErrCancel_Btn.Visibility = Visibility.Visible;
                VtT_RecogRes_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
                VtT_RecogRes_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
                VtT_RecogRes_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;

                // '서버 연결 실패! 입니다. or Connnection Failed!' -> 과 同一 
                if (strError.CompareTo("Connection Failed!") == 0)
                {
                    // Setting the cancel flag makes the page ignore any post result that arrives
                    // late.
                    _boolRecogRes_Cancel = true;
                    VtT_RecogRes_Cancel_Recording();
                    VtT_RecogRes_Hide_PopUp();
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NOCONNECTION_ATT_NORMAL + "\n" + Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YOU_ATT_NORMAL);

                }
                //  '음성을 인식 할 수 없습니다. 다시 해주세요' -> '죄송합니다. / 음성이 검출되지 않았습니다. / 다시 말씀해 주세요.' 
                else if (strError.CompareTo("No speech detected. Please try again.") == 0)
                {
                    VtT_RecogRes_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;
                    VtT_RecogRes_PopUp.Height = 180.0;
                    VtT_RecogRes_PopUp_Speak_Btn.Margin = new Thickness(16, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_DIDNOT_ATT_NORMAL;
                }
                //  failed for the command -> 이해할 수 없습니다.
                else if (strError.CompareTo("Interpretation failed for the command") == 0)
                {
                    VtT_RecogRes_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;
                    VtT_RecogRes_PopUp.Height = 180.0;
                    VtT_RecogRes_PopUp_Speak_Btn.Margin = new Thickness(16, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_ErrCancel_Btn.Margin = new Thickness(240, 100.0, 0.0, 0.0);
                    VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_SORRY1_ATT_NORMAL;
                }
                //  Timed out waiting for result -> 인식을 시작 후 일정시간 동안 입력이 없어서 인식을 종료되었습니다.
                else if (strError.CompareTo("Timed out waiting for result") == 0)
                {
                    VtT_RecogRes_Cancel_Recording();
                    VtT_RecogRes_Hide_PopUp();
                    MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_IM_TIMEOUT_ATT_NORMAL + " "+
                        Voice_to_Text.Resources.Strings.STR_POP_MULTIMEDIA_TRY_LATER);
                }
                else
                {
                    VtT_RecogRes_Cancel_Recording();
                    VtT_RecogRes_Hide_PopUp();
                    MessageBox.Show(Voice_to_Text.Resources.Strings.TOKEN_MENU_MEMORYSTATUS_TEMP + " "+
                        Voice_to_Text.Resources.Strings.JAVA_MA_VND_MSG_ERROR + " "+
                        Voice_to_Text.Resources.Strings.STR_POP_MULTIMEDIA_TRY_LATER);
                }
            });
        }
        #endregion

        // Widget 텍스트 리소스 언어별
        private void init_MainPageStrings()
        {
            // Fills the popup and share-panel labels from the resource strings. The OK string is
            // reused for the Done, Speak and error-post Yes buttons, and the Cancel string for the
            // Cancel, error-cancel and error-post No buttons.
            PostingMsgPopUp.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_WE_ATT_NORMAL;
            // Grid Popup Display : Voice_RecogRes_PopUp_TextBlock
            VtT_RecogRes_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
            
            // 청취종료(음성이 끊기면 자동으로 인식합니다.). 
            VtT_RecogRes_PopUp_AutoGuideTextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_AFTERFINISHING_ATT_NORMAL;
            // Grid Popup Buttons        : Voice_RecogRes_PopUp_Done_Btn  & Voice_RecogRes_PopUp_Cancel_Btn
            VtT_RecogRes_PopUp_Done_Btn.Content = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            
            VtT_RecogRes_PopUp_Cancel_Btn.Content = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
            
            VtT_RecogRes_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            
            VtT_RecogRes_PopUp_ErrCancel_Btn.Content = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
            
            // Grid Popup BackKey
            VtT_RecogRes_PopUp_BackKey_Ok_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YES_ATT_SHORT;
            VtT_RecogRes_PopUp_BackKey_Cancel_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NO_ATT_SHORT;

            // Grid Popup Post Err & Buttons
            VtT_RecogRes_PopUp_ErrPost_yes_Btn.Content = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            
            VtT_RecogRes_PopUp_ErrPost_no_Btn.Content = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;

            ApplicationName.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_SHARE_ATT_NORMAL;
            tbMessaging.Text = Voice_to_Text.Resources.Strings.RES_STR_ROOTMENU_SMS;
        }
    }
}
