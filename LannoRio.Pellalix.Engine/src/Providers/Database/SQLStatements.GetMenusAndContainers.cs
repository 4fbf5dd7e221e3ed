/*
 * Builds SQL SELECT text for menus, menu groups, report containers with their contents and
 * filters, template groups and customizations, configs, stored query results and email templates.
 * No method runs a query; each one returns a string for a caller to execute. Every method has the
 * same shape: it logs a start message, assembles the statement, returns it, and logs an end
 * message from a finally block. Identifier arguments are embedded as quoted literals with single
 * quotes doubled, and a null argument becomes an empty literal. The methods share only the class's
 * log field and can be called in any order.
 */
using System;
using System.Text;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Returns one Menus row by ID. The table alias men qualifies ReportContainerID even though
        /// no join is made here, which matches the column text used in GetMenus. Columns are
        /// appended on one line with ", " separators, so the last column before FROM must carry a
        /// trailing space and no comma.
        /// </summary>
        public static string GetMenu(string MenuID)
        {
            log.LogDebug("Start GetMenu");
            // The catch only rethrows with the original stack. The try is there so the finally
            // block logs the end message whether building succeeds or throws.
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("MenuID, ");
                sql.Append("MenuName, ");
                sql.Append("MenuDescription, ");
                sql.Append("MenuSortOrder, ");
                sql.Append("MenuEnabled, ");
                sql.Append("MenuGroupID, ");
                sql.Append("MenuTypeID, ");
                sql.Append("MenuXML, ");
                sql.Append("men.ReportContainerID, ");
                sql.Append("MenuURL ");
                sql.AppendLine("FROM Menus men");
                // Doubling each single quote keeps the value inside one SQL literal: an ID of ab'c
                // becomes WHERE MenuID = 'ab''c'. For a null ID, ?. yields null and string
                // concatenation treats it as empty, giving WHERE MenuID = ''.
                sql.AppendLine("WHERE MenuID = '" + MenuID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetMenu");
            }
        }

        /// <summary>
        /// Returns one MenuGroups row by ID, including its audit columns. Unlike GetMenuGroups, it
        /// does not test DeletedDate, so a group marked deleted is still found by its ID.
        /// </summary>
        public static string GetMenuGroup(string MenuGroupID)
        {
            log.LogDebug("Start GetMenuGroup");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("MenuGroupID, ");
                sql.Append("MenuGroupName, ");
                sql.Append("InternalName, ");
                sql.Append("MenuGroupDescription, ");
                sql.Append("MenuGroupSortOrder, ");
                sql.Append("MenuGroupEnabled, ");
                sql.Append("ExposeInHeader, ");
                sql.Append("AutomaticRotation, ");
                sql.Append("AutomaticRotationDuration, ");
                sql.Append("AutomaticRefreshEachEntry, ");
                sql.Append("ManualNavigationEnabled, ");
                sql.Append("RefreshReportInterval, ");
                sql.Append("MenuGroupTypeID, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("Hidden, ");
                sql.Append("CreatedDate, ");
                sql.Append("FolderID, ");
                // Style 121 is SQL Server's ODBC canonical layout yyyy-mm-dd hh:mi:ss.mmm. The AS
                // clause returns the result under the original column name, so readers look it up
                // as UpdatedDate.
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate,"); //Do not use "+121" because of possible long milliseconds
                // UpdatedBy is the final column, so it ends with a space rather than a comma
                // before FROM.
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM MenuGroups");
                // Quoting and null handling match GetMenu: a null group ID produces WHERE
                // MenuGroupID = ''.
                sql.AppendLine("WHERE MenuGroupID = '" + MenuGroupID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetMenuGroup");
            }
        }

        /// <summary>
        /// Lists menus together with the name, internal name and hidden flag of each menu's report
        /// container. The left outer join keeps menus that have no matching container, and for
        /// those menus the three rep columns come back null.
        /// </summary>
        public static string GetMenus(string menuGroupID)
        {
            log.LogDebug("Start GetMenus");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("MenuID, ");
                sql.Append("MenuName, ");
                sql.Append("MenuDescription, ");
                sql.Append("MenuSortOrder, ");
                sql.Append("MenuEnabled, ");
                sql.Append("MenuDefault, ");
                sql.Append("MenuVisibility, ");
                sql.Append("MenuGroupID, ");
                sql.Append("MenuTypeID, ");
                // Both joined tables have a ReportContainerID column. Qualifying it with men and
                // aliasing it back gives the result a single column of that name, taken from the
                // menu.
                sql.Append("men.ReportContainerID as ReportContainerID, ");
                sql.Append("MenuURL, ");
                sql.Append("AssemblyUri, ");
                sql.Append("AssemblyStartupClass, ");
                sql.Append("MenuXML, ");
                sql.Append("men.CreatedDate, ");
                // These three columns use AppendLine, so the column list breaks onto new lines
                // here, and the commas still separate them. InternalName and ReportContainerHidden
                // describe the container, not the menu.
                sql.AppendLine("rep.ReportContainerName as ReportContainerName, ");
                sql.AppendLine("rep.InternalName as InternalName, ");
                sql.AppendLine("rep.Hidden as ReportContainerHidden ");
                sql.AppendLine("FROM Menus men");
                sql.AppendLine("LEFT OUTER JOIN ReportContainers rep");
                sql.AppendLine("on men.ReportContainerID = rep.ReportContainerID");
                // With a null or empty group ID, no WHERE clause is added and every menu is
                // returned. Replace is called without ?. here because the check has already ruled
                // out null.
                if (!string.IsNullOrEmpty(menuGroupID)) 
                    sql.AppendLine("WHERE MenuGroupID = '" + menuGroupID.Replace("'", "''") + "'");
                // ORDER BY follows the optional WHERE in both cases, so the statement is valid
                // with or without the filter.
                sql.AppendLine("ORDER BY MenuSortOrder");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetMenus");
            }
        }

        /// <summary>
        /// Lists all menu groups whose DeletedDate is null. It omits the Hidden, UpdatedDate and
        /// UpdatedBy columns that GetMenuGroup returns.
        /// </summary>
        public static string GetMenuGroups()
        {
            log.LogDebug("Start GetMenuGroups");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("MenuGroupID, ");
                sql.Append("MenuGroupName, ");
                sql.Append("InternalName, ");
                sql.Append("MenuGroupDescription, ");
                sql.Append("MenuGroupSortOrder, ");
                sql.Append("MenuGroupEnabled, ");
                sql.Append("MenuGroupTypeID, ");
                sql.Append("ExposeInHeader, ");
                sql.Append("AutomaticRotation, ");
                sql.Append("AutomaticRotationDuration, ");
                sql.Append("AutomaticRefreshEachEntry, ");
                sql.Append("ManualNavigationEnabled, ");
                sql.Append("RefreshReportInterval, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("CreatedDate, ");
                sql.Append("FolderID ");
                sql.AppendLine("FROM MenuGroups");
                sql.AppendLine("WHERE DeletedDate is null");
                // MenuGroupID is the second sort key, so groups with equal sort order still come
                // back in a fixed order: two groups at sort order 1 are ordered by ascending ID.
                sql.AppendLine("ORDER BY MenuGroupSortOrder, MenuGroupID ASC");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetMenuGroups");
            }
        }

        /// <summary>
        /// Returns one report container by ID, with its XML and DeletedDate. Deleted containers are
        /// not excluded, so the caller can see the DeletedDate value.
        /// </summary>
        public static string GetReportContainer(string ReportContainerID)
        {
            log.LogDebug("Start GetReportContainer");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ReportContainerID, ");
                sql.Append("ReportContainerName, ");
                sql.Append("InternalName, ");
                sql.Append("ReportContainerDescription, ");
                sql.Append("ReportContainerXML,");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("Hidden, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate, "); //Do not use "+121" because of possible long milliseconds
                sql.Append("FolderID ");
                sql.AppendLine("FROM ReportContainers");
                sql.AppendLine("WHERE ReportContainerID = '" + ReportContainerID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainer");
            }
        }

        /// <summary>
        /// Returns the content cells of one container. Each row gives a cell's grid row, column and
        /// spans, its alignment, margin, print options and XML, plus the name and flags of the
        /// report placed in that cell. The left outer join keeps cells whose ReportID has no
        /// Reports row, with the rep columns null.
        /// </summary>
        public static string GetReportContainerContents(string ReportContainerID)
        {
            log.LogDebug("Start GetReportContainerContents");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ReportContainerID, ");
                sql.Append("ContentRow, ");
                sql.Append("ContentColumn, ");
                sql.Append("ContentRowSpan, ");
                sql.Append("ContentColumnSpan, ");
                sql.Append("ContentHorizontalAlignment, ");
                sql.Append("ContentVerticalAlignment, ");
                sql.Append("ContentMargin, ");
                sql.Append("ContentPrintInclude, ");
                sql.Append("ContentPrintPageAfterBreak, ");
                sql.Append("ContentXML, ");
                sql.Append("rcc.CreatedDate, ");
                sql.Append("rcc.ReportID, ");
                sql.Append("rep.ReportName, ");
                sql.Append("rep.InternalName, ");
                sql.Append("rep.IsSystemElement, ");
                sql.Append("rep.SystemElementNoOverride, ");
                sql.Append("rep.Hidden ");
                sql.AppendLine("FROM ReportContainerContents rcc");
                sql.AppendLine("LEFT OUTER JOIN Reports rep");
                sql.AppendLine("ON rcc.ReportID = rep.ReportID");
                sql.AppendLine("WHERE ReportContainerID = '" + ReportContainerID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainerContents");
            }
        }

        /// <summary>
        /// Returns the filters linked directly to one container, each with its filter group. Both
        /// joins are left outer joins. A link to a missing filter keeps null filter columns, and a
        /// filter without a group keeps null group columns.
        /// </summary>
        public static string GetReportContainerFilters(string ReportContainerID)
        {
            log.LogDebug("Start GetReportContainerFilters");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ReportContainerID, ");
                sql.Append("rcfl.CreatedDate, ");
                sql.Append("rcfl.FilterID, ");
                sql.Append("filt.FilterName, ");
                sql.Append("filt.InternalName, ");
                sql.Append("FilterAllowMultiple, ");
                sql.Append("FilterAutoApply, ");
                // ISNULL turns a missing sort order into 0, so the column always carries a number.
                // A filter with no sort order reads as if it had 0.
                sql.Append("ISNULL(filt.FilterSortOrder, 0) as FilterSortOrder,");
                sql.Append("filt.FilterXML, ");
                // The group columns carry a FilterGroup prefix so they stay distinct from the
                // filter's own columns in the result, for example FilterGroupSortOrder next to
                // FilterSortOrder.
                sql.Append("filterGroup.Id as FilterGroupId, ");
                sql.Append("filterGroup.Name as FilterGroupName, ");
                sql.Append("filterGroup.Description as FilterGroupDescription, ");
                sql.Append("filterGroup.SortOrder as FilterGroupSortOrder, ");
                sql.Append("filterGroup.OpenByDefault as FilterGroupOpenByDefault ");
                sql.AppendLine("FROM ReportContainerFilterLinks rcfl");
                sql.AppendLine("LEFT OUTER JOIN Filters filt");
                sql.AppendLine("ON rcfl.FilterID = filt.FilterID");
                sql.AppendLine("LEFT OUTER JOIN FilterGroups filterGroup");
                sql.AppendLine("ON filt.FilterGroupID = filterGroup.Id");
                sql.AppendLine("WHERE ReportContainerID = '" + ReportContainerID?.Replace("'", "''") + "'");
                // Rows come back in alphabetical order by filter name, not by FilterSortOrder.
                sql.AppendLine("ORDER BY filt.FilterName");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainerFilters");
            }
        }

        /// <summary>
        /// Returns the filters required by the reports placed in one container, walking from
        /// container contents to report-filter links to filters. No DISTINCT is applied, so a
        /// filter linked to two reports in the container appears twice. A content row whose report
        /// has no filter links yields one row with every column null.
        /// </summary>
        public static string GetReportContainerNeededFilters(string ReportContainerID)
        {
            log.LogDebug("Start GetReportContainerNeededFilters");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT ");
                sql.Append("rfl.FilterID, ");
                sql.Append("filt.FilterName, ");
                sql.Append("filt.InternalName, ");
                sql.Append("filt.FilterTypeID, ");
                sql.Append("filt.FilterSortOrder, ");
                sql.Append("filt.FilterXml ");
                sql.AppendLine("FROM dbo.ReportContainerContents rc");
                sql.AppendLine("LEFT OUTER JOIN ReportFilterLinks rfl");
                sql.AppendLine("ON rc.ReportID = rfl.ReportID");
                sql.AppendLine("LEFT OUTER JOIN Filters filt");
                sql.AppendLine("ON rfl.FilterID = filt.FilterID");
                sql.AppendLine("WHERE rc.ReportContainerID = '" + ReportContainerID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainerNeededFilters");
            }
        }

        /// <summary>
        /// Lists report containers whose DeletedDate is null, ordered by ID, and includes their XML
        /// only on request.
        /// </summary>
        public static string GetReportContainers(bool includeXml = false)
        {
            log.LogDebug("Start GetReportContainers");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ReportContainerID, ");
                sql.Append("ReportContainerName, ");
                sql.Append("InternalName, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("Hidden, ");
                // The optional column sits in the middle of the list with its own trailing comma,
                // so the statement is valid either way. With includeXml true the list reads
                // Hidden, ReportContainerXML, CreatedDate; with false it reads Hidden,
                // CreatedDate.
                if (includeXml) sql.Append("ReportContainerXML, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("FolderID ");
                sql.AppendLine("FROM ReportContainers");
                sql.AppendLine("WHERE DeletedDate is null");
                sql.AppendLine("ORDER BY ReportContainerID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainers");
            }
        }

        /// <summary>
        /// Returns non-deleted, non-system containers joined to the reports they hold, one row for
        /// each container and report pair. The string pieces are concatenated without line breaks,
        /// so each fragment must end in a space or comma before the next keyword begins.
        /// </summary>
        public static string GetReportContainersWithReports()
        {
            log.LogDebug("Start GetReportContainersWithReports");
            try
            {
                // The xml query method returns only the FilterAssociations element of each
                // container's XML as a fragment, not the whole document. Because r.IsSystemElement
                // = 0 is tested in WHERE on a left-joined table, a container with no reports has
                // null there and is dropped. Only containers holding at least one non-system
                // report appear.
                return "SELECT rc.ReportContainerID, " +
                "ReportContainerName, " +
                "rc.InternalName AS ReportContainerInternalName, " +
                "rc.Hidden as ReporContainerHidden, " +
                "rc.IsSystemElement AS ReportIsSystemElement, " +
                "ReportContainerXML.query('/ReportContainer/FilterAssociations') as FilterAssociations, " +
                "r.ReportID, " +
                "r.ReportName, " +
                "r.InternalName AS ReportInternalName, "+
                "r.Hidden as ReportHidden, " +
                "r.IsSystemElement AS ReportIsSystemElement FROM ReportContainers rc " +
                "LEFT OUTER JOIN ReportContainerContents rcc ON rc.ReportContainerID = rcc.ReportContainerID " +
                "LEFT OUTER JOIN Reports r ON rcc.ReportID = r.ReportID " +
                "WHERE rc.DeletedDate is NULL AND rc.IsSystemElement = 0 AND r.IsSystemElement = 0 ORDER BY ReportContainerInternalName";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainersWithReports");
            }
        }

        /// <summary>
        /// Returns non-deleted, non-system containers that use a given filter, either through a
        /// direct container link or through one of their reports. Rows multiply across the joins.
        /// For example, a container with 2 direct filter links and 3 content rows, each with one
        /// report filter link, yields 6 joined rows before WHERE narrows them.
        /// </summary>
        public static string GetReportContainersWithReportsAndFilters(string filterId)
        {
            log.LogDebug("Start GetReportContainersWithReportsAndFilters");
            try
            {
                // The escaped filterId is inserted twice so that either path can match; a null
                // filterId puts '' in both places. The IS NULL test on r.IsSystemElement keeps
                // joined rows that have no report, which a plain = 0 test would discard.
                return "SELECT rc.ReportContainerID, " +
                "ReportContainerName, " +
                "rc.InternalName AS ReportContainerInternalName, " +
                "rc.Hidden as ReportContainerHidden, " +
                "rc.IsSystemElement AS ReportContainerIsSystemElement, " +
                "ReportContainerXML.query('/ReportContainer/FilterAssociations') as FilterAssociations, " +
                "rcfl.FilterID AS ReportContainerFilterID, " +
                "FilterAllowMultiple, " +
                "r.ReportID, " +
                "r.ReportName, " +
                "r.InternalName AS ReportInternalName, " +
                "r.Hidden as ReportHidden, " +
                "r.IsSystemElement AS ReportIsSystemElement, " +
                "rfl.FilterID AS ReportFilterID " +
                "FROM ReportContainers rc " +
                "LEFT OUTER JOIN ReportContainerFilterLinks rcfl ON rc.ReportContainerID = rcfl.ReportContainerID " +
                "LEFT OUTER JOIN ReportContainerContents rcc ON rc.ReportContainerID = rcc.ReportContainerID " +
                "LEFT OUTER JOIN ReportFilterLinks rfl ON rcc.ReportID = rfl.ReportID " +
                "LEFT OUTER JOIN Reports r ON rcc.ReportID = r.ReportID " +
                $"WHERE rc.DeletedDate is NULL AND (rcfl.FilterID = '{filterId?.Replace("'", "''")}' OR rfl.FilterID = '{filterId?.Replace("'", "''")}') AND rc.IsSystemElement = 0 AND (r.IsSystemElement IS NULL OR r.IsSystemElement = 0) " +
                "ORDER BY ReportContainerInternalName";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainersWithReportsAndFilters");
            }
        }

        /// <summary>
        /// Lists non-deleted containers and always includes their XML. Compared with
        /// GetReportContainers(true), it omits Hidden and places the XML column right after the
        /// name.
        /// </summary>
        public static string GetReportContainersIncludingXml()
        {
            log.LogDebug("Start GetReportContainersIncludingXml");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ReportContainerID, ");
                sql.Append("ReportContainerName, ");
                sql.Append("ReportContainerXml, ");
                sql.Append("InternalName, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("FolderID ");
                sql.AppendLine("FROM ReportContainers");
                sql.AppendLine("WHERE DeletedDate is null");
                sql.AppendLine("ORDER BY ReportContainerID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetReportContainersIncludingXml");
            }
        }

        /// <summary>
        /// Lists every template group. With no WHERE clause, deleted groups are included along with
        /// their DeletedDate. With no ORDER BY, the row order is left to the database.
        /// </summary>
        public static string GetTemplateGroups()
        {
            log.LogDebug("Start GetTemplateGroups");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("TemplateGroupID, ");
                sql.Append("TemplateGroupName, ");
                sql.Append("InternalName, ");
                sql.Append("TemplateGroupDescription, ");
                sql.Append("TemplateGroupXML,");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate, "); //Do not use "+121" because of possible long milliseconds
                sql.Append("FolderID ");
                sql.AppendLine("FROM TemplateGroups");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateGroups");
            }
        }

        /// <summary>
        /// Returns one template group by ID, including a deleted one. Quote doubling and the
        /// null-to-'' rule are the same as in the other lookups by ID.
        /// </summary>
        public static string GetTemplateGroup(string templateGroupID)
        {
            log.LogDebug("Start GetTemplateGroup");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("TemplateGroupID, ");
                sql.Append("TemplateGroupName, ");
                sql.Append("InternalName, ");
                sql.Append("TemplateGroupDescription, ");
                sql.Append("TemplateGroupXML,");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate, "); //Do not use "+121" because of possible long milliseconds
                sql.Append("FolderID ");
                sql.AppendLine("FROM TemplateGroups");
                sql.AppendLine("WHERE TemplateGroupID = '" + templateGroupID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateGroup");
            }
        }

        /// <summary>
        /// Returns the folder-structure view rows for the folder marked as the TemplateGroup
        /// default, adding each row's CustomerID from Folders. It takes no argument, so the literal
        /// needs no escaping. The WHERE tests a column of the left-joined Folders table, so view
        /// rows without a matching folder have a null DefaultFolder and are excluded.
        /// </summary>
        public static string GetDefaultFolderForTemplateGroup()
        {
            log.LogDebug("Start GetDefaultFolderForTemplateGroup");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("Select fs.*, f.CustomerID");
                sql.AppendLine("From dbo.vPellalix_FolderStructure fs");
                sql.AppendLine("LEFT OUTER JOIN Folders f on (fs.FolderId = f.FolderId)");
                // Append is used here rather than AppendLine, so the text ends without a newline;
                // this does not change the SQL.
                sql.Append("WHERE f.DefaultFolder = 'TemplateGroup'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetDefaultFolderForTemplateGroup");
            }
        }

        /// <summary>
        /// Lists all template customizations, deleted ones included, with no ordering.
        /// </summary>
        public static string GetTemplateCustomizations()
        {
            log.LogDebug("Start GetTemplateCustomizations");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("TemplateCustomizationID, ");
                sql.Append("TemplateID, ");
                sql.Append("TemplateVersion, ");
                sql.Append("TemplateCustomizationXML,");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                // The converted UpdatedDate is the last column, so it ends with a space and no
                // comma before FROM.
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate "); //Do not use "+121" because of possible long milliseconds
                sql.AppendLine("FROM TemplateCustomizations");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateCustomizations");
            }
        }

        /// <summary>
        /// Returns one template customization by ID; a null ID yields WHERE TemplateCustomizationID
        /// = ''.
        /// </summary>
        public static string GetTemplateCustomization(string templateCustomizationID)
        {
            log.LogDebug("Start GetTemplateCustomization");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("TemplateCustomizationID, ");
                sql.Append("TemplateID, ");
                sql.Append("TemplateVersion, ");
                sql.Append("TemplateCustomizationXML,");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate "); //Do not use "+121" because of possible long milliseconds
                sql.AppendLine("FROM TemplateCustomizations");
                sql.AppendLine("WHERE TemplateCustomizationID = '" + templateCustomizationID?.Replace("'", "''") + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateCustomization");
            }
        }

        /// <summary>
        /// Returns every Configs row, with no filter and no ordering.
        /// </summary>
        public static string GetConfigs()
        {
            log.LogDebug("Start GetConfigs");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ConfigId, ");
                sql.Append("Type, ");
                sql.Append("ObjectType, ");
                // The missing space after this comma is harmless, because the comma alone
                // separates the columns.
                sql.Append("EvalTag,");
                sql.Append("SettingsKey, ");
                sql.Append("SettingsValue, ");
                sql.Append("EditType ");
                sql.AppendLine("FROM Configs");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetConfigs");
            }
        }

        /// <summary>
        /// Returns the stored result of one query along with who created it and when. The
        /// interpolated literal uses the same quote doubling as the concatenated lookups, and a
        /// null queryId yields QueryId = ''. The trailing spaces on the last two lines do not
        /// affect the statement.
        /// </summary>
        public static string GetQueryResult(string queryId)
        {
            log.LogDebug("Start GetQueryResult");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("QueryResult, ");
                sql.Append("CreatedDate, ");
                sql.Append("CreatedBy ");
                sql.AppendLine("FROM QueryResults ");
                sql.AppendLine($"WHERE QueryId = '{queryId?.Replace("'", "''")}' ");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetQueryResult");
            }
        }

        /// <summary>
        /// Lists every email template. Here UpdatedDate is returned as stored, without the style
        /// 121 Convert applied to UpdatedDate in the other queries.
        /// </summary>
        public static string GetEmailTemplates()
        {
            log.LogDebug("Start GetEmailTemplates");
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("Id, ");
                sql.Append("Name, ");
                sql.Append("Description, ");
                sql.Append("MetaData,");
                sql.Append("Html, ");
                sql.Append("SortOrder, ");
                sql.Append("CreatedBy, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedBy, ");
                sql.Append("UpdatedDate ");
                sql.AppendLine("FROM EmailTemplates");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                log.LogDebug("End GetEmailTemplates");
            }
        }
    }
}
