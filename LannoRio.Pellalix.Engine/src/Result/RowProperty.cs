/*
 * Name/value pair attached to a QueryRow, written with the short names N, V and OC in XML
 * attributes and JSON; JSON omits each one when null.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.Result
{
    [Serializable]
    [XmlType("RP")]
    public class RowProperty
    {
        [XmlAttribute("N")]
        [JsonProperty(PropertyName ="N", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        [XmlAttribute("V")]
        [JsonProperty(PropertyName = "V", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value { get; set; }

        /// <summary>
        /// Ties the property to a column; HasRowProperty compares it exactly, while GetRowProperty
        /// ignores it.
        /// </summary>
        [XmlAttribute("OC")]
        [JsonProperty(PropertyName = "OC", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OwnerColumn { get; set; }
    }
}
