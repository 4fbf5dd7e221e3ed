/*
 * Describes one named row property for the client as JSON, with SubValues nesting further
 * properties into a tree.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pellalix.Engine.Result.Client
{
    public class ClientRowProperty
    {
        /// <summary>
        /// Name is always written, even when null; when JSON is read, the key must be present but
        /// its value may be null.
        /// </summary>
        [JsonProperty(
            PropertyName = "name",
            NullValueHandling = NullValueHandling.Include,
            Required = Required.AllowNull)]
        public string Name { get; set; }

        /// <summary>
        /// Value, OwnerColumn and SubValues are dropped from output when null, yet Json.NET
        /// requires each to be present and non-null when reading JSON.
        /// </summary>
        [JsonProperty(
            PropertyName = "value",
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Always)]
        public string Value { get; set; }

        [JsonProperty(
            PropertyName = "oc",
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Always)]
        public string OwnerColumn { get; set; }

        [JsonProperty(
            PropertyName = "subValues",
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Always)]
        public List<ClientRowProperty> SubValues { get; set; }
    }
}
