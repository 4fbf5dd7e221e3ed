/*
 * Reads filters, context filters, custom filters and images from the framework database, lists the
 * reports and report containers that use a filter, and deletes filters. Every method follows one
 * pattern: ask SQLStatements for a statement, return null (or false) when it is empty, run it
 * through sqlQuery on QueryConnection, and map each DataRow into objects. Most objects are
 * deserialized from a serialized text column, and row columns then overwrite their folder,
 * timestamp and system flags. Read methods log row failures, copy the message into SQLErrorMessage
 * and rethrow, while the delete methods swallow the exception and return false. GetFilter calls
 * GetReportsWithFilter and GetConnection to fill in dependent data, and SaveContextFilter works
 * with IsLastSavedDefault, ValidateVersionElement, the _tmpLastSaved field and SaveVersionElement.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Utilities = Pellalix.Common.Utilities.Utilities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    using System.Collections.Generic;
    using ReportDefinition.FilterEntities;
    using ReportDefinition.Image;
    using ReportDefinition.ReportEntities;
    using Query.Definition;
    using Query;
    using Schemas.Database;

    //Load and manage state of a report definition from the database
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region IFilterProvider Members

        /// <summary>
        /// Loads one filter by ID and returns null when the statement is empty, the result is null
        /// or no row comes back. getConnection decides whether the filter query's connection object
        /// is resolved by ID. ignoreReports skips the extra database round trip that attaches the
        /// reports using this filter. Exceptions are logged, recorded in SQLErrorMessage and
        /// rethrown, so callers must handle both a null result and a throw.
        /// </summary>
        public Filter GetFilter(string FilterID, bool getConnection, bool ignoreReports = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetFilter");

            var strSQL = "";

            try
            {
                // A null or empty statement short-circuits to null before any database call is
                // made.
                strSQL = SQLStatements.GetFilter(FilterID);
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                if (result == null)
                    return null;

                // The body returns on its first pass, so only the first row is ever used and later
                // rows are ignored. The return null after the loop covers an empty table.
                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var strFilterXML = GetDataRowField<string>(oData, "FilterXML");
                        var strFolderID = GetDataRowField<string>(oData, "FolderID");
                        var filterLastSaved = GetDateTimeDataRowField(oData, "UpdatedDate");
                        var filterLastSavedBy = GetDataRowField<string>(oData, "UpdatedBy");
                        var CustomerID = GetDataRowField<string>(oData, "CustomerID");
                        var FilterGroupId = GetDataRowField<string>(oData, "FilterGroupId");
                        var FilterGroupName = GetDataRowField<string>(oData, "FilterGroupName");
                        var FilterGroupDescription = GetDataRowField<string>(oData, "FilterGroupDescription");
                        // The sort order is read as a 16-bit value and copied onto the filter
                        // group further down.
                        var FilterGroupSortOrder = GetDataRowField<short>(oData, "FilterGroupSortOrder");
                        var FilterGroupOpenByDefault = GetDataRowField<bool>(oData, "FilterGroupOpenByDefault");
                        var FilterIsSystemElement = GetDataRowField<bool>(oData, "FilterIsSystemElement");
                        // Read as a nullable bool so that a database null stays distinct from
                        // false. The query flags below are wrapped from plain bools instead, so
                        // they are never null.
                        var FilterSystemElementNoOverride = GetDataRowField<bool?>(oData, "FilterSystemElementNoOverride");
                        var FilterHidden = GetDataRowField<bool>(oData, "FilterHidden");

                        // The deserialized filter is only the base object. The assignments that
                        // follow replace its folder, timestamp, customer and visibility flags with
                        // the row's columns, so the table columns win over whatever was
                        // serialized.
                        Filter oFilter = StringFunctions.Deserialize<Filter>(strFilterXML);

                        oFilter.Folder = strFolderID;
                        oFilter.LastSaved = filterLastSaved;
                        oFilter.CustomerID = CustomerID;
                        oFilter.IsSystemElement = FilterIsSystemElement;
                        oFilter.SystemElementNoOverride = FilterSystemElementNoOverride;
                        oFilter.Hidden = FilterHidden;

                        var queryXML = GetDataRowField<string>(oData, "QueryXML");
                        // QueryTypeID arrives as text and is turned into the QueryType enum. This
                        // value picks which concrete query definition the query text is
                        // deserialized into.
                        var queryType =
                            global::Pellalix.Common.Utilities.Utilities.StringToEnum<QueryType>(
                                GetDataRowField<string>(oData, "QueryTypeID"));

                        //Populate Query if available depending on query type
                        if (!string.IsNullOrEmpty(queryXML))
                        {
                            // Each branch deserializes the same QueryXML text into a different
                            // definition type (MDX, SQL, AppInsight, DAX). It then copies the two
                            // query-level system flags from the row before attaching the query to
                            // the filter.
                            if (queryType == QueryType.MDX)
                            {
                                var oMDXQuery = StringFunctions.Deserialize<QueryDefinition>(queryXML);
                                oMDXQuery.IsSystemElement = GetDataRowField<bool>(oData, "QueryIsSystemElement");
                                oMDXQuery.SystemElementNoOverride =
                                    new bool?(GetDataRowField<bool>(oData, "QuerySystemElementNoOverride"));
                                oFilter.Query = oMDXQuery;
                            }
                            else if (queryType == QueryType.SQL)
                            {
                                var oSQLQuery = StringFunctions.Deserialize<DatabaseQueryDefinition>(queryXML);
                                oSQLQuery.IsSystemElement = GetDataRowField<bool>(oData, "QueryIsSystemElement");
                                oSQLQuery.SystemElementNoOverride =
                                    new bool?(GetDataRowField<bool>(oData, "QuerySystemElementNoOverride"));
                                oFilter.Query = oSQLQuery;
                            }
                            else if (queryType == QueryType.AppInsight)
                            {
                                var oAppInsightsQuery = StringFunctions.Deserialize<AppInsightsQueryDefinition>(queryXML);
                                oAppInsightsQuery.IsSystemElement = GetDataRowField<bool>(oData, "QueryIsSystemElement");
                                oAppInsightsQuery.SystemElementNoOverride =
                                    new bool?(GetDataRowField<bool>(oData, "QuerySystemElementNoOverride"));
                                oFilter.Query = oAppInsightsQuery;
                            }
                            else if (queryType == QueryType.DAX)
                            {
                                var oDaxQuery = StringFunctions.Deserialize<DaxQueryDefinition>(queryXML);
                                oDaxQuery.IsSystemElement = GetDataRowField<bool>(oData, "QueryIsSystemElement");
                                oDaxQuery.SystemElementNoOverride =
                                    new bool?(GetDataRowField<bool>(oData, "QuerySystemElementNoOverride"));
                                oFilter.Query = oDaxQuery;
                            }
                            else
                            {
                                // An unrecognized type with non-empty query text fails the whole
                                // GetFilter call through the catch blocks below. When QueryXML is
                                // empty, this check and the connection lookup are skipped and the
                                // query stays as deserialized.
                                throw new ApplicationException("Unknown query type when reading filter from the database.");
                            }

                            //Populate Connection if available                                                
                            if (getConnection && oFilter.Query.Connection == null && !string.IsNullOrEmpty(oFilter.Query.ConnectionID))
                                oFilter.Query.Connection = GetConnection(oFilter.Query.ConnectionID);
                        }

                        // A blank FilterGroupId clears the group. Otherwise an existing
                        // deserialized group gets the row's name, description, sort order and open
                        // flag. If the deserialized filter has no group, none is created, so for
                        // example a row with group ID "G1" but no serialized group still leaves
                        // FilterGroup null.
                        if (string.IsNullOrWhiteSpace(FilterGroupId))
                            oFilter.FilterGroup = null;
                        else
                        {
                            if (oFilter.FilterGroup != null)
                            {
                                oFilter.FilterGroup.Name = FilterGroupName;
                                oFilter.FilterGroup.Description = FilterGroupDescription;
                                oFilter.FilterGroup.SortOrder = FilterGroupSortOrder;
                                oFilter.FilterGroup.OpenByDefault = FilterGroupOpenByDefault;
                            }
                        }

                        // The lookup uses the ID of the deserialized filter, not the FilterID
                        // argument. It returns null when its own statement is empty and an empty
                        // collection when nothing is found.
                        if (!ignoreReports)
                            oFilter.Reports = GetReportsWithFilter(oFilter.ID);
                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug($"Read Filter {FilterID} from the database.");
                        return oFilter;
                    }
                    catch (Exception ex)
                    {
                        // Logged here with an empty message and rethrown. The outer catch then
                        // records the message in SQLErrorMessage before rethrowing again.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                // SQLErrorMessage is provider-wide state that holds the text of the most recent
                // failure. Each failing call overwrites it, and a successful call does not clear
                // it.
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetFilter");
            }
        }

        /// <summary>
        /// Deletes by the filter's ID and returns true when the statement ran without throwing. An
        /// empty statement or any exception gives false. Because Filter.ID is read inside the try,
        /// a null argument also ends in false with its message in SQLErrorMessage.
        /// </summary>
        public bool DeleteFilter(Filter Filter)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteFilter");

            var strSQL = "";

            try
            {
                strSQL = SQLStatements.DeleteFilter(Filter.ID);
                if (string.IsNullOrEmpty(strSQL))
                    return false;

                sqlQuery.ExecuteWriteSQL(strSQL, QueryConnection, true);

                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteFilter");
            }
        }

        #endregion

        #region IReportProvider Members

        /// <summary>
        /// Builds light Report objects straight from columns instead of deserializing stored report
        /// definitions. ReportName becomes Caption and InternalName becomes Name. An empty
        /// statement returns null, while a null result returns an empty collection, so callers must
        /// handle both.
        /// </summary>
        public ObservableCollection<Report> GetReportsWithFilter(string filterID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportsWithFilter");

            var strSQL = "";

            try
            {
                strSQL = SQLStatements.GetReportsWithFilter(filterID);
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var oReports = new ObservableCollection<Report>();

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);
                if (result == null)
                    return oReports;

                // Any failing row aborts the whole read: the partly filled collection is discarded
                // and the exception rethrown.
                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var reportID = GetDataRowField<string>(oData, "ReportId");
                        var internalName = GetDataRowField<string>(oData, "InternalName");
                        var reportName = GetDataRowField<string>(oData, "ReportName");
                        var reportDescription = GetDataRowField<string>(oData, "ReportDescription");
                        var lastSaved = GetDateTimeDataRowField(oData, "UpdatedDate");
                        var isSystemElement = GetDataRowField<bool>(oData, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(oData, "SystemElementNoOverride");

                        // Only identity, description, timestamp and system flags are set. All
                        // other report content stays at the defaults of a new Report.
                        var oReport = new Report
                        {
                            ID = reportID,
                            Caption = reportName,
                            Name = internalName,
                            Description = reportDescription,
                            LastSaved = lastSaved,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride
                        };
                        oReports.Add(oReport);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"Read {oReports.Count.ToString()} reports from the database.");
                return oReports;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportsWithFilter");
            }
        }

        #endregion

        #region IReportContainerProvider Members

        /// <summary>
        /// Returns the report containers that use the given filter. Like GetReportsWithFilter, it
        /// returns null on an empty statement and an empty collection on a null result.
        /// </summary>
        public ObservableCollection<ReportContainer> GetReportContainersWithFilter(string filterID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportContainersWithFilter");

            var strSQL = "";

            try
            {
                strSQL = SQLStatements.GetReportContainersWithFilter(filterID);
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                var oContainers = new ObservableCollection<ReportContainer>();
                if (result == null)
                    return oContainers;

                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var strReportXML = GetDataRowField<string>(oData, "ReportContainerXML");
                        var isSystemElement = GetDataRowField<bool>(oData, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(oData, "SystemElementNoOverride");
                        // The full container is deserialized, but only a few of its values are
                        // copied into the new object below.
                        var oReportContainer = StringFunctions.Deserialize<ReportContainer>(strReportXML);

                        // A fresh container keeps just ID, Caption, Name, Description and
                        // LastSaved from the deserialized one. The system flags come from the row
                        // columns rather than from the serialized container.
                        var oContainer = new ReportContainer
                        {
                            ID = oReportContainer.ID,
                            Caption = oReportContainer.Caption,
                            Name = oReportContainer.Name,
                            Description = oReportContainer.Description,
                            LastSaved = oReportContainer.LastSaved,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride
                        };
                        oContainers.Add(oContainer);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"Read {oContainers.Count.ToString()} report containers from the database.");
                return oContainers;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportContainersWithFilter");
            }
        }

        #endregion

        #region IFilterProvider 

        /// <summary>
        /// Returns the IDs that the full-text search statement selects, in result order and with
        /// duplicates kept. Unlike GetFilter, it refuses to run without a query connection.
        /// </summary>
        public List<string> GetFilterIdsWithFulltextSearch()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetFilterIdsWithFulltextSearch");

            var strSQL = "";

            try
            {
                // The guard throws inside the try, so its message is also stored in
                // SQLErrorMessage before the exception leaves the method.
                if (QueryConnection == null)
                    throw new Exception(
                        $"Cannot execute SQL without a valid query connection. The query connection is null.");

                strSQL = SQLStatements.GetFiltersWithFulltextSearch();
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var oIds = new List<string>();

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                if (result == null)
                    return oIds;

                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var filterId = GetDataRowField<string>(oData, "FilterId");
                        oIds.Add(filterId);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return oIds;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetFilterIdsWithFulltextSearch");
            }
        }

        #endregion

        #region IContextFilterProvider Members

        /// <summary>
        /// The parameterless overload passes true, so inactive context filters are included.
        /// </summary>
        public List<ContextFilter> GetContextFilters()
        {
            return GetContextFilters(true);
        }

        /// <summary>
        /// Reads every context filter the statement returns, optionally without the inactive ones.
        /// It maps each row the same way GetCustomFilters does, but deserializes to ContextFilter.
        /// </summary>
        public List<ContextFilter> GetContextFilters(bool IncludeInactiveContextFilters)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetContextFilters");

            var strSQL = "";

            try
            {
                if (QueryConnection == null)
                    throw new Exception(
                        $"Cannot execute SQL without a valid query connection. The query connection is null.");

                // Context filters are read through the shared GetFilters statement, narrowed by
                // FilterType.Context.
                strSQL = SQLStatements.GetFilters(IncludeInactiveContextFilters, FilterType.Context);
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var oFilters = new List<ContextFilter>();

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                if (result == null)
                    return oFilters;

                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        // This statement names its columns IsSystemElement,
                        // SystemElementNoOverride and Hidden, unlike the Filter-prefixed names in
                        // GetFilter. No UpdatedDate is read, so LastSaved keeps its deserialized
                        // value.
                        var strFilterXML = GetDataRowField<string>(oData, "FilterXML");
                        var strFolderID = GetDataRowField<string>(oData, "FolderID");
                        var isSystemElement = GetDataRowField<bool>(oData, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(oData, "SystemElementNoOverride");
                        var hidden = GetDataRowField<bool>(oData, "Hidden");

                        var oFilter = StringFunctions.Deserialize<ContextFilter>(strFilterXML);

                        oFilter.Folder = strFolderID;
                        oFilter.IsSystemElement = isSystemElement;
                        oFilter.SystemElementNoOverride = systemElementNoOverride;
                        oFilter.Hidden = hidden;

                        oFilters.Add(oFilter);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"Read {oFilters.Count.ToString()} ContextFilters from the database.");
                return oFilters;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetContextFilters");
            }
        }

        /// <summary>
        /// The single-argument overload keeps timestamp checking on by passing false.
        /// </summary>
        public bool SaveContextFilter(ContextFilter ContextFilter)
        {
            return SaveContextFilter(ContextFilter, false);
        }

        /// <summary>
        /// Inserts or updates a context filter and returns what SaveVersionElement reports for the
        /// statement. It returns false when no statement is produced, and rethrows exceptions after
        /// recording them in SQLErrorMessage.
        /// </summary>
        public bool SaveContextFilter(ContextFilter contextFilter, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveContextFilter");

            var strSQL = "";

            try
            {
                // Whether LastSaved still holds its default is captured before
                // ValidateVersionElement runs.
                bool LastSavedWasDefault = IsLastSavedDefault(contextFilter);

                if (!ignoreTimestamp)
                    ValidateVersionElement(contextFilter);
                // The update ignores the timestamp when the caller asked for it or when LastSaved
                // was default. For example, ignoreTimestamp false with a default LastSaved still
                // runs validation above, but then sends true to UpdateContextFilter. Passing true
                // skips validation altogether.
                ignoreTimestamp = ignoreTimestamp || LastSavedWasDefault;

                // IsNew chooses between insert and update. Only the update receives the
                // _tmpLastSaved field and the timestamp flag.
                if (contextFilter.IsNew)
                    strSQL = SQLStatements.InsertContextFilter(contextFilter);
                else
                    strSQL = SQLStatements.UpdateContextFilter(contextFilter, _tmpLastSaved, ignoreTimestamp);
                if (string.IsNullOrEmpty(strSQL))
                    return false;

                return SaveVersionElement(contextFilter, strSQL);
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveContextFilter");
            }
        }

        /// <summary>
        /// Loads one context filter with the same statement as GetFilter and keeps only the first
        /// row. It sets no query, group, customer or reports, and unlike GetFilter it requires a
        /// non-null query connection.
        /// </summary>
        public ContextFilter GetContextFilter(string ContextFilterID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetContextFilter");

            var strSQL = "";

            try
            {
                if (QueryConnection == null)
                    throw new Exception(
                        $"Cannot execute SQL without a valid query connection. The query connection is null.");

                // The shared GetFilter statement is used, which is why the columns below carry the
                // Filter prefix.
                strSQL = SQLStatements.GetFilter(ContextFilterID);
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                if (result == null)
                    return null;

                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var strFilterXML = GetDataRowField<string>(oData, "FilterXML");
                        var strFolderID = GetDataRowField<string>(oData, "FolderID");
                        // Unlike the list readers, this sets LastSaved from the row's UpdatedDate.
                        var contextFilterLastSaved = GetDateTimeDataRowField(oData, "UpdatedDate");
                        var contextFilterLastSavedBy = GetDataRowField<string>(oData, "UpdatedBy");
                        var FilterIsSystemElement = GetDataRowField<bool>(oData, "FilterIsSystemElement");
                        var FilterSystemElementNoOverride = GetDataRowField<bool?>(oData, "FilterSystemElementNoOverride");
                        var FilterHidden = GetDataRowField<bool>(oData, "FilterHidden");

                        var oContextFilter = StringFunctions.Deserialize<ContextFilter>(strFilterXML);

                        oContextFilter.Folder = strFolderID;
                        oContextFilter.LastSaved = contextFilterLastSaved;
                        oContextFilter.IsSystemElement = FilterIsSystemElement;
                        oContextFilter.SystemElementNoOverride = FilterSystemElementNoOverride;
                        oContextFilter.Hidden = FilterHidden;

                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug($"Read ContextFilter {ContextFilterID} from the database.");
                        return oContextFilter;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetContextFilter");
            }
        }

        /// <summary>
        /// Removes the context filter through the same DeleteFilter statement used for ordinary
        /// filters, keyed by ID. Its results and error handling match DeleteFilter: false on an
        /// empty statement or any exception.
        /// </summary>
        public bool DeleteContextFilter(ContextFilter ContextFilter)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteContextFilter");

            var strSQL = "";

            try
            {
                strSQL = SQLStatements.DeleteFilter(ContextFilter.ID);
                if (string.IsNullOrEmpty(strSQL))
                    return false;

                sqlQuery.ExecuteWriteSQL(strSQL, QueryConnection, true);

                return true;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteContextFilter");
            }
        }

        #endregion

        #region ICustomFilterProvider

        /// <summary>
        /// Reads all custom filters as plain Filter objects, with the same column mapping, null and
        /// empty-result rules as GetContextFilters. No query, group or reports are attached.
        /// </summary>
        public List<Filter> GetCustomFilters()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetCustomFilters");

            var strSQL = "";

            try
            {
                if (QueryConnection == null)
                    throw new Exception(
                        $"Cannot execute SQL without a valid query connection. The query connection is null.");

                strSQL = SQLStatements.GetCustomFilters();
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var oFilters = new List<Filter>();

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                if (result == null)
                    return oFilters;

                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var strFilterXML = GetDataRowField<string>(oData, "FilterXML");
                        var strFolderID = GetDataRowField<string>(oData, "FolderID");
                        var isSystemElement = GetDataRowField<bool>(oData, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(oData, "SystemElementNoOverride");
                        var hidden = GetDataRowField<bool>(oData, "Hidden");

                        var oFilter = StringFunctions.Deserialize<Filter>(strFilterXML);

                        oFilter.Folder = strFolderID;
                        oFilter.IsSystemElement = isSystemElement;
                        oFilter.SystemElementNoOverride = systemElementNoOverride;
                        oFilter.Hidden = hidden;

                        oFilters.Add(oFilter);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"Read {oFilters.Count.ToString()} CustomFilters from the database.");
                return oFilters;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetCustomFilters");
            }
        }

        #endregion

        #region IImageProvider Members

        /// <summary>
        /// This overload binds to GetImages(false) rather than to itself. C# prefers a candidate
        /// that needs no default arguments, so a call without arguments reaches this method and not
        /// the optional-parameter one.
        /// </summary>
        public List<Image> GetImages()
        {
            return GetImages(false);
        }

        /// <summary>
        /// Loads stored images. OnlyAppImages is passed to the statement to narrow the selection,
        /// and an empty statement returns null while a null result returns an empty list.
        /// </summary>
        public List<Image> GetImages(bool OnlyAppImages = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetImages");

            var strSQL = "";

            try
            {
                strSQL = SQLStatements.GetImages(OnlyAppImages);
                if (string.IsNullOrEmpty(strSQL))
                    return null;

                var oImages = new List<Image>();

                var result = sqlQuery.ExecuteReadSQL(strSQL, QueryConnection);

                if (result == null)
                    return oImages;

                foreach (DataRow oData in result.Rows)
                {
                    try
                    {
                        var imageID = GetDataRowField<string>(oData, "ImageID");

                        //The varbinary field from SQL Server holds the image as a hex string
                        var imageBinary = GetDataRowField<byte[]>(oData, "Image");
                        // The bytes are read as ASCII text, giving a string such as "0x4142" that
                        // later loses its first two characters. A null column makes GetString
                        // throw, and a string shorter than two characters makes Remove throw.
                        // Either way the read fails through the catch blocks.
                        string imageStr = System.Text.Encoding.ASCII.GetString(imageBinary);

                        var imageFolder = GetDataRowField<string>(oData, "FolderID");
                        var mimeType = GetDataRowField<string>(oData, "MimeType");
                        var imageName = GetDataRowField<string>(oData, "ImageName");
                        var internalName = GetDataRowField<string>(oData, "InternalName");
                        var imageDescription = GetDataRowField<string>(oData, "ImageDescription");
                        // IncludeInApp is stored as a short and converted to bool with
                        // Utilities.IntToBool.
                        var includeInApp = Utilities.IntToBool(GetDataRowField<short>(oData, "IncludeInApp"));
                        var updatedDate = GetDateTimeDataRowField(oData, "UpdatedDate");
                        var updatedBy = GetDataRowField<string>(oData, "UpdatedBy");
                        var isSystemElement = GetDataRowField<bool>(oData, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(oData, "SystemElementNoOverride");


                        // Caption comes from ImageName and Name from InternalName, matching the
                        // mapping used for reports above. Img is set separately after the hex text
                        // is decoded.
                        var oImage = new Image
                        {
                            ID = imageID,
                            Caption = imageName,
                            Name = internalName,
                            Description = imageDescription,
                            Folder = imageFolder,
                            MimeType = mimeType,
                            IncludeInApp = includeInApp,
                            LastSaved = updatedDate,
                            LastSavedBy = updatedBy,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride
                        };
                        
                        // Removes the leading "0x" from the hex string
                        oImage.Img = Utilities.HexStringToByteArray(imageStr.Remove(0, 2));


                        // One failing image aborts the whole list, because the row catch rethrows.
                        oImages.Add(oImage);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug($"Read {oImages.Count.ToString()} Images from the database.");
                return oImages;
            }
            catch (Exception e)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(e);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetImages");
            }
        }

        /// <summary>
        /// Delegates with false as the second argument.
        /// </summary>
        public bool SaveImage(Image Image)
        {
            return SaveImage(Image, false);
        }

        #endregion
    }
}
