/*
 * A Parameter whose only addition is marking its copy kind as AppInsightsParameter.
 */
using Pellalix.Common;

namespace  LannoRio.Pellalix.Engine.Query.Definition
{
    public class AppInsightsParameter : Parameter
    {
        public AppInsightsParameter()
        {
            CopyType = CopyableObjectType.AppInsightsParameter;
        }
    }    
}
