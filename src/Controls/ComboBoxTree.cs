using System.Windows.Controls;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// A drop-down whose entries may form a tree (ComboBoxTreeItem and its sub-items), each
    /// standing for a source object.
    /// </summary>
    public class ComboBoxTree : ComboBox
    {
        /// <summary>
        /// The entry shown above the tree: an empty one, or one that stands for all.
        /// </summary>
        public enum NullItemEnum
        {
            Empty,
            All
        }

        /// <summary>
        /// Selects the entry that stands for source: the entry itself, or the one whose Source is
        /// it (entities match by ID). Null, or a source with no entry, clears the selection.
        /// </summary>
        public void SetSelectedItem(object source)
        {
            if (source == null)
            {
                SelectedItem = null;
                return;
            }

            foreach (object item in Items)
            {
                IComboBoxItreeItem treeItem = item as IComboBoxItreeItem;
                object itemSource = treeItem != null ? treeItem.Source : item;
                if (SameSource(itemSource, source))
                {
                    SelectedItem = item;
                    return;
                }
            }
            SelectedItem = null;
        }

        private static bool SameSource(object a, object b)
        {
            if (Equals(a, b))
                return true;
            ISTEntity ea = a as ISTEntity;
            ISTEntity eb = b as ISTEntity;
            return ea != null && eb != null && ea.GetType() == eb.GetType() && ea.ID == eb.ID;
        }
    }
}
