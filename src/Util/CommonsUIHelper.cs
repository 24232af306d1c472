using System.Windows;

namespace MileLio.Commons.UI.Util
{
    public static class CommonsUIHelper
    {
        /// <summary>
        /// The nearest element of type T above element in the visual tree; null when there is none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            return UIHelper.TryFindParent<T>(element);
        }
    }
}
