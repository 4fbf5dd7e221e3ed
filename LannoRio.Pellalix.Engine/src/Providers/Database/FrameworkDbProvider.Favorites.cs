/*
 * Reads and writes favorites, their report states with drill-down and undrill-down members,
 * startup-favorite and migration flags, and raw element XML through the shared sqlQuery executor
 * and QueryConnection, with SQL text built by SQLStatements. Most public database methods share
 * one shape: debug start log, build the statement, execute it, and on failure copy the exception
 * message into SQLErrorMessage before rethrowing, with an end log in finally. Saving a favorite
 * writes the favorite row first and then runs report state and state member rows as one batched
 * statement. Private helpers stamp version-control fields before a save and put them back from the
 * _tmp fields if the write fails, map folder rows onto elements, and turn compare status codes
 * into statuses.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Diagnostics;
using System.Linq;

using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Pellalix.Common.Utilities;

using Newtonsoft.Json;

using Pellalix.Engine.Providers.Database;

using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.Database;

using Pellalix.Common;
using Pellalix.Common.Olap;


using LannoRio.Pellalix.Engine.General;

using System.Threading.Tasks;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.Providers.Database;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        /// <summary>
        /// Retrieves the startup favorite id of a user for a provider.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="providerId"></param>
        /// <param name="favoriteType"></param>
        /// <returns></returns>
        public async Task<string> GetStartupFavoriteIdAsync(string userId, string providerId, int favoriteType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetFavorites");
            string favoriteId = string.Empty;
            string sql = string.Empty;

            try
            {
                // The statement is looked up by user, provider and favorite type together, so the
                // same user can have a different startup favorite for each provider and type.
                sql = SQLStatements.GetStartupFavoriteId(userId, providerId, favoriteType);
                DataTable dt = await sqlQuery.ExecuteReadSQLAsync(sql, QueryConnection);
                // A null table returns null, while a query that finds no rows falls through and
                // returns the empty string, so callers can tell a failed read from a missing
                // startup favorite.
                if (dt == null)
                    return null;

                if (dt.Rows.Count > 0)
                {
                    // Only the first row is used even if the query matches several. The Guid is
                    // turned into its default hyphenated text form, for example 8 hex digits, then
                    // groups of 4, 4, 4 and 12.
                    favoriteId = GetDataRowField<Guid>(dt.Rows[0], "FavoriteId").ToString();
                }

                if (!string.IsNullOrEmpty(favoriteId))
                {
                    if (log.IsEnabled(LogLevel.Debug))
                        log.LogDebug($"StartupFavoriteId for User '{userId}', Provider '{providerId}' was '{favoriteId}'");
                }
                else
                {
                    if (log.IsEnabled(LogLevel.Debug))
                        log.LogDebug($"Found no StartupFavoriteId for User '{userId}', Provider '{providerId}'");
                }

                return favoriteId;
            }
            catch (Exception e)
            {
                // SQLErrorMessage keeps the last failure text on the provider for callers to
                // inspect, and the rethrow still passes the original exception up.
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetFavorites");
            }
        }

        /// <summary>
        /// Retrieve the report states for the specified favorite Id.
        /// </summary>
        /// <param name="favoriteId"></param>
        /// <returns></returns>
        public async Task<List<ReportState>> GetReportStatesAsync(Guid favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportStates");
            string sql = "";
            try
            {
                // An empty statement returns null rather than an empty list, so callers must
                // handle both null and empty results.
                sql = SQLStatements.GetReportStates(favoriteId);
                if (string.IsNullOrEmpty(sql))
                    return null;

                List<ReportState> reportStates = new List<ReportState>();

                // A null table gives an empty list, unlike an empty statement above.
                DataTable dt = await sqlQuery.ExecuteReadSQLAsync(sql, QueryConnection);
                if (dt == null)
                    return reportStates;

                // Each row costs two more queries for its drill-downs and undrill-downs. Three
                // report state rows therefore run 1 + 3 × 2 = 7 queries, one after another.
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var reportStateId = GetDataRowField<Guid>(dr, "ReportStateId");
                        var reportId = GetDataRowField<string>(dr, "ReportId");
                        var sortBy = GetDataRowField<string>(dr, "SortBy");
                        var sortType = GetDataRowField<string>(dr, "SortType");
                        // The axis columns are read as Guids and stored on ReportState as text, in
                        // the same hyphenated form GetStartupFavoriteIdAsync produces.
                        var alternativeAxisX = GetDataRowField<Guid>(dr, "AlternativeAxisX");
                        var alternativeAxisY = GetDataRowField<Guid>(dr, "AlternativeAxisY");
                        var userId = GetDataRowField<string>(dr, "UserId");
                        var providerId = GetDataRowField<string>(dr, "ProviderId");
                        var jsonDefinition = GetDataRowField<string>(dr, "JsonDefinition");
                        var createdDate = GetDataRowField<DateTime>(dr, "CreatedDate");

                        ReportState reportState = new ReportState()
                        {
                            ReportStateId = reportStateId,
                            ReportId = reportId,
                            SortBy = sortBy,
                            SortType = sortType,
                            AlternativeAxisX = alternativeAxisX.ToString(),
                            AlternativeAxisY = alternativeAxisY.ToString(),
                            UserId = userId,
                            ProviderId = providerId,
                            CreatedDate = createdDate,
                            JsonDefinition = jsonDefinition
                        };

                        // GetStateMembersAsync returns null when it builds no statement, so
                        // DrillDowns and UnDrillDowns can be null as well as empty.
                        // SaveFavoriteAsync checks for null before it walks them.
                        reportState.DrillDowns = await GetStateMembersAsync(reportStateId, "ReportStateDrillDowns");
                        reportState.UnDrillDowns = await GetStateMembersAsync(reportStateId, "ReportStateUnDrillDowns");

                        reportStates.Add(reportState);
                    }
                    catch (Exception e)
                    {
                        // The row failure is logged here with its stack and then rethrown to the
                        // outer catch, which also records it in SQLErrorMessage. One bad row
                        // aborts the whole read and no partial list is returned.
                        if (log.IsEnabled(LogLevel.Error))
                            log.LogError(e, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"Read " + reportStates.Count + " report states from the database.");

                return reportStates;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportStates");
            }
        }

        /// <summary>
        /// Get a list of State Members of a Report State.
        /// </summary>
        /// <param name="reportStateId">The ID of the ReportState</param>
        /// <param name="linkTableName">The name of the link table that maintains the report state values.</param>
        /// <returns></returns>
        public async Task<List<StateMember>> GetStateMembersAsync(Guid reportStateId, string linkTableName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetStateMembers");
            string sql = "";
            try
            {
                // linkTableName is passed straight to the statement builder. GetReportStatesAsync
                // uses it to choose between the drill-down and undrill-down members of one report
                // state.
                sql = SQLStatements.GetStateMembers(reportStateId, linkTableName);
                if (string.IsNullOrEmpty(sql))
                    return null;

                List<StateMember> stateMembers = new List<StateMember>();

                DataTable dt = await sqlQuery.ExecuteReadSQLAsync(sql, QueryConnection);
                if (dt == null)
                    return stateMembers;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        Guid stateMemberId = GetDataRowField<Guid>(dr, "StateMemberId");
                        string caption = GetDataRowField<string>(dr, "Caption");
                        string uniqueName = GetDataRowField<string>(dr, "UniqueName");
                        string dimension = GetDataRowField<string>(dr, "Dimension");
                        string hierarchy = GetDataRowField<string>(dr, "Hierarchy");
                        // The ParentUniqueName column is copied as is. Together with UniqueName it
                        // lets the caller rebuild which member was expanded under which parent.
                        string parenUniqueName = GetDataRowField<string>(dr, "ParentUniqueName");

                        StateMember stateMember = new StateMember()
                        {
                            StateMemberId = stateMemberId,
                            Caption = caption,
                            UniqueName = uniqueName,
                            Dimension = dimension,
                            Hierarchy = hierarchy,
                            ParentUniqueName = parenUniqueName
                        };

                        stateMembers.Add(stateMember);
                    }
                    catch (Exception e)
                    {
                        // Logged here and rethrown, so the outer catch still sets SQLErrorMessage.
                        // No partial member list is ever returned.
                        if (log.IsEnabled(LogLevel.Error))
                            log.LogError(e, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + stateMembers.Count + " state members from the database.");

                return stateMembers;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetStateMembers");
            }
        }

        /// <summary>
        /// Returns true when the write finishes. Failures surface only as exceptions, after
        /// SQLErrorMessage is set, so false is never returned.
        /// </summary>
        public async Task<bool> SetFavoriteAsStartPage(string favoriteId, string favoriteType, string userId, string providerId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SetFavoriteAsStartPage");
            string sql = string.Empty;

            try
            {
                sql = SQLStatements.SetFavoriteAsStartPage(favoriteId, favoriteType, userId, providerId);

                // rejectDuplicateKey is set on this write as on every other write in this file.
                // The statement comes back from SQLStatements without an empty check here, unlike
                // the save and delete methods.
                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql, QueryConnection, rejectDuplicateKey: true);
                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SetFavoriteAsStartPage");
            }
        }

        /// <summary>
        /// Marks one favorite as migrated by id. It has the same true-or-throw contract as
        /// SetFavoriteAsStartPage.
        /// </summary>
        public async Task<bool> SetFavoriteMigrated(string favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SetFavoriteMigrated");
            string sql = string.Empty;

            try
            {
                sql = SQLStatements.SetFavoriteMigrated(favoriteId);

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql, QueryConnection, rejectDuplicateKey: true);
                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SetFavoriteMigrated");
            }
        }

        /// <summary>
        /// The filterset counterpart of SetFavoriteMigrated, with the same true-or-throw result.
        /// </summary>
        public async Task<bool> SetFiltersetMigrated(string filtersetId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SetFiltersetMigrated");
            string sql = string.Empty;

            try
            {
                sql = SQLStatements.SetFiltersetMigrated(filtersetId);

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql, QueryConnection, rejectDuplicateKey: true);
                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SetFiltersetMigrated");
            }
        }

        /// <summary>
        /// Takes no arguments, so the statement it runs is not limited to one favorite or
        /// filterset. It returns true or throws.
        /// </summary>
        public async Task<bool> UnmigrateFavoritesAndFiltersets()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UnmigrateFavoritesAndFiltersets");
            string sql = string.Empty;

            try
            {
                sql = SQLStatements.UnmigrateFavoritesAndFiltersets();

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql, QueryConnection, rejectDuplicateKey: true);
                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UnmigrateFavoritesAndFiltersets");
            }
        }

        /// <summary>
        /// Returns false only when no statement could be built. A failed write throws after
        /// recording SQLErrorMessage. favorite.ReportStates is walked and counted without a null
        /// check, so it must not be null.
        /// </summary>
        public async Task<bool> SaveFavoriteAsync(Favorite favorite)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveFavorite");
            string sql = string.Empty;

            try
            {
                // IsNew picks insert or update for the favorite row, and it also decides which of
                // the two report state paths below runs.
                if (favorite.IsNew)
                    sql = SQLStatements.InsertFavorite(favorite);
                else
                    sql = SQLStatements.UpdateFavorite(favorite);

                if (string.IsNullOrEmpty(sql))
                    return false;

                // The favorite row is written before any report state or filterset, so the later
                // rows that are built with the favorite can refer to a stored favorite.
                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql, QueryConnection, rejectDuplicateKey: true);

                //if this is a new favorite we have to maintain the ReportState sql separately
                if (favorite.IsNew)
                {
                    StringBuilder sqlBulder = new StringBuilder();
                    // On a new favorite every report state gets a fresh id, whatever its own IsNew
                    // flag says. The id is set on the object before InsertReportState and
                    // InsertStateMember are called, so both get the same id through the same
                    // reportState instance.
                    foreach (ReportState reportState in favorite.ReportStates)
                    {
                        Guid reportStateId = Guid.NewGuid();
                        reportState.ReportStateId = reportStateId;
                        sqlBulder.AppendLine(SQLStatements.InsertReportState(reportState, favorite));

                        if (reportState.DrillDowns != null)
                        {
                            foreach (StateMember stateMember in reportState.DrillDowns)
                            {
                                // Each state member gets a new id too. The ids are written back
                                // onto the caller's objects, so after the save the in-memory
                                // favorite carries the ids that were sent to the database.
                                Guid stateMemberId = Guid.NewGuid();
                                stateMember.StateMemberId = stateMemberId;
                                // The literal "DrillDown" or "UnDrillDown" passed here is what
                                // tells the two member lists apart in the insert.
                                sqlBulder.AppendLine(SQLStatements.InsertStateMember(stateMember, reportState, "DrillDown"));
                            }
                        }

                        if (reportState.UnDrillDowns != null)
                        {
                            foreach (StateMember stateMember in reportState.UnDrillDowns)
                            {
                                Guid stateMemberId = Guid.NewGuid();
                                stateMember.StateMemberId = stateMemberId;
                                sqlBulder.AppendLine(SQLStatements.InsertStateMember(stateMember, reportState, "UnDrillDown"));
                            }
                        }

                    }

                    // All inserts for all report states go out as one newline-joined batch in a
                    // single call. Example: two report states, each with one drill-down and no
                    // undrill-downs, give four lines and one write. With no report states the
                    // builder stays empty and no write runs.
                    if (sqlBulder.Length > 0)
                    {
                        string reportStateSql = sqlBulder.ToString();
                        await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(reportStateSql, QueryConnection, rejectDuplicateKey: true);
                    }

                    //save the filterset unless empty
                    if (favorite.Filterset != null)
                    {
                        // For a new favorite the filterset is saved after the report states. The
                        // update path below saves it before them.
                        await SaveFiltersetAsync(favorite.Filterset, favorite);
                    }
                }
                else // not favorite new
                {
                    //save the filterset unless empty
                    if (favorite.Filterset != null)
                    {
                        await SaveFiltersetAsync(favorite.Filterset, favorite);
                    }

                    //save all report states
                    if (favorite.ReportStates.Count > 0)
                    {
                        StringBuilder sqlBulder = new StringBuilder();

                        foreach (ReportState reportState in favorite.ReportStates)
                        {
                            // Here each report state's own IsNew flag decides. New states are
                            // inserted with fresh ids for the state and its members, while
                            // existing states get only UpdateReportState. Their drill-down lists
                            // are not rewritten in this batch.
                            if (reportState.IsNew)
                            {
                                reportState.ReportStateId = Guid.NewGuid();
                                sqlBulder.AppendLine(SQLStatements.InsertReportState(reportState, favorite));

                                if (reportState.DrillDowns != null)
                                {
                                    foreach (StateMember stateMember in reportState.DrillDowns)
                                    {
                                        stateMember.StateMemberId = Guid.NewGuid();
                                        sqlBulder.AppendLine(SQLStatements.InsertStateMember(stateMember, reportState, "DrillDown"));
                                    }
                                }

                                if (reportState.UnDrillDowns != null)
                                {
                                    foreach (StateMember stateMember in reportState.UnDrillDowns)
                                    {
                                        stateMember.StateMemberId = Guid.NewGuid();
                                        sqlBulder.AppendLine(SQLStatements.InsertStateMember(stateMember, reportState, "UnDrillDown"));
                                    }
                                }
                            }
                            else
                                sqlBulder.AppendLine(SQLStatements.UpdateReportState(reportState, favorite));
                        }

                        // The builder always has at least one line when ReportStates has entries,
                        // because every state adds an insert or an update. Inserts and updates run
                        // together in one write.
                        if (sqlBulder.Length > 0)
                        {
                            string reportStateSql = sqlBulder.ToString();
                            await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(reportStateSql, QueryConnection, rejectDuplicateKey: true);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveFavorite");
            }
        }
        
        /// <summary>
        /// Delete a favorite and all report states and also the filter set.
        /// </summary>
        /// <param name="favoriteId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteFavoriteAsync(string favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteFavorite");
            string sql = string.Empty;

            try
            {
                sql = SQLStatements.DeleteFavorite(favoriteId);

                // An empty statement returns false and nothing is executed. Any removal of report
                // states and the filterset depends on what the DeleteFavorite statement does,
                // since this method runs only that one statement.
                if (string.IsNullOrEmpty(sql))
                    return false;

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql, QueryConnection, rejectDuplicateKey: true);
                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteFavorite");
            }
        }

        #region Getters, setters and temporaries

        /// <summary>
        /// Replaces global variable ids in the string in place via ref. It returns with the string
        /// unchanged if it is null or empty, has no "{{", or GlobalVariables is null.
        /// </summary>
        private void TranslateGlobalVariables(ref string toBeTranslated)
        {
            try
            {
                if (string.IsNullOrEmpty(toBeTranslated))
                    return;

                // Only text holding "{{" is translated. A string that contains a variable id but
                // no "{{" is left as is.
                if (!toBeTranslated.Contains("{{"))
                    return;

                if (GlobalVariables == null)
                    return;

                // Replacements run in list order on the already replaced text. If an earlier value
                // contains a later variable's id, that id is replaced too.
                foreach (GlobalVariable globalVariable in GlobalVariables)
                {
                    toBeTranslated = toBeTranslated.Replace(globalVariable.VariableID, globalVariable.VariableValue);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. Because the ref string is reassigned on each
                // pass, any replacements made before the failure stay in place.
                log.LogError("Error in TranslateGlobalVariables", e);
                return;
            }
        }

        /// <summary>
        /// Create a list of query connections based on a provider.
        /// The list of query connections is used to collect server 'errors, e.g. missing Cube' in the XML.
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        private IEnumerable<QueryConnection> GetQueryConnections(IDbProvider provider)
        {
            // Uses the control-database server type together with the given provider's connection,
            // not this instance's.
            return GetConnections(ServerTypes.ControlDatabase, provider.QueryConnection);
        }

        /// <summary>
        /// Unlike the async methods, this one does not throw. Any failure, including a null
        /// QueryConnection, restores the element's version fields, sets SQLErrorMessage and returns
        /// false. An empty statement returns false with no restore, because nothing was tried.
        /// </summary>
        private bool SaveVersionElement(object elem, string sqlStatement)
        {
            try
            {
                if (string.IsNullOrEmpty(sqlStatement))
                    return false;

                if (QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                // This is the synchronous write. The third argument is passed as true, matching
                // rejectDuplicateKey on the async writes.
                sqlQuery.ExecuteWriteSQL(sqlStatement, QueryConnection, true);
                return true;
            }
            catch (Exception e)
            {
                // RestoreLastSave copies back the _tmp values captured by the most recent
                // ValidateVersionElement call. ValidateVersionElement must therefore run on this
                // same element before this save, or another element's values would be restored.
                RestoreLastSave(elem); //restore the initial state
                SQLErrorMessage = e.GetExceptionMessage();
                return false;
            }
        }

        /// <summary>
        /// Saves the element's current version fields into the provider-wide _tmp fields, then
        /// stamps new save values. Objects that are not a VersionControlElement are left untouched.
        /// Only one element's backup is held at a time.
        /// </summary>
        private void ValidateVersionElement(object obj)
        {
            if (obj is VersionControlElement)
            {
                VersionControlElement elem = obj as VersionControlElement;

                if (elem == null)
                    return;

                _tmpLastSaved = elem.LastSaved.CreateDBDateStringValue();
                _tmpLastSavedBy = elem.LastSavedBy;
                _tmpLastSavedInVersion = elem.LastSavedInVersion;
                // IsDirty is backed up but not changed here, so a failed save brings it back to
                // exactly what it was before.
                _tmpIsDirty = elem.IsDirty;

                //when saving we need to change the following 3 members
                DateTime tmpLastSaved = new System.Data.SqlTypes.SqlDateTime(DateTime.UtcNow).Value;

                elem.LastSaved = tmpLastSaved.CreateDBDateStringValue();
                elem.LastSavedBy = UserName;
                // The version text is the ProductVersion of the assembly holding this code, taken
                // from its file on disk.
                elem.LastSavedInVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;

                return;
            }
        }

        /// <summary>
        /// Create a standard folder element based on a datarow, adding all the shared global properties.
        /// As varous folder types are subclasses the folder is created in the SAME of sub methods.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="dr"></param>
        /// <param name="folders"></param>
        private void PopulateFolderProperties(object folder, DataRow dr, List<IPellalixBaseElement> folders)
        {
            // Same as the full overload with compare information left out.
            PopulateFolderProperties(folder, dr, folders, false);
        }

        /// <summary>
        /// Copies the common columns onto any VersionControlElement and ignores every other object.
        /// The parent folder is resolved against folders, so a parent must already be in that list
        /// when its child row is processed.
        /// </summary>
        private void PopulateFolderProperties(object folder, DataRow dr, List<IPellalixBaseElement> folders, bool includeCompareInfo)
        {
            if (!(folder is VersionControlElement))
                return;

            VersionControlElement theFolder = folder as VersionControlElement;

            theFolder.ID = GetDataRowField<string>(dr, "FolderID");
            theFolder.Caption = GetDataRowField<string>(dr, "FolderCaption");
            theFolder.Name = GetDataRowField<string>(dr, "InternalName");
            theFolder.Description = GetDataRowField<string>(dr, "FolderDescription");
            theFolder.IsSystemElement = GetDataRowField<bool>(dr, "IsSystemElement");
            // SystemElementNoOverride is read as a nullable bool, so a missing value stays null
            // and is not turned into false.
            theFolder.SystemElementNoOverride = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
            theFolder.Hidden = GetDataRowField<bool>(dr, "Hidden");

            // For filters, the Xml column, when not blank, is deserialized only to copy
            // FilterType, SortOrder and FilterGroup. The rest of that XML is not applied here.
            // CachePolicy is always read from its own column.
            if (theFolder is Filter)
            {
                var xmlAttributeOverrides = GetDataRowField<string>(dr, "Xml");

                /* Extra backwards compatability filter sorting / fitter group placement / filter type */
                if (!string.IsNullOrWhiteSpace(xmlAttributeOverrides))
                {
                    var filterDescription = xmlAttributeOverrides.Deserialize<ReportDefinition.FilterEntities.Filter>();
                    (theFolder as ReportDefinition.FilterEntities.Filter).FilterType = filterDescription.FilterType;
                    (theFolder as ReportDefinition.FilterEntities.Filter).SortOrder = filterDescription.SortOrder;
                    (theFolder as ReportDefinition.FilterEntities.Filter).FilterGroup = filterDescription.FilterGroup;
                }

                /* Filter cache policy from the database */
                (theFolder as ReportDefinition.FilterEntities.Filter).CachePolicy = GetDataRowField<QueryResultCacheType>(dr, "CachePolicy");
            }

            /* Report cache policy from the database */
            if (theFolder is Report)
            {
                (theFolder as ReportDefinition.ReportEntities.Report).CachePolicy = GetDataRowField<QueryResultCacheType>(dr, "CachePolicy");
                (theFolder as ReportDefinition.ReportEntities.Report).SimpleDescription = GetDataRowField<string>(dr, "SimpleDescription");
            }

            // Tile templates take only SimpleDescription. A cache policy is read only for filters
            // and reports.
            if (theFolder is TileTemplate)
            {
                (theFolder as ReportDefinition.ReportEntities.TileTemplate).SimpleDescription = GetDataRowField<string>(dr, "SimpleDescription");
            }

            // An empty or null ParentFolder, or one that matches no element in folders, leaves
            // Folder null, which puts the element at the top level.
            var parentFolderID = GetDataRowField<string>(dr, "ParentFolder");

            if (string.IsNullOrEmpty(parentFolderID))
            { theFolder.Folder = null; }
            else
            {
                // IDs are compared lowercased, so every element in folders needs a non-null ID.
                // Folder is set to the matched element's own ID, for example ParentFolder "ABC"
                // matching an element with ID "abc" stores "abc".
                IPellalixBaseElement parentFolder = folders.Where(m => m.ID.ToLower() == parentFolderID.ToLower()).FirstOrDefault();

                if (parentFolder != null)
                {
                    theFolder.Folder = parentFolder.ID;
                }
                else
                { theFolder.Folder = null; }
            }

            /* ADDITIONAL information for COMPARE case */
            if (includeCompareInfo)
            {
                // In compare mode the element is shown with a checkbox and carries both databases'
                // last dates and editors, plus a status taken from the StatusCode column.
                theFolder.ShowCheckbox = true;
                theFolder.DB1LastDate = GetDateTimeDataRowField(dr, "DB1LastDate");
                theFolder.DB2LastDate = GetDateTimeDataRowField(dr, "DB2LastDate");
                theFolder.DB1UpdatedBy = GetDataRowField<string>(dr, "DB1UpdatedBy");
                theFolder.DB2UpdatedBy = GetDataRowField<string>(dr, "DB2UpdatedBy");
                var statusCode = GetDataRowField<string>(dr, "StatusCode");
                theFolder.Status = TranslateStatus(statusCode);
            }
        }

        private PellalixBaseElementStatus TranslateStatus(string statusCode)
        {
            // Maps the two-character compare code to a status. For example "<-" gives NewestDB1,
            // and null or any code not listed gives Unknown.
            switch (statusCode)
            {
                case "++": // Only in 1
                    return PellalixBaseElementStatus.MissingDB2;
                case "--": // Only in 2
                    return PellalixBaseElementStatus.MissingDB1;
                case "==": // In both
                    return PellalixBaseElementStatus.Equal;
                case "<-": // 1 has more recent version
                    return PellalixBaseElementStatus.NewestDB1;
                case "->": // 2 has more recent version
                    return PellalixBaseElementStatus.NewestDB2;
                default: // Nothing returned?
                    return PellalixBaseElementStatus.Unknown;
            }
        }

        /// <summary>
        /// Puts back the four fields saved by ValidateVersionElement. It works only for the element
        /// last passed there, because the _tmp fields are shared by the whole provider instance.
        /// </summary>
        private void RestoreLastSave(object obj)
        {
            if (obj is VersionControlElement)
            {
                VersionControlElement elem = obj as VersionControlElement;

                if (elem == null)
                    return;

                //if there is an exception during save we reset the tmp properties
                elem.LastSaved = _tmpLastSaved;
                elem.LastSavedBy = _tmpLastSavedBy;
                elem.LastSavedInVersion = _tmpLastSavedInVersion;
                elem.IsDirty = _tmpIsDirty;
            }
        }
        #endregion

        /// <summary>
        /// Synchronous read of one element's stored XML. It returns null when no statement is
        /// built, an empty string when the result is missing, has other than one column, or has no
        /// rows, and otherwise the text from the single column.
        /// </summary>
        public string GetXml(string id, PellalixEntityType entityType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug($"Start GetXml for id {id} of type {entityType}");
            string sql = "";
            try
            {
                sql = SQLStatements.GetXml(id, entityType);
                if (string.IsNullOrEmpty(sql))
                    return null;

                var actionsSelected = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (actionsSelected == null)
                    return string.Empty;

                var xml = string.Empty;

                // The column is found by position, so the statement must select exactly one
                // column. Its name is then read back so GetDataRowField can look it up.
                if (actionsSelected.Columns.Count != 1)
                    return string.Empty;

                string xmlColumn = actionsSelected.Columns[0].ColumnName;

                // Each row overwrites xml, so when several rows come back the last one wins.
                foreach (DataRow dr in actionsSelected.Rows)
                {
                    try
                    {
                        xml = GetDataRowField<string>(dr, xmlColumn);
                    }
                    catch (Exception e)
                    {
                        log.LogError(e, string.Empty);
                        throw;
                    }
                }

                if (xml != null)
                {
                    if (log.IsEnabled(LogLevel.Debug))
                        log.LogDebug($"Read XML string of length " + xml.Length + " from the database for element with Id " + id);
                }
                else
                {
                    // A null column value is logged as an error but still returned as null, not as
                    // an empty string.
                    log.LogError("Read null XML string from the database for element with Id " + id);
                }

                return xml;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetXml");
            }
        }

        public string GetXmlFromElement(PellalixElementNode node)
        {
            // Passes the node's Id and Type to the two-argument overload, so node must not be
            // null.
            return GetXmlFromElement(node.Id, node.Type);
        }
    }
}
