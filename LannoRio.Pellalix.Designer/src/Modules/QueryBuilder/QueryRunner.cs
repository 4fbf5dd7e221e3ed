using LannoRio.Pellalix.Engine.Providers;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common.Logging;
using Pellalix.Designer.Providers;
using System;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Runs the designer's queries as their text panes show them: the state is built as the MDX,
    /// SQL and DAX panes build theirs, in preview mode with the framework's global variables (a SQL
    /// query with its connection's database), and runs by the query's kind: MDX and DAX on
    /// Analysis Services through the Pellalix server, SQL on the query's database.
    /// </summary>
    public static class QueryRunner
    {
        /// <summary>
        /// The result of the query, and in state the QueryState or DaxState it ran from; null for an
        /// Application Insights query, which the engine cannot run. Throws when the query cannot
        /// run, and with the result's MdxErrorMessage when the result reports a failed run, so that
        /// the caller shows it and keeps its previous result. alternativeColumnAxisId selects the
        /// column axis of an MDX query; maxRows limits the rows of a SQL result, zero or less takes
        /// them all.
        /// </summary>
        public static QueryResult Run(CommonQueryDefinition query, out object state, string alternativeColumnAxisId = null, int maxRows = 0)
        {
            state = null;
            Shell shell = (Application.Current as App).MainShell;
            if (query.Connection == null)
                throw new InvalidOperationException("The query has no connection. Select a connection before running it.");
            if (query is AppInsightsQueryDefinition)
                return null;

            var globalVariables = shell.CurrentProvider.GetGlobalVariables();
            QueryResult result;
            if (query is DatabaseQueryDefinition)
            {
                QueryState sqlState = new QueryState(query) { InPreviewMode = true, GlobalVariables = globalVariables, DataBaseName = query.Connection.InitialCatalog };
                state = sqlState;
                result = new BaseSqlProvider(query.Connection, shell.SqlQuery).ExecuteSql(sqlState.Sql, query.Connection, 0, maxRows);
            }
            else
            {
                if (shell.PellalixClient == null)
                    throw new InvalidOperationException("No Pellalix server is set, so the query cannot run on Analysis Services.");

                SSASProviderApi provider = new SSASProviderApi(query.Connection, shell.PellalixClient);
                if (query is DaxQueryDefinition)
                {
                    DaxState daxState = new DaxState(query as DaxQueryDefinition) { InPreviewMode = true, GlobalVariables = globalVariables };
                    state = daxState;
                    result = provider.ExecuteDax(daxState);
                }
                else
                {
                    QueryState mdxState = new QueryState(query) { InPreviewMode = true, GlobalVariables = globalVariables, AlternativeColumnAxisID = alternativeColumnAxisId };
                    state = mdxState;
                    string mdx = mdxState.Mdx;
                    if (String.IsNullOrEmpty(mdx))
                        throw new InvalidOperationException(mdxState.StatusMessage ?? "No MDX could be built from the query.");
                    result = provider.ExecuteMdx(mdx);
                }
            }

            if (result != null && result.ExecutionStatus != ExecutionStatus.OK)
                throw new InvalidOperationException(result.ExecutionStatus + ": " + result.MdxErrorMessage);
            return result;
        }
    }
}
