// Stand-in for the Silverlight for Windows Phone Toolkit's ContextMenu, MenuItem and ContextMenuService.
// A held element opens its menu; the menu's DataContext is the element's.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService),
            new PropertyMetadata(null, OnContextMenuChanged));

        /// <summary>
        /// Only the getter is given in this stub, whereas the toolkit's ContextMenuService also has
        /// a static SetContextMenu.
        /// </summary>
        public static ContextMenu GetContextMenu(DependencyObject element) { return (ContextMenu)element.GetValue(ContextMenuProperty); }

        static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (UIElement)d;
            if (e.OldValue is ContextMenu old) { owner.LogicalExtras?.Remove(old); old.ParentCore = null; }
            if (e.NewValue is ContextMenu menu)
            {
                (owner.LogicalExtras = owner.LogicalExtras ?? new System.Collections.Generic.List<UIElement>()).Add(menu);
                menu.ParentCore = owner;
                menu.OnInheritedContextChanged();
            }
        }
    }

    public partial class ContextMenu : ItemsControl
    {
        /// <summary>The menu open on the phone's screen, if any.</summary>
        internal static ContextMenu Open;

        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        public bool IsOpen
        {
            // IsOpen is a plain property in this stub, backed by the single static Open, whereas
            // the toolkit's ContextMenu backs it with a dependency property (IsOpenProperty) that
            // can be bound or styled.
            get { return Open == this; }
            set
            {
                if (value == IsOpen) return;
                if (value)
                {
                    if (Open != null) Open.IsOpen = false;
                    Open = this;
                    RaiseLoaded();
                    Opened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                }
                else
                {
                    Open = null;
                    RaiseUnloaded();
                    Closed?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }
    }

    public partial class MenuItem : ItemsControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(MenuItem), null);
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(MenuItem), null);
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(MenuItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public event RoutedEventHandler Click;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (!IsEnabled) return;
            var menu = ContextMenu.Open;
            if (menu != null) menu.IsOpen = false;
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }
}
