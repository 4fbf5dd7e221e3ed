/*
 * A cube-level node whose members are the parent cube's KPIs once expanded, and a single
 * placeholder KPI otherwise.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    public class KpiCollection : CubeCollection
    {
        public List<KPI> Members {
            get 
            {
                if (this.IsExpanded) 
                {
                    return this.Parent.Kpis;
                }

                return new List<KPI>() { new KPI() };
            }
        }
    }
}
