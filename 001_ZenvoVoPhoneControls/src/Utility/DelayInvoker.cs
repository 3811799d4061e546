using System;
using System.Windows.Threading;

namespace ZenvoVo.Utility
{
    /// <summary>
    /// Runs the last action given to Invoke once no other call came for the delay. It runs on the UI
    /// thread.
    /// </summary>
    public class DelayInvoker
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private Action _action;

        public DelayInvoker(TimeSpan delay)
        {
            _timer.Interval = delay;
            _timer.Tick += (s, e) =>
            {
                _timer.Stop();
                _action();
            };
        }

        public void Invoke(Action action)
        {
            _action = action;
            _timer.Stop();
            _timer.Start();
        }
    }
}
