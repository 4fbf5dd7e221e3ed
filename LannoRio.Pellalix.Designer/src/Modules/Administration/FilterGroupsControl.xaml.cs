using Pellalix.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for FilterGroupsControl.xaml
    /// </summary>
    public partial class FilterGroupsControl : UserControl
    {
        /// <summary>
        /// Code-behind for the filter group panel. Group edits go through AdministrationViewModel,
        /// which is taken from DataContext on each event, so every handler does nothing while the
        /// DataContext is not that type.
        /// </summary>
        public FilterGroupsControl()
        {
            InitializeComponent();

            this.Loaded += FilterGroupsControl_Loaded;

            //Set the remove panel as the drop handler for removing a Filter from its FilterGroup
            DragDropManager.AddDropHandler(spRemove, OnDropRemoveLabel, true);

            //Set the filter list as the drop handler for adding Filters to the selected FilterGroup
            DragDropManager.AddDropHandler(lbFiltersUsedByFilterGroup, DragDropListBox_OnDrop, true);
        }

        /// <summary>
        /// Accepts a filter dropped on the remove panel and clears its group. Drops that carry no
        /// DragRequest wrapping a Filter, or that arrive with no group selected, are ignored.
        /// </summary>
        void OnDropRemoveLabel(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var obj = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            if ((obj is CommonControls.DragRequest) && ((obj as CommonControls.DragRequest).Item is Filter))
            {
                // The group is captured before the refresh, because after RefreshFilterGroups the
                // list holds new objects and only the ID can be matched.
                FilterGroup currentGroup = lbFilterGroups.SelectedItem as FilterGroup;
                if (currentGroup == null)
                    return;

                AdministrationViewModel pm = this.DataContext as AdministrationViewModel;
                if (pm == null)
                    return;
                else
                {
                    Filter filterBeingDragged = ((obj as CommonControls.DragRequest).Item as Filter);

                    //Update the filter to remove the FilterGroup from it (i.e. assign null)
                    pm.SetFilterGroup(filterBeingDragged.ID, null);

                    //Refresh the list of FilterGroups
                    pm.RefreshFilterGroups();

                    //Reset the selected Filter Group, because the selected object is not represented by the
                    //same object (since we call RefreshFilterGroups)
                    int ixFilterGroupIndex = 0;
                    // If the group is no longer in FilteredFilterGroups, the index stays 0 and the
                    // first group is selected. For example, if the group with ID 7 is third in the
                    // list, index 2 is selected.
                    int ixCurrentIndex = 0;
                    foreach (FilterGroup fg in pm.FilteredFilterGroups)
                    {
                        if (fg.ID == currentGroup.ID)
                        {
                            ixFilterGroupIndex = ixCurrentIndex;
                            break;
                        }

                        ixCurrentIndex++;
                    }
                    lbFilterGroups.SelectedIndex = ixFilterGroupIndex;
                }
            }

        }


        /// <summary>
        /// Runs only once the control is loaded, so the DataContext and the bound list are
        /// available.
        /// </summary>
        private void FilterGroupsControl_Loaded(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel pm = this.DataContext as AdministrationViewModel;
            if (pm == null)
                return;

            //Select the first item, if the filter groups list is not empty (will cause all necessary updates)
            if ((pm.FilteredFilterGroups != null) && (pm.FilteredFilterGroups.Count > 0))
                lbFilterGroups.SelectedItem = pm.FilteredFilterGroups[0];

        }


        private void imgAddFilterGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel model = this.DataContext as AdministrationViewModel;
            if (model == null)
                return;
            else
            {
                //Add an new and empty filter group so that the user can edit the values via the UI
                FilterGroup filterGroup = new FilterGroup();
                // IsNew marks a group that has not been persisted yet, so Remove deletes it from
                // the collection instead of flagging it Obsolete.
                filterGroup.Status = PellalixBaseElementStatus.New;
                filterGroup.IsNew = true;
                
                model.FilterGroups.Add(filterGroup);
                
                //Select the new item, triggering subsequent updates to the UI
                lbFilterGroups.SelectedItem = filterGroup;
            }
        }

        private void imgRemoveFilterGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel model = this.DataContext as AdministrationViewModel;
            if (model == null)
                return;
            else
            {
                FilterGroup filterGroup = lbFilterGroups.SelectedItem as FilterGroup;
                if (filterGroup == null)
                    return;

                // A persisted group is not removed from the collection here. It is flagged dirty
                // and Obsolete so that a later save deletes it.
                if (!filterGroup.IsNew)
                {
                    bool bContinueToMarkFilterGroupAsDirty = false;

                    //Check if the filter group is in use in any Filters, and issue a warning if 
                    //that is the case ...
                    if (model.FiltersWhereFilterGroupIsUsed(filterGroup).Count > 0)
                    {
                        UserInfoDialog message = new UserInfoDialog(
                            "The Filter Group is in use in one or more Filters. Do you want to delete the Filter Group and its use in Filters? Please save any pending changes to Filters first!", 
                            "Confirm delete", 
                            UserDialogTypes.UserWarning, 
                            UserInfoDialogButton.YesNo);

                        // Only an explicit Yes continues. No, or any other result such as closing
                        // the dialog, leaves the group untouched.
                        switch (message.MessageBoxResult)
                        {
                            case UserInfoDialogResult.No:
                                break;
                            case UserInfoDialogResult.Yes:
                                bContinueToMarkFilterGroupAsDirty = true;
                                break;
                            default:
                                break;
                        }

                    }
                    else
                        bContinueToMarkFilterGroupAsDirty = true;

                    //If not in use in any filters or user confirm deletion, mark for save ...
                    if (bContinueToMarkFilterGroupAsDirty)
                    {
                        filterGroup.IsDirty = true;
                        filterGroup.Status = PellalixBaseElementStatus.Obsolete;

                        //Reset selected item just to make sure
                        lbFilterGroups.SelectedIndex = 0;
                    }
                }
                else
                {
                    //Just remove it since it is not persisted yet
                    model.FilterGroups.Remove(filterGroup);

                    //Reset selected item just to make sure
                    lbFilterGroups.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Checks the name when the edit box loses focus. Either failure replaces the text with
        /// "&lt;Not set&gt;" instead of keeping the rejected name.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel model = this.DataContext as AdministrationViewModel;
            if (model == null || model.SelectedFilterGroup == null)
                return;
            else
            {
                TextBox txb = e.OriginalSource as TextBox;

                //Ensure no blanks as Filter Group names
                if (txb != null)
                {

                    if (string.IsNullOrWhiteSpace(txb.Text))
                    {
                        UserInfoDialog message = new UserInfoDialog("A Filter Group can not have an empty name.", "Filter Group Name", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
                        txb.Text = "<Not set>";
                        return;
                    }
                    else if (model.FilteredFilterGroups.Count(x => x.Name.Equals(txb.Text, StringComparison.CurrentCultureIgnoreCase)) > 1)
                    {
                        UserInfoDialog message = new UserInfoDialog("You can not have two FilterGroups with the same name.", "FilterGroup Name", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
                        txb.Text = "<Not set>";
                    }
                }
            }
        }


        /// <summary>
        /// Handles a tree drag dropped onto the filter list, such as one from the solution browser;
        /// only the filters that Shell.AllowDropElements lets onto the selected group are taken.
        /// Setting DropAction to Delete stops the source tree from keeping or reinserting the
        /// dragged items. Any drop that is not a tree drag is marked handled and ignored.
        /// </summary>
        void DragDropListBox_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var optionsObj = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key);
            TreeViewDragDropOptions options = optionsObj as TreeViewDragDropOptions;
            if (options != null)
            {
                options.DropAction = DropAction.Delete;

                //Just in case it was dragged out by original drag
                    HandleDrop(options.DraggedItems.Where(x => x is Filter && Shell.AllowDropElements(x as Filter, lbFilterGroups.SelectedItem as FilterGroup)).ToObservableCollection());
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Assigns every dropped Filter to the selected group. Pending group changes are saved
        /// first, so that a new group exists before filters are assigned to it.
        /// </summary>
        void HandleDrop(ObservableCollection<object> droppedItems)
        {
            AdministrationViewModel pm = this.DataContext as AdministrationViewModel;
           
            if (pm == null)
                return;
            else
            {
                pm.SaveFilterGroups();

                //Get current group
                FilterGroup currentGroup = lbFilterGroups.SelectedItem as FilterGroup;
                if (currentGroup == null)
                    return;

                //Update all (dropped) filters with said group
                foreach(object item in droppedItems)
                {
                    Filter f = item as Filter;
                    if (f != null)
                    {
                        // Skips filters that already hold this group instance, so no update is
                        // issued for them.
                        if (f.FilterGroup != currentGroup)
                            pm.SetFilterGroup(f.ID, currentGroup);
                    }
                }

                //Refresh filter groups AFTER all filters have been correctly tagged
                pm.RefreshFilterGroups();

                //Recover the selected filter group after the refresh
                int ixFilterGroupIndex = 0;
                // The refresh replaces the group objects, so the previous selection is found again
                // by ID. It falls back to index 0 when the ID is not found.
                int ixCurrentIndex = 0;
                foreach(FilterGroup fg in pm.FilteredFilterGroups)
                {
                    if (fg.ID == currentGroup.ID)
                    {
                        ixFilterGroupIndex = ixCurrentIndex;
                        break;
                    }

                    ixCurrentIndex++;
                }
                lbFilterGroups.SelectedIndex = ixFilterGroupIndex;
            }
        }

        private void lbFilterGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
