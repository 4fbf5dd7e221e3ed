/*
 * Carries one filterset step of a segment definition as a plain Newtonsoft.Json data shape with no
 * behaviour. Null handling decides what is written: ids and StatusNo are dropped when null, while
 * name, description, step text and group are sent as explicit nulls.
 */
using Newtonsoft.Json;
namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
	public class SegmentFilterset
	{
		[JsonProperty(PropertyName = "SegmentFiltersetId", NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentFiltersetId { get; set; }

		[JsonProperty(PropertyName = "FiltersetId", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetId { get; set; }

		[JsonProperty(PropertyName = "FiltersetName", NullValueHandling = NullValueHandling.Include)]
		public string FiltersetName { get; set; }

		[JsonProperty(PropertyName = "FiltersetDescription", NullValueHandling = NullValueHandling.Include)]
		public string FiltersetDescription { get; set; }

		[JsonProperty(PropertyName = "SegmentDefinitionId", NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentDefinitionId { get; set; }

		/// <summary>
		/// Value types are never null, so this setting has no effect: StepHandlingFlag, StepOrder
		/// and Enabled are always written, as 0 or false when unset.
		/// </summary>
		[JsonProperty(PropertyName = "StepHandlingFlag", NullValueHandling = NullValueHandling.Include)]
		public int StepHandlingFlag { get; set; }

		[JsonProperty(PropertyName = "StepOrder", NullValueHandling = NullValueHandling.Include)]
		public int StepOrder { get; set; }

		[JsonProperty(PropertyName = "StepDescription", NullValueHandling = NullValueHandling.Include)]
		public string StepDescription { get; set; }

		[JsonProperty(PropertyName = "Enabled", NullValueHandling = NullValueHandling.Include)]
		public bool Enabled { get; set; }

		/// <summary>
		/// Being nullable, StatusNo is omitted entirely when it has no value, unlike the other
		/// ints.
		/// </summary>
		[JsonProperty(PropertyName = "StatusNo", NullValueHandling=NullValueHandling.Ignore)]
		public int? StatusNo { get; set; }

		[JsonProperty(PropertyName = "FiltersetGroup", NullValueHandling = NullValueHandling.Include)]
		public string FiltersetGroup { get; set; }
	}
}
