/*
 * Edits a filter in a pane: it binds the given view model, accepts a query dragged onto the drop
 * border, and sends a close message when the close image is clicked. A drop reads the dragged item
 * from the payload, checks it with ValidateDrop against a query node and with
 * Shell.AllowDropElements, then passes the query's ID to the view model's SetQuery.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace LannoRio.Pellalix.Designer.Modules.FilterBuilder
{
    /// <summary>
    /// Interaction logic for FilterBuilderView.xaml
    /// </summary>
    public partial class FilterBuilderView : RadPane
    {
        /// <summary>
        /// The property tabs share this pane's view model; the impersonation tab gets its own part
        /// of it.
        /// </summary>
        public FilterBuilderView(FilterBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;

            // The true argument makes the handler run even after a child element has marked the
            // drop handled.
            DragDropManager.AddDropHandler(borderQueryDrop, OnDropQuery, true);
        }

        /// <summary>
        /// A query dragged from the solution browser becomes the filter's query, where ValidateDrop
        /// and Shell.AllowDropElements allow it.
        /// </summary>
        private void OnDropQuery(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            FilterBuilderViewModel vm = this.DataContext as FilterBuilderViewModel;
            // A payload that is not a DragRequest gives a null query, which ValidateDrop rejects,
            // so query.ID below is never read on null.
            CommonQueryDefinition query = (DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as DragRequest)?.Item as CommonQueryDefinition;
            if (vm == null || !ValidateDrop(new FilterStructureElement { Type = FilterStructureElement.FilterStructureType.QUERY }, query) || !Shell.AllowDropElements(query, vm.FilterDefinition))
                return;

            vm.SetQuery(query.ID);
            // Only an accepted drop is marked handled; a rejected one is left to other handlers.
            e.Handled = true;
        }

        private bool ValidateDrop(LannoRio.Pellalix.Designer.Modules.FilterBuilder.FilterStructureElement targetStructureElement, object obj)
        {
            // PROPERTIES rejects everything, QUERY takes only a QueryDefinition, and any other
            // Type value accepts anything.
            switch (targetStructureElement.Type)
            {
                case LannoRio.Pellalix.Designer.Modules.FilterBuilder.FilterStructureElement.FilterStructureType.PROPERTIES:
                    return false;
                case LannoRio.Pellalix.Designer.Modules.FilterBuilder.FilterStructureElement.FilterStructureType.QUERY:
                    if (obj is QueryDefinition)
                        return true;
                    else
                        return false;
                default:
                    return true;
            }
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
