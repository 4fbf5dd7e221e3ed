/*
 * Name/value pair held in a QueryColumn's ColumnProperties list, written with the short names N
 * and V in XML attributes and JSON; JSON omits either part when null.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.Result
{
    [Serializable]
    [XmlType("ColProp")]
    public class ColProperty
    {
        [XmlAttribute("N")]
        [JsonProperty(PropertyName = "N", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        [XmlAttribute("V")]
        [JsonProperty(PropertyName = "V", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value { get; set; }
    }
}
