/*
 * Reads, saves and deletes reports in the framework database, using SQL text from SQLStatements
 * that sqlQuery runs over QueryConnection. GetReportsLite builds light Report objects from
 * descriptor columns alone. GetReport deserializes the stored report XML and query XML, reconciles
 * filter associations with GetFiltersForReport, and attaches containers, input definitions and map
 * layers from shared lookups. SaveReport prunes hierarchy links, picks insert or update SQL and
 * passes it to SaveVersionElement. Most failures are stored in SQLErrorMessage and rethrown, but
 * DeleteReport returns false instead.
 */
using Microsoft.Extensions.Logging;

using Pellalix.Common;
using Pellalix.Common.Security;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider
    {
        #region Reports

        /// <summary>
        /// Retrieves the descriptors from the Enterprise database for all available Reports.
        /// </summary>
        /// <returns>All report descriptors from the database.</returns>
        public List<Report> GetReportsLite()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetReportsLite");
            }

            string sql = "";
            try
            {
                sql = SQLStatements.GetReportsLite();

                // An empty statement from SQLStatements makes the method return null, while a null
                // result table below gives an empty list, so callers must handle both.
                if (string.IsNullOrEmpty(sql)) { return null; }

                List<Report> reports = new List<Report>();
                DataTable reportTable = sqlQuery.ExecuteReadSQL(sql, QueryConnection, null, 0);
                // A null table yields an empty list rather than null, and a table with no rows
                // gives the same.
                if (reportTable == null)
                { return reports; }
                foreach (DataRow reportRow in reportTable.Rows)
                {
                    try
                    {
                        // The stored columns map onto Report properties: InternalName becomes Name
                        // and ReportName becomes Caption, with ReportID, ReportDescription and
                        // Hidden copied straight across.
                        string reportId = GetDataRowField<string>(reportRow, "ReportID");
                        string name = GetDataRowField<string>(reportRow, "InternalName");
                        string caption = GetDataRowField<string>(reportRow, "ReportName");
                        string description = GetDataRowField<string>(reportRow, "ReportDescription");
                        bool hidden = GetDataRowField<bool>(reportRow, "Hidden");
                        // A failure while building or adding one Report is logged and that row is
                        // skipped, so the rest still load; a failure reading the fields above
                        // reaches the outer handler, which logs and rethrows and ends the whole
                        // call.
                        try
                        {
                            Report report = new Report
                            {
                                ID = reportId,
                                Name = name,
                                Caption = caption,
                                Description = description,
                                Hidden = hidden
                            };
                            reports.Add(report);
                        }
                        catch (Exception err)
                        {
                            log.LogError($"GetReportsLite failed to load report '{reportId}' ({name})", err);
                        }
                    }
                    catch (Exception er)
                    {
                        log.LogError(er, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + reports.Count + " reports from the database.");
                }
                return reports;
            }
            catch (Exception er)
            {
                // The message is kept in SQLErrorMessage for the caller before the exception
                // propagates; the finally block still writes the end log entry.
                SQLErrorMessage = er.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetReportsLite");
                }
            }
        }

        /// <summary>
        /// Convenience overload that leaves the timestamp check switched on.
        /// </summary>
        public bool SaveReport(Report report)
        {
            return SaveReport(report, false);
        }

        /// <summary>
        /// Removes from HierarchyContextFilterLinks every link whose HierarchyUniqueName has no
        /// match among AvailableHierarchyContextFilterLinks; when the available list is empty
        /// nothing is removed at all. Example: links A, B, C against available A, C leaves A, C.
        /// </summary>
        private void ValidateReportBeforeSave(Report report)
        {
            if (report.AvailableHierarchyContextFilterLinks.Count > 0)
            {
                // Walking from the end keeps the indexes of links not yet visited valid when one
                // is removed.
                for (int i = report.HierarchyContextFilterLinks.Count - 1; i >= 0; i--)
                {
                    HierarchyContextFilterLink hierarchyContextFilterLink = report.HierarchyContextFilterLinks[i];
                    HierarchyContextFilterLink match = report.AvailableHierarchyContextFilterLinks.Where(p => p.HierarchyUniqueName == hierarchyContextFilterLink.HierarchyUniqueName).FirstOrDefault();
                    if (match == null)
                    {
                        report.HierarchyContextFilterLinks.Remove(hierarchyContextFilterLink);
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Saves a report to the database.
        /// </summary>
        /// <param name="report">The report to save to the database.</param>
        public bool SaveReport(Report report, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveReport");
            }

            string sql = "";
            try
            {
                //If the LastSaved Timestamp is MinValue (01/01/0001 00:00:00) then it's probably a new report or one that doesn't use the timestamp concurrency check, so don't check timestamps
                bool LastSavedIsDefault = IsLastSavedDefault(report);

                // The version check runs before LastSavedIsDefault is merged in, so a report whose
                // LastSaved is the MinValue string is still checked unless the caller passed true.
                if (ignoreTimestamp == false) { ValidateVersionElement(report); }
                ValidateReportBeforeSave(report);
                // From here on the flag is true if the caller asked to ignore timestamps or the
                // report has the default LastSaved; the update statement receives the merged
                // value.
                ignoreTimestamp = ignoreTimestamp || LastSavedIsDefault;

                // New reports take the insert statement, which gets neither the timestamp flag,
                // _tmpLastSaved nor the user name; existing ones take the update statement.
                if (report.IsNew)
                {
                    sql = SQLStatements.InsertReport(report);
                }
                else
                {

                    // _tmpLastSaved is a field of this provider, not a value read from the report
                    // in this method.
                    sql = SQLStatements.UpdateReport(report, _tmpLastSaved, ignoreTimestamp, this.UserName);
                }

                // An empty statement returns false without touching the database.
                if (string.IsNullOrEmpty(sql)) { return false; }

                // The result is whatever SaveVersionElement returns after being given the chosen
                // statement.
                return SaveVersionElement(report, sql);
            }
            catch (Exception er)
            {
                SQLErrorMessage = er.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveReport");
                }
            }
        }

        /// <summary>
        /// LastSaved is held as a string and compared with DateTime.MinValue.ToString(), which
        /// formats with the current culture, so a match needs the stored text in that same format;
        /// a null LastSaved gives false.
        /// </summary>
        private static bool IsLastSavedDefault(VersionControlElement element)
        {
            bool LastSavedIsDefault = false;
            if (element.LastSaved != null && element.LastSaved.Equals(DateTime.MinValue.ToString()))
            {
                LastSavedIsDefault = true;
            }
            return LastSavedIsDefault;
        }

        /// <summary>
        /// Retrieves a report from the database.
        /// </summary>
        /// <param name="reportID">Id of the report to retrieve.</param>
        /// <returns>The report with the specified ID. If the ID isn't found, null is returned.</returns>
        public Report GetReport(string reportID)
        {
            // Default overload: does not resolve the query connection and does load report
            // containers.
            return GetReport(reportID, getConnection: false, ignoreReportContainers: false);
        }

        public Report GetReport(string reportID, bool getConnection, bool ignoreReportContainers = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetReport");
            }

            string sql = "";
            try
            {
                // A null QueryConnection throws before any SQL is built; the outer handler records
                // it in SQLErrorMessage and rethrows.
                if (QueryConnection == null) { throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null."); }

                sql = SQLStatements.GetReport(reportID);

                // An empty statement yields null, the same result as a missing report.
                if (string.IsNullOrEmpty(sql)) { return null; }

                DataTable reportTable = sqlQuery.ExecuteReadSQL(sql, QueryConnection, null, 0);
                if (reportTable == null)
                { return null; }
                // The body returns from inside the loop, so only the first row is used and any
                // further rows are ignored; no rows falls through to return null.
                foreach (DataRow reportRow in reportTable.Rows)
                {
                    try
                    {
                        string reportXml = GetDataRowField<string>(reportRow, "ReportXML");
                        string folderId = GetDataRowField<string>(reportRow, "FolderID");
                        // UpdatedDate is read as a string and becomes LastSaved, the value
                        // IsLastSavedDefault later compares as text.
                        string lastSaved = GetDateTimeDataRowField(reportRow, "UpdatedDate");
                        bool isSystem = GetDataRowField<bool>(reportRow, "ReportIsSystemElement");
                        // Read as nullable so the report can keep an unset override distinct from
                        // false; the query flags below are read as plain bool.
                        bool? reportSystemElementNoOverride = GetDataRowField<bool?>(reportRow, "ReportSystemElementNoOverride");
                        bool hidden = GetDataRowField<bool>(reportRow, "Hidden");
                        // In General mode the XML text is rewritten in place through the ref
                        // argument before it is deserialized.
                        if (Mode == FrameworkMode.General)
                        {
                            TranslateGlobalVariables(ref reportXml);
                        }
                        Report report = StringFunctions.Deserialize<Report>(reportXml, null);
                        // Values from the database row replace whatever folder, LastSaved, system
                        // flags and hidden state the deserialized XML held.
                        report.Folder = folderId;
                        report.LastSaved = lastSaved;
                        report.IsSystemElement = isSystem;
                        report.SystemElementNoOverride = reportSystemElementNoOverride;
                        report.Hidden = hidden;

                        string queryXml = GetDataRowField<string>(reportRow, "QueryXML");
                        // The QueryTypeID text is converted to the QueryType enum and selects
                        // which definition class the query XML is read into.
                        QueryType queryType = GetDataRowField<string>(reportRow, "QueryTypeID").StringToEnum<QueryType>();
                        if (Mode == FrameworkMode.General)
                        {
                            if (!string.IsNullOrEmpty(queryXml))
                            {
                                TranslateGlobalVariables(ref queryXml);
                            }
                        }
                        // With no query XML the query steps are skipped and the report keeps any
                        // Query its own XML carried.
                        if (!string.IsNullOrEmpty(queryXml))
                        {
                            // Each supported type deserializes to its own definition class and
                            // takes its system flags from the Query columns; any other type
                            // throws, which is logged and rethrown.
                            if (queryType == LannoRio.Pellalix.Engine.Schemas.Database.QueryType.MDX)
                            {
                                QueryDefinition query = StringFunctions.Deserialize<QueryDefinition>(queryXml, null);
                                query.IsSystemElement = GetDataRowField<bool>(reportRow, "QueryIsSystemElement");
                                query.SystemElementNoOverride = GetDataRowField<bool>(reportRow, "QuerySystemElementNoOverride");
                                report.Query = query;
                            }
                            else if (queryType == LannoRio.Pellalix.Engine.Schemas.Database.QueryType.SQL)
                            {
                                DatabaseQueryDefinition query = StringFunctions.Deserialize<DatabaseQueryDefinition>(queryXml, null);
                                query.IsSystemElement = GetDataRowField<bool>(reportRow, "QueryIsSystemElement");
                                query.SystemElementNoOverride = GetDataRowField<bool>(reportRow, "QuerySystemElementNoOverride");
                                report.Query = query;
                            }
                            else if (queryType == LannoRio.Pellalix.Engine.Schemas.Database.QueryType.AppInsight)
                            {
                                AppInsightsQueryDefinition query = StringFunctions.Deserialize<AppInsightsQueryDefinition>(queryXml, null);
                                query.IsSystemElement = GetDataRowField<bool>(reportRow, "QueryIsSystemElement");
                                query.SystemElementNoOverride = GetDataRowField<bool>(reportRow, "QuerySystemElementNoOverride");
                                report.Query = query;
                            }
                            else if (queryType == LannoRio.Pellalix.Engine.Schemas.Database.QueryType.DAX)
                            {
                                DaxQueryDefinition query = StringFunctions.Deserialize<DaxQueryDefinition>(queryXml, null);
                                query.IsSystemElement = GetDataRowField<bool>(reportRow, "QueryIsSystemElement");
                                query.SystemElementNoOverride = GetDataRowField<bool>(reportRow, "QuerySystemElementNoOverride");
                                report.Query = query;
                            }
                            else
                            {
                                throw new ApplicationException("Unknown query type when reading report from the database.");
                            }
                            // The connection is fetched only when requested, not already present
                            // and a ConnectionID is set.
                            if (getConnection && report.Query.Connection == null && !String.IsNullOrEmpty(report.Query.ConnectionID))
                            {
                                report.Query.Connection = GetConnection(report.Query.ConnectionID);
                            }
                            report.Query.Reports = null;
                        }
                        //Load up the alternative views if there are any
                        foreach (AlternativeView view in report.AlternativeViews)
                        {
                            // Each alternative view is loaded through the default overload, so its
                            // connection is never resolved even when getConnection is true, and
                            // its own views load recursively.
                            Report reportView = GetReport(view.ReportID);
                            view.Report = reportView;
                        }
                        // The filter list from the database wins: a report association with the
                        // same FilterID gets Caption, Name, IsSystemFilter, FilterType,
                        // IsGloballyRequired and Filter from it, and filters the report lacks are
                        // appended.
                        List<FilterAssociation> availableFilters = GetFiltersForReport(reportID);
                        foreach (FilterAssociation availableFilter in availableFilters)
                        {
                            FilterAssociation reportMatch = report.FilterAssociations.Where(m => m.FilterID == availableFilter.FilterID).FirstOrDefault();
                            if (reportMatch != null)
                            {
                                if (reportMatch.Caption != availableFilter.Caption) { reportMatch.Caption = availableFilter.Caption; }
                                if (reportMatch.Name != availableFilter.Name) { reportMatch.Name = availableFilter.Name; }
                                if (reportMatch.IsSystemFilter != availableFilter.IsSystemFilter) { reportMatch.IsSystemFilter = availableFilter.IsSystemFilter; }
                                if (reportMatch.FilterType != availableFilter.FilterType) { reportMatch.FilterType = availableFilter.FilterType; }
                                if (reportMatch.IsGloballyRequired != availableFilter.IsGloballyRequired) { reportMatch.IsGloballyRequired = availableFilter.IsGloballyRequired; }
                                reportMatch.Filter = availableFilter.Filter;
                            }
                            else
                            {
                                report.FilterAssociations.Add(availableFilter);
                            }
                        }
                        // Associations whose FilterID is not in the database list are dropped,
                        // except the date picker filter. Example: report F1, F2, date picker with
                        // available F1, F3 becomes F1, F2, date picker, F3 after the loop above,
                        // then F1, date picker, F3 here.
                        for (int i = report.FilterAssociations.Count - 1; i >= 0; i--)
                        {
                            FilterAssociation reportFilter = report.FilterAssociations[i];
                            FilterAssociation availableMatch = availableFilters.Where(m => m.FilterID == reportFilter.FilterID).FirstOrDefault();
                            if (availableMatch == null && reportFilter.FilterID != GlobalConstants.DATE_PICKER_FILTER_ID)
                            {
                                report.FilterAssociations.Remove(reportFilter);
                            }
                        }
                        // The back reference is set on every remaining association, including ones
                        // appended above.
                        foreach (FilterAssociation filterAssociation in report.FilterAssociations)
                        {
                            filterAssociation.Report = report;
                        }

                        foreach (ContextFilterAssociation contextFilterAssociation in report.ContextFilterAssociations)
                        {
                            ContextFilter filter = GetContextFilter(contextFilterAssociation.ContextFilterID);
                            // A context filter that cannot be found leaves the association
                            // visible.
                            contextFilterAssociation.Hidden = filter != null ? filter.Hidden : false;
                        }

                        if (ignoreReportContainers == false)
                        {
                            // Each tuple supplies ID, Caption, Name and Hidden in that order; the
                            // containers are appended to any list the report XML already held.
                            var details = GetReportContainersWithReportKvp(reportID);
                            foreach (var detail in details)
                            {
                                LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer container = new LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer
                                {
                                    ID = detail.Item1,
                                    Caption = detail.Item2,
                                    Name = detail.Item3,
                                    Hidden = detail.Item4
                                };
                                report.ReportContainers.Add(container);
                            }
                        }

                        //Load up InputDefinitions if there are TablePresenters in the Report
                        LoadInputDefinitions(report);

                        //Load up MapPresenter Data if there are MapPresenters in the Report
                        LoadMapPresenterData(report);

                        // Validation runs last, so it sees the query, filters, containers and
                        // lookups attached above.
                        report.Validate(); //Make sure the report is valid

                        if (log.IsEnabled(LogLevel.Debug))
                        {
                            log.LogDebug("Read report " + reportID + " from the database.");
                        }

                        return report;
                    }
                    catch (Exception er)
                    {
                        // Failures while building the report are logged here and again recorded in
                        // SQLErrorMessage by the outer handler before propagating.
                        log.LogError(er, string.Empty);
                        throw;
                    }
                }
                //If we got here, no reports were found
                return null;
            }
            catch (Exception er)
            {
                SQLErrorMessage = er.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetReport");
                }
            }
        }

        /// <summary>
        /// Input definitions are fetched at most once per report, and only when a table column or
        /// input presenter names an ID. SingleOrDefault throws if two definitions share an ID; an
        /// ID with no match is logged and the definition is left null.
        /// </summary>
        private void LoadInputDefinitions(Report report)
        {
            System.Collections.ObjectModel.ObservableCollection<InputDefinition> inputDefinitions = null;
            foreach (var region in report.Regions.Where(x => x.Presenter != null))
            {
                if (region.Presenter.PresenterType == PresenterType.Table)
                {
                    foreach (var item in (region.Presenter as TablePresenter).TableColumnDefinitions)
                    {
                        if (string.IsNullOrWhiteSpace(item.InputDefinitionId) == false)
                        {
                            if (inputDefinitions == null)
                            {
                                inputDefinitions = this.GetInputDefinitions(false);
                            }
                            item.InputDefinition = inputDefinitions.SingleOrDefault((x) => x.ID == item.InputDefinitionId);
                            if (item.InputDefinition == null)
                            {
                                log.LogError("LoadInputDefinitions for Report did not find an InputDefinitionId with id = " + item.InputDefinitionId);
                            }
                        }
                    }

                }
                // This is a separate check, not an else, though a presenter has one type so only
                // one branch applies.
                if (region.Presenter.PresenterType == PresenterType.Input && string.IsNullOrWhiteSpace((region.Presenter as InputPresenter).InputDefinitionId) == false)
                {
                    if (inputDefinitions == null)
                    {
                        inputDefinitions = this.GetInputDefinitions(false);
                    }
                    (region.Presenter as InputPresenter).InputDefinition = inputDefinitions.SingleOrDefault((x) => x.ID == (region.Presenter as InputPresenter).InputDefinitionId);
                    if ((region.Presenter as InputPresenter).InputDefinition == null)
                    {
                        log.LogError("LoadInputDefinitions for Report did not find an InputDefinitionId with id = " + (region.Presenter as InputPresenter).InputDefinitionId);
                    }
                }
            }
        }

        /// <summary>
        /// Only map presenters with UsePreset set are filled. Presets and layers are each fetched
        /// at most once per report, on first need. Matching layers overwrite eight display and
        /// mapping properties on the presenter's own layer objects by ID; unmatched ones are logged
        /// and left as they are.
        /// </summary>
        private void LoadMapPresenterData(Report report)
        {
            System.Collections.ObjectModel.ObservableCollection<MapPresenterInitialPreset> initialPresets = null;
            System.Collections.ObjectModel.ObservableCollection<MapPresenterLayer> mapPresenterLayers = null;
            foreach (var region in report.Regions.Where(x => x.Presenter != null && x.Presenter.PresenterType == PresenterType.Map && (x.Presenter as MapPresenter).UsePreset))
            {
                var presenter = region.Presenter as MapPresenter;
                if (string.IsNullOrWhiteSpace(presenter.InitialPresetID) == false)
                {
                    if (initialPresets == null)
                    {
                        initialPresets = this.GetMapPresenterInitialPresets();
                    }
                    presenter.InitialPreset = initialPresets.SingleOrDefault((x) => x.ID == presenter.InitialPresetID);
                    if (presenter.InitialPreset == null)
                    {
                        log.LogError("LoadMapPresenterData for Report did not find an InitialPreset with id = " + presenter.InitialPresetID);
                    }
                }
                // The null-conditional makes a null Layers list count as empty.
                if (presenter.Layers?.Count > 0)
                {
                    if (mapPresenterLayers == null)
                    {
                        mapPresenterLayers = this.GetMapPresenterLayers();
                    }
                    foreach (var item in presenter.Layers)
                    {
                        var mapPresenterLayer = mapPresenterLayers.SingleOrDefault((x) => x.ID == item.ID);
                        if (mapPresenterLayer == null)
                        {
                            log.LogError("LoadMapPresenterData for Report did not find a MapPresenterLayer with id = " + item.ID);
                            // A missing layer is skipped, so the remaining layers of this
                            // presenter are still filled.
                            continue;
                        }
                        item.Caption = mapPresenterLayer.Caption;
                        item.Description = mapPresenterLayer.Description;
                        item.GeoJson = mapPresenterLayer.GeoJson;
                        item.MappingId = mapPresenterLayer.MappingId;
                        item.MappingName = mapPresenterLayer.MappingName;
                        item.Dimension = mapPresenterLayer.Dimension;
                        item.Hierarchy = mapPresenterLayer.Hierarchy;
                        item.UniqueNameTemplate = mapPresenterLayer.UniqueNameTemplate;
                    }
                }
                if (presenter.DefaultMapPresenterLayer != null)
                {
                    if (mapPresenterLayers == null)
                    {
                        mapPresenterLayers = this.GetMapPresenterLayers();
                    }
                    var mapPresenterLayer = mapPresenterLayers.SingleOrDefault((x) => x.ID == presenter.DefaultMapPresenterLayer.ID);
                    if (mapPresenterLayer == null)
                    {
                        log.LogError("LoadMapPresenterData for Report did not find a MapPresenterLayer with id = " + presenter.DefaultMapPresenterLayer.ID);
                        // A missing default layer moves on to the next region; it is the last
                        // step, so nothing else in this region is skipped.
                        continue;
                    }
                    presenter.DefaultMapPresenterLayer.Caption = mapPresenterLayer.Caption;
                    presenter.DefaultMapPresenterLayer.Description = mapPresenterLayer.Description;
                    presenter.DefaultMapPresenterLayer.GeoJson = mapPresenterLayer.GeoJson;
                    presenter.DefaultMapPresenterLayer.MappingId = mapPresenterLayer.MappingId;
                    presenter.DefaultMapPresenterLayer.MappingName = mapPresenterLayer.MappingName;
                    presenter.DefaultMapPresenterLayer.Dimension = mapPresenterLayer.Dimension;
                    presenter.DefaultMapPresenterLayer.Hierarchy = mapPresenterLayer.Hierarchy;
                    presenter.DefaultMapPresenterLayer.UniqueNameTemplate = mapPresenterLayer.UniqueNameTemplate;

                }
            }
        }



        /// <summary>
        /// Deletes a report from the database.
        /// </summary>
        /// <param name="report">The report to delete.</param>
        /// <returns>True if successfully deletd, false otherwise.</returns>
        public bool DeleteReport(Report report)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeleteReport");
            }

            string sql = "";
            try
            {
                sql = SQLStatements.DeleteReport(report);

                // An empty statement returns false without running anything.
                if (string.IsNullOrEmpty(sql)) { return false; }
                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
                return true;
            }
            catch (Exception er)
            {
                SQLErrorMessage = er.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeleteReport");
                }
            }
        }


        #endregion

    }
}
