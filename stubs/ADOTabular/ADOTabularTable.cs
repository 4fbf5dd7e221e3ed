// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
using ADOTabular.Interfaces;

namespace ADOTabular
{
    /// <summary>
    /// A dimension of the model, or a measure group that is no dimension. Columns holds its
    /// columns, measures and hierarchies; FolderItems its display folders.
    /// </summary>
    public class ADOTabularTable
    {
        /// <summary>
        /// The table's name.
        /// </summary>
        public string InternalReference { get; set; }
        /// <summary>
        /// 'Table', as the engine writes table names in DAX.
        /// </summary>
        public string DaxName { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public bool IsVisible { get; set; }
        public List<IADOTabularObjectReference> FolderItems { get; } = new List<IADOTabularObjectReference>();
        public List<ADOTabularColumn> Columns { get; } = new List<ADOTabularColumn>();
    }
}
