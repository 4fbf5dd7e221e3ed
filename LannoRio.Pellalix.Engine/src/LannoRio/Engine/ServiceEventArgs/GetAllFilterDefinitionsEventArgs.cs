/*
 * Holds a list of filter definitions together with a ServiceError slot that can describe a failure
 * instead.
 */
using System;
using System.Collections.Generic;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetAllFilterDefinitionsEventArgs : EventArgs
    {
        public List<Pellalix.Engine.ReportDefinition.FilterEntities.Filter> Filters { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
