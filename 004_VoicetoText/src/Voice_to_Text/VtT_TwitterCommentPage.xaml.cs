using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.nuance.nmsp.client.util.dictationresult;
using nuance;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Voice_to_Text
{
    public partial class VtT_TwitterCommentPage : PhoneApplicationPage, INuanceCommandResult
    {
        /// <summary>
        /// Popup height used when end-point detection is off. The popup then has no auto-guide
        /// text, so it is 60 shorter than SelOn_Height.
        /// </summary>
        private const double SelOff_Height = 180;
        private const double SelOn_Height = 240;
        private const double SelOff_TextSize = 30;
        /// <summary>
        /// Button margins come in pairs. Left (x=14) holds Done or Speak, right (x=240) holds
        /// Cancel or ErrCancel, and the SelOn pair sits 60 lower (top 160 versus 100) to clear the
        /// auto-guide text.
        /// </summary>
        private static readonly Thickness SelOff_Left = new Thickness(14, 100, 0, 0);
        private static readonly Thickness SelOff_Right = new Thickness(240, 100, 0, 0);
        private static readonly Thickness SelOn_Left = new Thickness(14, 160, 0, 0);
        private static readonly Thickness SelOn_Right = new Thickness(240, 160, 0, 0);

        /// <summary>
        /// Created in Loaded, replaced after a null result, and shut down in Unloaded; it is not
        /// created in the constructor.
        /// </summary>
        private INuanceCommand nuance_command;
        /// <summary>
        /// Static, so the latest result, null ones included, is held across page instances and
        /// readable through the public getter.
        /// </summary>
        private static DictationResult nuance_dictationResult = null;
        public static DictationResult Nuance_dictationResult
        {
            get { return VtT_TwitterCommentPage.nuance_dictationResult; }
        }
        /// <summary>
        /// First sentence of the last non-null result. A null result does not clear it, so it can
        /// still hold an earlier sentence.
        /// </summary>
        private static Sentence nuance_sentence = null;
        public static Sentence Nuance_sentence
        {
            get { return VtT_TwitterCommentPage.nuance_sentence; }
        }

        /// <summary>
        /// True unless the stored setting is exactly "OFF"; it selects the popup layout and the
        /// end-point mode passed to Nuance.
        /// </summary>
        private bool _boolTwitterCommentEndPointDetection;
        /// <summary>
        /// Six entries filled in Loaded: CmtID, Picture, NickName, RealName, Cmt (the text) and
        /// Time, in that order. It stays null when the query string has no CmtID, yet ReTweet and
        /// the reply navigation read entries 0, 2 and 4.
        /// </summary>
        private string[] _OwnerInfo;
        private string[] _URL;
        private ApplicationBarIconButton AppBtn_Reply;
        private ApplicationBarIconButton AppBtn_ReTweet;
        /// <summary>
        /// Set to "REPLYTWITTER" only by the Reply button and never cleared here. A result arriving
        /// while it is empty, as after the Share button, closes the popup without navigating.
        /// </summary>
        private string _typeTWCmt = string.Empty;

        public VtT_TwitterCommentPage()
        {
            InitializeComponent();
            init_MainPageStrings();

            // Bindings in the page read from App.CmtModel, which Loaded fills through
            // TWComment_LoadData.
            DataContext = App.CmtModel;

            // The application bar is built in code so its button labels can come from the
            // localized string resources.
            ApplicationBar = new ApplicationBar();
            AppBtn_Reply = new ApplicationBarIconButton(new Uri("/Images/appbar.reply.rest.png", UriKind.Relative));
            AppBtn_Reply.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_REPLY_ATT_SHORT;
            AppBtn_ReTweet = new ApplicationBarIconButton(new Uri("/Images/appbar.retweet.rest.png", UriKind.Relative));
            AppBtn_ReTweet.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_RETWEET_ATT_NORMAL;

            // On freshly created buttons the removals do nothing, and the pairs guarantee each
            // Click handler is attached exactly once.
            AppBtn_Reply.Click -= VtT_TWCmt_AppBarReply;
            AppBtn_ReTweet.Click -= VtT_TWCmt_AppBarReTweet;
            AppBtn_Reply.Click += VtT_TWCmt_AppBarReply;
            AppBtn_ReTweet.Click += VtT_TWCmt_AppBarReTweet;

            ApplicationBar.Buttons.Add(AppBtn_Reply);
            ApplicationBar.Buttons.Add(AppBtn_ReTweet);
        }

        private void VtT_TwitterCommentPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The layout stays collapsed while popup sizes and comment data are prepared and is
            // shown again at the end of this method.
            VtT_TWCmtLayoutRoot.Visibility = Visibility.Collapsed;
            TwitterCmtWP7Progress.IsIndeterminate = false;
            TwitterCmtWP7Progress.Visibility = Visibility.Collapsed;

            // The Nuance events are static, so they keep referencing this page until Unloaded
            // removes the handlers. Every Loaded also creates a fresh command and subscribes
            // again.
            nuance_command = new NuanceResolveDictationCommand(this);
            NuanceOneShotCommand.Nuance_CommandResult += VtT_TwitterComment_CommandResult;
            NuanceResolveDictationCommand.Nuance_CommandResult += VtT_TwitterComment_CommandResult;
            NuanceCommand.Nuance_CommandResultShow += VtT_TwitterComment_ErrCommandResult;
            NuanceCommand.Nuance_EndOfSpeech += VtT_TwitterComment_EndOfSpeech;

            VtT_IsolateSpace_Mgr msgIsolateSpace = new VtT_IsolateSpace_Mgr();

            // The setting is read from isolated storage under the given keys, and the comparison
            // with "OFF" is case-sensitive.
            String strEndPointDetection = msgIsolateSpace.VtT_Isolate_Load("LGE_SETTING", "Setting_EndPointDetection");
            if (strEndPointDetection.Equals("OFF"))
            {
                _boolTwitterCommentEndPointDetection = false;
                VtT_TwitterComment_PopUp.Height = SelOff_Height;
                VtT_TwitterComment_PopUp_Done_Btn.Margin = SelOff_Left;
                VtT_TwitterComment_PopUp_Cancel_Btn.Margin = SelOff_Right;
                VtT_TwitterComment_PopUp_Speak_Btn.Margin = SelOff_Left;
                VtT_TwitterComment_PopUp_ErrCancel_Btn.Margin = SelOff_Right;
            }
            else
            {
                _boolTwitterCommentEndPointDetection = true;
                VtT_TwitterComment_PopUp.Height = SelOn_Height;
                VtT_TwitterComment_PopUp_Done_Btn.Margin = SelOn_Left;
                VtT_TwitterComment_PopUp_Cancel_Btn.Margin = SelOn_Right;
                VtT_TwitterComment_PopUp_Speak_Btn.Margin = SelOn_Left;
                VtT_TwitterComment_PopUp_ErrCancel_Btn.Margin = SelOn_Right;
            }

            // Once CmtID is present, the other five keys must be present too, because the
            // dictionary indexer throws on a missing key.
            if (NavigationContext.QueryString.ContainsKey("CmtID"))
            {
                _OwnerInfo = new string[6];
                _OwnerInfo[0] = NavigationContext.QueryString["CmtID"];
                _OwnerInfo[1] = NavigationContext.QueryString["Picture"];
                _OwnerInfo[2] = NavigationContext.QueryString["NickName"];
                _OwnerInfo[3] = NavigationContext.QueryString["RealName"];
                _OwnerInfo[4] = NavigationContext.QueryString["Cmt"];
                _OwnerInfo[5] = NavigationContext.QueryString["Time"];

                if (_OwnerInfo[4].Contains("http://"))
                {
                    int cnt = 0;
                    int carretPos = 0;
                    int startPos = 0;
                    while (carretPos > -1)
                    {
                        carretPos = _OwnerInfo[4].IndexOf("http://", carretPos);
                        if (carretPos > -1)
                        {
                            cnt++;
                            carretPos++;
                        }
                    }
                    if (cnt > 0)
                    {
                        _URL = new string[cnt];
                    }
                    cnt = 0;
                    if (_URL != null)
                    {
                        // An occurrence cannot span a space, so the matching words never outnumber
                        // cnt. A single word holding two occurrences fills only one slot, though,
                        // which leaves the last entry null.
                        string[] words = _OwnerInfo[4].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < words.Length; i++)
                        {
                            if (words[i].Contains("http://"))
                            {
                                startPos = words[i].IndexOf("http://");
                                _URL[cnt] = words[i].Substring(startPos);
                                cnt++;
                            }
                        }
                    }
                }
                // _URL may be null here when no link was found.
                App.CmtModel.TWComment_LoadData(_OwnerInfo, _URL);
            }

            VtT_TWCmtLayoutRoot.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The command is shut down first and then the static handlers are detached, so this page
        /// stops receiving Nuance events.
        /// </summary>
        private void VtT_TwitterCommentPage_Unloaded(object sender, RoutedEventArgs e)
        {
            VtT_TwitterComment_Nuance_cleanup();
            NuanceOneShotCommand.Nuance_CommandResult -= VtT_TwitterComment_CommandResult;
            NuanceResolveDictationCommand.Nuance_CommandResult -= VtT_TwitterComment_CommandResult;
            NuanceCommand.Nuance_CommandResultShow -= VtT_TwitterComment_ErrCommandResult;
            NuanceCommand.Nuance_EndOfSpeech -= VtT_TwitterComment_EndOfSpeech;
        }

        /// <summary>
        /// While the popup is open, Back cancels the dictation and closes the popup but stays on
        /// the page. Otherwise the layout is hidden and navigation proceeds.
        /// </summary>
        private void VtT_TwitterCommentPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (VtT_TwitterComment_PopUp.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                VtT_TwitterComment_Cancel_Recording();
                VtT_TwitterComment_Hide_PopUp();

                AppBtn_Reply.IsEnabled = true;
                AppBtn_ReTweet.IsEnabled = true;
            }
            else
            {
                VtT_TWCmtLayoutRoot.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Both buttons are disabled so no second dictation or retweet starts mid-recording. The
        /// cancel, result and error paths re-enable them.
        /// </summary>
        private void VtT_TWCmt_AppBarReply(object sender, EventArgs e)
        {
            AppBtn_Reply.IsEnabled = false;
            AppBtn_ReTweet.IsEnabled = false;

            _typeTWCmt = "REPLYTWITTER";

            VtT_TwitterComment_Start_Recording();
        }

        private void VtT_TWCmt_AppBarReTweet(object sender, EventArgs e)
        {
            // The whole text is escaped as one query value. For example, nick "bob" and text "hi
            // there" give VtT_Result=RT%20%40bob%20hi%20there.
            string recogResultPage = "/VtT_RecogResult_Page.xaml?VtT_Result=" + Uri.EscapeDataString("RT @" + _OwnerInfo[2] + " " + _OwnerInfo[4]) + "&VtT_Type=RETWITTER";
            NavigationService.Navigate(new Uri(recogResultPage, UriKind.Relative));
        }

        /// <summary>
        /// Recording is stopped and the popup takes the same processing layout that
        /// VtT_TwitterComment_EndOfSpeech sets. Cancel moves to the left slot because Done is
        /// hidden.
        /// </summary>
        private void VtT_TwitterComment_PopUp_Done_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_TwitterComment_End_Recording();
            // These lines come after End_Recording because that method hides the progress bar.
            TwitterCmtWP7Progress.IsIndeterminate = true;
            TwitterCmtWP7Progress.Visibility = Visibility.Visible;
            VtT_TwitterComment_PopUp.Height = SelOff_Height;
            VtT_TwitterComment_PopUp_TextBox.FontSize = SelOff_TextSize;
            VtT_TwitterComment_PopUp_TextBox.Text = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_PROCESSING_ISLAM_NORMAL;
            VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_Cancel_Btn.Margin = SelOff_Left;
            VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            App._soundProcessinst.Play();
        }

        /// <summary>
        /// Has the same effect as Back or ErrCancel while the popup is open: cancel, hide, and
        /// re-enable the app bar.
        /// </summary>
        private void VtT_TwitterComment_PopUp_Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_TwitterComment_Cancel_Recording();
            VtT_TwitterComment_Hide_PopUp();

            AppBtn_Reply.IsEnabled = true;
            AppBtn_ReTweet.IsEnabled = true;
        }

        /// <summary>
        /// Speak is shown only by the "No speech" and "Interpretation failed" error layouts, and it
        /// retries with the same reply type.
        /// </summary>
        private void VtT_TwitterComment_PopUp_Speak_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_TwitterComment_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Visible;
            VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            VtT_TwitterComment_Start_Recording();
        }

        private void VtT_TwitterComment_PopUp_ErrCancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            VtT_TwitterComment_Cancel_Recording();
            VtT_TwitterComment_Hide_PopUp();

            AppBtn_Reply.IsEnabled = true;
            AppBtn_ReTweet.IsEnabled = true;
        }

        /// <summary>
        /// Starts a dictation without setting _typeTWCmt or disabling the app bar buttons.
        /// </summary>
        private void VtT_TwitterComment_Share_Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VtT_TwitterComment_Start_Recording();
        }
   
        /// <summary>
        /// Also hides the background grid and every popup button, leaving the popup closed for the
        /// next Start_Recording.
        /// </summary>
        private void VtT_TwitterComment_Hide_PopUp()
        {
            VtT_TwitterComment_PopUp.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_Grid_BG.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
        }
        
        private void VtT_TwitterComment_Start_Recording()
        {
            // End-point mode and language are set before recording starts, and App._curCulture is
            // passed for both language arguments.
            nuance_command.Nuance_enableEndpointDictation(_boolTwitterCommentEndPointDetection);
            nuance_command.Nuance_selectLanguage(App._curCulture, App._curCulture);
            nuance_command.Nuance_startRecording();

            VtT_TwitterComment_PopUp_TextBox.Text = 
                Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
            VtT_TwitterComment_Grid_BG.Visibility = Visibility.Visible;
            VtT_TwitterComment_PopUp.Visibility = Visibility.Visible;
            VtT_TwitterComment_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
            
            // The layout is reapplied on every start, because Done, end of speech and the error
            // paths all change the popup height and margins.
            if (_boolTwitterCommentEndPointDetection)
            {
                VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Visible;
                VtT_TwitterComment_PopUp.Height = SelOn_Height;
                VtT_TwitterComment_PopUp_Done_Btn.Margin = SelOn_Left;
                VtT_TwitterComment_PopUp_Cancel_Btn.Margin = SelOn_Right;
                VtT_TwitterComment_PopUp_Speak_Btn.Margin = SelOn_Left;
                VtT_TwitterComment_PopUp_ErrCancel_Btn.Margin = SelOn_Right;
            }
            else
            {
                VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
                VtT_TwitterComment_PopUp.Height = SelOff_Height;
                VtT_TwitterComment_PopUp_Done_Btn.Margin = SelOff_Left;
                VtT_TwitterComment_PopUp_Cancel_Btn.Margin = SelOff_Right;
                VtT_TwitterComment_PopUp_Speak_Btn.Margin = SelOff_Left;
                VtT_TwitterComment_PopUp_ErrCancel_Btn.Margin = SelOff_Right;
            }

            // The storyboard is started before Done and Cancel become visible.
            VtT_TwitterComment_PopUp_StoryBoard.Begin();

            VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Visible;
            VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            App._soundListeninst.Play();
        }
        
        /// <summary>
        /// The progress bar is hidden here, and the Done handler shows it again right after this
        /// call.
        /// </summary>
        private void VtT_TwitterComment_End_Recording()
        {
            TwitterCmtWP7Progress.IsIndeterminate = false;
            TwitterCmtWP7Progress.Visibility = Visibility.Collapsed;

            nuance_command.Nuance_stopRecording();
        }
        
        private void VtT_TwitterComment_Cancel_Recording()
        {
            // The processing sound stops and the cancel sound plays, even when there is no
            // command.
            App._soundProcessinst.Stop();
            App._soundCancelinst.Play();

            if (nuance_command != null)
            {
                // Nuance_IgnoreResult(true) is called before Nuance_cancelCommand, so the flag is
                // already set when cancellation runs.
                nuance_command.Nuance_IgnoreResult(true);
                nuance_command.Nuance_cancelCommand();
            }

            TwitterCmtWP7Progress.IsIndeterminate = false;
            TwitterCmtWP7Progress.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Handles NuanceCommand.Nuance_EndOfSpeech and applies the same processing layout and
        /// sound as the Done button.
        /// </summary>
        private void VtT_TwitterComment_EndOfSpeech()
        {
            TwitterCmtWP7Progress.IsIndeterminate = true;
            TwitterCmtWP7Progress.Visibility = Visibility.Visible;

            VtT_TwitterComment_PopUp.Height = SelOff_Height;
            VtT_TwitterComment_PopUp_TextBox.FontSize = SelOff_TextSize;
            VtT_TwitterComment_PopUp_TextBox.Text = 
                Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_PROCESSING_ISLAM_NORMAL;
            VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
            VtT_TwitterComment_PopUp_Cancel_Btn.Margin = SelOff_Left;
            VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Visible;

            App._soundProcessinst.Play();
        }
        
        private void VtT_TwitterComment_Nuance_cleanup()
        {
            // Called only from Unloaded.
            nuance_command.Nuance_shutdown();
        }
 
        /// <summary>
        /// Handles the result events of both NuanceOneShotCommand and
        /// NuanceResolveDictationCommand. The result is stored in the static field on the calling
        /// thread, and the UI work is queued to the UI dispatcher.
        /// </summary>
        private void VtT_TwitterComment_CommandResult(DictationResult dictationResult)
        {
            nuance_dictationResult = dictationResult;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                App._soundProcessinst.Stop();
                TwitterCmtWP7Progress.IsIndeterminate = false;
                TwitterCmtWP7Progress.Visibility = Visibility.Collapsed;

                // Inside the lambda the static field is read at run time, not the captured
                // parameter.
                if (nuance_dictationResult != null)
                {
                    // Only the first sentence is kept, and the full result text for navigation
                    // comes from ToString().
                    nuance_sentence = nuance_dictationResult.sentenceAt(0);

                    VtT_TwitterComment_PopUp.Visibility = Visibility.Collapsed;
                    VtT_TwitterComment_Grid_BG.Visibility = Visibility.Collapsed;
                    VtT_TwitterComment_PopUp_Speak_Btn.Visibility = Visibility.Collapsed;
                    VtT_TwitterComment_PopUp_ErrCancel_Btn.Visibility = Visibility.Collapsed;
                    VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
                    VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
                    VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;


                    // Only a reply navigates. Any other type just closes the popup.
                    if (_typeTWCmt.Equals("REPLYTWITTER"))
                    {
                        // Only VtT_Result is escaped, while the comment ID and nickname are
                        // appended as they are. For example, a result "ok", ID "5" and user "bob"
                        // give VtT_Result=ok&VtT_Type=REPLYTWITTER&VtT_CmtID=5&VtT_User=bob.
                        string recogResultPage = "/VtT_RecogResult_Page.xaml?" +
                            "VtT_Result=" + Uri.EscapeDataString(nuance_dictationResult.ToString() ?? string.Empty) +
                            "&VtT_Type=REPLYTWITTER" + "&VtT_CmtID=" + _OwnerInfo[0] + "&VtT_User=" + _OwnerInfo[2];
                        NavigationService.Navigate(new Uri(recogResultPage, UriKind.Relative));
                    }
                }
                else
                {
                    // A null result keeps the popup state and replaces the command for the next
                    // attempt, once the old one is shut down.
                    nuance_command.Nuance_shutdown();
                    nuance_command = new NuanceResolveDictationCommand(this);
                }

                // Runs for both null and non-null results, ending the lock set by the Reply
                // button.
                AppBtn_Reply.IsEnabled = true;
                AppBtn_ReTweet.IsEnabled = true;
            });
        }
 
        /// <summary>
        /// First switches the popup to its error layout with Speak and ErrCancel. Then it matches
        /// the error text against four fixed messages: two allow a retry inside the popup, and the
        /// rest close it and show a message box.
        /// </summary>
        private void VtT_TwitterComment_ErrCommandResult(String strError)
        {
            Deployment.Current.Dispatcher.BeginInvoke(()=>
                    {
                        App._soundProcessinst.Stop();
                        TwitterCmtWP7Progress.IsIndeterminate = false;
                        TwitterCmtWP7Progress.Visibility = Visibility.Collapsed;

                        VtT_TwitterComment_PopUp_Speak_Btn.Visibility = Visibility.Visible;
                        VtT_TwitterComment_PopUp_ErrCancel_Btn.Visibility = Visibility.Visible;
                        VtT_TwitterComment_PopUp_Done_Btn.Visibility = Visibility.Collapsed;
                        VtT_TwitterComment_PopUp_Cancel_Btn.Visibility = Visibility.Collapsed;
                        VtT_TwitterComment_PopUp_AutoGuideTextBox.Visibility = Visibility.Collapsed;
    
                        // A connection failure cancels the command and closes the popup before the
                        // message box appears.
                        if (strError.CompareTo("Connection Failed!") == 0)
                        {
                            VtT_TwitterComment_Cancel_Recording();
                            VtT_TwitterComment_Hide_PopUp();

                            MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_NOCONNECTION_ATT_NORMAL + "\n" +
                                Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_YOU_ATT_NORMAL);
                        }
                        else if (strError.CompareTo("No speech detected. Please try again.") == 0)
                        {
                            // No speech uses the taller SelOn height and margins for the retry
                            // buttons.
                            VtT_TwitterComment_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;
                            VtT_TwitterComment_PopUp.Height = SelOn_Height;
                            VtT_TwitterComment_PopUp_Speak_Btn.Margin = SelOn_Left;
                            VtT_TwitterComment_PopUp_ErrCancel_Btn.Margin = SelOn_Right;
                            VtT_TwitterComment_PopUp_TextBox.Text =
                               Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_DIDNOT_ATT_NORMAL;
                        }
                        else if (strError.CompareTo("Interpretation failed for the command") == 0)
                        {
                            // Interpretation failure keeps the shorter SelOff layout, with Speak
                            // offered for a retry.
                            VtT_TwitterComment_PopUp_TextBox.Text = 
                                Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_SORRY1_ATT_NORMAL;
                            VtT_TwitterComment_PopUp_Speak_Btn.Content = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_SPEAK_ATT_SHORT;
                            VtT_TwitterComment_PopUp.Height = SelOff_Height;
                            VtT_TwitterComment_PopUp_Speak_Btn.Margin = SelOff_Left;
                            VtT_TwitterComment_PopUp_ErrCancel_Btn.Margin = SelOff_Right;
                        }
                        else if(strError.CompareTo("Timed out waiting for result") == 0)
                        {
                            VtT_TwitterComment_Cancel_Recording();
                            VtT_TwitterComment_Hide_PopUp();

                            MessageBox.Show(Voice_to_Text.Resources.Strings.STR_CONTENTS_IM_TIMEOUT_ATT_NORMAL + " " +
                                Voice_to_Text.Resources.Strings.STR_POP_MULTIMEDIA_TRY_LATER);
                        }
                        else
                        {
                            // Any unmatched error text is handled like the timeout, with a generic
                            // error message.
                            VtT_TwitterComment_Cancel_Recording();
                            VtT_TwitterComment_Hide_PopUp();

                            MessageBox.Show(Voice_to_Text.Resources.Strings.TOKEN_MENU_MEMORYSTATUS_TEMP + " " + Voice_to_Text.Resources.Strings.JAVA_MA_VND_MSG_ERROR + " " +
                                Voice_to_Text.Resources.Strings.STR_POP_MULTIMEDIA_TRY_LATER);
                        }

                        // Runs for every error branch, so the app bar becomes usable again after
                        // any error.
                        AppBtn_Reply.IsEnabled = true;
                        AppBtn_ReTweet.IsEnabled = true;
                    });
        }

        /// <summary>
        /// Called from the constructor. Done and Speak start with the same OK label, and the error
        /// paths relabel Speak.
        /// </summary>
        private void init_MainPageStrings()
        {
            VtT_TwitterComment_PopUp_TextBox.Text 
                = Voice_to_Text.Resources.Strings.STR_CONTENTS_SERVICEMENU_LISTENING_ATT_NORMAL;
            VtT_TwitterComment_PopUp_AutoGuideTextBox.Text 
                = Voice_to_Text.Resources.Strings.STR_CONTENTS_UTILITY_AFTERFINISHING_ATT_NORMAL;
            VtT_TwitterComment_PopUp_Done_Btn.Content
                = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            VtT_TwitterComment_PopUp_Cancel_Btn.Content
                = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
            VtT_TwitterComment_PopUp_Speak_Btn.Content
                = Voice_to_Text.Resources.Strings.STR_SOFTKEY_UTILITY_OK_ATT_NORMAL;
            VtT_TwitterComment_PopUp_ErrCancel_Btn.Content
                = Voice_to_Text.Resources.Strings.COM_SOFT_CANCEL;
        }
    }
}
