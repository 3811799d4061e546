/*
 * Collects a user name and password for Twitter or Facebook and asks APIManager to sign in. On
 * success it stores the credentials in AppConfigManager and navigates back. The service is chosen
 * again from the query string on every navigation. The page subscribes to SNSSignInCompleted just
 * before starting and unsubscribes when the result arrives or the page is left. isSigningIn and
 * the disabled button keep a second attempt from starting while one is pending.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using ScanSearchWP7.DataModel;
using ScanSearchWP7.Inteface;
using ScanSearchWP7.Resources;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Views
{
    /// <summary>
    /// Signs in to Twitter or Facebook (?site=twitter|facebook) with a user name and password. A
    /// sign-in the service accepts saves both (the password encrypted) and goes back, which lets
    /// the share page go on to posting; a refused one says so and stays.
    /// </summary>
    public partial class SNSSignPage : PhoneApplicationPage
    {
        private APIManager.SNSType snsType = APIManager.SNSType.Twitter;
        private bool isSigningIn;
        /// <summary>
        /// Captured at the click so the handler saves exactly the credentials that were sent,
        /// whatever the boxes hold by then.
        /// </summary>
        private string username;
        private string password;

        public SNSSignPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string site;
            // Only the exact value "facebook" selects Facebook; a missing or other site,
            // "Facebook" included, gives Twitter.
            if (NavigationContext.QueryString.TryGetValue("site", out site) && site == "facebook")
                snsType = APIManager.SNSType.FaceBook;
            else
                snsType = APIManager.SNSType.Twitter;

            AppConfigManager config = AppConfigManager.sharedAppConfigManager;
            if (snsType == APIManager.SNSType.FaceBook)
            {
                siteTitle.Text = "Facebook";
                // Fills in the saved name only when the box is empty, so text already there, as on
                // returning to this page instance, is kept.
                if (String.IsNullOrEmpty(usernameBox.Text))
                    usernameBox.Text = config.FaceBookUsername;
            }
            else
            {
                siteTitle.Text = "Twitter";
                if (String.IsNullOrEmpty(usernameBox.Text))
                    usernameBox.Text = config.TwitterUsername;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // A result that arrives after the page is left is then not handled here, so nothing is
            // saved for it.
            APIManager.sharedAPIManager.SNSSignInCompleted -= sharedAPIManager_SNSSignInCompleted;
        }

        private void signInButton_Click(object sender, RoutedEventArgs e)
        {
            if (isSigningIn)
                return;

            username = usernameBox.Text.Trim();
            password = passwordBox.Password;
            if (String.IsNullOrEmpty(username))
            {
                MessageBox.Show(Strings.STR_CONTENTS_CAMERA_PLZINPUT_ATT_NORMAL);
                return;
            }
            if (String.IsNullOrEmpty(password))
            {
                MessageBox.Show(Strings.STR_CONTENTS_CAMERA_PLZINPUT2_ATT_NORMAL);
                return;
            }

            isSigningIn = true;
            signInButton.IsEnabled = false;
            statusText.Text = Strings.STR_SHARE_LOGGINGIN;
            progressBar.Visibility = Visibility.Visible;

            // Subscribed before the call: APIManager only polls the result for a subscriber.
            APIManager.sharedAPIManager.SNSSignInCompleted += sharedAPIManager_SNSSignInCompleted;
            APIManager.sharedAPIManager.SNSSignInAsync(snsType, username, password);
        }

        /// <summary>
        /// Raised on APIManager's worker thread.
        /// </summary>
        void sharedAPIManager_SNSSignInCompleted(object sender, bool success)
        {
            // Unsubscribing at once makes this handler run once per sign-in. Every click
            // subscribes again, so without this each attempt would add one more call.
            APIManager.sharedAPIManager.SNSSignInCompleted -= sharedAPIManager_SNSSignInCompleted;
            Dispatcher.BeginInvoke(() =>
            {
                // The busy state is reset for both outcomes, so a refused sign-in can be retried.
                isSigningIn = false;
                signInButton.IsEnabled = true;
                statusText.Text = "";
                progressBar.Visibility = Visibility.Collapsed;

                if (!success)
                {
                    Debug.WriteLine("SNSSignPage: sign-in refused for " + username);
                    MessageBox.Show(Strings.STR_CONTENTS_CAMERA_LOGINFAILED_ATT_NORMAL);
                    return;
                }

                AppConfigManager config = AppConfigManager.sharedAppConfigManager;
                if (snsType == APIManager.SNSType.FaceBook)
                {
                    config.FaceBookUsername = username;
                    config.FaceBookPassword = password;
                }
                else
                {
                    config.TwitterUsername = username;
                    config.TwitterPassword = password;
                }
                MessageBox.Show(Strings.STR_SHARE_INFOSAVED);

                // When this page is the first in the back stack, it stays open after saving.
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            });
        }
    }
}
