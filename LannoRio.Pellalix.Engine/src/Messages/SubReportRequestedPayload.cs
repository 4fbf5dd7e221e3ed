/*
 * Payload for opening a sub-report by ReportID. It carries the query column and row, the selected
 * value as a string, the query state token, the container arguments, the applied filters and the
 * click action.
 */
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class SubReportRequestedPayload
    {
        public string ReportID { get; set; }
        public QueryColumn Column { get; set; }
        public QueryRow Row { get; set; }
        public string SelectedValue { get; set; }
        public QueryState Token { get; set; }
        public string ContainerArguments { get; set; }
        public List<AppliedFilterItem> FilterItems { get; set; }
        public ReportClickAction ClickAction { get; set; }
    }
}
