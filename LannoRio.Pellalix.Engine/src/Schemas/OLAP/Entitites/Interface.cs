/*
 * Groups MDX functions under an interface name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class Interface
    {
        private List<MdxFunction> _members;
        public Interface()
        {
        }

        [XmlElement(ElementName = "InterfaceName")]
        public string InterfaceName { get; set; }

        public List<MdxFunction> Members {
            get {
                // Never returns null: a missing list, including one set to null, is replaced by a
                // new empty list on the next read.
                if (_members == null) {
                    _members = new List<MdxFunction>();
                }
                return _members;
            }
            set { _members = value; }
        }
    }

    /// <summary>
    /// Simplied version fo an interface
    /// </summary>
    public class SimplifiedInterface
    {
        /// <summary>
        /// Holds only the simplified functions, without the interface name.
        /// </summary>
        public List<SimplifiedMdxFunction> SimplifiedMdxFunctions { get; set; }
    }
}
