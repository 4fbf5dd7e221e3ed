/*
 * Builds a tree of PellalixElementNode objects that shows which stored report elements a given
 * element uses and, unless limited to uses, which elements use it. Everything is read through an
 * IPellalixFrameworkProvider. A public entry point clears the static translation cache and hands
 * off to DoGetNode. DoGetNode picks a per-type Get*Node method, which loads and serializes the
 * element and then calls a Get*Dependencies method. Those methods find uses by walking the object
 * model (presenters, colors, images, click actions, filters, queries) and by scanning the
 * serialized text for [[...]], {{...}} and SystemPalette="..." markers; each hit becomes a child
 * node through PopulateDependency. GetNodeIncludingAllUses repeats this down every Uses edge, and
 * GetExistingNodeInfo walks a finished tree to check that each id can still be loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Engine.Providers.Database;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Filter = LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.Filter;
using Functions = Pellalix.Common.Functions;
using Report = LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Report;

namespace LannoRio.Pellalix.Engine.ElementDependencies
{
    /// <summary>
    /// Static-only helper with no instance state; its one piece of shared state is the translation
    /// cache, which every caller in the process shares.
    /// </summary>
    public class ElementDependencies
    {
        /// <summary>
        /// Lazily loaded copy of every translation the provider returns; null means not loaded yet.
        /// GetNode and GetNodeIncludingAllUses reset it, and GetTranslation fills it on first use,
        /// so one top-level call reads the translation table at most once.
        /// </summary>
        private static ObservableCollection<Translation> _translations;

        /// <summary>
        /// Builds the node for one element and its direct dependencies. With onlyUses false it also
        /// searches other elements for UsedBy edges, which can mean loading every report.
        /// includeContent controls whether the serialized XML is kept on the returned nodes. A
        /// non-null node is filled in place instead of loading the element again.
        /// </summary>
        public static PellalixElementNode GetNode(IPellalixFrameworkProvider frameworkDbProvider, string id, PellalixEntityType type, bool onlyUses = false, bool includeContent = false, PellalixElementNode parent = null, PellalixElementNode node = null)
        {
            // Resetting here makes translations edited since the last call visible; the cache is
            // refilled on the first [[...]] lookup.
            ClearTranslationCache();
            return DoGetNode(frameworkDbProvider, id, type, onlyUses, includeContent, parent, node);
        }

        /// <summary>
        /// Builds the full tree of what an element uses, transitively, following only Uses edges.
        /// UsedBy edges are never gathered, because the recursion always asks for onlyUses.
        /// </summary>
        public static PellalixElementNode GetNodeIncludingAllUses(IPellalixFrameworkProvider frameworkDbProvider, string id, PellalixEntityType type, bool includeContent = false, PellalixElementNode parent = null, PellalixElementNode node = null)
        {
            ClearTranslationCache();
            return DoGetNodeIncludingAllUses(frameworkDbProvider, id, type, includeContent, parent, node);
        }

        /// <summary>
        /// Flattens a node tree into a map from element id to (exists, updatedDate, updatedBy). It
        /// queries the provider again for every node, so it reflects the current store rather than
        /// the values captured when the tree was built. It does not clear the translation cache, so
        /// Translation entries use whatever list is already cached, or load a fresh one when none
        /// is.
        /// </summary>
        public static Dictionary<string, Tuple<bool, string, string>> GetExistingNodeInfo(IPellalixFrameworkProvider frameworkDbProvider, PellalixElementNode node)
        {
            Dictionary<string, Tuple<bool, string, string>> result = new Dictionary<string, Tuple<bool, string, string>>();
            DoGetExistingNodeInfo(frameworkDbProvider, node, result);
            return result;
        }

        /// <summary>
        /// Finds one translation by id and type in the cached list, loading the list from the
        /// provider if it is null. It returns null when nothing matches.
        /// </summary>
        internal static Translation GetTranslation(IPellalixFrameworkProvider frameworkDbProvider, string translationId, string translationType)
        {
            if (_translations == null)
            {
                // The whole table is fetched once and reused for every later lookup until
                // ClearTranslationCache runs.
                _translations = Functions.ToObservableCollection(frameworkDbProvider.GetTranslations());
            }
            // Only the stored ID and TranslationType are trimmed, so translationId must arrive
            // without padding. For example, a stored ID "[[Title]] " matches the argument
            // "[[Title]]". SingleOrDefault throws if two entries share the same trimmed id and
            // type.
            return _translations.SingleOrDefault(x => x.ID.Trim().Equals(translationId) && x.TranslationType.Trim().Equals(translationType));
        }

        /// <summary>
        /// Dropping the reference is enough, because GetTranslation reloads whenever the field is
        /// null.
        /// </summary>
        private static void ClearTranslationCache()
        {
            _translations = null;
        }

        /// <summary>
        /// Dispatch on entity type. SystemColor, Translation, Palette, GlobalVariable, HtmlTemplate
        /// and any other type fall to default and return null. DoGetNodeIncludingAllUses treats
        /// null as a leaf, so those kinds never get children.
        /// </summary>
        private static PellalixElementNode DoGetNode(IPellalixFrameworkProvider frameworkDbProvider, string id, PellalixEntityType type, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            switch (type)
            {
                case PellalixEntityType.ReportContainer:
                    return GetReportContainerNode(frameworkDbProvider, id, onlyUses, includeContent, parent, node);
                case PellalixEntityType.Report:
                    return GetReportNode(frameworkDbProvider, id, onlyUses, includeContent, parent, node);
                case PellalixEntityType.Query:
                // The four query kinds share one builder; the type is passed on so GetQueryNode
                // can pick the matching serializer and stamp the node's Type.
                case PellalixEntityType.DatabaseQuery:
                case PellalixEntityType.AppInsightsQuery:
                case PellalixEntityType.DaxQuery:
                    return GetQueryNode(frameworkDbProvider, id, type, onlyUses, includeContent, parent, node);
                case PellalixEntityType.Filter:
                    return GetFilterNode(frameworkDbProvider, id, onlyUses, includeContent, parent, node);
                case PellalixEntityType.ContextFilter:
                    return GetContextFilterNode(frameworkDbProvider, id, onlyUses, includeContent, parent, node);
                case PellalixEntityType.TileTemplate:
                    return GetTileTemplateNode(frameworkDbProvider, id, onlyUses, includeContent, parent, node);
                case PellalixEntityType.Image:
                    return GetImageNode(frameworkDbProvider, id, onlyUses, includeContent, parent, node);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Depth-first expansion over Uses edges. Each level calls DoGetNode with onlyUses true,
        /// then recurses into each child, passing the child as the node to fill. The child keeps
        /// the Element and Content that PopulateDependency stored, and the builder scans those
        /// instead of reloading the element. Recursion stops at children whose type DoGetNode does
        /// not handle, and at elements that add no further uses. Report-container loops are cut by
        /// the ancestor check in PopulateReportContainerDependency.
        /// </summary>
        private static PellalixElementNode DoGetNodeIncludingAllUses(IPellalixFrameworkProvider frameworkDbProvider, string id, PellalixEntityType type, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            // onlyUses is forced to true, so no expensive reverse searches run anywhere in the
            // tree.
            var result = DoGetNode(frameworkDbProvider, id, type, true, includeContent, parent, node);
            if (result != null)
            {
                foreach (var dependency in result.Dependencies)
                {
                    // Keeps the Parent chain pointing at the node being expanded. HasAncestor
                    // walks this chain to stop report containers that link back to one another.
                    dependency.Parent = result;
                    // The child's own Parent is passed as parent. Since the child is also passed
                    // as node, the Get*Node builders take their node branch and add grandchildren
                    // straight into the child's Dependencies.
                    var check = DoGetNodeIncludingAllUses(frameworkDbProvider, dependency.Id, dependency.Type, includeContent, dependency.Parent, dependency);
                    if (check != null)
                    {
                        // The node branches return the object they were given, so check is usually
                        // the same object as dependency and this assignment keeps the list the
                        // recursive call filled. A null check, for example from a leaf type,
                        // leaves the child's list as it is.
                        dependency.Dependencies = check.Dependencies;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Pre-order walk: the node is recorded first, then each dependency is walked.
        /// GetExistingDataForNode is still called for ids already in the map, and its answer is
        /// then discarded.
        /// </summary>
        private static void DoGetExistingNodeInfo(IPellalixFrameworkProvider frameworkDbProvider, PellalixElementNode node, Dictionary<string, Tuple<bool, string, string>> result)
        {
            string updatedDate, updatedBy;
            var exists = GetExistingDataForNode(frameworkDbProvider, node.Type, node.Id, out updatedDate, out updatedBy);
            // The key is the id alone, so the first node seen with a given id wins. A later node
            // with the same id, even of another type, does not change the entry.
            if (!result.ContainsKey(node.Id))
            {
                result.Add(node.Id,  new Tuple<bool, string, string>(exists, updatedDate, updatedBy));
            }
            foreach (var dependency in node.Dependencies)
            {
                DoGetExistingNodeInfo(frameworkDbProvider, dependency, result);
            }
        }

        /// <summary>
        /// Builds or fills a ReportContainer node. With a supplied node it rescans node.Element and
        /// node.Content. Otherwise it loads the container by id, records name and last-saved date,
        /// and scans it.
        /// </summary>
        private static PellalixElementNode GetReportContainerNode(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            PellalixElementNode result;

            if (node != null)
            {
                result = node;
                GetReportContainerDependencies(frameworkDbProvider, id, onlyUses, includeContent, result, node.Element as ReportContainer, node.Content);
            }
            else
            {
                // Exists is set to true before the lookup and stays true even when the container
                // is missing. Only the "<<Unknown ReportContainer>>" name marks a failed load.
                result = new PellalixElementNode() { Type = PellalixEntityType.ReportContainer, Id = id, Exists = true, Parent = parent };
                var reportContainer = frameworkDbProvider.GetReportContainer(id, true);
                if (reportContainer != null)
                {
                    result.Element = reportContainer;
                    result.Name = reportContainer.Name;
                    result.UpdatedDate = reportContainer.LastSaved;
                    // Serialized unconditionally, because FindTranslationsInContent needs the XML
                    // text even when the caller did not ask to keep content.
                    var content = StringFunctions.Serialize(reportContainer);
                    if (includeContent)
                    {
                        result.Content = content;
                    }
                    GetReportContainerDependencies(frameworkDbProvider, id, onlyUses, includeContent, result, reportContainer, content);
                }
                else
                {
                    result.Name = "<<Unknown ReportContainer>>";
                }
            }
            return result;
        }

        /// <summary>
        /// Collects everything a report container uses: background and tab images, linked reports,
        /// associated filters, system colors and [[...]] translations. Unless onlyUses is set, it
        /// also adds the reports whose click actions open this container. content must be the
        /// container's serialized XML.
        /// </summary>
        private static void GetReportContainerDependencies(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode result, ReportContainer reportContainer, string content)
        {
            // Only database-sourced images with a non-blank Source are added;
            // PopulateImageDependency filters out the rest.
            PopulateImageDependency(frameworkDbProvider, result, reportContainer.BackgroundImage, includeContent);
            foreach (var reportGroup in reportContainer.ReportGroups)
            {
                foreach (var reportLink in reportGroup.ReportLinks)
                {
                    PopulateImageDependency(frameworkDbProvider, result, reportLink.TabImage, includeContent);
                }
            }
            // A report is added only if the provider can load it by ReportID. The node's name and
            // save data come from reportLink.ReportDefinition, while its Content and Element come
            // from the freshly loaded report.
            foreach (var reportLink in reportContainer.AllReportLinks)
            {
                var report = frameworkDbProvider.GetReport(reportLink.ReportID);
                if (report != null)
                {
                    var reportContent = StringFunctions.Serialize(report);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Report, reportLink.ReportID, reportLink.ReportDefinition.Name, reportLink.ReportDefinition.LastSaved, reportLink.ReportDefinition.LastSavedBy, includeContent, reportContent, report);
                }
            }
            // Filters the provider cannot load are skipped. The date-picker filter and
            // custom-filter tagging are handled in PopulateFilterDependency.
            foreach (var item in reportContainer.FilterAssociations)
            {
                var filter = frameworkDbProvider.GetFilter(item.FilterID);
                if (filter != null)
                {
                    var filterContent = StringFunctions.Serialize(filter);
                    PopulateFilterDependency(frameworkDbProvider, result, item, includeContent, filterContent, filter);
                }
            }
            FindColorsInReportContainer(frameworkDbProvider, includeContent, result, reportContainer);
            FindTranslationsInContent(frameworkDbProvider, content, result, includeContent);
            // The reverse search loads every report from the provider and inspects each region's
            // click actions, so it scales with the total number of reports.
            if (!onlyUses)
            {
                var reports = frameworkDbProvider.GetReports();
                foreach (var report in reports)
                {
                    FindReportContainerInReport(frameworkDbProvider, report, id, result, includeContent);
                }
            }
        }

        /// <summary>
        /// Resolves every color property on the container, its report links and its report groups
        /// against the system color list, which is fetched once here and shared by all the lookups.
        /// </summary>
        private static void FindColorsInReportContainer(IPellalixFrameworkProvider frameworkDbProvider, bool includeContent, PellalixElementNode result, ReportContainer reportContainer)
        {
            var systemColors = frameworkDbProvider.GetSystemColors();
            PopulateColorDependencies(frameworkDbProvider, reportContainer.BackgroundColor, includeContent, result, systemColors);
            PopulateColorDependencies(frameworkDbProvider, reportContainer.LoadingOverlayColor, includeContent, result, systemColors);
            foreach (var reportLink in reportContainer.ReportLinks)
            {
                PopulateColorDependencies(frameworkDbProvider, reportLink.BorderColor, includeContent, result, systemColors);
            }
            foreach (var reportGroup in reportContainer.ReportGroups)
            {
                PopulateColorDependencies(frameworkDbProvider, reportGroup.BorderColor, includeContent, result, systemColors);
                PopulateColorDependencies(frameworkDbProvider, reportGroup.TabBackgroundColor, includeContent, result, systemColors);
                PopulateColorDependencies(frameworkDbProvider, reportGroup.ReportGroupBackgroundColor, includeContent, result, systemColors);
            }
        }

        /// <summary>
        /// Adds a SystemColor dependency when colorId names a system color by number. For example,
        /// "[12]" loses its square brackets, parses to 12, and adds the color whose ColorID is 12.
        /// A literal such as "#FF0000", or a number outside the short range such as "[40000]",
        /// fails TryParse and is ignored.
        /// </summary>
        private static void PopulateColorDependencies(IPellalixFrameworkProvider frameworkDbProvider, string colorId, bool includeContent, PellalixElementNode result, List<SystemColor> colors)
        {
            short colorIdAsNumber;
            // Trim removes '[' and ']' only at the ends, so "[1]2]" becomes "1]2" and fails to
            // parse.
            if (short.TryParse(colorId.Trim(new [] {'[', ']'}), out colorIdAsNumber))
            {
                var systemColor = colors.SingleOrDefault(x => x.ColorID == colorIdAsNumber);
                if (systemColor != null)
                {
                    var colorContent = StringFunctions.Serialize(systemColor);
                    // The node id is the parsed number rendered again, so "[007]" is recorded as
                    // "7". This matches the short.TryParse that GetExistingDataForNode applies to
                    // the id later.
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.SystemColor, systemColor.ColorID.ToString(), systemColor.Description, systemColor.LastSaved, systemColor.LastSavedBy, includeContent, colorContent, systemColor);
                }
            }
        }

        /// <summary>
        /// Adds one filter as a Uses dependency. The date and author come from item.Filter, while
        /// content and element come from the filter loaded by the caller.
        /// </summary>
        private static void PopulateFilterDependency(IPellalixFrameworkProvider frameworkDbProvider, PellalixElementNode result, FilterAssociation item, bool includeContent, string content, Filter filter)
        {
            // The built-in date picker filter is never listed. GetFilterNode likewise returns null
            // for this id.
            if (item.FilterID.Equals(GlobalConstants.DATE_PICKER_FILTER_ID)) return;
            // Custom filters get the "CustomFilter" tag, the same tag GetFilterNode puts on a
            // custom filter's own node.
            if (item.FilterType == FilterType.Custom)
            {
                PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Filter, item.FilterID, item.Name, item.Filter.LastSaved, item.Filter.LastSavedBy, includeContent, content, filter, "CustomFilter");
            }
            else
            {
                PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Filter, item.FilterID, item.Name, item.Filter.LastSaved, item.Filter.LastSavedBy, includeContent, content, filter);
            }
        }

        /// <summary>
        /// Same load-or-reuse pattern as GetReportContainerNode, for reports. A report that cannot
        /// be loaded gets the "&lt;&lt;Unknown Report&gt;&gt;" name and no dependencies.
        /// </summary>
        private static PellalixElementNode GetReportNode(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            PellalixElementNode result;

            if (node != null)
            {
                result = node;
                GetReportDependencies(frameworkDbProvider, onlyUses, includeContent, result, node.Element as Report, node.Content);
            }
            else
            {
                result = new PellalixElementNode() { Type = PellalixEntityType.Report, Id = id, Exists = true, Parent = parent };
                // onlyUses is forwarded as the provider's third argument, so the provider may
                // return a lighter report when only uses are wanted.
                var report = frameworkDbProvider.GetReport(id, false, onlyUses);
                if (report != null)
                {
                    result.Element = report;
                    result.Name = report.Name;
                    result.UpdatedDate = report.LastSaved;
                    var content = StringFunctions.Serialize(report);
                    if (includeContent)
                    {
                        result.Content = content;
                    }
                    GetReportDependencies(frameworkDbProvider, onlyUses, includeContent, result, report, content);
                }
                else
                {
                    result.Name = "<<Unknown Report>>";
                }
            }
            return result;
        }

        /// <summary>
        /// Collects a report's uses, and with onlyUses false its owning containers.
        /// PopulateDependency drops a second child with an id already present, whatever its type.
        /// So the order of these steps decides which kind wins when ids collide: images and report
        /// containers come first, translations last.
        /// </summary>
        private static void GetReportDependencies(IPellalixFrameworkProvider frameworkDbProvider, bool onlyUses, bool includeContent, PellalixElementNode result, ReportDefinition.ReportEntities.Report report, string content)
        {
            FindImagesInReport(frameworkDbProvider, report, result, includeContent);
            FindReportContainersInReport(frameworkDbProvider, report, result, includeContent);
            if (!onlyUses)
            {
                // The containers listed on report.ReportContainers become UsedBy edges. No content
                // or element is passed, so with includeContent the XML is fetched through
                // GetXmlFromElement.
                foreach (var container in report.ReportContainers)
                {
                    PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.ReportContainer, container.ID, container.Name, container.LastSaved, container.LastSavedBy, includeContent);
                }
            }
            foreach (var item in report.FilterAssociations)
            {
                // onlyUses is forwarded to the provider here, the same as for the report itself.
                var filter = frameworkDbProvider.GetFilter(item.FilterID, false, onlyUses);
                if (filter != null)
                {
                    var filterContent = StringFunctions.Serialize(filter);
                    PopulateFilterDependency(frameworkDbProvider, result, item, includeContent, filterContent, filter);
                }
            }
            // The "Unknown ContextFilter name" default is never used in a dependency, because
            // nothing is added when the context filter cannot be loaded.
            foreach (var item in report.ContextFilterAssociations)
            {
                var contextFilterName = "Unknown ContextFilter name";
                var contextFilter = frameworkDbProvider.GetContextFilter(item.ContextFilterID);
                if (contextFilter != null)
                {
                    contextFilterName = contextFilter.Name;
                    var filterContent = StringFunctions.Serialize(contextFilter);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.ContextFilter, item.ContextFilterID, contextFilterName, contextFilter.LastSaved, contextFilter.LastSavedBy, includeContent, filterContent, contextFilter);
                }
            }

            if (report.Query != null)
            {
                // The match is on the exact runtime type, so a query whose class derives from one
                // of these four, rather than being one of them, adds no dependency.
                var type = report.Query.GetType();
                if (type == typeof(QueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(report.Query as QueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Query, report.Query.ID, report.Query.Name, report.Query.LastSaved, report.Query.LastSavedBy, includeContent, queryContent, report.Query);
                }
                else if (type == typeof(DatabaseQueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(report.Query as DatabaseQueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.DatabaseQuery, report.Query.ID, report.Query.Name, report.Query.LastSaved, report.Query.LastSavedBy, includeContent, queryContent, report.Query);
                }
                else if (type == typeof(AppInsightsQueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(report.Query as AppInsightsQueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.AppInsightsQuery, report.Query.ID, report.Query.Name, report.Query.LastSaved, report.Query.LastSavedBy, includeContent, queryContent, report.Query);
                }
                else if (type == typeof(DaxQueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(report.Query as DaxQueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.DaxQuery, report.Query.ID, report.Query.Name, report.Query.LastSaved, report.Query.LastSavedBy, includeContent, queryContent, report.Query);
                }
            }
            // The object-model walks below are followed by the two text scans, palettes and
            // translations, which both need the serialized content.
            FindTileTemplatesInReport(frameworkDbProvider, report, result, includeContent);
            FindColorsInReport(frameworkDbProvider, includeContent, result, report);
            FindHtmlTemplatesInReport(frameworkDbProvider, report, result, includeContent);
            FindPalettesInReport(frameworkDbProvider, report, result, includeContent, content);
            FindTranslationsInContent(frameworkDbProvider, content, result, includeContent);
        }

        /// <summary>
        /// Adds the master tile template of each Tile presenter that names one. The template's
        /// Caption becomes the node name.
        /// </summary>
        private static void FindTileTemplatesInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, PellalixElementNode result, bool includeContent)
        {
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    // The cast to TilePresenter relies on PresenterType being Tile only for
                    // TilePresenter instances; a mismatch would give null here.
                    if (region.Presenter.PresenterType == PresenterType.Tile && !string.IsNullOrWhiteSpace((region.Presenter as TilePresenter).MasterTileTemplateId))
                    {
                        var tileTemplate = frameworkDbProvider.GetTileTemplate((region.Presenter as TilePresenter).MasterTileTemplateId);
                        if (tileTemplate != null)
                        {
                            // No content or element is passed. A child built here has no Element,
                            // and with includeContent its XML comes from GetXmlFromElement.
                            PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.TileTemplate, tileTemplate.ID, tileTemplate.Caption, tileTemplate.LastSaved, tileTemplate.LastSavedBy, includeContent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exhaustive walk over every color-bearing property of the report and its presenters,
        /// looked up against one fetched list of system colors. Each property goes through
        /// PopulateColorDependencies, so only bracketed numeric ids produce edges, and repeats
        /// collapse through PopulateDependency.
        /// </summary>
        private static void FindColorsInReport(IPellalixFrameworkProvider frameworkDbProvider, bool includeContent, PellalixElementNode result, ReportDefinition.ReportEntities.Report report)
        {
            var systemColors = frameworkDbProvider.GetSystemColors();
            PopulateColorDependencies(frameworkDbProvider, report.LoadingOverlayColor, includeContent, result, systemColors);
            PopulateColorDependencies(frameworkDbProvider, report.BackgroundColor, includeContent, result, systemColors);
            PopulateColorDependencies(frameworkDbProvider, report.BorderColor, includeContent, result, systemColors);
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    // Every presenter contributes its Foreground and Background, whatever its
                    // type.
                    PopulateColorDependencies(frameworkDbProvider, region.Presenter.Foreground, includeContent, result, systemColors);
                    PopulateColorDependencies(frameworkDbProvider, region.Presenter.Background, includeContent, result, systemColors);
                    // Table presenters carry the most color slots: cell, header, row and selection
                    // colors, grid-line brushes, and per-column colors.
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Table)
                    {
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).SelectionForeground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).CellForeground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).HeaderForeground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).RowBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).RowHoverBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).SelectionBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).AlternatingRowBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).RowHeaderBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).RowHeaderSelectedBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).TopLeftCellBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).ColumnHeaderSelectedBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).ColumnHeaderBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).CursorBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).BottomRightCellBackground, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).GridLinesBrush, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).BorderBrush, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TablePresenter).HeaderGridLinesBrush, includeContent, result, systemColors);
                        // For each column, the low, medium and high brushes are optional; when
                        // present both StartColor and EndColor are checked.
                        foreach (var columnDefinition in (region.Presenter as TablePresenter).TableColumnDefinitions)
                        {
                            PopulateColorDependencies(frameworkDbProvider, columnDefinition.ColumnSeperatorColor, includeContent, result, systemColors);
                            if (columnDefinition.LayoutBorder != null)
                            {
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.LayoutBorder.BackgroundColor, includeContent, result, systemColors);
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.LayoutBorder.BorderColor, includeContent, result, systemColors);
                            }
                            if (columnDefinition.LowBrush != null)
                            {
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.LowBrush.StartColor, includeContent, result, systemColors);
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.LowBrush.EndColor, includeContent, result, systemColors);
                            }
                            if (columnDefinition.MediumBrush != null)
                            {
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.MediumBrush.StartColor, includeContent, result, systemColors);
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.MediumBrush.EndColor, includeContent, result, systemColors);
                            }
                            if (columnDefinition.HighBrush != null)
                            {
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.HighBrush.StartColor, includeContent, result, systemColors);
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.HighBrush.EndColor, includeContent, result, systemColors);
                            }
                        }
                        // Row header columns contribute only a foreground color and an optional
                        // layout border.
                        foreach (var columnDefinition in (region.Presenter as TablePresenter).TableRowHeaderColumnDefinitions)
                        {
                            PopulateColorDependencies(frameworkDbProvider, columnDefinition.ForegroundColor, includeContent, result, systemColors);
                            if (columnDefinition.LayoutBorder != null)
                            {
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.LayoutBorder.BackgroundColor, includeContent, result, systemColors);
                                PopulateColorDependencies(frameworkDbProvider, columnDefinition.LayoutBorder.BorderColor, includeContent, result, systemColors);
                            }
                        }
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Gauge)
                    {
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as GaugePresenter).ArcBackgroundColor, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as GaugePresenter).BeforeTargetColor, includeContent, result, systemColors);
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as GaugePresenter).AfterTargetColor, includeContent, result, systemColors);
                    }
                    // Funnel and chart custom palettes are lists of start/end pairs; both ends of
                    // every entry are resolved.
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Funnel)
                    {
                        foreach (var customColor in (region.Presenter as FunnelPresenter).CustomPalette)
                        {
                            PopulateColorDependencies(frameworkDbProvider, customColor.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, customColor.EndColor, includeContent, result, systemColors);
                        }
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.TemplatePresenter)
                    {
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TemplatePresenter).BorderColor, includeContent, result, systemColors);
                    }
                    // Trend and Status presenters share the same optional low, medium and high
                    // brush layout.
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Trend)
                    {
                        if ((region.Presenter as TrendPresenter).LowBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TrendPresenter).LowBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TrendPresenter).LowBrush.EndColor, includeContent, result, systemColors);
                        }
                        if ((region.Presenter as TrendPresenter).MediumBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TrendPresenter).MediumBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TrendPresenter).MediumBrush.EndColor, includeContent, result, systemColors);
                        }
                        if ((region.Presenter as TrendPresenter).HighBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TrendPresenter).HighBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as TrendPresenter).HighBrush.EndColor, includeContent, result, systemColors);
                        }
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Status)
                    {
                        if ((region.Presenter as StatusPresenter).LowBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as StatusPresenter).LowBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as StatusPresenter).LowBrush.EndColor, includeContent, result, systemColors);
                        }
                        if ((region.Presenter as StatusPresenter).MediumBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as StatusPresenter).MediumBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as StatusPresenter).MediumBrush.EndColor, includeContent, result, systemColors);
                        }
                        if ((region.Presenter as StatusPresenter).HighBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as StatusPresenter).HighBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as StatusPresenter).HighBrush.EndColor, includeContent, result, systemColors);
                        }
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Chart)
                    {
                        PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).TitleFontColor, includeContent, result, systemColors);
                        foreach (var customColor in (region.Presenter as ChartPresenter).CustomPalette)
                        {
                            PopulateColorDependencies(frameworkDbProvider, customColor.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, customColor.EndColor, includeContent, result, systemColors);
                        }

                        // Only the axis object is null-checked. Its MajorGridLines, MinorGridLines
                        // and Crosshair must be present whenever the axis is.
                        if ((region.Presenter as ChartPresenter).ChartAxisX != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.Foreground, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.AnnoFontColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.MajorGridLines.Stroke, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.MinorGridLines.Stroke, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.Crosshair.Color, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.Crosshair.TooltipBackgroundColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisX.Crosshair.TooltipFontColor, includeContent, result, systemColors);
                        }

                        if ((region.Presenter as ChartPresenter).ChartAxisY != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.Foreground, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.AnnoFontColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.MajorGridLines.Stroke, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.MinorGridLines.Stroke, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.Crosshair.Color, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.Crosshair.TooltipBackgroundColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY.Crosshair.TooltipFontColor, includeContent, result, systemColors);
                        }

                        if ((region.Presenter as ChartPresenter).ChartAxisY2 != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.Foreground, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.AnnoFontColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.MajorGridLines.Stroke, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.MinorGridLines.Stroke, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.Crosshair.Color, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.Crosshair.TooltipBackgroundColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as ChartPresenter).ChartAxisY2.Crosshair.TooltipFontColor, includeContent, result, systemColors);
                        }

                        // Line and symbol colors are read from every series, then the color of
                        // every plot band.
                        foreach (var chartSeries in (region.Presenter as ChartPresenter).Series)
                        {
                            PopulateColorDependencies(frameworkDbProvider, chartSeries.LineColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, chartSeries.SymbolLineColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, chartSeries.SymbolFillColor, includeContent, result, systemColors);
                        }
                        foreach (var plotBand in (region.Presenter as ChartPresenter).Plotbands)
                        {
                            PopulateColorDependencies(frameworkDbProvider, plotBand.Color, includeContent, result, systemColors);
                        }
                    }
                    // ShadowColor is handled like the two brushes: start and end colors, when it
                    // is not null.
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Border)
                    {
                        if ((region.Presenter as BorderPresenter).BackgroundBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as BorderPresenter).BackgroundBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as BorderPresenter).BackgroundBrush.EndColor, includeContent, result, systemColors);
                        }
                        if ((region.Presenter as BorderPresenter).BorderBrush != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as BorderPresenter).BorderBrush.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as BorderPresenter).BorderBrush.EndColor, includeContent, result, systemColors);
                        }
                        if ((region.Presenter as BorderPresenter).ShadowColor != null)
                        {
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as BorderPresenter).ShadowColor.StartColor, includeContent, result, systemColors);
                            PopulateColorDependencies(frameworkDbProvider, (region.Presenter as BorderPresenter).ShadowColor.EndColor, includeContent, result, systemColors);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds palette ids by text search of the serialized report. For example,
        /// ...SystemPalette="Warm"... yields "Warm", which is looked up with GetPalette and added
        /// only if it exists. The token match ignores case under the current culture.
        /// </summary>
        private static void FindPalettesInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, PellalixElementNode result, bool includeContent, string content)
        {
            const string systemPalette = "SystemPalette=\"";
            var indexSystemPalette = content.IndexOf(systemPalette, StringComparison.CurrentCultureIgnoreCase);
            while (indexSystemPalette > 0)
            {
                // Moves past the token so the index sits on the first character of the id.
                indexSystemPalette += systemPalette.Length;
                var indexEndSystemPalette = content.IndexOf("\"", indexSystemPalette);
                try
                {
                    // The id is everything up to the next double quote, so an empty value,
                    // SystemPalette="", gives "" and a failed lookup rather than a dependency.
                    var palleteId = content.Substring(indexSystemPalette, indexEndSystemPalette - indexSystemPalette);

                    var palette = frameworkDbProvider.GetPalette(palleteId);
                    if (palette != null)
                    {
                        var paletteContent = StringFunctions.Serialize(palette);
                        PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Palette, palette.PaletteID, palette.PaletteDescription, palette.LastSaved, palette.LastSavedBy, includeContent, paletteContent, palette);
                    }
                }
                catch (Exception)
                {
                }
                // The next search starts at the closing quote of the value just read, so each
                // occurrence is visited once, in order.
                indexSystemPalette = content.IndexOf(systemPalette, indexEndSystemPalette, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Scans serialized XML for [[...]] markers and adds each one that names a CUSTOM
        /// translation. Report containers, reports and filters all use it.
        /// </summary>
        private static void FindTranslationsInContent(IPellalixFrameworkProvider frameworkDbProvider, string content, PellalixElementNode result, bool includeContent)
        {
            var indexOpenTranslation = content.IndexOf("[[", StringComparison.CurrentCultureIgnoreCase);
            while (indexOpenTranslation > 0)
            {
                var indexCloseTranslation = content.IndexOf("]]", indexOpenTranslation);
                // A "[[" with no later "]]" ends the scan.
                if (indexCloseTranslation < 0) break;
                try
                {
                    // The id keeps its brackets. For "Caption=\"[[Title]]\"", with "[[" at index p
                    // and "]]" at q, the substring runs from p for q-p+2 characters and yields
                    // "[[Title]]". Translation ids are therefore looked up with the brackets
                    // included.
                    var translationId = content.Substring(indexOpenTranslation, indexCloseTranslation - indexOpenTranslation + 2);

                    var translation = GetTranslation(frameworkDbProvider, translationId, "CUSTOM");
                    if (translation != null)
                    {
                        string tag = null;
                        int realNumber;
                        // Stripping the brackets from "[[42]]" leaves "42", which parses, so the
                        // node carries a warning comment: numeric text in [[...]] may be data that
                        // only looks like a translation key.
                        if (int.TryParse(translationId.Replace("[[", string.Empty).Replace("]]", string.Empty), out realNumber))
                        {
                            tag = "This TranslationId is a number, check if this really is a translation text! ";
                        }
                        var translationContent = StringFunctions.Serialize(translation);
                        // translation.ID serves as both id and display name; the warning, if any,
                        // goes into the Comment property, not into Tag.
                        PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Translation, translation.ID, translation.ID, translation.LastSaved, translation.LastSavedBy, includeContent, translationContent, translation, comment: tag);
                    }
                }
                catch (Exception)
                {
                }
                // The next search starts at the "]]" just found, so markers are read left to right
                // without overlap.
                indexOpenTranslation = content.IndexOf("[[", indexCloseTranslation, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Adds report as a UsedBy dependency when any click action on a presenter, chart series or
        /// table column points at container id. The id may be set as ReportContainerId or given as
        /// the action argument. Several matching actions in one report still yield one child,
        /// because PopulateDependency skips ids already present.
        /// </summary>
        private static void FindReportContainerInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, string id, PellalixElementNode result, bool includeContent)
        {
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    var reportContent = StringFunctions.Serialize(report);
                    // && binds tighter than ||, so this is true when either ReportContainerId
                    // equals id or ActionArgument's string form equals id.
                    if (region.Presenter.ClickActions.Any(x => x.ReportContainerId != null && x.ReportContainerId.Equals(id) || x.ActionArgument != null && x.ActionArgument.ToString().Equals(id)))
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent, reportContent, report);
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Chart)
                    {
                        foreach (var chartSeries in (region.Presenter as ChartPresenter).Series)
                        {
                            if (chartSeries.ClickActions.Any(x => x.ReportContainerId != null && x.ReportContainerId.Equals(id) || x.ActionArgument != null && x.ActionArgument.ToString().Equals(id)))
                            {
                                PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent, reportContent, report);
                            }
                        }
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Table)
                    {
                        foreach (var tableColumnDefinition in (region.Presenter as TablePresenter).TableColumnDefinitions)
                        {
                            if (tableColumnDefinition.ClickActions.Any(x => x.ReportContainerId != null && x.ReportContainerId.Equals(id) || x.ActionArgument != null && x.ActionArgument.ToString().Equals(id)))
                            {
                                PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent, reportContent, report);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the database images a report shows: its background, Image presenter graphics, table
        /// column indicator graphics, and trend and status graphics. PopulateImageDependency
        /// ignores null, non-database and blank-source graphics.
        /// </summary>
        private static void FindImagesInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, PellalixElementNode result, bool includeContent)
        {
            PopulateImageDependency(frameworkDbProvider, result, report.BackgroundImage, includeContent);
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    if (region.Presenter.PresenterType == PresenterType.Image)
                    {
                        PopulateImageDependency(frameworkDbProvider, result, (region.Presenter as ImagePresenter).Graphic, includeContent);
                    }
                    if (region.Presenter.PresenterType == PresenterType.Table)
                    {
                        foreach (var tableColumnDefinition in (region.Presenter as TablePresenter).TableColumnDefinitions)
                        {
                            PopulateImageDependency(frameworkDbProvider, result, tableColumnDefinition.LowGraphic, includeContent);
                            PopulateImageDependency(frameworkDbProvider, result, tableColumnDefinition.MediumGraphic, includeContent);
                            PopulateImageDependency(frameworkDbProvider, result, tableColumnDefinition.HighGraphic, includeContent);
                            PopulateImageDependency(frameworkDbProvider, result, tableColumnDefinition.TrendGraphic, includeContent);
                        }
                    }
                    if (region.Presenter.PresenterType == PresenterType.Trend)
                    {
                        PopulateImageDependency(frameworkDbProvider, result, (region.Presenter as TrendPresenter).TrendGraphic, includeContent);
                    }
                    if (region.Presenter.PresenterType == PresenterType.Status)
                    {
                        PopulateImageDependency(frameworkDbProvider, result, (region.Presenter as StatusPresenter).LowGraphic, includeContent);
                        PopulateImageDependency(frameworkDbProvider, result, (region.Presenter as StatusPresenter).MediumGraphic, includeContent);
                        PopulateImageDependency(frameworkDbProvider, result, (region.Presenter as StatusPresenter).HighGraphic, includeContent);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers click actions from presenters, chart series and table columns, and hands each
        /// list to PopulateReportContainerDependency to turn into Uses edges to report containers.
        /// </summary>
        private static void FindReportContainersInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, PellalixElementNode result, bool includeContent)
        {
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    PopulateReportContainerDependency(frameworkDbProvider, result, region.Presenter.ClickActions, includeContent);
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Chart)
                    {
                        foreach (var chartSeries in (region.Presenter as ChartPresenter).Series)
                        {
                            PopulateReportContainerDependency(frameworkDbProvider, result, chartSeries.ClickActions, includeContent);
                        }
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Table)
                    {
                        foreach (var tableColumnDefinition in (region.Presenter as TablePresenter).TableColumnDefinitions)
                        {
                            PopulateReportContainerDependency(frameworkDbProvider, result, tableColumnDefinition.ClickActions, includeContent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns click actions into report-container dependencies. An action whose target cannot be
        /// loaded as a report container is skipped, so ordinary action arguments that are not
        /// container ids produce nothing.
        /// </summary>
        private static void PopulateReportContainerDependency(IPellalixFrameworkProvider frameworkDbProvider, PellalixElementNode result, ObservableCollectionEx<ReportClickAction> clickActions, bool includeContent)
        {
            if (clickActions != null)
            {
                foreach (var clickAction in clickActions)
                {
                    // An explicit ReportContainerId takes precedence. If it is null or empty, the
                    // argument's ToString() is tried as a container id, and actions with neither
                    // are skipped.
                    var reportContainerId = !string.IsNullOrEmpty(clickAction.ReportContainerId) ? clickAction.ReportContainerId : (clickAction.ActionArgument != null ? clickAction.ActionArgument.ToString() : null);
                    if (reportContainerId != null)
                    {
                        var reportContainer = frameworkDbProvider.GetReportContainer(reportContainerId, true);
                        if (reportContainer != null && !result.Id.Equals(reportContainer.ID) && !result.HasAncestor(reportContainer.ID)) // avoid cyclic dependencies
                        {
                            // newId holds the serialized container XML and is passed as content,
                            // not as an id. Expanding this child later therefore scans the XML
                            // without reloading the container.
                            var newId = StringFunctions.Serialize(reportContainer);
                            PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.ReportContainer, reportContainer.ID, reportContainer.Name, reportContainer.LastSaved, reportContainer.LastSavedBy, includeContent, newId, reportContainer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Source is an image id only when SourceType is Database. A graphic with a different
        /// source type, or a blank source, adds nothing, as does an id the provider cannot find.
        /// </summary>
        private static void PopulateImageDependency(IPellalixFrameworkProvider frameworkDbProvider, PellalixElementNode result, ReportGraphic reportGraphic, bool includeContent)
        {
            if (reportGraphic != null && reportGraphic.SourceType == GraphicSourceType.Database && !string.IsNullOrWhiteSpace(reportGraphic.Source))
            {
                var image = frameworkDbProvider.GetImage(reportGraphic.Source);
                if (image != null)
                {
                    var imageContent = StringFunctions.Serialize(image);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Image, image.ID, image.Name, image.LastSaved, image.LastSavedBy, includeContent, imageContent, image);
                }
            }
        }

        /// <summary>
        /// The HtmlTemplate object attached to a template presenter supplies the id, caption and
        /// save data directly; the provider is not queried here.
        /// </summary>
        private static void FindHtmlTemplatesInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, PellalixElementNode result, bool includeContent)
        {
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.TemplatePresenter)
                {
                    if ((region.Presenter as TemplatePresenter).HtmlTemplate != null)
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.HtmlTemplate, (region.Presenter as TemplatePresenter).HtmlTemplate.ID, (region.Presenter as TemplatePresenter).HtmlTemplate.Caption, (region.Presenter as TemplatePresenter).HtmlTemplate.LastSaved, (region.Presenter as TemplatePresenter).HtmlTemplate.LastSavedBy, includeContent);
                    }
                }
            }
        }

        /// <summary>
        /// Builds or fills a node for any of the four query kinds. The node's Type is the requested
        /// type, not one derived from the loaded object.
        /// </summary>
        private static PellalixElementNode GetQueryNode(IPellalixFrameworkProvider frameworkDbProvider, string id, PellalixEntityType type, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node = null)
        {
            PellalixElementNode result;
            if (node != null)
            {
                result = node;
                // In the reuse path, node.Content must already hold the query XML, because
                // GetQueryDependencies scans it for {{...}} variables.
                GetQueryDependencies(frameworkDbProvider, onlyUses, includeContent, result, node.Content, node.Id);
            }
            else
            {
                result = new PellalixElementNode() { Type = type, Id = id, Exists = true, Parent = parent };
                var query = frameworkDbProvider.GetQuery(id);
                if (query != null)
                {
                    result.Element = query;
                    result.Name = query.Name;
                    result.UpdatedDate = query.LastSaved;
                    // Starts as empty so the variable scan finds nothing if the type matches none
                    // of the four branches.
                    string content = string.Empty;
                    if (result.Type == PellalixEntityType.Query)
                    {
                        content = StringFunctions.Serialize(query as QueryDefinition);
                    }
                    else if (result.Type == PellalixEntityType.DatabaseQuery)
                    {
                        content = StringFunctions.Serialize(query as DatabaseQueryDefinition);
                    }
                    else if (result.Type == PellalixEntityType.AppInsightsQuery)
                    {
                        content = StringFunctions.Serialize(query as AppInsightsQueryDefinition);
                    }
                    else if (result.Type == PellalixEntityType.DaxQuery)
                    {
                        content = StringFunctions.Serialize(query as DaxQueryDefinition);
                    }
                    if (includeContent)
                    {
                        result.Content = content;
                    }
                    GetQueryDependencies(frameworkDbProvider, onlyUses, includeContent, result, content, query.ID);
                }
                else
                {
                    result.Name = "<<Unknown Query>>";
                }
            }
            return result;
        }

        /// <summary>
        /// With onlyUses false it adds the reports that use the query, as reported by the provider,
        /// and the filters whose Query has this id. It then scans content for {{...}} markers that
        /// name global variables.
        /// </summary>
        private static void GetQueryDependencies(IPellalixFrameworkProvider frameworkDbProvider, bool onlyUses, bool includeContent, PellalixElementNode result, string content, string queryId)
        {
            if (!onlyUses)
            {
                // Each tuple supplies the report id in Item1, the name in Item3, and the
                // last-saved date and author in Item4 and Item5; Item2 is not read.
                foreach(var reportId in frameworkDbProvider.GetReportsWithQueryKvp(queryId))
                {
                    PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, reportId.Item1, reportId.Item3, reportId.Item4, reportId.Item5, includeContent);
                }
                // Every filter is loaded and checked, because filters store their query as an
                // object rather than exposing a reverse lookup here.
                foreach (var filter in frameworkDbProvider.GetFilters())
                {
                    if (filter.Query != null && filter.Query.ID.Equals(queryId))
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Filter, filter.ID, filter.Name, filter.LastSaved, filter.LastSavedBy, includeContent);
                    }
                }
            }
            var indexSubstitution = content.IndexOf("{{", StringComparison.CurrentCultureIgnoreCase);
            while (indexSubstitution > 0)
            {
                var endIndexSubstitution = content.IndexOf("}}", indexSubstitution);
                if (endIndexSubstitution < 0) break;
                try
                {
                    // As with translations the braces are kept. With "{{" at index s and "}}" at
                    // e, the substring covers s..e+1, so "{{StartDate}}" is passed whole to
                    // GetGlobalVariable.
                    var variableId = content.Substring(indexSubstitution, endIndexSubstitution - indexSubstitution + 2);

                    var globalVariable = frameworkDbProvider.GetGlobalVariable(variableId);
                    if (globalVariable != null)
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.GlobalVariable, globalVariable.ID, globalVariable.ID, globalVariable.LastSaved, globalVariable.LastSavedBy, includeContent);
                    }
                }
                catch (Exception)
                {
                }
                indexSubstitution = content.IndexOf("{{", endIndexSubstitution, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Builds or fills a Filter node. The date-picker filter id returns null, which the callers
        /// treat as no node.
        /// </summary>
        private static PellalixElementNode GetFilterNode(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            if (id.Equals(GlobalConstants.DATE_PICKER_FILTER_ID)) return null;
            PellalixElementNode result;
            if (node != null)
            {
                result = node;
                GetFilterDependencies(frameworkDbProvider, onlyUses, includeContent, result, node.Element as Filter, node.Content);
            }
            else
            {
                result = new PellalixElementNode() { Type = PellalixEntityType.Filter, Id = id, Exists = true, Parent = parent };
                var filter = frameworkDbProvider.GetFilter(id);
                if (filter != null)
                {
                    result.Element = filter;
                    result.Name = filter.Name;
                    result.UpdatedDate = filter.LastSaved;
                    var content = StringFunctions.Serialize(filter);
                    if (includeContent)
                    {
                        result.Content = content;
                    }
                    if (filter.FilterType == FilterType.Custom)
                    {
                        // Marks custom filters the same way PopulateFilterDependency tags them
                        // when they appear as children.
                        result.Tag = "CustomFilter";
                    }
                    GetFilterDependencies(frameworkDbProvider, onlyUses, includeContent, result, filter, content);
                }
                else
                {
                    result.Name = "<<Unknown Filter>>";
                }
            }
            return result;
        }

        /// <summary>
        /// With onlyUses false it lists reports from filter.Reports and containers from
        /// GetReportContainersWithFilter as UsedBy. It always adds the filter's query, using the
        /// same exact-type matching as GetReportDependencies, and the translations in the filter's
        /// XML.
        /// </summary>
        private static void GetFilterDependencies(IPellalixFrameworkProvider frameworkDbProvider, bool onlyUses, bool includeContent, PellalixElementNode result, Filter filter, string content)
        {
            if (!onlyUses)
            {
                foreach (var report in filter.Reports)
                {
                    PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                }
                foreach (var reportContainer in frameworkDbProvider.GetReportContainersWithFilter(filter.ID))
                {
                    PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.ReportContainer, reportContainer.ID, reportContainer.Name, reportContainer.LastSaved, reportContainer.LastSavedBy, includeContent);
                }
            }

            if (filter.Query != null)
            {
                var type = filter.Query.GetType();
                if (type == typeof(QueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(filter.Query as QueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.Query, filter.Query.ID, filter.Query.Name, filter.Query.LastSaved, filter.Query.LastSavedBy, includeContent, queryContent, filter.Query);
                }
                else if (type == typeof(DatabaseQueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(filter.Query as DatabaseQueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.DatabaseQuery, filter.Query.ID, filter.Query.Name, filter.Query.LastSaved, filter.Query.LastSavedBy, includeContent, queryContent, filter.Query);
                }
                else if (type == typeof(AppInsightsQueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(filter.Query as AppInsightsQueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.AppInsightsQuery, filter.Query.ID, filter.Query.Name, filter.Query.LastSaved, filter.Query.LastSavedBy, includeContent, queryContent, filter.Query);
                }
                else if (type == typeof(DaxQueryDefinition))
                {
                    var queryContent = StringFunctions.Serialize(filter.Query as DaxQueryDefinition);
                    PopulateDependency(frameworkDbProvider, result, DependencyType.Uses, PellalixEntityType.DaxQuery, filter.Query.ID, filter.Query.Name, filter.Query.LastSaved, filter.Query.LastSavedBy, includeContent, queryContent, filter.Query);
                }
            }

            // content is required, because the translation scan reads it as text.
            FindTranslationsInContent(frameworkDbProvider, content, result, includeContent);
        }

        /// <summary>
        /// Builds or fills a ContextFilter node. Content is serialized only when requested, because
        /// the dependency step below never reads the text.
        /// </summary>
        private static PellalixElementNode GetContextFilterNode(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            PellalixElementNode result;
            if (node != null)
            {
                result = node;
                GetContextFilterDependencies(frameworkDbProvider, onlyUses, includeContent, result, node.Element as ContextFilter);
            }
            else
            {
                result = new PellalixElementNode() { Type = PellalixEntityType.ContextFilter, Id = id, Exists = true, Parent = parent };
                var contextFilter = frameworkDbProvider.GetContextFilter(id);
                if (contextFilter != null)
                {
                    result.Element = contextFilter;
                    result.Name = contextFilter.Name;
                    result.UpdatedDate = contextFilter.LastSaved;
                    if (includeContent)
                    {
                        result.Content = StringFunctions.Serialize(contextFilter);
                    }
                    GetContextFilterDependencies(frameworkDbProvider, onlyUses, includeContent, result, contextFilter);
                }
                else
                {
                    result.Name = "<<Unknown ContextFilter>>";
                }
            }
            return result;
        }

        private static void GetContextFilterDependencies(IPellalixFrameworkProvider frameworkDbProvider, bool onlyUses, bool includeContent, PellalixElementNode result, ContextFilter contextFilter)
        {
            if (!onlyUses)
            {
                var reports = frameworkDbProvider.GetReports();
                foreach (var report in reports)
                {
                    // A report counts as using this context filter when any of its context filter
                    // associations carries its ID.
                    if (report.ContextFilterAssociations.Any(x => x.ContextFilterID.Equals(contextFilter.ID)))
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                    }
                }
            }
        }

        /// <summary>
        /// Builds or fills a TileTemplate node. A tile template contributes no Uses edges, so its
        /// only possible children are reports found by the reverse search.
        /// </summary>
        private static PellalixElementNode GetTileTemplateNode(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            PellalixElementNode result;
            if (node != null)
            {
                result = node;
                GetTileTemplateDependencies(frameworkDbProvider, onlyUses, includeContent, result, node.Element as TileTemplate);
            }
            else
            {
                result = new PellalixElementNode() { Type = PellalixEntityType.TileTemplate, Id = id, Exists = true, Parent = parent };
                var tileTemplate = frameworkDbProvider.GetTileTemplate(id);
                if (tileTemplate != null)
                {
                    result.Element = tileTemplate;
                    result.Name = tileTemplate.Name;
                    result.UpdatedDate = tileTemplate.LastSaved;
                    if (includeContent)
                    {
                        result.Content = StringFunctions.Serialize(tileTemplate);
                    }
                    GetTileTemplateDependencies(frameworkDbProvider, onlyUses, includeContent, result, tileTemplate);
                }
                else
                {
                    result.Name = "<<Unknown TileTemplate>>";
                }
            }
            return result;
        }

        private static void GetTileTemplateDependencies(IPellalixFrameworkProvider frameworkDbProvider, bool onlyUses, bool includeContent, PellalixElementNode result, TileTemplate tileTemplate)
        {
            if (!onlyUses)
            {
                var reports = frameworkDbProvider.GetReports();
                foreach (var report in reports)
                {
                    FindTileTemplateInReport(frameworkDbProvider, report, tileTemplate.ID, result, includeContent);
                }
            }
        }

        /// <summary>
        /// Adds report once if any Tile presenter names tileTemplateId as its master template.
        /// MasterTileTemplateId must be non-null on every Tile presenter, because Equals is called
        /// on it directly.
        /// </summary>
        private static void FindTileTemplateInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, string tileTemplateId, PellalixElementNode result, bool includeContent)
        {
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    if (region.Presenter.PresenterType == PresenterType.Tile && (region.Presenter as TilePresenter).MasterTileTemplateId.Equals(tileTemplateId))
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                    }
                }
            }
        }

        /// <summary>
        /// Builds or fills an Image node. Its dependencies are only UsedBy edges, which need the id
        /// rather than the loaded image.
        /// </summary>
        private static PellalixElementNode GetImageNode(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode parent, PellalixElementNode node)
        {
            PellalixElementNode result;
            if (node != null)
            {
                result = node;
                GetImageDependencies(frameworkDbProvider, id, onlyUses, includeContent, result);
            }
            else
            {
                result = new PellalixElementNode() { Type = PellalixEntityType.Image, Id = id, Exists = true, Parent = parent };
                var image = frameworkDbProvider.GetImage(id);
                if (image != null)
                {
                    result.Element = image;
                    result.Name = image.Name;
                    result.UpdatedDate = image.LastSaved;
                    if (includeContent)
                    {
                        result.Content = StringFunctions.Serialize(image);
                    }
                    GetImageDependencies(frameworkDbProvider, id, onlyUses, includeContent, result);
                }
                else
                {
                    result.Name = "<<Unknown Image>>";
                }
            }
            return result;
        }

        private static void GetImageDependencies(IPellalixFrameworkProvider frameworkDbProvider, string id, bool onlyUses, bool includeContent, PellalixElementNode result)
        {
            if (!onlyUses)
            {
                // Only container backgrounds that are database-sourced and whose Source equals the
                // id count; other graphics on containers are not checked here.
                foreach (var reportContainer in frameworkDbProvider.GetReportContainersForDependencies())
                {
                    if (reportContainer.BackgroundImage != null)
                    {
                        if (reportContainer.BackgroundImage.SourceType == GraphicSourceType.Database && !string.IsNullOrWhiteSpace(reportContainer.BackgroundImage.Source) && reportContainer.BackgroundImage.Source.Equals(id))
                        {
                            PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.ReportContainer, reportContainer.ID, reportContainer.Name, reportContainer.LastSaved, reportContainer.LastSavedBy, includeContent);
                        }
                    }
                }
                var reports = frameworkDbProvider.GetReports();
                foreach (var report in reports)
                {
                    FindImageInReport(frameworkDbProvider, report, id, result, includeContent);
                }
            }
        }

        /// <summary>
        /// Adds report when its background or any presenter graphic shows imageId. The background
        /// check also requires a database source, while the presenter checks compare Source
        /// directly and assume those graphics are present.
        /// </summary>
        private static void FindImageInReport(IPellalixFrameworkProvider frameworkDbProvider, ReportDefinition.ReportEntities.Report report, string imageId, PellalixElementNode result, bool includeContent)
        {
            if (report.BackgroundImage != null)
            {
                if (report.BackgroundImage.SourceType == GraphicSourceType.Database && !string.IsNullOrWhiteSpace(report.BackgroundImage.Source) && report.BackgroundImage.Source.Equals(imageId))
                {
                    PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                }
            }
            foreach (var region in report.Regions)
            {
                if (region.Presenter != null)
                {
                    if (region.Presenter.PresenterType == PresenterType.Image && (region.Presenter as ImagePresenter).Graphic.Source.Equals(imageId))
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                    }
                    if (region.Presenter != null && region.Presenter.PresenterType == PresenterType.Table)
                    {
                        foreach (var tableColumnDefinition in (region.Presenter as TablePresenter).TableColumnDefinitions)
                        {
                            if (tableColumnDefinition.LowGraphic.Source.Equals(imageId))
                            {
                                PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                            }
                            if (tableColumnDefinition.MediumGraphic.Source.Equals(imageId))
                            {
                                PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                            }
                            if (tableColumnDefinition.HighGraphic.Source.Equals(imageId))
                            {
                                PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                            }
                            if (tableColumnDefinition.TrendGraphic.Source.Equals(imageId))
                            {
                                PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                            }
                        }
                    }
                    // The static string.Equals is used here, so a null TrendGraphic.Source gives
                    // false instead of being dereferenced.
                    if (region.Presenter.PresenterType == PresenterType.Trend && string.Equals((region.Presenter as TrendPresenter).TrendGraphic.Source, imageId))
                    {
                        PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                    }
                    if (region.Presenter.PresenterType == PresenterType.Status)
                    {
                        if ((region.Presenter as StatusPresenter).LowGraphic.Source.Equals(imageId))
                        {
                            PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                        }
                        if ((region.Presenter as StatusPresenter).MediumGraphic.Source.Equals(imageId))
                        {
                            PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                        }
                        if ((region.Presenter as StatusPresenter).HighGraphic.Source.Equals(imageId))
                        {
                            PopulateDependency(frameworkDbProvider, result, DependencyType.UsedBy, PellalixEntityType.Report, report.ID, report.Name, report.LastSaved, report.LastSavedBy, includeContent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The single place where child nodes are created. A child is added only when no existing
        /// direct child of result has the same id, whatever its type. Content is stored as given
        /// even when includeContent is false, and the recursive builders rely on it to rescan
        /// children without reloading them.
        /// </summary>
        private static void PopulateDependency(IPellalixFrameworkProvider frameworkDbProvider, PellalixElementNode result, DependencyType dependencyType, PellalixEntityType pellalixEntityType, string id, string name, string updatedDate, string updatedBy, bool includeContent, string content = null, IPellalixBaseElement element = null, string tag = null, string comment = null)
        {
            // The duplicate check covers only result's direct children. The same element can still
            // appear under other parents elsewhere in the tree.
            if (!result.Dependencies.Any(x => x.Id.Equals(id)))
            {
                // Content is fetched from the provider only when the caller supplied none and
                // content was requested. For example, a TileTemplate child with includeContent
                // true gets its XML from GetXmlFromElement.
                if (content == null & includeContent)
                {
                    content = frameworkDbProvider.GetXmlFromElement(id, pellalixEntityType);
                }
                // New children are always marked Exists; GetExistingNodeInfo is the step that
                // re-checks the store later.
                var newNode = new PellalixElementNode()
                {
                    DependencyType = dependencyType,
                    Type = pellalixEntityType,
                    Id = id,
                    Name = name,
                    UpdatedDate = updatedDate,
                    UpdatedBy = updatedBy,
                    Exists = true,
                    Content = content,
                    Parent = result,
                    Tag = tag,
                    Comment = comment,
                    Element = element
                };
                result.Dependencies.Add(newNode);
            }
        }

        /// <summary>
        /// Returns true and fills updatedDate and updatedBy when the element of this type and id
        /// can be loaded now. Otherwise it returns false with both outputs empty. Each type uses
        /// its own provider getter; types without a case, such as Translation's sibling kinds not
        /// listed, fall to default and return false.
        /// </summary>
        private static bool GetExistingDataForNode(IPellalixFrameworkProvider frameworkDbProvider, PellalixEntityType type, string id, out string updatedDate, out string updatedBy)
        {
            // Both outputs start empty, so every false return leaves them as empty strings rather
            // than unassigned.
            updatedBy = updatedDate = string.Empty;
            switch (type)
            {
                case PellalixEntityType.ReportContainer:
                    var reportContainer = frameworkDbProvider.GetReportContainer(id, true);
                    if (reportContainer != null)
                    {
                        updatedDate = reportContainer.LastSaved;
                        updatedBy = reportContainer.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.Report:
                    // The flags differ from GetReportNode's GetReport(id, false, onlyUses); this
                    // check passes true and false.
                    var report = frameworkDbProvider.GetReport(id, true, false);
                    if (report != null)
                    {
                        updatedDate = report.LastSaved;
                        updatedBy = report.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.Query:
                case PellalixEntityType.DatabaseQuery:
                case PellalixEntityType.AppInsightsQuery:
                case PellalixEntityType.DaxQuery:
                    var query = frameworkDbProvider.GetQuery(id);
                    if (query != null)
                    {
                        updatedDate = query.LastSaved;
                        updatedBy = query.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.Filter:
                    var filter = frameworkDbProvider.GetFilter(id, true, false);
                    if (filter != null)
                    {
                        updatedDate = filter.LastSaved;
                        updatedBy = filter.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.ContextFilter:
                    var contextFilter = frameworkDbProvider.GetContextFilter(id);
                    if (contextFilter != null)
                    {
                        updatedDate = contextFilter.LastSaved;
                        updatedBy = contextFilter.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.TileTemplate:
                    var tileTemplate = frameworkDbProvider.GetTileTemplate(id);
                    if (tileTemplate != null)
                    {
                        updatedDate = tileTemplate.LastSaved;
                        updatedBy = tileTemplate.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.Image:
                    var image = frameworkDbProvider.GetImage(id);
                    if (image != null)
                    {
                        updatedDate = image.LastSaved;
                        updatedBy = image.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.GlobalVariable:
                    var globalVariable = frameworkDbProvider.GetGlobalVariable(id);
                    if (globalVariable != null)
                    {
                        updatedDate = globalVariable.LastSaved;
                        updatedBy = globalVariable.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.SystemColor:
                    short colorId;
                    // SystemColor ids are stored as the number rendered by
                    // PopulateColorDependencies, so an id that does not parse as a short is
                    // reported as missing.
                    if (short.TryParse(id, out colorId))
                    {
                        var systemColor = frameworkDbProvider.GetSystemColor(colorId);
                        if (systemColor != null)
                        {
                            updatedDate = systemColor.LastSaved;
                            updatedBy = systemColor.LastSavedBy;
                            return true;
                        }
                    }
                    break;

                case PellalixEntityType.HtmlTemplate:
                    var htmlTemplate = frameworkDbProvider.GetHtmlTemplates(id);
                    // A template counts as existing only when exactly one match comes back; zero
                    // or several matches both return false.
                    if (htmlTemplate != null && htmlTemplate.Count == 1)
                    {
                        updatedDate = htmlTemplate[0].LastSaved;
                        updatedBy = htmlTemplate[0].LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.Palette:
                    var palette = frameworkDbProvider.GetPalette(id);
                    if (palette != null)
                    {
                        updatedDate = palette.LastSaved;
                        updatedBy = palette.LastSavedBy;
                        return true;
                    }
                    break;

                case PellalixEntityType.Translation:
                    // Translations use the same cache and CUSTOM type as the dependency scan, so a
                    // translation found during the build is normally found here too.
                    var translation = GetTranslation(frameworkDbProvider, id, "CUSTOM");
                    if (translation != null)
                    {
                        updatedDate = translation.LastSaved;
                        updatedBy = translation.LastSavedBy;
                        return true;
                    }
                    break;

                // Any entity type without a case here is reported as not existing.
                default:
                    return false;
            }
            return false;
        }
    }
}
