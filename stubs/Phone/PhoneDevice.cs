// The stand-in phone: the device and its screen. It loads an app into a fresh load context (as a new process
// would), starts it as the phone does, runs one command at a time on its UI thread and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;

namespace StandIn.Phone
{
    public class PhoneOptions
    {
        /// <summary>The app's isolated storage folder; a temporary one per app when not given.</summary>
        public string DataFolder;
        /// <summary>An LG phone on that carrier, "MCC-MNC" such as "310-410"; not LG when null.</summary>
        public string LG;
        /// <summary>The social network's file of accounts and posts (stubs/SocialNet); social.txt in the phone's temporary folder when not given.</summary>
        public string SocialFile;
        /// <summary>A folder whose files replace the web services' data files of the same name (003); null for their own.</summary>
        public string WebData;

        /// <summary>The LG camera's MCC/MNC property: mcc &lt;&lt; 12 | mnc, each written in hex digits.</summary>
        internal long? MccMnc
        {
            get
            {
                if (LG == null) return null;
                var parts = LG.Split('-');
                return ((long)Convert.ToInt32(parts[0], 16) << 12) | (long)Convert.ToInt32(parts[1], 16);
            }
        }
    }

    public partial class PhoneDevice
    {
        readonly List<string> log = new List<string>();
        readonly string app;

        public bool Running { get; private set; }

        PhoneDevice(string app) { this.app = app; }

