/*
 * Carries usage figures for one report, most of them paired with a Total counterpart, plus derived
 * shares. Each Share getter divides a value by its total and returns null when either one is null.
 */
using System;
using System.Collections.Generic;

namespace Pellalix.Common.Logging
{
    public class ReportStats
    {
        public string ReportId { get; set; }
        public string ReportName { get; set; }

        public long? Executions { get; set; }
        public long? ExecutionsTotal { get; set; }

        /// <summary>
        /// For example, Executions 25 and ExecutionsTotal 200 give 0.125. The division is done in
        /// double, so a zero total gives Infinity, or NaN when both values are 0, rather than an
        /// exception.
        /// </summary>
        public double? ExecutionsShare { get
            {
                if(Executions == null || ExecutionsTotal == null)
                    return null;

                return (double)Executions.Value / (double)ExecutionsTotal.GetValueOrDefault();
            } 
        }

        public long? TotalDuration { get; set; }
        public string TotalDurationFriendly { get; set; }
        public long? TotalDurationTotal { get; set; }
        public string TotalDurationFriendlyTotal { get; set; }
        public double? TotalDurationShare
        {
            get
            {
                if (TotalDuration == null || TotalDurationTotal == null)
                    return null;

                return (double)TotalDuration.Value / (double)TotalDurationTotal.GetValueOrDefault();
            }
        }

        public long? TotalDurationAverage { get; set; }
        public long? TotalDurationAverageTotal { get; set; }
        public double? TotalDurationAverageShare
        {
            get
            {
                if (TotalDurationAverage == null || TotalDurationAverageTotal == null)
                    return null;

                return (double)TotalDurationAverage.Value / (double)TotalDurationAverageTotal.GetValueOrDefault();
            }
        }


        public long? TotalDurationMin { get; set; }
        public long? TotalDurationMinTotal { get; set; }

        public long? TotalDurationMax { get; set; }
        public long? TotalDurationMaxTotal { get; set; }

        public long? WasCached { get; set; }
        public long? WasCachedTotal { get; set; }
        public double? WasCachedShare
        {
            get
            {
                if (WasCached == null || WasCachedTotal == null)
                    return null;

                return (double)WasCached.Value / (double)WasCachedTotal.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Unlike the computed shares, CachedShare and its total are plain values set by the
        /// caller.
        /// </summary>
        public double? CachedShare { get; set; }
        public double? CachedShareTotal { get; set; }

        public long? Timeout { get; set; }
        public long? TimeoutTotal { get; set; }

        public long? Errors { get; set; }
        public long? ErrorsTotal { get; set; }

        public long? CellErrors { get; set; }
        public long? CellErrorsTotal { get; set; }

        public long? Cells { get; set; }
        public long? CellsTotal { get; set; }

        public int? HistoricDays { get; set; }
        public string Day { get; set; }
        public DateTime RequestedDate { get; set; }
        
    }
}
