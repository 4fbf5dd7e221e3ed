/*
 * An in-memory IPellalixFrameworkProvider for tests. Tests fill the public lists, and the read
 * members answer by searching them with FirstOrDefault on the ID, so an unknown ID gives null and
 * duplicate IDs resolve to the first entry added. Most getters hand out the list itself, except
 * GetConfigs, which copies it. SaveConfig and DeleteConfig only append a line to Calls and return
 * true, leaving Configs unchanged, so a test checks writes through Calls. Every member outside
 * these lookups and config calls throws NotImplementedException, so code under test that reaches
 * them fails at once.
 */
using System.Collections.ObjectModel;
using LannoRio.Pellalix.Engine.Followers;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Configuration;
using Pellalix.Common.Database;
using Pellalix.Common.Olap;
using Pellalix.Engine.Providers.Database;

namespace Pellalix.Tests;

/// <summary>
/// Stands in for FrameworkDbProvider, the framework database the program hands to the engine.
/// It answers the read calls of element dependencies and the config calls of the settings
/// engine from in-memory lists; every other member throws.
/// </summary>
internal class FakeFrameworkProvider : IPellalixFrameworkProvider
{
    /// <summary>
    /// Get-only but mutable: tests add entries directly, and the getters below return these same
    /// instances.
    /// </summary>
    public List<ReportContainer> ReportContainers { get; } = new();
    public List<Report> Reports { get; } = new();
    public List<Filter> Filters { get; } = new();
    public List<Image> Images { get; } = new();
    public List<SystemColor> SystemColors { get; } = new();
    public List<Translation> Translations { get; } = new();
    public List<Palette> Palettes { get; } = new();
    public List<Config> Configs { get; } = new();
    /// <summary>
    /// Logs config writes in call order as "insert key=value", "update key=value" or "delete key".
    /// </summary>
    public List<string> Calls { get; } = new();

    /// <summary>
    /// alwaysReadReport is ignored; a container is found only by an exact ID match.
    /// </summary>
    public ReportContainer GetReportContainer(string reportContainerID, bool alwaysReadReport = false) => ReportContainers.FirstOrDefault(x => x.ID == reportContainerID);
    public Report GetReport(string reportID) => Reports.FirstOrDefault(x => x.ID == reportID);
    /// <summary>
    /// The connection and container flags are ignored; the lookup is the same as the one-argument
    /// overload.
    /// </summary>
    public Report GetReport(string reportID, bool getConnection, bool ignoreReportContainers = false) => GetReport(reportID);
    public List<Report> GetReports() => Reports;
    public Filter GetFilter(string FilterID) => Filters.FirstOrDefault(x => x.ID == FilterID);
    /// <summary>
    /// The connection and report flags are ignored, as in the GetReport overload.
    /// </summary>
    public Filter GetFilter(string FilterID, bool getConnection, bool ignoreReports = false) => GetFilter(FilterID);
    /// <summary>
    /// Context filters are not modelled; the lookup always returns null.
    /// </summary>
    public ContextFilter GetContextFilter(string ContextFilterID) => null;
    public Image GetImage(string ImageID) => Images.FirstOrDefault(x => x.ID == ImageID);
    /// <summary>
    /// Queries exist only as the Query of a report. Reports without one are skipped, and the first
    /// report holding a query with that ID wins.
    /// </summary>
    public CommonQueryDefinition GetQuery(string queryID) => Reports.Select(x => x.Query).FirstOrDefault(x => x != null && x.ID == queryID);
    /// <summary>
    /// Each report using the query yields (ID, "", Name, LastSaved, LastSavedBy, false); for a
    /// report "r1" named "Sales", that is ("r1", "", "Sales", …, …, false).
    /// </summary>
    public List<Tuple<string, string, string, string, string, bool>> GetReportsWithQueryKvp(string queryID) =>
        Reports.Where(x => x.Query != null && x.Query.ID == queryID).Select(x => Tuple.Create(x.ID, "", x.Name, x.LastSaved, x.LastSavedBy, false)).ToList();
    /// <summary>
    /// Returns the live list, so a caller adding to it changes what later calls see.
    /// </summary>
    public List<Filter> GetFilters() => Filters;
    public List<SystemColor> GetSystemColors() => SystemColors;
    /// <summary>
    /// Colors are matched on the short ColorID, not on a string ID.
    /// </summary>
    public SystemColor GetSystemColor(short SystemColorID) => SystemColors.FirstOrDefault(x => x.ColorID == SystemColorID);
    public List<Translation> GetTranslations() => Translations;
    public Palette GetPalette(string PaletteID) => Palettes.FirstOrDefault(x => x.PaletteID == PaletteID);
    /// <summary>
    /// Global variables and tile templates are not modelled and always come back null.
    /// </summary>
    public GlobalVariable GetGlobalVariable(string globalVariableID) => null;
    public TileTemplate GetTileTemplate(string id) => null;
    /// <summary>
    /// A container qualifies when any of its FilterAssociations names the filter. The
    /// ObservableCollection constructor copies the matches, so changing the collection leaves
    /// ReportContainers alone.
    /// </summary>
    public ObservableCollection<ReportContainer> GetReportContainersWithFilter(string filterID) =>
        new(ReportContainers.Where(x => x.FilterAssociations.Any(f => f.FilterID == filterID)));
    /// <summary>
    /// The dependency scan sees every container in the list, with no filtering.
    /// </summary>
    public List<ReportContainer> GetReportContainersForDependencies() => ReportContainers;
    /// <summary>
    /// No HTML templates are modelled; each call returns a new empty list whatever the Id.
    /// </summary>
    public List<HtmlTemplate> GetHtmlTemplates(string Id = null) => new();

