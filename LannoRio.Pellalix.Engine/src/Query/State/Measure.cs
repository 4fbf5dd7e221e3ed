/*
 * Query-state element fixed to the bracketed "[Measures]" dimension and hierarchy at construction.
 */
using System.Xml.Serialization;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class Measure : QueryStateBaseElement
    {
        public Measure()
        {
            this.Dimension = "[Measures]";
            this.Hierarchy = "[Measures]";
        }

    }
}
