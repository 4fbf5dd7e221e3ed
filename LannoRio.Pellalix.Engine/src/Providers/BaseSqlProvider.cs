/*
 * Runs SQL through an injected ISqlQuery against a QueryConnection and turns the returned
 * DataTable into a QueryResult made of columns, rows and cells. Write, test and read calls all go
 * through the same sqlQuery field, using either a connection passed per call or the one held by
 * the provider. ExecuteSql_old maps the table itself: columns with reserved double-underscore
 * captions become row member fields or row properties, and the remaining columns become cells.
 * ExecuteSql hands the table to SqlResultParser instead and then writes execution errors, timeout
 * flag, timing and connection string onto the result.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common.Database;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using ExecutionStatus = Pellalix.Common.Logging.ExecutionStatus;
using Logging = Pellalix.Common.Logging.Logging;
using QueryCell = LannoRio.Pellalix.Engine.Result.QueryCell;
using QueryColumn = LannoRio.Pellalix.Engine.Result.QueryColumn;
using QueryConnection = Pellalix.Common.Olap.QueryConnection;
using QueryHierarchy = LannoRio.Pellalix.Engine.Result.QueryHierarchy;
using QueryMember = LannoRio.Pellalix.Engine.Result.QueryMember;
using QueryResult = LannoRio.Pellalix.Engine.Result.QueryResult;
using QueryRow = LannoRio.Pellalix.Engine.Result.QueryRow;
using SqlException = System.Data.SqlClient.SqlException;

namespace LannoRio.Pellalix.Engine.Providers
{
    /// <summary>
    /// Holds the connection and the ISqlQuery that the test, write and read methods delegate to; a
    /// derived class using the parameterless constructor has to set both itself.
    /// </summary>
    public class BaseSqlProvider
    {
        /// <summary>
        /// Created only by the two-argument constructor, so it is null after the parameterless one.
        /// </summary>
        private ILogger<BaseSqlProvider> log;
        /// <summary>
        /// Performs the actual database work; protected so a derived provider can pick which
        /// implementation to use.
        /// </summary>
        protected ISqlQuery sqlQuery;

        public BaseSqlProvider() { }

        /// <summary>
        /// Stores the connection and query service and creates the logger from the shared logging
        /// factory.
        /// </summary>
        public BaseSqlProvider(QueryConnection qCon, ISqlQuery sqlQuery)
        {
            QueryConnection = qCon;
            this.sqlQuery = sqlQuery;
            log = Logging.LoggerFactory.CreateLogger<BaseSqlProvider>();
        }

        /// <summary>
        /// Returns an empty string when no connection is set, otherwise the connection's own
        /// catalog.
        /// </summary>
        public virtual string InitialCatalog
        {
            get
            {
                if (QueryConnection == null)
                    return string.Empty;
                return QueryConnection.InitialCatalog;
            }
        }

		private string _connectionString = string.Empty;
		/// <summary>
		/// Copied from the connection on first read and cached. While the cached value is empty it
		/// is re-read on every call, so a connection assigned later is picked up, but once it is
		/// non-empty it stays fixed even if QueryConnection is replaced.
		/// </summary>
		public string ConnectionString
        {
			get
            {
				if (string.IsNullOrEmpty(_connectionString))
					if (QueryConnection != null)
						_connectionString = QueryConnection.ConnectionString;
					else
						_connectionString = string.Empty;

				return _connectionString;
            }
        }

		private QueryConnection _queryConnection;
        public QueryConnection QueryConnection
        {
            get { return _queryConnection; }
            set
            {
                _queryConnection = value;
            }
        }

        public string SQLErrorMessage { get; set; }

        /// <summary>
        /// Always uses the provider's own connection, never a per-call one.
        /// </summary>
        public virtual void TestConnection()
        {
            sqlQuery.TestConnection(QueryConnection);
        }

        /// <summary>
        /// useTransactions is forwarded as given; its effect is decided by the ISqlQuery
        /// implementation.
        /// </summary>
        public void ExecuteWriteSql(string Query, bool useTransactions = true)
        {
            sqlQuery.ExecuteWriteSQL(Query, QueryConnection, useTransactions);
        }

        public void ExecuteWriteSQLNoRowsAffectedRequired(string Query, bool useTransactions = true)
        {
            sqlQuery.ExecuteWriteSQLNoRowsAffectedRequired(Query, QueryConnection, useTransactions);
        }

        /// <summary>
        /// Supplies Guid.Empty's string form as the query id and forwards to the five-argument
        /// ExecuteSql with the same timeout and row limit.
        /// </summary>
        public QueryResult ExecuteSql(string Query, QueryConnection queryCon, int executionTimeout = 0, int maxRows = 0)
        {
            var queryGUID = Guid.Empty;
            return ExecuteSql(queryGUID.ToString(), Query, queryCon, executionTimeout, maxRows);
        }

        /// <summary>
        /// Executes the query and builds the result itself: one X-Axis hierarchy whose columns are
        /// the non-special table columns, one Y-Axis hierarchy with a row per table row, and one
        /// cell per non-special column per row. Execution failures return a result carrying a
        /// status and message, while a null table returns null instead of a result.
        /// </summary>
        public QueryResult ExecuteSql_old(string QueryGUID, string Query, QueryConnection queryCon, int executionTimeout = 0, int maxRows = 0)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start ExecuteSQL");
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug(Query);
            QueryResult result = new QueryResult();
            Dictionary<int, string> columnNames = new Dictionary<int, string>();
            List<int> specialCellColumns = new List<int>();
			System.Data.DataTable SQLDataTable = null;
            // Falls back to the provider's connection when none is passed; when both are missing
            // it throws rather than reporting through the result.
            QueryConnection runLoadConnection = queryCon;
            if (runLoadConnection == null)
                runLoadConnection = QueryConnection;

            if (runLoadConnection == null)
                throw new Exception("Cannot execute SQL without a valid query connection. The query conection is null.");

            // An empty query returns at once with a status instead of throwing, before the try
            // block, so ExecutionStarted and ExecutionEnded stay unset.
            if (string.IsNullOrEmpty(Query))
            {
                var sqlNullMessage = string.Format("The Query argument was empty. A valid SQL query must be provided to the ExecuteSQL function.");
                result.MdxErrorMessage = sqlNullMessage;
                result.ExecutionStatus = ExecutionStatus.NullOrEmptySQLString;
                return result;
            }

            try
            {
                result.SQL = Query;
                result.ExecutionStarted = DateTime.Now;
                result.ConnectionString = runLoadConnection.ConnectionString;
				// Passes null as the third argument and the caller's timeout unchanged, including
				// the default 0.
				SQLDataTable = sqlQuery.ExecuteReadSQL(Query, runLoadConnection, null, executionTimeout);

				if (SQLDataTable == null)
					return null;
            }
            catch (SqlException SQLexception)
            {
                string errorMessage = string.Empty;
                errorMessage = "SQL Exception(s) was raised during the last query attempt:" + Environment.NewLine;
                // Joins every error as a "number : message" line; one specific error number also
                // marks the result as timed out.
                foreach (System.Data.SqlClient.SqlError error in SQLexception.Errors)
                {
                    errorMessage += error.Number + " : " + error.Message + Environment.NewLine;
                    if (error.Number == -1056178127)
                        result.Timeout = true;
                }
                result.ExecutionStatus = ExecutionStatus.SQLExecutionException;
                result.MdxErrorMessage = errorMessage;
                log.LogError(SQLexception, errorMessage);
                return result;
            }
            catch (InvalidOperationException SQLoperationexception)
            {
                // An InvalidOperationException is reported with the same status as an empty query
                // string, carrying the exception's message.
                result.ExecutionStatus = ExecutionStatus.NullOrEmptySQLString;
                result.MdxErrorMessage = SQLoperationexception.Message;
                var operationMessage = string.Format("An InvalidOperationException was raised while executing SQL. ErrorMessage: {0}", SQLoperationexception.Message);
                log.LogError(SQLoperationexception, operationMessage);
                return result;

            }
            catch (Exception ConnectionExecutionException)
            {
                // Any other exception is returned in the result with its message and without
                // logging.
                result.ExecutionStatus = ExecutionStatus.UnspecifiedError;
                result.MdxErrorMessage =  ConnectionExecutionException.Message;

                return result;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the end time is
                // stamped even when execution fails.
                result.ExecutionEnded = DateTime.Now;
            }

            try
            {
                result.ParsingStarted = DateTime.Now;
                // A single column hierarchy heads all data columns.
                QueryHierarchy xQueryHier = new QueryHierarchy
                {
                    ParentDimension = string.Empty,
                    UniqueName = "X-Axis",
                    Caption = "X-Axis",
                    Index = 0
                };
                result.ColumnHierarchies.Add(xQueryHier);
                List<SpecialColumnEntry> specialColumns = new List<SpecialColumnEntry>();
                // Look for special columns names to translate into dimensions.
                int captionColumIndex = -1;
                int uniqueNameColumnIndex = -1;
                int levelNoColumnIndex = -1;
                int levelNameColumnIndex = -1;
                int dimensionColumnIndex = -1;
                int hierarchyColumnIndex = -1;
                int parentUniqueNameColumnIndex = -1;
                int childCountColumnIndex = -1;
                // One flag per non-special column in output order, so it is indexed by cellIndex,
                // not by DataTable column index.
                List<bool> columnIsByteArray = new List<bool>();
                foreach (DataColumn column in SQLDataTable.Columns)
                {
                    bool includeAsSpecialColumn = false;
                    bool containsDotIdentifier = false;
                    // Matching is on the lower-cased caption. Reserved double-underscore names set
                    // an index and hide the column from cells; plain "caption" and "uniquename"
                    // also feed the row member but stay ordinary cells as well.
                    switch (column.Caption.ToLower())
                    {
                        case "__caption__":
                            captionColumIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "__uniquename__":
                            uniqueNameColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "__levelno__":
                            levelNoColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "__levelname__":
                            levelNameColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "__dimension__":
                            dimensionColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "__hierarchy__":
                            hierarchyColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "caption":
                            captionColumIndex = SQLDataTable.Columns.IndexOf(column);
                            break;
                        case "uniquename":
                            uniqueNameColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            break;
                        case "__parentuniquename__":
                            parentUniqueNameColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        case "__childcount__":
                            childCountColumnIndex = SQLDataTable.Columns.IndexOf(column);
                            includeAsSpecialColumn = true;
                            break;
                        default:
                            {
                                // Any other caption both starting and ending with double
                                // underscores becomes a row property with no member field and no
                                // owner.
                                if (column.Caption.StartsWith("__") && column.Caption.EndsWith("__"))
                                    includeAsSpecialColumn = true;
                                else if (column.Caption.Contains("__") && column.Caption.EndsWith("__"))
                                {
                                    includeAsSpecialColumn = true;
                                    containsDotIdentifier = true;

                                    // A caption such as "Sales__Color__" is a property owned by
                                    // another column: prefixPosition is 5, the text after it
                                    // lower-cased and stripped of "__" gives "color", and the text
                                    // before it gives owner "sales".
                                    int prefixPosition = column.Caption.IndexOf("__");

                                    //Get the property name!
                                    string propertyName = column.Caption.Substring(prefixPosition + 2).ToLower();
                                    propertyName = propertyName.Replace("__", "");

                                    string masterUniqueName = column.Caption.Substring(0, prefixPosition).ToLower();
                                    SpecialColumnEntry entry = new SpecialColumnEntry
                                    {
                                        Name = propertyName,
                                        MasterUniqueName = masterUniqueName,
                                        ColumnIndex = SQLDataTable.Columns.IndexOf(column)
                                    };
                                    specialColumns.Add(entry);
                                }
                                break;
                            }
                    }
                    // Special columns get a display name keyed by table index, e.g.
                    // "__LevelName__" becomes "LevelName", while an owned property keeps only its
                    // property name, e.g. "color".
                    if (includeAsSpecialColumn)
                    {
                        specialCellColumns.Add(SQLDataTable.Columns.IndexOf(column));
                        if (!containsDotIdentifier)
                            columnNames.Add(SQLDataTable.Columns.IndexOf(column), column.ColumnName.Replace("__", ""));
                        else
                        {
                            int prefixPosition = column.Caption.IndexOf("__");
                            string propertyName = column.Caption.Substring(prefixPosition + 2).ToLower();
                            propertyName = propertyName.Replace("__", "");
                            columnNames.Add(SQLDataTable.Columns.IndexOf(column), propertyName);

                        }
                    }
                }
                int columnIndex = 0;
                // Each non-special column becomes one output column with a single member, numbered
                // without gaps; for table columns [__caption__, A, B], A gets index 0 and B index
                // 1.
                for (int i = 0; i < SQLDataTable.Columns.Count; i++)
                {
                    if (!specialCellColumns.Contains(i))
                    {
                        DataColumn nextColumn = SQLDataTable.Columns[i];
                        QueryColumn xColumn = new QueryColumn
                        {
                            Index = columnIndex
                        };
                        QueryMember xMember = new QueryMember
                        {
                            Caption = nextColumn.Caption,
                            UniqueName = nextColumn.ColumnName
                        };
                        xColumn.Members.Add(xMember);
                        result.Columns.Add(xColumn);
                        columnIndex++;
                        // Compares the runtime type name, so only byte-array columns are later
                        // base64-encoded instead of parsed.
                        if (nextColumn.DataType.Name == "Byte[]")
                            columnIsByteArray.Add(true);
                        else
                            columnIsByteArray.Add(false);
                    }
                }
                QueryHierarchy yQueryHier = new QueryHierarchy
                {
                    ParentDimension = string.Empty,
                    UniqueName = "Y-Axis",
                    Caption = "Y-axis",
                    Index = 0
                };
                result.RowHierarchies.Add(yQueryHier);
                // A maxRows of 0 or less means no limit; otherwise only the first maxRows table
                // rows become rows and cells, e.g. 5000 rows with maxRows 1000 yields 1000 rows,
                // and a warning is logged.
                var numberOfRows = SQLDataTable.Rows.Count;
                //Limit to check for very long queries 
                if (maxRows > 0 && numberOfRows > maxRows)
                {
                    if (log.IsEnabled(LogLevel.Warning))
                        log.LogWarning($"ExecuteSql detected that maxRows was set to {maxRows}, and the result has {numberOfRows} rows, limiting the QueryResult when building Row result!");
                    numberOfRows = maxRows;
                }

                for (int i = 0; i < numberOfRows; i++)
                {
                    DataRow nextRowData = SQLDataTable.Rows[i];
                    QueryRow nextRow = new QueryRow();
                    nextRow.Index = i;
                    QueryMember nextMember = new QueryMember();
                    // Without a caption column the row caption is its 1-based position and without
                    // a unique name column the unique name is its 0-based index, so the third row
                    // gets caption "3" and unique name "2".
                    if (captionColumIndex >= 0)
                        nextMember.Caption = nextRowData.ItemArray[captionColumIndex].ToString();
                    else
                        nextMember.Caption = (i + 1).ToString();
                    if (uniqueNameColumnIndex >= 0)
                        nextMember.UniqueName = nextRowData.ItemArray[uniqueNameColumnIndex].ToString();
                    else
                        nextMember.UniqueName = i.ToString();
                    // Any integer type is converted; DBNull keeps the default.
                    if (levelNoColumnIndex >= 0 && nextRowData.ItemArray[levelNoColumnIndex] != DBNull.Value)
                        nextMember.LevelDepth = Convert.ToInt32(nextRowData.ItemArray[levelNoColumnIndex]);
                    // Text fields are copied with ToString, so a DBNull value becomes an empty
                    // string.
                    if (levelNameColumnIndex >= 0)
                        nextMember.LevelName = nextRowData.ItemArray[levelNameColumnIndex].ToString();
                    if (dimensionColumnIndex >= 0)
                        nextMember.Dimension = nextRowData.ItemArray[dimensionColumnIndex].ToString();
                    if (hierarchyColumnIndex >= 0)
                        nextMember.Hierarchy = nextRowData.ItemArray[hierarchyColumnIndex].ToString();
                    if (parentUniqueNameColumnIndex >= 0)
                        nextMember.ParentUniqueName = nextRowData.ItemArray[parentUniqueNameColumnIndex].ToString();
                    if (childCountColumnIndex >= 0 && nextRowData.ItemArray[childCountColumnIndex] != DBNull.Value)
                        nextMember.ChildCount = Convert.ToInt32(nextRowData.ItemArray[childCountColumnIndex]);

                    nextRow.Members.Add(nextMember);
                    int cellIndex = 0;
                    for (int columnIdx = 0; columnIdx < SQLDataTable.Columns.Count; columnIdx++)
                    {
                        // Special columns add row properties instead of cells. Find returns the
                        // first entry whose property name matches, or null for a column that has
                        // no owner.
                        if (specialCellColumns.Contains(columnIdx))
                        {
                            var name = columnNames[columnIdx];
                            var masterColumnEntry = specialColumns.Find(p => p.Name == name);
                            // Adds the property only when HasRowProperty reports none for this
                            // name and owner; RowProperties is created on the first property
                            // added.
                            if (!nextRow.HasRowProperty(name, masterColumnEntry?.MasterUniqueName))
                            {
                                if (nextRow.RowProperties == null)
                                    nextRow.RowProperties = new List<RowProperty>();
                                if (masterColumnEntry == null)
                                    nextRow.RowProperties.Add(new RowProperty() { Name = name.ToLower(), Value = nextRowData[columnIdx].ToString() });
                                else
                                    nextRow.RowProperties.Add(new RowProperty() { Name = masterColumnEntry.Name.ToLower(), Value = nextRowData[columnIdx].ToString(), OwnerColumn = masterColumnEntry.MasterUniqueName });
                            }
                        }
                        else
                        {
                            // Cells are placed by cellIndex, which counts only non-special
                            // columns, so X matches the QueryColumn index built above and Y is the
                            // row index.
                            object value = nextRowData[columnIdx];
                            QueryCell nextCell = new QueryCell();
                            try
                            {
                                // A DBNull value is not null here, so it takes the parse branch,
                                // fails to parse its empty text, and ends with a null Value and an
                                // empty FormattedValue.
                                if (value != null)
                                {
                                    if (columnIsByteArray[cellIndex])
                                    {
                                        string base64String = Convert.ToBase64String((byte[])value);
                                        nextCell.FormattedValue = base64String;
                                    }
                                    else
                                    {
                                        double convertedValue;
                                        // Any value whose text parses as a double gets a numeric
                                        // Value, parsed with the current culture. An int 42 gives
                                        // Value 42 and FormattedValue "42"; an infinite result is
                                        // shown as "-".
                                        if (double.TryParse(value.ToString(), out convertedValue))
                                        {
                                            nextCell.Value = convertedValue;
                                            if (double.IsInfinity(convertedValue))
                                                nextCell.FormattedValue = "-";
                                            else
                                                nextCell.FormattedValue = value.ToString();
                                        }
                                        else
                                        {
                                            nextCell.Value = null;
                                            nextCell.FormattedValue = value.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    nextCell.Value = null;
                                    nextCell.FormattedValue = string.Empty;
                                }
                            }
                            catch (Exception)
                            {
                                // A failing conversion, such as a cast error, still adds the cell,
                                // shown as "-", and counts it in CellErrors.
                                nextCell.FormattedValue = "-";
                                result.CellErrors += 1;
                            }
                            nextCell.X = cellIndex;
                            nextCell.Y = i;
                            result.Cells.Add(nextCell);
                            cellIndex += 1;
                        }
                    }
                    result.Rows.Add(nextRow);
                }
            }
            catch (Exception exception)
            {
                // Any parsing failure returns the partly filled result with the parsing status;
                // ParsingEnded is still stamped by the finally block.
                log.LogError(exception, "An error occured while parsing the CellSet returned from a SQL query:" + exception.Message);
                result.MdxErrorMessage = exception.Message;
                result.ExecutionStatus = ExecutionStatus.SQLParsingError;
                return result;
            }
            finally
            {
                result.ParsingEnded = DateTime.Now;
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End ExecuteSQL");
            }
            // Reached only when both execution and parsing completed without an exception.
            result.ExecutionStatus = ExecutionStatus.OK;
            return result;
        }


        /// <summary>
        /// Runs the query and lets SqlResultParser fill the result, collecting status, message and
        /// timeout flag in locals that are written onto the result at the end, so every path,
        /// including an empty query, returns a result rather than null.
        /// </summary>
        public QueryResult ExecuteSql(string QueryGUID, string Query, QueryConnection queryCon, int executionTimeout = 0, int maxRows = 0)
        {
            // Starts as UnspecifiedError so the end can tell whether a status was set on the
            // result along the way.
            QueryResult queryResult = new QueryResult { ExecutionStatus = ExecutionStatus.UnspecifiedError };
			System.Data.DataTable queryTable = null;
			Stopwatch totalWatch = new Stopwatch();
			Stopwatch connectionWatch = new Stopwatch();
			string errorMessage = string.Empty;
            string parsingErrorMessage = string.Empty;
            ExecutionStatus executionStatus = ExecutionStatus.UnspecifiedError;
            bool timeOut = false;

            QueryConnection runLoadConnection = queryCon;
            if (runLoadConnection == null)
                runLoadConnection = QueryConnection;

            if (runLoadConnection == null)
                throw new Exception("Cannot execute SQL without a valid query connection. The query conection is null.");

            // An empty query is logged and reported through the final assignments instead of
            // returning early.
            if (string.IsNullOrEmpty(Query))
            {
                var sqlNullMessage = string.Format("The Query argument was empty. A valid SQL query must be provided to the ExecuteSQL function.");
                errorMessage = sqlNullMessage;
                executionStatus = ExecutionStatus.NullOrEmptySQLString;
                log.LogError(sqlNullMessage);
            }
            else
            {
				try
				{
					queryResult.SQL = Query;
					totalWatch.Start();
					// Only the read call is timed; the watch is stopped again in finally so an
					// exception also ends the timing.
					queryTable = sqlQuery.ExecuteReadSQL(Query, runLoadConnection, null, executionTimeout);
					totalWatch.Stop();
				}
				catch (SqlException SQLexception)
                {
                    string sqlErrorMessage = "SQL Exception(s) was raised during the last query attempt:" + Environment.NewLine;
                    foreach (System.Data.SqlClient.SqlError error in SQLexception.Errors)
                    {
                        sqlErrorMessage += error.Number + " : " + error.Message + Environment.NewLine;
                        // Same error number as in ExecuteSql_old sets the timeout flag.
                        if (error.Number == -1056178127)
                            timeOut = true;
                    }
                    executionStatus = ExecutionStatus.SQLExecutionException;
                    errorMessage = sqlErrorMessage;
                    // Writes the status straight onto the result, so the final assignment keeps it
                    // instead of the local one.
                    queryResult.MdxErrorMessage = errorMessage;
                    queryResult.ExecutionStatus = ExecutionStatus.SQLExecutionException;
                    log.LogError(SQLexception, sqlErrorMessage);
                }
                catch (InvalidOperationException SQLoperationexception)
                {
                    // Reported with the empty-query status, as in ExecuteSql_old.
                    executionStatus = ExecutionStatus.NullOrEmptySQLString;
                    errorMessage = SQLoperationexception.Message;
                    var operationMessage = string.Format("An InvalidOperationException was raised while executing SQL. ErrorMessage: {0}", SQLoperationexception.Message);
                    log.LogError(SQLoperationexception, operationMessage);
                }
                catch (Exception ConnectionExecutionException)
                {
                    executionStatus = ExecutionStatus.UnspecifiedError;
                    errorMessage = ConnectionExecutionException.Message;
                    string connectionMessage = "Exception(s) was raised during the last query attempt:" + Environment.NewLine;
                    log.LogError(ConnectionExecutionException, connectionMessage);
                }
                finally
                {
                    totalWatch.Stop();
                }

                if (queryTable != null)
                {
                    if (queryTable != null)
                    {
                        // The row limit is passed on as given; how it is applied, and any status
                        // set while filling, comes from SqlResultParser.
                        SqlResultParser sqlResultParser = new SqlResultParser();
                        sqlResultParser.MaxRows = maxRows;
                        sqlResultParser.FillQueryResult(queryTable, ref queryResult);
                    }
                }

                // Success needs the result status still at UnspecifiedError and no error message,
                // so a null table returned without an exception also ends as OK.
                if (queryResult.ExecutionStatus == ExecutionStatus.UnspecifiedError && string.IsNullOrEmpty(errorMessage))
                    executionStatus = ExecutionStatus.OK;
            }
            // A status already set on the result, by the SqlException handler or the parser, wins;
            // otherwise the local status is used, e.g. no error and an untouched result gives OK.
            queryResult.ExecutionStatus = queryResult.ExecutionStatus == ExecutionStatus.UnspecifiedError ? executionStatus : queryResult.ExecutionStatus;
            // Overwritten on every path from the local message, which is empty on success.
            queryResult.MdxErrorMessage = errorMessage;
            queryResult.ParsingErrorMessage = parsingErrorMessage;
            queryResult.Timeout = timeOut;
            queryResult.ExecutionDuration = totalWatch.ElapsedMilliseconds;
            queryResult.ConnectionDuration = connectionWatch.ElapsedMilliseconds;
            // Taken from the provider's cached ConnectionString property rather than from
            // runLoadConnection.
            queryResult.ConnectionString = ConnectionString;
            return queryResult;
        }

       

        /// <summary>
        /// Logs one line per exception: a SqlException gets its own prefix, an empty action drops
        /// the "while" clause, and a null exception logs nothing.
        /// </summary>
        public void DisplayException(Exception ex, string action)
        {
            if (ex is SqlException)
                log.LogError(string.Format("ADOMD.NET encountered the following error: {0}", ex.Message));
            else if (ex != null)
            {
                if (action == "")
                    log.LogError(string.Format("The following error occurred: {0}", ex.Message));
                else
                    log.LogError(string.Format("The following error occurred while {0}: {1}", action, ex.Message));
            }
        }

        /// <summary>
        /// Describes a column whose caption names an owner column and a property; ExecuteSql_old
        /// sets only Name, MasterUniqueName and ColumnIndex.
        /// </summary>
        public class SpecialColumnEntry
        {
            public int Type;
            /// <summary>
            /// Lower-cased caption text before the first "__"; becomes the row property's
            /// OwnerColumn.
            /// </summary>
            public string MasterUniqueName;
            public int ColumnIndex;
            public int OwnerColumnIndex;
            public int MastIndex;
            public string Name;  //for special columns, the name is the 'column' name, for details, the name is the property name!

        }
    }
}
