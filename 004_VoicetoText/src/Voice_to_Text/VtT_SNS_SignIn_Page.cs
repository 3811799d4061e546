/*
 * Drives a sign-in screen for a social network account, only Twitter in the shown code. On load it
 * reads the network type and the share popup's follow context from the navigation query, fills the
 * form from isolated storage, and shows a sign-in or sign-out app bar button. Sign-in goes through
 * VtT_SNS_AggreMgr, whose static result event is subscribed on load and removed on unload, and the
 * result handler stores the credentials and session values. The back key either cancels a pending
 * login or leaves the page, and sign-out deletes the stored files.
 */
namespace Voice_to_Text
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Voice_to_Text.Resources;

    public partial class VtT_SNS_SignIn_Page : PhoneApplicationPage
    {
        /// <summary>
        /// Static, so the network type and the share-popup values outlive one page instance and
        /// keep their old values when the page loads without a query string.
        /// </summary>
        private static string SNS_type = string.Empty;
        private static string _SNSWhere = string.Empty;
        private static string _SNSValue = string.Empty;
        private string TW_username = string.Empty;
        private string TW_password = string.Empty;
        private string _Where = string.Empty;
        private string _Value = string.Empty;
        /// <summary>
        /// Index 0 holds the saved user name and index 1 the saved password, both read on load.
        /// </summary>
        private string[] _strSaveAccList = new string[2];
        /// <summary>
        /// Set by the back key while a login is pending so that the later result is ignored instead
        /// of closing the page.
        /// </summary>
        private bool _boolSignIn_Cancel;
        private ApplicationBarIconButton AppBtn_Sign_In;
        private ApplicationBarIconButton AppBtn_Sign_Out;
        private VtT_SNS_AggreMgr _sns_mgr;

        public VtT_SNS_SignIn_Page()
        {
            this.InitializeComponent();
            this.init_MainPageStrings();
            // The strings are set before the bar is built, and both buttons exist from the start
            // so that Loaded, sign-out and the result handler can swap them without creating new
            // ones.
            this.ApplicationBar = new ApplicationBar();

            // ApplicationBar 아이콘버튼에는 Sign in, Sign out 2가지 종류가 있으므로 각각에 대해 2개의 버튼 객체 생성
            AppBtn_Sign_In = new ApplicationBarIconButton(new System.Uri("/Images/appbar.signin.rest.png", System.UriKind.Relative)) { Text = Strings.STR_CONTENTS_CAMERA_SIGNIN_ATT_NORMAL };
            AppBtn_Sign_Out = new ApplicationBarIconButton(new System.Uri("/Images/appbar.signout.rest.png", System.UriKind.Relative)) { Text = Strings.STR_OPTION_IM_SIGN_OUT };

            // Removing each handler before adding it means a handler is never attached twice to
            // the same button.
            AppBtn_Sign_In.Click -= VtT_SignIn_App;
            AppBtn_Sign_In.Click += VtT_SignIn_App;
            AppBtn_Sign_Out.Click -= VtT_SignOut_App;
            AppBtn_Sign_Out.Click += VtT_SignOut_App;

            this.ApplicationBar.Buttons.Add(AppBtn_Sign_In);
            // Sign-in stays disabled until the text-change handlers see both a user name and a
            // password.
            AppBtn_Sign_In.IsEnabled = false;
            this.SupportedOrientations = SupportedPageOrientation.Portrait | SupportedPageOrientation.Landscape;
        }

        private void VtT_SignIn_Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // The login result event is static, so without this removal the manager would keep
            // calling into a page that is gone.
            VtT_SNS_AggreMgr.VtT_SNS_AggreMgrLoginResultShow -= VtT_RegAcc_SignIn_Result;
        }

        private void VtT_SignIn_Page_Loaded(object sender, RoutedEventArgs e)
        {
            this._boolSignIn_Cancel = false;
            this.SignInWP7Progress.IsIndeterminate = false;
            this.SignInWP7Progress.Visibility = Visibility.Collapsed;
            // A fresh manager per load, and the subscription is paired with the removal in the
            // Unloaded handler.
            this._sns_mgr = new VtT_SNS_AggreMgr();
            VtT_SNS_AggreMgr.VtT_SNS_AggreMgrLoginResultShow += VtT_RegAcc_SignIn_Result;
            VtT_SignIn_PopUp.Visibility = Visibility.Collapsed;

            // SNS_type: 트위터,fb,cp 구분, _SNSWhere, _SNSValue: share to sns popup창에서 팔로잉시에 참고할 값,위치 정보 
            if (NavigationContext.QueryString.ContainsKey("SNS_Name"))
            {
                // All three keys are read once SNS_Name is present, so Where and Value must be
                // sent with it.
                SNS_type = NavigationContext.QueryString["SNS_Name"];
                _SNSWhere = NavigationContext.QueryString["Where"];
                _SNSValue = NavigationContext.QueryString["Value"];
                // Clearing the query keeps a later Loaded on the same page, such as a return from
                // another page, from reading them again; the static fields keep the values.
                NavigationContext.QueryString.Clear();
            }

            var isolateMgr = new VtT_IsolateSpace_Mgr();
            // Only Twitter fills the form, so any other type leaves the fields blank and the
            // button bar as built.
            if (SNS_type.Equals("Twitter"))
            {
                this.ApplicationName.Text = "TWITTER";
                this._strSaveAccList[0] = isolateMgr.VtT_Isolate_Load("LGE_SETTING", "Twitter_ID");
                // The password goes through the protected load, while the ID and the success flag
                // use the plain load.
                this._strSaveAccList[1] = isolateMgr.VtT_Isolate_LoadProtected("LGE_SETTING", "Twitter_Pass");

                // 기존 저장되어있는 계정 정보 
                if (!this._strSaveAccList[0].Equals(string.Empty) && !this._strSaveAccList[1].Equals(string.Empty))
                {
                    this.VtT_SNS_SignIn_UserName.Text = this._strSaveAccList[0];
                    this.VtT_SNS_SignIn_Password.Password = this._strSaveAccList[1];
                    // The stored flag, not the mere presence of credentials, decides whether the
                    // account counts as signed in and gets a sign-out button in place of sign-in.
                    if (isolateMgr.VtT_Isolate_Load("LGE_SETTING", "Twitter_SuccFail").Equals("Success"))
                    {
                        this.SaveAcc_InfoTextBox.Text = Strings.STR_POPUPMESSAGE_UTILITY_THEAPP_ATT_NORMAL;

                        this.ApplicationBar.Buttons.Clear();
                        this.ApplicationBar.Buttons.Add(AppBtn_Sign_Out);
                    }
                    else
                    {
                        this.SaveAcc_InfoTextBox.Text = Strings.STR_CONTENTS_UTILITY_MAKE_ATT_NORMAL;
                    }
                }
                else
                {
                    this.SaveAcc_InfoTextBox.Text = Strings.STR_POPUPMESSAGE_UTILITY_THEAPP_ATT_NORMAL;
                }
            }

            this.SignInLayoutRoot.Visibility = Visibility.Visible;
        }

        private void VtT_SignIn_App(object sender, EventArgs e)
        {
            // Moves focus off the input boxes so the on-screen keyboard closes before the progress
            // overlay shows.
            VtT_HidedListBox.Focus();
            this.PostingMsgPopUp.Text = Strings.STR_CONTENTS_UTILITY_WE_ATT_NORMAL;
            this.VtT_SignIn_Grid_PopUp.Visibility = Visibility.Visible;
            this.VtT_SignIn_Text_Grid_PopUp.Visibility = Visibility.Visible;
            this.SignInWP7Progress.IsIndeterminate = true;
            this.SignInWP7Progress.Visibility = Visibility.Visible;
            // Disabled so a second tap can't start another login while one is pending; the result
            // handler and the back key turn it back on.
            this.AppBtn_Sign_In.IsEnabled = false;
            if (SNS_type.Equals("Twitter"))
            {
                // Cleared here so that a cancel from an earlier attempt doesn't hide this
                // attempt's result.
                this._boolSignIn_Cancel = false;
                this._sns_mgr.GALRALIO_VtT_SNS_Login(this.VtT_SNS_SignIn_UserName.Text, this.VtT_SNS_SignIn_Password.Password, 1);
            }
        }

        private void VtT_SignOut_App(object sender, EventArgs e)
        {
            VtT_HidedListBox.Focus();
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (SNS_type.Equals("Twitter"))
                    {
                        this.ApplicationBar.Buttons.Clear();
                        this.ApplicationBar.Buttons.Add(AppBtn_Sign_In);

                        this.VtT_SNS_SignIn_UserName.Text = string.Empty;

                        this.VtT_SNS_SignIn_Password.Password = string.Empty;

                        // These seven files are the ones the result handler writes for Twitter, so
                        // deleting them removes every stored trace of the account; if one delete
                        // throws, the later ones are skipped and the exception is swallowed.
                        store.DeleteFile(Path.Combine("LGE_SETTING", "Twitter_SuccFail"));
                        store.DeleteFile(Path.Combine("LGE_SETTING", "Twitter_ID"));
                        store.DeleteFile(Path.Combine("LGE_SETTING", "Twitter_Pass"));
                        store.DeleteFile(Path.Combine("LGE_SETTING", "TWSession_Key"));
                        store.DeleteFile(Path.Combine("LGE_SETTING", "TWSession_ID"));
                        store.DeleteFile(Path.Combine("LGE_SETTING", "TWUser_ID"));
                        store.DeleteFile(Path.Combine("LGE_SETTING", "TWUser_Name"));
                        this.SaveAcc_InfoTextBox.Text = Strings.STR_POPUPMESSAGE_UTILITY_THEAPP_ATT_NORMAL;
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        private void VtT_SNS_SignIn_UserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The same rule is in the password handler, because either field can change and both
            // must be non-empty to enable sign-in.
            if (this.VtT_SNS_SignIn_UserName.Text != string.Empty && this.VtT_SNS_SignIn_Password.Password != string.Empty)
            {
                this.AppBtn_Sign_In.IsEnabled = true;
            }
            else
            {
                this.AppBtn_Sign_In.IsEnabled = false;
            }
        }

        private void VtT_SNS_SignIn_Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.VtT_SNS_SignIn_UserName.Text != string.Empty && this.VtT_SNS_SignIn_Password.Password != string.Empty)
            {
                this.AppBtn_Sign_In.IsEnabled = true;
            }
            else
            {
                this.AppBtn_Sign_In.IsEnabled = false;
            }
        }

        private void VtT_SignIn_ErrorTry_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Retry sends the same user name and password again without reopening the form
            // overlay, and it leaves the cancel flag unchanged.
            this.VtT_SignIn_PopUp.Visibility = Visibility.Collapsed;
            this.AppBtn_Sign_In.IsEnabled = false;
            VtT_HidedListBox.Focus();
            this.SignInWP7Progress.IsIndeterminate = true;
            this.SignInWP7Progress.Visibility = Visibility.Visible;
            if (SNS_type.Equals("Twitter"))
            {
                this._sns_mgr.GALRALIO_VtT_SNS_Login(this.VtT_SNS_SignIn_UserName.Text, this.VtT_SNS_SignIn_Password.Password, 1);
            }
        }

        private void VtT_SignIn_ErrorCancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.SignInLayoutRoot.Visibility = Visibility.Collapsed;
            this.AppBtn_Sign_In.IsEnabled = true;
            this.VtT_SignIn_PopUp.Visibility = Visibility.Collapsed;
            this.VtT_SignIn_PopUp.Visibility = Visibility.Collapsed;
            // Cancel from the error popup leaves the page instead of going back to the form.
            this.NavigationService.GoBack();
        }

        private void VtT_RegAcc_SignIn_Result(string strResult, string[] BasicInfo)
        {
            // The result can arrive off the UI thread, so all control and storage work runs
            // through the dispatcher.
            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                    {
                        // A login cancelled by the back key still reports here, and this return
                        // keeps it from saving data or navigating.
                        if (this._boolSignIn_Cancel)
                        {
                            return;
                        }

                        this.SignInWP7Progress.IsIndeterminate = false;
                        this.SignInWP7Progress.Visibility = Visibility.Collapsed;
                        var isolateMgr = new VtT_IsolateSpace_Mgr();

                        if (strResult.Equals("success"))
                        {
                            this.PostingMsgPopUp.Text = Strings.STR_CONTENTS_UTILITY_AND_ATT_NORMAL;
                            this.AppBtn_Sign_In.IsEnabled = true;
                            // Keys are the type name plus a suffix, for example "Twitter" gives
                            // "Twitter_ID", which matches the names Loaded reads and sign-out
                            // deletes.
                            isolateMgr.VtT_Isolate_Save("LGE_SETTING", SNS_type + "_SuccFail", "Success");
                            isolateMgr.VtT_Isolate_Save("LGE_SETTING", SNS_type + "_ID", this.VtT_SNS_SignIn_UserName.Text);
                            isolateMgr.VtT_Isolate_SaveProtected("LGE_SETTING", SNS_type + "_Pass", this.VtT_SNS_SignIn_Password.Password);
                            if (SNS_type.Equals("Twitter"))
                            {
                                // BasicInfo is read by position: 0 session key, 1 session ID, 2
                                // user ID, 3 user name.
                                isolateMgr.VtT_Isolate_Save("LGE_SETTING", "TWSession_Key", BasicInfo[0]);
                                isolateMgr.VtT_Isolate_Save("LGE_SETTING", "TWSession_ID", BasicInfo[1]);
                                isolateMgr.VtT_Isolate_Save("LGE_SETTING", "TWUser_ID", BasicInfo[2]);
                                isolateMgr.VtT_Isolate_Save("LGE_SETTING", "TWUser_Name", BasicInfo[3]);
                            }

                            // Success returns to the calling page, and the popup reset below still
                            // runs first.
                            this.NavigationService.GoBack();
                        }

                        else if (strResult.Equals("connectfail"))
                        {
                            MessageBox.Show(Strings.STR_CONTENTS_UTILITY_NOCONNECTION_ATT_NORMAL + "\n" + Strings.STR_CONTENTS_UTILITY_YOU_ATT_NORMAL);
                        }

                        // Login failed: invalid user or password
                        else if (strResult.Equals("loginfail"))
                        {
                            this.SaveAcc_InfoTextBox.Text = Strings.STR_CONTENTS_UTILITY_MAKE_ATT_NORMAL;

                            // A failed login still saves the credentials with the flag "Fail", so
                            // the next load fills the form again and shows the make-account text
                            // instead of the sign-out button.
                            isolateMgr.VtT_Isolate_Save("LGE_SETTING", SNS_type + "_SuccFail", "Fail");
                            isolateMgr.VtT_Isolate_Save("LGE_SETTING", SNS_type + "_ID", this.VtT_SNS_SignIn_UserName.Text);
                            isolateMgr.VtT_Isolate_SaveProtected("LGE_SETTING", SNS_type + "_Pass", this.VtT_SNS_SignIn_Password.Password);
                        }

                        // 취소 
                        else if (strResult.Equals("cancel"))
                        {
                        }
                        else
                        {
                            MessageBox.Show(Strings.STR_CONTENTS_UTILITY_CANTACCESS_ATT_NORMAL);
                        }

                        // Every result that is not ignored, "cancel" and unknown ones included,
                        // ends here by hiding both overlays and enabling sign-in.
                        this.VtT_SignIn_Grid_PopUp.Visibility = Visibility.Collapsed;
                        this.VtT_SignIn_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
                        this.AppBtn_Sign_In.IsEnabled = true;
                    });
        }

        private void VtT_SignIn_Page_BackKeyPress(object sender, CancelEventArgs e)
        {
            // While the error popup is up, the back key is swallowed and only closes the popup
            // through the reset below.
            if (this.VtT_SignIn_PopUp.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
            }
            else if (this.VtT_SignIn_Text_Grid_PopUp.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                // With the progress overlay up, back cancels the pending login and sets the flag
                // so a result that still arrives is dropped.
                this._sns_mgr.GALRALIO_VtT_SNS_Cancel();
                this._boolSignIn_Cancel = true;
            }
            else
            {
                // Otherwise navigation goes ahead and the layout is hidden first.
                this.SignInLayoutRoot.Visibility = Visibility.Collapsed;
            }

            // In all three cases every overlay is hidden and sign-in is enabled again, even when
            // the fields are empty.
            this.SignInWP7Progress.IsIndeterminate = false;
            this.SignInWP7Progress.Visibility = Visibility.Collapsed;
            this.VtT_SignIn_PopUp.Visibility = Visibility.Collapsed;
            this.VtT_SignIn_Grid_PopUp.Visibility = Visibility.Collapsed;
            this.VtT_SignIn_Text_Grid_PopUp.Visibility = Visibility.Collapsed;
            this.AppBtn_Sign_In.IsEnabled = true;
        }

        private void init_MainPageStrings()
        {
            this.VtT_SNS_SignIn_UserName_TextBlock.Text = Strings.STR_FORMSTITLE_DS_USERNAME2_COMMON_NORMAL;
            this.VtT_SNS_SignIn_Password_TextBlock.Text = Strings.STR_FORMSTITLE_COMMON_PASSWORD_COMMON_NORMAL;
            this.PostingMsgPopUp.Text = Strings.STR_CONTENTS_UTILITY_WE_ATT_NORMAL;
            this.VtT_SignIn_ErrorTry_Btn.Content = Strings.STR_CONTENTS_UTILITY_TRY_ATT_NORMAL;
            this.VtT_SignIn_ErrorCancel_Btn.Content = Strings.COM_SOFT_CANCEL;
        }
    }
}
