// Stand-in for Telerik UI for WPF, which no package registry serves: a context menu that raises
// ItemClick for a click on any of its items and tells which element it was opened on.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Set on an element through the attached ContextMenu property, which also makes it the
    /// element's FrameworkElement.ContextMenu. The element under the mouse at the last right
    /// button press on that element is the clicked element; it is known in the element's own
    /// MouseRightButtonDown handlers, before the menu opens.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadContextMenu));

        public static new readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        private DependencyObject clickedElement;

        public RadContextMenu()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
        }

        /// <summary>
        /// Raised for a click on any item; its OriginalSource is the clicked item.
        /// </summary>
        public event RoutedEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        /// <summary>
        /// The clicked element itself or the nearest of its ancestors that is a T; null when there
        /// is none or nothing was clicked yet.
        /// </summary>
        public T GetClickedElement<T>() where T : FrameworkElement
        {
            DependencyObject element = clickedElement;
            while (element != null && !(element is T))
            {
                element = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }

            return element as T;
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ItemClickEvent, e.OriginalSource));
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            element.ContextMenu = (ContextMenu)e.NewValue;

            if (e.OldValue == null)
            {
                element.AddHandler(PreviewMouseRightButtonDownEvent, new MouseButtonEventHandler(OnPreviewMouseRightButtonDown), true);
            }
        }

        private static void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            RadContextMenu menu = GetContextMenu((DependencyObject)sender);
            if (menu != null)
            {
                menu.clickedElement = e.OriginalSource as DependencyObject;
            }
        }
    }
}