    /// <summary>
    /// Unlike the other getters, this returns a copy, so the settings engine cannot change Configs
    /// through the returned list.
    /// </summary>
    public List<Config> GetConfigs() => Configs.ToList();
    /// <summary>
    /// Records the write instead of storing it. For example, SaveConfig(new Config { SettingsKey =
    /// "a", SettingsValue = "1" }, true) logs "insert a=1" and GetConfigs still returns the old
    /// list.
    /// </summary>
    public bool SaveConfig(Config config, bool isNew)
    {
        Calls.Add((isNew ? "insert " : "update ") + config.SettingsKey + "=" + config.SettingsValue);
        return true;
    }
    /// <summary>
    /// Logs only the key. The config stays in Configs, and the call always reports success.
    /// </summary>
    public bool DeleteConfig(Config config)
    {
        Calls.Add("delete " + config.SettingsKey);
        return true;
    }

    /// <summary>
    /// Connections, versions and every member below are outside what the fake supports; any call
    /// throws NotImplementedException.
    /// </summary>
    public QueryConnection GetConnection(string connectionID) => throw new NotImplementedException();
    public IEnumerable<QueryConnection> GetConnections(ServerTypes type, QueryConnection connection) => throw new NotImplementedException();
    public IEnumerable<QueryConnection> GetConnections(ServerTypes type) => throw new NotImplementedException();
    public string GetBuildNumber() => throw new NotImplementedException();
    public ObservableCollectionEx<SysParam> GetSystemParameters(SysParam.SysParamType paramType, string paramId = null) => throw new NotImplementedException();
    public List<Follower> GetStoresIFollow(string Actor) => throw new NotImplementedException();
    public List<Follower> GetStoresFollowingMe(string Actor) => throw new NotImplementedException();
    public bool UpdateFollowers(string actor, List<string> follows) => throw new NotImplementedException();
    public List<PellalixLanguage> GetLanguages() => throw new NotImplementedException();
    public List<MenuGroup> GetMenuGroups() => throw new NotImplementedException();
    public MenuGroup GetMenuGroup(string MenuGroupID) => throw new NotImplementedException();
    public List<MenuGroup> GetMenuGroups(bool includeMenus = false) => throw new NotImplementedException();
    public List<Image> GetImages(bool OnlyAppImages = false) => throw new NotImplementedException();
    public string GetXml(string id, PellalixEntityType entityType) => throw new NotImplementedException();
    public bool SearchInXml(string xml, string searchFor) => throw new NotImplementedException();
    public bool Replace(string from, string to) => throw new NotImplementedException();
    public bool Replace(string id, PellalixEntityType entityType, string from, string to, out string originalXml, out string resultingXml, out string caption) => throw new NotImplementedException();
    public Task<List<Filterset>> GetFiltersetsAsync(bool? isPublic = null, string filtersetId = null, string userId = null, string ownerStore = null, string providerId = null, string filtersetTypes = null, string filterId = null, bool getAllForMigration = false) => throw new NotImplementedException();
    public Task<List<FiltersetGroup>> GetFiltersetGroupsAsync(bool? isPublic = null, string userId = null, string groupOwnerStore = null, string providerId = null) => throw new NotImplementedException();
    public Task<bool> SaveFiltersetAsync(Filterset filterset, Favorite favorite = null) => throw new NotImplementedException();
    public Task<bool> DeleteFiltersetAsync(string filtersetId) => throw new NotImplementedException();
    public Task<List<Favorite>> GetFavoritesAsync(string userIdToGet, string providerIdToGet, string favoriteTypes = null, string reportId = null, bool getAllForMigration = false) => throw new NotImplementedException();
    public Task<Favorite> GetFavoriteAsync(Guid favoriteId) => throw new NotImplementedException();
    public Task<bool> SaveFavoriteAsync(Favorite favorite) => throw new NotImplementedException();
    public Task<bool> SetFavoriteAsStartPage(string favoriteId, string favoriteType, string userId, string providerId) => throw new NotImplementedException();
    public Task<bool> SetFavoriteMigrated(string favoriteId) => throw new NotImplementedException();
    public Task<bool> SetFiltersetMigrated(string filtersetId) => throw new NotImplementedException();
    public Task<bool> UnmigrateFavoritesAndFiltersets() => throw new NotImplementedException();
    public Task<bool> DeleteFavoriteAsync(string favoriteId) => throw new NotImplementedException();
    public bool SaveReport(Report report) => throw new NotImplementedException();
    public List<IPellalixBaseElement> GetCompareFrameworksElements(FrameworkDbProvider targetProvider) => throw new NotImplementedException();
    /// <summary>
    /// Framework comparison and update need a real FrameworkDbProvider target and are never served
    /// by the fake.
    /// </summary>
    public bool UpdateFramework(FrameworkDbProvider targetProvider, ref List<IPellalixBaseElement> objectsToUpdate, bool includeSystemObjects, bool includeTranslations, ISqlQuery sqlQuery, out int numberOfUpdated, out string systemObjectsMessage, out string translationsMessage) => throw new NotImplementedException();
    public bool SaveDocTranslation(Translation translation) => throw new NotImplementedException();
    public bool SaveTranslation(Translation translation) => throw new NotImplementedException();
    public List<Translation> GetDocTranslations(string docTypeId = null, string languageId = null) => throw new NotImplementedException();
    public List<IPellalixBaseElement> GetFolders(string folderId = "", PellalixEntityType entityType = PellalixEntityType.Unknown) => throw new NotImplementedException();
    public List<ReportContainer> GetReportContainers(bool useXml = false) => throw new NotImplementedException();
    public string GetXmlFromElement(LannoRio.Pellalix.Engine.ElementDependencies.PellalixElementNode node) => throw new NotImplementedException();
    public string GetXmlFromElement(string id, PellalixEntityType type) => throw new NotImplementedException();
    public PellalixFolder GetTemplateGroupFolder(string userName = null) => throw new NotImplementedException();
    public IEnumerable<TemplateGroup> GetTemplateGroups(bool ignoreContent = false) => throw new NotImplementedException();
    public bool SaveDocType(DocType docType) => throw new NotImplementedException();
    public bool DeleteDocType(DocType docType) => throw new NotImplementedException();
    public ObservableCollection<DocType> GetDocTypes() => throw new NotImplementedException();
    public List<Tuple<string, string, string, string, string>> GetMembersWithDocTypesForQuery(string queryid) => throw new NotImplementedException();
    public Task<string> GetStartupFavoriteIdAsync(string userId, string providerId, int favoriteType) => throw new NotImplementedException();
    public List<Palette> GetPalettes() => throw new NotImplementedException();
    public TemplateGroup GetTemplateGroup(string templateGroupID) => throw new NotImplementedException();
    public bool SaveTemplateGroup(TemplateGroup templateGroup, bool retainFrameworkVersionAndBuildNumber, string userName = null) => throw new NotImplementedException();
    public bool SaveTemplateGroup(TemplateGroup templateGroup, bool ignoreTimestamp, bool retainFrameworkVersionAndBuildNumber, bool isUpdateFrameworks = false, string userName = null) => throw new NotImplementedException();
    public bool DeleteTemplateGroup(TemplateGroup TemplateGroup) => throw new NotImplementedException();
    public List<ComparablePeriodeDeviation> GetComparablePeriodeDeviations() => throw new NotImplementedException();
    public List<Skin> GetSkins() => throw new NotImplementedException();
    public List<CommonQueryDefinition> GetQueries(LannoRio.Pellalix.Engine.Schemas.Database.QueryType queryType) => throw new NotImplementedException();
    public ObservableCollection<GlobalVariable> GetGlobalVariables() => throw new NotImplementedException();
    public PellalixFolder GetFolder(string folderId) => throw new NotImplementedException();
    public bool SaveFolder(PellalixFolder folder) => throw new NotImplementedException();
    public bool DeleteFolder(PellalixFolder folder, List<IPellalixBaseElement> elementsToDelete) => throw new NotImplementedException();
    public void GetSubFolders(IPellalixBaseElement folder, ref List<IPellalixBaseElement> folders) => throw new NotImplementedException();
    public List<string> GetFilterIdsWithFulltextSearch() => throw new NotImplementedException();
    public bool? IsTranslationUnused(string resourceId) => throw new NotImplementedException();
}
