using System.Windows;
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
    }
}
