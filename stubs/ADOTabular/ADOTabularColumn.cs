// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
using ADOTabular.Interfaces;

namespace ADOTabular
{
    /// <summary>
    /// A column (an attribute hierarchy), a measure or, as ADOTabularHierarchy, a user hierarchy
    /// of a table.
    /// </summary>
    public class ADOTabularColumn : IADOTabularObjectReference
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// 'Table'[Column] for columns and hierarchies, [Measure] for measures.
        /// </summary>
        public string DaxName { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// The .NET name of the OLE DB type the server reports (Int64, String, ...); empty when
        /// the server reports none.
        /// </summary>
        public string DataTypeName { get; set; }
        public ADOTabularObjectType ObjectType { get; set; }
        public bool IsInDisplayFolder { get; set; }
        public string RealTableName { get; set; }
        /// <summary>
        /// The name; display folders refer to their items by it.
        /// </summary>
        public string InternalReference => Name;
    }
}
