/*
 * Runs read and write statements against SQL Server, each call opening its own connection from the
 * QueryConnection's connection string and disposing it when the work ends. The public read
 * overloads funnel into Read and the write overloads into Write, and both build their command
 * through CreateCommand, which adds the optional named parameters and timeout. Write turns the
 * rows-affected count, duplicate-key errors and the severity-10 guard messages caught by
 * InfoMessage into one commit-or-rollback decision. GetConnections reuses the read path,
 * StoreActivityLogRecords inserts through a table-valued parameter, and the remaining interface
 * members only throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.SqlServer.Server;
using Pellalix.Common.Logging;
using Pellalix.Common.Models;
using Pellalix.Common.Olap;
using Pellalix.Common.Utilities;

namespace Pellalix.Common.Database
{
    /// <summary>
    /// The program's ISqlQuery: runs T-SQL on SQL Server through System.Data.SqlClient, with the
    /// connection string of the given QueryConnection. Writes fail when no row is affected or when
    /// a statement's concurrency guard (RAISERROR with severity 10) fires.
    /// </summary>
    public class SqlQuery : ISqlQueryDirect
    {
        /// <summary>
        /// The single slot {0} is filled with nameof of the calling member, so each
        /// NotSupportedException names the method that was called.
        /// </summary>
        private const string NotSupportedMessage =
            "{0} is not available in the program's SqlQuery: the DWH provider takes its ISqlQueryDirect (and the activity provider its ISqlQuery) from its caller.";

        /// <summary>
        /// A RAISERROR with a message text, such as the concurrency guard, has this number.
        /// </summary>
        private const int RaisErrorNumber = 50000;

        #region Connection and schema

        public void TestConnection(QueryConnection queryConnection)
        {
            // Opening and at once disposing the connection is the whole test: a bad connection
            // string, an unreachable server or a failed login surfaces as the exception from Open,
            // and success returns nothing.
            using (SqlConnection connection = new SqlConnection(queryConnection.ConnectionString))
            {
                connection.Open();
            }
        }

        public DataTable GetSchemaElements(QueryConnection queryConnection, string collectionName,
            string[] restrictions)
        {
            using (SqlConnection connection = new SqlConnection(queryConnection.ConnectionString))
            {
                connection.Open();
                // GetSchema needs an open connection, and the DataTable it returns stays usable
                // after the using block disposes the connection; a null restrictions array or null
                // entries in it leave those columns unfiltered.
                return connection.GetSchema(collectionName, restrictions);
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Returns the first result set. The interaction GUID is not used here.
        /// </summary>
        public DataTable ExecuteReadSQL(string sqlStatement, QueryConnection queryConnection,
            string interactionGUID = null, int executionTimeout = 0)
        {
            return Read(sqlStatement, null, queryConnection, executionTimeout);
        }

        public Task<DataTable> ExecuteReadSQLAsync(string sqlStatement, QueryConnection queryConnection,
            string interactionGuid = null, int executionTimeout = 0)
        {
            // Task.Run only moves the synchronous Read onto a thread-pool thread; a SqlException
            // or other failure is stored in the returned task and surfaces when it is awaited.
            return Task.Run(() => Read(sqlStatement, null, queryConnection, executionTimeout));
        }

        public DataTable ExecuteReadSQL(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection)
        {
            return Read(sqlStatement, parameters, queryConnection, 0);
        }

        private DataTable Read(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection, int executionTimeout)
        {
            using (SqlConnection connection = new SqlConnection(queryConnection.ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = CreateCommand(sqlStatement, parameters, connection, null, executionTimeout))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    // Load takes its columns from the reader's schema, so a query that returns no
                    // rows still yields a table with its columns and zero rows.
                    table.Load(reader);
                    return table;
                }
            }
        }

        #endregion

        #region Write

        public int ExecuteWriteSQL(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true)
        {
            // Both true flags make this the strict write: zero rows affected throws, and a
            // duplicate-key error is rethrown after rollback rather than swallowed.
            return Write(sqlStatement, null, queryConnection, useTransaction, true, true);
        }

        public int ExecuteWriteSQL(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection, bool useTransaction = true)
        {
            return Write(sqlStatement, parameters, queryConnection, useTransaction, true, true);
        }

        public Task<bool> ExecuteWriteSQLAsync(string sqlStatement, QueryConnection queryConnection,
            bool useTransaction = true)
        {
            return Task.Run(() =>
            {
                Write(sqlStatement, null, queryConnection, useTransaction, true, true);
                return true;
            });
        }

        public void ExecuteWriteSQLNoRowsAffectedRequired(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true)
        {
            // Both flags false: zero rows is accepted, and a duplicate-key error counts as zero
            // rows and goes on to the commit path instead of throwing.
            Write(sqlStatement, null, queryConnection, useTransaction, false, false);
        }

        public Task<bool> ExecuteWriteSQLNoRowsAffectedRequiredAsync(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true, bool rejectDuplicateKey = false)
        {
            return Task.Run(() =>
            {
                // Unlike the synchronous variant, duplicate-key handling follows the caller's
                // rejectDuplicateKey, which defaults to false and so ignores duplicates.
                Write(sqlStatement, null, queryConnection, useTransaction, false, rejectDuplicateKey);
                return true;
            });
        }

        /// <summary>
        /// Runs the statement, inside a transaction when asked, and returns the rows affected. The
        /// transaction is rolled back and an exception thrown when the concurrency guard fires or,
        /// if rows are required, when no row is affected. A duplicate-key error (2601, 2627) is
        /// ignored unless rejectDuplicateKey is set.
        /// </summary>
        private int Write(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection,
            bool useTransaction, bool rowsRequired, bool rejectDuplicateKey)
        {
            using (SqlConnection connection = new SqlConnection(queryConnection.ConnectionString))
            {
                // Severity 10 reaches the client only as an info message, never as an exception.
                List<string> guardMessages = new List<string>();
                // Attached before Open so that no info message on this connection is missed; only
                // number 50000 texts are kept, so PRINT output and other informational messages do
                // not trip the guard.
                connection.InfoMessage += (sender, e) =>
                {
                    guardMessages.AddRange(e.Errors.Cast<SqlError>().Where(x => x.Number == RaisErrorNumber).Select(x => x.Message));
                };
                connection.Open();

                // Without a transaction the statement's effects are already final when a check
                // below throws, so only transactional calls are undone by a failed guard or
                // zero-row check.
                SqlTransaction transaction = useTransaction ? connection.BeginTransaction() : null;
                try
                {
                    int rowsAffected;
                    using (SqlCommand command = CreateCommand(sqlStatement, parameters, connection, transaction, 0))
                    {
                        try
                        {
                            // ExecuteNonQuery sums the counts of the batch's statements, or
                            // returns -1 when none report a count (for example under SET NOCOUNT
                            // ON), which the rowsRequired check treats as no rows.
                            rowsAffected = command.ExecuteNonQuery();
                        }
                        catch (SqlException ex) when (!rejectDuplicateKey && ex.Errors.Cast<SqlError>().Any(x => x.Number == 2601 || x.Number == 2627))
                        {
                            // A swallowed duplicate key counts as zero rows; the filter catches
                            // 2601 (unique index) and 2627 (unique constraint) only when
                            // duplicates are accepted, otherwise the error reaches the outer catch
                            // and rolls back.
                            rowsAffected = 0;
                        }
                    }

                    // The guard is checked before the row count, so when both would fail the
                    // caller sees the guard's own text, taken from the first message collected.
                    if (guardMessages.Count > 0)
                    {
                        throw new DBConcurrencyException(guardMessages[0]);
                    }
                    if (rowsRequired && rowsAffected < 1)
                    {
                        throw new DBConcurrencyException("The statement affected no rows.");
                    }

                    // Commit comes only after both checks pass, so an exception from either goes
                    // through the catch and, when a transaction exists, to a rollback.
                    transaction?.Commit();
                    return rowsAffected;
                }
                catch
                {
                    // A severe error may already have ended the transaction on the server.
                    if (transaction?.Connection != null)
                    {
                        // Rollback runs only while the transaction still has its connection; once
                        // the server has ended it, Connection is null and a Rollback call would
                        // throw and hide the original exception.
                        transaction.Rollback();
                    }
                    throw;
                }
                finally
                {
                    // Runs on both the commit and the failure path; disposing a transaction that
                    // was never committed rolls it back, and the outer using then disposes the
                    // connection.
                    transaction?.Dispose();
                }
            }
        }

        private static SqlCommand CreateCommand(string sqlStatement, IDictionary<string, object> parameters,
            SqlConnection connection, SqlTransaction transaction, int executionTimeout)
        {
            SqlCommand command = new SqlCommand(sqlStatement, connection, transaction);
            // 0 keeps the default timeout.
            if (executionTimeout > 0)
            {
                command.CommandTimeout = executionTimeout;
            }
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    // A key "Id" becomes "@Id" and "@Id" is kept as is, so both spellings bind to
                    // @Id in the statement.
                    string name = parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key;
                    // AddWithValue infers the SQL type from the value; null is sent as
                    // DBNull.Value because a parameter whose Value is plain null counts as not
                    // supplied.
                    command.Parameters.AddWithValue(name, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }

        #endregion

        #region Connections

        /// <summary>
        /// Reads the stored connections. ServerTypes.Default returns all of them, any other type
        /// those whose ServerType (kept in ConnectionXML) matches.
        /// </summary>
        public IEnumerable<QueryConnection> GetConnections(ServerTypes type, QueryConnection connection)
        {
            // Goes through ExecuteReadSQL on its own connection; rows come back ordered by
            // ConnectionName and the filtered list keeps that order.
            DataTable table = ExecuteReadSQL("SELECT [ConnectionXML] FROM [dbo].[Connections] ORDER BY [ConnectionName]", connection);

            List<QueryConnection> connections = new List<QueryConnection>();
            foreach (DataRow row in table.Rows)
            {
                // A NULL cell reaches Deserialize as a null string, since as string yields null
                // for DBNull.
                QueryConnection queryConnection = StringFunctions.Deserialize<QueryConnection>(row["ConnectionXML"] as string);
                if (queryConnection != null && (type == ServerTypes.Default || queryConnection.ServerType == type))
                {
                    // Cleared because the object was just rebuilt from its stored XML and so
                    // matches what is stored.
                    queryConnection.IsDirty = false;
                    connections.Add(queryConnection);
                }
            }
            return connections;
        }

        #endregion

        #region Activity log

        /// <summary>
        /// Sends the records as one table-valued parameter of type [dbo].[ActivityLogRecordType]
        /// and inserts them into [dbo].[ActivityLog], whose columns are those of CreateSqlRow.
        /// </summary>
        public async Task StoreActivityLogRecords(IEnumerable<ActivityLogRecord> activityRecords, QueryConnection queryConnection)
        {
            List<SqlDataRecord> records = activityRecords.Select(x => x.CreateSqlRow()).ToList();
            // SqlClient refuses an empty table-valued parameter.
            if (records.Count == 0)
            {
                return;
            }

            // Column names come from the first record alone, so every record is taken to share its
            // layout; fields Id and Text give "[Id], [Text]", used both as the insert list and as
            // the select list over @ActivityLogRecords.
            string columns = string.Join(", ", Enumerable.Range(0, records[0].FieldCount).Select(i => "[" + records[0].GetName(i) + "]"));
            string sqlStatement = "INSERT INTO [dbo].[ActivityLog] (" + columns + ") SELECT " + columns + " FROM @ActivityLogRecords";

            using (SqlConnection connection = new SqlConnection(queryConnection.ConnectionString))
            {
                await connection.OpenAsync();
                using (SqlCommand command = new SqlCommand(sqlStatement, connection))
                {
                    // Structured with a list of SqlDataRecord sends all rows as one table-valued
                    // parameter, so the whole batch is a single statement and round trip.
                    SqlParameter parameter = command.Parameters.Add("@ActivityLogRecords", SqlDbType.Structured);
                    parameter.TypeName = "[dbo].[ActivityLogRecordType]";
                    parameter.Value = records;
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        #endregion

        #region Handed in by the library's caller

        /// <summary>
        /// Each member from here to the end of the class throws at the call itself, before any Task
        /// exists, so the exception reaches the caller even if the returned task would never be
        /// awaited.
        /// </summary>
        public Task UpdateFollowers(string actor, IEnumerable<string> storesToFollow, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(UpdateFollowers)));
        }

        public Task<string> SaveInput(Models.Input input, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveInput)));
        }

        public Task<InputResult> SaveInputWithMultipleInputs(InputWithMultipleInputs input, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveInputWithMultipleInputs)));
        }

        public Task<InputResult> SaveInput2(InputManifest2 inputManifest, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveInput2)));
        }

        public Task<InputResult> SaveInputV3(InputManifestV3 inputManifest, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveInputV3)));
        }

        public Task<InputResult> SaveInputSchemaModel(InputSchemaModel inputSchemaModel, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveInputSchemaModel)));
        }

        public Task<InputResult> GenerateInputSchemaViewSQL(string schemaId, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(GenerateInputSchemaViewSQL)));
        }

        public Task ProcessInput(string processGuid, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(ProcessInput)));
        }

        public Task<InputResult> ProcessInputJson(string processGuid, QueryConnection queryConnection, int version = 1, string schemaId = null)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(ProcessInputJson)));
        }

        public Task SaveSearchIndexAsDataTable(DataTable dataTable, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveSearchIndexAsDataTable)));
        }

        public Task<List<ReportStats>> GetReportStats(string reportId, QueryConnection connection, int? historicDays = null, string granularity = "total")
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(GetReportStats)));
        }

        public Task<List<TimeDate>> GetTimeDates(QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(GetTimeDates)));
        }

        public Task<InputResult> SaveCampaignDetails(string campaignId, string campaignName, string campaignData, string userId, QueryConnection queryConnection)
        {
            throw new NotSupportedException(string.Format(NotSupportedMessage, nameof(SaveCampaignDetails)));
        }

        #endregion
    }
}
