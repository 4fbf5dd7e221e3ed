/*
 * Code-behind for a database parameter editor whose default-value box accepts dropped BaseElement
 * items. Drag-over rejects other payloads. A drop inserts the element's Expression at the caret in
 * the box's current text and writes the result to the DefaultValue of the DatabaseParameter
 * selected in the DatabaseQueryBuilderViewModel data context.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Engine.Query.Definition;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for DatabaseParameterPropertyControl.xaml
    /// </summary>
    public partial class DatabaseParameterPropertyControl : UserControl
    {
        public DatabaseParameterPropertyControl()
        {
            this.InitializeComponent();
            DragDropManager.AddDropHandler(tbDefaultValue, OnDrop, true);
            // Both handlers are registered with true, so they also run for drag events the text
            // box has already handled.
            DragDropManager.AddDragOverHandler(tbDefaultValue, OnDragOver, true);
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            //Disable the drop if what is being dragged is not acceptable.
            object data = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

            if (!(data is BaseElement))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            object data = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

            //Check if the data dragged is what is desired
            if (data is BaseElement)
            {
                HandleDrop(sender, data);
            }
        }

        private void HandleDrop(object sender, object draggedelem)
        {
            // These stay empty and zero when the sender is not the default-value box; in that case
            // nothing is written below either.
            string expression = string.Empty;
            int caretIndex = 0;
            if (sender == this.tbDefaultValue)
            {
                expression = this.tbDefaultValue.Text;
                caretIndex = this.tbDefaultValue.SelectionStart;
            }

            if (draggedelem == null)
                return;

            BaseElement dragged = draggedelem as BaseElement;
            if (dragged == null)
                return;

            // The element's expression goes in at SelectionStart without replacing selected text.
            // For example, text "a+b" with the caret at 2 and expression "[X]" gives "a+[X]b".
            expression = expression.Insert(caretIndex, dragged.Expression);

            DatabaseQueryBuilderViewModel viewmodel = this.DataContext as DatabaseQueryBuilderViewModel;

            if (viewmodel != null)
            {
                DatabaseParameter param = viewmodel.SelectedElement as DatabaseParameter;
                if (param != null && sender == tbDefaultValue)
                {
                    // The combined text is written to the parameter rather than set on the text
                    // box.
                    param.DefaultValue = expression;
                }
            }
        }
    }
}
