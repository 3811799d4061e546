/*
 * Offers SMS, email, Twitter and Facebook sharing for one item, which callers place in the static
 * currentShareItem before navigating here. SMS and email build a one-line text from a POIItem or a
 * MatchingResultItem and launch the phone's compose task. Twitter and Facebook go to a sign-in
 * page when no username is stored and to a posting page otherwise, recording that step in the
 * static previousStatus. On each return, OnNavigatedTo uses that status to move from a finished
 * sign-in on to posting, or goes back at once when there is nothing to share. The
 * isEventProcessing flag lets only one button act per visit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using ScanSearchWP7.DataModel;
using ScanSearchWP7.Inteface;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Views
{
    public partial class ShareListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set by the first button press and cleared in OnNavigatedTo, so further presses are
        /// ignored until the page is shown again.
        /// </summary>
        private bool isEventProcessing;
        /// <summary>
        /// Static, so the item outlives navigation to the sign-in and posting pages and is shared
        /// by every instance of this page.
        /// </summary>
        private static Object _currentShareItem;
        public static Object currentShareItem
        {
            get { return _currentShareItem; }
            // Assigning a new item restarts the flow, so a sign-in state left over from an earlier
            // item is not resumed.
            set { _currentShareItem = value; previousStatus = Status.UNKNOWN; }
        }
        private enum Status
        {
            /// <summary>
            /// The share step last started from this page, which OnNavigatedTo reads when the user
            /// comes back.
            /// </summary>
            UNKNOWN = 0, TWITTER_LOGGING_IN, FACEBOOK_LOGGING_IN, TWITTER_POSTING, FACEBOOK_POSTING
        }
        private static Status previousStatus;
        // Constructor
        public ShareListPage()
        {
            InitializeComponent();
            this.title.Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_SHARE.ToUpper();
            // Creating a new page instance also clears the status, so the flow resumes only within
            // an existing instance.
            previousStatus = Status.UNKNOWN;
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            Debug.WriteLine("ShareListPage.OnNavigatedFrom");
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Debug.WriteLine("ShareListPage.OnNavigatedTo");

            // Re-enables the share buttons each time the page is shown.
            isEventProcessing = false;

            // With no item there is nothing to share: the page goes back if the back stack allows
            // it and otherwise stays; any failure is swallowed.
            if (currentShareItem == null)
            {
                try
                {
                    PhoneApplicationFrame rootframe = (PhoneApplicationFrame)Application.Current.RootVisual;
                    if (rootframe.CanGoBack)
                    {
                        rootframe.GoBack();
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Coming back from a posting page leaves the user on this page and leaves the
                // status unchanged.
                if (previousStatus == Status.TWITTER_POSTING)
                {
                }
                else if (previousStatus == Status.FACEBOOK_POSTING)
                {
                }
                else if (previousStatus == Status.TWITTER_LOGGING_IN &&
                        APIManager.sharedAPIManager.twitterLoggedIn)
                {
                    // A successful sign-in continues to posting automatically. If the login flag
                    // is still false, no branch matches and the page simply shows again.
                    previousStatus = Status.TWITTER_POSTING;
                    NavigationService.Navigate(
                        new Uri("/Views/SNSPostingPage.xaml?site=twitter", UriKind.Relative));
                }
                else if (previousStatus == Status.FACEBOOK_LOGGING_IN &&
                        APIManager.sharedAPIManager.facebookLoggedIn)
                {
                    previousStatus = Status.FACEBOOK_POSTING;
                    NavigationService.Navigate(
                        new Uri("/Views/SNSPostingPage.xaml?site=facebook", UriKind.Relative));
                }
            }
        }
        private void MessagingButton_Click(object sender, RoutedEventArgs e)
        {
            if (isEventProcessing)
                return;
            isEventProcessing = true;
            try
            {
                // Only POIItem and MatchingResultItem are handled; any other type composes
                // nothing, yet the buttons stay blocked until the next visit.
                if (currentShareItem is POIItem)
                {
                    POIItem poi = currentShareItem as POIItem;
                    SmsComposeTask smsComposeTask = new SmsComposeTask();
                    // The body is one line; for example, Title "A", Address "B" and Telephone "C"
                    // give "A - B (C)".
                    smsComposeTask.Body = String.Format("{0} - {1} ({2})", poi.Title, poi.Address, poi.Telephone);
                    smsComposeTask.Show();
                }
                else if (currentShareItem is MatchingResultItem)
                {
                    MatchingResultItem result = currentShareItem as MatchingResultItem;
                    SmsComposeTask smsComposeTask = new SmsComposeTask();
                    // For search results, the two subtitles take the places of address and
                    // telephone in the same format.
                    smsComposeTask.Body = String.Format("{0} - {1} ({2})", result.Title, result.SubTitle1, result.SubTitle2);
                    smsComposeTask.Show();
                }
            }
            catch (Exception exc)
            {
                // Failures here are only logged, whereas the email handler shows them in a message
                // box.
                Debug.WriteLine(exc.Message);
            }
        }
        private void TwitterButton_Click(object sender, RoutedEventArgs e)
        {
            if (isEventProcessing)
                return;
            isEventProcessing = true;
            // An empty or missing stored username is treated as not signed in.
            String username = ScanSearchWP7.DataModel.AppConfigManager.sharedAppConfigManager.TwitterUsername;
            if (String.IsNullOrEmpty(username))
            {
                // The status is set before navigating, so OnNavigatedTo knows on return that a
                // sign-in was in progress.
                previousStatus = Status.TWITTER_LOGGING_IN;
                try
                {
                    NavigationService.Navigate(
                        new Uri("/Views/SNSSignPage.xaml?site=twitter", UriKind.Relative)
                    );
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // When a username is already stored, the sign-in page is skipped and the status is
                // set to posting, so returning from the posting page triggers nothing further.
                previousStatus = Status.TWITTER_POSTING;
                try
                {
                    NavigationService.Navigate(
                       new Uri("/Views/SNSPostingPage.xaml?site=twitter", UriKind.Relative)
                    );
                }
                catch (Exception)
                {
                }
            }

        }
        private void FacebookButton_Click(object sender, RoutedEventArgs e)
        {
            if (isEventProcessing)
                return;
            isEventProcessing = true;

            // Same flow as Twitter, but using the Facebook username and site=facebook in the page
            // query.
            String username = ScanSearchWP7.DataModel.AppConfigManager.sharedAppConfigManager.FaceBookUsername;
            if (String.IsNullOrEmpty(username))
            {
                previousStatus = Status.FACEBOOK_LOGGING_IN;
                try
                {
                    NavigationService.Navigate(
                        new Uri("/Views/SNSSignPage.xaml?site=facebook", UriKind.Relative)
                    );
                }
                catch (Exception)
                {
                }
            }
            else
            {
                previousStatus = Status.FACEBOOK_POSTING;
                try
                {
                    NavigationService.Navigate(
                       new Uri("/Views/SNSPostingPage.xaml?site=facebook", UriKind.Relative)
                    );
                }
                catch (Exception)
                {
                }
            }

        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            if (isEventProcessing)
                return;
            isEventProcessing = true;
            try
            {
                if (currentShareItem is POIItem)
                {
                    POIItem poi = currentShareItem as POIItem;
                    EmailComposeTask emailComposeTask = new EmailComposeTask();
                    // Subject and recipient are left empty for the user to fill in on the compose
                    // screen.
                    emailComposeTask.Subject = "";
                    emailComposeTask.To = "";
                    emailComposeTask.Body = String.Format("{0} - {1} ({2})", poi.Title, poi.Address, poi.Telephone);
                    emailComposeTask.Show();
                }
                else if (currentShareItem is MatchingResultItem)
                {
                    MatchingResultItem result = currentShareItem as MatchingResultItem;
                    EmailComposeTask emailComposeTask = new EmailComposeTask();
                    emailComposeTask.Subject = "";
                    emailComposeTask.Body = String.Format("{0} - {1} ({2})", result.Title, result.SubTitle1, result.SubTitle2);
                    emailComposeTask.Show();
                }
            }
            catch (Exception exc)
            {
                // Errors are shown to the user in a message box.
                MessageBox.Show(exc.Message);
            }
        }
    }
}
