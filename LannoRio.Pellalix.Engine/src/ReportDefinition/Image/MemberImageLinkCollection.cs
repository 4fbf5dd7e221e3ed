/*
 * Wraps a list of MemberImageLink entries; the list stays null until it is assigned.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Image
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    public class MemberImageLinkCollection
    {
        public List<MemberImageLink> MemberImageLinks { get; set; }
    }

}
