/*
 * Extension methods on RadTreeView that expand every node, select an item by ID, or find the next
 * item whose caption contains some text. All three walk item containers recursively. If expanding
 * a node has not yet produced its child containers, they subscribe to StatusChanged and resume
 * when generation finishes, then unsubscribe. Selection and search expand the ancestors of a hit
 * and try to restore expansion on nodes where nothing was found. Search keeps static state across
 * calls so it can continue after the previous hit.
 */
using System.Windows.Controls;

using Pellalix.Common;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Common
{
    public static class TreeViewHelper
    {
        public static void ExpandAll(this RadTreeView treeView)
        {
            ExpandSubContainers(treeView);
        }

        /// <summary>
        /// Items whose container is not generated (ContainerFromItem returns null) are skipped,
        /// along with their subtrees.
        /// </summary>
        private static void ExpandSubContainers(ItemsControl parentContainer)
        {
            foreach (var item in parentContainer.Items)
            {
                RadTreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;

                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = true;

                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        // eh is declared as null first so the delegate can refer to itself and
                        // unsubscribe. It ignores intermediate statuses and acts only at
                        // ContainersGenerated.
                        System.EventHandler eh = null;
                        eh = new System.EventHandler(delegate
                        {

                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                ExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        ExpandSubContainers(currentContainer);
                    }
                }
            }
        }

        public static void SelectItem(this RadTreeView treeView, IPellalixBaseElement item)
        {
            ExpandAndSelectItem(treeView, item);
        }

        /// <summary>
        /// All siblings are checked by ID before any subtree is entered. A return value of true
        /// only reports a hit found synchronously. A hit found later inside a StatusChanged handler
        /// is not reported back, so the caller keeps walking other branches.
        /// </summary>
        private static bool ExpandAndSelectItem(ItemsControl parentContainer, IPellalixBaseElement itemToSelect)
        {
            if (itemToSelect == null)
            {
                return false;
            }

            foreach (IPellalixBaseElement item in parentContainer.Items)
            {
                RadTreeViewItem container = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;

                // Matches on ID rather than on reference. The item also needs a realized
                // container, or it cannot be selected.
                if (item.ID == itemToSelect.ID && container != null)
                {
                    container.IsSelected = true;
                    container.BringIntoView();
                    container.Focus();

                    // Expands every ancestor so the selected item is actually visible.
                    RadTreeViewItem parent = container.ParentItem;
                    while (parent != null)
                    {
                        parent.IsExpanded = true;
                        parent = parent.ParentItem;
                    }

                    return true;
                }
            }

            foreach (var item in parentContainer.Items)
            {
                RadTreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;

                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    // Remembered so the node can be put back as it was when its subtree holds no
                    // match.
                    bool wasExpanded = currentContainer.IsExpanded;
                    currentContainer.IsExpanded = true;

                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        System.EventHandler eh = null;
                        eh = new System.EventHandler(delegate
                        {

                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                                {
                                    // In the deferred path, a node with no match underneath is
                                    // collapsed.
                                    currentContainer.IsExpanded = false;
                                }

                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        // Not busy 
                        if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                        {
                            currentContainer.IsExpanded = wasExpanded;
                        }
                        else
                        {
                            return true;
                        }
                    }

                    // Runs only when containers already exist, which in practice means the
                    // synchronous no-match path, where the state was already restored. While
                    // generation is pending, the node stays expanded until its handler runs.
                    if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        currentContainer.IsExpanded = wasExpanded;
                }
            }

            return false;
        }

        /// <summary>
        /// Static, so it is shared by every tree and every search. It holds the item of the last
        /// hit, and only items the search walks past after it can match next.
        /// </summary>
        private static IPellalixBaseElement _lastFoundItem;
        /// <summary>
        /// True means the walk has passed the previous hit, so the next matching caption may be
        /// selected.
        /// </summary>
        private static bool _lastFoundItemPassed = true;

        /// <summary>
        /// When nothing matches after the last hit, it is forgotten and the search runs once more
        /// from the start. When there was no last hit there is no second pass.
        /// </summary>
        public static void SearchForItem(this RadTreeView treeView, string caption)
        {
            // Search first in the whole tree:
            _lastFoundItemPassed = _lastFoundItem == null;
            // With no previous hit, matching is allowed from the first item. Otherwise matching
            // waits until the walk reaches the previous hit. Example: with root items Alpha and
            // Beta and search "a", calls select Alpha, then Beta, then Alpha again through the
            // second pass.
            bool found = SearchForAndSelectItem(treeView, caption);
            if (!found && _lastFoundItem != null)
            {
                // Search next from the beginning of tree
                _lastFoundItem = null;
                _lastFoundItemPassed = true;
                SearchForAndSelectItem(treeView, caption);
            }
        }
        /// <summary>
        /// Each item caption is lowercased before the Contains test, while the caption argument is
        /// used as given. As in ExpandAndSelectItem, siblings are checked before descending.
        /// </summary>
        private static bool SearchForAndSelectItem(ItemsControl parentContainer, string caption)
        {
            foreach (IPellalixBaseElement item in parentContainer.Items)
            {
                RadTreeViewItem container = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;
                if (container != null && _lastFoundItemPassed && item.Caption.ToLower().Contains(caption))
                {
                    container.IsSelected = true;
                    container.BringIntoView();
                    container.Focus();

                    RadTreeViewItem parent = container.ParentItem;
                    while (parent != null)
                    {
                        parent.IsExpanded = true;
                        parent = parent.ParentItem;
                    }
                    // Remembers this hit and closes the gate, so the next call skips items until
                    // it walks past this one.
                    _lastFoundItem = item;
                    _lastFoundItemPassed = false;
                    return true;
                }
                // The reference check comes after the match test, so the previous hit itself is
                // skipped and only items after it can match.
                if (item == _lastFoundItem)
                {
                    _lastFoundItemPassed = true;
                }
            }

            foreach (var item in parentContainer.Items)
            {
                RadTreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;

                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    bool wasExpanded = currentContainer.IsExpanded;
                    currentContainer.IsExpanded = true;

                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        System.EventHandler eh = null;
                        eh = new System.EventHandler(delegate
                        {

                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                // A deferred search into a subtree whose containers have just been
                                // generated. Its result does not reach the original caller.
                                if (!SearchForAndSelectItem(currentContainer, caption))
                                {
                                    currentContainer.IsExpanded = false;
                                }

                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        // Not busy 
                        if (!SearchForAndSelectItem(currentContainer, caption))
                        {
                            currentContainer.IsExpanded = wasExpanded;
                        }
                        else
                        {
                            return true;
                        }
                    }

                    if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        currentContainer.IsExpanded = wasExpanded;
                }
            }

            return false;
        }
    }
}
