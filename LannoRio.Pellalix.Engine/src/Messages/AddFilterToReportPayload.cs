/*
 * Pairs a report id with the id of the filter to add to it.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
    public class AddFilterToReportPayload
    {
        public string ReportId { get; set; }
        public string FilterId { get; set; }
    }
}
