/*
 * Reads, saves and deletes report containers in a SQL database for the partial
 * FrameworkDbProvider. Each public method gets its SQL text from SQLStatements, runs it through
 * sqlQuery on QueryConnection, and maps the returned DataRows into containers, report links and
 * filter associations, partly by deserializing XML columns. GetReportContainer builds a full
 * container in a fixed order: it deserializes the stored XML, then overlays layout rows from
 * GetReportContainerContents, filter rows from GetReportContainerFilters and menu groups, then
 * validates and clears IsDirty. GetReportContainersWithReportsAndFilters merges two result sets
 * into one dictionary keyed by container ID and marks, per container and per report, whether one
 * filter is in use. Most failures store the message in SQLErrorMessage and rethrow, while
 * DeleteReportContainer returns false instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {

        #region IReportContainerProvider Implementation


        /// <summary>
        /// Builds a light ReportContainer per row for dependency use. Identity, caption, folder and
        /// system flags come from the row columns, and only the background image is taken from the
        /// stored XML. Returns null when no query text is produced and an empty list when the read
        /// yields no table, so callers have to handle both results.
        /// </summary>
        public List<ReportContainer> GetReportContainersForDependencies()
        {

            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportContainersForDependencies");

            string query = "";
            try
            {

                // An empty query makes the method return null, while a null table further down
                // returns an empty list; the two cases are not merged.
                query = SQLStatements.GetReportContainersIncludingXml();
                if (string.IsNullOrEmpty(query))
                    return null;

                var containers = new List<ReportContainer>();
                var dt = sqlQuery.ExecuteReadSQL(query, QueryConnection);
                if (dt == null)
                    return containers;

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        // Every column is read before any object is built, so a bad column value
                        // fails the row before the container is added to the list.
                        string containerFolder = GetDataRowField<string>(row, "FolderID");
                        string containerId = GetDataRowField<string>(row, "ReportContainerID");
                        string containerCaption = GetDataRowField<string>(row, "ReportContainerName");
                        string containerName = GetDataRowField<string>(row, "InternalName");
                        string containerDescription = GetDataRowField<string>(row, "ReportContainerDescription");
                        bool isSystemElement = GetDataRowField<bool>(row, "IsSystemElement");
                        bool? systemElementNoOverride = GetDataRowField<bool?>(row, "SystemElementNoOverride");
                        string reportContainerXML = GetDataRowField<string>(row, "ReportContainerXML");


                        // The full container XML is deserialized only so that its BackgroundImage
                        // can be read; all the other properties of the result come from the
                        // columns above.
                        var reportContainerDeserialized = StringFunctions.Deserialize<ReportContainer>(reportContainerXML);

                        ReportContainer container = new ReportContainer()
                        {
                            ID = containerId,
                            Caption = containerCaption,
                            Name = containerName,
                            Description = containerDescription,
                            Folder = containerFolder,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride
                        };

                        if (reportContainerDeserialized.BackgroundImage != null)
                        {
                            // A new ReportGraphic is built holding just SourceType and Source, so
                            // the returned container does not hold the deserialized graphic object
                            // itself.
                            container.BackgroundImage = new ReportGraphic()
                            {
                                SourceType = reportContainerDeserialized.BackgroundImage.SourceType,
                                Source = reportContainerDeserialized.BackgroundImage.Source
                            };
                        }

                        // Rows are added in the order the query returns them; no duplicate check
                        // is made on ID here.
                        containers.Add(container);
                    }
                    catch (Exception ex)
                    {
                        // The row error is logged and rethrown, so one bad row ends the whole
                        // read, and the outer catch then records the message as well.
                        log.LogError(ex, string.Empty); ;
                        throw;
                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + containers.Count.ToString() + " ReportContainers from the database.");

                return containers;

            }
            catch (Exception Ex)
            {
                // SQLErrorMessage is set before rethrowing so the caller can read the text after
                // catching; the finally block still writes the end log entry.
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportContainersForDependencies");
            }
        }

        /// <summary>
        /// Returns every report container, keyed by container ID, with its reports, marking which
        /// containers and reports use filterId. The first query can return one row per container,
        /// report and filter combination, so the dictionaries collapse the duplicates. For example,
        /// with filterId F1 and rows (C1, filter F2, report R1) then (C1, filter F1, report R1):
        /// the first row creates C1 and R1, both not in use; the second row finds C1, sees F1 and
        /// turns it on, then finds R1 and turns it on from that row's ReportFilterID. A second
        /// query then adds containers and reports not already present.
        /// </summary>
        public Dictionary<string, ReportContainerWithReportsAndFilters> GetReportContainersWithReportsAndFilters(string filterId)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportContainersWithReportsAndFilters");

            string query = "";
            try
            {
                // The filter ID is passed into the statement builder, so the first result set
                // depends on it; the second query below does not.
                query = SQLStatements.GetReportContainersWithReportsAndFilters(filterId);
                if (string.IsNullOrEmpty(query))
                    return null;

                Dictionary<string, ReportContainerWithReportsAndFilters> reportContainers = new Dictionary<string, ReportContainerWithReportsAndFilters>();
                var dt = sqlQuery.ExecuteReadSQL(query, QueryConnection);
                if (dt == null)
                    return reportContainers;

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string repContainerID = GetDataRowField<string>(row, "ReportContainerID");
                        // This is the filter ID of the current row, compared against filterId
                        // below; the same container can show up with a different value on each
                        // row.
                        string currentRepContFilterID = GetDataRowField<string>(row, "ReportContainerFilterID");

                        ReportContainerWithReportsAndFilters reportContainer;

                        // The first row seen for a container creates its entry; later rows for it
                        // only add reports or switch the in-use flag on.
                        if (!reportContainers.TryGetValue(repContainerID, out reportContainer))
                        {
                            reportContainer = new ReportContainerWithReportsAndFilters()
                            {
                                ReportContainerID = repContainerID,
                                ReportContainerName = GetDataRowField<string>(row, "ReportContainerName"),
                                ReportContainerInternalName = GetDataRowField<string>(row, "ReportContainerInternalName"),
                                ReportContainerHidden = GetDataRowField<bool>(row, "ReportContainerHidden"),
                                ReportContainerFilterID = currentRepContFilterID,
                                Reports = new Dictionary<string, ReportWithFilters>()
                            };

                            // The container counts as in use only when the filter on this first
                            // row is the requested one; otherwise a later row can still switch it
                            // on.
                            if (reportContainer.ReportContainerFilterID == filterId)
                            {
                                reportContainer.InUseForThisReportContainer = true;
                                // The loaded state is copied into the Original property as well,
                                // so current and original agree right after loading.
                                reportContainer.OriginalInUseForThisReportContainer = reportContainer.InUseForThisReportContainer;
                                string filterAssociations = GetDataRowField<string>(row, "FilterAssociations");

                                if (!string.IsNullOrWhiteSpace(filterAssociations))
                                {
                                    // Filter settings are read from the association XML only for
                                    // the row whose filter matches, and only when that column
                                    // holds text.
                                    SetFilterPropertiesFromFilterAssociations(reportContainer, filterAssociations, currentRepContFilterID);
                                }
                            }

                            // This runs after any association parsing, so when no association was
                            // parsed the original AllowMultiple equals the default current value.
                            reportContainer.OriginalFilterAllowMultiple = reportContainer.FilterAllowMultiple;

                            reportContainers.Add(repContainerID, reportContainer);
                        }
                        else if (!reportContainer.InUseForThisReportContainer && currentRepContFilterID == filterId)
                        {
                            // Once a later row matches, the flag stays true because this branch
                            // runs only while it is false, so the association XML is parsed at
                            // most once per container.
                            reportContainer.InUseForThisReportContainer = true;
                            reportContainer.OriginalInUseForThisReportContainer = reportContainer.InUseForThisReportContainer;
                            string filterAssociations = GetDataRowField<string>(row, "FilterAssociations");

                            if (!string.IsNullOrWhiteSpace(filterAssociations))
                            {
                                SetFilterPropertiesFromFilterAssociations(reportContainer, filterAssociations, currentRepContFilterID);
                            }
                        }

                        // Rows with a blank ReportID describe the container alone and add no
                        // report.
                        string reportID = GetDataRowField<string>(row, "ReportID");

                        if (!string.IsNullOrWhiteSpace(reportID))
                        {
                            ReportWithFilters report;

                            // Reports are deduplicated per container by ReportID, so each report
                            // appears once even when several filter rows repeat it.
                            if (!reportContainer.Reports.TryGetValue(reportID, out report))
                            {
                                report = new ReportWithFilters()
                                {
                                    ReportID = reportID,
                                    ReportName = GetDataRowField<string>(row, "ReportName"),
                                    ReportInternalName = GetDataRowField<string>(row, "ReportInternalName"),
                                    ReportFilterID = GetDataRowField<string>(row, "ReportFilterID"),
                                    ReportHidden = GetDataRowField<bool>(row, "ReportHidden")
                                };

                                // The stored ReportFilterID is the value from the first row only,
                                // so the in-use test for later rows reads the column again below.
                                if (report.ReportFilterID == filterId)
                                {
                                    report.InUseForThisReport = true;
                                }

                                // The original report flag is recorded on creation, whether or not
                                // the filter matched.
                                report.OriginalInUseForThisReport = report.InUseForThisReport;

                                reportContainer.Reports.Add(reportID, report);
                            }
                            else if (!report.InUseForThisReport)
                            {
                                // A repeated report row can switch the report on when its own
                                // ReportFilterID matches, reading the column from this row rather
                                // than from the stored report.
                                if (GetDataRowField<string>(row, "ReportFilterID") == filterId)
                                {
                                    report.InUseForThisReport = true;
                                }

                                report.OriginalInUseForThisReport = report.InUseForThisReport;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty); ;
                        throw;
                    }
                }

                // Check for report containers which don't have any reports inside them - and add these to the list of report containers with filters (without the reports).
                query = SQLStatements.GetReportContainersWithReports();
                // If the second query text is empty the method returns null, not the dictionary
                // filled by the first pass.
                if (string.IsNullOrEmpty(query))
                    return null;

                var dtReps = sqlQuery.ExecuteReadSQL(query, QueryConnection);
                // A null second table returns the first-pass dictionary as it stands.
                if (dtReps == null)
                    return reportContainers;

                foreach (DataRow row in dtReps.Rows)
                {
                    try
                    {
                        // Rows here come from a query without the filter ID, so they add only
                        // structure and never switch any in-use flag on.
                        string repContainerID = GetDataRowField<string>(row, "ReportContainerID");

                        ReportContainerWithReportsAndFilters reportContainer;

                        // Containers already loaded by the first pass are left unchanged; only
                        // containers missing from it are added, marked not in use.
                        if (!reportContainers.TryGetValue(repContainerID, out reportContainer))
                        {
                            reportContainer = new ReportContainerWithReportsAndFilters()
                            {
                                ReportContainerID = repContainerID,
                                ReportContainerName = GetDataRowField<string>(row, "ReportContainerName"),
                                ReportContainerInternalName = GetDataRowField<string>(row, "ReportContainerInternalName"),
                                ReportContainerHidden = GetDataRowField<bool>(row, "ReportContainerHidden"),
                                Reports = new Dictionary<string, ReportWithFilters>(),
                                InUseForThisReportContainer = false
                            };

                            reportContainer.OriginalInUseForThisReportContainer = reportContainer.InUseForThisReportContainer;

                            string filterAssociations = GetDataRowField<string>(row, "FilterAssociations");

                            // No association is parsed here, so the original AllowMultiple is
                            // simply the default current value.
                            reportContainer.OriginalFilterAllowMultiple = reportContainer.FilterAllowMultiple;

                            reportContainers.Add(repContainerID, reportContainer);
                        }

                        string reportID = GetDataRowField<string>(row, "ReportID");

                        if (!string.IsNullOrWhiteSpace(reportID))
                        {
                            ReportWithFilters report;

                            // Reports already present keep their flags; new ones are added not in
                            // use, with ReportFilterID and ReportHidden left at their defaults.
                            if (!reportContainer.Reports.TryGetValue(reportID, out report))
                            {
                                report = new ReportWithFilters()
                                {
                                    ReportID = reportID,
                                    ReportName = GetDataRowField<string>(row, "ReportName"),
                                    ReportInternalName = GetDataRowField<string>(row, "ReportInternalName"),
                                    InUseForThisReport = false
                                };

                                report.OriginalInUseForThisReport = report.InUseForThisReport;
                                reportContainer.Reports.Add(reportID, report);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty); ;
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + reportContainers.Count.ToString() + " ReportContainers from the database.");

                return reportContainers;

            }
            catch (Exception Ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportContainersWithReportsAndFilters");
            }
        }

        /// <summary>
        /// Deserializes the stored FilterAssociations XML and copies the settings of the
        /// association whose FilterID matches into the container, setting each current value and
        /// its Original copy to the same value. The text edits above the deserialize call must run
        /// first, since they change the XML the deserializer sees.
        /// </summary>
        private static void SetFilterPropertiesFromFilterAssociations(ReportContainerWithReportsAndFilters reportContainer,
            string filterAssociationsAsString, string filterIdToMatch)
        {
            // Add the namespaces to the XML - because we are ignoring namespaces in the serialization. We need to leave them in to preserve types - e.g. - "DatabaseParameter" in a select statement.
            filterAssociationsAsString = filterAssociationsAsString.Replace("<FilterAssociations>", "<FilterAssociations xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

            // Remove the child namespace from FilterSource - or it will break things.
            if (filterAssociationsAsString.Contains("DatabaseParameter"))
            {
                // Only the exact attribute text is removed, so a type attribute written with other
                // spacing or quoting is left in place.
                filterAssociationsAsString = filterAssociationsAsString.Replace("xsi:type=\"DatabaseParameter\"", "");
            }
            // The same removal is done for the AppInsightsParameter type; each removal runs only
            // when its type name appears somewhere in the text.
            if (filterAssociationsAsString.Contains("AppInsightsParameter"))
            {
                filterAssociationsAsString = filterAssociationsAsString.Replace("xsi:type=\"AppInsightsParameter\"", "");
            }

            // The second argument names the root element, matching the FilterAssociations tag that
            // the first replacement rewrote with namespace declarations.
            var filterAssociations = StringFunctions.Deserialize<ObservableCollectionEx<FilterAssociation>>(filterAssociationsAsString, "FilterAssociations");
            
            // SingleOrDefault returns null when nothing matches but throws when two associations
            // share the FilterID, and that exception ends the caller's row loop through its
            // rethrowing catch.
            FilterAssociation filterAssociation = filterAssociations.SingleOrDefault(x => x.FilterID == filterIdToMatch);

            if (filterAssociation != null)
            {
                // Chained assignments give the current and Original properties the same values, so
                // the container starts with no pending change to its filter settings.
                reportContainer.FilterStartWithoutMe = reportContainer.OriginalFilterStartWithoutMe = filterAssociation.StartWithoutMe;
                reportContainer.FilterAllowMultiple = reportContainer.OriginalFilterAllowMultiple = filterAssociation.AllowMultiple;
                reportContainer.FilterDependentFilters = reportContainer.OriginalFilterDependentFilters = filterAssociation.DependentFilterID;  
            }
        }

        /// <summary>
        /// Uses the overload with ignoreTimestamp false, so the version check runs.
        /// </summary>
        public bool SaveReportContainer(ReportContainer ReportContainer)
        {
            return SaveReportContainer(ReportContainer, false);
        }

        /// <summary>
        /// IsLastSavedDefault is evaluated before any other step, and the version check runs only
        /// when the caller did not ask to skip it. The default-value result is then ORed into
        /// ignoreTimestamp for the update statement. For example, with ignoreTimestamp false and a
        /// default last-saved value, ValidateVersionElement still runs, but the update is built
        /// with ignoreTimestamp true.
        /// </summary>
        public bool SaveReportContainer(ReportContainer reportContainer, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveReportContainer");

            string query = "";

            try
            {
                bool repContainerIsDefault = IsLastSavedDefault(reportContainer);
                if (!ignoreTimestamp)
                    ValidateVersionElement(reportContainer);

                // Set ignore timestamp to true if the report container that is being saved has a last saved value equal to the general default -
                // this is safe because the only time the report container would be deemed to have a default last saved value is if it has been created in some dev user mode.
                ignoreTimestamp |= repContainerIsDefault;
                // New containers get an insert; existing ones get an update that also receives
                // _tmpLastSaved, the timestamp flag and the current UserName.
                if (reportContainer.IsNew)
                    query = SQLStatements.InsertReportContainer(reportContainer);
                else
                    query = SQLStatements.UpdateReportContainer(reportContainer, _tmpLastSaved, ignoreTimestamp, UserName);

                // An empty statement means nothing is written and the save reports false.
                if (string.IsNullOrEmpty(query))
                    return false;

                // The result of the save is whatever SaveVersionElement returns for this container
                // and statement.
                return SaveVersionElement(reportContainer, query);
            }
            catch (Exception Ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveReportContainer");
            }
        }

        /// <summary>
        /// Loads one container by ID and returns it built from the first row only. The result is
        /// null when the query text is empty, the table is null or there are no rows. With
        /// alwaysReadReport set, each matched report link also has its report definition loaded,
        /// which costs one extra read per link.
        /// </summary>
        public ReportContainer GetReportContainer(string reportContainerID, bool alwaysReadReport = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportContainer");

            string query = "";
            try
            {

                query = SQLStatements.GetReportContainer(reportContainerID);
                if (string.IsNullOrEmpty(query))
                    return null;

                var dt = sqlQuery.ExecuteReadSQL(query, QueryConnection);
                if (dt == null)
                    return null;

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string reportContainerXML = GetDataRowField<string>(row, "ReportContainerXML");
                        // UpdatedDate is read as a string through the date helper and becomes
                        // LastSaved, which the save path later passes back for its version check.
                        string reportContainerLastSavedString = GetDateTimeDataRowField(row, "UpdatedDate");
                        bool isSystemElement = GetDataRowField<bool>(row, "IsSystemElement");
                        bool? systemElementNoOverride = GetDataRowField<bool?>(row, "SystemElementNoOverride");
                        bool hidden = GetDataRowField<bool>(row, "Hidden");

                        // An empty XML column is turned into an explicit exception, which is
                        // logged here, stored in SQLErrorMessage by the outer catch and rethrown.
                        if (string.IsNullOrEmpty(reportContainerXML))
                            throw new Exception("Cannot get a report container when the ReportContainerXML is null");

                        var reportContainer = StringFunctions.Deserialize<ReportContainer>(reportContainerXML);
                        // The row columns are applied after deserializing, so they take precedence
                        // over the same values held in the XML.
                        reportContainer.LastSaved = reportContainerLastSavedString;
                        reportContainer.IsSystemElement = isSystemElement;
                        reportContainer.SystemElementNoOverride = systemElementNoOverride;
                        reportContainer.Hidden = hidden;

                        string folder = GetDataRowField<string>(row, "FolderID");
                        reportContainer.Folder = folder;

                        // Every link held in ReportLinks gets the container's own ID before the
                        // contents rows are merged in.
                        foreach (var rep in reportContainer.ReportLinks)
                        {
                            rep.ReportContainerID = reportContainer.ID;
                        }

                        // Content rows update links already present in the XML by ReportID; a
                        // content row with no matching link is ignored.
                        var contents = GetReportContainerContents(reportContainerID);

                        foreach (var rep in contents)
                        {
                            UpdateReportLinkFromReportContainerContents(reportContainer, rep, alwaysReadReport);
                        }

                        // Filter rows are merged the same way: only associations already in the
                        // XML are updated, and unmatched rows are ignored.
                        var filters = GetReportContainerFilters(reportContainerID);

                        foreach (var filterLink in filters)
                        {
                            UpdateFilterAssociationFromReportContainerFilterLink(reportContainer, filterLink);
                        }

                        // The back-reference to the container is set on every association after
                        // the merge, including ones no filter row touched.
                        foreach (var filterAssociation in reportContainer.FilterAssociations)
                        {
                            filterAssociation.ReportContainer = reportContainer;
                        }

                        // Read Menus only for ReportContainers
                        foreach (var menu in GetMenusWithReportContainerKvp(reportContainerID))
                        {
                            // The menu tuples map in order to ID, Caption, Name and Hidden; each
                            // menu linked to this container becomes one MenuGroup.
                            MenuGroup menuGroup = new MenuGroup()
                            {
                                ID = menu.Item1,
                                Caption = menu.Item2,
                                Name = menu.Item3,
                                Hidden = menu.Item4
                            };

                            reportContainer.Menus.Add(menuGroup);
                        }

                        // Validate runs before IsDirty is cleared, so neither the loading
                        // assignments nor any change made by Validate leaves the container marked
                        // dirty.
                        reportContainer.Validate();
                        reportContainer.IsDirty = false;

                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read ReportContainer " + reportContainerID + " from the database.");

                        return reportContainer;

                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }

                }
                // No rows means the ID was not found, and null is returned.
                return null;

            }
            catch (Exception Ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportContainer");
            }
        }

        /// <summary>
        /// Finds the first link in AllReportLinks with the same ReportID as the content row and
        /// copies the row's values into it. Nothing happens when no link matches. With
        /// alwaysReadReport, GetReport is called and its result is attached as the link's
        /// ReportDefinition.
        /// </summary>
        private void UpdateReportLinkFromReportContainerContents(ReportContainer reportContainerDef, ReportLink rep, bool alwaysReadReport)
        {
            var reportLink = reportContainerDef.AllReportLinks.Where(r => r.ReportID == rep.ReportID).FirstOrDefault();
            if (reportLink != null)
            {
                ReportLink.CopyFrom(rep, reportLink, true);

                // Always read the report IF alwaysReadReport is true.
                if (alwaysReadReport)
                {
                    var report = GetReport(rep.ReportID);
                    reportLink.ReportDefinition = report;
                }
            }
        }

        /// <summary>
        /// Copies caption, name, AllowMultiple, AutoApply and filter type from the database filter
        /// row into the matching association, assigning each only when it differs. The date picker
        /// filter is always flagged as a system filter, whatever the row says, and the filter
        /// object itself is replaced last.
        /// </summary>
        private static void UpdateFilterAssociationFromReportContainerFilterLink(ReportContainer reportContainerDef, FilterAssociation filterLink)
        {
            var filterAssociation = reportContainerDef.FilterAssociations.Where(m => m.FilterID == filterLink.FilterID).FirstOrDefault();
            if (filterAssociation != null)
            {
                if (filterAssociation.Caption != filterLink.Caption)
                    filterAssociation.Caption = filterLink.Caption;
                if (filterAssociation.Name != filterLink.Name)
                    filterAssociation.Name = filterLink.Name;
                if (filterAssociation.FilterID == GlobalConstants.DATE_PICKER_FILTER_ID)
                    filterAssociation.IsSystemFilter = true;
                if (filterAssociation.AllowMultiple != filterLink.AllowMultiple)
                    filterAssociation.AllowMultiple = filterLink.AllowMultiple;
                if (filterAssociation.AutoApply != filterLink.AutoApply)
                    filterAssociation.AutoApply = filterLink.AutoApply;
                if (filterAssociation.FilterType != filterLink.FilterType)
                    filterAssociation.FilterType = filterLink.FilterType;

                UpdateFilterFromReportContainerFilterLink(filterLink, filterAssociation);
            }
        }

        private static void UpdateFilterFromReportContainerFilterLink(FilterAssociation filterLink, FilterAssociation filterAssociation)
        {
            // -1 means that no original filter group was found. The group order from the loaded
            // definition is kept across replacing Filter. For example, an original OrderNo of 3
            // and a new filter whose group has OrderNo 7 leave the order at 3. An original value
            // of -1 itself cannot be told apart from having no group, so it is not restored.
            int origFilterGroupOrderNo = -1;
            if (filterAssociation.Filter.FilterGroup != null)
                origFilterGroupOrderNo = filterAssociation.Filter.FilterGroup.OrderNo;
            filterAssociation.Filter = filterLink.Filter;
            if (origFilterGroupOrderNo != -1 && filterAssociation.FilterGroup != null)
                filterAssociation.FilterGroup.OrderNo = origFilterGroupOrderNo;
        }

        /// <summary>
        /// Deletes a container and reports success as a bool. A null argument or empty statement
        /// gives false, and unlike the read and save methods any exception is stored in
        /// SQLErrorMessage and turned into false rather than rethrown.
        /// </summary>
        public bool DeleteReportContainer(ReportContainer ReportContainer)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteReportContainer");

            string query = "";
            try
            {

                if (ReportContainer == null)
                    return false;

                query = SQLStatements.DeleteReportContainer(ReportContainer);
                if (string.IsNullOrEmpty(query))
                    return false;

                sqlQuery.ExecuteWriteSQL(query, QueryConnection, true);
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
                    log.LogDebug("End DeleteReportContainer");
            }
        }

        /// <summary>
        /// Reads one ReportLink per content row for a container. ContentXML, when present, gives
        /// the base object, and the layout and flag columns then overwrite its properties. Returns
        /// null when no query text is produced and an empty list when the table is null.
        /// </summary>
        private List<ReportLink> GetReportContainerContents(string reportContainerID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportContainerContents");

            string query = "";
            try
            {

                query = SQLStatements.GetReportContainerContents(reportContainerID);
                if (string.IsNullOrEmpty(query))
                    return null;

                var contents = new List<ReportLink>();
                var dt = sqlQuery.ExecuteReadSQL(query, QueryConnection);
                if (dt == null)
                    return contents;

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    try
                    {

                        string reportContainerId = GetDataRowField<string>(row, "ReportContainerID");
                        string reportId = GetDataRowField<string>(row, "ReportID");

                        bool isSystemElement = GetDataRowField<bool>(row, "IsSystemElement");
                        // Here SystemElementNoOverride is read as a plain bool, unlike the
                        // nullable read used for containers.
                        bool systemElementNoOverride = GetDataRowField<bool>(row, "SystemElementNoOverride");

                        bool hidden = GetDataRowField<bool>(row, "Hidden");
                        // Grid position and span columns are read as short and widened to int for
                        // the link.
                        int row1 = GetDataRowField<short>(row, "ContentRow");
                        int col1 = GetDataRowField<short>(row, "ContentColumn");
                        int rowSpan = GetDataRowField<short>(row, "ContentRowSpan");
                        int colSpan = GetDataRowField<short>(row, "ContentColumnSpan");
                        string caption = GetDataRowField<string>(row, "ReportName");
                        string name = GetDataRowField<string>(row, "InternalName");
                        string horiz = GetDataRowField<string>(row, "ContentHorizontalAlignment");
                        string vert = GetDataRowField<string>(row, "ContentVerticalAlignment");
                        string margin = GetDataRowField<string>(row, "ContentMargin");

                        string xml = GetDataRowField<string>(row, "ContentXML");
                        // The print flags are stored as short values and turned into booleans by
                        // Utilities.IntToBool.
                        bool contentPrintInclude = Utilities.IntToBool(GetDataRowField<short>(row, "ContentPrintInclude"));
                        bool contentPrintPageBreak = Utilities.IntToBool(GetDataRowField<short>(row, "ContentPrintPageAfterBreak"));
                        
                        ReportLink r = null;
                        // Empty XML gives a fresh ReportLink, so every value set below then comes
                        // from the row alone.
                        if (!string.IsNullOrEmpty(xml))
                        {
                            r = StringFunctions.Deserialize<ReportLink>(xml);
                        }
                        else
                        {
                            r = new ReportLink();
                        }
                        
                        // These assignments run after deserializing, so the columns always win
                        // over the same properties in ContentXML.
                        r.ReportContainerID = reportContainerId;
                        r.ReportID = reportId;
                        r.IsSystemElement = isSystemElement;
                        r.SystemElementNoOverride = systemElementNoOverride;
                        r.Hidden = hidden;
                        r.Column = col1;
                        r.Row = row1;
                        r.ColumnSpan = colSpan;
                        r.RowSpan = rowSpan;
                        r.Caption = caption;
                        r.Name = name;
                        r.HorizontalAlignment = horiz;
                        r.VerticalAlignment = vert;
                        r.Margin = margin;
                        r.PrintInclude = contentPrintInclude;
                        r.PrintPageBreakAfter = contentPrintPageBreak;

                        contents.Add(r);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }

                }
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + contents.Count.ToString() + " ReportContainerContents from the database.");

                return contents;

            }
            catch (Exception Ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(Ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportContainerContents");
            }
        }
        #endregion
    }
}
