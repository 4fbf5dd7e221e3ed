/*
 * Plain property bag holding an id, an entity type, two optional flags and a parent and current
 * element node for a node lookup. It contains no logic.
 */
namespace LannoRio.Pellalix.Engine.General
{
    using global::Pellalix.Common;
    using LannoRio.Pellalix.Engine.ElementDependencies;

    public class GetNodeParameters
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id { get; set; }

        public PellalixEntityType Type { get; set; }

        public bool? OnlyUses { get; set; }

        public bool? IncludeContent { get; set; }

        public PellalixElementNode Parent { get; set; }

        public PellalixElementNode Node { get; set; }
    }
}
