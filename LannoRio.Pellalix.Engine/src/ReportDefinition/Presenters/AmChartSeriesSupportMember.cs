namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A support member found in an AmChart's query result: what it supplies (SupportType) for
    /// which column (Supports). Built at run time only, never serialized.
    /// </summary>
    public class AmChartSeriesSupportMember
    {
        public string SupportType { get; set; }

        public string Supports { get; set; }
    }
}
