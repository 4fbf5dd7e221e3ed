using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// Visual-tree helpers of the designer.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// The nearest ancestor of the given type in the visual tree, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The element of the given type at the point (relative to reference), or one of its
        /// ancestors; null when there is none.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null || element is T)
            {
                return element as T;
            }
            return FindVisualParent<T>(element);
        }

        /// <summary>
        /// The data of the tree node under the mouse once the left button, pressed at start, has
        /// moved the system's drag distance; null before that or off a node.
        /// </summary>
        public static object GetDraggedTreeItem(TreeView tree, MouseEventArgs e, Point start)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return null;

            Vector moved = e.GetPosition(tree) - start;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return null;

            return FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject)?.DataContext;
        }
    }
}
