using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;

using Microsoft.Xna.Framework;
using System.Windows.Threading;

using Microsoft.Xna.Framework.Audio;
using System.IO.IsolatedStorage;
using System.IO;
using nuance;

namespace Voice_to_Text
{
    public partial class App : Application, INuanceCommandResult
    {


        private static MainViewModel viewModel = null;

        private static ImgViewModel imgModel = null;

        private static CommentViewModel cmtModel = null;


        public static SoundEffect _soundListen;
        public static SoundEffect _soundProcess;
        public static SoundEffect _soundDone;
        public static SoundEffect _soundCancel;
        public static SoundEffectInstance _soundListeninst;
        public static SoundEffectInstance _soundProcessinst;
        public static SoundEffectInstance _soundDoneinst;
        public static SoundEffectInstance _soundCancelinst;

        public static string _curCulture = string.Empty;

        /// <summary>
        /// Quit throws this to end the app. The unhandled-exception handler returns early for it
        /// and leaves it unhandled, so the runtime closes the app without breaking into the
        /// debugger.
        /// </summary>
        private class QuitException : Exception
        {
            public QuitException()
            {
            }
        }

        public static void Quit()
        {
            throw new QuitException();
        }

        // Easy access to the root frame of the Phone Application.
        public PhoneApplicationFrame RootFrame { get; private set; }

        // A static ViewModel used by the page for easy binding.
        public static MainViewModel ViewModel
        {
            get
            {

                // The model is created on first read, and every later read returns this same
                // instance.
                if (viewModel == null)
                {
                    viewModel = new MainViewModel();
                }

                return viewModel;
            }
        }

        public static ImgViewModel ImgModel
        {
            get
            {

                if (imgModel == null)
                {
                    imgModel = new ImgViewModel();
                }

                return imgModel;
            }
        }

        public static CommentViewModel CmtModel
        {
            get
            {

                if (cmtModel == null)
                {
                    cmtModel = new CommentViewModel();
                }

                return cmtModel;
            }
        }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }
            // In a Silverlight app, XNA audio needs FrameworkDispatcher.Update called regularly.
            // This service pumps it every 50 ms for the app's lifetime so the SoundEffect fields
            // below can play.
            ApplicationLifetimeObjects.Add(new XNAAsyncDispatcher(TimeSpan.FromMilliseconds(50)));

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        { 


            // Activated does not follow Launching, and static fields may be lost while the app is
            // in the background. Both handlers therefore load the same cues and culture, and the
            // two blocks must stay identical.
            using (Stream stream = TitleContainer.OpenStream("ListeningEarcon.wav")) _soundListen = SoundEffect.FromStream(stream);
            using (Stream stream = TitleContainer.OpenStream("ProcessingEarcon.wav")) _soundProcess = SoundEffect.FromStream(stream);
            using (Stream stream = TitleContainer.OpenStream("DoneListeningEarcon.wav")) _soundDone = SoundEffect.FromStream(stream);
            using (Stream stream = TitleContainer.OpenStream("CancelledEarcon.wav")) _soundCancel = SoundEffect.FromStream(stream);

            // Each cue gets one reusable instance so callers can stop it. The processing cue
            // repeats until its instance is stopped.
            _soundListeninst = _soundListen.CreateInstance();
            _soundProcessinst = _soundProcess.CreateInstance();
            _soundDoneinst = _soundDone.CreateInstance();
            _soundCancelinst = _soundCancel.CreateInstance();
            _soundProcessinst.IsLooped = true;
            // This maps the UI culture name to the speech-service code by dropping the hyphen and
            // lowercasing, so "de-DE" becomes "dede". A culture not listed, such as "ja-JP", keeps
            // its name unchanged, hyphen included.
            _curCulture = CultureInfo.CurrentUICulture.Name;
            if (_curCulture.Equals("en-US")) _curCulture = "enus";
            else if(_curCulture.Equals("en-GB")) _curCulture = "engb";
            else if(_curCulture.Equals("de-DE")) _curCulture = "dede";
            else if(_curCulture.Equals("es-ES")) _curCulture = "eses";
            else if(_curCulture.Equals("fr-FR")) _curCulture = "frfr";
            else if(_curCulture.Equals("it-IT")) _curCulture = "itit";

        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            using (Stream stream = TitleContainer.OpenStream("ListeningEarcon.wav")) _soundListen = SoundEffect.FromStream(stream);
            using (Stream stream = TitleContainer.OpenStream("ProcessingEarcon.wav")) _soundProcess = SoundEffect.FromStream(stream);
            using (Stream stream = TitleContainer.OpenStream("DoneListeningEarcon.wav")) _soundDone = SoundEffect.FromStream(stream);
            using (Stream stream = TitleContainer.OpenStream("CancelledEarcon.wav")) _soundCancel = SoundEffect.FromStream(stream);

            _soundListeninst = _soundListen.CreateInstance();
            _soundProcessinst = _soundProcess.CreateInstance();
            _soundDoneinst = _soundDone.CreateInstance();
            _soundCancelinst = _soundCancel.CreateInstance();
            _soundProcessinst.IsLooped = true;
            _curCulture = CultureInfo.CurrentUICulture.Name;
            if (_curCulture.Equals("en-US")) _curCulture = "enus";
            else if(_curCulture.Equals("en-GB")) _curCulture = "engb";
            else if(_curCulture.Equals("de-DE")) _curCulture = "dede";
            else if(_curCulture.Equals("es-ES")) _curCulture = "eses";
            else if(_curCulture.Equals("fr-FR")) _curCulture = "frfr";
            else if(_curCulture.Equals("it-IT")) _curCulture = "itit";
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // This runs each time the app goes to the background. Closing does not make this call.
            MainPage.VtT_Nuance_deactivate();
        }
        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {

        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Quit's exception returns before the debugger break. Handled stays false, so the app
            // still ends.
            if (e.ExceptionObject is QuitException)
                return;
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }

        /// <summary>
        /// This application lifetime object pumps the XNA dispatcher on a UI-thread timer. The
        /// runtime starts and stops it with the app through IApplicationService.
        /// </summary>
        public class XNAAsyncDispatcher : IApplicationService
    {
        private DispatcherTimer frameworkDispatcherTimer;
        public XNAAsyncDispatcher(TimeSpan dispatchInterval)
        {
            this.frameworkDispatcherTimer = new DispatcherTimer();
            this.frameworkDispatcherTimer.Tick += frameworkDispatcherTimer_Tick;
            this.frameworkDispatcherTimer.Interval = dispatchInterval;
        }
        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            this.frameworkDispatcherTimer.Start();
        }
        void IApplicationService.StopService()
        {
            this.frameworkDispatcherTimer.Stop();
        }
        void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Without regular calls here, SoundEffect playback raises an exception saying the
            // dispatcher was never updated.
            FrameworkDispatcher.Update();
        }
    }
}
