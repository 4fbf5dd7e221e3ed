/*
 * Links an item, by unique name and caption, to a document type (id and name) and to a query id.
 */
namespace LannoRio.Pellalix.Engine.General
{
    public class DocTypeUsage
    {
        public string UniqueName { get; set; }

        public string Caption { get; set; }

        public string DocTypeId { get; set; }

        public string DocTypeName { get; set; }

        public string QueryId { get; set; }
    }
}
