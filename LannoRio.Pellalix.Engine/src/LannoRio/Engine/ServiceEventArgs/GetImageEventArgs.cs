/*
 * Pairs a requested image ID with its Image definition, plus a ServiceError slot describing any
 * failure.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetImageEventArgs : EventArgs
    {
        public string RequestedImageID { get; set; }

        public LannoRio.Pellalix.Engine.ReportDefinition.Image.Image ImageDefinition { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
