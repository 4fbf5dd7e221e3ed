// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
namespace ADOTabular
{
    /// <summary>
    /// A level of a user hierarchy and the column it is built on.
    /// </summary>
    public class ADOTabularLevel
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// The DaxName of the level's column.
        /// </summary>
        public string DaxName { get; set; }
        public bool IsVisible { get; set; }
        public ADOTabularColumn Column { get; set; }
    }
}
