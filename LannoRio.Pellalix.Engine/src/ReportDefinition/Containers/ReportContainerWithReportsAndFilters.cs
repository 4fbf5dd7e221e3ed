namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    using System.Collections.Generic;

    /// <summary>
    /// A report container with its reports and the settings of one given filter in it. The
    /// Original values keep what was read, so a caller can tell what changed.
    /// </summary>
    public class ReportContainerWithReportsAndFilters
    {
        public string ReportContainerID { get; set; }

        public string ReportContainerName { get; set; }

        public string ReportContainerInternalName { get; set; }

        public string ReportContainerFilterID { get; set; }

        public bool ReportContainerHidden { get; set; }

        public bool InUseForThisReportContainer { get; set; }

        public bool OriginalInUseForThisReportContainer { get; set; }

        public bool FilterAllowMultiple { get; set; }

        public bool OriginalFilterAllowMultiple { get; set; }

        public bool FilterStartWithoutMe { get; set; }

        public bool OriginalFilterStartWithoutMe { get; set; }

        /// <summary>
        /// Comma-separated IDs of the filters the filter depends on.
        /// </summary>
        public string FilterDependentFilters { get; set; }

        public string OriginalFilterDependentFilters { get; set; }

        /// <summary>
        /// Report ID to report.
        /// </summary>
        public Dictionary<string, ReportWithFilters> Reports { get; set; }
    }
}
