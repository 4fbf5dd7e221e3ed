// Stand-in for Telerik UI for WPF, which no package registry serves: the arguments of the
// handlers that DragDropManager adds.
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    /// <summary>
    /// Data is the WPF drag's data object. Effects and Handled go back to the WPF drag event.
    /// </summary>
    public class DragEventArgs : RoutedEventArgs
    {
        internal DragEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public object Data { get; internal set; }
        public DragDropEffects Effects { get; set; }
    }
}
