/*
 * Pairs a requested filter ID with the Filter found for it, plus a ServiceError slot for failures.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetFilterDefinitionEventArgs : EventArgs
    {
        public string RequestedFilterID { get; set; }

        public LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.Filter Filter { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
