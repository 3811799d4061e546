// Stand-in for Silverlight's animations (System.Windows.Media.Animation): Storyboard, DoubleAnimation, ObjectAnimationUsingKeyFrames, easing.
// Animations take no time: Storyboard.Begin applies each animation's final value to its target's property at once
// and raises Completed through the dispatcher; the storyboard is Active until then.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Stopped }

    /// <summary>
    /// Silverlight's EasingMode also has EaseInOut. With only these two values here, the default
    /// branch of Ease is reached only by a value cast from an integer.
    /// </summary>
    public enum EasingMode { EaseOut, EaseIn }

    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public abstract partial class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }

        public double Ease(double normalizedTime)
        {
            switch (EasingMode)
            {
                case EasingMode.EaseIn: return EaseInCore(normalizedTime);
                case EasingMode.EaseOut: return 1 - EaseInCore(1 - normalizedTime);
                default:
                    return normalizedTime < 0.5 ? EaseInCore(normalizedTime * 2) / 2 : (1 - EaseInCore(2 - normalizedTime * 2)) / 2 + 0.5;
            }
        }

        protected abstract double EaseInCore(double normalizedTime);
    }

    public partial class QuarticEase : EasingFunctionBase
    {
        protected override double EaseInCore(double normalizedTime) { return Math.Pow(normalizedTime, 4); }
    }

    public abstract partial class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public event EventHandler Completed;

        /// <summary>The object animated, when given in code (Storyboard.SetTarget).</summary>
        internal DependencyObject Target;

        /// <summary>Sets the animated property to its final value.</summary>
        internal virtual void ApplyFinal(Storyboard owner) { }

        /// <summary>The object and property this animation sets, from its own or the storyboard's target and path.</summary>
        internal DependencyObject Animated(Storyboard owner, out DependencyProperty dp)
        {
            var target = owner.ResolveTarget(this);
            var path = Storyboard.GetTargetProperty(this) ?? Storyboard.GetTargetProperty(owner);
            var obj = Storyboard.ResolveProperty(target, path, out dp);
            if (obj == null) throw new InvalidOperationException("Cannot resolve TargetProperty " + (path != null ? path.Path : "(none)") + " on " + (target != null ? target.GetType().Name : "no target"));
            return obj;
        }

        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    public sealed partial class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }

        internal override void ApplyFinal(Storyboard owner)
        {
            DependencyProperty dp;
            var obj = Animated(owner, out dp);
            var current = Convert.ToDouble(obj.GetValue(dp));
            double final = To.HasValue ? To.Value : By.HasValue ? (From ?? current) + By.Value : current;
            obj.SetValue(dp, final);
        }
    }

    /// <summary>Sets a property of any type (Visibility in visual states) to its last key frame's value.</summary>
    [ContentProperty("KeyFrames")]
    public sealed partial class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectAnimationUsingKeyFrames() { KeyFrames = new List<ObjectKeyFrame>(); }
        public List<ObjectKeyFrame> KeyFrames { get; private set; }

        internal override void ApplyFinal(Storyboard owner)
        {
            if (KeyFrames.Count == 0) return;
            DependencyProperty dp;
            var obj = Animated(owner, out dp);
            // The last frame in the list always wins, because ObjectKeyFrame has no KeyTime here.
            // Silverlight ends on the frame with the latest KeyTime.
            obj.SetValue(dp, KeyFrames[KeyFrames.Count - 1].Value);
        }
    }

    public abstract partial class ObjectKeyFrame : DependencyObject
    {
        public object Value { get; set; }
    }

    public sealed partial class DiscreteObjectKeyFrame : ObjectKeyFrame { }

    [ContentProperty("Children")]
    public sealed partial class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);

        public Storyboard() { Children = new List<Timeline>(); }

        public List<Timeline> Children { get; private set; }

        /// <summary>Where Storyboard.TargetName is looked up (the element or template the storyboard belongs to).</summary>
        internal FrameworkElement Scope;

        ClockState state = ClockState.Stopped;
        int run;

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.Target = target; }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        public void Begin()
        {
            var thisRun = ++run;
            state = ClockState.Active;
            foreach (var child in Children) child.ApplyFinal(this);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (thisRun != run || state != ClockState.Active) return;
                // ClockState has no Filling here, so a completed storyboard reports Stopped.
                // Silverlight reports Filling for a storyboard that holds its end value.
                state = ClockState.Stopped;
                foreach (var child in Children.ToArray()) child.RaiseCompleted();
                RaiseCompleted();
            });
        }

        /// <summary>
        /// Only the run count and the state change here, so the values Begin wrote stay on their
        /// targets. Silverlight's Stop returns animated properties to the values they had before
        /// the animation.
        /// </summary>
        public void Stop()
        {
            run++;
            state = ClockState.Stopped;
        }

        public ClockState GetCurrentState() { return state; }

        /// <summary>The animation's own target, else the storyboard's; by object (SetTarget) first, else by name.</summary>
        internal DependencyObject ResolveTarget(Timeline timeline)
        {
            if (timeline.Target != null) return timeline.Target;
            var name = GetTargetName(timeline);
            if (name == null && Target != null) return Target;
            if (name == null) name = GetTargetName(this);
            if (name == null || Scope == null) return null;
            return Scope.FindName(name) as DependencyObject;
        }

        /// <summary>
        /// Walks a path such as "(UIElement.RenderTransform).(TranslateTransform.X)", "Opacity" or a DependencyProperty from
        /// the target; returns the object that holds the last property.
        /// </summary>
        internal static DependencyObject ResolveProperty(DependencyObject target, PropertyPath path, out DependencyProperty dp)
        {
            dp = null;
            if (target == null || path == null) return null;
            if (path.Property != null) { dp = path.Property; return target; }
            var steps = path.Steps;
            var obj = target;
            for (int i = 0; i < steps.Length; i++)
            {
                var name = steps[i];
                var dot = name.LastIndexOf('.');
                if (dot >= 0) name = name.Substring(dot + 1);
                dp = DependencyProperty.Find(obj.GetType(), name);
                if (dp == null) return null;
                if (i == steps.Length - 1) return obj;
                obj = obj.GetValue(dp) as DependencyObject;
                if (obj == null) return null;
            }
            return null;
        }
    }
}
