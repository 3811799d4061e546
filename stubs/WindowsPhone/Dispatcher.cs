// Stand-in for Silverlight's single UI thread: System.Windows.Threading.Dispatcher and DispatcherTimer.
// The phone's loop (stubs/Phone) runs commands on the UI thread and then drains this queue.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly Thread thread;
        readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);

        internal Dispatcher(Thread thread) { this.thread = thread; }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        /// <summary>
        /// Queued actions run only when the host loop calls RunPending or RunFor, not by themselves
        /// as on Silverlight's UI thread, and the returned operation carries nothing.
        /// </summary>
        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (queue) queue.Enqueue(a);
            signal.Set();
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args) { return BeginInvoke(() => d.DynamicInvoke(args)); }

        internal bool HasQueued { get { lock (queue) return queue.Count > 0; } }
        internal void WaitForWork(int milliseconds) { signal.WaitOne(milliseconds); }

        /// <summary>Runs queued work and due timers until nothing more is due now.</summary>
        internal void RunPending(Action<Exception> onError)
        {
            for (int round = 0; round < 10000; round++)
            {
                Action next = null;
                lock (queue) if (queue.Count > 0) next = queue.Dequeue();
                if (next == null)
                {
                    var due = Timers.Find(t => t.Due <= DateTime.UtcNow);
                    if (due == null) return;
                    next = due.Fire;
                }
                try { next(); }
                catch (Exception ex) { onError(ex is Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex); }
            }
        }

        /// <summary>Runs the loop for a span of real time.</summary>
        internal void RunFor(TimeSpan span, Action<Exception> onError, Func<bool> stop)
        {
            var end = DateTime.UtcNow + span;
            while (!stop())
            {
                RunPending(onError);
                var now = DateTime.UtcNow;
                if (now >= end) return;
                var next = end;
                foreach (var t in Timers) if (t.Due < next) next = t.Due;
                var ms = (int)Math.Ceiling((next - now).TotalMilliseconds);
                if (ms > 0) signal.WaitOne(Math.Min(ms, 50));
            }
        }
    }

    public class DispatcherOperation { }

    public class DispatcherTimer
    {
        Dispatcher dispatcher;
        internal DateTime Due;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            dispatcher = Deployment.Current.Dispatcher;
            Due = DateTime.UtcNow + Interval;
            if (!IsEnabled) dispatcher.Timers.Add(this);
            IsEnabled = true;
        }

        public void Stop()
        {
            if (IsEnabled) dispatcher.Timers.Remove(this);
            IsEnabled = false;
        }

        internal void Fire()
        {
            Due = DateTime.UtcNow + Interval;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
