using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls;
using LannoRio.Pellalix.Designer.UserControls;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Common.Olap;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for QueryBuilderUserControl.xaml
    /// The MDX query editor: the structure tree of the query on the left and, on the right, the
    /// property control of the selected node, made anew for each selection. Cube elements dragged
    /// from the cube browser are dropped on the axes and the measures.
    /// </summary>
    public partial class QueryBuilderUserControl : UserControl
    {
        public QueryBuilderUserControl()
        {
            InitializeComponent();

            DragDropManager.AddDragOverHandler(tvQuery, OnDragOver, true);
            DragDropManager.AddDropHandler(tvQuery, OnDrop, true);
        }

        /// <summary>
        /// Selects a neighbour of the item, or else its parent, so that the tree does not keep a
        /// selection on an item about to be removed.
        /// </summary>
        public static void SelectAnotherElement(RadTreeViewItem item)
        {
            if (item == null)
                return;

            RadTreeViewItem parent = item.ParentItem;
            if (parent == null)
                return;

            int index = item.Index;
            object another = null;
            if (index + 1 < parent.Items.Count)
                another = parent.Items[index + 1];
            else if (index > 0)
                another = parent.Items[index - 1];

            RadTreeViewItem anotherItem = another == null ? null : parent.ItemContainerGenerator.ContainerFromItem(another) as RadTreeViewItem;
            (anotherItem ?? parent).IsSelected = true;
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is QueryBuilderViewModel oldViewModel)
                oldViewModel.PropertyChanged -= viewModel_PropertyChanged;

            propertyHost.Content = null;
            QueryBuilderViewModel viewModel = e.NewValue as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            viewModel.PropertyChanged += viewModel_PropertyChanged;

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
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null || e.AddedItems.Count < 1)
                return;

            object selected = e.AddedItems[0];
            viewModel.SelectedElement = selected;
            propertyHost.Content = CreatePropertyControl(selected, viewModel);
        }

        /// <summary>
        /// The property controls read the view model when their DataContext is set and when they
        /// load, so each selection gets a new one.
        /// </summary>
        private static FrameworkElement CreatePropertyControl(object selected, QueryBuilderViewModel viewModel)
        {
            QueryStructureElement structureElement = selected as QueryStructureElement;
            if (structureElement != null)
            {
                if (structureElement.Type == QueryStructureElement.QueryStructureType.PROPERTIES)
                    return new QueryPropertyControl() { DataContext = viewModel };
                return null;
            }

            if (selected is Parameter)
                return new ParameterPropertyControl() { DataContext = viewModel };

            if (selected is CalculatedMember)
            {
                DockPanel panel = new DockPanel();
                CalculatedMemberPropertyControl calculatedMemberControl = new CalculatedMemberPropertyControl() { DataContext = viewModel };
                DockPanel.SetDock(calculatedMemberControl, Dock.Top);
                panel.Children.Add(calculatedMemberControl);
                panel.Children.Add(new ExpressionControl() { ShowCaption = false, DataContext = viewModel });
                return panel;
            }

            if (selected is QueryDefinitionBaseElement)
                return new ExpressionControl() { DataContext = viewModel };

            return null;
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
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            QueryStructureElement structureElement = tvQuery.SelectedItem as QueryStructureElement;
            bool isReadOnly = viewModel == null || viewModel.IsSystemElementAndReadOnly;

            mnuNew.IsEnabled = !isReadOnly && structureElement != null
                && (structureElement.Type == QueryStructureElement.QueryStructureType.PARAMETERS || structureElement.Type == QueryStructureElement.QueryStructureType.CALCULATEDMEMBERS);
            mnuDelete.IsEnabled = !isReadOnly && tvQuery.SelectedContainer?.ParentItem?.DataContext is QueryStructureElement;
        }

        private void mnuNew_Click(object sender, RoutedEventArgs e)
        {
            RadTreeViewItem selectedItem = tvQuery.SelectedContainer;
            QueryStructureElement structureElement = selectedItem?.DataContext as QueryStructureElement;
            if (structureElement == null)
                return;

            structureElement.AddNewItem();
            selectedItem.IsExpanded = true;
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedElement();
        }

        /// <summary>
        /// Removes the selected query element from its node; the nodes themselves stay.
        /// </summary>
        private void DeleteSelectedElement()
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null || viewModel.IsSystemElementAndReadOnly)
                return;

            RadTreeViewItem selectedItem = tvQuery.SelectedContainer;
            QueryStructureElement container = selectedItem?.ParentItem?.DataContext as QueryStructureElement;
            if (container == null)
                return;

            object element = selectedItem.DataContext;
            SelectAnotherElement(selectedItem);
            container.Items.Remove(element);
        }

        #region Drag & Drop
        private void OnDragOver(object sender, DragEventArgs e)
        {
            if (!(DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") is BaseElement) || GetDropTarget(e) == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// A cube element dropped on an axis or on the measures is added there; a query without
        /// connection or cube takes them from the element.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            BaseElement cubeElement = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as BaseElement;
            QueryStructureElement target = GetDropTarget(e);
            if (viewModel == null || viewModel.IsSystemElementAndReadOnly || cubeElement == null || target == null)
                return;

            if (viewModel.QueryDefinition.Connection == null && cubeElement.QueryConnection != null)
                viewModel.QueryDefinition.Connection = cubeElement.QueryConnection;
            if (string.IsNullOrEmpty(viewModel.QueryDefinition.CubeName))
                viewModel.QueryDefinition.CubeName = cubeElement.CubeName;

            target.AddCubeElement(cubeElement);
            e.Handled = true;
        }

        /// <summary>
        /// The node under the mouse, or the node of the element under it, when it takes cube
        /// elements; otherwise null.
        /// </summary>
        private static QueryStructureElement GetDropTarget(DragEventArgs e)
        {
            RadTreeViewItem item = e.OriginalSource as RadTreeViewItem ?? Functions.FindVisualParent<RadTreeViewItem>(e.OriginalSource as DependencyObject);
            QueryStructureElement target = item?.DataContext as QueryStructureElement ?? item?.ParentItem?.DataContext as QueryStructureElement;
            return target != null && target.AcceptsCubeElements ? target : null;
        }
        #endregion
    }
}
