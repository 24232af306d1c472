using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MileLio.Commons.UI
{
    /// <summary>
    /// Extension methods that expand and select TreeView nodes, coping with item containers that
    /// are generated only after their parent expands.
    /// </summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// Opens all nodes of the <see cref="TreeView"/>
        /// </summary>
        /// <param name="treeView"><see cref="TreeView"/> instance</param>
        public static void ExpandAll(this TreeView treeView)
        {
            // int.MaxValue as the level limit means there is effectively no depth limit.
            ExpandSubContainers(treeView, int.MaxValue, 0);
        }


        /// <summary>
        /// Opens all nodes of the <see cref="TreeView"/>
        /// </summary>
        /// <param name="treeView"><see cref="TreeView"/> instance</param>
        /// <param name="levels">Number of levels to expand</param>
        public static void Expand(this TreeView treeView, int levels)
        {
            ExpandSubContainers(treeView, levels, 0);
        }


        /// <summary>
        /// Opens all folder of the specified parent container (<see cref="TreeView"/> or <see cref="TreeViewItem"/>)
        /// </summary>
        /// <param name="parentContainer"><see cref="TreeView"/> instance</param>
        private static void ExpandSubContainers(ItemsControl parentContainer, int levels, int aux)
        {
            if (aux >= levels)
                return;

            foreach (var item in parentContainer.Items)
            {
                // Items whose container has not been generated yet give null and are skipped,
                // along with their whole subtree.
                if ((parentContainer.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem currentContainer) && (currentContainer.Items.Count > 0))
                {
                    // Expanding is what makes the generator create the child containers checked
                    // next.
                    currentContainer.IsExpanded = true;

                    // if the child containers have been generated, check sub folders...
                    if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                        ExpandSubContainers(currentContainer, levels, aux + 1);
                    else
                    {
                        // ...otherwise wait until they have been generated and check then
                        EventHandler eh = null;
                        // The handler unsubscribes itself once generation finishes, so a later
                        // status change does not repeat the expansion.
                        eh = (a, b) =>
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                ExpandSubContainers(currentContainer, levels, aux + 1);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                }
            }
        }


        /// <summary>
        /// Selects the specified item
        /// </summary>
        /// <param name="treeView"><see cref="TreeView"/> instance</param>
        /// <param name="item">Item to selececed</param>
        public static void SelectItem(this TreeView treeView, object item)
        {
            // The result is ignored. When the item lies under containers not yet generated,
            // selection finishes later inside a StatusChanged handler.
            ExpandAndSelectItem(treeView, item);    
        }


        /// <summary>
        /// Returns true only if the item was found synchronously. Direct children are checked
        /// first, then each expandable child is searched in turn.
        /// </summary>
        private static bool ExpandAndSelectItem(ItemsControl parentContainer, object itemToSelect)
        {
            // Check the items
            foreach (var item in parentContainer.Items)
            {
                // Matching uses Equals on the bound data items, not on the containers.
                if ((parentContainer.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem currentContainer) && (item.Equals(itemToSelect)))
                {
                    currentContainer.IsSelected = true;
                    currentContainer.BringIntoView();
                    // Selected, scrolled into view and then focused, so keyboard navigation starts
                    // at this node.
                    currentContainer.Focus();
                    return true;
                }
            }


            // Check the containers
            foreach (var item in parentContainer.Items)
            {
                if ((parentContainer.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem currentContainer) && (currentContainer.Items.Count > 0))
                {
                    // The previous state is kept so that a branch without the item is collapsed
                    // back and the tree looks unchanged.
                    var expanded = currentContainer.IsExpanded;
                    currentContainer.IsExpanded = true;

                    // if the child containers have been generated, check sub folders...
                    if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                    {
                        if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                            currentContainer.IsExpanded = expanded;
                        else
                            return true;
                    }
                    else
                    {
                        // ...otherwise wait until they have been generated and check then
                        EventHandler eh = null;
                        // This branch returns false at once and the loop continues with sibling
                        // branches. Several deferred searches can therefore be pending at the same
                        // time.
                        eh = (a, b) =>
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                                    currentContainer.IsExpanded = false;

                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };

                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                }
            }

            return false;
        }
    }
}
