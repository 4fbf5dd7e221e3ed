// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular.Interfaces
{
    /// <summary>
    /// An item of a table or display folder, known by its internal name.
    /// </summary>
    public interface IADOTabularObjectReference
    {
        string InternalReference { get; }
    }
}
