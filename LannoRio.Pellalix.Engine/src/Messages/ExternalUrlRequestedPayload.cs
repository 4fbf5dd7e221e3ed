/*
 * Payload for opening an external URL. It carries the address, the action and container argument
 * strings, the applied filter items and the report click action.
 */
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class ExternalUrlRequestedPayload
    {
        public string Url { get; set; }
        public string ActionArguments { get; set; }
        public string ContainerArguments { get; set; }
        public List<AppliedFilterItem> FilterItems { get; set; }
        public ReportClickAction ClickAction { get; set; }
    }
}
