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
    /// Posts a place or a scanned item to Twitter or Facebook with the saved account. The share
    /// page opens it with ?site=twitter|facebook for ShareListPage.currentShareItem; the detail
    /// page's upload opens it without a site, handing the item on the frame's DataContext, and the
    /// item then goes to the account that is set up (Twitter first). The text can be edited before
    /// Send. Without a session from this run it signs in with the saved password first.
    /// </summary>
    public partial class SNSPostingPage : PhoneApplicationPage
    {
        private APIManager.SNSType snsType = APIManager.SNSType.Twitter;
        private bool isUpload;
        private bool isPosting;

        public SNSPostingPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            AppConfigManager config = AppConfigManager.sharedAppConfigManager;
            string site;
            object item;
            if (NavigationContext.QueryString.TryGetValue("site", out site))
            {
                snsType = (site == "facebook") ? APIManager.SNSType.FaceBook : APIManager.SNSType.Twitter;
                item = ShareListPage.currentShareItem;
            }
            else
            {
                isUpload = true;
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                item = frame.DataContext ?? ShareListPage.currentShareItem;
                if (String.IsNullOrEmpty(config.TwitterUsername) && !String.IsNullOrEmpty(config.FaceBookUsername))
                    snsType = APIManager.SNSType.FaceBook;
                else
                    snsType = APIManager.SNSType.Twitter;
            }

            siteTitle.Text = (snsType == APIManager.SNSType.FaceBook) ? "Facebook" : "Twitter";
            if (String.IsNullOrEmpty(messageBox.Text))
                messageBox.Text = MakeMessage(item);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            APIManager.sharedAPIManager.SNSSignInCompleted -= sharedAPIManager_SNSSignInCompleted;
            APIManager.sharedAPIManager.SNSPostCompleted -= sharedAPIManager_SNSPostCompleted;
        }

        /// <summary>
        /// The text the share page sends by SMS and e-mail: "title - address (phone)" for a place,
        /// "title - subtitle 1 (subtitle 2)" for a scanned item.
        /// </summary>
        static string MakeMessage(object item)
        {
            if (item is POIItem)
            {
                POIItem poi = item as POIItem;
                return String.Format("{0} - {1} ({2})", poi.Title, poi.Address, poi.Telephone);
            }
            if (item is MatchingResultItem)
            {
                MatchingResultItem result = item as MatchingResultItem;
                return String.Format("{0} - {1} ({2})", result.Title, result.SubTitle1, result.SubTitle2);
            }
            return "";
        }

        string Username
        {
            get
            {
                AppConfigManager config = AppConfigManager.sharedAppConfigManager;
                return (snsType == APIManager.SNSType.FaceBook) ? config.FaceBookUsername : config.TwitterUsername;
            }
        }

        string Password
        {
            get
            {
                AppConfigManager config = AppConfigManager.sharedAppConfigManager;
                return (snsType == APIManager.SNSType.FaceBook) ? config.FaceBookPassword : config.TwitterPassword;
            }
        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            if (isPosting)
                return;

            // No account yet: sign in first; coming back here the account is set.
            if (String.IsNullOrEmpty(Username))
            {
                NavigationService.Navigate(new Uri(String.Format("/Views/SNSSignPage.xaml?site={0}",
                    (snsType == APIManager.SNSType.FaceBook) ? "facebook" : "twitter"), UriKind.Relative));
                return;
            }

            isPosting = true;
            sendButton.IsEnabled = false;
            statusText.Text = isUpload ? Strings.STR_POPUPMESSAGE_MESSAGE_UPLOADING_COMMON_NORMAL : Strings.STR_CONTENTS_CAMERA_POSTING_ATT_NORMAL;
            progressBar.Visibility = Visibility.Visible;

            APIManager api = APIManager.sharedAPIManager;
            bool loggedIn = (snsType == APIManager.SNSType.FaceBook) ? api.facebookLoggedIn : api.twitterLoggedIn;
            if (loggedIn)
            {
                Post();
            }
            else
            {
                api.SNSSignInCompleted += sharedAPIManager_SNSSignInCompleted;
                api.SNSSignInAsync(snsType, Username, Password);
            }
        }

        void Post()
        {
            APIManager.sharedAPIManager.SNSPostCompleted += sharedAPIManager_SNSPostCompleted;
            APIManager.sharedAPIManager.SNSPostAsync(snsType, Username, Password, messageBox.Text);
        }

        /// <summary>
        /// Raised on APIManager's worker thread.
        /// </summary>
        void sharedAPIManager_SNSSignInCompleted(object sender, bool success)
        {
            APIManager.sharedAPIManager.SNSSignInCompleted -= sharedAPIManager_SNSSignInCompleted;
            Dispatcher.BeginInvoke(() =>
            {
                if (success)
                {
                    Post();
                    return;
                }
                Finish();
                MessageBox.Show(Strings.STR_CONTENTS_CAMERA_LOGINFAILED_ATT_NORMAL);
            });
        }

        /// <summary>
        /// Raised on APIManager's worker thread.
        /// </summary>
        void sharedAPIManager_SNSPostCompleted(object sender, bool success)
        {
            APIManager.sharedAPIManager.SNSPostCompleted -= sharedAPIManager_SNSPostCompleted;
            Dispatcher.BeginInvoke(() =>
            {
                Finish();
                if (!success)
                {
                    Debug.WriteLine("SNSPostingPage: posting failed");
                    MessageBox.Show(Strings.STR_CONTENTS_CAMERA_POSTINGFAILURE_ATT_NORMAL);
                    return;
                }
                MessageBox.Show(Strings.STR_CONTENTS_CAMERA_SUCCESSFULLY_ATT_NORMAL);
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            });
        }

        void Finish()
        {
            isPosting = false;
            sendButton.IsEnabled = true;
            statusText.Text = "";
            progressBar.Visibility = Visibility.Collapsed;
        }
    }
}
