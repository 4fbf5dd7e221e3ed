/*
 * Holds the details of one query execution for the activity log and turns them into a single
 * SqlDataRecord row. Callers fill the settable properties, then call CreateSqlRow, which declares
 * 37 column definitions and writes each property into its column by ordinal. Null, empty or
 * whitespace strings, null numbers and null period dates become database NULLs, while the booleans
 * and LogDate are always written. The version column comes from a value shared by all instances.
 */
using Microsoft.SqlServer.Server;
using System;
using System.Data;
using System.Reflection;

namespace Pellalix.Common.Database
{
    public class ActivityLogRecord
    {
        /// <summary>
        /// Set to the UTC time when the record object is created, not when the row is built, and
        /// written to the LogDateUtc column.
        /// </summary>
        public DateTime LogDate { get; set; } = DateTime.UtcNow;
        public string UserName { get; set; }
        public string CustomerId { get; set; }
        public string QueryId { get; set; }
        public string FilterId { get; set; }
        public string ReportId { get; set; }
        public string ReportContainerId { get; set; }
        public string OrgUniqueName { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// The duration properties default to 0 rather than null, so their columns hold 0 unless a
        /// caller explicitly sets null, which is written as NULL.
        /// </summary>
        public long? ExecutionDuration { get; set; } = 0;
        public long? ParsingDuration { get; set; } = 0;

        public int? QueryResultRows { get; set; }
        public int? QueryResultColumns { get; set; }
        public int? CellErrors { get; set; }
        public string QueryResultMessage { get; set; }
        public long? ProxyDuration { get; set; } = 0;
        public long? ConnectionOpeningDuration { get; set; } = 0;
        public long? ConnectionDuration { get; set; } = 0;
        public int? ExecutionStatus { get; set; }

        public string QueryText { get; set; }
        /// <summary>
        /// Defaults to MDX when the caller sets nothing; the matching column is declared as
        /// NVarChar with length 10.
        /// </summary>
        public string QueryType { get; set; } = "MDX";

        public string ExecutionType { get; set; }

        public string ConnectionString { get; set; }

        public bool WasCached { get; set; }

        public string CubeCustomData { get; set; }


        /// <summary>
        /// Computed once, when the type is first initialised, from the executing assembly's version
        /// in major.minor.build.revision form, and shared by all records; PellalixVersion only
        /// returns it.
        /// </summary>
        static string pellalixVersion{ get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string PellalixVersion
        {
            get
            {
                return pellalixVersion;
            }
        }

        public string BrowserName{ get; set; }
        public string BrowserVersion{ get; set; }
        public string OSName{ get; set; }
        public string OSVersion{ get; set; }

        public string DateLevel { get; set; }
        public bool Timeout { get; set; }
        public bool ExecutedThroughProxy { get; set; }

        public string FrontendVersion { get; set; }

        public bool ColdConnectionUsed { get; set; }

        public string ConnectionId { get; set; }

        public DateTime? DatePeriodFirst { get; set; }
        public DateTime? DatePeriodLast { get; set; }

        public SqlDataRecord CreateSqlRow()
        {

            // The order of these metadata objects in the SqlDataRecord constructor fixes the
            // ordinals 0 to 36 that the setters below use, so adding or moving a column means
            // changing both lists together.
            SqlMetaData logDate = new SqlMetaData("LogDateUtc", SqlDbType.DateTime2);
            SqlMetaData userName = new SqlMetaData("UserName", SqlDbType.NVarChar, 200);
            SqlMetaData queryId = new SqlMetaData("QueryId", SqlDbType.NVarChar, 50);
            SqlMetaData filterId = new SqlMetaData("FilterId", SqlDbType.NVarChar, 50); 
            SqlMetaData reportId = new SqlMetaData("ReportId", SqlDbType.NVarChar, 50);
            SqlMetaData reportContainerId = new SqlMetaData("ReportContainerId", SqlDbType.NVarChar, 50);
            SqlMetaData wasCached = new SqlMetaData("WasCached", SqlDbType.Bit);            
            SqlMetaData executionDuration = new SqlMetaData("ExecutionDuration", SqlDbType.Int);
            SqlMetaData parsingDuration = new SqlMetaData("ParsingDuration", SqlDbType.Int);
            SqlMetaData proxyDuration = new SqlMetaData("ProxyDuration", SqlDbType.Int);
            SqlMetaData connectionOpeningDuration = new SqlMetaData("ConnectionOpeningDuration", SqlDbType.Int);
            SqlMetaData connectionDuration = new SqlMetaData("ConnectionDuration", SqlDbType.Int);
            SqlMetaData queryType = new SqlMetaData("QueryType", SqlDbType.NVarChar, 10);
            // A length of -1 declares NVarChar(max), so the query text and the result message have
            // no fixed size limit.
            SqlMetaData queryText = new SqlMetaData("QueryText", SqlDbType.NVarChar, -1);
            SqlMetaData queryResultRows = new SqlMetaData("QueryResultRows", SqlDbType.Int);
            SqlMetaData queryResultColumns = new SqlMetaData("QueryResultColumns", SqlDbType.Int);
            SqlMetaData queryResultMessage = new SqlMetaData("QueryResultMessage", SqlDbType.NVarChar, -1);
            SqlMetaData cellErrors = new SqlMetaData("CellErrors", SqlDbType.Int);
            SqlMetaData executionStatus = new SqlMetaData("ExecutionStatus", SqlDbType.Int);
            SqlMetaData executionType = new SqlMetaData("ExecutionType", SqlDbType.NVarChar, 100);
            SqlMetaData connectionString = new SqlMetaData("ConnectionString", SqlDbType.NVarChar, 300);
            SqlMetaData cubeCustomData = new SqlMetaData("CubeCustomData", SqlDbType.NVarChar, 200);
            SqlMetaData pellalixVersion = new SqlMetaData("PellalixVersion", SqlDbType.NVarChar, 50);
            SqlMetaData browserName = new SqlMetaData("BrowserName", SqlDbType.NVarChar, 100);
            SqlMetaData browserVersion = new SqlMetaData("BrowserVersion", SqlDbType.NVarChar, 50);
            SqlMetaData osName = new SqlMetaData("OSName", SqlDbType.NVarChar, 50);
            SqlMetaData osVersion = new SqlMetaData("OSVersion", SqlDbType.NVarChar, 50);
            SqlMetaData dateLevel = new SqlMetaData("DateLevel", SqlDbType.NVarChar, 50);
            SqlMetaData timeout = new SqlMetaData("Timeout", SqlDbType.Bit);
            SqlMetaData executedThroughProxy = new SqlMetaData("ExecutedThroughProxy", SqlDbType.Bit);
            SqlMetaData frontendVersion = new SqlMetaData("FrontendVersion", SqlDbType.NVarChar, 16);
            SqlMetaData orgUniqueName = new SqlMetaData("OrgUniqueName", SqlDbType.NVarChar, 200);
            SqlMetaData orgName = new SqlMetaData("OrgName", SqlDbType.NVarChar, 200);
            SqlMetaData coldConnectionUsed = new SqlMetaData("ColdConnectionUsed", SqlDbType.Bit);
            SqlMetaData connectionId = new SqlMetaData("ConnectionId", SqlDbType.NVarChar, 50);
            SqlMetaData datePeriodFirst = new SqlMetaData("DatePeriodFirst", SqlDbType.DateTime2);
            SqlMetaData datePeriodLast = new SqlMetaData("DatePeriodLast", SqlDbType.DateTime2);
            SqlDataRecord record = new SqlDataRecord(logDate, userName, queryId, filterId, reportId, reportContainerId, wasCached, executionDuration, parsingDuration, proxyDuration, connectionOpeningDuration, connectionDuration, queryType, queryText, queryResultRows, queryResultColumns, queryResultMessage, cellErrors, executionStatus, executionType, connectionString, cubeCustomData, pellalixVersion, browserName, browserVersion, osName, osVersion, dateLevel, timeout, executedThroughProxy, frontendVersion, orgUniqueName, orgName, coldConnectionUsed, connectionId, datePeriodFirst, datePeriodLast);
            // Each ordinal must match the position of the same column in the constructor call; for
            // example, 6 is WasCached and 22 is PellalixVersion. A mismatch puts a value into the
            // wrong column.
            record.SetDateTime(0, LogDate);
            record.SetNullableString(1, UserName);
            record.SetNullableString(2, QueryId);
            record.SetNullableString(3, FilterId);
            record.SetNullableString(4, ReportId);
            record.SetNullableString(5, ReportContainerId);
            record.SetBoolean(6, WasCached);
            // The explicit casts narrow the long? durations to int? to match the Int columns; a
            // null duration stays null and is written as NULL.
            record.SetNullableInt(7, (int?)ExecutionDuration);
            record.SetNullableInt(8, (int?)ParsingDuration);
            record.SetNullableInt(9, (int?)ProxyDuration);
            record.SetNullableInt(10, (int?)ConnectionOpeningDuration);
            record.SetNullableInt(11, (int?)ConnectionDuration);
            record.SetNullableString(12, QueryType);
            record.SetNullableString(13, QueryText);
            record.SetNullableInt(14, QueryResultRows);
            record.SetNullableInt(15, QueryResultColumns);
            record.SetNullableString(16, QueryResultMessage);
            record.SetNullableInt(17, CellErrors);
            record.SetNullableInt(18, ExecutionStatus);
            record.SetNullableString(19, ExecutionType);
            record.SetNullableString(20, ConnectionString);
            record.SetNullableString(21, CubeCustomData);
            record.SetNullableString(22, PellalixVersion);
            record.SetNullableString(23, BrowserName);
            record.SetNullableString(24, BrowserVersion);
            record.SetNullableString(25, OSName);
            record.SetNullableString(26, OSVersion);
            record.SetNullableString(27, DateLevel);
            record.SetBoolean(28, Timeout);
            record.SetBoolean(29, ExecutedThroughProxy);
            record.SetNullableString(30, FrontendVersion);
            record.SetNullableString(31, OrgUniqueName);
            record.SetNullableString(32, OrgName);
            record.SetBoolean(33, ColdConnectionUsed);
            record.SetNullableString(34, ConnectionId);

            // The extension helpers have no nullable date variant, so each period bound chooses
            // between SetDateTime and SetDBNull here.
            if(DatePeriodFirst.HasValue)
            {
                record.SetDateTime(35, DatePeriodFirst.Value);
            }
            else
            {
                record.SetDBNull(35);
            }
            if (DatePeriodLast.HasValue)
            {
                record.SetDateTime(36, DatePeriodLast.Value);
            }
            else
            {
                record.SetDBNull(36);
            }


            return record;
        }

    }
}
