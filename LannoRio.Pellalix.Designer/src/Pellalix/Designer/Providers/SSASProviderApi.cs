/*
 * Implements IProvider by forwarding each call to the Pellalix server. Call wraps the connection
 * and an anonymous arguments object in one POST body and reads the JSON reply as the member's
 * return type. Browse then sets Provider on each schema element. DAX is turned into text from the
 * DaxState here before it is sent. The instance keeps only the connection and client given to its
 * constructor. The Task members return already-completed tasks, so the caller's thread waits for
 * the HTTP reply.
 */
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.Schemas;
using LannoRio.Pellalix.Engine.Schemas.OLAP;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using Pellalix.Common.Olap;
using Pellalix.Designer.Providers.PellalixService;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Threading.Tasks;
using Action = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Action;

namespace Pellalix.Designer.Providers
{
    /// <summary>
    /// Browses and queries an Analysis Services connection through the Pellalix server instead of
    /// connecting to it directly as SSASProviderDirect does. Every member is one call to
    /// designer/ssas/{member} with the connection and the member's arguments; DAX goes as its text.
    /// The asynchronous members run synchronously, like those of SSASProviderDirect.
    /// </summary>
    public class SSASProviderApi : IProvider
    {
        /// <summary>
        /// Sent whole as Connection in every request body.
        /// </summary>
        private QueryConnection queryConnection;
        private PellalixClient pellalixClient;

        public SSASProviderApi(QueryConnection queryConnection, PellalixClient pellalixClient)
        {
            this.queryConnection = queryConnection;
            this.pellalixClient = pellalixClient;
        }

        /// <summary>
        /// Both come from the connection and call no server.
        /// </summary>
        public string DataSource => queryConnection.Server;
        public string InitialCatalog => queryConnection.InitialCatalog;

        /// <summary>
        /// Members without arguments send Arguments as null.
        /// </summary>
        public List<CommonDatabase> GetCatalogs() => Browse<CommonDatabase>("catalogs", null);
        public List<Cube> GetCubes() => Browse<Cube>("cubes", null);
        /// <summary>
        /// Goes through Call, not Browse, so nothing is set on the returned items.
        /// </summary>
        public List<Action> GetActions(string CatalogName, string SchemaName, string CubeName, string ActionName, string ActionType, string Coordinate, string CoordinateType, string Invocation)
            => Call<List<Action>>("actions", new { CatalogName, SchemaName, CubeName, ActionName, ActionType, Coordinate, CoordinateType, Invocation });
        /// <summary>
        /// The anonymous property names become the JSON field names, so renaming a parameter
        /// changes the request: GetDimensions("Sales") sends Arguments as {"cubeName":"Sales"}.
        /// </summary>
        public List<Dimension> GetDimensions(string cubeName) => Browse<Dimension>("dimensions", new { cubeName });
        public List<Hierarchy> GetHierarchies(string cubeName, string dimensionUniqueName) => Browse<Hierarchy>("hierarchies", new { cubeName, dimensionUniqueName });
        public List<Level> GetLevels(string cubeName, string dimensionUniqueName, string hierarchyUniqueName) => Browse<Level>("levels", new { cubeName, dimensionUniqueName, hierarchyUniqueName });
        public List<MeasureGroup> GetMeasureGroups(string cubeName) => Browse<MeasureGroup>("measuregroups", new { cubeName });
        /// <summary>
        /// The reply is plain names, so there is nothing for Browse to set.
        /// </summary>
        public List<string> GetNonEmptyMeasureGroups(string cubeName) => Call<List<string>>("nonemptymeasuregroups", new { cubeName });
        public List<Member> GetMemberMembers(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName, string levelNumber, string memberUniqueName, int maxNumbers)
            => Browse<Member>("membermembers", new { cubeName, dimensionUniqueName, hierarchyUniqueName, levelUniqueName, levelNumber, memberUniqueName, maxNumbers });
        public List<Measure> GetMeasures(string cubeName, string measureGroup) => Browse<Measure>("measures", new { cubeName, measureGroup });
        public List<Member> GetMembers(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName, string levelNumber, int maxNumbers)
            => Browse<Member>("members", new { cubeName, dimensionUniqueName, hierarchyUniqueName, levelUniqueName, levelNumber, maxNumbers });
        public List<Set> GetSets(string cubeName) => Browse<Set>("sets", new { cubeName });
        public List<KPI> GetKpis(string cubeName) => Browse<KPI>("kpis", new { cubeName });
        public List<Interface> GetFunctions() => Call<List<Interface>>("functions", null);

        /// <summary>
        /// executionTimeout is sent unchanged, 0 included.
        /// </summary>
        public QueryResult ExecuteMdx(string mdx, int executionTimeout = 0) => Call<QueryResult>("executemdx", new { mdx, executionTimeout });
        /// <summary>
        /// ExecuteMdx runs before the task is made, so an HTTP failure throws from this call itself
        /// rather than from awaiting the task.
        /// </summary>
        public Task<QueryResult> ExecuteMdxAsync(string mdx, int executionTimeout = 0) => Task.FromResult(ExecuteMdx(mdx, executionTimeout));

        /// <summary>
        /// Result does not block on an unfinished task here, and because ExecuteDaxAsync throws
        /// before it returns a task, a failure arrives as the plain exception, not wrapped in an
        /// AggregateException.
        /// </summary>
        public QueryResult ExecuteDax(DaxState daxState, int executionTimeout = 0) => ExecuteDaxAsync(daxState, executionTimeout).Result;
        public Task<QueryResult> ExecuteDaxAsync(DaxState daxState, int executionTimeout = 0, DaxDefinitionDrilledRow drilledRow = null)
        {
            // The DAX text is built here, as SSASProviderDirect builds it, so only text is sent.
            string dax = drilledRow != null ? daxState.DrillDown(drilledRow) : daxState.ToDax(false);
            // Only the DAX text and the timeout are sent; the DaxState and the drilled row stay
            // here.
            return Task.FromResult(Call<QueryResult>("executedax", new { dax, executionTimeout }));
        }

        public List<DaxDefinitionModel> GetDaxMetaStructure() => Call<List<DaxDefinitionModel>>("daxmetastructure", null);

        /// <summary>
        /// The default timeout here is 30, unlike 0 for the other queries. The parameter name Query
        /// becomes the JSON field "Query".
        /// </summary>
        public Task<DataTable> ExecuteMdxReturnDataTableAsync(string Query, int executionTimeout = 30)
            => Task.FromResult(Call<DataTable>("executemdxdatatable", new { Query, executionTimeout }));

        /// <summary>
        /// The elements a browse member reads get this provider, as those of SSASProviderDirect do
        /// (the JSON does not carry it), so that they read their children through it.
        /// </summary>
        private List<T> Browse<T>(string member, object arguments) where T : SchemaBaseElement
        {
            List<T> elements = Call<List<T>>(member, arguments);
            // Provider is set after the list is read, on the same list object that is returned.
            elements.ForEach(x => x.Provider = this);
            return elements;
        }

        private T Call<T>(string member, object arguments)
        {
            // Reads use POST as well, since every request carries the connection in its body, e.g.
            // {"Connection":{...},"Arguments":{"cubeName":"Sales"}}.
            return pellalixClient.Send<T>(HttpMethod.Post, "designer/ssas/" + member, new { Connection = queryConnection, Arguments = arguments });
        }
    }
}
