// Stand-in for Telerik UI for WPF, which no package registry serves: what a drag out of a tree
// carries, and what the drop target asks the tree to do with the dragged items.
namespace Telerik.Windows.Controls.TreeView
{
    /// <summary>
    /// None leaves the dragged items where they are; Delete tells the source tree not to keep
    /// them.
    /// </summary>
    public enum DropAction
    {
        None,
        Delete
    }

    /// <summary>
    /// Put into the drag's data object under the format Key.
    /// </summary>
    public class TreeViewDragDropOptions
    {
        public static readonly string Key = typeof(TreeViewDragDropOptions).FullName;

        public IEnumerable<object> DraggedItems { get; set; }
        public DropAction DropAction { get; set; }
    }
}
