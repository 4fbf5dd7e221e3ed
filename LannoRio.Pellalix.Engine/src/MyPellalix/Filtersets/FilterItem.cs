/*
 * Two Json.NET data classes describing a filter item, one with a pair of free values (Value01,
 * Value02) and an item caption, the other with cube, dimension, hierarchy, level and unique-name
 * fields. Every property keeps its C# name as its JSON key and uses NullValueHandling.Ignore, so a
 * null property is left out of the JSON written by Json.NET.
 */
using Newtonsoft.Json;
using System;

namespace LannoRio.Pellalix.Engine.MyPellalix.Filtersets
{
    /// <summary>
    /// Its nullable FilterItemId can be absent from the JSON, whereas FilterItem's non-nullable
    /// Guid always has a value.
    /// </summary>
    public class FilterCustomItem
    {
        /// <summary>
        /// When the id is null the key is omitted from serialized output, and a missing key on read
        /// leaves it null.
        /// </summary>
        [JsonProperty(PropertyName = "FilterItemId", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? FilterItemId { get; set; }

        [JsonProperty(PropertyName = "FilterId", NullValueHandling = NullValueHandling.Ignore)]
        public string? FilterId { get; set; }

        [JsonProperty(PropertyName = "FilterCaption", NullValueHandling = NullValueHandling.Ignore)]
        public string? FilterCaption { get; set; }

        [JsonProperty(PropertyName = "Value01", NullValueHandling = NullValueHandling.Ignore)]
        public string? Value01 { get; set; }

        [JsonProperty(PropertyName = "Value02", NullValueHandling = NullValueHandling.Ignore)]
        public string? Value02 { get; set; }

        [JsonProperty(PropertyName = "ItemCaption", NullValueHandling = NullValueHandling.Ignore)]
        public string? ItemCaption { get; set; }

        [JsonProperty(PropertyName = "CreatedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreatedDate { get; set; }

        [JsonProperty(PropertyName = "UserId", NullValueHandling = NullValueHandling.Ignore)]
        public string? UserId { get; set; }

        [JsonProperty(PropertyName = "ProviderId", NullValueHandling = NullValueHandling.Ignore)]
        public string? ProviderId { get; set; }

        /// <summary>
        /// A bool is never null, so NullValueHandling has no effect here: IsNew is always written,
        /// as false when unset.
        /// </summary>
        [JsonProperty(PropertyName = "IsNew", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsNew { get; set; }
    }
    /// <summary>
    /// Same identity and audit fields as FilterCustomItem, with cube, dimension, hierarchy and
    /// level fields in place of the two free values.
    /// </summary>
    public class FilterItem
    {
        /// <summary>
        /// Non-nullable, so NullValueHandling never drops it: an unset id is written as Guid.Empty.
        /// </summary>
        [JsonProperty(PropertyName = "FilterItemId", NullValueHandling = NullValueHandling.Ignore)]
        public Guid FilterItemId { get; set; }

        [JsonProperty(PropertyName = "FilterId", NullValueHandling = NullValueHandling.Ignore)]
        public string? FilterId { get; set; }

        [JsonProperty(PropertyName = "FilterCaption", NullValueHandling = NullValueHandling.Ignore)]
        public string? FilterCaption { get; set; }

        [JsonProperty(PropertyName = "UniqueName", NullValueHandling = NullValueHandling.Ignore)]
        public string? UniqueName { get; set; }

        [JsonProperty(PropertyName = "Caption", NullValueHandling = NullValueHandling.Ignore)]
        public string? Caption { get; set; }

        [JsonProperty(PropertyName = "Dimension", NullValueHandling = NullValueHandling.Ignore)]
        public string? Dimension { get; set; }

        [JsonProperty(PropertyName = "Hierarchy", NullValueHandling = NullValueHandling.Ignore)]
        public string? Hierarchy { get; set; }

        [JsonProperty(PropertyName = "Level", NullValueHandling = NullValueHandling.Ignore)]
        public string? Level { get; set; }

        [JsonProperty(PropertyName = "Cube", NullValueHandling = NullValueHandling.Ignore)]
        public string? Cube { get; set; }

        [JsonProperty(PropertyName = "CreatedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreatedDate { get; set; }

        [JsonProperty(PropertyName = "UserId", NullValueHandling = NullValueHandling.Ignore)]
        public string? UserId { get; set; }

        [JsonProperty(PropertyName = "ProviderId", NullValueHandling = NullValueHandling.Ignore)]
        public string? ProviderId { get; set; }

        [JsonProperty(PropertyName = "IsNew", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsNew { get; set; }
    }
}
