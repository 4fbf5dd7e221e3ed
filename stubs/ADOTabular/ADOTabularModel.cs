// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular
{
    /// <summary>
    /// One cube of the database. Tables stays empty until the connection's Visitor visits the
    /// model.
    /// </summary>
    public class ADOTabularModel
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public List<ADOTabularTable> Tables { get; } = new List<ADOTabularTable>();
    }
}
