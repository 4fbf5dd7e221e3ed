/*
 * Caption and UniqueName shared by hierarchies, members, columns and rows; columns and rows
 * declare their own derived versions.
 */
using Newtonsoft.Json;
using System;

namespace LannoRio.Pellalix.Engine.Result
{ 
  [Serializable]
    public class QueryBaseElement
    {
        [JsonProperty(PropertyName = "Caption")]
        public string Caption { get; set; }

        [JsonProperty(PropertyName = "UniqueName")]
        public string UniqueName { get; set; }
    }

}
