/*
 * Holds one level's catalog, cube, dimension, hierarchy and level names plus its level number;
 * ResolveDaxDateElement copies three of them onto an element.
 */
namespace LannoRio.Pellalix.Engine.Query.State.Dax {
    public class LevelMetadata {

        public string CatalogName { get; set; }
        public string CubeName { get; set; }
        public string DimensionUniqueName { get; set; }
        public string HierarchyUniqueName { get; set; }
        public string LevelUniqueName { get; set; }
        public string LevelAttributeHierarchyName { get; set; }
        public uint LevelNumber { get; set; }

    }
}
