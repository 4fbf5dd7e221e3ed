/*
 * Runs the designer window's document commands: saving, deleting and creating editor panes, and
 * shutting the application down. Save and delete look at the concrete view type of a pane, take
 * its view model from DataContext, and pass the model's definition to a type-specific save or
 * delete routine. If the view model is missing or of the wrong type, the operation stops without
 * effect. Menu and role saves first run an authorization step on the view model. Shutdown first
 * writes the recent-objects list to the design-server configuration.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules;
using LannoRio.Pellalix.Designer.Modules.Administration;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;
using LannoRio.Pellalix.Designer.Modules.Folders;
using LannoRio.Pellalix.Designer.Modules.Images;
using LannoRio.Pellalix.Designer.Modules.MenuBuilder;
using LannoRio.Pellalix.Designer.Modules.Menus;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Designer.Modules.ReportContainerBuilder;
using LannoRio.Pellalix.Designer.Modules.RoleBuilder;
using LannoRio.Pellalix.Designer.Modules.Roles;
using LannoRio.Pellalix.Designer.Modules.TemplateGroupBuilder;
using LannoRio.Pellalix.Designer.Modules.TemplateGroup.ViewModels;
using LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder;
using LannoRio.Pellalix.Designer.Modules.Translations;
using LannoRio.Pellalix.Designer.Modules.Translations.ViewModels;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common;
using Pellalix.Common.Configuration;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using LannoRio.Pellalix.Designer.Modules.ContextFilterBuilder;
using Pellalix.Designer.Modules.DaxQueryBuilderV2;


namespace LannoRio.Pellalix.Designer
{
    public partial class Shell : Window, ICleanup
    {
        /// <summary>
        /// Saves one editor pane and returns whether the type-specific save succeeded. It returns
        /// false for null, for a pane type not listed here, or when DataContext is not the matching
        /// view model. Each type check is a separate if that returns, so the first match decides
        /// the outcome.
        /// </summary>
        private bool SavePane(object thePane)
        {
            // Moving keyboard focus to the window takes focus away from the active editor, so
            // bindings that update on lost focus can commit their value before the definition is
            // read and saved.
            Keyboard.Focus(this);

            if (thePane is ReportBuilderView)
            {
                // The as cast gives null when DataContext is unset or of another type, and that
                // case is reported as a failed save rather than throwing.
                ReportBuilderViewModel viewModel = ((ReportBuilderView)thePane).DataContext as ReportBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveReport(viewModel.ReportDefinition);
            }

            if (thePane is TileTemplateBuilderView)
            {
                TileTemplateBuilderViewModel viewModel = ((TileTemplateBuilderView)thePane).DataContext as TileTemplateBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveTileTemplate(viewModel.TileTemplateDefinition);
            }

            if (thePane is QueryBuilderView)
            {
                QueryBuilderViewModel viewModel = ((QueryBuilderView)thePane).DataContext as QueryBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveQuery(viewModel.QueryDefinition);
            }

            if (thePane is DatabaseQueryBuilderView)
            {
                DatabaseQueryBuilderViewModel viewModel = ((DatabaseQueryBuilderView)thePane).DataContext as DatabaseQueryBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveSqlQuery(viewModel.QueryDefinition);
            }

            if (thePane is AppInsightsQueryBuilderView)
            {
                AppInsightsQueryBuilderViewModel viewModel = ((AppInsightsQueryBuilderView)thePane).DataContext as AppInsightsQueryBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveAppInsightsQuery(viewModel.QueryDefinition);
            }

            if (thePane is DaxQueryBuilderView)
            {
                DaxQueryBuilderViewModel viewModel = ((DaxQueryBuilderView)thePane).DataContext as DaxQueryBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveDaxQuery(viewModel.QueryDefinition);
            }
            
            // Both DAX builder versions save through DoSaveDaxQuery, so the V2 view model's
            // QueryDefinition must be accepted by the same routine.
            if (thePane is DaxQueryBuilderViewV2)
            {
                DaxQueryBuilderViewModelV2 viewModel = ((DaxQueryBuilderViewV2)thePane).DataContext as DaxQueryBuilderViewModelV2;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveDaxQuery(viewModel.QueryDefinition);
            }

            if (thePane is FilterBuilderView)
            {
                FilterBuilderViewModel viewModel = ((FilterBuilderView)thePane).DataContext as FilterBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveFilter(viewModel.FilterDefinition);
            }

            if (thePane is ContextFilterBuilderView)
            {
                ContextFilterBuilderViewModel viewModel = ((ContextFilterBuilderView)thePane).DataContext as ContextFilterBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveContextFilter(viewModel.ContextFilterDefinition);
            }

            if (thePane is ImageBuilderView)
            {
                ImageBuilderViewModel viewModel = ((ImageBuilderView)thePane).DataContext as ImageBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveImage(viewModel.ImageDefinition);
            }

            if (thePane is MenuBuilderView)
            {
                MenuBuilderViewModel viewModel = ((MenuBuilderView)thePane).DataContext as MenuBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                // Menu panes pass the whole view model rather than just the definition, because
                // the authorization path reads, sets and clears authorization state on it.
                return HandleAuthorizationAndSaveMenu(viewModel);
            }

            if (thePane is ReportContainerBuilderView)
            {
                ReportContainerBuilderViewModel viewModel = ((ReportContainerBuilderView)thePane).DataContext as ReportContainerBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                // Only the report container pane resets its dirty reason here, and only after a
                // successful save, so a failed save keeps that reason in place.
                bool result = DoSaveReportContainer(viewModel.ReportContainerDefinition);

                if (result)
                    viewModel.ResetDirtyReason();

                return result;
            }

            if (thePane is AdministrationView)
            {
                AdministrationViewModel viewModel = ((AdministrationView)thePane).DataContext as AdministrationViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                // Administration and translations panes hand over their view model itself, since
                // no single definition object is taken from them.
                return DoSaveAdministration(viewModel);
            }

            if (thePane is TranslationsView)
            {
                TranslationsViewModel viewModel = ((TranslationsView)thePane).DataContext as TranslationsViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveTranslations(viewModel);
            }

            if (thePane is RoleBuilderView)
            {
                RoleBuilderViewModel viewModel = ((RoleBuilderView)thePane).DataContext as RoleBuilderViewModel;
                if (viewModel == null)
                {
                    return false;
                }

                // Roles, like menus, are saved through the authorization path instead of a direct
                // definition save.
                return HandleAuthorizationAndSaveRole(viewModel);
            }

            if (thePane is TemplateGroupBuilderView)
            {
                TemplateGroupBuilderView view = (TemplateGroupBuilderView)thePane;
                TemplateGroupBuilderViewModel viewModel = view.DataContext as TemplateGroupBuilderViewModel;

                if (viewModel == null)
                {
                    return false;
                }

                return DoSaveTemplateGroup(viewModel.TemplateGroup);
            }

            // Null panes and pane types not matched above end here as a failed save.
            return false;
        }

        /// <summary>
        /// Clears the previous authorization message, shows a wait cursor and, with result set to 1
        /// and isAuthorization false, goes on to DoSaveMenuAfterAuthentication. It then returns
        /// that outcome and puts back the cursor captured before the save.
        /// </summary>
        private bool HandleAuthorizationAndSaveMenu(MenuBuilderViewModel vm)
        {
            // Cleared first so an error dialog shows only the messages produced by this attempt.
            vm.TotalAuthorizationMessage = string.Empty;

            // The window's own cursor is captured so it can be assigned back once the save is
            // done, because Mouse.OverrideCursor takes precedence over it while set.
            Cursor currentCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // return if no valid authorization
            int result = 1;
            bool isAuthorization = false;

            if (result == 0)
            {
                new UserInfoDialog(string.Format("Cannot save Authorization data{0}{0}{1}{0}{0}Did not save Menu.", System.Environment.NewLine, vm.TotalAuthorizationMessage), "Cannot save Authorization data", UserDialogTypes.UserError);
                return false;
            }

            // Simply save without any more questions. No admin menus required.
            if (!isAuthorization)
            {
                bool res = DoSaveMenuAfterAuthentication(vm);
                // The save routine has already cleared OverrideCursor; this assigns the captured
                // window cursor, and if that was null the override simply stays cleared.
                Mouse.OverrideCursor = currentCursor;
                return res;
            }

            return true;
        }

        /// <summary>
        /// Clears the wait cursor, casts the payload to the menu view model and lets it handle menu
        /// authorization. The menu definition is persisted only after that succeeds. If
        /// authorization fails, an error dialog shows TotalAuthorizationMessage and false is
        /// returned.
        /// </summary>
        private bool DoSaveMenuAfterAuthentication(object payload)
        {
            // Cleared before any dialog can appear, so the user does not see a wait cursor over an
            // error box.
            Mouse.OverrideCursor = null;

            MenuBuilderViewModel vm = payload as MenuBuilderViewModel;

            if (vm == null)
            {
                return false;
            }

            // HandleMenuAuthorization gates the whole save; a false result skips straight to the
            // error dialog below.
            if (vm.HandleMenuAuthorization())
            {
                // A read-only system menu is not written. Its definition is only marked not new,
                // not dirty and OK, so the pane no longer counts as holding unsaved changes.
                if (!vm.IsSystemElementAndReadOnly)
                {
                    // A failed definition save returns before ClearMenuAuthorizationData runs, so
                    // the pending authorization data stays on the view model.
                    if (!DoSaveMenu(vm.MenuDefinition))
                    {
                        return false;
                    }
                }
                else
                {
                    vm.MenuDefinition.IsNew = false;
                    vm.MenuDefinition.IsDirty = false;
                    vm.MenuDefinition.Status = PellalixBaseElementStatus.OK;
                }

                // Authorization data is cleared only after authorization and any needed definition
                // save have both succeeded.
                vm.ClearMenuAuthorizationData();

                return true;
            }

            new UserInfoDialog(string.Format("Cannot save Authorization data{0}{0}{1}{0}{0}Did not save Menu.", System.Environment.NewLine, vm.TotalAuthorizationMessage), "Cannot save Authorization data", UserDialogTypes.UserError);
            return false;
        }
        /// <summary>
        /// Follows the menu path for roles: it clears AuthorizationMessage, shows a wait cursor,
        /// delegates to DoSaveRoleAfterAuthentication and then assigns back the captured window
        /// cursor.
        /// </summary>
        private bool HandleAuthorizationAndSaveRole(RoleBuilderViewModel vm)
        {
            vm.AuthorizationMessage = string.Empty;

            Cursor currentCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // return if no valid authorization
            int result = 1;
            bool isAuthorization = false;

            if (result == 0)
            {
                new UserInfoDialog(string.Format("Cannot save Authorization data{0}{0}{1}{0}{0}Did not save Role.", System.Environment.NewLine, vm.AuthorizationMessage), "Cannot save Authorization data", UserDialogTypes.UserError);
                return false;
            }

            // Simply save without any more questions. No admin Roles required.
            if (!isAuthorization)
            {
                bool res = DoSaveRoleAfterAuthentication(vm);
                Mouse.OverrideCursor = currentCursor;
                return res;
            }

            return true;
        }

        /// <summary>
        /// Static because it uses only the payload and the global Mouse cursor.
        /// SaveRoleAuthorizationData is the only persisting call. On success the role is marked
        /// clean; on failure an error dialog shows AuthorizationMessage and false is returned.
        /// </summary>
        private static bool DoSaveRoleAfterAuthentication(object payload)
        {
            Mouse.OverrideCursor = null;

            RoleBuilderViewModel vm = payload as RoleBuilderViewModel;

            if (vm == null)
            {
                return false;
            }

            if (vm.SaveRoleAuthorizationData())
            {
                // The role is marked clean here because no separate definition save runs for roles
                // after the authorization data is stored.
                vm.Role.IsDirty = false;
                return true;
            }

            new UserInfoDialog(string.Format("Cannot save Authorization data{0}{0}{1}{0}{0}Did not save Role.", System.Environment.NewLine, vm.AuthorizationMessage), "Cannot save Authorization data", UserDialogTypes.UserError);
            return false;
        }

        /// <summary>
        /// Deletes the object behind a pane and closes the pane only when the type-specific delete
        /// returns true. A null pane, a type not listed, or a missing view model leaves the pane
        /// open, since isDeleted stays false or the method returns early.
        /// </summary>
        private void DeletePane(object thePane)
        {
            bool isDeleted = false;

            if (thePane == null)
            {
                return;
            }

            if (thePane is ReportBuilderView)
            {
                ReportBuilderViewModel viewModel = ((ReportBuilderView)thePane).DataContext as ReportBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteReport(viewModel.ReportDefinition);
            }

            if (thePane is TileTemplateBuilderView)
            {
                TileTemplateBuilderViewModel viewModel = ((TileTemplateBuilderView)thePane).DataContext as TileTemplateBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteTileTemplate(viewModel.TileTemplateDefinition);
            }
            else if (thePane is QueryBuilderView)
            {
                QueryBuilderViewModel viewModel = ((QueryBuilderView)thePane).DataContext as QueryBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteQuery(viewModel.QueryDefinition);
            }
            else if (thePane is FilterBuilderView)
            {
                FilterBuilderViewModel viewModel = ((FilterBuilderView)thePane).DataContext as FilterBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteFilter(viewModel.FilterDefinition);
            }
            else if (thePane is ContextFilterBuilderView)
            {
                ContextFilterBuilderViewModel viewModel = ((ContextFilterBuilderView)thePane).DataContext as ContextFilterBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteContextFilter(viewModel.ContextFilterDefinition);
            }
            else if (thePane is ImageBuilderView)
            {
                ImageBuilderViewModel viewModel = ((ImageBuilderView)thePane).DataContext as ImageBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteImage(viewModel.ImageDefinition);
            }
            else if (thePane is MenuBuilderView)
            {
                MenuBuilderViewModel viewModel = ((MenuBuilderView)thePane).DataContext as MenuBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteMenuGroup(viewModel.MenuDefinition);
            }
            else if (thePane is ReportContainerBuilderView)
            {
                ReportContainerBuilderViewModel viewModel = ((ReportContainerBuilderView)thePane).DataContext as ReportContainerBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteReportContainer(viewModel.ReportContainerDefinition);
            }
            else if (thePane is DatabaseQueryBuilderView)
            {
                DatabaseQueryBuilderViewModel viewModel = ((DatabaseQueryBuilderView)thePane).DataContext as DatabaseQueryBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteSqlQuery(viewModel.QueryDefinition);
            }
            else if (thePane is AppInsightsQueryBuilderView)
            {
                AppInsightsQueryBuilderViewModel viewModel = ((AppInsightsQueryBuilderView)thePane).DataContext as AppInsightsQueryBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteAppInsightsQuery(viewModel.QueryDefinition);
            }
            else if (thePane is DaxQueryBuilderView)
            {
                DaxQueryBuilderViewModel viewModel = ((DaxQueryBuilderView)thePane).DataContext as DaxQueryBuilderViewModel;
                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteDaxQuery(viewModel.QueryDefinition);
            }
            else if (thePane is DaxQueryBuilderViewV2)
            {
                DaxQueryBuilderViewModelV2 viewModel = ((DaxQueryBuilderViewV2)thePane).DataContext as DaxQueryBuilderViewModelV2;
                if (viewModel == null)
                {
                    return;
                }

                // DAX V2 panes delete through the same DoDeleteDaxQuery routine as the first DAX
                // builder.
                isDeleted = DoDeleteDaxQuery(viewModel.QueryDefinition);
            }
            else if (thePane is TemplateGroupBuilderView)
            {
                TemplateGroupBuilderView templateGroupBuilderView = (TemplateGroupBuilderView)thePane;
                TemplateGroupBuilderViewModel viewModel = templateGroupBuilderView.DataContext as TemplateGroupBuilderViewModel;

                if (viewModel == null)
                {
                    return;
                }

                isDeleted = DoDeleteTemplateGroup(viewModel.TemplateGroup);
            }

            // The pane is removed only after a successful delete, so a cancelled confirmation or a
            // failed delete keeps the editor open. The pane is cast to RadPane for RemovePane.
            if (isDeleted == true)
            {
                paneGroupDocumentHost.RemovePane(((RadPane)thePane));
            }
        }

        /// <summary>
        /// Recent objects are written before Shutdown is requested, so the list is stored before
        /// the application starts closing.
        /// </summary>
        private void CloseApplication()
        {
            SaveRecentObjects();

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Turns each recent element into one pipe-separated entry of real entity type, ID, Caption
        /// and Name. For example, if GetRealEntityType returns Report for an element with ID 42,
        /// caption Sales and name SalesRpt, the entry is Report|42|Sales|SalesRpt. An empty list
        /// writes nothing, so the configuration file is left as it was.
        /// </summary>
        private void SaveRecentObjects()
        {
            if (_recentObjects.Count > 0)
            {
                List<string> recentObjects = new List<string>();
                foreach (IPellalixBaseElement objectEntry in _recentObjects)
                {
                    recentObjects.Add(
                        FoldersViewModel.GetRealEntityType(objectEntry) +
                        "|" +
                        objectEntry.ID +
                        "|" +
                        objectEntry.Caption +
                        "|" +
                        objectEntry.Name);
                }

                // The list is stored under the RecentObjects key of that section for the
                // design-server source, replacing it with the entries built above.
                ConfigurationFile.UpdateSettingList(
                    Source.DesignServer,
                    "LannoRio.Pellalix.Server.RecentObjects",
                    "RecentObjects",
                    recentObjects);

                // Called after the update so the changed setting list is written out for the
                // design-server source.
                ConfigurationFile.WriteConfiguration(Source.DesignServer);
            }
        }

        /// <summary>
        /// Returns whether a delete may go ahead. It looks up references to the object through
        /// CurrentProvider.IsObjectInUse by entity type and ID, then asks the user to confirm. The
        /// wording and dialog type depend on whether any references were found.
        /// </summary>
        private bool AskDelete(IPellalixBaseElement objectToDelete)
        {
            // Checked before the null test, so with DoNotAskDelete set even a null object returns
            // true without any lookup or dialog.
            if (DoNotAskDelete) return true;
            Dictionary<string, string> usage = null;
            string objectTypeName = string.Empty;

            if (objectToDelete == null)
            {
                return false;
            }

            // Query, SqlQuery and AppInsightsQuery are tested with separate ifs, and the else-if
            // chain starts at DaxQueryDefinition. A later matching test therefore replaces
            // objectTypeName and usage set by an earlier one.
            if (objectToDelete is QueryDefinition)
            {
                objectTypeName = "Query";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            if (objectToDelete is DatabaseQueryDefinition)
            {
                objectTypeName = "SqlQuery";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            if (objectToDelete is AppInsightsQueryDefinition)
            {
                objectTypeName = "AppInsightsQuery";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            if (objectToDelete is DaxQueryDefinition)
            {
                objectTypeName = "DaxQuery";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is Filter)
            {
                objectTypeName = "Filter";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is ContextFilter)
            {
                objectTypeName = "ContextFilter";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is Report)
            {
                objectTypeName = "Report";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is Image)
            {
                objectTypeName = "Image";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is ReportContainer)
            {
                objectTypeName = "ReportContainer";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is MenuGroup)
            {
                objectTypeName = "MenuGroup";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is TemplateGroup)
            {
                objectTypeName = "TemplateGroup";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }
            else if (objectToDelete is TileTemplate)
            {
                objectTypeName = "TileTemplate";
                usage = CurrentProvider.IsObjectInUse(objectToDelete.EntityType, objectToDelete.ID);
            }

            // A null usage, from a type not matched above or a null result from the provider,
            // refuses the delete without asking.
            if (usage == null) return false;

            bool? result;

            // References are listed in the message, capped at ten. For example, with 13 usages the
            // header says 13 and adds the Showing first 10 objects note. The loop prints entries
            // one to ten and then breaks when counter reaches 11.
            if (usage.Count > 0)
            {
                string aMessage = "The " + objectTypeName + " you are about to delete are in use on " + usage.Count + " other object(s) in the solution.";
                if (usage.Count > 10)
                {
                    aMessage += " Showing first 10 objects:";
                }

                aMessage += System.Environment.NewLine + System.Environment.NewLine;
                int counter = 1;
                foreach (KeyValuePair<string, string> item in usage)
                {
                    if (counter > 10)
                    {
                        break;
                    }
                    // Each line prints the dictionary value first and then its key.
                    aMessage = aMessage + item.Value + ": " + item.Key + System.Environment.NewLine;
                    ++counter;
                }
                aMessage += System.Environment.NewLine;

                aMessage = aMessage + "Are you sure you want to delete the " + objectTypeName + " with name '" + objectToDelete.Name + "' and ID '" + objectToDelete.ID + "'?"; ;
                // result is a nullable bool and only an explicit false cancels, so a null dialog
                // result is treated like yes.
                result = new UserInfoDialog(aMessage, "Confirm delete", UserDialogTypes.UserExclamation, UserInfoDialogButton.YesNo).DialogResult;
                if (result == false)
                {
                    return false;
                }
            }
            else
            {
                // With no known usages the prompt still warns that other objects may depend on
                // this one, and uses the question dialog type instead of the exclamation type.
                result = new UserInfoDialog("Are you sure you want to delete the object with name '" + objectToDelete.Name + "' and ID '" + objectToDelete.ID + "'?" + System.Environment.NewLine + System.Environment.NewLine + "Remember that some objects are used on other objects so deleting this object may corrupt other objects in the database.", "Confirm delete", UserDialogTypes.UserQuestion, UserInfoDialogButton.YesNo).DialogResult;
                if (result == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses what to create from the Name of the RadMenu that raised the event, passing null
        /// to the matching create call. A sender that is not a RadMenu returns silently. A name not
        /// matched below shows an error dialog and logs the error.
        /// </summary>
        private void mnuNew_Click(object sender, RoutedEventArgs e)
        {
            string menuName = string.Empty;
            if (sender is RadMenu)
            {
                menuName = ((RadMenu)sender).Name;
            }
            else
            {
                return;
            }

            // String == compares ordinally and is case-sensitive, so menu names must match these
            // strings exactly.
            if (menuName == "mnuNewReport")
            {
                CreateNewReport(null);
                return;
            }

            if (menuName == "mnuNewQuery")
            {
                CreateNewQuery(null);
                return;
            }

            if (menuName == "mnuNewImage")
            {
                CreateNewImage(null);
                return;
            }

            if (menuName == "mnuNewFilter")
            {
                CreateNewFilter(null);
                return;
            }

            if (menuName == "mnuNewMenu")
            {
                CreateNewMenuGroup(null);
                return;
            }

            if (menuName == "mnuNewReportContainer")
            {
                CreateNewReportContainer(null);
                return;
            }

            if (menuName == "mnuNewSqlQuery")
            {
                CreateNewSqlQuery(null);
                return;
            }

            // Reached only when the RadMenu's name matched none of the cases above.
            new UserInfoDialog("Uknown New command.", "Unknown New command", UserDialogTypes.UserError);
            log.LogError("Uknown New command.");
        }

        private void mnuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // saves the active document
            SaveAsPane(paneGroupDocumentHost.SelectedPane);
        }

        /// <summary>
        /// SavePane returns false for a null or unrecognized selected pane, and this handler
        /// ignores that result.
        /// </summary>
        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
            // saves the active document
            SavePane(paneGroupDocumentHost.SelectedPane);
        }

        /// <summary>
        /// Unlike quick save all, this calls PerformSave without first calling
        /// CommitTextBoxUpdates.
        /// </summary>
        private void mnuSaveAll_Click(object sender, RoutedEventArgs e)
        {
            PerformSave();
        }

        /// <summary>
        /// Quick save calls CommitTextBoxUpdates before saving the selected pane, on top of the
        /// focus change that SavePane itself makes.
        /// </summary>
        private void mnuQuickSave_Click(object sender, RoutedEventArgs e)
        {
            CommitTextBoxUpdates();
            SavePane(paneGroupDocumentHost.SelectedPane);
        }

        /// <summary>
        /// Calls CommitTextBoxUpdates first and then saves every pane through PerformSave.
        /// </summary>
        private void mnuQuickSaveAll_Click(object sender, RoutedEventArgs e)
        {
            CommitTextBoxUpdates();
            PerformSave();
        }

    }
}
