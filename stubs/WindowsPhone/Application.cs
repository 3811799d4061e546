// Stand-in for Silverlight's Application, MessageBox and resource streams, plus the hooks through which the
// stand-in phone (stubs/Phone) feeds the device: its output, the user's answers and the app's data folder.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Resources;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }


    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; internal set; }
        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler Exit;

        UIElement rootVisual;
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set { if (rootVisual != null) throw new InvalidOperationException("RootVisual is already set"); rootVisual = value; }
        }

        public static void LoadComponent(object component, Uri resourceLocator) { XamlLoader.LoadComponent(component, resourceLocator); }

        /// <summary>A file built into a part, from "/Asm;component/path", "Asm;component/path" or "/path" (the app's).</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var (assembly, path) = XamlLoader.Locate(uriResource, Current.GetType().Assembly);
            var stream = assembly.GetManifestResourceStream(path);
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }

        /// <summary>True when the app's handler marked the exception handled; else the phone ends the app.</summary>
        internal bool RaiseUnhandled(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, "", MessageBoxButton.OK); }

        /// <summary>Prints the message and answers as the phone's user said (OK when nothing was said).</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            StandIn.Device.Print("message" + (string.IsNullOrEmpty(caption) ? "" : " [" + caption + "]") + ": " + messageBoxText + (button == MessageBoxButton.OKCancel ? " (ok/cancel)" : " (ok)"));
            var answer = StandIn.Device.NextAnswer();
            var result = answer != null && answer.Equals("cancel", StringComparison.OrdinalIgnoreCase) && button == MessageBoxButton.OKCancel ? MessageBoxResult.Cancel : MessageBoxResult.OK;
            StandIn.Device.Print("  answered " + result);
            return result;
        }
    }
}

namespace System.Windows.Interop
{
    public class Settings { public bool EnableFrameRateCounter { get; set; } public int MaxFrameRate { get; set; } = 60; }
    /// <summary>The host: its settings and its background, the phone's dark theme.</summary>
    public class SilverlightHost { public Settings Settings { get; } = new Settings(); public Media.Color Background { get { return Media.Colors.Black; } } }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}

namespace StandIn
{
    using System;
    /// <summary>What the stand-in phone tells the platform stand-in, and what the platform prints back.</summary>
    public static class Device
    {
        static readonly Queue<string> answers = new Queue<string>();

        /// <summary>Where the device's prints go (the phone's screen log).</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>The app's isolated storage folder.</summary>
        public static string StorageFolder;
        /// <summary>The LG camera's MCC/MNC property (mcc &lt;&lt; 12 | mnc, written in hex digits); null on a phone that is not LG.</summary>
        public static long? MccMnc;
        static int busy;

        public static void Print(string line) { Output(line); }
        public static void Answer(string button) { lock (answers) answers.Enqueue(button); }
        internal static string NextAnswer() { lock (answers) return answers.Count > 0 ? answers.Dequeue() : null; }

        /// <summary>Starts a fresh device session on this thread: new UI dispatcher, no app, empty settings.</summary>
        public static System.Windows.Threading.Dispatcher Reset(string storageFolder, long? mccMnc)
        {
            lock (answers) answers.Clear();
            StorageFolder = storageFolder;
            MccMnc = mccMnc;
            System.Windows.Application.Current = null;
            Microsoft.Phone.Shell.PhoneApplicationService.Current = null;
            Microsoft.Phone.Controls.PhoneApplicationFrame.Current = null;
            Microsoft.Phone.Controls.ContextMenu.Open = null;
            DeviceInputs.Reset();
            System.IO.IsolatedStorage.IsolatedStorageSettings.Reset();
            if (storageFolder != null) IsolatedStorageRoot.Use(storageFolder);
            var dispatcher = new System.Windows.Threading.Dispatcher(System.Threading.Thread.CurrentThread);
            System.Windows.Deployment.Current = new System.Windows.Deployment(dispatcher);
            return dispatcher;
        }

        /// <summary>Runs the UI loop until nothing is due; an exception that the app leaves unhandled ends it.</summary>
        public static void Pump(Action<Exception> crash)
        {
            var dispatcher = System.Windows.Deployment.Current.Dispatcher;
            dispatcher.RunPending(e => Unhandled(e, crash));
            while (System.Threading.Volatile.Read(ref busy) > 0 || dispatcher.HasQueued)
            {
                dispatcher.WaitForWork(50);
                dispatcher.RunPending(e => Unhandled(e, crash));
            }
        }

        /// <summary>Device work off the UI thread (a camera setting up); the phone waits for it before showing the screen.</summary>
        public static void Background(Action work)
        {
            var dispatcher = System.Windows.Deployment.Current.Dispatcher;
            System.Threading.Interlocked.Increment(ref busy);
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try { work(); }
                catch (Exception e) { dispatcher.BeginInvoke(() => { throw e; }); }
                finally { System.Threading.Interlocked.Decrement(ref busy); dispatcher.BeginInvoke(() => { }); }
            });
        }

        public static void Wait(TimeSpan span, Action<Exception> crash, Func<bool> stop) { System.Windows.Deployment.Current.Dispatcher.RunFor(span, e => Unhandled(e, crash), stop); }

        public static void Unhandled(Exception e, Action<Exception> crash)
        {
            var app = System.Windows.Application.Current;
            if (app == null || !app.RaiseUnhandled(e)) crash(e);
        }
    }
}
