/*
 * Builds the text of SQL delete statements for many tables and returns it as a string; nothing
 * here opens a connection or runs anything. Each method has the same shape: a debug "Start" line,
 * a StringBuilder that assembles the statement, a return, and a debug "End" line in finally.
 * Identifiers are embedded inside single-quoted literals after passing through
 * RemoveHarmfulSQLCharacters, either directly or via IdValue, which first turns an arbitrary id
 * object into text. Several methods put more than one statement in the returned string, clearing
 * rows in related tables before the main row, so the caller has to run the whole string as one
 * batch. The filterset and favorite methods return an empty string instead of a statement when no
 * id is given, so callers need to check for that before executing.
 */
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;
using static LannoRio.Pellalix.Engine.General.SysParam;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// Contains static methods that create SQL statements 
    /// </summary>
    public static partial class SQLStatements
    {
        #region Delete Statements

        /// <summary>
        /// Create a query string to delete Map Layers
        /// </summary>
        /// <returns></returns>
        public static string DeleteMapPresenterLayers()
        {
            // Logging is wrapped in IsEnabled checks so nothing is logged unless debug is on; the
            // same pattern opens and closes every method in this file, using the shared log field.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteMapPresenterLayers");
            try
            {
                StringBuilder sb = new StringBuilder();
                // There is no WHERE clause, so running this removes every row in
                // MapPresenterLayers.
                sb.AppendLine(@"Delete From MapPresenterLayers");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the original exception with its stack trace intact, so
                // callers see the real failure; the finally block below writes the End message
                // whether the method returns or throws.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteMapPresenterLayers");
            }
        }
        /// <summary>
        /// Create a query string to delete System Parameters
        /// </summary>
        /// <returns></returns>
        public static string DeleteSystemParameters(SysParamType paramType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteSystemParameters");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"Delete From SystemParameters");
                // SysParamType.All adds no filter and clears the whole table; any other value
                // filters on the text from the enum's ToString, which is the member name for a
                // defined value, so only parameters of that one type are removed.
                if(paramType != SysParamType.All)
                    sb.AppendLine(@"WHERE ParameterType = '" + paramType.ToString() + "'");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteSystemParameters");
            }
        }

        /// <summary>
        /// Create a query string to delete a Text Style
        /// </summary>
        /// <param name="textStyle"></param>
        /// <returns></returns>
        public static string DeleteTextStyle(TextStyle textStyle)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteTextStyle");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Delete From TextStyles");
                // ID is converted with ToString before it is cleaned, so any ID type is accepted;
                // a null textStyle throws a NullReferenceException here, which the catch rethrows
                // to the caller.
                sb.AppendLine(string.Format(@"Where ID = '{0}'", RemoveHarmfulSQLCharacters(textStyle.ID.ToString())));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteTextStyle");
            }
        }

        /// <summary>
        /// Create a query string to delete a GlobalVariable
        /// </summary>
        /// <param name="gv"></param>
        /// <returns></returns>
        public static string DeleteGlobalVariable(GlobalVariable gv)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteGlobalVariable");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"Delete From GlobalVariables");
                // gv.ID is passed to the cleaner as it is, with no null fallback, and the column
                // name is bracketed.
                sb.AppendLine(string.Format(@"Where [VariableID] = '{0}'", RemoveHarmfulSQLCharacters(gv.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteGlobalVariable");
            }
        }
        /// <summary>
        /// Create a query string to clear [GlobalVariables] table
        /// </summary>
        /// <returns></returns>
        public static string DeleteGlobalVariables()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteGlobalVariables");
            try
            {
                StringBuilder sb = new StringBuilder();
                // Unlike DeleteGlobalVariable there is no filter, so this empties the
                // GlobalVariables table.
                sb.AppendLine(@"Delete From GlobalVariables");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteGlobalVariables");
            }
        }
        /// <summary>
        /// Create a query string to delete a ReportingElement
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string DeleteReportingElement(ReportingElement element)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteReportingElement");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"Delete From [ReportingElements]");
                // Matches on the bracketed ReportingElementID column; as above, a null element
                // throws before any text is returned.
                sb.AppendLine(string.Format(@"Where [ReportingElementID] = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteReportingElement");
            }
        }

        /// <summary>
        /// Create a query string to delete a folder
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static string DeleteFolder(global::Pellalix.Common.PellalixFolder folder, bool deleteChildren)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFolder");
            try
            {
                StringBuilder sb = new StringBuilder();

                // With deleteChildren set, each child's statements are built recursively and
                // appended before this folder's own delete, so descendants always come before
                // their parent. For example, root A with child B and grandchild C yields the
                // deletes for C, then B, then A. With the flag off, only this one folder row is
                // targeted and its children are left alone.
                if (deleteChildren)
                {
                    // Each recursive call writes its own Start/End debug lines, and AppendLine on
                    // an already newline-terminated result leaves a blank line between the
                    // per-folder blocks.
                    foreach (global::Pellalix.Common.PellalixFolder child in folder.Children)
                        sb.AppendLine(DeleteFolder(child, deleteChildren));
                }

                sb.AppendLine("Delete From Folders");
                // Each folder statement ends in a semicolon, so the concatenated statements of a
                // deep tree stay separated in one batch.
                sb.AppendLine(string.Format(@"Where FolderID = '{0}';", RemoveHarmfulSQLCharacters(folder.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFolder");
            }
        }

        /// <summary>
        /// Deletes one menu row by MenuID; the id goes through IdValue, so a null ID produces a
        /// comparison against an empty string rather than an exception.
        /// </summary>
        public static string DeleteMenu(Menu menu)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteMenu");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Menus");
                sb.AppendLine(string.Format(@"WHERE MenuID = '{0}'", IdValue(menu.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteMenu");
            }
        }

        /// <summary>
        /// Two statements in one string: first every Menus row that belongs to the group, then the
        /// group row itself. T-SQL accepts consecutive statements separated only by line breaks, so
        /// the caller runs both in one batch.
        /// </summary>
        public static string DeleteMenuGroup(MenuGroup MenuGroup)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteMenuGroup");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Menus");
                sb.AppendLine(string.Format(@"WHERE MenuGroupID = '{0}'", IdValue(MenuGroup.ID)));
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM MenuGroups");
                sb.AppendLine(string.Format(@"WHERE MenuGroupID = '{0}'", IdValue(MenuGroup.ID)));
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteMenuGroup");
            }
        }

        public static string DeleteQuery(string queryID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteQuery");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Queries");
                // A null queryID is replaced by an empty string before cleaning, so the statement
                // then compares against '' instead of failing.
                sb.AppendLine(string.Format(@"WHERE QueryID = '{0}'", RemoveHarmfulSQLCharacters(queryID ?? string.Empty)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteQuery");
            }
        }

        /// <summary>
        /// Single-row delete by ImageID through IdValue, following the same pattern as DeleteMenu.
        /// </summary>
        public static string DeleteImage(Image Image)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteImage");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Images");
                sb.AppendLine(string.Format(@"WHERE ImageID = '{0}'", IdValue(Image.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteImage");
            }
        }

        /// <summary>
        /// The table and column are bracketed; the id is converted and cleaned by IdValue.
        /// </summary>
        public static string DeleteHtmlTemplate(HtmlTemplate htmlTemplate)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteHtmlTemplate");
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM [HtmlTemplates]");
                sb.AppendLine(string.Format(@"WHERE [HtmlTemplateId] = '{0}'", IdValue(htmlTemplate.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteHtmlTemplate");
            }
        }

        /// <summary>
        /// Same single-row pattern as DeleteHtmlTemplate, keyed on TileTemplateId.
        /// </summary>
        public static string DeleteTileTemplate(TileTemplate tileTemplate)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteTileTemplate");
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM [TileTemplates]");
                sb.AppendLine(string.Format(@"WHERE [TileTemplateId] = '{0}'", IdValue(tileTemplate.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteTileTemplate");
            }
        }

        public static string DeleteFilter(string FilterID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFilter");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Filters");
                // As in DeleteQuery, a null FilterID falls back to an empty string before it is
                // cleaned.
                sb.AppendLine(string.Format(@"WHERE FilterID = '{0}'", RemoveHarmfulSQLCharacters(FilterID ?? string.Empty)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFilter");
            }
        }

        /// <summary>
        /// Replaces an actor's whole follow list in one batch: one DELETE clears all the actor's
        /// rows, then one INSERT is added per entry in follows. For example, actor "a" with follows
        /// ["b","c"] gives one DELETE and two INSERTs; an empty list gives only the DELETE, which
        /// leaves the actor following nothing.
        /// </summary>
        public static string DeleteAndAddFollowers(string actor, List<string> follows)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteAndAddFollowers");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Followers");
                // The actor is cleaned separately for the DELETE and for each INSERT, and every
                // statement ends in a semicolon.
                sb.AppendLine(string.Format(@"WHERE Actor = '" + RemoveHarmfulSQLCharacters(actor) + "';"));
                // A null follows list throws here; duplicate entries in the list each produce
                // their own INSERT.
                foreach (string s in follows)
                {
                    sb.AppendLine($"INSERT INTO Followers (Actor, Follows) VALUES ('{RemoveHarmfulSQLCharacters(actor)}', '{RemoveHarmfulSQLCharacters(s)}');");
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteAndAddFollowers");
            }
        }

        /// <summary>
        /// Three statements in this order: container contents, then container filter links, then
        /// the container row, so rows in the two linked tables are cleared before the container
        /// row.
        /// </summary>
        public static string DeleteReportContainer(ReportContainer ReportContainer)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteReportContainer");
            try
            {
                StringBuilder sb = new StringBuilder();
                // IdValue is called once per statement; each call gives the same text because it
                // depends only on ReportContainer.ID.
                sb.AppendLine("DELETE FROM ReportContainerContents WHERE ReportContainerID = '" + IdValue(ReportContainer.ID) + "'");
                sb.AppendLine("DELETE FROM ReportContainerFilterLinks WHERE ReportContainerID = '" + IdValue(ReportContainer.ID) + "'");
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM ReportContainers");
                sb.AppendLine(string.Format(@"WHERE ReportContainerID = '{0}'", IdValue(ReportContainer.ID)));
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteReportContainer");
            }
        }

        /// <summary>
        /// The report's filter links are deleted before the report row, both keyed on the same
        /// converted ReportID.
        /// </summary>
        public static string DeleteReport(Report Report)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteReport");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE FROM ReportFilterLinks WHERE ReportID = '" + IdValue(Report.ID) + "'");
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM Reports");
                sb.AppendLine(string.Format(@"WHERE ReportID = '{0}'", IdValue(Report.ID)));
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteReport");
            }
        }

        /// <summary>
        /// Single-row delete by TemplateGroupID; no related tables are touched here.
        /// </summary>
        public static string DeleteTemplateGroup(TemplateGroup templateGroup)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteTemplateGroup");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM TemplateGroups");
                sb.AppendLine(string.Format(@"WHERE TemplateGroupID = '{0}'", IdValue(templateGroup.ID)));
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteTemplateGroup");
            }
        }

        /// <summary>
        /// The parameter is named templateGroup but holds a TemplateCustomization, and its ID
        /// selects the TemplateCustomizationID row.
        /// </summary>
        public static string DeleteTemplateCustomization(TemplateCustomization templateGroup)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteTemplateCustomization");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM TemplateCustomizations");
                sb.AppendLine(string.Format(@"WHERE TemplateCustomizationID = '{0}'", IdValue(templateGroup.ID)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteTemplateCustomization");
            }
        }

        /// <summary>
        /// This type is keyed on ConfigId rather than ID, and that value is passed through IdValue.
        /// </summary>
        public static string DeleteConfig(Config config)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteConfig");
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM [Configs]");
                sb.AppendLine(string.Format(@"WHERE [ConfigId] = '{0}'", IdValue(config.ConfigId)));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteConfig");
            }
        }

        /// <summary>
        /// Creats a Delete Query Result Statement
        /// </summary>
        /// <param name="queryId">Will be interpreted as a GUID</param>
        /// <returns></returns>
        public static string DeleteQueryResult(string queryId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteQueryResult");
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("DELETE ");
                sb.AppendLine("FROM [QueryResults]");
                // The id is embedded as plain text after a null-to-empty fallback; no GUID parsing
                // or validation happens in this method.
                sb.AppendLine($"WHERE [QueryId] = '{RemoveHarmfulSQLCharacters(queryId ?? string.Empty)}'");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteQueryResult");
            }
        }

        public static string DeleteFilterset(string filtersetId = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFilterset");

            // This guard sits before the try, so on a null or empty id the warning is logged and
            // an empty string is returned, and the debug End message is not written on this path.
            if (String.IsNullOrEmpty(filtersetId))
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning($"Must specify FiltersetId when deleting filtersets! Operation aborted!");
                return String.Empty;
            }

            try
            {
                StringBuilder sb = new StringBuilder();

                // Executes a stored procedure with the cleaned id and a trailing argument of 0.
                // Append rather than AppendLine means the result has no trailing newline.
                sb.Append($"EXECUTE [dbo].[spSept_DeleteFilterset] '{RemoveHarmfulSQLCharacters(filtersetId)}', 0");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFilterset");
            }
        }

        /// <summary>
        /// Creates a statement that deletes all filter items and custom filter items of the given filterset.
        /// </summary>
        /// <param name="filtersetId"></param>
        /// <returns></returns>
        public static string DeleteFiltersetContent(string filtersetId = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFiltersetContent");

            // Same early exit as DeleteFilterset: an empty string comes back instead of a
            // statement.
            if (String.IsNullOrEmpty(filtersetId))
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning($"Must specify FiltersetId when deleting filterset content! Operation aborted!");
                return String.Empty;
            }

            try
            {
                StringBuilder sb = new StringBuilder();

                // Two deletes in one string separated by a semicolon, both keyed on the same
                // filterset id, clearing rows from FilterItems and FilterCustomItems.
                sb.Append($"DELETE FROM FilterItems WHERE FiltersetId = '{RemoveHarmfulSQLCharacters(filtersetId)}'; DELETE FROM FilterCustomItems WHERE FiltersetId = '{RemoveHarmfulSQLCharacters(filtersetId)}'");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFiltersetContent");
            }
        }

        public static string DeleteFiltersetGroup(string filtersetGroupId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFiltersetGroup");
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine($"DELETE FROM [FiltersetGroups]");
                // The id goes to the cleaner as it is, with neither the empty-id guard nor the
                // null fallback used by the methods around it.
                sb.AppendLine($"WHERE [FiltersetGroupId] = '{RemoveHarmfulSQLCharacters(filtersetGroupId)}'");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFiltersetGroup");
            }
        }

        /// <summary>
        /// Creates a statement to delete a Favorite.
        /// </summary>
        /// <param name="favoriteId"></param>
        /// <returns></returns>
        public static string DeleteFavorite(string favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFavorite");

            // A missing favoriteId logs a warning and returns an empty string; the caller gets no
            // statement to run.
            if (String.IsNullOrEmpty(favoriteId))
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning($"Must specify FavoriteId when deleting favorites! Operation aborted!");
                return String.Empty;
            }

            try
            {
                StringBuilder sb = new StringBuilder();

                // Calls the same stored procedure as DeleteFavoriteContent; the two methods differ
                // only in the trailing argument, 0 here and 1 there.
                sb.Append($"EXECUTE [dbo].[spSept_DeleteFavorite] '{RemoveHarmfulSQLCharacters(favoriteId)}', 0");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFavorite");
            }
        }

        /// <summary>
        /// Creates a statement to delete the content of a single Favorite.
        /// </summary>
        /// <param name="favoriteId"></param>
        /// <returns></returns>
        public static string DeleteFavoriteContent(string favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start DeleteFavoriteContent");

            // Same guard as DeleteFavorite, so an empty string comes back for a null or empty id.
            if (String.IsNullOrEmpty(favoriteId))
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning($"Must specify FavoriteId when deleting favorite content! Operation aborted!");
                return String.Empty;
            }

            try
            {
                StringBuilder sb = new StringBuilder();

                // The trailing argument 1 is the only difference from the statement built by
                // DeleteFavorite.
                sb.Append($"EXECUTE [dbo].[spSept_DeleteFavorite] '{RemoveHarmfulSQLCharacters(favoriteId)}', 1");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"End DeleteFavoriteContent");
            }
        }

        /// <summary>
        /// Converts any id object to text and cleans it. Convert.ToString gives an empty string for
        /// null, and the ?? fallback also covers a null result, so the cleaner never gets null from
        /// here. A Guid id becomes its default 36-character hyphenated form and an int becomes its
        /// digits.
        /// </summary>
        private static string IdValue(object id)
        {
            return RemoveHarmfulSQLCharacters(Convert.ToString(id) ?? string.Empty);
        }
        #endregion Delete Statements
    }
}
