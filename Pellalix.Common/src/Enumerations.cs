using System.Xml.Serialization;

namespace Pellalix.Common
{
    /// <summary>
    /// Leaf is 999 so it can never match a source level index, which runs 0 to 9 here.
    /// </summary>
    public enum MDXLevels // All levels are based on the index in the source, EXCEPT for Leaf which is set in the pbiz-template
    {
        /// <summary>
        /// Undefined is -1 so it lies outside every valid index.
        /// </summary>
        Undefined=-1,
        Leaf=999, // Used for hierarchy based on leaf (no levels) 
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        Level9 = 9,
    }

    public enum MDXKeys // used in layerdefinition to decide which keys to be used in the selection for a column/level or proprty 
    {
        Key0 =0,
        Key1 = 1,
        Key2 = 2,
        Key3 = 3,
        Key4 = 4,
        /// <summary>
        /// MemberValue is 99, apart from the key slots 0 to 4.
        /// </summary>
        MemberValue = 99,
    }

    public enum ObjectType
    {
        Hierarchy, // Normal Hierarchy
        Level,
        Member,
        Set,
        DisplayFolder,
        Dimension,
        KPI,
        None,
    }
}
