/*
 * Shows the details of one matching result, picked by the "sel" query value from the shared
 * MatchingResultManager, and goes back if no result is found. The result becomes the page's
 * DataContext for the XAML bindings. The buy link is shown only when both a buy title and a buy
 * URL exist. Link handlers open the web browser task with the result's title in a search query,
 * and the share and upload handlers pass the result on to other pages. The favorite flag lives on
 * a MyListManager item looked up by MyListId, and updateFavoriteIcon keeps the image and the
 * second application bar button in step with it.
 */
using Microsoft.Phone.Controls;
using ScanSearchWP7.DataModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Tasks;
using System.Windows.Input;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Views
{
    public partial class DetailBookPage : PhoneApplicationPage
    {
        public MatchingResultItem matchingResult { get; set; }

        public DetailBookPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string index = "";
            MatchingResultItem item = null;

            MatchingResultManager mgr = MatchingResultManager.sharedMatchingResultManager;
            // A missing "sel" leaves item null. A value that is not numeric makes int.Parse throw,
            // because this parse sits outside the try.
            if (this.NavigationContext.QueryString.TryGetValue("sel", out index))
            {
                item = mgr.GetMatchingResultItem(int.Parse(index));
            }

            if (item == null)
            {
                // Any failure while going back is swallowed. The return below still makes sure
                // nothing runs with a null item.
                try
                {
                    PhoneApplicationFrame frame = (PhoneApplicationFrame)App.Current.RootVisual;
                    if (frame.CanGoBack)
                    {
                        frame.GoBack();
                    }
                }
                catch
                {
                }
                return;
            }

            // Buy Link visiable 여부     
            if (
                (!String.IsNullOrEmpty(item.BuyTitle) && !String.IsNullOrEmpty(item.BuyUrl))
                )
            {
                this.buyLinkRegion.Visibility = Visibility.Visible;
            }
            else
            {
                this.buyLinkRegion.Visibility = Visibility.Collapsed;
            }

            this.matchingResult = item;
            // Setting the DataContext lets the page's bindings read the result's fields directly.
            this.DataContext = item;

            // An object type not listed here leaves objectTypeName with whatever text it already
            // had.
            switch (this.matchingResult.objectType)
            {
                case ObjectType.BOOK:
                    {
                        this.objectTypeName.Text = "BOOK";
                    }
                    break;
                case ObjectType.MOVIE:
                    {
                        this.objectTypeName.Text = "MOVIE";
                    }
                    break;
                case ObjectType.MUSIC:
                    {
                        this.objectTypeName.Text = "MUSIC";
                    }
                    break;
                case ObjectType.PRODUCT:
                    {
                        this.objectTypeName.Text = "PRODUCT";
                    }
                    break;
            }

            updateFavoriteIcon();
        }

        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void Tab_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        private void BingLinkMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            // The title is URL-encoded and placed in the search template, and the formatted
            // address is passed through UrlEncode again before it goes to the task. The other link
            // handlers follow the same pattern with their own templates.
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://m.bing.com/CommonPage.aspx?Q={0}&d=&dl=&pq=&a=results&MID=1", HttpUtility.UrlEncode(matchingResult.Title)));
            webBrowserTask.Show();
        }

        private void GoogleLinkMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://www.google.com/m?q={0}", HttpUtility.UrlEncode(matchingResult.Title)));
            webBrowserTask.Show();
        }

        private void YahooLinkMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://us.m.yahoo.com/w/search;_ylt=A2KIPmk2AI9MLVIAXQDwOS4J?submit=oneSearch&.intl=us&.lang=en&.tsrc=yahoo&.sep=fp&p={0}&x=0&y=0", HttpUtility.UrlEncode(matchingResult.Title)));

            webBrowserTask.Show();
        }

        private void WikipediaLinkMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://en.m.wikipedia.org/wiki?search={0}", HttpUtility.UrlEncode(matchingResult.Title)));
            webBrowserTask.Show();
        }

        private void BuyLinkMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            // This handler is reachable only while buyLinkRegion is visible, and OnNavigatedTo
            // shows that region only when BuyUrl is non-empty. The URL is trimmed before it is
            // encoded.
            webBrowserTask.URL = HttpUtility.UrlEncode(matchingResult.BuyUrl.Trim());

            webBrowserTask.Show();
        }

        private void BarnesandnoblesLinkMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = HttpUtility.UrlEncode(string.Format("http://productsearch.barnesandnoble.com/search/results.aspx?WRD={0}", HttpUtility.UrlEncode(matchingResult.Title)));

            webBrowserTask.Show();
        }

        private EmailComposeTask email_task = new EmailComposeTask();

        /// <summary>
        /// The result is handed over through the root frame's DataContext rather than through the
        /// query string. BeginInvoke defers the navigation until after the current click handler
        /// returns.
        /// </summary>
        private void uploadClick(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    this.NavigationService.Navigate(new Uri("/Views/SNSPostingPage.xaml", UriKind.Relative));

                    PhoneApplicationFrame frame = App.Current.RootVisual as PhoneApplicationFrame;
                    frame.DataContext = this.matchingResult;
                }
                catch (Exception exp)
                {
                    ScanSearchWP7.Utils.Debug.WriteLine(exp.Message);
                }
            });
        }

        private void shareClick(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // The result is stored in ShareListPage's static field before navigating, so
                    // that the share page can find it.
                    ShareListPage.currentShareItem = matchingResult;
                    this.NavigationService.Navigate(new Uri("/Views/ShareListPage.xaml", UriKind.Relative));
                }
                catch (Exception exp)
                {
                    ScanSearchWP7.Utils.Debug.WriteLine(exp.Message);
                }
            });
        }

        private void historyClick(object sender, EventArgs e)
        {
            // The try only covers queuing the work. An exception thrown inside the deferred
            // navigation is not caught here.
            try
            {
                Dispatcher.BeginInvoke(() =>
                {
                    Uri url = new Uri("/Views/FavoriteView.xaml", UriKind.Relative);
                    this.NavigationService.Navigate(url);
                });
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Clears the flag explicitly instead of toggling it, then saves and refreshes the icon.
        /// When no list item matches MyListId, nothing changes.
        /// </summary>
        private void removeClick(object sender, EventArgs e)
        {
            Debug.WriteLine("Remove MyListItem to favorite ");

            MyListManager mgr = MyListManager.sharedMyListManager;
            MyListItem myListItem = mgr.GetMyListItem(this.matchingResult.MyListId);
            if (myListItem != null)
            {
                myListItem.IsFavorite = false;
                mgr.SaveToFile();
                updateFavoriteIcon();
            }
        }

        /// <summary>
        /// The counterpart of removeClick. It sets the flag, saves it, and refreshes the icon and
        /// button.
        /// </summary>
        private void addClick(object sender, EventArgs e)
        {
            Debug.WriteLine("Add MyListItem to favorite ");

            MyListManager mgr = MyListManager.sharedMyListManager;
            MyListItem myListItem = mgr.GetMyListItem(this.matchingResult.MyListId);
            if (myListItem != null)
            {
                myListItem.IsFavorite = true;
                mgr.SaveToFile();
                updateFavoriteIcon();
            }
        }

        /// <summary>
        /// Toggles the favorite flag. The icon is refreshed even when no list item was found, and
        /// in that case the refresh does nothing either.
        /// </summary>
        private void addToFavorite_Click(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("Add MyListItem to favorite ");

            MyListManager mgr = MyListManager.sharedMyListManager;
            MyListItem myListItem = mgr.GetMyListItem(this.matchingResult.MyListId);
            if (myListItem != null)
            {
                myListItem.IsFavorite = !myListItem.IsFavorite;
                mgr.SaveToFile();
            }
            updateFavoriteIcon();
        }

        /// <summary>
        /// The icon depends on two things, the favorite state and the theme. For example, a
        /// favorite in the light theme uses the WBon image, and a non-favorite in the dark theme
        /// uses BBoff.
        /// </summary>
        private void updateFavoriteIcon()
        {
            MyListManager mgr = MyListManager.sharedMyListManager;
            MyListItem myListItem = mgr.GetMyListItem(this.matchingResult.MyListId);
            if (myListItem != null)
            {

                ImageSourceConverter converter = new ImageSourceConverter();

                string imgSrc;
                if (myListItem.IsFavorite)
                {
                    if (App.isLightTheme)
                    {
                        imgSrc = @"../Images/Icon/SDV_favorites_WBon.png";
                    }
                    else
                    {
                        imgSrc = @"../Images/Icon/SDV_favorites_BBon.png";
                    }

                    // The button is replaced with a new object rather than edited, so each click
                    // handler is attached to a fresh button and handlers do not pile up. This
                    // assumes the ApplicationBar has at least two buttons.
                    this.ApplicationBar.Buttons[1] = new Microsoft.Phone.Shell.ApplicationBarIconButton()
                    {
                        IconUri = new Uri("/Images/Icon/appbar.favs.out.rest.png", UriKind.Relative),
                        Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_REMOVE_FROM_FAVORITE
                    };
                    ((this.ApplicationBar.Buttons[1] as Microsoft.Phone.Shell.ApplicationBarIconButton)).
                    Click += removeClick;
                }
                else
                {
                    if (App.isLightTheme)
                    {
                        imgSrc = @"../Images/Icon/SDV_favorites_WBoff.png";
                    }
                    else
                    {
                        imgSrc = @"../Images/Icon/SDV_favorites_BBoff.png";
                    }

                    // A result that is not yet a favorite gets an add button wired to addClick,
                    // which mirrors the remove button above.
                    this.ApplicationBar.Buttons[1] = new Microsoft.Phone.Shell.ApplicationBarIconButton()
                    {
                        IconUri = new Uri("/Images/Icon/appbar.favs.addto.rest.png", UriKind.Relative),
                        Text = ScanSearchWP7.Resources.Strings.STR_COM_SOFT_ADD
                    };

                    ((this.ApplicationBar.Buttons[1] as Microsoft.Phone.Shell.ApplicationBarIconButton)).
                        Click += addClick;
                }

                this.addToFavoriteImage.Source = (ImageSource)converter.ConvertFromString(imgSrc);
            }
        }
    }
}
