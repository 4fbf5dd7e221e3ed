/*
 * Contract for a database-backed store of report definitions and schema. It loads, saves and
 * deletes queries, filters, images, menu groups and report containers. Reports can be fetched and
 * deleted through it but not saved. It also lists tables, views, columns and stored procedures.
 * Save and delete calls return a bool, and QueryConnection is settable alongside the read-only
 * DataSource and InitialCatalog.
 */
using System.Collections.Generic;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Schemas.Database;

public interface IDbProvider
{
    string DataSource { get; }
    string InitialCatalog { get; }

    //queries
    List<CommonQueryDefinition> GetQueries(QueryType queryType);
    CommonQueryDefinition GetQuery(string queryID);
    bool SaveQuery(CommonQueryDefinition query);

    //reports
    Report GetReport(string reportID);

    //filters
    List<Filter> GetFilters();
    Filter GetFilter(string filterID);
    bool SaveFilter(Filter filter);

    //images
    List<Image> GetImages();
    Image GetImage(string ImageID);
    bool SaveImage(Image Image);

    List<MenuGroup> GetMenuGroups();
    MenuGroup GetMenuGroup(string MenuID);
    bool SaveMenuGroup(MenuGroup Menu);
    bool DeleteMenuGroup(MenuGroup  Menu);

    //reportcontainers
    List<ReportContainer> GetReportContainers(bool useXml=false);
    ReportContainer GetReportContainer(string ReportContainerID,bool alwaysReadReport=false);
    bool SaveReportContainer(ReportContainer ReportContainer);
    bool DeleteReportContainer(ReportContainer ReportContainer);

    bool DeleteReport(Report report);
    bool DeleteImage(Image image);
    bool DeleteQuery(CommonQueryDefinition query);

    /// <summary>
    /// Accepts any IPellalixBaseElement, so one method serves every element kind that has a folder.
    /// </summary>
    bool UpdateFolderID(IPellalixBaseElement element);
    /// <summary>
    /// Returns nothing, so a failed test cannot be reported through a return value.
    /// </summary>
    void TestConnection();
    QueryConnection QueryConnection { get; set; }

    List<SchemaBaseElement> GetTables();
    List<SchemaBaseElement> GetViews();
    List<SchemaBaseElement> GetColumns(string tableView);
    List<SchemaBaseElement> GetStoredProcedures();
}
