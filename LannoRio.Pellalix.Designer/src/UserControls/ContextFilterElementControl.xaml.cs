/*
 * Code-behind for a property editor bound directly to a ContextFilter. The dimension and hierarchy
 * text boxes accept a DimensionCollection or Hierarchy from the "DraggedData" payload. Drag-over
 * rejects any other payload, and a drop writes the item's unique name into the filter's Dimension
 * or Hierarchy, depending on which box received it. A folder button stores the chosen folder's ID
 * on the filter. Selecting the usage tab passes the filter's ID to the dependencies control, and
 * loading the control focuses the name box.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Modules.ContextFilterBuilder;
using Pellalix.Common;
using LannoRio.Pellalix.Designer.Modules.Folders.UserControls;
using LannoRio.Pellalix.Engine.Schemas.OLAP;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ContextFilterProperties.xaml
    /// </summary>
    public partial class ContextFilterProperties : UserControl
    {
        public ContextFilterProperties()
        {
            this.InitializeComponent();
            // The trailing true registers the handlers even for events that are already marked
            // handled, so the text boxes' own drag handling cannot swallow them.
            DragDropManager.AddDropHandler(tbDimension, OnDrop, true);
            DragDropManager.AddDropHandler(tbHierarchy, OnDrop, true);

            DragDropManager.AddDragOverHandler(tbDimension, OnDragOver, true);
            DragDropManager.AddDragOverHandler(tbHierarchy, OnDragOver, true);
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            //Disable the drop if what is being dragged is not acceptable.
            object data = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

            // Only the two types that HandleDrop understands are allowed; anything else gets the
            // no-drop effect.
            if (!(data is DimensionCollection) && !(data is Hierarchy))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            object data = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            // This repeats the drag-over type check, so only a DimensionCollection or a Hierarchy
            // reaches HandleDrop.
            if (data is DimensionCollection || data is Hierarchy)
            {
                HandleDrop(sender, data);
            }
        }

        private void HandleDrop(object sender, object draggedelem)
        {
            if (draggedelem == null)
                return;

            ContextFilter filter = this.DataContext as ContextFilter;
            if (filter == null)
                return;

            // At most one of these casts succeeds. A DimensionCollection contributes its
            // Dimension's unique name and a Hierarchy its own, so dropping a hierarchy on the
            // dimension box stores the hierarchy's name as the dimension.
            DimensionCollection dim = draggedelem as DimensionCollection;
            Hierarchy h = draggedelem as Hierarchy;
            // The sender identifies which text box received the drop and therefore which filter
            // property changes.
            if (sender == tbDimension)
            {
                if (dim != null)
                    filter.Dimension = dim.Dimension.UniqueName;
                else if (h != null)
                    filter.Dimension = h.UniqueName;
            }
            if (sender == tbHierarchy)
            {
                if (dim != null)
                    filter.Hierarchy = dim.Dimension.UniqueName;
                else if (h != null)
                    filter.Hierarchy = h.UniqueName;
            }
        }

        private void bntOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            SelectFolderWindow sfw = new SelectFolderWindow(PellalixEntityType.ContextFilter);
            sfw.Title = "Select folder";
            sfw.Height = 350;
            sfw.Width = 300;

            var showDialog = sfw.ShowDialog();
            // Only an explicit false cancels here; a null result continues and relies on the
            // SelectedElement check.
            if (showDialog == false)
                return;

            //Set up the element to use this folder
            PellalixFolder folder = sfw.SelectedElement as PellalixFolder;
            if (folder == null)
                return;

            Engine.ReportDefinition.FilterEntities.ContextFilter bellPart = this.DataContext as Engine.ReportDefinition.FilterEntities.ContextFilter;
            if (bellPart == null)
                return;

            // Only the folder's ID is stored on the filter, not the folder object.
            bellPart.Folder = folder.ID;
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The OriginalSource check ignores SelectionChanged events that bubble up from
            // selectors nested inside the tabs, such as lists or combo boxes.
            if (e.OriginalSource == this.tabControl && this.tabItemUsage.IsSelected && this.DataContext != null)
            {
                UIServices.SetBusyState();
                // The dependencies control receives the bound filter's ID each time the usage tab
                // is selected, after the busy state is set.
                this.elementDependenciesControl.ElementId = (this.DataContext as ContextFilter).ID;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Force focus here, because focus seems to be go when new elements are added.
            this.tbName.Focus();

            // A name wrapped in << and >>, such as "<<New filter>>", is selected whole so typing
            // replaces it. Any other name keeps its text and gets the caret at the end.
            if (this.tbName.Text.StartsWith("<<") && this.tbName.Text.EndsWith(">>"))
            {
                this.tbName.SelectAll();
            }
            else
            {
                this.tbName.CaretIndex = this.tbName.Text.Length;
            }
        }
    }
}
