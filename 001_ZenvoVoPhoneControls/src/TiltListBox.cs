/*
 * ListBox whose only addition is a default style key of its own type, selecting a
 * TiltListBox-keyed style.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace ZenvoVo.Phone.Controls
{
  public class TiltListBox : ListBox
  {
    #region Constructors

    public TiltListBox()
    {
      DefaultStyleKey = typeof(TiltListBox);
    } 

    #endregion
    
  }
}
