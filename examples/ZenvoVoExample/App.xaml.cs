using System.Windows;
using Microsoft.Phone.Controls;

namespace ZenvoVoExample
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // The frame becomes the root visual once the first page is shown (PopupContentControl looks for it there).
            var frame = new PhoneApplicationFrame();
            frame.Navigated += (s, e) => { if (RootVisual == null) RootVisual = frame; };
        }
    }
}
