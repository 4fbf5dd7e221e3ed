/*
 * Newtonsoft model of a submitted manifest: a header with schema, report and transaction ids plus
 * metadata, and a list of records. Each record carries an operation string and two lists of
 * id/value string pairs, one for keys and one for input values. Null members are dropped on write
 * and absent members are allowed on read, so any list here may be null after deserialization and
 * needs a null check before it is enumerated.
 */
using Newtonsoft.Json;

namespace Pellalix.Common.Models
{
    public class InputManifestV3
    {
		[JsonProperty(PropertyName = "schemaId", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
		public string? SchemaId { get; set; }

		[JsonProperty(PropertyName = "reportId", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
		public string? ReportId { get; set; }


		/// <summary>
		/// Bound to the JSON key transactionId; C# code must use the property name Transactiond.
		/// </summary>
		[JsonProperty(PropertyName = "transactionId", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string? Transactiond { get; set; }


		[JsonProperty(PropertyName = "metaData", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public InputMetaData? MetaData { get; set; }	

		[JsonProperty(PropertyName = "records", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public List<InputManifestRecord>? Records { get; set; }


    }
    public class InputManifestRecord
    {
        [JsonProperty(PropertyName = "operation", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string? Operation { get; set; }

        [JsonProperty(PropertyName = "keys", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public List<InputManifestRecordInputKey>? Keys { get; set; }

        [JsonProperty(PropertyName = "inputValues", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public List<InputManifestRecordInputValue>? InputValues { get; set; }

    }

    public class InputManifestRecordInputKey
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string? Id { get; set; }

        /// <summary>
        /// Values travel as strings whatever their logical type, so any parsing happens outside
        /// these classes.
        /// </summary>
        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string? Value { get; set; }
    }

    /// <summary>
    /// Has the same shape as InputManifestRecordInputKey but is a separate type, so the two lists
    /// cannot be mixed.
    /// </summary>
    public class InputManifestRecordInputValue
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string? Id { get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
        public string? Value { get; set; }

    }

}
