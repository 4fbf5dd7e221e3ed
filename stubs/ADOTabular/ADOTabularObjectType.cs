// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular
{
    /// <summary>
    /// What an ADOTabularColumn stands for in its table.
    /// </summary>
    public enum ADOTabularObjectType
    {
        Column,
        Measure,
        Hierarchy
    }
}
