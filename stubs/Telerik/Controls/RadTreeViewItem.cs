// Stand-in for Telerik UI for WPF, which no package registry serves: a node of a RadTreeView.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A tree view item whose own children are RadTreeViewItems too, with its parent node and
    /// its position among its siblings.
    /// </summary>
    public class RadTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// The node that holds this one; null for a node on the tree's first level.
        /// </summary>
        public RadTreeViewItem ParentItem
        {
            get { return ItemsControlFromItemContainer(this) as RadTreeViewItem; }
        }

        /// <summary>
        /// The position of this node among the items of its parent node or tree; -1 while it
        /// belongs to none.
        /// </summary>
        public int Index
        {
            get
            {
                ItemsControl parent = ItemsControlFromItemContainer(this);
                return parent == null ? -1 : parent.ItemContainerGenerator.IndexFromContainer(this);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }
}
