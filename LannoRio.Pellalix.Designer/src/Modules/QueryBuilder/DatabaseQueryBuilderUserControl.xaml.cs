/*
 * The SQL query editor's code-behind. When the DataContext changes, it moves its PropertyChanged
 * subscription to the new view model and clears the property host. Selecting a tree node sets the
 * view model's SelectedElement first and then builds a new property control for that node. The
 * context menu and the Delete key add items to, or remove them from, a structure node's Items. The
 * view model writes those changes through to the query definition.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.UserControls;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DatabaseQueryBuilderUserControl.xaml
    /// The SQL query editor: the structure tree of the query on the left and, on the right, the
    /// property control of the selected node, made anew for each selection.
    /// </summary>
    public partial class DatabaseQueryBuilderUserControl : UserControl
    {
        public DatabaseQueryBuilderUserControl()
        {
            InitializeComponent();
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the replaced view model stops its focus requests from reaching
            // this control. It also keeps the old view model from holding a reference to this
            // control.
            if (e.OldValue is DatabaseQueryBuilderViewModel oldViewModel)
                oldViewModel.PropertyChanged -= viewModel_PropertyChanged;

            // The old property control is bound to the previous view model's elements, so it is
            // dropped even when the new DataContext is not a DatabaseQueryBuilderViewModel.
            propertyHost.Content = null;
            DatabaseQueryBuilderViewModel viewModel = e.NewValue as DatabaseQueryBuilderViewModel;
            if (viewModel == null)
                return;

            viewModel.PropertyChanged += viewModel_PropertyChanged;

            if (viewModel.IsSystemElementAndReadOnly)
            {
                // A read-only system element locks the editor and explains why. This runs on every
                // DataContext change to such a view model.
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
            DatabaseQueryBuilderViewModel viewModel = DataContext as DatabaseQueryBuilderViewModel;
            // When a selection is cleared, AddedItems is empty. The previous property control and
            // panel visibility then stay as they were.
            if (viewModel == null || e.AddedItems.Count < 1)
                return;

            object selected = e.AddedItems[0];
            // This must come before the new control is built. The setter raises
            // SelectedElementChanging, which moves focus to the tree so the old editor commits its
            // text to the old element before it is replaced.
            viewModel.SelectedElement = selected;
            parameterNamePanel.Visibility = selected is DatabaseParameter ? Visibility.Visible : Visibility.Collapsed;
            propertyHost.Content = CreatePropertyControl(selected, viewModel);
        }

        /// <summary>
        /// The query's own properties, a parameter, a clause, or the list of a node's elements.
        /// </summary>
        private static FrameworkElement CreatePropertyControl(object selected, DatabaseQueryBuilderViewModel viewModel)
        {
            DatabaseQueryStructureElement structureElement = selected as DatabaseQueryStructureElement;
            if (structureElement != null)
            {
                // The Properties node edits the definition itself, not a list of elements.
                if (structureElement.Type == DatabaseQueryStructureElement.DatabaseQueryStructureType.PROPERTIES)
                {
                    DatabaseQueryPropertyControl propertyControl = new DatabaseQueryPropertyControl() { DataContext = viewModel.QueryDefinition };
                    propertyControl.FrameworkDbProvider = viewModel.FrameworkDbProvider;
                    return propertyControl;
                }

                // Every other structure node shows its Items, the collection the view model
                // mirrors into the definition.
                DatabaseQueryElements elements = new DatabaseQueryElements() { DataContext = structureElement };
                elements.txtHeader.Text = structureElement.Caption;
                elements.lbElements.ItemsSource = structureElement.Items;
                return elements;
            }

            // A parameter's control gets the whole view model as its DataContext, not the
            // parameter.
            if (selected is DatabaseParameter)
                return new DatabaseParameterPropertyControl() { DataContext = viewModel };

            if (selected is DatabaseQueryElement)
                return new DatabaseQueryElementControl() { ViewModel = viewModel, DataContext = selected };

            // Any other selection leaves the property host empty.
            return null;
        }

        private void tvQuery_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key and the Delete menu item both run through the same read-only and
            // parent checks.
            if (e.Key == Key.Delete)
                DeleteSelectedElement();
        }

        private void tvQuery_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click selects the node under the mouse, which the context menu acts on.
            RadTreeViewItem item = e.OriginalSource as RadTreeViewItem ?? Functions.FindVisualParent<RadTreeViewItem>(e.OriginalSource as DependencyObject);
            // A click outside any tree item leaves the selection unchanged.
            if (item != null)
                item.IsSelected = true;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            DatabaseQueryBuilderViewModel viewModel = DataContext as DatabaseQueryBuilderViewModel;
            DatabaseQueryStructureElement structureElement = tvQuery.SelectedItem as DatabaseQueryStructureElement;
            // Without a view model, the editor counts as read-only and both menu items are
            // disabled.
            bool isReadOnly = viewModel == null || viewModel.IsSystemElementAndReadOnly;

            mnuNew.IsEnabled = !isReadOnly && structureElement != null && structureElement.Type != DatabaseQueryStructureElement.DatabaseQueryStructureType.PROPERTIES;
            // Only an item whose parent is a structure node can be deleted, meaning a parameter or
            // clause. The top-level nodes have no such parent.
            mnuDelete.IsEnabled = !isReadOnly && tvQuery.SelectedContainer?.ParentItem?.DataContext is DatabaseQueryStructureElement;
        }

        private void mnuNew_Click(object sender, RoutedEventArgs e)
        {
            RadTreeViewItem selectedItem = tvQuery.SelectedContainer;
            DatabaseQueryStructureElement structureElement = selectedItem?.DataContext as DatabaseQueryStructureElement;
            if (structureElement == null)
                return;

            // AddNewItem only adds to the node's Items. Expanding the node makes the new entry
            // visible.
            structureElement.AddNewItem();
            selectedItem.IsExpanded = true;
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedElement();
        }

        /// <summary>
        /// Removes the selected parameter or clause from its node; the nodes themselves stay.
        /// </summary>
        private void DeleteSelectedElement()
        {
            DatabaseQueryBuilderViewModel viewModel = DataContext as DatabaseQueryBuilderViewModel;
            if (viewModel == null || viewModel.IsSystemElementAndReadOnly)
                return;

            RadTreeViewItem selectedItem = tvQuery.SelectedContainer;
            DatabaseQueryStructureElement container = selectedItem?.ParentItem?.DataContext as DatabaseQueryStructureElement;
            if (container == null)
                return;

            // The element is taken from the container before SelectAnotherElement runs, so the
            // removal targets the item the user chose, even if the selection moves.
            object element = selectedItem.DataContext;
            QueryBuilderUserControl.SelectAnotherElement(selectedItem);
            // The removal raises CollectionChanged, which the view model's handler writes to the
            // matching list of the definition.
            container.Items.Remove(element);
        }
    }
}
