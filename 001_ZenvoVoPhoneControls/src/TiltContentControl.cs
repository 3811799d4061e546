/*
 * Tilts its content under touch: while pressed, the content presenter is rotated toward the touch
 * point and pushed back along Z, then returned upright on release. A manipulation start builds a
 * new PlaneProjection on the presenter plus a storyboard that animates rotation and offset back to
 * zero, and each start and delta recomputes the tilt from the touch position through
 * DepressAndTilt. On completion the storyboard runs, and its Completed handler discards the
 * storyboard and projection, so the next touch starts from a clean presenter. Nothing happens
 * unless the template's only visual child is a ContentPresenter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZenvoVo.Phone.Controls
{
  public class TiltContentControl : ContentControl
  {

    /// <summary>
    /// Maximum tilt in radians, reached when the touch is at a corner; DepressAndTilt converts it
    /// to degrees (0.3 rad is about 17.19 degrees).
    /// </summary>
    private const double MaxAngle = 0.3;
    /// <summary>
    /// Largest push into the screen, reached when the touch is at the exact centre.
    /// </summary>
    private const double MaxDepression = 25.0;

    /// <summary>
    /// A zero duration makes the tilt-up storyboard snap rotation and offset back to zero at once.
    /// </summary>
    private static readonly Duration TiltUpAnimationDuration = new Duration(TimeSpan.FromSeconds(0));

    private static readonly IEasingFunction LogEase = new LogarithmicEase();

    private static readonly PropertyPath RotationXProperty = new PropertyPath(PlaneProjection.RotationXProperty);
    private static readonly PropertyPath RotationYProperty = new PropertyPath(PlaneProjection.RotationYProperty);
    private static readonly PropertyPath GlobalOffsetZProperty = new PropertyPath(PlaneProjection.GlobalOffsetZProperty);

    private ContentPresenter _presenter;

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Stays null when the template root has more than one child or is not a ContentPresenter,
      // which disables all tilt handling.
      _presenter = GetImplementationRoot(this) as ContentPresenter;     
    }


    protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
    {
      base.OnManipulationStarted(e);

      if (_presenter != null)
      {
        // A fresh projection and storyboard are built on every manipulation start and assigned to
        // the presenter.
        _planeProjection = new PlaneProjection();
        _presenter.Projection = _planeProjection;

        _tiltUpStoryboard = new Storyboard();
        _tiltUpStoryboard.Completed += TiltUpCompleted;

        var rotationXAnimation = new DoubleAnimation();
        Storyboard.SetTarget(rotationXAnimation, _planeProjection);
        Storyboard.SetTargetProperty(rotationXAnimation, RotationXProperty);
        rotationXAnimation.To = 0;
        rotationXAnimation.EasingFunction = LogEase;
        rotationXAnimation.Duration = TiltUpAnimationDuration;

        var rotationYAnimation = new DoubleAnimation();
        Storyboard.SetTarget(rotationYAnimation, _planeProjection);
        Storyboard.SetTargetProperty(rotationYAnimation, RotationYProperty);
        rotationYAnimation.To = 0;
        rotationYAnimation.EasingFunction = LogEase;
        rotationYAnimation.Duration = TiltUpAnimationDuration;

        var globalOffsetZAnimation = new DoubleAnimation();
        Storyboard.SetTarget(globalOffsetZAnimation, _planeProjection);
        Storyboard.SetTargetProperty(globalOffsetZAnimation, GlobalOffsetZProperty);
        globalOffsetZAnimation.To = 0;
        globalOffsetZAnimation.EasingFunction = LogEase;
        globalOffsetZAnimation.Duration = TiltUpAnimationDuration;

        _tiltUpStoryboard.Children.Add(rotationXAnimation);
        _tiltUpStoryboard.Children.Add(rotationYAnimation);
        _tiltUpStoryboard.Children.Add(globalOffsetZAnimation);
      }
      
      if (_planeProjection != null)
      {
        // Size is captured once per press and used by DepressAndTilt to turn the touch point into
        // 0..1 ratios.
        _width = ActualWidth;
        _height = ActualHeight;

        if (_tiltUpStoryboard != null)
        {
          // Stops the storyboard before tilting so the values set by DepressAndTilt are not
          // overridden by the animation.
          _tiltUpStoryboard.Stop();
        }

        DepressAndTilt(e.ManipulationOrigin, e.ManipulationContainer);
      }
    }

    protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
    {
      base.OnManipulationDelta(e);

      if (_planeProjection != null)
      {
        DepressAndTilt(e.ManipulationOrigin, e.ManipulationContainer);
      }
    }

    protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
    {

      base.OnManipulationCompleted(e);

      if (_planeProjection != null)
      {
        if (_tiltUpStoryboard != null)
        {
          _tiltUpStoryboard.Begin();
        }
        else
        {
          // Fallback reset applied directly when no storyboard exists.
          _planeProjection.RotationY = 0;
          _planeProjection.RotationX = 0;
          _planeProjection.GlobalOffsetZ = 0;
        }
      }
    }


    /// <summary>
    /// Trace for a 200x100 control touched at (150,50): clamped (0.75,0.5), dX 0.25, dY 0, signX
    /// -1, signY 0, r 0.25, o 1, angle about 4.30 degrees, depression 18.75, giving RotationY about
    /// -4.30, RotationX 0 and GlobalOffsetZ -18.75. A centre touch gives no rotation and the full
    /// 25 depression; a corner gives r 1, full tilt and no depression.
    /// </summary>
    private void DepressAndTilt(Point manipulationOrigin, UIElement manipulationContainer)
    {
      // Transform manipulation position and compute X and Y ratios
      var generalTransform = manipulationContainer.TransformToVisual(this);
      var unmanipulatedPosition = generalTransform.Transform(manipulationOrigin);
      // Clamping to 0..1 keeps a finger dragged outside the control from tilting beyond the corner
      // values.
      var clamped = new Point(Math.Min(Math.Max(unmanipulatedPosition.X / _width, 0), 1), Math.Min(Math.Max(unmanipulatedPosition.Y / _height, 0), 1));
      var dX = Math.Abs(clamped.X - 0.5);
      var dY = Math.Abs(clamped.Y - 0.5);
      var signX = -Math.Sign(clamped.X - 0.5);
      var signY = Math.Sign(clamped.Y - 0.5);

      // Compute weighted radius and orientation to determine translation
      var r = (dX + dY);
      // o is the share of the offset that lies along X; the guard gives 0 at the exact centre
      // instead of dividing by zero.
      var o = dX + dY > 0 ? dX / (dX + dY) : 0;
      var angle = r * MaxAngle * 180 / Math.PI;
      var depression = (1 - r) * MaxDepression;

      // Compute rotations around X and Y
      _planeProjection.RotationY = angle * o * signX;
      _planeProjection.RotationX = angle * (1 - o) * signY;

      // Perform translation
      _planeProjection.GlobalOffsetZ = -depression;
    }

    /// <summary>
    /// Clearing the projection and fields after the tilt-up leaves the presenter unprojected and
    /// makes the next start build new objects.
    /// </summary>
    private void TiltUpCompleted(object sender, EventArgs e)
    {
      if (_tiltUpStoryboard != null)
      {
        _tiltUpStoryboard.Stop();
      }
      _tiltUpStoryboard = null;
      _planeProjection = null;
      _presenter.Projection = null;
    }

    #region Helpers


    /// <summary>
    /// Returns the only visual child, or null when the element has zero or several children.
    /// </summary>
    public static FrameworkElement GetImplementationRoot(DependencyObject dependencyObject)
    {
      if (1 != VisualTreeHelper.GetChildrenCount(dependencyObject))
        return null;

      return VisualTreeHelper.GetChild(dependencyObject, 0) as FrameworkElement;
    }

    #endregion

    private class LogarithmicEase : EasingFunctionBase
    {
      private const double NaturalLog2 = 0.693147181; // Math.Log(2)
      protected override double EaseInCore(double normalizedTime)
      {
        // Maps 0 to 0 and 1 to 1 with a fast start; for example 0.5 maps to about 0.585.
        return Math.Log(normalizedTime + 1) / NaturalLog2;
      }
    }

    /// <summary>
    /// Non-null from a manipulation start until the tilt-up completes; _planeProjection below has
    /// the same lifetime and gates the delta and completion handlers.
    /// </summary>
    private Storyboard _tiltUpStoryboard;

    private double _width;
    private double _height;
    private PlaneProjection _planeProjection;
  }
}
