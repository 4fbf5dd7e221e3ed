using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// A list box whose items can be dragged away: dragging an item with the left button starts a
    /// drag with a DragRequest for it under "DraggedData", the format the drop targets read.
    /// </summary>
    public class DragDropListBox : ListBox
    {
        private Point _dragStart;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Vector moved = e.GetPosition(this) - _dragStart;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            var container = Functions.FindVisualParent<ListBoxItem>(e.OriginalSource as DependencyObject);
            if (container == null)
                return;

            object item = ItemContainerGenerator.ItemFromContainer(container);
            DragDrop.DoDragDrop(this, new DataObject("DraggedData", new DragRequest() { Item = item }), DragDropEffects.Move);
        }
    }
}
