/*
 * Sets up the application object: a global unhandled-exception handler, the frame rate counter
 * when a debugger is attached, the XAML-defined resources, and then the phone frame.
 * InitializePhoneApplication creates the PhoneApplicationFrame, but the frame only becomes
 * RootVisual when its first Navigated event fires. At that point
 * CompleteInitializePhoneApplication assigns it and detaches itself. The four lifecycle handlers
 * are empty. The navigation-failure and unhandled-exception handlers only break into an attached
 * debugger.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WorldClock.Resources;

namespace WorldClock
{
    public partial class App : Application
    {
        /// <summary>
        /// 提供對電話應用程式根框架的簡易存取。
        /// </summary>
        /// <returns>電話應用程式的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 建構 App 物件。
        /// </summary>
        public App()
        {
            // 全域處理未處理的例外狀況。
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            if (Debugger.IsAttached)
            {
                // 在連接偵錯期間顯示目前的框架速率計數器。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // 初始化手機應用程式 (包括 Silverlight 圖表)
            InitializeComponent();

            // 初始化電話應用程式
            InitializePhoneApplication();
        }

        // 當應用程式啟動時執行 (例如來自 [開始] 功能表)
        // 在執行個體之間不會叫用此程式碼
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 當應用程式經啟動而進入前景時執行 (例如經 [工作切換])
        // 在執行個體之間不會叫用此程式碼
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // 當應用程式停用 (進入背景處理) 時執行
        // 在執行個體之間不會叫用此程式碼
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 當應用程式關閉時執行 (例如使用者點選 [返回])
        // 在執行個體之間不會叫用此程式碼
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 當導覽失敗時執行
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Without a debugger this handler returns without touching e, so e.Handled keeps
            // whatever value it arrived with.
            if (Debugger.IsAttached)
            {
                // 導覽失敗時一定要中斷
                Debugger.Break();
            }
        }

        // 未處理之例外狀況的程式碼
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Like the navigation handler, this leaves e.Handled unset and does nothing at all
            // unless a debugger is attached.
            if (Debugger.IsAttached)
            {
                // 發生未處理之例外狀況時，一定要中斷; 中斷於偵錯器上。
                Debugger.Break();
            }
        }

        #region 電話應用程式初始化

        // 避免重新初始化電話應用程式
        private bool phoneApplicationInitialized = false;

        // 請勿新增任何額外程式碼到這個方法
        private void InitializePhoneApplication()
        {
            // The constructor is the call site shown here, and the flag makes any later call a
            // no-op so a second frame and duplicate handlers are never created.
            if (phoneApplicationInitialized)
                return;

            // 建立框架但還*不要*將其設定給 RootVisual; 可讓啟動畫面保持動態。
            RootFrame = new PhoneApplicationFrame();
            // The handler runs on the first completed navigation, swaps the frame in as RootVisual
            // and unsubscribes itself, so the swap happens once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 處理導覽失敗
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 確定不要再次初始化此應用程式。
            phoneApplicationInitialized = true;
        }

        // 請勿新增任何額外程式碼到這個方法
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 設定預期的視覺效果。
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 已移除此處理常式，因為它不再需要。
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
