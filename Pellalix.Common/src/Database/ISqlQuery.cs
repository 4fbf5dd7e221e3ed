/*
 * Defines the database operations the rest of the code calls, and every member receives the
 * QueryConnection to run against. Read calls return a DataTable, either directly or as a Task.
 * Write calls return the affected row count, a bool when asynchronous, or nothing. The remaining
 * members store and process domain data such as activity log records, followers, input manifests
 * in several versions, search indexes, report statistics, time dates and campaign details.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Pellalix.Common.Logging;
using Pellalix.Common.Models;
using Pellalix.Common.Olap;


namespace Pellalix.Common.Database
{
    public interface ISqlQuery
    {
        void TestConnection(QueryConnection queryConnection);
        
        /// <summary>
        /// The parameters match the shape of DbConnection.GetSchema, which also takes a collection
        /// name and an array of restriction values.
        /// </summary>
        DataTable GetSchemaElements(QueryConnection queryConnection, string collectionName,
            string[] restrictions);
        /// <summary>
        /// interactionGUID and executionTimeout are optional here, and the async overload spells
        /// the same parameter interactionGuid, which matters to callers that pass it by name.
        /// </summary>
        DataTable ExecuteReadSQL(string sqlStatement, QueryConnection queryConnection,
            string interactionGUID = null, int executionTimeout = 0);
        Task<DataTable> ExecuteReadSQLAsync(string sqlStatement, QueryConnection queryConnection,
            string interactionGuid = null, int executionTimeout = 0);
        /// <summary>
        /// Runs a statement whose values are passed as parameters (name with or without '@').
        /// </summary>
        DataTable ExecuteReadSQL(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection);
        /// <summary>
        /// useTransaction is true by default. Returns the rows affected.
        /// </summary>
        int ExecuteWriteSQL(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true);
        /// <summary>
        /// Runs a statement whose values are passed as parameters. Returns the rows affected.
        /// </summary>
        int ExecuteWriteSQL(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection, bool useTransaction = true);

        /// <summary>
        /// Unlike the synchronous overload, which returns the row count, this one returns only a
        /// bool.
        /// </summary>
        Task<bool> ExecuteWriteSQLAsync(string sqlStatement, QueryConnection queryConnection,
            bool useTransaction = true);
        void ExecuteWriteSQLNoRowsAffectedRequired(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true);
        /// <summary>
        /// rejectDuplicateKey: a duplicate-key error reaches the caller instead of being ignored.
        /// </summary>
        Task<bool> ExecuteWriteSQLNoRowsAffectedRequiredAsync(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true, bool rejectDuplicateKey = false);
        Task StoreActivityLogRecords(IEnumerable<ActivityLogRecord> activityRecords, QueryConnection queryConnection);
        Task UpdateFollowers(string actor, IEnumerable<string> storesToFollow, QueryConnection queryConnection);
        Task<string> SaveInput(Models.Input input, QueryConnection queryConnection);
        Task<InputResult> SaveInputWithMultipleInputs(InputWithMultipleInputs input, QueryConnection queryConnection);
        Task<InputResult> SaveInput2(InputManifest2 inputManifest, QueryConnection queryConnection);
        Task<InputResult> SaveInputV3(InputManifestV3 inputManifest, QueryConnection queryConnection);
        Task<InputResult> SaveInputSchemaModel(InputSchemaModel inputSchemaModel, QueryConnection queryConnection);
        Task<InputResult> GenerateInputSchemaViewSQL(string schemaId, QueryConnection queryConnection);

        Task ProcessInput(string processGuid, QueryConnection queryConnection);

        /// <summary>
        /// version defaults to 1 and schemaId to null, so a caller passing only processGuid and the
        /// connection gets version 1 with no schema id.
        /// </summary>
        Task<InputResult> ProcessInputJson(string processGuid, QueryConnection queryConnection, int version=1, string schemaId=null);

        /// <summary>
        /// type is a ServerTypes value, which includes All = 99 alongside the individual engines.
        /// </summary>
        IEnumerable<QueryConnection> GetConnections(ServerTypes type, QueryConnection connection);

        Task SaveSearchIndexAsDataTable(DataTable dataTable, QueryConnection queryConnection);

        /// <summary>
        /// historicDays is nullable and granularity is a free string defaulting to "total", so the
        /// compiler does not catch a misspelled granularity.
        /// </summary>
        Task<List<ReportStats>> GetReportStats(string reportId, QueryConnection connection, int? historicDays=null, string granularity="total");

        Task<List<TimeDate>> GetTimeDates(QueryConnection queryConnection);

        Task<InputResult> SaveCampaignDetails(string campaignId, string campaignName, string campaignData, string userId, QueryConnection queryConnection);
    }
}
