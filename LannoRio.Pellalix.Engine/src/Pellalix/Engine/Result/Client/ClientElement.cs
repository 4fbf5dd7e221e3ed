/*
 * Carries one element's caption and identifying names to the client as JSON under short keys, such
 * as 'un' for Un and 'lahName' for LevelAttributeHierarchyName.
 */
using Newtonsoft.Json;

namespace Pellalix.Engine.Result.Client
{
    public class ClientElement
    {
        /// <summary>
        /// Every property is left out of the JSON when null and may be missing when the JSON is
        /// read back, so any subset of the names can be sent.
        /// </summary>
        [JsonProperty(PropertyName = "caption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string Caption { get; set; }

        [JsonProperty(PropertyName = "dim", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string Dim { get; set; }

        [JsonProperty(PropertyName = "hier", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string Hier { get; set; }

        [JsonProperty(PropertyName = "un", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string Un { get; set; }

        [JsonProperty(PropertyName = "daxName", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string DaxName { get; set; }

        [JsonProperty(PropertyName = "lahName", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string LevelAttributeHierarchyName { get; set; }
    }
}
