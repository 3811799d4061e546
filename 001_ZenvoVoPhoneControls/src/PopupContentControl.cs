/*
 * Overlays a page with content and, whenever IsOpen changes, switches between the template's Open
 * and Close visual states, toggles hit testing and hides the current page's application bar while
 * open. OnApplyTemplate captures the LayoutRoot grid and replays the current IsOpen, so a value
 * set before the template exists still takes effect. Each size change resizes that grid to the
 * current page's actual size. Both paths do nothing unless the root visual is a
 * PhoneApplicationFrame showing a PhoneApplicationPage.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Media;

#endregion

namespace ZenvoVo.Phone.Controls
{
  public class PopupContentControl : ContentControl
  {

    private Grid _layoutRoot;

    public bool IsOpen
    {
      get { return (bool)GetValue(IsOpenProperty); }
      set { SetValue(IsOpenProperty, value); }
    }

    /// <summary>
    /// Static callback registered with IsOpenProperty; it forwards each change to the instance
    /// method, which reads the new value from IsOpen itself.
    /// </summary>
    protected static void OnIsOpenPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var target = d as PopupContentControl;
      target.onIsOpenPropertyChanged();
    }

    #region Dependency Properties

    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(PopupContentControl), new PropertyMetadata(false, OnIsOpenPropertyChanged));


    #endregion

    #region Constructors

    public PopupContentControl()
    {
      DefaultStyleKey = typeof(PopupContentControl);
      // Subscribed in the constructor so every later size change stretches the layout grid to
      // cover the whole page.
      SizeChanged += onSizeChanged;
    }
    
    #endregion

    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);

    }

    #region Overrides

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _layoutRoot = GetTemplateChild("LayoutRoot") as Grid;

      onIsOpenPropertyChanged();
    }

    #endregion

    #region Event Handlers

    private void onSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (!(Application.Current.RootVisual is PhoneApplicationFrame))
        return;

      var frame = Application.Current.RootVisual as PhoneApplicationFrame;
      var page = frame.Content as PhoneApplicationPage;
      if (page == null)
        return;

      var transform = TransformToVisual(page);
      transform.Transform(new Point(0, 0));

      // Sizes the grid to the page rather than to this control, so the overlay covers the full
      // page area.
      _layoutRoot.Width = page.ActualWidth;
      _layoutRoot.Height = page.ActualHeight;
    }

    #endregion

    #region Private Methods

    private void onIsOpenPropertyChanged()
    {

      // toggle application bar on IsOpen changed
      if (!(Application.Current.RootVisual is PhoneApplicationFrame))
        return;

      var frame = Application.Current.RootVisual as PhoneApplicationFrame;
      var page = frame.Content as PhoneApplicationPage;
      if (page == null)
        return;

      if (page.ApplicationBar != null)
      {
        // Queued on the root visual's dispatcher, so it runs after this call returns and reads
        // IsOpen at that time: the bar is hidden while open and shown when closed.
        Application.Current.RootVisual.Dispatcher.BeginInvoke(() => page.ApplicationBar.IsVisible = !IsOpen); 
      }

      if (IsOpen)
      {
        // Hit testing follows IsOpen, so the control takes touches only while open; GoToState with
        // false switches state without transition animations.
        IsHitTestVisible = true;
        VisualStateManager.GoToState(this, "Open", false);
      }
      else
      {
        IsHitTestVisible = false;
        VisualStateManager.GoToState(this, "Close", false);
      }
    } 
    #endregion
  }
}
