// Stand-in for the font of Silverlight's Control (System.Windows.Controls): kept, nothing is drawn with it.
using System.Windows.Media;

namespace System.Windows.Controls
{
    public partial class Control
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
    }
}
