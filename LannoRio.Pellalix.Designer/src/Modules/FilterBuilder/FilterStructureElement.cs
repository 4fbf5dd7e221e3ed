namespace LannoRio.Pellalix.Designer.Modules.FilterBuilder
{
    /// <summary>
    /// One node of a filter's structure: its properties or its query. Drops are checked against
    /// the node's Type; only a query may be dropped on the query node.
    /// </summary>
    public class FilterStructureElement
    {
        public enum FilterStructureType
        {
            PROPERTIES = 10,
            QUERY = 20
        }

        public FilterStructureType Type { get; set; }
    }
}
