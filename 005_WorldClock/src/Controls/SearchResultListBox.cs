/*
 * A ListBox that scrolls back to the top whenever its item collection is reset, so a new result
 * set starts from its first entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Specialized;

namespace WorldClock.Controls
{
    public class SearchResultListBox : ListBox
    {
        private ScrollViewer _scrollViewer;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _scrollViewer = this.GetTemplateChild("ScrollViewer") as ScrollViewer;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // If the template has no part named "ScrollViewer", _scrollViewer stays null and
            // resets do not scroll; Add or Remove changes never move the scroll position.
            if (e.Action == NotifyCollectionChangedAction.Reset && _scrollViewer != null)
            {
                _scrollViewer.ScrollToVerticalOffset(0);
            }
        }
    }
}
