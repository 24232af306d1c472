using System.Windows;
using System.Windows.Media;

namespace MileLio.Commons.UI.Util
{
    public static class CommonsUIHelper
    {
        /// <summary>
        /// The nearest element of type T above element, following the visual tree and, where an
        /// element has no visual parent (content elements, templates not yet shown), its logical
        /// parent. Element itself is not considered; null when there is none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                if (parent == null)
                    parent = LogicalTreeHelper.GetParent(current);
                if (parent is T)
                    return (T)parent;
                current = parent;
            }
            return null;
        }
    }
}
