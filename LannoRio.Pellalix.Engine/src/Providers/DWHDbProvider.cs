/*
 * Exposes follower, input, schema, search-index, time-date and campaign operations against one
 * QueryConnection obtained from the framework provider, each passing straight through to the
 * chosen ISqlQuery together with that connection. The constructor picks the direct implementation
 * when the connection exists and has no proxy server, and the API implementation otherwise. Each
 * method returns the service's task without awaiting it.
 */
using Pellalix.Common.Database;
using Pellalix.Common.Models;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.Providers;
using Pellalix.Engine.Providers.Database;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using QueryConnection = Pellalix.Common.Olap.QueryConnection;

namespace LannoRio.Pellalix.Engine.Providers
{
    public class DWHDbProvider : BaseSqlProvider
    {
        /// <summary>
        /// The connection is looked up from the framework provider by a fixed key; a null
        /// connection, or one with a proxy server set, selects sqlQueryApi.
        /// </summary>
        public DWHDbProvider(DWHQueryConnection connection, ISqlQueryDirect sqlQueryDirect, ISqlQueryApi sqlQueryApi,   IPellalixFrameworkProvider frameworkProvider) 
        {
            QueryConnection = frameworkProvider.GetConnection("Connection_102");
            if (QueryConnection != null && string.IsNullOrWhiteSpace(QueryConnection.ProxyServer))
            {
                sqlQuery = sqlQueryDirect;
                return;
            }

            sqlQuery = sqlQueryApi;
        }

        /// <summary>
        /// Returns the service's task unawaited, so exceptions raised inside it surface when the
        /// caller awaits it.
        /// </summary>
        public Task UpdateFollowers(string actor, IEnumerable<string> storesToFollow)
        {
            return sqlQuery.UpdateFollowers(actor, storesToFollow, QueryConnection);
        }

        public Task<string> SaveInput(Input input)
        {
            return sqlQuery.SaveInput(input, QueryConnection);
        }

        public Task<InputResult> SaveInputWithMultipleInputs(InputWithMultipleInputs input)
        {
            return sqlQuery.SaveInputWithMultipleInputs(input, QueryConnection);
        }

        public Task<InputResult> SaveInput2(InputManifest2 inputManifest)
        {
            return sqlQuery.SaveInput2(inputManifest, QueryConnection);
        }

        public Task<InputResult> SaveInputV3(InputManifestV3 inputManifest)
        {
            return sqlQuery.SaveInputV3(inputManifest, QueryConnection);
        }

        public Task<InputResult> SaveInputSchemaModel(InputSchemaModel inputSchemaModel)
        {
            return sqlQuery.SaveInputSchemaModel(inputSchemaModel, QueryConnection);
        }

        public Task<InputResult> GenerateInputSchemaViewSQL(string schemaId)
        {
            return sqlQuery.GenerateInputSchemaViewSQL(schemaId, QueryConnection);
        }

        public Task ProcessInput(string processGuid)
        {
            return sqlQuery.ProcessInput(processGuid, QueryConnection);
        }

        /// <summary>
        /// version defaults to 1 and schemaId to null; both are forwarded unchanged.
        /// </summary>
        public Task<InputResult> ProcessInputJson(string processGuid, int version = 1, string schemaId = null)
        {
            return sqlQuery.ProcessInputJson(processGuid, QueryConnection, version, schemaId);
        }

        public Task SaveSearchIndexAsDataTable(DataTable searchIndex)
        {
            return sqlQuery.SaveSearchIndexAsDataTable(searchIndex, QueryConnection);
        }

        public Task<List<TimeDate>> GetTimeDates()
        {
            return sqlQuery.GetTimeDates(QueryConnection);
        }

        public Task SaveCampaignDetails(string campaignId, string campaignName, string campaignData, string userId)
        {
            return sqlQuery.SaveCampaignDetails(campaignId, campaignName, campaignData, userId, QueryConnection);
        }
    }
}
