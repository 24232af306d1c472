// Stand-in for the DevExpress suite (DevExpress.Xpf.Docking): written from the callers in src/.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public abstract class BaseLayoutItem : ContentControl
    {
    }

    public class DocumentPanel : BaseLayoutItem
    {
    }

    /// <summary>Hosts panels in its content; it does no docking of its own.</summary>
    public class DockLayoutManager : ContentControl
    {
        /// <summary>The layout items found in the logical tree below the manager.</summary>
        public BaseLayoutItem[] GetItems()
        {
            var items = new List<BaseLayoutItem>();
            CollectItems(this, items);
            return items.ToArray();
        }

        private static void CollectItems(DependencyObject parent, List<BaseLayoutItem> items)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var element = child as DependencyObject;
                if (element == null)
                    continue;
                if (element is BaseLayoutItem)
                    items.Add((BaseLayoutItem)element);
                CollectItems(element, items);
            }
        }
    }
}
