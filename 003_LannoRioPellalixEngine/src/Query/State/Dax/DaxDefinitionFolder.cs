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
