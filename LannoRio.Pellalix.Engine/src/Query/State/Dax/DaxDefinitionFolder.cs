using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Display folder of a model table, holding the elements shown inside it.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionFolder : DaxDefinitionBaseElement
    {
        private List<DaxDefinitionBaseElement> children;

        [XmlIgnore]
        public override DefinitionObjectType DefinitionType
        {
            get { return DefinitionObjectType.Folder; }
        }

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

        public DaxDefinitionFolder()
        {
        }
    }
}
