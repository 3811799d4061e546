using System;
using System.Windows;

namespace ScanSearchWP7.Controls
{
    /// <summary>
    /// Runs work on the UI thread, where the controls live, after what that thread is doing now.
    /// </summary>
    public static class UIThread
    {
        public static void Run(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }
    }
}
