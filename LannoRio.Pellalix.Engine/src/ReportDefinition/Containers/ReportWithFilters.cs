namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    /// <summary>
    /// A report of a report container and whether it uses one given filter. The Original value
    /// keeps what was read, so a caller can tell what changed.
    /// </summary>
    public class ReportWithFilters
    {
        public string ReportID { get; set; }

        public string ReportName { get; set; }

        public string ReportInternalName { get; set; }

        public string ReportFilterID { get; set; }

        public bool ReportHidden { get; set; }

        public bool InUseForThisReport { get; set; }

        public bool OriginalInUseForThisReport { get; set; }
    }
}
