// Stand-in for Silverlight's visual states (System.Windows.VisualStateManager, VisualStateGroup, VisualState).
// GoToState looks the state up by x:Name in the control's template and begins its storyboard (animations take no time).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows
{
    [ContentProperty("States")]
    public partial class VisualStateGroup : DependencyObject
    {
        public VisualStateGroup() { States = new List<VisualState>(); }
        public List<VisualState> States { get; private set; }
        internal VisualState Current;
    }

    [ContentProperty("Storyboard")]
    public sealed partial class VisualState : DependencyObject
    {
        public Storyboard Storyboard { get; set; }
    }

    public partial class VisualStateManager : DependencyObject
    {
        static readonly ConditionalWeakTable<FrameworkElement, List<VisualStateGroup>> groups = new ConditionalWeakTable<FrameworkElement, List<VisualStateGroup>>();

        public static IList GetVisualStateGroups(FrameworkElement obj) { return groups.GetValue(obj, _ => new List<VisualStateGroup>()); }

        /// <summary>False, not an error, when the control has no template or its template has no such state.</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            var root = control.TemplateRoot;
            if (root == null || root.NameScope == null || !root.NameScope.TryGetValue(stateName, out var found)) return false;
            var state = found as VisualState;
            if (state == null) return false;
            foreach (var group in (List<VisualStateGroup>)GetVisualStateGroups(root))
            {
                if (!group.States.Contains(state)) continue;
                if (group.Current == state) return true;
                if (group.Current != null && group.Current.Storyboard != null) group.Current.Storyboard.Stop();
                group.Current = state;
                if (state.Storyboard != null)
                {
                    state.Storyboard.Scope = root;
                    state.Storyboard.Begin();
                }
                return true;
            }
            return false;
        }
    }
}
