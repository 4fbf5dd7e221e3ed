/*
 * Reads, saves, deletes and restores stored query definitions through the class's QueryConnection
 * and sqlQuery executor, with every SQL statement built by SQLStatements. The four read methods
 * share one pattern: they check the connection, build a statement, run a read, and map each
 * DataRow to a definition class chosen by its QueryTypeID, translating global variables first when
 * Mode is General. Failures are written to SQLErrorMessage; the read and save methods then
 * rethrow, while delete and the restore methods return false or an empty result instead. Saving an
 * existing QueryDefinition first copies its current row to history, then hands the statement to
 * SaveVersionElement. The restore methods work from history rows, either overwriting the query in
 * place or inserting a copy with a new ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Schemas;
using LannoRio.Pellalix.Engine.Schemas.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider
    {
        /// <summary>
        /// Returns queries using a particular connectionID
        /// </summary>
        /// <returns></returns>
        public List<CommonQueryDefinition> GetQueriesUsingConnection(string connectionID)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetQueriesUsingConnection");
            }
            var sqlStatement = "";
            try
            {
                // Checked first so a missing connection fails with a clear message; the outer
                // catch records that message in SQLErrorMessage and rethrows it.
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                sqlStatement = SQLStatements.GetQueriesUsingConnection(connectionID);
                // An empty statement returns null rather than an empty list, so callers can tell
                // "no statement" (null) apart from "no rows" (empty list).
                if (string.IsNullOrEmpty(sqlStatement))
                    return null;
                var results = new List<CommonQueryDefinition>();
                DataTable dt = this.sqlQuery.ExecuteReadSQL(sqlStatement, this.QueryConnection);
                // A null table returns the empty list created above, not null.
                if (dt == null)
                    return results;
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        // Only these four columns are read, so each definition built below carries
                        // just ID, caption, name and connection ID, not the stored XML.
                        var queryID = GetDataRowField<string>(r, "QueryID");
                        var queryName = GetDataRowField<string>(r, "QueryName");
                        var internalName = GetDataRowField<string>(r, "InternalName");
                        var queryType = GetDataRowField<string>(r, "QueryTypeID");

                        if (this.Mode == FrameworkMode.General)
                        {
                            // In General mode, global variables in the name are substituted in
                            // place through the ref argument before it becomes the Caption; in
                            // other modes the raw text is kept.
                            this.TranslateGlobalVariables(ref queryName);
                        }
                        // A value that matches none of the four branches below adds nothing, so
                        // that row is dropped from the result without any error.
                        var qt = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(queryType);
                        // The four branches differ only in the concrete class they create: MDX
                        // gives QueryDefinition, SQL gives DatabaseQueryDefinition, AppInsight
                        // gives AppInsightsQueryDefinition and DAX gives DaxQueryDefinition.
                        if (qt == QueryType.MDX)
                        {
                            var mdxQuery = new QueryDefinition
                            {
                                ID = queryID,
                                Caption = queryName,
                                Name = internalName,
                                ConnectionID = connectionID
                            };
                            results.Add(mdxQuery);
                        }
                        else if (qt == QueryType.SQL)
                        {
                            var sqlQuery = new DatabaseQueryDefinition
                            {
                                ID = queryID,
                                Caption = queryName,
                                Name = internalName,
                                ConnectionID = connectionID
                            };
                            results.Add(sqlQuery);
                        }
                        else if (qt == QueryType.AppInsight)
                        {
                            var appInsights = new AppInsightsQueryDefinition
                            {
                                ID = queryID,
                                Caption = queryName,
                                Name = internalName,
                                ConnectionID = connectionID
                            };
                            results.Add(appInsights);
                        }
                        else if (qt == QueryType.DAX)
                        {
                            var daxQuery = new DaxQueryDefinition
                            {
                                ID = queryID,
                                Caption = queryName,
                                Name = internalName,
                                ConnectionID = connectionID
                            };
                            results.Add(daxQuery);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one row is logged and rethrown, so a single bad row aborts
                        // the whole read; the outer catch then sets SQLErrorMessage.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    // The count covers only rows whose type matched a branch, so it can be lower
                    // than the number of rows returned.
                    log.LogDebug("Read " + results.Count + " queries from the database.");
                }
                return results;
            }
            catch (Exception ex)
            {
                // SQLErrorMessage keeps the text of the last failure on this provider instance;
                // the bare throw preserves the original stack trace.
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                // Runs on a normal return, on the early returns and on a throw, so every Start log
                // line gets a matching End.
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetQueriesUsingConnection");
                }
            }
        }

        /// <summary>
        /// Returns queries by type.
        /// </summary>
        /// <param name="queryType"></param>
        /// <returns></returns>
        public List<CommonQueryDefinition> GetQueries(QueryType queryType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetQueries");
            }
            string sqlStatement = "";
            try
            {
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                // The statement is picked by the queryType argument, but the class each row
                // becomes is decided by that row's own QueryTypeID.
                sqlStatement = SQLStatements.GetQueries(queryType);
                if (string.IsNullOrEmpty(sqlStatement))
                    return null;
                var results = new List<CommonQueryDefinition>();
                DataTable dt = this.sqlQuery.ExecuteReadSQL(sqlStatement, this.QueryConnection);
                if (dt == null)
                    return results;
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        // Unlike the connection lookup, these definitions are deserialized from
                        // the stored XML; folder, system-element flags and hidden come from
                        // separate columns and are assigned after deserialization, so they replace
                        // any values the XML carried.
                        var queryXML = GetDataRowField<string>(r, "QueryXML");
                        var folderId = GetDataRowField<string>(r, "FolderID");
                        var rowQueryType = GetDataRowField<string>(r, "QueryTypeID");
                        var isSystemElement = GetDataRowField<bool>(r, "IsSystemElement");
                        // Read as bool? so a database null stays null, while IsSystemElement and
                        // Hidden are read as non-nullable bool.
                        var systemElementNoOverride = GetDataRowField<bool?>(r, "SystemElementNoOverride");
                        var hidden = GetDataRowField<bool>(r, "Hidden");

                        if (this.Mode == FrameworkMode.General)
                        {
                            // Translation runs on the whole XML before deserialization, so
                            // substituted values reach every property of the definition, not just
                            // the name.
                            this.TranslateGlobalVariables(ref queryXML);
                        }
                        var qt = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(rowQueryType);
                        if (qt == QueryType.MDX)
                        {
                            var mdxQuery = queryXML.Deserialize<QueryDefinition>(null);
                            mdxQuery.Folder = folderId;
                            mdxQuery.IsSystemElement = isSystemElement;
                            mdxQuery.SystemElementNoOverride = systemElementNoOverride;
                            mdxQuery.Hidden = hidden;
                            results.Add(mdxQuery);

                            // LinkQueryObjects is called only for MDX definitions, after the
                            // object is already in the list; if it throws, the per-row catch
                            // rethrows and the list is never returned.
                            this.LinkQueryObjects(mdxQuery);
                        }
                        else if (qt == QueryType.SQL)
                        {
                            var sqlQuery = queryXML.Deserialize<DatabaseQueryDefinition>(null);
                            sqlQuery.Folder = folderId;
                            sqlQuery.IsSystemElement = isSystemElement;
                            sqlQuery.SystemElementNoOverride = systemElementNoOverride;
                            sqlQuery.Hidden = hidden;
                            results.Add(sqlQuery);
                        }
                        else if (qt == QueryType.AppInsight)
                        {
                            var appInsights = queryXML.Deserialize<AppInsightsQueryDefinition>(null);
                            appInsights.Folder = folderId;
                            appInsights.IsSystemElement = isSystemElement;
                            appInsights.SystemElementNoOverride = systemElementNoOverride;
                            appInsights.Hidden = hidden;
                            results.Add(appInsights);
                        }
                        else if (qt == QueryType.DAX)
                        {
                            var daxQuery = queryXML.Deserialize<DaxQueryDefinition>(null);
                            daxQuery.Folder = folderId;
                            daxQuery.IsSystemElement = isSystemElement;
                            daxQuery.SystemElementNoOverride = systemElementNoOverride;
                            daxQuery.Hidden = hidden;
                            results.Add(daxQuery);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + results.Count + " queries from the database.");
                }
                return results;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetQueries");
                }
            }
        }

        /// <summary>
        /// Returns queries by type that are used by reports.
        /// </summary>
        /// <param name="queryType"></param>
        /// <returns></returns>
        public List<CommonQueryDefinition> GetQueriesUsedInReports(QueryType queryType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetQueriesUsedInReports");
            }
            var sqlStatement = "";
            try
            {
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                // Works like GetQueries except that the statement comes from
                // GetQueriesUsedInReports and the Hidden column is neither read nor assigned, so
                // Hidden keeps whatever value deserialization gave it.
                sqlStatement = SQLStatements.GetQueriesUsedInReports(queryType);
                if (string.IsNullOrEmpty(sqlStatement))
                    return null;
                var results = new List<CommonQueryDefinition>();
                DataTable dt = this.sqlQuery.ExecuteReadSQL(sqlStatement, this.QueryConnection);
                if (dt == null)
                    return results;
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        var queryXML = GetDataRowField<string>(r, "QueryXML");
                        var folderId = GetDataRowField<string>(r, "FolderID");
                        var rowQueryType = GetDataRowField<string>(r, "QueryTypeID");
                        var isSystemElement = GetDataRowField<bool>(r, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(r, "SystemElementNoOverride");
                        if (this.Mode == FrameworkMode.General)
                        {
                            this.TranslateGlobalVariables(ref queryXML);
                        }
                        var qt = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(rowQueryType);
                        if (qt == QueryType.MDX)
                        {
                            var mdxQuery = queryXML.Deserialize<QueryDefinition>(null);
                            mdxQuery.Folder = folderId;
                            mdxQuery.IsSystemElement = isSystemElement;
                            mdxQuery.SystemElementNoOverride = systemElementNoOverride;
                            results.Add(mdxQuery);

                            // As in GetQueries, only MDX definitions are linked.
                            this.LinkQueryObjects(mdxQuery);
                        }
                        else if (qt == QueryType.SQL)
                        {
                            var sqlQuery = queryXML.Deserialize<DatabaseQueryDefinition>(null);
                            sqlQuery.Folder = folderId;
                            sqlQuery.IsSystemElement = isSystemElement;
                            sqlQuery.SystemElementNoOverride = systemElementNoOverride;
                            results.Add(sqlQuery);
                        }
                        else if (qt == QueryType.AppInsight)
                        {
                            var appInsights = queryXML.Deserialize<AppInsightsQueryDefinition>(null);
                            appInsights.Folder = folderId;
                            appInsights.IsSystemElement = isSystemElement;
                            appInsights.SystemElementNoOverride = systemElementNoOverride;
                            results.Add(appInsights);
                        }
                        else if (qt == QueryType.DAX)
                        {
                            var daxQuery = queryXML.Deserialize<DaxQueryDefinition>(null);
                            daxQuery.Folder = folderId;
                            daxQuery.IsSystemElement = isSystemElement;
                            daxQuery.SystemElementNoOverride = systemElementNoOverride;
                            results.Add(daxQuery);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + results.Count + " queries from the database.");
                }
                return results;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetQueriesUsedInReports");
                }
            }
        }

        /// <summary>
        /// Builds a lightweight listing of plain CommonQueryDefinition objects straight from
        /// columns, with no XML, no global-variable translation and no type-specific subclass;
        /// IsMDXQuery is true only when the trimmed QueryTypeID equals "MDX", so SQL, DAX and
        /// AppInsight rows all get false.
        /// </summary>
        public List<CommonQueryDefinition> GetQueriesLite(QueryType queryType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetQueriesLite");
            }
            var sqlStatement = "";
            try
            {
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                sqlStatement = SQLStatements.GetQueriesLite(queryType);
                if (string.IsNullOrEmpty(sqlStatement))
                    return null;
                var results = new List<CommonQueryDefinition>();
                DataTable dt = this.sqlQuery.ExecuteReadSQL(sqlStatement, this.QueryConnection);
                if (dt == null)
                    return results;
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        var queryID = GetDataRowField<string>(r, "QueryID");
                        var queryName = GetDataRowField<string>(r, "QueryName");
                        var internalName = GetDataRowField<string>(r, "InternalName");
                        var queryDescription = GetDataRowField<string>(r, "QueryDescription");
                        var queryTypeId = GetDataRowField<string>(r, "QueryTypeID");
                        var hidden = GetDataRowField<bool>(r, "Hidden");

                        // This inner try catches failures while building a single definition, logs
                        // them and skips that row, whereas a failure reading the columns above
                        // reaches the outer catch and aborts the read; for example, a null
                        // queryTypeId makes Trim throw here, and the row is skipped.
                        try
                        {
                            var q = new CommonQueryDefinition()
                            {
                                ID = queryID,
                                Name = internalName,
                                Caption = queryName,
                                Description = queryDescription,
                                Hidden = hidden,
                                IsMDXQuery = (queryTypeId.Trim() == "MDX")
                            };

                            results.Add(q);
                        }
                        catch (Exception qEx)
                        {
                            // Logging does not stop the loop, so the method still returns every
                            // other row.
                            log.LogError($"GetQueriesLite failed to load report '{queryID}' ({internalName})", qEx);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + results.Count + " queries from the database.");
                }
                return results;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetQueriesLite");
                }
            }
        }
        /// <summary>
        /// Turns one history row into a History entry and appends it to the caller's list, which is
        /// the method's only output. The XML is deserialized by type so the entry's Id can be read
        /// and, for MDX, linked; Details keeps the XML text itself.
        /// </summary>
        private void GetQueryHistory(List<History> historyEntries, DataRow dr)
        {
            var revisionDate = GetDataRowField<DateTime>(dr, "RevisionDate");
            var revisionBy = GetDataRowField<string>(dr, "RevisionBy");
            var isPublishRevision = GetDataRowField<bool>(dr, "IsPublishRevision");

            var queryXML = GetDataRowField<string>(dr, "QueryXML");
            var folderId = GetDataRowField<string>(dr, "FolderID");

            var queryType = GetDataRowField<string>(dr, "QueryTypeID");

            if (this.Mode == FrameworkMode.General)
            {
                // Translation runs before Details is filled, so in General mode History.Details
                // holds the translated XML, not the stored text.
                this.TranslateGlobalVariables(ref queryXML);
            }

            var qt = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(queryType);

            // build query object based on querytype
            CommonQueryDefinition q = null;
            if (qt == QueryType.MDX)
            {
                q = queryXML.Deserialize<QueryDefinition>(null);
                this.LinkQueryObjects(q as QueryDefinition);
            }
            else if (qt == QueryType.SQL)
            {
                q = queryXML.Deserialize<DatabaseQueryDefinition>(null);
            }
            else if (qt == QueryType.AppInsight)
            {
                q = queryXML.Deserialize<AppInsightsQueryDefinition>(null);
            }
            else if (qt == QueryType.DAX)
            {
                q = queryXML.Deserialize<DaxQueryDefinition>(null);
            }
            // Folder is set on the deserialized object, but that object is not kept; only its ID
            // reaches the History entry.
            q.Folder = folderId;

            var qHistory = new History
            {
                RevisionDate = revisionDate,
                RevisionBy = revisionBy,
                IsPublishRevision = isPublishRevision,
                Id = q.ID,
                Details = queryXML
            };

            historyEntries.Add(qHistory);
        }
        /// <summary>
        /// Saves a query to the database.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public bool SaveQuery(CommonQueryDefinition query)
        {
            // Delegates with ignoreTimestamp false, so the version check runs and both optional
            // flags default to false.
            return this.SaveQuery(query, false);
        }
        /// <param name="query"></param>
        /// <param name="ignoreTimestamp">Should the version check be ignored?</param>
        /// <param name="isUpdateFrameworks">Copy to history with IsPublishRevision=true flag</param>
        /// <param name="ignoreTimestampWhenSaving">Allow the caller to skip the time stamp check when saving.</param>
        /// <returns></returns>
        public bool SaveQuery(CommonQueryDefinition query, bool ignoreTimestamp, bool isUpdateFrameworks = false, bool ignoreTimestampWhenSaving = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveQuery");
            }
            var sqlStatement = "";
            var sqlStatementHistory = ""; // take current db version and copy to history
            try
            {
                // Evaluated before validation; its result is used below to skip the timestamp
                // check in the update statement.
                var isDefault = IsLastSavedDefault(query);
                if (!ignoreTimestamp)
                {
                    // The version check runs only when the caller did not pass ignoreTimestamp.
                    this.ValidateVersionElement(query);
                }
                // After this line ignoreTimestamp is true if any of the three is true; for
                // example, with ignoreTimestamp false and isDefault true, validation above still
                // ran, but the update below is built ignoring the timestamp.
                ignoreTimestamp = (ignoreTimestamp || isDefault || ignoreTimestampWhenSaving);
                if (query.IsNew)
                {
                    // A new query is inserted without any history copy and without _tmpLastSaved.
                    sqlStatement = SQLStatements.InsertQuery(query);
                }
                else
                {
                    // take current db version and copy to history (only when it's an update)
                    if (query is QueryDefinition)
                    {
                        // History is copied only when the query is a QueryDefinition, the class
                        // built for MDX rows above; other definitions are updated without a
                        // history row.
                        sqlStatementHistory = SQLStatements.CopyQueryToHistory(query.ID, isUpdateFrameworks, this.UserName);
                    }
                    // _tmpLastSaved is a field shared with the class's other members; its current
                    // value is passed to the update together with the widened ignoreTimestamp.
                    sqlStatement = SQLStatements.UpdateQuery(query, this._tmpLastSaved, ignoreTimestamp, this.UserName);
                }
                // Returning here, before the history write, means no history row is added for a
                // save that produces no statement.
                if (string.IsNullOrEmpty(sqlStatement))
                    return false;

                // first handle history if required
                if (!string.IsNullOrWhiteSpace(sqlStatementHistory))
                {
                    // execute the insert
                    this.sqlQuery.ExecuteWriteSQL(sqlStatementHistory, this.QueryConnection, true);
                }

                // now Save Query
                return this.SaveVersionElement(query, sqlStatement);
            }
            catch (Exception ex)
            {
                // Unlike delete and restore, save records the message and rethrows, so callers get
                // the exception rather than false.
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveQuery");
                }
            }
        }

        /// <summary>
        /// Deletes the query from the database.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public bool DeleteQuery(CommonQueryDefinition query)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeleteQuery");
            }
            var sqlStatement = "";
            try
            {
                // A null query throws on the ID access; the catch turns that into false with
                // SQLErrorMessage set.
                sqlStatement = SQLStatements.DeleteQuery(query.ID);
                if (string.IsNullOrEmpty(sqlStatement))
                    return false;

                // execute the delete
                this.sqlQuery.ExecuteWriteSQL(sqlStatement, this.QueryConnection, true);
                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                // Delete swallows every exception: the caller sees false and must read
                // SQLErrorMessage for the reason.
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeleteQuery");
                }
            }
        }

        /// <summary>
        /// Restores a query from the history table on the database, to the given revision.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool RestoreQueryFromHistory(string id, DateTime revisionDate)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start RestoreQueryFromHistory");
            }
            var sqlStatement = "";

            // take current db version and copy to history
            var sqlStatementHistory = SQLStatements.CopyQueryToHistory(id, false, this.UserName);
            if (!string.IsNullOrWhiteSpace(sqlStatementHistory))
            {
                // execute the insert
                this.sqlQuery.ExecuteWriteSQL(sqlStatementHistory, this.QueryConnection, true);
            }

            try
            {
                // The revision to restore is identified by the query id together with its
                // revisionDate.
                sqlStatement = SQLStatements.RestoreQueryFromHistory(id, revisionDate);
                if (string.IsNullOrEmpty(sqlStatement))
                    return false;

                // execute the update
                this.sqlQuery.ExecuteWriteSQL(sqlStatement, this.QueryConnection, true);
                // True means the statement ran without an exception; the write result is not
                // checked, so it does not prove a matching revision existed.
                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End RestoreQueryFromHistory");
                }
            }
        }

        /// <summary>
        /// Restores a copy of a query from the history table on the database, at the given revision.
        /// Returns the Id of the new query if successful.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String RestoreQueryCopyFromHistory(string id, DateTime revisionDate)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start RestoreQueryCopyFromHistory");
            }

            var sqlStatement = "";
            try
            {
                // Loads all history for the id and picks the entry with the same Id and exactly
                // the same RevisionDate, so revisionDate must match to the tick. SingleOrDefault
                // throws if more than one entry matches, and the catch turns that into
                // string.Empty.
                var qh = this.GetHistory(id, PellalixEntityType.Query).SingleOrDefault(x => (x.Id == id && x.RevisionDate == revisionDate));
                if (qh == null)
                {
                    if (log.IsEnabled(LogLevel.Debug))
                    {
                        // The date is written with seven fractional-second digits so the exact
                        // value used in the comparison can be seen.
                        log.LogDebug($"RestoreQueryCopyFromHistory: could not find QueryHistory match for {id} and {string.Format("{0:yyyy-MM-dd HH:mm:ss.fffffff}", revisionDate)}");
                    }
                    // Not found returns null, while an empty statement or an exception returns
                    // string.Empty, so callers can tell these cases apart.
                    return null;
                }

                // One UTC timestamp is shared by the new name and the insert, so both carry the
                // same time.
                var timestamp = DateTime.UtcNow;
                // The copy's XML is the revision's own, of whatever kind the query is (MDX, SQL,
                // DAX or Application Insights, as the QueryTypeID the insert copies says), with
                // only its ID and Name attributes changed.
                XElement qd = XElement.Parse(qh.Details);
                // The copy gets a fresh GUID so it does not clash with the original row. The same
                // ID is written into the XML and passed to the insert, so both stay in step.
                var newId = Guid.NewGuid().ToString();
                // The new name is the original Name attribute, then "_Copy_", then the timestamp
                // in the current culture's default DateTime format; for "Sales" this gives
                // "Sales_Copy_" followed by the time text. If the attribute is missing, the cast
                // yields null and the name starts with "_Copy_".
                var newName = $"{(string)qd.Attribute("Name")}_Copy_{timestamp}";
                qd.SetAttributeValue("ID", newId);
                qd.SetAttributeValue("Name", newName);
                // Serialized without indentation, so the copy is stored as a single line of XML.
                var detailsCopy = qd.ToString(SaveOptions.DisableFormatting);

                // insert a new record with the xml from the history table, and a new ID.
                sqlStatement = SQLStatements.RestoreQueryCopyFromHistory(id, revisionDate, detailsCopy, newId, newName, timestamp, this.UserName);
                if (log.IsEnabled(LogLevel.Debug))
                {
                    // The full statement is logged at debug level to help trace failed inserts.
                    log.LogDebug("RestoreQueryCopyFromHistory: sqlStatement is " + sqlStatement);
                }
                if (string.IsNullOrEmpty(sqlStatement))
                    return string.Empty;

                // execute the insert
                this.sqlQuery.ExecuteWriteSQL(sqlStatement, this.QueryConnection, true);
                // The GUID returned here is the same ID written into the XML and the new row, so
                // callers can load the copy with it.
                return newId;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("RestoreQueryCopyFromHistory: exception caught: " + this.SQLErrorMessage);
                }
                // Any failure while reading history, parsing the XML or inserting returns
                // string.Empty, with the reason left in SQLErrorMessage.
                return string.Empty;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End RestoreQueryCopyFromHistory");
                }
            }
        }
    }
}
