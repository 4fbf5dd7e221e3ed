/*
 * Code-behind of the DAX query editor's tree. Setting a DaxQueryBuilderViewModel as DataContext
 * hooks its PropertyChanged, and selecting a tree item writes it to the view model's
 * SelectedElement. The Delete key and the context menu add items under a structure node or remove
 * a query element from one, and both do nothing when the query is read-only. Removal first moves
 * the selection away with QueryBuilderUserControl.SelectAnotherElement, then removes the item.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DaxQueryBuilderUserControl.xaml
    /// The first DAX query editor: the parameters, variables, query tables, query measures and
    /// filters of the query in a tree, and an editor of the selected one beside it.
    /// </summary>
    public partial class DaxQueryBuilderUserControl : UserControl
    {
        public DaxQueryBuilderUserControl()
        {
            InitializeComponent();
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the previous view model keeps a view model that is no longer shown from
            // moving focus in this tree.
            if (e.OldValue is DaxQueryBuilderViewModel oldViewModel)
                oldViewModel.PropertyChanged -= viewModel_PropertyChanged;

            DaxQueryBuilderViewModel viewModel = e.NewValue as DaxQueryBuilderViewModel;
            if (viewModel == null)
                return;

            viewModel.PropertyChanged += viewModel_PropertyChanged;

            // Runs on each DataContext change, so every read-only view model set here disables the
            // controls and shows the dialog again.
            if (viewModel.IsSystemElementAndReadOnly)
            {
                Shell.DisableAllControls(this, false, null);
                new UserInfoDialog("You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
            }
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Focus goes back to the tree first, so a focused editor hands its text to the old
            // element.
            if (e.PropertyName == "SelectedElementChanging")
                tvQuery.Focus();
        }

        private void tvQuery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DaxQueryBuilderViewModel viewModel = DataContext as DaxQueryBuilderViewModel;
            // Only the first added item is used; a change with no added item, such as a cleared
            // selection, leaves SelectedElement as it was.
            if (viewModel != null && e.AddedItems.Count > 0)
                viewModel.SelectedElement = e.AddedItems[0];
        }

        private void tvQuery_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                DeleteSelectedElement();
        }

        private void tvQuery_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click selects the node under the mouse, which the context menu acts on.
            RadTreeViewItem item = e.OriginalSource as RadTreeViewItem ?? Functions.FindVisualParent<RadTreeViewItem>(e.OriginalSource as DependencyObject);
            if (item != null)
                item.IsSelected = true;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            DaxQueryBuilderViewModel viewModel = DataContext as DaxQueryBuilderViewModel;
            // With no view model the menu counts as read-only, so both items are disabled.
            bool isReadOnly = viewModel == null || viewModel.IsSystemElementAndReadOnly;

            // New needs a structure node itself to be selected; Delete needs a query element whose
            // parent is a structure node, so the top nodes can never be deleted.
            mnuNew.IsEnabled = !isReadOnly && tvQuery.SelectedItem is DaxQueryStructureElement;
            mnuDelete.IsEnabled = !isReadOnly && tvQuery.SelectedContainer?.ParentItem?.DataContext is DaxQueryStructureElement;
        }

        private void mnuNew_Click(object sender, RoutedEventArgs e)
        {
            RadTreeViewItem selectedItem = tvQuery.SelectedContainer;
            DaxQueryStructureElement structureElement = selectedItem?.DataContext as DaxQueryStructureElement;
            if (structureElement == null)
                return;

            structureElement.AddNewItem();
            // Expanding the node shows the item just added under it.
            selectedItem.IsExpanded = true;
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedElement();
        }

        /// <summary>
        /// Removes the selected element from its node; the nodes themselves stay.
        /// </summary>
        private void DeleteSelectedElement()
        {
            DaxQueryBuilderViewModel viewModel = DataContext as DaxQueryBuilderViewModel;
            if (viewModel == null || viewModel.IsSystemElementAndReadOnly)
                return;

            RadTreeViewItem selectedItem = tvQuery.SelectedContainer;
            DaxQueryStructureElement container = selectedItem?.ParentItem?.DataContext as DaxQueryStructureElement;
            if (container == null)
                return;

            // The element is read before SelectAnotherElement changes the selection. Removing it
            // from Items reaches the definition list through the CollectionChanged handler the
            // view model adds in CreateStructureElement.
            object element = selectedItem.DataContext;
            QueryBuilderUserControl.SelectAnotherElement(selectedItem);
            container.Items.Remove(element);
        }
    }
}
