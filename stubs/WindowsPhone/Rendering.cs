// Stand-in for Silverlight's System.Windows.Media.CompositionTarget: Rendering is raised on the UI thread once per
// frame while the phone's loop runs (during `wait`), at the frame rate the app allows (Host.Settings.MaxFrameRate,
// at most 30 frames a second as on the phone). Nothing is drawn.
using System.Windows.Threading;

namespace System.Windows.Media
{
    public static class CompositionTarget
    {
        static EventHandler rendering;
        static DispatcherTimer frames;

        public static event EventHandler Rendering
        {
            add
            {
                rendering += value;
                if (frames != null) return;
                var rate = Math.Min(30, Math.Max(1, Application.Current?.Host.Settings.MaxFrameRate ?? 30));
                frames = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000.0 / rate) };
                frames.Tick += (s, e) => rendering?.Invoke(null, EventArgs.Empty);
                frames.Start();
            }
            remove
            {
                rendering -= value;
                if (rendering != null || frames == null) return;
                frames.Stop();
                frames = null;
            }
        }

        /// <summary>A new device session: no handlers, no frame clock.</summary>
        internal static void Reset() { rendering = null; frames = null; }
    }
}
