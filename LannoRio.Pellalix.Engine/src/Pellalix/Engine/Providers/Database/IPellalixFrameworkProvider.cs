/*
 * Declares the data-access contract for framework elements: query connections, queries, reports
 * and containers, filters, menus, images, translations, folders, template groups, doc types,
 * palettes, skins, configs, followers, favorites and filtersets. Most members are synchronous
 * lookups returning an element or a list, or saves returning a bool; every favorite and filterset
 * member returns a Task instead. Several names are overloaded or carry optional parameters, so the
 * number and types of arguments decide which member a call binds to. GetCompareFrameworksElements
 * and UpdateFramework take a second FrameworkDbProvider as targetProvider.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using Pellalix.Common.Olap;
using Pellalix.Common;
using Pellalix.Common.Collections;
using System.Collections.ObjectModel;
using System;
using Pellalix.Common.Configuration;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using Pellalix.Common.Database;
using LannoRio.Pellalix.Engine.Followers;
using LannoRio.Pellalix.Engine.Providers.Database;

namespace Pellalix.Engine.Providers.Database
{
    public interface IPellalixFrameworkProvider
    {
        QueryConnection GetConnection(string connectionID);

        IEnumerable<QueryConnection> GetConnections(ServerTypes type, QueryConnection connection);
        IEnumerable<QueryConnection> GetConnections(ServerTypes type);
        string GetBuildNumber();

        /// <summary>
        /// paramId defaults to null, so a caller may pass only the parameter type.
        /// </summary>
        ObservableCollectionEx<SysParam> GetSystemParameters(SysParam.SysParamType paramType, string paramId = null);
        CommonQueryDefinition GetQuery(string queryID);

        Filter GetFilter(string FilterID);

        List<Follower> GetStoresIFollow(string Actor);
        List<Follower> GetStoresFollowingMe(string Actor);

        bool UpdateFollowers(string actor, List<string> follows);


        Report GetReport(string reportID);
        List<PellalixLanguage> GetLanguages();
        List<MenuGroup> GetMenuGroups();
        Image GetImage(string ImageID);
        MenuGroup GetMenuGroup(string MenuGroupID);
        /// <summary>
        /// A call with no arguments binds to the parameterless GetMenuGroups above, not to this
        /// one, because C# prefers the candidate that needs no default arguments.
        /// </summary>
        List<MenuGroup> GetMenuGroups(bool includeMenus = false);
        List<Image> GetImages(bool OnlyAppImages = false);
        string GetXml(string id, PellalixEntityType entityType);
        bool SearchInXml(string xml, string searchFor);
        bool Replace(string from, string to);
        /// <summary>
        /// Each out parameter must be assigned before a normal return, so callers always receive
        /// the original XML, the resulting XML and a caption, even when the result is false.
        /// </summary>
        bool Replace(string id, PellalixEntityType entityType, string from, string to, out string originalXml,
            out string resultingXml, out string caption);

        /// <summary>
        /// Every parameter is optional, so callers usually name just the ones they need; isPublic
        /// is a nullable bool with three states rather than two.
        /// </summary>
        Task<List<Filterset>> GetFiltersetsAsync(bool? isPublic = null, string filtersetId = null,
            string userId = null, string ownerStore= null,
            string providerId = null, string filtersetTypes = null, string filterId = null, bool getAllForMigration = false);


        Task<List<FiltersetGroup>> GetFiltersetGroupsAsync(bool? isPublic = null,
            string userId = null, string groupOwnerStore = null, string providerId = null);

        Task<bool> SaveFiltersetAsync(Filterset filterset, Favorite favorite = null);
        Task<bool> DeleteFiltersetAsync(string filtersetId);

        Task<List<Favorite>> GetFavoritesAsync(string userIdToGet, string providerIdToGet,
            string favoriteTypes = null, string reportId = null, bool getAllForMigration = false);
        /// <summary>
        /// Takes the favorite id as a Guid, while SetFavoriteAsStartPage, SetFavoriteMigrated and
        /// DeleteFavoriteAsync take it as a string.
        /// </summary>
        Task<Favorite> GetFavoriteAsync(Guid favoriteId);
        Task<bool> SaveFavoriteAsync(Favorite favorite);
        Task<bool> SetFavoriteAsStartPage(string favoriteId, string favoriteType, string userId, string providerId);
        Task<bool> SetFavoriteMigrated(string favoriteId);
        Task<bool> SetFiltersetMigrated(string filtersetId);
        Task<bool> UnmigrateFavoritesAndFiltersets();
        Task<bool> DeleteFavoriteAsync(string favoriteId);
        bool SaveReport(Report report);

        List<IPellalixBaseElement> GetCompareFrameworksElements(FrameworkDbProvider targetProvider);

        /// <summary>
        /// objectsToUpdate is passed by ref, so the implementation may replace the caller's list
        /// and the caller must pass an assigned variable; the out values return a count and
        /// messages for system objects and translations.
        /// </summary>
        bool UpdateFramework(FrameworkDbProvider targetProvider, ref List<IPellalixBaseElement> objectsToUpdate,
            bool includeSystemObjects, bool includeTranslations, ISqlQuery sqlQuery,
            out int numberOfUpdated, out string systemObjectsMessage, out string translationsMessage);

        bool SaveDocTranslation(Translation translation);
        bool SaveTranslation(Translation translation);
        List<Translation> GetTranslations();
        List<Translation> GetDocTranslations(string docTypeId = null, string languageId = null);


        /// <summary>
        /// folderId defaults to an empty string rather than null, and entityType defaults to
        /// PellalixEntityType.Unknown.
        /// </summary>
        List<IPellalixBaseElement> GetFolders(string folderId = "", PellalixEntityType entityType = PellalixEntityType.Unknown);
        ReportContainer GetReportContainer(string reportContainerID, bool alwaysReadReport = false);
        List<Report> GetReports();
        List<SystemColor> GetSystemColors();
        /// <summary>
        /// This overload and GetReport(reportID) are separate members because getConnection has no
        /// default, so an implementation may treat the two calls differently.
        /// </summary>
        Report GetReport(string reportID, bool getConnection, bool ignoreReportContainers = false);
        Filter GetFilter(string FilterID, bool getConnection, bool ignoreReports = false);
        ContextFilter GetContextFilter(string ContextFilterID);
        TileTemplate GetTileTemplate(string id);
        Palette GetPalette(string PaletteID);
        /// <summary>
        /// The six-item tuple is positional; the signature gives no names for Item1 to Item6, so
        /// their meaning comes only from the implementation.
        /// </summary>
        List<Tuple<string, string, string, string, string, bool>> GetReportsWithQueryKvp(string queryID);
        List<Filter> GetFilters();
        GlobalVariable GetGlobalVariable(string globalVariableID);
        List<ReportContainer> GetReportContainers(bool useXml = false);

        ObservableCollection<ReportContainer> GetReportContainersWithFilter(string filterID);
        List<ReportContainer> GetReportContainersForDependencies();

        string GetXmlFromElement(LannoRio.Pellalix.Engine.ElementDependencies.PellalixElementNode node);

        string GetXmlFromElement(string id, PellalixEntityType type);

        /// <summary>
        /// Takes the id as a short, unlike the string ids used by the other single-element getters.
        /// </summary>
        SystemColor GetSystemColor(short SystemColorID);

        List<HtmlTemplate> GetHtmlTemplates(string Id = null);
        PellalixFolder GetTemplateGroupFolder(string userName = null);
        IEnumerable<TemplateGroup> GetTemplateGroups(bool ignoreContent = false);

        bool SaveDocType(DocType docType);
        bool DeleteDocType(DocType docType);

        ObservableCollection<DocType> GetDocTypes();
        List<Tuple<string, string, string, string, string>> GetMembersWithDocTypesForQuery(string queryid);

        /// <summary>
        /// favoriteType is an int here but a string in SetFavoriteAsStartPage.
        /// </summary>
        Task<string> GetStartupFavoriteIdAsync(string userId, string providerId, int favoriteType);
        List<Palette> GetPalettes();

        TemplateGroup GetTemplateGroup(string templateGroupID);

        bool SaveTemplateGroup(TemplateGroup templateGroup, bool retainFrameworkVersionAndBuildNumber, string userName = null);

        /// <summary>
        /// Overload choice follows the arguments: SaveTemplateGroup(group, true) and
        /// SaveTemplateGroup(group, true, "user") bind to the three-parameter version above, while
        /// SaveTemplateGroup(group, true, false) binds here, with the first bool taken as
        /// ignoreTimestamp.
        /// </summary>
        bool SaveTemplateGroup(TemplateGroup templateGroup, bool ignoreTimestamp, bool retainFrameworkVersionAndBuildNumber,
            bool isUpdateFrameworks = false, string userName = null);
        bool DeleteTemplateGroup(TemplateGroup TemplateGroup);

        List<ComparablePeriodeDeviation> GetComparablePeriodeDeviations();
        List<Skin> GetSkins();

        List<CommonQueryDefinition> GetQueries(LannoRio.Pellalix.Engine.Schemas.Database.QueryType queryType);
        ObservableCollection<GlobalVariable> GetGlobalVariables();

        PellalixFolder GetFolder(string folderId);
        bool SaveFolder(PellalixFolder folder);
        bool DeleteFolder(PellalixFolder folder, List<IPellalixBaseElement> elementsToDelete);

        /// <summary>
        /// Results come back through the ref list rather than a return value, so the caller must
        /// pass an assigned list variable.
        /// </summary>
        void GetSubFolders(IPellalixBaseElement folder, ref List<IPellalixBaseElement> folders);

        List<Config> GetConfigs();
        /// <summary>
        /// The caller states through isNew whether the config is new.
        /// </summary>
        bool SaveConfig(Config config, bool isNew);
        bool DeleteConfig(Config config);
        List<string> GetFilterIdsWithFulltextSearch();
        /// <summary>
        /// Returns a nullable bool, so callers must handle null separately from true and false.
        /// </summary>
        bool? IsTranslationUnused(string resourceId);
    }
}
