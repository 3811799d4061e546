// Stand-in for Silverlight's System.Windows.Media.VisualTreeHelper over the stand-in's element tree; hit tests
// answer with the element the phone's finger touched.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as UIElement;
            return element != null ? element.VisualChildren.Count() : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }

        /// <summary>The element the finger last touched (the phone's tap or hold).</summary>
        internal static UIElement Touched;

        /// <summary>
        /// The elements of the subtree under the point, topmost first. With no layout, the point is taken to be where
        /// the finger is: the touched element and its ancestors up to the subtree's root, if it lies in the subtree.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var chain = new List<UIElement>();
            for (var el = Touched; el != null; el = el.ParentCore as UIElement)
            {
                chain.Add(el);
                if (el == subtree) return chain;
            }
            return Enumerable.Empty<UIElement>();
        }
    }
}
