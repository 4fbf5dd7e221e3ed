// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular.Enums
{
    /// <summary>
    /// The kind of server the connection reaches.
    /// </summary>
    public enum AdomdType
    {
        AnalysisServices
    }
}
