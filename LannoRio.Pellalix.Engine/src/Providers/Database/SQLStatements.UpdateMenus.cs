/*
 * Builds SQL Server command text as strings for saving menus, menu groups, template groups, the
 * folder placement of elements, and system parameters. None of this SQL is run here; callers
 * receive the text and execute it. Each method collects SET and WHERE fragments in separate
 * StringBuilders, passes every free-text value through RemoveHarmfulSQLCharacters before quoting
 * it, and joins the pieces into one statement. The menu, menu group and template group saves can
 * add an UpdatedDate condition, so that a row changes only if it still holds the timestamp the
 * caller read earlier. All methods share the class-level log, most append the shared _raiseError
 * text, and UpdateMenuGroup reuses InsertMenu to rewrite a group's menus.
 */
using System;
using System.Linq;
using System.Text;
using Pellalix.Common.Utilities;

using Pellalix.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common.Collections;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// SQL Statements Class
    /// </summary>
    public static partial class SQLStatements
    {
        #region Method update menus

        // If ignoreTimeStamp is false then the update statement will include a where clause to 
        // compare the UpdatedDate with oldTimeStamp. In this way the update will only happen if the 
        // UpdatedDate has not changed since we checked it.

        // If ignoreTimeStamp is true then the update statement will not include the UpdatedDate compare

        // for the typical save screen functionalities (Report Definition etc) these methods need to be called with ignoreTimeStamp = False.
        // Backup and Activates buttons needs to be called with ignoreTimeStamp = True

        public static string UpdateMenu(Menu Menu, string oldTimeStamp, bool ignoreTimeStamp)
        {
            // Start and end debug messages are written only when Debug level is enabled. The end
            // message sits in the finally block, so it is logged even when building the text
            // throws.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateMenu");
            try
            {
                // Three builders are used: one for the whole statement, one for the SET list and
                // one for the WHERE conditions. They are joined only at the end, so the timestamp
                // condition can be added to WHERE without touching SET.
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder sqlSetStatement = new StringBuilder();
                StringBuilder sqlWhereStatement = new StringBuilder();

                // Every text value goes through RemoveHarmfulSQLCharacters before it is placed
                // between single quotes. Each SET entry except the last ends with a comma, so a
                // new column must be added with a comma unless it becomes the final entry.
                sqlSetStatement.AppendLine(String.Format("MenuName = '{0}',", RemoveHarmfulSQLCharacters(Menu.Caption)));
                sqlSetStatement.AppendLine(String.Format("MenuDescription = '{0}',", RemoveHarmfulSQLCharacters(Menu.Description)));
                // SortOrder is written unquoted, as a number. MenuDefault below is quoted even
                // though it also comes from BoolToInt.
                sqlSetStatement.AppendLine(String.Format("MenuSortOrder = {0},", RemoveHarmfulSQLCharacters(Menu.SortOrder.ToString())));
                sqlSetStatement.AppendLine(String.Format("MenuGroupID = '{0}',", RemoveHarmfulSQLCharacters(Menu.GroupID)));
                sqlSetStatement.AppendLine(String.Format("MenuTypeID = '{0}',", RemoveHarmfulSQLCharacters(Menu.MenuType.ToString())));
                // Enabled is written as the BoolToInt value, without quotes.
                sqlSetStatement.AppendLine(String.Format("MenuEnabled = {0},", Utilities.BoolToInt(Menu.Enabled).ToString()));
                sqlSetStatement.AppendLine(String.Format("MenuDefault = '{0}',", Utilities.BoolToInt(Menu.IsDefault).ToString()));
                sqlSetStatement.AppendLine(String.Format("MenuVisibility = '{0}',", RemoveHarmfulSQLCharacters(Menu.MenuVisibility.ToString())));
                sqlSetStatement.AppendLine(String.Format("ReportContainerID = '{0}',", RemoveHarmfulSQLCharacters(Menu.ReportContainerID)));
                sqlSetStatement.AppendLine(String.Format("MenuURL = '{0}',", RemoveHarmfulSQLCharacters(Menu.Url)));
                sqlSetStatement.AppendLine(String.Format("AssemblyURI = '{0}',", RemoveHarmfulSQLCharacters(Menu.AssemblyUri)));
                sqlSetStatement.AppendLine(String.Format("AssemblyStartupClass = '{0}',", RemoveHarmfulSQLCharacters(Menu.AssemblyStartupClass)));
                // The whole Menu object is serialized with StringFunctions.Serialize and stored in
                // MenuXML alongside the separate columns above. This entry is last and has no
                // trailing comma, which closes the SET list.
                string serializedMenu = StringFunctions.Serialize(Menu, null);
                sqlSetStatement.AppendLine(String.Format("MenuXML = '{0}'", RemoveHarmfulSQLCharacters(serializedMenu)));

                // The row is always matched by MenuID, and any timestamp condition is ANDed onto
                // that match.
                sqlWhereStatement.AppendLine(String.Format("MenuID = '{0}'", RemoveHarmfulSQLCharacters(Menu.ID)));
                if (ignoreTimeStamp == false)
                {
                    // With a timestamp, the stored UpdatedDate is converted to DateTime with SQL
                    // Server style 121 (yyyy-mm-dd hh:mi:ss.mmm) and compared with the quoted
                    // oldTimeStamp. oldTimeStamp must therefore name the same instant SQL Server
                    // holds, down to milliseconds, or no row matches. A null or empty oldTimeStamp
                    // means the caller saw no date, so the row must still have a null UpdatedDate.
                    if (!String.IsNullOrEmpty(oldTimeStamp))
                        sqlWhereStatement.AppendLine(String.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    else
                        sqlWhereStatement.AppendLine(String.Format("AND UpdatedDate is null"));
                }
                // The UPDATE is closed with a semicolon after WHERE, and the shared _raiseError
                // text is appended directly after it in the same batch.
                sqlStatement.AppendLine(String.Format("UPDATE Menus"));
                sqlStatement.AppendLine(String.Format("SET {0}", sqlSetStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(String.Format("WHERE {0};", sqlWhereStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(_raiseError);
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace intact. The
                // try block adds nothing beyond the end message in finally.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateMenu");
            }
        }


        /// <summary>
        /// Updates only the name, XML and description of one menu, found by ID. There is no
        /// timestamp condition, so this overwrites whatever is stored.
        /// </summary>
        public static string UpdateMenuByColumns(string menuId, string menuName, string menuXml, string menuDescription)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateMenuByColumns");
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder sqlSetStatement = new StringBuilder();
                StringBuilder sqlWhereStatement = new StringBuilder();
                sqlSetStatement.AppendLine(String.Format("MenuName = '{0}',", RemoveHarmfulSQLCharacters(menuName)));
                sqlSetStatement.AppendLine(String.Format("MenuXML = '{0}',", RemoveHarmfulSQLCharacters(menuXml)));
                // A null or empty description is stored as NULL rather than as an empty quoted
                // string. This entry is last in the SET list and has no comma.
                if (!string.IsNullOrEmpty(menuDescription))
                    sqlSetStatement.AppendLine(String.Format("MenuDescription = '{0}'", RemoveHarmfulSQLCharacters(menuDescription)));
                else
                    sqlSetStatement.AppendLine(String.Format("MenuDescription = NULL"));

                sqlWhereStatement.AppendLine(String.Format("MenuID = '{0}'", RemoveHarmfulSQLCharacters(menuId)));
                sqlStatement.AppendLine(String.Format("UPDATE Menus"));
                sqlStatement.AppendLine(String.Format("SET {0}", sqlSetStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(String.Format("WHERE {0};", sqlWhereStatement.ToString().TrimEnd(',')));
                // As in UpdateMenu, the statement ends with a semicolon and is followed by
                // _raiseError.
                sqlStatement.AppendLine(_raiseError);
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateMenuByColumns");
            }
        }

        /// <summary>
        /// Writes the group's own columns and then rewrites all of its menu rows. The optional
        /// folderId, isSystemElement and systemElementNoOverride arguments, when supplied, take
        /// priority over the matching values on menuGroup, so a caller can move or reflag a group
        /// without editing the object first.
        /// </summary>
        public static string UpdateMenuGroup(MenuGroup menuGroup, string oldTimeStamp, bool ignoreTimeStamp, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateMenuGroup");
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder sqlSetStatement = new StringBuilder();
                StringBuilder sqlWhereStatement = new StringBuilder();
                // Caption goes to MenuGroupName, and Name goes to InternalName.
                sqlSetStatement.AppendLine(String.Format("MenuGroupName = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.Caption)));
                sqlSetStatement.AppendLine(String.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.Name)));
                sqlSetStatement.AppendLine(String.Format("MenuGroupDescription = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.Description)));
                // MenuGroupEnabled is quoted, while Hidden further down gets the same BoolToInt
                // value without quotes.
                sqlSetStatement.AppendLine(String.Format("MenuGroupEnabled = '{0}',", Utilities.BoolToInt(menuGroup.Enabled)));
                sqlSetStatement.AppendLine(String.Format("MenuGroupSortOrder = {0},", RemoveHarmfulSQLCharacters(menuGroup.SortOrder.ToString())));
                sqlSetStatement.AppendLine(String.Format("MenuGroupTypeID = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.MenuGroupType.ToString())));
                // A non-null isSystemElement argument takes priority over
                // menuGroup.IsSystemElement. A nullable bool formats as its plain value, so
                // passing true produces IsSystemElement = 'True'.
                if (isSystemElement != null)
                {
                    sqlSetStatement.AppendLine(String.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    sqlSetStatement.AppendLine(String.Format("IsSystemElement = '{0}',", menuGroup.IsSystemElement));
                }
                // If both the argument and menuGroup.SystemElementNoOverride are null, the column
                // is left out of SET entirely, and the stored value stays as it was.
                if (systemElementNoOverride != null) // the new value that need to be set is not null
                {
                    sqlSetStatement.AppendLine(String.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (menuGroup.SystemElementNoOverride != null) // we want to clear the value but we can only when it was set
                {
                    sqlSetStatement.AppendLine(String.Format("SystemElementNoOverride = '{0}',", menuGroup.SystemElementNoOverride));
                }
                // UpdatedBy and UpdatedDate come from the group's LastSavedBy and LastSaved.
                // LastSaved is read by SQL Server with style 121, so it has to be text that
                // conversion accepts.
                sqlSetStatement.AppendLine(String.Format("UpdatedBy = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.LastSavedBy)));
                sqlSetStatement.AppendLine(String.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(menuGroup.LastSaved)));
                // Each of these display settings is written as its ToString text inside quotes.
                sqlSetStatement.AppendLine(String.Format("ExposeInHeader = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.ExposeInHeader.ToString())));
                sqlSetStatement.AppendLine(String.Format("AutomaticRotation = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.AutomaticRotation.ToString())));
                sqlSetStatement.AppendLine(String.Format("AutomaticRotationDuration = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.AutomaticRotationDuration.ToString())));
                sqlSetStatement.AppendLine(String.Format("AutomaticRefreshEachEntry = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.AutomaticRefreshEachEntry.ToString())));
                sqlSetStatement.AppendLine(String.Format("ManualNavigationEnabled = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.ManualNavigationEnabled.ToString())));
                sqlSetStatement.AppendLine(String.Format("RefreshReportInterval = '{0}',", RemoveHarmfulSQLCharacters(menuGroup.RefreshReportInterval.ToString())));
                sqlSetStatement.AppendLine(String.Format("Hidden = {0},", Utilities.BoolToInt(menuGroup.Hidden)));
                // FolderID is chosen in this order: a non-blank folderId argument, then a
                // non-empty menuGroup.Folder, otherwise NULL. The argument is tested with
                // IsNullOrWhiteSpace but Folder only with IsNullOrEmpty, so a Folder made only of
                // spaces is still written. FolderID is the last SET entry and carries no comma.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    sqlSetStatement.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!string.IsNullOrEmpty(menuGroup.Folder))
                {
                    sqlSetStatement.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(menuGroup.Folder)));
                }
                else
                {
                    sqlSetStatement.AppendLine(String.Format("FolderID = NULL"));
                }
                sqlWhereStatement.AppendLine(String.Format("MenuGroupID = '{0}'", RemoveHarmfulSQLCharacters(menuGroup.ID)));
                // This is the same optimistic check as in UpdateMenu. The group row is updated
                // only if it still holds oldTimeStamp, or a null UpdatedDate when oldTimeStamp is
                // empty.
                if (ignoreTimeStamp == false)
                {
                    if (!String.IsNullOrEmpty(oldTimeStamp))
                        sqlWhereStatement.AppendLine(String.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    else
                        sqlWhereStatement.AppendLine(String.Format("AND UpdatedDate is null"));
                }
                sqlStatement.AppendLine(String.Format("UPDATE MenuGroups"));
                sqlStatement.AppendLine(String.Format("SET {0}", sqlSetStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(String.Format("WHERE {0}", sqlWhereStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(_raiseError);

                // The group's menus are replaced wholesale. Every Menus row with this MenuGroupID
                // is deleted, then each menu in menuGroup.Menus is inserted again through
                // InsertMenu, in list order. An empty Menus collection leaves the group with no
                // menu rows. The DELETE and INSERTs come after _raiseError in the text and carry
                // no timestamp condition of their own.
                sqlStatement.AppendLine("DELETE FROM Menus WHERE MenuGroupID = '" + RemoveHarmfulSQLCharacters(menuGroup.ID) + "';");

                foreach (Menu currentMenu in menuGroup.Menus)
                {
                    // InsertMenu is given menuGroup.ID for every menu, and each resulting
                    // statement is appended as its own line of the batch.
                    sqlStatement.AppendLine(SQLStatements.InsertMenu(menuGroup.ID, currentMenu));
                }
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateMenuGroup");
            }
        }

        /// <summary>
        /// Renames a group and sets its UpdatedDate from the updatedDate argument, read with style
        /// 121. The stored timestamp is not checked. A null or empty description is written as
        /// NULL, and as the last SET entry it has no comma.
        /// </summary>
        public static string UpdateMenuGroupByColumns(string menuGroupId, string menuGroupName, string menuGroupDescription, string internalName, string updatedDate)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateMenuGroupByColumns");
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder sqlSetStatement = new StringBuilder();
                StringBuilder sqlWhereStatement = new StringBuilder();
                sqlSetStatement.AppendLine(String.Format("MenuGroupName = '{0}',", RemoveHarmfulSQLCharacters(menuGroupName)));
                sqlSetStatement.AppendLine(String.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                sqlSetStatement.AppendLine(String.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));
                if (!String.IsNullOrEmpty(menuGroupDescription))
                    sqlSetStatement.AppendLine(String.Format("MenuGroupDescription = '{0}'", RemoveHarmfulSQLCharacters(menuGroupDescription)));
                else
                    sqlSetStatement.AppendLine(String.Format("MenuGroupDescription = NULL"));

                sqlWhereStatement.AppendLine(String.Format("MenuGroupID = '{0}'", RemoveHarmfulSQLCharacters(menuGroupId)));
                sqlStatement.AppendLine(String.Format("UPDATE MenuGroups"));
                sqlStatement.AppendLine(String.Format("SET {0}", sqlSetStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(String.Format("WHERE {0};", sqlWhereStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(_raiseError);
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateMenuGroupByColumns");
            }
        }

        #endregion

        /// <summary>
        /// Moves an element to another folder by rewriting one column in the element's own table.
        /// The table and key column are chosen from the element's runtime type. Unlike the save
        /// methods, this returns a single UPDATE with no semicolon, no timestamp condition and no
        /// _raiseError.
        /// </summary>
        public static string UpdateFolderID(IPellalixBaseElement element)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateFolderID");
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder sqlSetStatement = new StringBuilder();
                StringBuilder sqlWhereStatement = new StringBuilder();
                StringBuilder tableStatement = new StringBuilder();

                // A null or empty Folder means the element sits in no folder, so FolderID is set
                // to NULL.
                if (String.IsNullOrEmpty(element.Folder))
                {
                    sqlSetStatement.AppendLine(String.Format("FolderID = NULL", RemoveHarmfulSQLCharacters(element.Folder)));
                }
                else
                    sqlSetStatement.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(element.Folder)));

                // The type tests run in order and the first match decides. For example, a Report
                // with Folder "F1" and ID "R1" produces UPDATE  Reports, SET FolderID = 'F1',
                // WHERE ReportID = 'R1'. Each table name starts with a space, so two spaces follow
                // UPDATE.
                if (element is Report)
                {
                    sqlWhereStatement.AppendLine(String.Format("ReportID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" Reports");
                }
                else if (element is Filter || element is ContextFilter)
                {
                    sqlWhereStatement.AppendLine(String.Format("FilterID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" Filters");
                }
                else if (element is ReportContainer)
                {
                    sqlWhereStatement.AppendLine(String.Format("ReportContainerID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" ReportContainers");
                }
                else if (element is LannoRio.Pellalix.Engine.ReportDefinition.Image.Image)
                {
                    sqlWhereStatement.AppendLine(String.Format("ImageID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" Images");
                }
                else if (element is MenuGroup)
                {
                    sqlWhereStatement.AppendLine(String.Format("MenuGroupID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" MenuGroups");
                }
                else if (element is QueryDefinition || element is DatabaseQueryDefinition || element is AppInsightsQueryDefinition || element is DaxQueryDefinition)
                {
                    sqlWhereStatement.AppendLine(String.Format("QueryID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" Queries");
                }
                else if (element is TemplateGroup)
                {
                    sqlWhereStatement.AppendLine(String.Format("TemplateGroupID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" TemplateGroups");
                }
                else if (element is TileTemplate)
                {
                    sqlWhereStatement.AppendLine(String.Format("TileTemplateID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));
                    tableStatement.Append(" TileTemplates");
                }
                else if (element is PellalixFolder)
                {
                    PellalixFolder folder = element as PellalixFolder;
                    if (folder == null)
                    {
                        return String.Empty;
                    }
                    // We need to set new statement to this element
                    // Therefore we need to rebuild sqlSetStatement
                    sqlSetStatement.Clear();
                    if (folder.ParentFolder != null)
                    {
                        sqlSetStatement.AppendLine(string.Format("ParentFolder = '{0}'", RemoveHarmfulSQLCharacters(folder.ParentFolder.ID)));
                    }
                    else
                    {
                        sqlSetStatement.AppendLine("ParentFolder = null");
                    }
                    sqlWhereStatement.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folder.ID)));
                    tableStatement.Append(" Folders");
                }

                // If the element matches none of the listed types, the table name and WHERE text
                // stay empty, and only the FolderID SET part is filled in.
                sqlStatement.AppendLine(String.Format("UPDATE {0} ",
                    tableStatement.ToString()));
                sqlStatement.AppendLine(String.Format("SET {0} ",
                    sqlSetStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(String.Format("WHERE {0} ",
                    sqlWhereStatement.ToString().TrimEnd(',')));
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateFolderID");
            }
        }

        #region System Parameters

        /// <summary>
        /// Builds one script for a whole collection, choosing per parameter by its Status. Updated
        /// produces an UPDATE keyed by ParameterId, Created produces an INSERT, and NotChanged or
        /// any unlisted status adds nothing. Statements are appended back to back without
        /// semicolons, and an empty collection returns an empty string.
        /// </summary>
        public static string UpdateSystemParameters(ObservableCollectionEx<SysParam> sysParameters)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateSystemParameters");
            try
            {
                StringBuilder sqlStatement = new StringBuilder();

                foreach (SysParam sysParameter in sysParameters)
                {
                    switch (sysParameter.Status)
                    {
                        case PellalixBaseElementStatus.Updated:
                            sqlStatement.AppendLine("UPDATE SystemParameters");
                            sqlStatement.AppendLine("SET ");
                            // The UPDATE changes the value, edit type, tooltip and HiddenInList.
                            // ParameterType is written only on insert, so an existing parameter's
                            // type is never changed here.
                            sqlStatement.AppendLine(string.Format("ParameterValue = '{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterValue)));
                            sqlStatement.AppendLine(string.Format("ParameterEditType = '{0}',", RemoveHarmfulSQLCharacters(sysParameter.EditType)));
                            sqlStatement.AppendLine(string.Format("ParameterTooltip = '{0}',", RemoveHarmfulSQLCharacters(sysParameter.Tooltip)));
                            // HiddenInList is the last SET entry and therefore has no comma. Its
                            // ToString text is quoted.
                            sqlStatement.AppendLine(string.Format("HiddenInList = '{0}' ", RemoveHarmfulSQLCharacters(sysParameter.HiddenInList.ToString())));
                            sqlStatement.AppendLine(string.Format("WHERE ParameterId = '{0}'", RemoveHarmfulSQLCharacters(sysParameter.ParameterID)));
                            break;
                        case PellalixBaseElementStatus.Created:
                            // A created parameter with a null or empty value is skipped entirely,
                            // so no row is inserted for it until it has a value.
                            if (!string.IsNullOrEmpty(sysParameter.ParameterValue))
                            {
                                sqlStatement.AppendLine("INSERT INTO SystemParameters");
                                // The VALUES lines below must stay in the same order as this
                                // column list: ID, value, type, edit type, tooltip, HiddenInList.
                                sqlStatement.AppendLine("(ParameterID, ParameterValue, ParameterType, ParameterEditType, ParameterTooltip, HiddenInList)");
                                sqlStatement.AppendLine("VALUES (");
                                sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterID)));
                                sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterValue)));
                                sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterType.ToString())));
                                sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.EditType)));
                                sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.Tooltip)));
                                sqlStatement.AppendLine(string.Format("'{0}'", RemoveHarmfulSQLCharacters(sysParameter.HiddenInList.ToString())));
                                sqlStatement.AppendLine(")");
                            }
                            break;
                        case PellalixBaseElementStatus.NotChanged:
                            break;
                    }
                }
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateSystemParameters");
            }
        }

        /// <summary>
        /// Applies the same per-status rules as UpdateSystemParameters to a single parameter. It
        /// returns an empty string for NotChanged, for any unlisted status, and for a created
        /// parameter without a value.
        /// </summary>
        public static string UpdateSystemParameter(SysParam sysParameter)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateSystemParameter");
            try
            {
                StringBuilder sqlStatement = new StringBuilder();

                switch (sysParameter.Status)
                {
                    case PellalixBaseElementStatus.Updated:
                        sqlStatement.AppendLine("UPDATE SystemParameters");
                        sqlStatement.AppendLine("SET ");
                        sqlStatement.AppendLine(string.Format("ParameterValue = '{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterValue)));
                        sqlStatement.AppendLine(string.Format("ParameterEditType = '{0}',", RemoveHarmfulSQLCharacters(sysParameter.EditType)));
                        sqlStatement.AppendLine(string.Format("ParameterTooltip = '{0}',", RemoveHarmfulSQLCharacters(sysParameter.Tooltip)));
                        sqlStatement.AppendLine(string.Format("HiddenInList = '{0}' ", RemoveHarmfulSQLCharacters(sysParameter.HiddenInList.ToString())));
                        sqlStatement.AppendLine(string.Format("WHERE ParameterId = '{0}'", RemoveHarmfulSQLCharacters(sysParameter.ParameterID)));
                        break;
                    case PellalixBaseElementStatus.Created:
                        // As in the collection version, a created parameter with no value produces
                        // no INSERT.
                        if (!string.IsNullOrEmpty(sysParameter.ParameterValue))
                        {
                            sqlStatement.AppendLine("INSERT INTO SystemParameters");
                            sqlStatement.AppendLine("(ParameterID, ParameterValue, ParameterType, ParameterEditType, ParameterTooltip, HiddenInList)");
                            sqlStatement.AppendLine("VALUES (");
                            sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterID)));
                            sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterValue)));
                            sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.ParameterType.ToString())));
                            sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.EditType)));
                            sqlStatement.AppendLine(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sysParameter.Tooltip)));
                            sqlStatement.AppendLine(string.Format("'{0}'", RemoveHarmfulSQLCharacters(sysParameter.HiddenInList.ToString())));
                            sqlStatement.AppendLine(")");
                        }
                        break;
                    case PellalixBaseElementStatus.NotChanged:
                        break;
                }
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateSystemParameter");
            }
        }

        #endregion

        // If ignoreTimeStamp is false then the update statement will include a where clause to 
        // compare the UpdatedDate with oldTimeStamp. In this way the update will only happen if the 
        // UpdatedDate has not changed since we checked it.

        // If ignoreTimeStamp is true then the update statement will not include the UpdatedDate compare

        // for the typical save screen functionalities (Report Definition etc) these methods need to be called with ignoreTimeStamp = False.
        // Backup and Activates buttons needs to be called with ignoreTimeStamp = True

        public static string UpdateTemplateGroup(TemplateGroup templateGroup, string oldTimeStamp, bool ignoreTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateTemplateGroup");
            try
            {
                // Builds the UPDATE for one template group, using the same optimistic timestamp
                // rules as UpdateMenu. Its SET list, like that of UpdateMenuGroup, also writes
                // UpdatedDate and UpdatedBy.
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder sqlSetStatement = new StringBuilder();
                StringBuilder sqlWhereStatement = new StringBuilder();

                // The whole template group is serialized and stored in TemplateGroupXML, next to
                // the separate name, description and flag columns.
                string serializedTemplateGroup = StringFunctions.Serialize<TemplateGroup>(templateGroup, null);

                sqlSetStatement.AppendLine(String.Format("TemplateGroupName = '{0}',", RemoveHarmfulSQLCharacters(templateGroup.Caption)));
                sqlSetStatement.AppendLine(String.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(templateGroup.Name)));
                sqlSetStatement.AppendLine(String.Format("TemplateGroupDescription = '{0}',", RemoveHarmfulSQLCharacters(templateGroup.Description)));
                sqlSetStatement.AppendLine(String.Format("TemplateGroupXML = '{0}',", RemoveHarmfulSQLCharacters(serializedTemplateGroup)));
                // IsSystemElement always comes from the object here. SystemElementNoOverride is
                // written only when it has a value; otherwise the stored value is left alone.
                sqlSetStatement.AppendLine(String.Format("IsSystemElement = '{0}',", templateGroup.IsSystemElement));
                if (templateGroup.SystemElementNoOverride != null)
                {
                    sqlSetStatement.AppendLine(String.Format("SystemElementNoOverride = '{0}',", templateGroup.SystemElementNoOverride));
                }
                sqlSetStatement.AppendLine(String.Format("Hidden = {0},", Utilities.BoolToInt(templateGroup.Hidden)));
                // UpdatedDate comes from templateGroup.LastSaved, read with style 121, while
                // UpdatedBy comes from the userName argument rather than from the object.
                sqlSetStatement.AppendLine(String.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(templateGroup.LastSaved)));
                sqlSetStatement.AppendLine(String.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName)));
                // FolderID is the last SET entry and has no comma. A null or empty Folder stores
                // NULL.
                if (!String.IsNullOrEmpty(templateGroup.Folder))
                {
                    sqlSetStatement.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(templateGroup.Folder)));
                }
                else
                {
                    sqlSetStatement.AppendLine(String.Format("FolderID = NULL"));
                }
                sqlWhereStatement.AppendLine(String.Format("TemplateGroupID = '{0}'", RemoveHarmfulSQLCharacters(templateGroup.ID)));
                // This is the same check as in UpdateMenu. The row must still hold oldTimeStamp,
                // or a null UpdatedDate when oldTimeStamp is empty, for the update to apply.
                if (ignoreTimeStamp == false)
                {
                    if (!String.IsNullOrEmpty(oldTimeStamp))
                        sqlWhereStatement.AppendLine(String.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    else
                        sqlWhereStatement.AppendLine(String.Format("AND UpdatedDate is null"));
                }
                // The statement ends with a semicolon after WHERE, and _raiseError follows,
                // matching UpdateMenu.
                sqlStatement.AppendLine(String.Format("UPDATE TemplateGroups"));
                sqlStatement.AppendLine(String.Format("SET {0}", sqlSetStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(String.Format("WHERE {0};", sqlWhereStatement.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(_raiseError);
                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateTemplateGroup");
            }
        }
    }
}
