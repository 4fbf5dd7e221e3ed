/*
 * Pairs a requested report container ID with the ReportContainer definition returned for it, plus
 * a ServiceError slot for failures.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetReportContainerDefinitionEventArgs : EventArgs
    {
        public string RequestedReportContainerID { get; set; }

        public LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer ReportContainer { get; set; }

        public ServiceError ServiceError { get; set; }

    }
}
