// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
using ADOTabular.Interfaces;

namespace ADOTabular
{
    /// <summary>
    /// A display folder of a table, named by the whole display-folder text of its items.
    /// </summary>
    public class ADOTabularDisplayFolder : IADOTabularObjectReference
    {
        public string Name { get; set; }
        /// <summary>
        /// True when one of its items is visible.
        /// </summary>
        public bool IsVisible { get; set; }
        public List<IADOTabularObjectReference> FolderItems { get; } = new List<IADOTabularObjectReference>();
        public string InternalReference => Name;
    }
}
