/*
 * Contract for an OLAP-style provider. It browses metadata from catalogs and cubes down through
 * dimensions, hierarchies, levels and members, and it lists measures, measure groups, sets, KPIs,
 * actions and functions. It runs MDX or DAX queries synchronously or asynchronously, returning a
 * QueryResult. A separate async MDX call returns a DataTable instead.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using Action = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Action;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP;

public interface IProvider
{
    string DataSource { get; }
    string InitialCatalog { get; }

    List<CommonDatabase> GetCatalogs();
    List<Cube> GetCubes();
    List<Action> GetActions(string CatalogName, string SchemaName, string CubeName, string ActionName, string ActionType, string Coordinate, string CoordinateType, string Invocation);
    List<Dimension> GetDimensions(string cubeName);
    List<Hierarchy> GetHierarchies(string cubeName, string dimensionUniqueName);
    List<Level> GetLevels(string cubeName, string dimensionUniqueName, string hierarchyUniqueName);
    List<MeasureGroup> GetMeasureGroups(string cubeName);
    List<string> GetNonEmptyMeasureGroups(string cubeName);
    /// <summary>
    /// Unlike GetMembers, this takes a memberUniqueName in addition to the level arguments; both
    /// cap the result with maxNumbers.
    /// </summary>
    List<Member> GetMemberMembers(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName, string levelNumber, string memberUniqueName, int maxNumbers);
    List<Measure> GetMeasures(string cubeName, string measureGroup);
    List<Member> GetMembers(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName, string levelNumber, int maxNumbers);
    List<Set> GetSets(string cubeName);
    List<KPI> GetKpis(string cubeName);
    List<Interface> GetFunctions();
    Task<QueryResult> ExecuteMdxAsync(string mdx, int executionTimeout = 0);
    QueryResult ExecuteMdx(string mdx, int executionTimeout = 0);
    /// <summary>
    /// Only the async DAX call accepts a drilled row; the synchronous overload has no such
    /// parameter.
    /// </summary>
    Task<QueryResult> ExecuteDaxAsync(DaxState daxState, int executionTimeout = 0, DaxDefinitionDrilledRow? drilledRow = null);
    QueryResult ExecuteDax(DaxState daxState, int executionTimeout = 0);
    List<DaxDefinitionModel> GetDaxMetaStructure();
    /// <summary>
    /// The timeout here defaults to 30 rather than 0 as in the other execute methods, and like all
    /// interface defaults it applies only to calls made through IProvider.
    /// </summary>
    Task<DataTable> ExecuteMdxReturnDataTableAsync(string Query, int executionTimeout = 30);
}