        /// <summary>Loads the app, creates its App, raises Launching and navigates to the manifest's start page.</summary>
        public static PhoneDevice Start(string app, PhoneOptions options)
        {
            var phone = new PhoneDevice(app);
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // The app's web requests, the web services stand-in and a test host share .NET's thread pool in this one
            // process; it starts with a thread per core and adds more about once a second, so replies could lag.
            System.Threading.ThreadPool.SetMinThreads(16, 16);
            var folder = options.DataFolder ?? Path.Combine(Path.GetTempPath(), "phone", app);
            Device.Reset(folder, options.MccMnc);
            Device.Output = phone.log.Add;
            StandIn.SocialFile.Path = options.SocialFile ?? Path.Combine(Path.GetTempPath(), "phone", "social.txt");
            Microsoft.Xna.Framework.Audio.Microphone.SpeechFile = null;
            StartWebServices(app, options);
            phone.Running = true;
            var assembly = new AppLoadContext().LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, app + ".dll"));
            string startPage;
            using (var manifest = assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
                startPage = XDocument.Load(manifest).Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            phone.Run(() =>
            {
                var appType = assembly.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
                try { Activator.CreateInstance(appType); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                foreach (var service in Application.Current.ApplicationLifetimeObjects.OfType<IApplicationService>()) service.StartService(new ApplicationServiceContext());
                PhoneApplicationService.Current?.RaiseLaunching();
                PhoneApplicationFrame.Current.Navigate(new Uri("/" + startPage, UriKind.Relative));
            });
            return phone;
        }

        /// <summary>Loads each app afresh, sharing only the platform stand-in.</summary>
        class AppLoadContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name == typeof(Application).Assembly.GetName().Name) return null;
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Device.Unhandled(e, Crash); }
            if (Running) Device.Pump(Crash);
        }

        void Crash(Exception e)
        {
            if (!Running) return;
            // An unhandled exception would end the app on a phone; here the crash is only logged,
            // with the full trace when PHONE_TRACE is set, and Running is cleared so later
            // commands are refused.
            log.Add("app crashed: " + (Environment.GetEnvironmentVariable("PHONE_TRACE") != null ? e.ToString() : e.GetType().Name + ": " + e.Message));
            Running = false;
        }

        void Close()
        {
            PhoneApplicationService.Current?.RaiseClosing();
            foreach (var service in Application.Current.ApplicationLifetimeObjects.OfType<IApplicationService>()) service.StopService();
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
            log.Add("app closed");
            Running = false;
        }

        /// <summary>Runs one command and returns what the phone printed, then the screen.</summary>
        public string Do(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            if (!Running) log.Add("app is not running");
            else if (verb == "answer") Device.Answer(arg);
            else if (verb == "wait") Device.Wait(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)), Crash, () => !Running);
            else Run(() => Command(verb, arg));
            return Flush() + Screen();
        }

        string Flush()
        {
            var text = string.Concat(log.Select(l => l + "\n"));
            log.Clear();
            return text;
        }

        /// <summary>The page on the screen.</summary>
        public PhoneApplicationPage Page { get { return PhoneApplicationFrame.Current?.Content as PhoneApplicationPage; } }

        void Command(string verb, string arg)
        {
            switch (verb)
            {
                case "tap":
                    var tapped = FindWithNumbers(arg, out var point);
                    if (tapped == null) { log.Add("nothing to tap: " + arg); return; }
                    Tap(tapped, point ?? Centre(tapped));
                    break;
                case "check":
                    var row = arg.Split(' ');
                    var rows = row.Length == 2 ? Find(row[0]) as ItemsControl : null;
                    var boxAt = rows != null && int.TryParse(row[1], out var index) && index >= 0 && index < rows.Containers.Count
                        ? Visible(rows.Containers[index]).OfType<ToggleButton>().FirstOrDefault() : null;
                    if (boxAt == null) log.Add("no check box in a list row: " + arg);
                    else Tap(boxAt, Centre(boxAt));
                    break;
                case "drag":
                    var dragged = FindWithNumbers(arg, out var by);
                    if (dragged == null) log.Add("nothing to drag: " + arg);
                    else if (by == null) log.Add("drag needs <name> <dx> <dy>");
                    else Drag(dragged, Centre(dragged), by.Value);
                    break;
                case "hold":
                    var held = Find(arg);
                    if (held == null) { log.Add("nothing to hold: " + arg); return; }
                    // The finger stays down a little over a second (the app's timers run), then the Hold gesture, then it lifts.
                    var down = Centre(held);
                    held.RaiseManipulationStarted(new ManipulationStartedEventArgs(held, down));
                    Device.Wait(TimeSpan.FromSeconds(1.1), Crash, () => !Running);
                    if (!Running) return;
                    var e = new GestureEventArgs();
                    held.RaiseRouted(RoutedKind.Hold, e);
                    for (UIElement el = held; el != null && !e.Handled; el = el.ParentCore as UIElement)
                    {
                        var menu = ContextMenuService.GetContextMenu(el);
                        if (menu != null) { menu.IsOpen = true; break; }
                    }
                    held.RaiseManipulationCompleted(new ManipulationCompletedEventArgs(held, down, new Point(), new Point()));
                    break;
                case "type":
                    var words = arg.Split(new[] { ' ' }, 2);
                    if (Find(words[0]) is PasswordBox password) { password.Focus(); password.Password = words.Length > 1 ? words[1] : ""; return; }
                    if (!(Find(words[0]) is TextBox box)) { log.Add("no text box: " + words[0]); return; }
                    box.Focus();
                    box.Text = words.Length > 1 ? words[1] : "";
                    break;
                case "select":
                    var sel = arg.Split(' ');
                    if (Find(sel[0]) is TextBox text && sel.Length == 3) { text.Focus(); text.Select(int.Parse(sel[1], CultureInfo.InvariantCulture), int.Parse(sel[2], CultureInfo.InvariantCulture)); return; }
                    if (!(Find(sel[0]) is Selector list)) { log.Add("no list: " + sel[0]); return; }
                    list.SelectedIndex = int.Parse(sel[1], CultureInfo.InvariantCulture);
                    break;
                case "appbar":
                    var bar = Page?.ApplicationBar;
                    var item = bar == null || !bar.IsVisible ? null : bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>())
                        .FirstOrDefault(b => string.Equals(b.Text, arg, StringComparison.OrdinalIgnoreCase));
                    if (item == null) log.Add("no application bar item: " + arg);
                    else if (item.IsEnabled) item.RaiseClick();
                    break;
                case "back":
                    if (ContextMenu.Open != null) { ContextMenu.Open.IsOpen = false; return; }
                    if (Page != null && Page.PressBack()) return;
                    if (PhoneApplicationFrame.Current.CanGoBack) PhoneApplicationFrame.Current.GoBack();
                    else Close();
                    break;
                case "mic":
                    if (!File.Exists(arg)) { log.Add("no such file: " + arg); return; }
                    Microsoft.Xna.Framework.Audio.Microphone.SpeechFile = Path.GetFullPath(arg);
                    break;
                case "quit":
                    Close();
                    break;
                default:
                    if (!DeviceInput(verb, arg)) log.Add("unknown command: " + verb);
                    break;
            }
        }

        /// <summary>A finger put down on the element at that point and lifted: press, release, then the Tap gesture.</summary>
        static void Tap(UIElement tapped, Point at)
        {
            tapped.RaiseRouted(RoutedKind.MouseLeftButtonDown, new MouseButtonEventArgs { TouchPoint = at });
            tapped.RaiseManipulationStarted(new ManipulationStartedEventArgs(tapped, at));
            tapped.RaiseRouted(RoutedKind.MouseLeftButtonUp, new MouseButtonEventArgs { TouchPoint = at });
            tapped.RaiseManipulationCompleted(new ManipulationCompletedEventArgs(tapped, at, new Point(), new Point()));
            tapped.RaiseRouted(RoutedKind.Tap, new GestureEventArgs { TouchPoint = at });
            if (tapped is Control c) c.Focus();
        }

        /// <summary>A name or text then two numbers: that element and the numbers (a point in it, or a drag); else the whole text names the element.</summary>
        UIElement FindWithNumbers(string arg, out Point? numbers)
        {
            var words = arg.Split(' ');
            if (words.Length >= 3 && double.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                && double.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            {
                var element = Find(string.Join(" ", words, 0, words.Length - 2));
                if (element != null) { numbers = new Point(x, y); return element; }
            }
            numbers = null;
            return Find(arg);
        }

        /// <summary>Where a finger lands on an element when no point is given.</summary>
        static Point Centre(UIElement element)
        {
            var fe = element as FrameworkElement;
            return fe == null ? new Point() : new Point(fe.ActualWidth / 2, fe.ActualHeight / 2);
        }

        /// <summary>
        /// A finger put down on the element, moved by (dx, dy) in steps of at most 50 pixels over half a second, then
        /// lifted: ManipulationStarted, Deltas (the UI loop runs between them), Completed with the total and the speed.
        /// </summary>
        void Drag(UIElement element, Point at, Point by)
        {
            element.RaiseManipulationStarted(new ManipulationStartedEventArgs(element, at));
            // A real touch screen reports many small moves at its own rate; here the move is split
            // into equal steps of at most 50 pixels, so (120, 30) gives three deltas of (40, 10).
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(by.X), Math.Abs(by.Y)) / 50));
            var done = new Point();
            for (int i = 1; i <= steps; i++)
            {
                Device.Pump(Crash);
                if (!Running) return;
                var now = new Point(by.X * i / steps, by.Y * i / steps);
                element.RaiseManipulationDelta(new ManipulationDeltaEventArgs(element, new Point(at.X + now.X, at.Y + now.Y), new Point(now.X - done.X, now.Y - done.Y), now));
                done = now;
            }
            Device.Pump(Crash);
            if (!Running) return;
            // The final velocity is not measured as touch input would report it: it is always the
            // whole move divided by a fixed half second, so a drag of (120, 30) reports (240, 60).
            element.RaiseManipulationCompleted(new ManipulationCompletedEventArgs(element, new Point(at.X + by.X, at.Y + by.Y), by, new Point(by.X / 0.5, by.Y / 0.5)));
        }

        /// <summary>The visible element with that x:Name, else the first whose text is that text.</summary>
        UIElement Find(string key)
        {
            UIElement root = ContextMenu.Open ?? (UIElement)Page;
            if (root == null) return null;
            var all = Visible(root).ToList();
            return all.FirstOrDefault(e => e is FrameworkElement f && f.Name == key)
                ?? all.FirstOrDefault(e => Text(e) == key)
                ?? all.FirstOrDefault(e => Text(e) != null && Text(e).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static IEnumerable<UIElement> Visible(UIElement root)
        {
            if (root.Visibility != Visibility.Visible) yield break;
            yield return root;
            foreach (var c in root.VisualChildren.ToList())
                foreach (var d in Visible(c)) yield return d;
        }

        static string Text(UIElement e)
        {
            switch (e)
            {
                case TextBlock t: return t.Text;
                case TextBox t: return t.Text;
                case MenuItem m: return m.Header as string;
                case ContentControl c: return c.Content as string;
                default: return null;
            }
        }

        /// <summary>The screen: one line per visible element that shows something, list items numbered.</summary>
        public string Screen()
        {
            if (!Running) return "";
            var sb = new StringBuilder();
            var page = Page;
            if (page == null) return "(no page)\n";
            sb.Append("== ").Append(page.GetType().Name).Append(" ==\n");
            Print(sb, page, 0, true);
            var menu = ContextMenu.Open;
            if (menu != null)
            {
                sb.Append("-- menu --\n");
                Print(sb, menu, 1, false);
            }
            var bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible && (bar.Buttons.Count > 0 || bar.MenuItems.Count > 0))
                sb.Append("appbar: ").Append(string.Join(" ", bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>())
                    .Select(b => "[" + b.Text + (b.IsEnabled ? "" : " (off)") + "]"))).Append('\n');
            return sb.ToString();
        }

        void Print(StringBuilder sb, UIElement e, int depth, bool isRoot)
        {
            if (e.Visibility != Visibility.Visible) return;
            var line = isRoot ? null : Describe(e);
            if (line != null) { sb.Append(' ', depth * 2).Append(line).Append('\n'); depth++; }
            if (e is ItemsControl items && !(e is MenuItem))
            {
                for (int i = 0; i < items.Containers.Count; i++)
                {
                    var container = items.Containers[i];
                    if (container.Visibility != Visibility.Visible) continue;
                    var selected = items is Selector s && s.SelectedIndex == i ? " (selected)" : "";
                    if (container is MenuItem) { Print(sb, container, depth, false); continue; }
                    sb.Append(' ', depth * 2).Append('[').Append(i).Append(']').Append(selected).Append('\n');
                    foreach (var c in container.VisualChildren.ToList()) Print(sb, c, depth + 1, false);
                }
                return;
            }
            foreach (var c in e.VisualChildren.ToList()) Print(sb, c, depth, false);
        }

        static readonly string[] ValueNames = { "Text", "Content", "Header", "Value", "Time", "IsChecked", "IsOpen", "Progress" };

        static string Describe(UIElement e)
        {
            var name = (e as FrameworkElement)?.Name;
            var head = e.GetType().Name + (string.IsNullOrEmpty(name) ? "" : " " + name);
            switch (e)
            {
                case TextBlock t: return head + " \"" + t.Text + "\"";
                case TextBox t: return head + " [" + t.Text + "]";
                case ToggleButton b: return head + (b.IsChecked == true ? " [x] " : " [ ] ") + b.Content;
                case ButtonBase b: return head + " (" + b.Content + ")";
                case MenuItem m: return head + " \"" + m.Header + "\"" + (m.IsEnabled ? "" : " (off)");
            }
            var standIn = e.GetType().Assembly == typeof(Application).Assembly;
            if (standIn && string.IsNullOrEmpty(name)) return null;
            var values = ValueNames.Select(n => DependencyProperty.Find(e.GetType(), n)).Where(dp => dp != null && !(e.GetValue(dp) is UIElement)).Select(dp => dp.Name + "=" + Format(e.GetValue(dp)));
            return string.Join(" ", new[] { head }.Concat(values));
        }

        static string Format(object value)
        {
            if (value is DateTime d) return d.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is double x) return x.ToString(CultureInfo.InvariantCulture);
            return value == null ? "-" : value.ToString();
        }
    }
}
