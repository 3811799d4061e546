/*
 * Shows a spinning indicator while Progress is true by moving between the template's Spinning and
 * Normal visual states. Every property change reaches OnProgressChanged through a static callback,
 * and OnApplyTemplate calls it again with the current value, because a state requested before the
 * template exists has nothing to act on.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace ZenvoVo.Phone.Controls
{
  public class SpinProgress : ContentControl
  {
    #region Public Properties

    public bool Progress
    {
      get { return (bool)GetValue(ProgressProperty); }
      set { SetValue(ProgressProperty, value); }
    }

    #endregion

    #region Constructors

    public SpinProgress()
    {
      DefaultStyleKey = typeof(SpinProgress);
    }

    #endregion

    #region Dependency Properties

    public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(bool), typeof(SpinProgress), new PropertyMetadata(false, OnProgressPropertyChanged));

    protected static void OnProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var target = d as SpinProgress;
      target.OnProgressChanged((bool)e.OldValue, (bool)e.NewValue);
    }


    #endregion

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Replays the current value once the template exists; the old value passed here is not read
      // by OnProgressChanged.
      OnProgressChanged(false, Progress);
    }

    #region Private Methods

    private void OnProgressChanged(bool oldValue, bool newValue)
    {
      if (newValue)
      {
        // Transitions are enabled, so any visual transitions the template defines between the two
        // states play.
        VisualStateManager.GoToState(this, "Spinning", true);
      }
      else
      {
        VisualStateManager.GoToState(this, "Normal", true);
      }
    }   
    #endregion
  }
}
