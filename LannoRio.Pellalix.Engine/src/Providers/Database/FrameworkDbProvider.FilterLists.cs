/*
 * Reads filter and report metadata from the framework database and writes filters back to it. Each
 * reader follows the same path: it asks SQLStatements for the SQL text, runs it with
 * sqlQuery.ExecuteReadSQL on the shared QueryConnection, and turns each DataRow into a tuple or a
 * Filter. The filter readers deserialize the FilterXML column into a Filter and then overwrite
 * several of its properties with column values. They also deserialize QueryXML into the query
 * definition class picked by QueryTypeID. Any failure is logged, its message is stored in the
 * shared SQLErrorMessage field, and the exception is rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using ReportContentDefinition = LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Text.Json;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Schemas.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Framework;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        /// <summary>
        /// Gets the reports with query.
        /// </summary>
        /// <param name="queryID">The query ID.</param>
        /// <returns></returns>
        public List<string> GetReportsWithQuery(string queryID)
        {
            // Keeps only Item1, the ReportID, of each tuple, in the order the rows came back, so
            // the IDs line up with the rows that GetReportsWithQueryKvp returns.
            var UnderlyingReports = GetReportsWithQueryKvp(queryID);

            var UnderlyingReportIDs = new List<string>();
            foreach (var UnderlyingReport in UnderlyingReports)
            {
                UnderlyingReportIDs.Add(UnderlyingReport.Item1);
            }

            return UnderlyingReportIDs;
        }

        /// <summary>
        /// Gets the reports with query.
        /// </summary>
        /// <param name="queryID">The query ID.</param>
        /// <returns></returns>
        public List<Tuple<string, string, string, string, string, bool>> GetReportsWithQueryKvp(string queryID)
        {
            // The IsEnabled guard means the message is only built and written when debug logging
            // is on; every Start and End message in this file uses the same pattern.
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetReportsWithQueryKvp");
            }
            var SqlQuery = "";
            try
            {
                // SQLStatements builds the statement from queryID. An empty result means there is
                // nothing to run, and the method returns null rather than an empty list, so
                // callers must handle both.
                SqlQuery = SQLStatements.GetReportsWithQuery(queryID);

                if (String.IsNullOrEmpty(SqlQuery))
                {
                    return null;
                }

                var ReportsToReturn = new List<Tuple<string, string, string, string, string, bool>>();

                // A null table from ExecuteReadSQL is treated as "no rows" and gives an empty
                // list, which is different from the null returned when no SQL could be built.
                var MetaDataRows = sqlQuery.ExecuteReadSQL(SqlQuery, QueryConnection);
                if (MetaDataRows == null)
                {
                    return ReportsToReturn;
                }

                foreach (DataRow Row in MetaDataRows.Rows)
                {
                    try
                    {
                        // The tuple slots are filled in this order: Item1 ReportID, Item2
                        // ReportName, Item3 InternalName, Item4 UpdatedDate (typed string), Item5
                        // UpdatedBy, Item6 Hidden. Callers index by position, so reordering these
                        // reads changes what callers get.
                        var ReportID = GetDataRowField<string>(Row, "ReportID");
                        var ReportName = GetDataRowField<string>(Row, "ReportName");
                        var InternalName = GetDataRowField<string>(Row, "InternalName");
                        var UpdatedDate = GetDateTimeDataRowField(Row, "UpdatedDate");
                        var UpdatedBy = GetDataRowField<string>(Row, "UpdatedBy");
                        var Hidden = GetDataRowField<bool>(Row, "Hidden");

                        ReportsToReturn.Add(new Tuple<string, string, string, string, string, bool>(ReportID, ReportName, InternalName, UpdatedDate, UpdatedBy, Hidden));
                    }
                    catch (Exception Ex)
                    {
                        // A failure on one row is logged and rethrown, which ends the loop. No
                        // partial list is returned; the outer catch then records the message and
                        // throws again.
                        log.LogError(Ex, string.Empty);
                        throw;

                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + ReportsToReturn.Count + " reports from the database.");
                }

                return ReportsToReturn;
            }
            catch (Exception Ex)
            {
                // SQLErrorMessage keeps the text of the last failure on the provider instance, so
                // a caller that catches the rethrown exception can still read the message later.
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;

            }
            finally
            {
                // The finally block runs on the null return, the empty return, the normal return
                // and the rethrow, so the End message is logged on every path.
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetReportsWithQuery");
                }
            }
        }

        /// <summary>
        /// Gets the report containers with report.
        /// </summary>
        /// <param name="reportID">The report ID.</param>
        /// <returns></returns>
        public List<Tuple<string, string, string, bool>> GetReportContainersWithReportKvp(string reportID)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetReportContainersWithReportKvp");
            }
            var SqlQuery = "";
            try
            {
                // Same contract as GetReportsWithQueryKvp: null when no statement is produced, an
                // empty list when the read returns no table, otherwise one tuple per row.
                SqlQuery = SQLStatements.GetReportContainersWithReportKvp(reportID);

                if (String.IsNullOrEmpty(SqlQuery))
                {
                    return null;
                }

                var ReportContainersToReturn = new List<Tuple<string, string, string, bool>>();

                // Unlike the filter readers below, this method and GetReportsWithQueryKvp do not
                // check QueryConnection for null before running the read.
                var MetaDataRows = sqlQuery.ExecuteReadSQL(SqlQuery, QueryConnection);
                if (MetaDataRows == null)
                {
                    return ReportContainersToReturn;
                }

                foreach (DataRow Row in MetaDataRows.Rows)
                {
                    try
                    {
                        // Tuple order is Item1 ReportContainerID, Item2 ReportContainerName, Item3
                        // InternalName, Item4 Hidden.
                        var ReportContainerID = GetDataRowField<string>(Row, "ReportContainerID");
                        var ReportContainerName = GetDataRowField<string>(Row, "ReportContainerName");
                        var InternalName = GetDataRowField<string>(Row, "InternalName");
                        var Hidden = GetDataRowField<bool>(Row, "Hidden");

                        ReportContainersToReturn.Add(new Tuple<string, string, string, bool>(ReportContainerID, ReportContainerName, InternalName, Hidden));
                    }
                    catch (Exception Ex)
                    {
                        log.LogError(Ex, string.Empty);
                        throw;

                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + ReportContainersToReturn.Count + " report containers from the database.");
                }

                return ReportContainersToReturn;
            }
            catch (Exception Ex)
            {
                // Records the failure message on the instance before rethrowing, matching the
                // other readers.
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetReportContainersWithReportKvp");
                }
            }
        }

        /// <summary>
        /// Gets the filters.
        /// </summary>
        /// <returns></returns>
        public List<Filter> GetFilters()
        {
            // The parameterless overload passes true, so it includes inactive filters.
            return GetFilters(true);
        }

        /// <summary>
        /// Gets the filters.
        /// </summary>
        /// <param name="IncludeInactiveFilters">if set to <c>true</c> [include inactive filters].</param>
        /// <returns></returns>
        public List<Filter> GetFilters(bool IncludeInactiveFilters)
        {
            string SqlQuery = String.Empty;
            try
            {
                // Checked before any SQL is built. Because the throw is inside the try, the outer
                // catch also stores this message in SQLErrorMessage.
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                // Only filters of FilterType.Standard are requested; IncludeInactiveFilters is
                // passed on to the statement builder.
                SqlQuery = SQLStatements.GetFilters(IncludeInactiveFilters, FilterType.Standard);

                if (String.IsNullOrEmpty(SqlQuery))
                {
                    return null;
                }

                var PromptsToReturn = new List<Filter>();

                var MetaDataRows = sqlQuery.ExecuteReadSQL(SqlQuery, QueryConnection);
                if (MetaDataRows == null)
                {
                    return PromptsToReturn;
                }

                foreach (DataRow Row in MetaDataRows.Rows)
                {
                    try
                    {
                        // SystemElementNoOverride is read as bool? so a null column stays null
                        // instead of becoming false; the other flags are read as plain bool.
                        var FilterXML = GetDataRowField<string>(Row, "FilterXML");
                        var Folder = GetDataRowField<string>(Row, "FolderID");
                        var CustomerID = GetDataRowField<string>(Row, "CustomerID");
                        var IsSystemElement = GetDataRowField<bool>(Row, "IsSystemElement");
                        var SystemElementNoOverride = GetDataRowField<bool?>(Row, "SystemElementNoOverride");
                        var Hidden = GetDataRowField<bool>(Row, "Hidden");

                        // The XML gives the base Filter, and the column values assigned next
                        // overwrite whatever the XML held for Folder, CustomerID, IsSystemElement,
                        // SystemElementNoOverride and Hidden. Where the two differ, the columns
                        // win.
                        var PromptToReturn = StringFunctions.Deserialize<Filter>(FilterXML);
                        PromptToReturn.Folder = Folder;
                        PromptToReturn.CustomerID = CustomerID;
                        PromptToReturn.IsSystemElement = IsSystemElement;
                        PromptToReturn.SystemElementNoOverride = SystemElementNoOverride;
                        PromptToReturn.Hidden = Hidden;

                        var FilterGroupId = GetDataRowField<string>(Row, "FilterGroupId");
                        var FilterGroupName = GetDataRowField<string>(Row, "FilterGroupName");
                        var FilterGroupDescription = GetDataRowField<string>(Row, "FilterGroupDescription");
                        // The group sort order is read as Int16 and copied into the filter group
                        // further down only if that group survives the check below.
                        var FilterGroupSortOrder = GetDataRowField<Int16>(Row, "FilterGroupSortOrder");
                        var FilterGroupOpenByDefault = GetDataRowField<bool>(Row, "FilterGroupOpenByDefault");

                        var QueryXML = GetDataRowField<string>(Row, "QueryXML");

                        // QueryTypeID is parsed for every row, even when QueryXML is empty and the
                        // parsed value will not be used.
                        var QueryType = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(GetDataRowField<string>(Row, "QueryTypeID"));
                        // When QueryXML is empty, Query is left as it came out of FilterXML, and
                        // QueryTypeID plays no further part.
                        if (!String.IsNullOrEmpty(QueryXML))
                        {
                            // QueryTypeID picks the class to deserialize into: MDX to
                            // QueryDefinition, SQL to DatabaseQueryDefinition, AppInsight to
                            // AppInsightsQueryDefinition, DAX to DaxQueryDefinition. A new query
                            // type needs a branch here and in the two readers below.
                            if (QueryType == QueryType.MDX)
                            {
                                var Query = StringFunctions.Deserialize<QueryDefinition>(QueryXML);
                                PromptToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.SQL)
                            {
                                var Query = StringFunctions.Deserialize<DatabaseQueryDefinition>(QueryXML);
                                PromptToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.AppInsight)
                            {
                                var Query = StringFunctions.Deserialize<AppInsightsQueryDefinition>(QueryXML);
                                PromptToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.DAX)
                            {
                                var Query = StringFunctions.Deserialize<DaxQueryDefinition>(QueryXML);
                                PromptToReturn.Query = Query;
                            }
                            else
                            {
                                // Any other type with non-empty QueryXML throws. The per-row catch
                                // logs it and rethrows, so one such row fails the whole GetFilters
                                // call.
                                throw new ApplicationException("Unknown query type when reading filter from the database.");
                            }
                        }

                        // Group rule: a blank FilterGroupId clears the group. A non-blank ID
                        // refreshes Name, Description, SortOrder and OpenByDefault from the
                        // columns, but only if FilterXML already held a group. For example, ID
                        // "G1" with a group in the XML takes the column values; ID "G1" with no
                        // group in the XML stays null.
                        if (String.IsNullOrWhiteSpace(FilterGroupId))
                        {
                            PromptToReturn.FilterGroup = null;
                        }
                        else if (PromptToReturn.FilterGroup != null)
                        {
                            PromptToReturn.FilterGroup.Name = FilterGroupName;
                            PromptToReturn.FilterGroup.Description = FilterGroupDescription;
                            PromptToReturn.FilterGroup.SortOrder = FilterGroupSortOrder;
                            PromptToReturn.FilterGroup.OpenByDefault = FilterGroupOpenByDefault;
                        }

                        // The filter is added only after its query and group are settled, so the
                        // list never holds a half-built filter.
                        PromptsToReturn.Add(PromptToReturn);

                    }
                    catch (Exception Ex)
                    {
                        log.LogError(Ex, string.Empty);
                        throw;

                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + PromptsToReturn.Count + " filters from the database.");
                }

                // The count in the debug message above equals the number of rows read, because any
                // failing row throws instead of being skipped.
                return PromptsToReturn;
            }
            catch (Exception Ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;

            }
        }

        /// <summary>
        /// Gets the individual filters for the specified report.
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public List<ReportContentDefinition.FilterAssociation> GetFiltersForReport(string reportId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetFiltersForReport");
            }
            var SqlQuery = String.Empty;
            try
            {
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                // Restricted to FilterType.Standard filters linked to reportId; the same null and
                // empty-list return rules apply.
                SqlQuery = SQLStatements.GetFiltersForReport(reportId, FilterType.Standard);

                if (String.IsNullOrEmpty(SqlQuery))
                {
                    return null;
                }

                var FiltersToReturn = new List<FilterAssociation>();

                var MetaDataRows = sqlQuery.ExecuteReadSQL(SqlQuery, QueryConnection);
                if (MetaDataRows == null)
                {
                    return FiltersToReturn;
                }

                foreach (DataRow Row in MetaDataRows.Rows)
                {
                    try
                    {
                        // Besides the columns GetFilters reads, this row also carries UpdatedDate,
                        // UpdatedBy and FilterSortOrder.
                        var FilterXML = GetDataRowField<string>(Row, "FilterXML");
                        var Folder = GetDataRowField<string>(Row, "FolderID");
                        var UpdatedDate = GetDateTimeDataRowField(Row, "UpdatedDate");
                        var UpdatedBy = GetDataRowField<string>(Row, "UpdatedBy");
                        var IsSystemElement = GetDataRowField<bool>(Row, "IsSystemElement");
                        var SystemElementNoOverride = GetDataRowField<bool?>(Row, "SystemElementNoOverride");
                        var Hidden = GetDataRowField<bool>(Row, "Hidden");
                        var FilterSortOrder = GetDataRowField<Int16>(Row, "FilterSortOrder");
                        var FilterGroupId = GetDataRowField<string>(Row, "FilterGroupId");
                        var FilterGroupName = GetDataRowField<string>(Row, "FilterGroupName");
                        var FilterGroupDescription = GetDataRowField<string>(Row, "FilterGroupDescription");
                        var FilterGroupSortOrder = GetDataRowField<Int16>(Row, "FilterGroupSortOrder");
                        var FilterGroupOpenByDefault = GetDataRowField<bool>(Row, "FilterGroupOpenByDefault");

                        // Same overlay as GetFilters: the XML is deserialized first, then Folder,
                        // IsSystemElement, SystemElementNoOverride and Hidden are replaced with
                        // column values.
                        var FilterToReturn = StringFunctions.Deserialize<Filter>(FilterXML);
                        FilterToReturn.Folder = Folder;
                        FilterToReturn.IsSystemElement = IsSystemElement;
                        FilterToReturn.SystemElementNoOverride = SystemElementNoOverride;
                        FilterToReturn.Hidden = Hidden;

                        var QueryXML = GetDataRowField<string>(Row, "QueryXML");
                        var QueryType = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(GetDataRowField<string>(Row, "QueryTypeID"));
                        if (!String.IsNullOrEmpty(QueryXML))
                        {
                            // Same dispatch by QueryTypeID as in GetFilters, with the same rule
                            // that an unknown type on non-empty QueryXML throws and aborts the
                            // read.
                            if (QueryType == QueryType.MDX)
                            {
                                var Query = StringFunctions.Deserialize<QueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.SQL)
                            {
                                var Query = StringFunctions.Deserialize<DatabaseQueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.AppInsight)
                            {
                                var Query = StringFunctions.Deserialize<AppInsightsQueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.DAX)
                            {
                                var Query = StringFunctions.Deserialize<DaxQueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else
                            {
                                throw new ApplicationException("Unknown query type when reading filter from the database.");
                            }
                        }

                        // Same group rule as GetFilters: a blank ID clears the group; otherwise an
                        // existing deserialized group gets its display fields from the columns.
                        if (String.IsNullOrWhiteSpace(FilterGroupId))
                        {
                            FilterToReturn.FilterGroup = null;
                        }
                        else if (FilterToReturn.FilterGroup != null)
                        {
                            FilterToReturn.FilterGroup.Name = FilterGroupName;
                            FilterToReturn.FilterGroup.Description = FilterGroupDescription;
                            FilterToReturn.FilterGroup.SortOrder = FilterGroupSortOrder;
                            FilterToReturn.FilterGroup.OpenByDefault = FilterGroupOpenByDefault;
                        }

                        // Each Filter is wrapped in a FilterAssociation, so this method returns
                        // associations rather than bare filters as the other readers do.
                        var ToReturn = new FilterAssociation(FilterToReturn);
                        FiltersToReturn.Add(ToReturn);

                    }
                    catch (Exception Ex)
                    {
                        log.LogError(Ex, string.Empty);
                        throw;

                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + FiltersToReturn.Count + " Filters from the database.");
                }

                return FiltersToReturn;
            }
            catch (Exception Ex)
            {
                // Failures, including the null-connection exception above, end up here before
                // being rethrown.
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;

            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetFiltersForReport");
                }
            }
        }

        /// <summary>
        /// Gets the individual filters for a FilterGroupId used when lazy loading a Filter Group.
        /// </summary>
        /// <param name="filterGroupIdToGet"></param>
        /// <returns></returns>
        public List<Filter> GetFiltersForFilterGroup(string filterGroupIdToGet)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetFiltersForFilterGroup");
            }
            var SqlQuery = String.Empty;
            try
            {
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                // The statement is built from the group ID alone, with no FilterType argument,
                // unlike the other two filter readers.
                SqlQuery = SQLStatements.GetFiltersForFilterGroup(filterGroupIdToGet);

                if (String.IsNullOrEmpty(SqlQuery))
                {
                    return null;
                }

                var FiltersToReturn = new List<Filter>();

                var MetaDataRows = sqlQuery.ExecuteReadSQL(SqlQuery, QueryConnection);
                if (MetaDataRows == null)
                {
                    return FiltersToReturn;
                }

                foreach (DataRow Row in MetaDataRows.Rows)
                {
                    try
                    {
                        var FilterXML = GetDataRowField<string>(Row, "FilterXML");
                        var Folder = GetDataRowField<string>(Row, "FolderID");
                        var CustomerID = GetDataRowField<string>(Row, "CustomerID");
                        var IsSystemElement = GetDataRowField<bool>(Row, "IsSystemElement");
                        var SystemElementNoOverride = GetDataRowField<bool?>(Row, "SystemElementNoOverride");
                        var Hidden = GetDataRowField<bool>(Row, "Hidden");
                        var FilterGroupId = GetDataRowField<string>(Row, "FilterGroupId");
                        var FilterGroupName = GetDataRowField<string>(Row, "FilterGroupName");
                        var FilterGroupDescription = GetDataRowField<string>(Row, "FilterGroupDescription");
                        var FilterGroupSortOrder = GetDataRowField<Int16>(Row, "FilterGroupSortOrder");
                        var FilterGroupOpenByDefault = GetDataRowField<bool>(Row, "FilterGroupOpenByDefault");

                        // Deserialized and overlaid the same way as in GetFilters, including
                        // CustomerID.
                        var FilterToReturn = StringFunctions.Deserialize<Filter>(FilterXML);
                        FilterToReturn.Folder = Folder;
                        FilterToReturn.CustomerID = CustomerID;
                        FilterToReturn.IsSystemElement = IsSystemElement;
                        FilterToReturn.SystemElementNoOverride = SystemElementNoOverride;
                        FilterToReturn.Hidden = Hidden;

                        var QueryXML = GetDataRowField<string>(Row, "QueryXML");

                        // The query type is parsed per row; it only matters when QueryXML below is
                        // non-empty.
                        var QueryType = global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(GetDataRowField<string>(Row, "QueryTypeID"));
                        if (!String.IsNullOrEmpty(QueryXML))
                        {
                            // Same mapping from QueryTypeID to query definition class as the other
                            // filter readers.
                            if (QueryType == QueryType.MDX)
                            {
                                var Query = StringFunctions.Deserialize<QueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.SQL)
                            {
                                var Query = StringFunctions.Deserialize<DatabaseQueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.AppInsight)
                            {
                                var Query = StringFunctions.Deserialize<AppInsightsQueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else if (QueryType == QueryType.DAX)
                            {
                                var Query = StringFunctions.Deserialize<DaxQueryDefinition>(QueryXML);
                                FilterToReturn.Query = Query;
                            }
                            else
                            {
                                // An unknown type throws here and fails the whole lazy load of the
                                // group.
                                throw new ApplicationException("Unknown query type when reading filter from the database.");
                            }
                        }

                        // The same group refresh applies. A group missing from FilterXML is not
                        // created from the columns, even though the rows were selected by group.
                        if (String.IsNullOrWhiteSpace(FilterGroupId))
                        {
                            FilterToReturn.FilterGroup = null;
                        }
                        else if (FilterToReturn.FilterGroup != null)
                        {
                            FilterToReturn.FilterGroup.Name = FilterGroupName;
                            FilterToReturn.FilterGroup.Description = FilterGroupDescription;
                            FilterToReturn.FilterGroup.SortOrder = FilterGroupSortOrder;
                            FilterToReturn.FilterGroup.OpenByDefault = FilterGroupOpenByDefault;
                        }

                        FiltersToReturn.Add(FilterToReturn);

                    }
                    catch (Exception Ex)
                    {
                        log.LogError(Ex, string.Empty);
                        throw;

                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + FiltersToReturn.Count + " Filters from the database.");
                }

                // The list is empty, not null, when the read returns no table, so a caller can
                // tell an empty group from an unbuildable statement.
                return FiltersToReturn;
            }
            catch (Exception Ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;

            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetFiltersForFilterGroup");
                }
            }
        }

        /// <summary>
        /// Saves the filter.
        /// </summary>
        /// <param name="Filter">The filter.</param>
        /// <returns></returns>
        public bool SaveFilter(Filter Filter)
        {
            // The single-argument overload passes false, so the version check always runs through
            // this path.
            return SaveFilter(Filter, false);
        }

        /// <summary>
        /// Saves the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="ignoreTimestamp">if set to <c>true</c> [ignore timestamp].</param>
        /// <returns></returns>
        public bool SaveFilter(Filter filter, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveFilter");
            }
            var SqlCommand = "";
            try
            {
                // Computed before validation and before the flag below is changed, so it reflects
                // the filter as passed in.
                var lastSaveIsDefault = IsLastSavedDefault(filter);
                if (!ignoreTimestamp)
                {
                    // Runs only when the caller did not ask to ignore timestamps;
                    // lastSaveIsDefault does not skip this check.
                    ValidateVersionElement(filter);
                }

                // Worked case: the caller passes ignoreTimestamp false and IsLastSavedDefault
                // returns true. ValidateVersionElement still runs above, yet the update below
                // receives true. Only false and false keeps the timestamp in the update.
                ignoreTimestamp |= lastSaveIsDefault;

                // IsNew chooses insert or update; ignoreTimestamp and _tmpLastSaved are passed
                // only to the update statement.
                if (filter.IsNew)
                {
                    // Save new object
                    SqlCommand = SQLStatements.InsertFilter(filter);
                }
                else
                {
                    // Update existing object
                    SqlCommand = SQLStatements.UpdateFilter(filter, _tmpLastSaved, ignoreTimestamp);
                }

                // No statement means nothing is executed, AddedReports and RemovedReports are
                // kept, and the caller gets false.
                if (String.IsNullOrEmpty(SqlCommand))
                {
                    return false;
                }

                // SaveVersionElement is given the filter and the SQL text, and its boolean result
                // decides both the return value and the list reset below.
                var ToReturn = SaveVersionElement(filter, SqlCommand);

                // The pending report changes are cleared only after a successful save, so a failed
                // save keeps them for a retry.
                if (ToReturn)
                {
                    filter.AddedReports.Clear();
                    filter.RemovedReports.Clear();
                }

                return ToReturn;
            }
            catch (Exception Ex)
            {
                // Stores the failure text in SQLErrorMessage and rethrows, so a failed save
                // surfaces as an exception rather than a false result.
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveFilter");
                }
            }
        }

        /// <summary>
        /// Gets the specified Filter.
        /// </summary>
        /// <param name="FilterID">The Filter ID.</param>
        /// <returns></returns>
        public Filter GetFilter(string FilterID)
        {
            // Passes false for both flags to the three-argument GetFilter.
            return GetFilter(FilterID, false, false);
        }

        /// <summary>
        /// Gets the specified Filter without its report.
        /// </summary>
        /// <param name="FilterID">The Filter ID.</param>
        /// <returns></returns>
        public Filter GetFilterWithoutReports(string FilterID)
        {
            // Differs from GetFilter only in the third argument, which is true here.
            return GetFilter(FilterID, false, true);
        }
    }
}
