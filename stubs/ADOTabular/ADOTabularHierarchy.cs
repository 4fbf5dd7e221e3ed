// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular
{
    /// <summary>
    /// A user hierarchy; its levels in level order, without the (All) level.
    /// </summary>
    public class ADOTabularHierarchy : ADOTabularColumn
    {
        public List<ADOTabularLevel> Levels { get; } = new List<ADOTabularLevel>();
    }
}
