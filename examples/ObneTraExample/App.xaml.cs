/*
 * Makes the phone frame RootVisual only once its first navigation completes; the null check stops
 * later navigations from setting it again.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace ObneTraExample
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            var frame = new PhoneApplicationFrame();
            frame.Navigated += (s, e) => { if (RootVisual == null) RootVisual = frame; };
        }
    }
}
