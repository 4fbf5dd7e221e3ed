using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Table of a tabular model; Children holds its display folders and the columns, measures and
    /// hierarchies outside them.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionTable
    {
        private List<DaxDefinitionBaseElement> children;

        public DaxDefinitionTable()
        {
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string DaxName { get; set; }

        public string Description { get; set; }

        public string ModelName { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Each element is written to JSON with its type, so that columns, measures, hierarchies
        /// and folders are read back as themselves rather than as the base element.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Objects)]
        public List<DaxDefinitionBaseElement> Children
        {
            get
            {
                if (children == null)
                {
                    children = new List<DaxDefinitionBaseElement>();
                }
                return children;
            }
        }
    }
}
