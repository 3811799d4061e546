// Stand-in for Silverlight's keyboard input (System.Windows.Input: Key, KeyEventArgs, UIElement.KeyDown/KeyUp) and
// the phone's input scopes (InputScope, InputScopeName, InputScopeNameValue; TextBox.InputScope): which keyboard
// a text box asks for.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows.Input
{
    /// <summary>
    /// Silverlight's Key also has many more members (Escape, Space, the letters, the digits and
    /// others); the ones kept here have Silverlight's numbers.
    /// </summary>
    public enum Key { None = 0, Back = 1, Tab = 2, Enter = 3, Unknown = 255 }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key) { Key = key; }
        public Key Key { get; private set; }
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    /// <summary>
    /// The phone's InputScopeNameValue has many more names and gives several of these other
    /// numbers, so an int cast does not match it.
    /// </summary>
    public enum InputScopeNameValue { Default, Url, Number, Text, Search }

    public class InputScopeName : DependencyObject
    {
        public InputScopeName() { }
        public InputScopeName(InputScopeNameValue nameValue) { NameValue = nameValue; }
        public InputScopeNameValue NameValue { get; set; }
    }

    public class InputScope : DependencyObject
    {
        public IList Names { get; } = new List<object>();

        /// <summary>XAML text: one scope name, e.g. InputScope="Number".</summary>
        public static InputScope Parse(string name)
        {
            var scope = new InputScope();
            scope.Names.Add(new InputScopeName((InputScopeNameValue)Enum.Parse(typeof(InputScopeNameValue), name.Trim(), true)));
            return scope;
        }
    }
}

namespace System.Windows
{
    public partial class UIElement
    {
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        /// <summary>A key pressed and released on the focused element; both events bubble.</summary>
        internal void RaiseKey(Key key)
        {
            var down = new KeyEventArgs(key);
            Bubble(down, el => { }, el => el.KeyDown?.Invoke(el, down));
            var up = new KeyEventArgs(key);
            Bubble(up, el => { }, el => el.KeyUp?.Invoke(el, up));
        }
    }
}

namespace System.Windows.Controls
{
    public partial class TextBox
    {
        public static readonly DependencyProperty InputScopeProperty = DependencyProperty.Register("InputScope", typeof(InputScope), typeof(TextBox), null);
        public InputScope InputScope { get { return (InputScope)GetValue(InputScopeProperty); } set { SetValue(InputScopeProperty, value); } }
    }
}
