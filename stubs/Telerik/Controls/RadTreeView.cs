// Stand-in for Telerik UI for WPF, which no package registry serves: a tree view whose item
// containers are RadTreeViewItems.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A WPF tree view with SelectionChanged (raised whenever SelectedItem changes), the
    /// container of the selected item, a recursive container search and ExpandAll.
    /// </summary>
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The container of SelectedItem among the containers generated so far; null when nothing
        /// is selected.
        /// </summary>
        public RadTreeViewItem SelectedContainer
        {
            get { return SelectedItem == null ? null : ContainerFromItemRecursive(SelectedItem); }
        }

        /// <summary>
        /// Searches the generated containers at every level; an item whose container was not
        /// generated yet (under a collapsed node) is not found.
        /// </summary>
        public RadTreeViewItem ContainerFromItemRecursive(object item)
        {
            return FindContainer(this, item);
        }

        /// <summary>
        /// Expands every node. Levels whose containers are not generated yet, including the tree's
        /// own first level before its items arrive, are expanded as soon as they are.
        /// </summary>
        public void ExpandAll()
        {
            ExpandContainers(this);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);

            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, ListOf(e.OldValue), ListOf(e.NewValue)));
        }

        private static IList ListOf(object item)
        {
            return item == null ? new object[0] : new[] { item };
        }

        private static RadTreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is RadTreeViewItem container)
            {
                return container;
            }

            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is RadTreeViewItem childContainer)
                {
                    RadTreeViewItem found = FindContainer(childContainer, item);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }

        private static void ExpandContainers(ItemsControl parent)
        {
            ItemContainerGenerator generator = parent.ItemContainerGenerator;
            if (generator.Status != GeneratorStatus.ContainersGenerated)
            {
                EventHandler generated = null;
                generated = (sender, e) =>
                {
                    if (generator.Status == GeneratorStatus.ContainersGenerated)
                    {
                        generator.StatusChanged -= generated;
                        ExpandContainers(parent);
                    }
                };
                generator.StatusChanged += generated;
                return;
            }

            foreach (object item in parent.Items)
            {
                if (generator.ContainerFromItem(item) is RadTreeViewItem container && container.Items.Count > 0)
                {
                    container.IsExpanded = true;
                    ExpandContainers(container);
                }
            }
        }
    }
}
