// Stand-in for Telerik UI for WPF, which no package registry serves: drop and drag-over handlers
// on top of WPF's drag and drop.
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    /// <summary>
    /// Each handler is added for WPF's Drop or DragOver event of the element, which then accepts
    /// drops. The handler gets the WPF event's data, effects and Handled, and its Effects and
    /// Handled are written back to the WPF event. A drag over an element with a drop handler
    /// starts from the drag's allowed effects, whatever WPF's own handling (a text box's, for
    /// data that is not text) set before, and its drag-over handlers may still refuse it.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
            "AllowDrop", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowDropChanged));

        private static readonly DependencyProperty DragOverHandlersProperty = DependencyProperty.RegisterAttached(
            "DragOverHandlers", typeof(List<EventHandler<DragEventArgs>>), typeof(DragDropManager), new PropertyMetadata(null));

        private static readonly DependencyProperty HasDropHandlerProperty = DependencyProperty.RegisterAttached(
            "HasDropHandler", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        /// <summary>
        /// The WPF drag-over event whose effects an element with a drop handler has already started;
        /// the elements it bubbles to after that keep them.
        /// </summary>
        [ThreadStatic]
        private static System.Windows.DragEventArgs startedDragOver;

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
            element.AddHandler(System.Windows.DragDrop.DropEvent, new System.Windows.DragEventHandler((sender, e) => Raise(sender, e, e.Effects, new[] { handler })), handledEventsToo);
            element.SetValue(HasDropHandlerProperty, true);
            GetDragOverHandlers(element);
        }

        public static void AddDragOverHandler(UIElement element, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            GetDragOverHandlers(element).Add(handler);
        }

        /// <summary>
        /// Runs the handlers on one set of arguments built from the WPF event, starting from
        /// effects, and writes their Effects and Handled back to it.
        /// </summary>
        private static void Raise(object sender, System.Windows.DragEventArgs e, DragDropEffects effects, IEnumerable<EventHandler<DragEventArgs>> handlers)
        {
            var args = new DragEventArgs(e.RoutedEvent, e.OriginalSource) { Data = e.Data, Effects = effects, Handled = e.Handled };
            foreach (EventHandler<DragEventArgs> handler in handlers)
            {
                handler(sender, args);
            }
            e.Effects = args.Effects;
            e.Handled = args.Handled;
        }

        /// <summary>
        /// The element's drag-over handlers, run in the order they were added by one WPF handler
        /// that the first call adds (with handled events too).
        /// </summary>
        private static List<EventHandler<DragEventArgs>> GetDragOverHandlers(UIElement element)
        {
            var handlers = (List<EventHandler<DragEventArgs>>)element.GetValue(DragOverHandlersProperty);
            if (handlers == null)
            {
                handlers = new List<EventHandler<DragEventArgs>>();
                element.SetValue(DragOverHandlersProperty, handlers);
                element.AllowDrop = true;
                element.AddHandler(System.Windows.DragDrop.DragOverEvent, new System.Windows.DragEventHandler((sender, e) =>
                {
                    var effects = e.Effects;
                    if ((bool)element.GetValue(HasDropHandlerProperty) && startedDragOver != e)
                    {
                        startedDragOver = e;
                        effects = e.AllowedEffects;
                    }
                    Raise(sender, e, effects, handlers);
                }), true);
            }
            return handlers;
        }

        private static void OnAllowDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UIElement)d).AllowDrop = (bool)e.NewValue;
        }
    }
}
