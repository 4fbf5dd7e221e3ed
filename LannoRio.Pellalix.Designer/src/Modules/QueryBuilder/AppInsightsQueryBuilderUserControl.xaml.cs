/*
 * Code-behind for a WPF control that shows an App Insights query as a Telerik RadTreeView of
 * structure containers (properties, parameters, custom filters) and their elements, and turns user
 * actions on that tree into changes to the bound AppInsightsQueryBuilderViewModel. When the data
 * context changes, the control wires the view model's provider and property-change events, and
 * locks the UI when the view model reports a read-only system element. Keyboard Delete,
 * context-menu commands, double-click and right-click all act on the tree's selected or clicked
 * item. Delete, New and Paste edit a container's Items collection directly. Copy and Paste go
 * through the shared DesignerClipboard, and opening a Report or searching is requested by sending
 * a message rather than done here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Telerik.Windows.Controls;
using Pellalix.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.UserControls;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    public partial class AppInsightsQueryBuilderUserControl : UserControl
    {
        public AppInsightsQueryBuilderUserControl()
        {
            // Must run before any named XAML element such as tvQuery is touched, because those
            // fields are created by this call.
            InitializeComponent();

            // Per-view-model setup happens in this handler rather than here, because the view
            // model only arrives when DataContext is assigned.
            DataContextChanged += AppInsightsQueryBuilderUserControl_DataContextChanged;

            tvQuery.ExpandAll();
        }

        /// <summary>
        /// Read again on each access, so it always reflects the item under the most recent
        /// right-click, or null when the menu was opened off any tree item.
        /// </summary>
        private RadTreeViewItem ClickedTreeViewItem => ContextMenu1.GetClickedElement<RadTreeViewItem>();

        /// <summary>
        /// Runs each time the data context is replaced; the tree is expanded again because a new
        /// view model brings new items. A data context that is not an
        /// AppInsightsQueryBuilderViewModel leaves the control as it is.
        /// </summary>
        private void AppInsightsQueryBuilderUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tvQuery.ExpandAll();

            var viewModel = e.NewValue as AppInsightsQueryBuilderViewModel;

            if (viewModel != null)
            {
                appInsightsQueryPropertyControl.FrameworkDbProvider = viewModel.FrameworkDbProvider;
                
                viewModel.PropertyChanged += viewModel_PropertyChanged;

                if (viewModel.IsSystemElementAndReadOnly)
                {
                    Shell.DisableAllControls(this, false, null);
                    new UserInfoDialog($"You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
                    
                }
            }
        }
        
        /// <summary>
        /// Only "SelectedElementChanging" is acted on; giving the tree focus lets the Delete key
        /// reach tvQuery_KeyDown afterwards. Every other property name is ignored.
        /// </summary>
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedElementChanging":
                    tvQuery.Focus();
                    break;
            }
        }
        
        /// <summary>
        /// Every key is forwarded; HandleKeyDown acts on Delete alone.
        /// </summary>
        private void tvQuery_KeyDown(object sender, KeyEventArgs e)
        {
            HandleKeyDown(e.Key);
        }

        /// <summary>
        /// Returns false only when the element is a parameter referenced in the query and the user
        /// answers No. Non-parameters, a missing view model and unused parameters all return true
        /// without asking.
        /// </summary>
        private bool ValidateDelete(QueryDefinitionBaseElement element)
        {
            if (element.SourceType == ElementSourceType.Parameter)
            {
                var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

                if (viewModel == null)
                {
                    return true;
                }

                if (!viewModel.QueryDefinition.IsElementInUseInQuery(element))
                {
                    return true;
                }

                var result = MessageBox.Show("This Parameter's name is found in one or more expressions in the query. Deleting this element may corrupt the query. Are you sure you want to delete this parameter?", "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                
                if (result == MessageBoxResult.No)
                {
                    return false;
                }
               
                return true;
            }
            return true;
        }

        /// <summary>
        /// When a property or parameter element is selected, the PARAMETERS container's tree node
        /// is expanded, for both source types. ContainerFromItemRecursive can return null, so the
        /// expansion is skipped in that case.
        /// </summary>
        private void tvQuery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly added item is looked at; a change that only removes items is
            // ignored.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            var newSelectedElement = e.AddedItems[0] as QueryDefinitionBaseElement;

            if (newSelectedElement != null)
            {
                var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

                if (viewModel == null)
                {
                    return;
                }

                if (newSelectedElement.SourceType == ElementSourceType.APPINSIGHTSPROPERTY || newSelectedElement.SourceType == ElementSourceType.Parameter)
                {
                    var parent = viewModel.QueryStructureElements.Where(e => e.Type == AppInsightsQueryStructureElement.AppInsightsQueryStructureType.PARAMETERS).FirstOrDefault();

                    if (parent == null)
                    {
                        return;
                    }

                    var treeViewParent = tvQuery.ContainerFromItemRecursive(parent);
                    if (treeViewParent != null)
                    {
                        treeViewParent.IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// In read-only mode every item is disabled and nothing else runs. Otherwise Open starts
        /// off and each item is set from the clicked node's type. Example: right-clicking the
        /// PARAMETERS container gives Delete off, New on, Copy off, Open off, and Paste on only
        /// when the clipboard holds content.
        /// </summary>
        private void ContextMenuOpened(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

            if (viewModel != null && viewModel.IsSystemElementAndReadOnly)
            {
                foreach (RadMenuItem menuItem in ContextMenu1.Items)
                {
                    menuItem.IsEnabled = false;
                }
                return;
            }
            
            // Items not set below keep the state that ContextMenu_Closed left them in, which is
            // enabled.
            mnuOpen.IsEnabled = false;

            if (ClickedTreeViewItem != null)
            {
                if (ClickedTreeViewItem.DataContext is QueryDefinitionBaseElement)
                {
                    if (ClickedTreeViewItem.DataContext is QueryDefinitionBaseElement)
                    {
                        mnuDelete.IsEnabled = true;
                    }
                    
                    mnuCopy.IsEnabled = true;
                }
                else
                {
                    mnuDelete.IsEnabled = false;

                    var container = ClickedTreeViewItem.DataContext as AppInsightsQueryStructureElement;

                    if (container != null)
                    {
                        switch (container.Type)
                        {
                            case AppInsightsQueryStructureElement.AppInsightsQueryStructureType.PROPERTIES:
                                mnuNew.IsEnabled = false;
                                break;
                            case AppInsightsQueryStructureElement.AppInsightsQueryStructureType.PARAMETERS:
                                mnuNew.IsEnabled = true;
                                break;
                            case AppInsightsQueryStructureElement.AppInsightsQueryStructureType.CUSTOMFILTERS:
                                mnuNew.IsEnabled = false;
                                break;
                        }

                        mnuCopy.IsEnabled = false;
                    }

                    // For a Report node only Open stays on. The clipboard check below runs
                    // afterwards and sets Paste again from the clipboard state.
                    if (ClickedTreeViewItem.DataContext is Report)
                    {
                        mnuOpen.IsEnabled = true;
                        mnuCopy.IsEnabled = false;
                        mnuDelete.IsEnabled = false;
                        mnuNew.IsEnabled = false;
                        mnuPaste.IsEnabled = false;
                    }
                }

                if (DesignerClipboard.Content == null)
                {
                    mnuPaste.IsEnabled = false;
                }
                else
                {
                    mnuPaste.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Re-enabling every item here lets each later open start from all-enabled and switch off
        /// only what ContextMenuOpened decides.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            foreach (RadMenuItem menuItem in ContextMenu1.Items)
            {
                menuItem.IsEnabled = true;
            }
        }

        /// <summary>
        /// Commands are chosen by the menu item's Name. Delete and New act on the tree's selected
        /// container, which tvQuery_MouseRightButtonDown has set to the right-clicked item.
        /// </summary>
        private void ContextMenuClick(object sender, RoutedEventArgs e)
        {
            if (ClickedTreeViewItem == null)
            {
                return;
            }

            var menuItem = e.OriginalSource as RadMenuItem;

            switch (menuItem.Name)
            {
                case "mnuDelete":
                    HandleKeyDown(Key.Delete);
                    break;
                case "mnuNew":
                    AddNewItem();
                    break;
                case "mnuCopy":
                    HandleCopy(ClickedTreeViewItem.DataContext);
                    break;
                case "mnuPaste":
                    HandlePaste(ClickedTreeViewItem.DataContext);
                    break;
                case "mnuOpen":
                    OpenRelatedElement(ClickedTreeViewItem.DataContext);
                    break;
            }
        }

        /// <summary>
        /// Only a Report is opened; any other item, including null, is ignored. The open itself is
        /// requested through RequestOpenElementMessage with the report as the payload.
        /// </summary>
        private static void OpenRelatedElement(Object item)
        {
            var parameters = new ActionOnElementPayload();

            var report = item as Report;

            if (report == null)
            {
                return;
            }

            parameters.ObjectToHandle = report;

            RequestOpenElementMessage.Send(parameters);
        }
        
        /// <summary>
        /// Selecting the right-clicked item keeps selection-based commands, such as Delete and New,
        /// pointed at the node the menu was opened on.
        /// </summary>
        private void tvQuery_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var container = ContextMenu1.GetClickedElement<RadTreeViewItem>();

            if (container != null)
            {
                container.IsSelected = true;
            }
        }

        /// <summary>
        /// Double-clicking opens the selected item only if it is a Report, through
        /// OpenRelatedElement.
        /// </summary>
        private void tvQuery_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var treeView = sender as RadTreeView;

            if (treeView != null)
            {
                OpenRelatedElement(treeView.SelectedItem);
            }
        }

        /// <summary>
        /// Only ICopyableObject items whose CopyType is AppInsightsParameter are copied. The
        /// clipboard receives the result of Copy(), replacing whatever it held before, and any
        /// other item leaves the clipboard unchanged.
        /// </summary>
        private void HandleCopy(Object item)
        {
            if (item == null)
            {
                return;
            }

            var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

            if (viewModel == null)
            {
                return;
            }

            if (item is ICopyableObject && (item as ICopyableObject).CopyType == CopyableObjectType.AppInsightsParameter)
            {
                var element = item as ICopyableObject;

                if (element == null)
                {
                    return;
                }

                DesignerClipboard.Content = element.Copy() as ICopyableObject;
            }
        }

        /// <summary>
        /// The target must be a structure container, and the clipboard is not cleared, so the same
        /// content can be pasted again.
        /// </summary>
        private void HandlePaste(Object item)
        {
            if (item == null)
            {
                return;
            }

            var element = DesignerClipboard.Content;

            if (element == null)
            {
                return;
            }

            var container = item as AppInsightsQueryStructureElement;

            if (container == null)
            {
                return;
            }


            // Only a parameter can be pasted, and only onto the container whose ID is
            // "PARAMETERS". Any other target, or content that is not an AppInsightsParameter, is
            // ignored.
            if (element.CopyType == CopyableObjectType.AppInsightsParameter)
            {
                if (container.ID == "PARAMETERS")
                {
                    // A copy of the clipboard content, cast to the concrete parameter type. If the
                    // content is of another type, the result is null.
                    var parameter = element.Copy() as AppInsightsParameter;

                    if (parameter == null)
                    {
                        return;
                    }

                    // A fresh copy of the clipboard object is added, so each paste adds a separate
                    // instance.
                    container.Items.Add(parameter);
                }
            }
        }
        
        /// <summary>
        /// Only Delete is handled. The selected node must have a parent node bound to a structure
        /// container, so top-level containers are never removed.
        /// </summary>
        private void HandleKeyDown(Key key)
        {
            if (key == Key.Delete)
            {
                var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

                if (viewModel == null)
                {
                    return;
                }

                var selectedItem = tvQuery.SelectedContainer;

                if (selectedItem == null)
                {
                    return;
                }

                var parent = selectedItem.ParentItem;

                if (parent == null)
                {
                    return;
                }

                if (parent.DataContext is AppInsightsQueryStructureElement)
                {
                    var container = parent.DataContext as AppInsightsQueryStructureElement;

                    if (container != null)
                    {
                        var element = selectedItem.DataContext as QueryDefinitionBaseElement;

                        if (element != null)
                        {
                            if (!ValidateDelete(element))
                            {
                                return;
                            }

                            // Called while the node is still in the tree, before its element is
                            // removed from the container.
                            QueryBuilderUserControl.SelectAnotherElement(selectedItem);

                            container.Items.Remove(element);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a selected structure container gets a new item, and the container's own AddNewItem
        /// creates it. Expanding the node afterwards shows the new child.
        /// </summary>
        private void AddNewItem()
        {
            var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

            if (viewModel == null)
            {
                return;
            }

            var selectedItem = tvQuery.SelectedContainer;
            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.DataContext is AppInsightsQueryStructureElement)
            {
                var element = selectedItem.DataContext as AppInsightsQueryStructureElement;

                if (element == null)
                {
                    return;
                }

                element.AddNewItem();
                selectedItem.IsExpanded = true;
            }
        }
        
        /// <summary>
        /// Sends SearchInElement with the query definition's ID; nothing is sent when there is no
        /// view model or no query definition.
        /// </summary>
        private void TbSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as AppInsightsQueryBuilderViewModel;

            if (viewModel != null)
            {
                if (viewModel.QueryDefinition != null)
                {
                    SearchInElement.Send(viewModel.QueryDefinition.ID);;
                }
            }
        }
    }
}
