/*
 * Plain pair of strings linking a date element to an expression.
 */
using System.Xml.Serialization;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class DateElementExpression 
    {
        public string DateElement { get; set; }
        public string Expression { get; set; }
    }
}
