/*
 * Pairs a requested report ID with its Report definition, plus a ServiceError slot describing any
 * failure.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetReportDefinitionEventArgs : EventArgs
    {
        public string RequestedReportID { get; set; }

        public LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Report Report { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
