/*
 * Named date range whose start and end are both optional.
 */
using System;

using System.Xml.Serialization;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class PivotalDate 
    {
        public string Name { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }
}
