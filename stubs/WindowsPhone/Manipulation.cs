// Stand-in for Silverlight's touch manipulation events (System.Windows.Input.Manipulation*EventArgs,
// UIElement.ManipulationStarted/Delta/Completed, Control.OnManipulation*). The phone raises them; they bubble
// from the touched element up the tree, Handled stopping later handlers.
using System.Windows.Input;

namespace System.Windows.Input
{
    public sealed class ManipulationDelta
    {
        internal ManipulationDelta(Point translation) { Translation = translation; }
        public Point Translation { get; private set; }
        /// <summary>The pinch's change of size; (0, 0) when the fingers only moved, as on the phone.</summary>
        public Point Scale { get; internal set; }
    }

    public sealed class ManipulationVelocities
    {
        internal ManipulationVelocities(Point linearVelocity) { LinearVelocity = linearVelocity; }
        public Point LinearVelocity { get; private set; }
    }

    /// <summary>
    /// Silverlight's ManipulationStartedEventArgs also has Complete(), which is missing here.
    /// </summary>
    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
        internal ManipulationStartedEventArgs(UIElement container, Point origin) { ManipulationContainer = container; ManipulationOrigin = origin; }
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
        public UIElement ManipulationContainer { get; internal set; }
        public Point ManipulationOrigin { get; private set; }
    }

    /// <summary>
    /// Silverlight's ManipulationDeltaEventArgs also has IsInertial, Velocities and Complete();
    /// only the translation part is carried here.
    /// </summary>
    public sealed class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        internal ManipulationDeltaEventArgs(UIElement container, Point origin, Point delta, Point cumulative)
        {
            ManipulationContainer = container;
            ManipulationOrigin = origin;
            DeltaManipulation = new ManipulationDelta(delta);
            CumulativeManipulation = new ManipulationDelta(cumulative);
        }
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
        public UIElement ManipulationContainer { get; internal set; }
        public Point ManipulationOrigin { get; private set; }
        public ManipulationDelta DeltaManipulation { get; private set; }
        public ManipulationDelta CumulativeManipulation { get; private set; }
    }

    /// <summary>
    /// Silverlight's ManipulationCompletedEventArgs also has IsInertial, which is missing here.
    /// </summary>
    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        internal ManipulationCompletedEventArgs(UIElement container, Point origin, Point total, Point linearVelocity)
        {
            ManipulationContainer = container;
            ManipulationOrigin = origin;
            TotalManipulation = new ManipulationDelta(total);
            FinalVelocities = new ManipulationVelocities(linearVelocity);
        }
        public bool Handled { get { return HandledCore; } set { HandledCore = value; } }
        public UIElement ManipulationContainer { get; internal set; }
        public Point ManipulationOrigin { get; private set; }
        public ManipulationDelta TotalManipulation { get; private set; }
        public ManipulationVelocities FinalVelocities { get; private set; }
    }
}

namespace System.Windows
{
    public partial class UIElement
    {
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        /// <summary>The class handler (Control's OnManipulationXxx) that runs before an element's += handlers.</summary>
        internal virtual void OnManipulationCore(RoutedEventArgs e) { }

        /// <summary>Raises ManipulationStarted on this (touched) element and bubbles it up.</summary>
        internal void RaiseManipulationStarted(ManipulationStartedEventArgs e)
        {
            if (e.ManipulationContainer == null) e.ManipulationContainer = this;
            Bubble(e, el => el.OnManipulationCore(e), el => el.ManipulationStarted?.Invoke(el, e));
        }

        internal void RaiseManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (e.ManipulationContainer == null) e.ManipulationContainer = this;
            Bubble(e, el => el.OnManipulationCore(e), el => el.ManipulationDelta?.Invoke(el, e));
        }

        internal void RaiseManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (e.ManipulationContainer == null) e.ManipulationContainer = this;
            Bubble(e, el => el.OnManipulationCore(e), el => el.ManipulationCompleted?.Invoke(el, e));
        }
    }
}

namespace System.Windows.Controls
{
    public partial class Control
    {
        protected virtual void OnManipulationStarted(ManipulationStartedEventArgs e) { }
        protected virtual void OnManipulationDelta(ManipulationDeltaEventArgs e) { }
        protected virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e) { }

        internal override void OnManipulationCore(RoutedEventArgs e)
        {
            if (e is ManipulationStartedEventArgs started) OnManipulationStarted(started);
            else if (e is ManipulationDeltaEventArgs delta) OnManipulationDelta(delta);
            else if (e is ManipulationCompletedEventArgs completed) OnManipulationCompleted(completed);
        }
    }
}
