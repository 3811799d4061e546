// Stand-in for Silverlight's PasswordBox and the TextBox selection (System.Windows.Controls). Setting the same
// text again changes nothing: no TextChanged, the selection stays.
namespace System.Windows.Controls
{
    public partial class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox),
            new PropertyMetadata("", (d, e) => ((PasswordBox)d).PasswordChanged?.Invoke(d, new RoutedEventArgs { OriginalSource = d })));
        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value ?? ""); } }
        public event RoutedEventHandler PasswordChanged;
    }

    public partial class TextBox
    {
        int selectionStart, selectionLength;

        /// <summary>Where the selection starts (the caret when nothing is selected); kept inside the text.</summary>
        public int SelectionStart
        {
            get { return Math.Min(selectionStart, Text.Length); }
            set { Select(value, SelectionLength); }
        }

        public int SelectionLength
        {
            get { return Math.Min(selectionLength, Text.Length - SelectionStart); }
            set { Select(SelectionStart, value); }
        }

        /// <summary>
        /// Read-only in this stub, whereas Silverlight's SelectedText can also be set, which
        /// replaces the selected text.
        /// </summary>
        public string SelectedText { get { return Text.Substring(SelectionStart, SelectionLength); } }

        public event RoutedEventHandler SelectionChanged;

        public void Select(int start, int length)
        {
            if (start < 0 || length < 0) throw new ArgumentOutOfRangeException(start < 0 ? "start" : "length");
            start = Math.Min(start, Text.Length);
            length = Math.Min(length, Text.Length - start);
            if (start == SelectionStart && length == SelectionLength) return;
            selectionStart = start;
            selectionLength = length;
            SelectionChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}
