// Stand-in for the phone shell members 003 uses beyond the others: the application bar's colours, idle detection
// (PhoneApplicationService.UserIdleDetectionMode), the frame's orientation (its
// page's) and an animation's AutoReverse (animations take no time here, so it changes nothing that is seen).
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public partial class PhoneApplicationService
    {
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }

    public partial class ApplicationBar
    {
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
    }
}

namespace Microsoft.Phone.Controls
{
    public partial class PhoneApplicationFrame
    {
        public PageOrientation Orientation { get { return (Content as PhoneApplicationPage)?.Orientation ?? PageOrientation.PortraitUp; } }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract partial class Timeline
    {
        public bool AutoReverse { get; set; }
    }
}
