// Stand-in for Silverlight's ProgressBar (System.Windows.Controls): its state only, nothing moves.
namespace System.Windows.Controls
{
    public partial class ProgressBar : Control
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), null);
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }
}
