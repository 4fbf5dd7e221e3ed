// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular
{
    /// <summary>
    /// The catalog of the connection; its models are the cubes (not the perspectives).
    /// </summary>
    public class ADOTabularDatabase
    {
        public List<ADOTabularModel> Models { get; } = new List<ADOTabularModel>();
    }
}
