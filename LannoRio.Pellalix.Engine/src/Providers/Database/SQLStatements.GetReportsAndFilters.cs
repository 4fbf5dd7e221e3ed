/*
 * Builds SQL Server query text for reports, report containers, menu groups, filters, folders,
 * images and HTML and tile templates; each method returns a string and does not run it. Most
 * methods build the statement in a fresh StringBuilder. The column list is written with Append and
 * a trailing ", " so it stays on one line, then FROM, JOIN, WHERE and ORDER BY clauses are added
 * with AppendLine. Caller-supplied ids go through EscapeSqlLiteral and are then wrapped in single
 * quotes as string literals. Most methods wrap the build in a try/catch/finally that rethrows
 * unchanged and writes Start and End debug entries to the shared log. No state is kept between
 * calls, so the methods can be called in any order.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using System;
using System.Text;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {

        /// <summary>
        /// Returns sql to select all reports
        /// </summary>
        public static string GetReports()
        {
            // Checking IsEnabled first skips the logging call when debug output is off. The
            // matching End entry sits in finally, so it is written whether the build returns or
            // throws.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReports");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // AppendLine puts SELECT on its own line; the columns that follow use Append, so
                // they all land on the next line separated by ", ".
                sbSQL.AppendLine("SELECT");
                sbSQL.Append("ReportID, ");
                sbSQL.Append("ReportName, ");
                sbSQL.Append("InternalName, ");
                sbSQL.Append("ReportXML, ");
                sbSQL.Append("IsSystemElement, ");
                sbSQL.Append("SystemElementNoOverride, ");
                sbSQL.Append("CreatedDate, ");
                sbSQL.Append("DeletedDate, ");
                sbSQL.Append("ReportDescription, ");
                // The AS alias keeps the converted column named UpdatedDate, so readers that look
                // the column up by that name still find it after the Convert.
                sbSQL.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("ReportTypeID, ");
                sbSQL.Append("FolderID, ");
                sbSQL.Append("ReportLastPublished, ");
                // The last column has no comma but keeps a trailing space; without it the next
                // append would run the name into the keyword, giving "QueryIDFROM Reports".
                sbSQL.Append("QueryID ");
                sbSQL.AppendLine("FROM Reports");
                // A non-null DeletedDate marks a soft-deleted report, so only live rows are
                // returned.
                sbSQL.AppendLine("WHERE DeletedDate is null");
                sbSQL.AppendLine("ORDER BY ReportID");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                // A bare throw rethrows the same exception with its original stack trace, and the
                // finally block still logs End first.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReports");
            }
        }

        /// <summary>
        /// Returns sql to select all reports with few fields
        /// </summary>
        public static string GetReportsLite()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportsLite");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("ReportID, ");
                sbSQL.Append("ReportName, ");
                sbSQL.Append("InternalName, ");
                // Hidden is selected here but not in GetReports, while ReportXML is left out, so
                // the two methods give different column sets for the same table.
                sbSQL.Append("Hidden, ");
                sbSQL.Append("ReportDescription ");
                sbSQL.AppendLine("FROM Reports");
                sbSQL.AppendLine("WHERE DeletedDate is null");
                sbSQL.AppendLine("ORDER BY ReportID");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportsLite");
            }
        }

        /// <summary>
        /// Returns sql to select all reports with the specified query id
        /// </summary>
        public static string GetReportsWithQuery(string queryID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportsWithQuery");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("ReportID, ");
                sbSQL.Append("ReportName, ");
                sbSQL.Append("InternalName, ");
                sbSQL.Append("ReportXML, ");
                sbSQL.Append("Hidden, ");
                // UpdatedDate is selected raw here, without the Convert used in GetReports.
                sbSQL.Append("UpdatedDate, ");
                sbSQL.Append("UpdatedBy ");
                sbSQL.AppendLine("FROM Reports");
                sbSQL.AppendLine("WHERE DeletedDate is null");
                // The query id is escaped and placed between single quotes, so QueryID is compared
                // as a string literal; combined with the DeletedDate check, only live reports
                // bound to that query come back.
                sbSQL.AppendLine("AND QueryID = '" + EscapeSqlLiteral(queryID) + "'");
                sbSQL.AppendLine("ORDER BY ReportID");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportsWithQuery");
            }
        }

        /// <summary>
        /// Returns sql to select all reports containers with the specified report id
        /// </summary>
        public static string GetReportContainersWithReportKvp(string reportID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportContainersWithReportKvp");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("a.ReportContainerID, ");
                sbSQL.Append("a.ReportContainerName, ");
                sbSQL.Append("a.InternalName, ");
                sbSQL.Append("a.Hidden ");
                sbSQL.AppendLine("FROM ReportContainers a");
                // This is an inner join, so a container appears only when it has at least one
                // content row. A container holding the same report in two live content rows comes
                // back twice, since there is no DISTINCT.
                sbSQL.AppendLine("JOIN [dbo].[ReportContainerContents] b");
                sbSQL.AppendLine("ON a.ReportContainerID = b.ReportContainerID");
                // DeletedDate is checked on both the container and the content row, so deleting
                // either one hides the container from this result.
                sbSQL.AppendLine("WHERE a.DeletedDate is null and b.DeletedDate is null");
                sbSQL.AppendLine("AND ReportID = '" + EscapeSqlLiteral(reportID) + "'");
                sbSQL.AppendLine("ORDER BY ReportContainerID");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportContainersWithReportKvp");
            }
        }

        /// <summary>
        /// Returns sql to select all menu groups with the specified report container id
        /// </summary>
        public static string GetMenusWithReportContainerKvp(string reportContainerID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetMenusWithReportContainerKvp");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // DISTINCT collapses rows multiplied by the join; a menu group with three Menus
                // rows pointing at the same container would otherwise be returned three times.
                sbSQL.AppendLine("SELECT DISTINCT");
                sbSQL.Append("a.MenuGroupID, ");
                sbSQL.Append("a.MenuGroupName, ");
                sbSQL.Append("a.InternalName, ");
                sbSQL.Append("a.Hidden ");
                sbSQL.AppendLine("FROM MenuGroups a");
                sbSQL.AppendLine("JOIN [dbo].[Menus] b");
                sbSQL.AppendLine("ON a.MenuGroupID = b.MenuGroupID");
                // Only the group's DeletedDate is tested; no condition is placed on the Menus rows
                // beyond the container id.
                sbSQL.AppendLine("WHERE a.DeletedDate is null");
                sbSQL.AppendLine("AND b.ReportContainerID = '" + EscapeSqlLiteral(reportContainerID) + "'");
                sbSQL.AppendLine("ORDER BY a.MenuGroupID");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetMenusWithReportContainerKvp");
            }
        }

        /// <summary>
        /// Returns sql to select all reports with the specified filter id
        /// </summary>
        public static string GetReportsWithFilter(string filterID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportsWithFilter");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("b.ReportID, ");
                sbSQL.Append("b.ReportName, ");
                sbSQL.Append("b.InternalName, ");
                sbSQL.Append("b.ReportDescription, ");
                sbSQL.Append("b.IsSystemElement, ");
                sbSQL.Append("b.SystemElementNoOverride, ");
                sbSQL.Append("Convert(DateTime,b.UpdatedDate,121) AS UpdatedDate ");
                // The query starts from the link table and inner-joins Reports, so only reports
                // linked to this filter are returned.
                sbSQL.AppendLine("FROM ReportFilterLinks a");
                sbSQL.AppendLine("JOIN [dbo].Reports b");
                sbSQL.AppendLine("ON a.[ReportID] = b.[ReportID]");
                // The deleted check applies to the report only; link rows are taken as they stand.
                sbSQL.AppendLine("WHERE b.DeletedDate is null");
                sbSQL.AppendLine("AND a.FilterID = '" + EscapeSqlLiteral(filterID) + "'");
                // Rows are ordered by report name rather than by id as in GetReports.
                sbSQL.AppendLine("ORDER BY b.ReportName");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportsWithFilter");
            }
        }

        /// <summary>
        /// Returns sql to select all report containers with the specified filter id
        /// </summary>
        public static string GetReportContainersWithFilter(string filterID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportContainersWithFilter");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("b.ReportContainerID, ");
                sbSQL.Append("b.ReportContainerName, ");
                sbSQL.Append("b.InternalName, ");
                sbSQL.Append("b.ReportContainerXML, ");
                sbSQL.Append("b.FolderID, ");
                sbSQL.Append("b.IsSystemElement, ");
                sbSQL.Append("b.SystemElementNoOverride ");
                // Same pattern as GetReportsWithFilter but over the container link table; only
                // containers linked to the filter and not deleted are returned, ordered by name.
                sbSQL.AppendLine("FROM ReportContainerFilterLinks a");
                sbSQL.AppendLine("JOIN [dbo].ReportContainers b");
                sbSQL.AppendLine("ON a.[ReportContainerID] = b.[ReportContainerID]");
                sbSQL.AppendLine("WHERE b.DeletedDate is null");
                sbSQL.AppendLine("AND a.FilterID = '" + EscapeSqlLiteral(filterID) + "'");
                sbSQL.AppendLine("ORDER BY b.ReportContainerName");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportContainersWithFilter");
            }
        }

        /// <summary>
        /// Returns sql to select the specified filter
        /// </summary>
        public static string GetFilter(string filterID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFilter");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("FilterID, ");
                sbSQL.Append("FilterName, ");
                // Unqualified columns such as FilterName must exist in only one of the joined
                // tables, or SQL Server rejects the statement as ambiguous. Names found in several
                // tables carry the filt or quer prefix.
                sbSQL.Append("filt.InternalName, ");
                sbSQL.Append("FilterDescription, ");
                sbSQL.Append("CachePolicy, ");
                sbSQL.Append("FilterXML, ");
                // Filters and Queries both have IsSystemElement and SystemElementNoOverride, so
                // the Filter and Query prefixes in the aliases keep the two pairs apart as
                // distinct result columns.
                sbSQL.Append("filt.IsSystemElement as FilterIsSystemElement, ");
                sbSQL.Append("filt.SystemElementNoOverride as FilterSystemElementNoOverride, ");
                sbSQL.Append("filt.Hidden as FilterHidden, ");
                sbSQL.Append("filt.CreatedDate, ");
                sbSQL.Append("filt.DeletedDate, ");
                sbSQL.Append("FilterTypeID, ");
                sbSQL.Append("filt.FolderID, ");
                sbSQL.Append("filt.QueryID, ");
                sbSQL.Append("filt.FilterGroupId, ");
                sbSQL.Append("Convert(DateTime,filt.UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("filt.UpdatedBy, ");
                sbSQL.Append("filt.Active, ");
                sbSQL.Append("QueryXML, ");
                sbSQL.Append("QueryTypeID, ");
                sbSQL.Append("quer.IsSystemElement as QueryIsSystemElement, ");
                sbSQL.Append("quer.SystemElementNoOverride as QuerySystemElementNoOverride, ");
                sbSQL.Append("filt.CustomerID, ");
                sbSQL.Append("filterGroup.Name as FilterGroupName, ");
                sbSQL.Append("filterGroup.Description as FilterGroupDescription, ");
                sbSQL.Append("filterGroup.SortOrder as FilterGroupSortOrder, ");
                sbSQL.Append("filterGroup.OpenByDefault as FilterGroupOpenByDefault ");
                sbSQL.AppendLine("FROM Filters filt");
                // LEFT OUTER JOIN keeps a filter that has no query or no group; the query and
                // group columns then come back NULL.
                sbSQL.AppendLine("LEFT OUTER JOIN Queries quer");
                sbSQL.AppendLine("ON filt.QueryID = quer.QueryID");
                sbSQL.AppendLine("LEFT OUTER JOIN FilterGroups filterGroup");
                sbSQL.AppendLine("ON filt.FilterGroupID = filterGroup.Id");
                // There is no DeletedDate condition, so a deleted filter is still returned by id,
                // and the selected DeletedDate column lets the caller tell.
                sbSQL.AppendLine("WHERE FilterID = '" + EscapeSqlLiteral(filterID) + "'");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFilter");
            }
        }

        /// <summary>
        /// Returns sql to select all filters for a certain report
        /// </summary>
        public static string GetFiltersForReport(string reportID, FilterType filterType)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersForReport");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("filt.FilterSortOrder, ");
                sbSQL.Append("filt.FilterID, ");
                sbSQL.Append("FilterName, ");
                sbSQL.Append("filt.InternalName, ");
                sbSQL.Append("FilterDescription, ");
                sbSQL.Append("filt.CachePolicy, ");
                sbSQL.Append("FilterXML, ");
                sbSQL.Append("filt.IsSystemElement, ");
                sbSQL.Append("filt.SystemElementNoOverride, ");
                sbSQL.Append("filt.Hidden, ");
                sbSQL.Append("filt.CreatedDate, ");
                sbSQL.Append("filt.DeletedDate, ");
                sbSQL.Append("FilterTypeID, ");
                sbSQL.Append("filt.FolderID, ");
                sbSQL.Append("filt.QueryID, ");
                sbSQL.Append("Convert(DateTime,filt.UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("filt.UpdatedBy, ");
                sbSQL.Append("filt.Active, ");
                sbSQL.Append("QueryXML, ");
                sbSQL.Append("QueryTypeID, ");
                sbSQL.Append("filterGroup.Id as FilterGroupId, ");
                sbSQL.Append("filterGroup.Name as FilterGroupName, ");
                sbSQL.Append("filterGroup.Description as FilterGroupDescription, ");
                sbSQL.Append("filterGroup.SortOrder as FilterGroupSortOrder, ");
                sbSQL.Append("filterGroup.OpenByDefault as FilterGroupOpenByDefault ");
                // The query starts from ReportFilterLinks, so each link row of the report can
                // yield one result row.
                sbSQL.AppendLine("FROM ReportFilterLinks rf ");
                sbSQL.AppendLine("LEFT OUTER JOIN Filters filt");
                sbSQL.AppendLine("ON rf.FilterID = filt.FilterID");
                sbSQL.AppendLine("LEFT OUTER JOIN Queries quer");
                sbSQL.AppendLine("ON filt.QueryID = quer.QueryID");
                sbSQL.AppendLine("LEFT OUTER JOIN FilterGroups filterGroup");
                sbSQL.AppendLine("ON filt.FilterGroupID = filterGroup.Id");
                // No DeletedDate condition applies to links or filters here, so deleted filters
                // linked to the report are included.
                sbSQL.AppendLine("WHERE rf.ReportID = '" + EscapeSqlLiteral(reportID) + "'");
                // This condition is on filt, so a link whose FilterID matches no filter drops out.
                // Its FilterTypeID is NULL, and NULL never equals a literal, so the LEFT JOIN to
                // Filters acts like an inner join.
                sbSQL.Append("AND filt.FilterTypeID = '");
                // FilterType.Standard maps to 'STANDARD', and any other FilterType value maps to
                // 'CONTEXT'.
                if (filterType == FilterType.Standard)
                    sbSQL.Append("STANDARD");
                else
                    sbSQL.Append("CONTEXT");
                // This closes the quote opened on the AND line; the line break lets ORDER BY start
                // on a fresh line.
                sbSQL.AppendLine("'");
                sbSQL.AppendLine("ORDER BY FilterName");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersForReport");
            }
        }

        /// <summary>
        /// Returns sql to select all filters with full text search switch
        /// </summary>
        public static string GetFiltersWithFulltextSearch()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersWithFulltextSearch");

            // The try holds only a return of a constant string, yet finally still runs after it,
            // so End is logged as in the other methods.
            try
            {
                // CROSS APPLY FilterXML.nodes('/Filter') turns each filter's root Filter element
                // into a row, and value reads its SwitchToFullText attribute as text. A missing
                // attribute yields NULL, which fails the = 'true' test. The derived table is
                // needed because a column alias cannot be used in the WHERE of the same SELECT,
                // and DISTINCT folds repeats.
                return "SELECT DISTINCT FilterId, FilterName, SwitchToFullText FROM(SELECT FilterId, filtername, xmlData.value('@SwitchToFullText', 'VARCHAR(8000)') AS SwitchToFullText FROM filters CROSS APPLY FilterXML.nodes('/Filter') AS QueryRows(xmlData)) temp WHERE SwitchToFullText = 'true'";
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersWithFulltextSearch");
            }
        }


        /// <summary>
        /// Returns sql to select all filters for a certain filter group
        /// </summary>
        public static string GetFiltersForFilterGroup(string filterGroupId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersForFilterGroup");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("FilterID, ");
                sbSQL.Append("FilterName, ");
                sbSQL.Append("filt.InternalName, ");
                sbSQL.Append("FilterDescription, ");
                sbSQL.Append("CachePolicy, ");
                sbSQL.Append("FilterXML, ");
                sbSQL.Append("filt.IsSystemElement, ");
                sbSQL.Append("filt.SystemElementNoOverride, ");
                sbSQL.Append("filt.Hidden, ");
                sbSQL.Append("filt.CreatedDate, ");
                sbSQL.Append("filt.DeletedDate, ");
                sbSQL.Append("FilterTypeID, ");
                sbSQL.Append("filt.FolderID, ");
                sbSQL.Append("filt.QueryID, ");
                sbSQL.Append("Convert(DateTime,filt.UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("filt.UpdatedBy, ");
                sbSQL.Append("filt.Active, ");
                sbSQL.Append("filt.CustomerID, ");
                sbSQL.Append("filterGroup.Id as FilterGroupId, ");
                sbSQL.Append("filterGroup.Name as FilterGroupName, ");
                sbSQL.Append("filterGroup.Description as FilterGroupDescription, ");
                sbSQL.Append("filterGroup.SortOrder as FilterGroupSortOrder, ");
                sbSQL.Append("filterGroup.OpenByDefault as FilterGroupOpenByDefault ");
                // The LEFT JOIN matches on the same group id the WHERE filters by, so the group
                // columns are filled for each row whenever that group row exists.
                sbSQL.AppendLine("FROM Filters filt");
                sbSQL.AppendLine("LEFT OUTER JOIN FilterGroups filterGroup");
                sbSQL.AppendLine("ON filt.FilterGroupID = filterGroup.Id");
                // FilterGroupID here resolves to the filter's column, since FilterGroups keys on
                // Id. No DeletedDate or Active condition is applied, so deleted and inactive
                // filters in the group are returned too.
                sbSQL.AppendLine("WHERE FilterGroupID = '" + EscapeSqlLiteral(filterGroupId) + "'");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersForFilterGroup");
            }
        }

        /// <summary>
        /// Returns sql to select all filters
        /// </summary>
        public static string GetFilters(bool IncludeInactiveFilters, FilterType filterType)
        {
            // Unlike most methods here, no Start or End debug entries are written, though the
            // catch still rethrows unchanged.
            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("FilterID, ");
                sbSQL.Append("FilterName, ");
                sbSQL.Append("filt.InternalName, ");
                sbSQL.Append("FilterDescription, ");
                sbSQL.Append("filt.CachePolicy, ");
                sbSQL.Append("FilterXML, ");
                sbSQL.Append("filt.IsSystemElement, ");
                sbSQL.Append("filt.SystemElementNoOverride, ");
                sbSQL.Append("filt.Hidden, ");
                sbSQL.Append("filt.CreatedDate, ");
                sbSQL.Append("filt.DeletedDate, ");
                sbSQL.Append("FilterTypeID, ");
                sbSQL.Append("filt.FolderID, ");
                sbSQL.Append("Convert(DateTime,filt.UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("filt.UpdatedBy, ");
                sbSQL.Append("QueryXML, ");
                sbSQL.Append("QueryTypeID, ");
                // CustomerID is read from the query row here, while GetFilter reads it from the
                // filter row; a filter with no query gets NULL.
                sbSQL.Append("quer.CustomerID, ");
                sbSQL.Append("filterGroup.Id as FilterGroupId, ");
                sbSQL.Append("filterGroup.Name as FilterGroupName, ");
                sbSQL.Append("filterGroup.Description as FilterGroupDescription, ");
                sbSQL.Append("filterGroup.SortOrder as FilterGroupSortOrder, ");
                sbSQL.Append("filterGroup.OpenByDefault as FilterGroupOpenByDefault ");
                sbSQL.AppendLine("FROM Filters filt");
                sbSQL.AppendLine("LEFT OUTER JOIN Queries quer");
                sbSQL.AppendLine("ON filt.QueryID = quer.QueryID");
                sbSQL.AppendLine("LEFT OUTER JOIN FilterGroups filterGroup");
                sbSQL.AppendLine("ON filt.FilterGroupID = filterGroup.Id");
                sbSQL.AppendLine("WHERE filt.DeletedDate is null");
                // FilterType.Standard writes 'STANDARD' and any other value writes 'CONTEXT', as
                // in GetFiltersForReport.
                sbSQL.Append("AND filt.FilterTypeID = '");
                if (filterType == FilterType.Standard)
                    sbSQL.Append("STANDARD");
                else
                    sbSQL.Append("CONTEXT");
                sbSQL.AppendLine("'");
                // Active = 0 marks an inactive filter, and NULL counts as active. The explicit is
                // null test is needed because NULL <> 0 is not true and would drop the row.
                // GetFilters(false, FilterType.Standard) therefore ends with the DeletedDate line,
                // then "AND filt.FilterTypeID = 'STANDARD'", then this Active line and the ORDER
                // BY.
                if (!IncludeInactiveFilters)
                    sbSQL.AppendLine("AND (filt.Active <> 0 OR filt.Active is null)");
                // FilterSortOrder is not in the select list; SQL Server allows ordering by it
                // because the query has no DISTINCT.
                sbSQL.AppendLine("ORDER BY FilterSortOrder");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns sql to select all Custom filters
        /// </summary>
        public static string GetCustomFilters()
        {
            // No debug entries are written here either; the result is limited to standard,
            // non-deleted filters whose XML marks them Custom.
            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("FilterID, ");
                sbSQL.Append("FilterName, ");
                sbSQL.Append("filt.InternalName, ");
                sbSQL.Append("FilterDescription, ");
                sbSQL.Append("FilterXML, ");
                sbSQL.Append("filt.IsSystemElement, ");
                sbSQL.Append("filt.SystemElementNoOverride, ");
                sbSQL.Append("filt.Hidden, ");
                sbSQL.Append("filt.CreatedDate, ");
                sbSQL.Append("filt.DeletedDate, ");
                sbSQL.Append("FilterTypeID, ");
                sbSQL.Append("filt.FolderID, ");
                sbSQL.Append("Convert(DateTime,filt.UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("filt.UpdatedBy, ");
                sbSQL.Append("QueryXML, ");
                sbSQL.Append("QueryTypeID, ");
                sbSQL.Append("quer.CustomerID ");
                sbSQL.AppendLine("FROM Filters filt");
                sbSQL.AppendLine("LEFT OUTER JOIN Queries quer");
                sbSQL.AppendLine("ON filt.QueryID = quer.QueryID");
                sbSQL.AppendLine("WHERE filt.DeletedDate is null");
                // The type is fixed to STANDARD rather than taken from a parameter, but it is
                // built with the same three appends as in GetFilters.
                sbSQL.Append("AND filt.FilterTypeID = '");
                sbSQL.Append("STANDARD");
                sbSQL.AppendLine("'");
                // value() requires a singleton path, hence the [1], which picks the FilterType
                // attribute of the first Filter element. A filter without that attribute yields
                // NULL and is excluded, and the match is against the exact text 'Custom'.
                sbSQL.AppendLine("AND (filterxml.value('(Filter/@FilterType)[1]', 'VARCHAR(8000)') = 'Custom')");
                sbSQL.AppendLine("ORDER BY FilterSortOrder");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
        }




        /// <summary>
        /// Returns sql to select all folders
        /// </summary>
        public static string GetFolders(string folderId = "", PellalixEntityType type = PellalixEntityType.Unknown)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFolders");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // The folder view is left-joined to Folders only to add CustomerID; a view row
                // with no matching folder keeps a NULL CustomerID.
                sbSQL.AppendLine("Select fs.*, f.CustomerID");
                sbSQL.AppendLine("From dbo.vPellalix_FolderStructure fs");
                sbSQL.AppendLine("LEFT OUTER JOIN Folders f on (fs.FolderId = f.FolderId)");
                // A null, empty or whitespace-only folderId writes no folder clause, so all
                // folders in the view are returned.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    // Append rather than AppendLine, with a trailing space, lets the next clause
                    // or the ORDER BY continue on the same line.
                    sbSQL.Append(string.Format("WHERE f.FolderId = '{0}' ", EscapeSqlLiteral(folderId)));
                }
                // PellalixEntityType.Unknown, the default, adds no entity condition at all.
                if (type != PellalixEntityType.Unknown)
                {
                    // The entity clause opens with AND when the folder clause has already written
                    // WHERE, and with WHERE otherwise, so the statement never holds two WHERE
                    // keywords.
                    if (!string.IsNullOrWhiteSpace(folderId))
                    {
                        // Folder entities are always kept alongside the requested type. Enum
                        // ToString gives the member name, so a type T yields "EntityType IN
                        // ('Folder', 'T')".
                        sbSQL.Append(string.Format("AND EntityType IN ('{0}', '{1}') ", PellalixEntityType.Folder.ToString(), type.ToString()));
                    } else
                    {
                        sbSQL.Append(string.Format("WHERE EntityType IN ('{0}', '{1}') ", PellalixEntityType.Folder.ToString(), type.ToString()));
                    }
                        
                }
                
                // ISNULL(fs.FolderSortOrder, 999) sorts folders without a sort order as if they
                // had 999, after those with lower values. Ties fall through to parent, internal
                // name and caption.
                sbSQL.AppendLine("order by fs.Level, ISNULL(fs.FolderSortOrder, 999), fs.ParentFolder, fs.InternalName, fs.FolderCaption");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFolders");
            }
        }

        /// <summary>
        /// Returns a fixed select over the extended folder view with no parameters; nothing is
        /// built, so there is no try block and only Start is logged.
        /// </summary>
        public static string GetCompareFrameworksFolders()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetCompareFrameworksFolders");
            return "SELECT * FROM dbo.vPellalix_FolderStructure_Ext1";
        }

        /// <summary>
        /// Returns sql to select the specified folder
        /// </summary>
        public static string GetFolder(string folderId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFolder");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // Columns are listed explicitly, and UpdatedDate is returned without the Convert
                // used elsewhere.
                sbSQL.AppendLine("Select FolderID, FolderCaption, ParentFolder, CreatedDate, DeletedDate, DefaultFolder, FolderDescription, FolderSortOrder, UpdatedDate, CustomerID, InternalName, IsSystemElement, SystemElementNoOverride ");
                sbSQL.AppendLine("From dbo.Folders");
                // There is no DeletedDate condition, so a deleted folder is still found by its id.
                sbSQL.Append(string.Format("WHERE FolderId = '{0}' ", EscapeSqlLiteral(folderId)));

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFolder");
            }
        }



        /// <summary>
        /// Returns sql to select the specified image
        /// </summary>
        public static string GetImage(string ImageID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetImage");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("ImageID, ");
                sbSQL.Append("ImageName, ");
                sbSQL.Append("InternalName, ");
                sbSQL.Append("ImageDescription, ");
                sbSQL.Append("Image, ");
                sbSQL.Append("IsSystemElement, ");
                sbSQL.Append("SystemElementNoOverride, ");
                sbSQL.Append("CreatedDate, ");
                sbSQL.Append("DeletedDate, ");
                sbSQL.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate, ");
                sbSQL.Append("UpdatedBy, ");
                sbSQL.Append("FolderID, ");
                sbSQL.Append("MimeType, ");
                sbSQL.Append("IncludeInApp ");
                sbSQL.AppendLine("FROM Images");
                // The image is matched by id alone with no DeletedDate condition, so a deleted
                // image is still returned.
                sbSQL.AppendLine("WHERE ImageID = '" + EscapeSqlLiteral(ImageID) + "'");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetImage");
            }
        }

        /// <summary>
        /// Returns sql to select all images
        /// </summary>
        public static string GetImages()
        {
            // A call to GetImages() with no arguments binds to this parameterless overload,
            // because C# prefers a candidate that needs no default values. It forwards false, so
            // all live images are returned.
            return GetImages(false);
        }

        /// <summary>
        /// Returns sql to select all images
        /// </summary>
        public static string GetImages(bool OnlyAppImages = false)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetImages");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.AppendLine("SELECT");
                sbSQL.Append("ImageID, ");
                sbSQL.Append("ImageName, ");
                sbSQL.Append("InternalName, ");
                sbSQL.Append("ImageDescription, ");
                sbSQL.Append("Image, ");
                sbSQL.Append("IncludeInApp, ");
                sbSQL.Append("IsSystemElement, ");
                sbSQL.Append("SystemElementNoOverride, ");
                sbSQL.Append("CreatedDate, ");
                sbSQL.Append("DeletedDate, ");
                sbSQL.Append("FolderID, ");
                sbSQL.Append("MimeType ");
                sbSQL.AppendLine("FROM Images");
                sbSQL.AppendLine("WHERE DeletedDate is null");
                // When OnlyAppImages is true, only rows whose IncludeInApp is 1 are kept, in
                // addition to the DeletedDate condition.
                if (OnlyAppImages)
                    sbSQL.AppendLine("AND IncludeInApp = 1");
                sbSQL.AppendLine("ORDER BY ImageID");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetImages");
            }
        }

        /// <summary>
        /// Returns sql to select all html templates
        /// </summary>
        public static string GetHtmlTemplates(string Id = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetHtmlTemplates");

            try
            {
                StringBuilder sbSQL = new StringBuilder();
                // The derived table t shreds each report's XML. Every HtmlTemplate element under a
                // presenter whose xsi:type is TemplatePresenter becomes a row holding the report's
                // id and InternalName and the element's ID attribute. The LEFT JOIN gives one row
                // per template per referencing report, and one row with NULL ReportID and
                // InternalName for an unreferenced template. Reports are not filtered by
                // DeletedDate.
                sbSQL.Append("SELECT HtmlTemplates.HtmlTemplateID, HtmlTemplateName, HtmlTemplateDescription, HtmlTemplate, HtmlTemplateType, PreviewImage, HtmlTemplates.IsSystemElement, HtmlTemplates.SystemElementNoOverride, HtmlTemplates.CreatedDate, HtmlTemplates.UpdatedDate, LastUpdatedBy, t.ReportID, t.InternalName FROM HtmlTemplates LEFT OUTER JOIN (SELECT     Reports.ReportID,     Reports.InternalName,     xmlData.value('@ID', 'VARCHAR(8000)') as HtmltemplateID FROM Reports CROSS APPLY ReportXML.nodes('/Report/Regions/ReportRegion/Presenter[@xsi:type=\"TemplatePresenter\"]/HtmlTemplate') as ReportRows(xmlData) ) t ON t.HtmltemplateID = HtmlTemplates.HtmlTemplateID ");
                // A null or empty Id returns every template; otherwise one template is returned,
                // possibly over several rows, one for each report using it.
                if(!string.IsNullOrEmpty(Id))
                    sbSQL.AppendLine($"WHERE HtmlTemplates.HtmlTemplateId = '{EscapeSqlLiteral(Id)}'");
                sbSQL.AppendLine("ORDER BY HtmlTemplateId");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetHtmlTemplates");
            }
        }

        /// <summary>
        /// Returns sql to select all tile templates
        /// </summary>
        public static string GetTileTemplates(string Id = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetTileTemplates");

            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // This follows the same shredding pattern as GetHtmlTemplates, matching
                // TileTemplate elements under presenters whose xsi:type is TilePresenter. The
                // t.InternalName column is the report's name, not the template's.
                sbSQL.Append("SELECT TileTemplates.TileTemplateID, TileTemplateName, TileTemplateDescription, FolderID, TileTemplateXml,  TileTemplates.IsSystemElement, TileTemplates.SystemElementNoOverride, TileTemplates.CreatedDate, TileTemplates.UpdatedDate, UpdatedBy, t.ReportID, t.InternalName FROM TileTemplates LEFT OUTER JOIN (SELECT     Reports.ReportID,     Reports.InternalName,     xmlData.value('@ID', 'VARCHAR(8000)') as TileTemplateID FROM Reports CROSS APPLY ReportXML.nodes('/Report/Regions/ReportRegion/Presenter[@xsi:type=\"TilePresenter\"]/TileTemplate') as ReportRows(xmlData) ) t ON t.TileTemplateID = TileTemplates.TileTemplateID ");
                // A null or empty Id leaves out the WHERE, so every tile template is listed; the
                // select above ends in a space so the WHERE follows cleanly.
                if (!string.IsNullOrEmpty(Id))
                    sbSQL.AppendLine($"WHERE TileTemplates.TileTemplateId = '{EscapeSqlLiteral(Id)}'");
                sbSQL.AppendLine("ORDER BY TileTemplateId");

                return sbSQL.ToString();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetTileTemplates");
            }
        }

    }
}
