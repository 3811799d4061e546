// Stand-in for the phone's frame, pages and navigation (Microsoft.Phone.Controls, System.Windows.Navigation).
// A page is found from its .xaml URI (the x:Class of the embedded XAML); navigation runs through the dispatcher.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Refresh, Reset }

    public partial class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri, NavigationMode mode) { Content = content; Uri = uri; NavigationMode = mode; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public partial class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public partial class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed partial class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed partial class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public Uri CurrentSource { get { return frame.CurrentSource; } }
        public Uri Source { get { return frame.CurrentSource; } }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
    }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The phone's PageOrientation also has PortraitDown, which is missing here.
    /// </summary>
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public partial class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
        public PageOrientation Orientation { get; private set; }
    }

    public partial class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }
        SupportedPageOrientation supportedOrientations;
        /// <summary>A landscape-only page is shown turned, as on the phone: LandscapeLeft unless it says otherwise.</summary>
        public SupportedPageOrientation SupportedOrientations
        {
            get { return supportedOrientations; }
            set { supportedOrientations = value; if (value == SupportedPageOrientation.Landscape && Orientation == PageOrientation.None) Orientation = PageOrientation.LandscapeLeft; }
        }
        public PageOrientation Orientation { get; set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { BackKeyPress?.Invoke(this, e); }
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { OrientationChanged?.Invoke(this, e); }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal bool NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); return e.Cancel; }

        /// <summary>The hardware Back key: true when the page cancelled it.</summary>
        internal bool PressBack()
        {
            var e = new CancelEventArgs();
            OnBackKeyPress(e);
            return e.Cancel;
        }
    }

    public partial class PhoneApplicationFrame : ContentControl
    {
        /// <summary>
        /// The phone's frame shows this stack through BackStack and lets entries go through
        /// RemoveBackEntry; here the stack cannot be seen or trimmed from outside.
        /// </summary>
        readonly Stack<(PhoneApplicationPage page, Uri uri)> back = new Stack<(PhoneApplicationPage, Uri)>();
        readonly NavigationService service;

        public PhoneApplicationFrame()
        {
            Current = this;
            service = new NavigationService(this);
        }

        /// <summary>The frame the host navigates: the last one the app created.</summary>
        internal static PhoneApplicationFrame Current;
        internal static double ScreenSize(bool width) { return width ? 480 : 800; }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;

        public bool CanGoBack { get { return back.Count > 0; } }
        public Uri CurrentSource { get; private set; }
        public Uri Source { get { return CurrentSource; } set { Navigate(value); } }

        internal override IEnumerable<UIElement> VisualChildren { get { return Content is UIElement page ? new[] { page } : Enumerable.Empty<UIElement>(); } }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            RemoveChild(oldContent as UIElement);
            AddChild(newContent as UIElement);
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => NavigateNow(source));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entry in the back stack");
            Dispatcher.BeginInvoke(() =>
            {
                if (!CanGoBack) return;
                var (page, uri) = back.Peek();
                if (Leave(uri, NavigationMode.Back)) return;
                back.Pop();
                Show(page, uri, NavigationMode.Back);
            });
        }

        void NavigateNow(Uri uri)
        {
            if (Leave(uri, NavigationMode.New)) return;
            PhoneApplicationPage page;
            try { page = CreatePage(uri); }
            catch (Exception ex)
            {
                var failed = new NavigationFailedEventArgs(uri, ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled) throw failed.Exception;
                return;
            }
            if (Content is PhoneApplicationPage old) back.Push((old, CurrentSource));
            Show(page, uri, NavigationMode.New);
        }

        /// <summary>The app leaves for another (a launcher): the page hears OnNavigatedFrom.</summary>
        internal void LeaveApp() { (Content as PhoneApplicationPage)?.NavigatedFrom(new NavigationEventArgs(null, new Uri("app://external/"), NavigationMode.New)); }

        /// <summary>The user comes back to the app: its page hears OnNavigatedTo (Back).</summary>
        internal void ReturnToApp() { if (Content is PhoneApplicationPage page) page.NavigatedTo(new NavigationEventArgs(page, CurrentSource, NavigationMode.Back)); }

        /// <summary>Asks the current page to let go; true when it cancelled.</summary>
        bool Leave(Uri uri, NavigationMode mode)
        {
            var e = new NavigatingCancelEventArgs(uri, mode);
            Navigating?.Invoke(this, e);
            return e.Cancel || (Content is PhoneApplicationPage old && old.NavigatingFrom(new NavigatingCancelEventArgs(uri, mode)));
        }

        void Show(PhoneApplicationPage page, Uri uri, NavigationMode mode)
        {
            var e = new NavigationEventArgs(page, uri, mode);
            (Content as PhoneApplicationPage)?.NavigatedFrom(e);
            page.NavigationService = service;
            // Back on the same page instance keeps its context (and what the page took out of its QueryString).
            if (mode != NavigationMode.Back || page.NavigationContext == null) page.NavigationContext = new NavigationContext(Query(uri));
            CurrentSource = uri;
            Content = page;
            Navigated?.Invoke(this, e);
            page.NavigatedTo(e);
            page.RaiseLoaded();
        }

        PhoneApplicationPage CreatePage(Uri uri)
        {
            var (assembly, path) = XamlLoader.Locate(uri, Application.Current.GetType().Assembly);
            var cls = XamlLoader.Read(assembly, path).Root.Attribute(System.Xml.Linq.XName.Get("Class", XamlLoader.X))?.Value;
            var type = cls == null ? null : assembly.GetType(cls);
            if (type == null) throw new InvalidOperationException("No page for " + uri.OriginalString);
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        static IDictionary<string, string> Query(Uri uri)
        {
            var q = new Dictionary<string, string>();
            var s = uri.OriginalString;
            var i = s.IndexOf('?');
            if (i < 0) return q;
            foreach (var pair in s.Substring(i + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return q;
        }
    }

    public partial class ObscuredEventArgs : EventArgs { public bool IsLocked { get; internal set; } }
}

namespace Microsoft.Phone.Shell
{
    public partial class LaunchingEventArgs : EventArgs { }
    public partial class ClosingEventArgs : EventArgs { }
    public partial class DeactivatedEventArgs : EventArgs { }
    public partial class ActivatedEventArgs : EventArgs { public bool IsApplicationInstancePreserved { get; internal set; } }

    public partial class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; internal set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ActivatedEventArgs> Activated;

        internal void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
        internal void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        /// <summary>
        /// Always reports the instance as preserved, whereas on the phone it is false when the app
        /// comes back after being tombstoned.
        /// </summary>
        internal void RaiseActivated() { Activated?.Invoke(this, new ActivatedEventArgs { IsApplicationInstancePreserved = true }); }
    }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem { Uri IconUri { get; set; } }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        double Opacity { get; set; }
        System.Collections.IList Buttons { get; }
        System.Collections.IList MenuItems { get; }
    }

    [System.Windows.Markup.ContentProperty("Buttons")]
    public partial class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1;
        /// <summary>
        /// Any number of buttons can be added here; the phone's application bar holds at most four
        /// and throws on a fifth.
        /// </summary>
        public System.Collections.IList Buttons { get; } = new List<object>();
        public System.Collections.IList MenuItems { get; } = new List<object>();
    }

    public partial class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public ApplicationBarMenuItem(string text) { Text = text; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public partial class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        /// <summary>
        /// A plain static value here, starting false and unrelated to IsVisibleProperty (default
        /// true); on the phone it reads and sets the tray of the current page.
        /// </summary>
        public static bool IsVisible { get; set; }
    }
}
