// Stand-in for Telerik UI for WPF, which no package registry serves: the arguments of the query
// of the older drag-and-drop, whether an element accepts a drop.
using System.Windows;

namespace Telerik.Windows.Controls.DragDrop
{
    public class DragDropOptions
    {
        public object Payload { get; set; }
    }

    public class DragDropQueryEventArgs : RoutedEventArgs
    {
        public DragDropOptions Options { get; } = new DragDropOptions();

        /// <summary>
        /// Whether the drop is accepted.
        /// </summary>
        public bool? QueryResult { get; set; }
    }
}
