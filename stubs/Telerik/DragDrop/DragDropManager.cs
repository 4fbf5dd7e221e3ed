// Stand-in for Telerik UI for WPF, which no package registry serves: drop and drag-over handlers
// on top of WPF's drag and drop.
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    /// <summary>
    /// Each handler is added for WPF's Drop or DragOver event of the element, which then accepts
    /// drops. The handler gets the WPF event's data, effects and Handled, and its Effects and
    /// Handled are written back to the WPF event.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
            "AllowDrop", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowDropChanged));

        public static bool GetAllowDrop(DependencyObject element)
        {
            return (bool)element.GetValue(AllowDropProperty);
        }

        public static void SetAllowDrop(DependencyObject element, bool value)
        {
            element.SetValue(AllowDropProperty, value);
        }

        public static void AddDropHandler(UIElement element, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            AddHandler(element, System.Windows.DragDrop.DropEvent, handler, handledEventsToo);
        }

        public static void AddDragOverHandler(UIElement element, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            AddHandler(element, System.Windows.DragDrop.DragOverEvent, handler, handledEventsToo);
        }

        private static void AddHandler(UIElement element, RoutedEvent routedEvent, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            element.AllowDrop = true;
            element.AddHandler(routedEvent, new System.Windows.DragEventHandler((sender, e) =>
            {
                var args = new DragEventArgs(e.RoutedEvent, e.OriginalSource) { Data = e.Data, Effects = e.Effects, Handled = e.Handled };
                handler(sender, args);
                e.Effects = args.Effects;
                e.Handled = args.Handled;
            }), handledEventsToo);
        }

        private static void OnAllowDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UIElement)d).AllowDrop = (bool)e.NewValue;
        }
    }
}
