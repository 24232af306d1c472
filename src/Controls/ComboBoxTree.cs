using System.Windows.Controls;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// A drop-down whose entries form a tree (ComboBoxTreeItem and its sub-items).
    /// </summary>
    public class ComboBoxTree : ComboBox
    {
        /// <summary>
        /// The entry shown above the tree: none, an empty one, or one that stands for all.
        /// </summary>
        public enum NullItemEnum
        {
            None,
            Empty,
            All
        }
    }
}
