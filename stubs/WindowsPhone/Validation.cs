// Stand-in for Silverlight's binding validation report (System.Windows.Controls.ValidationErrorEventArgs,
// FrameworkElement.BindingValidationError); the stand-in's bindings do not validate, so it is never raised.
namespace System.Windows.Controls
{
    public enum ValidationErrorEventAction { Added, Removed }

    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        internal ValidationErrorEventArgs(ValidationErrorEventAction action, Exception error) { Action = action; Error = error; }
        public ValidationErrorEventAction Action { get; private set; }
        public Exception Error { get; private set; }
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
    }
}

namespace System.Windows
{
    public partial class FrameworkElement
    {
        public event EventHandler<Controls.ValidationErrorEventArgs> BindingValidationError;
    }
}
