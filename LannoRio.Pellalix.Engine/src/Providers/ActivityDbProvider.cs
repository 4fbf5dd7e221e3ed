/*
 * Exposes activity-log storage and report statistics through the connection and query object held
 * by the base SQL provider. Both methods forward directly to sqlQuery, passing
 * this.QueryConnection, so the SQL itself is defined by the ISqlQuery implementation.
 */
using Microsoft.ApplicationInsights;
using Pellalix.Common.Database;
using Pellalix.Common.Logging;
using Pellalix.Common.Olap;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoRio.Pellalix.Engine.Providers
{
    public class ActivityDbProvider : BaseSqlProvider
    {
        public ActivityDbProvider(ActivityQueryConnection connection, ISqlQuery sqlQuery) : base(connection, sqlQuery)
        {

        }

        public Task StoreActivityLogRecords(IEnumerable<ActivityLogRecord> activityRecords)
        {
            return this.sqlQuery.StoreActivityLogRecords(activityRecords, this.QueryConnection);
        }

        /// <summary>
        /// historicDays may be null and is passed through unchanged. Calls that omit granularity
        /// ask for "total".
        /// </summary>
        public async Task<List<ReportStats>> GetReportStats(string reportId, int? historicDays, string granularity = "total")
        {
            return await this.sqlQuery.GetReportStats(reportId, this.QueryConnection, historicDays, granularity);
        }
    }
}
