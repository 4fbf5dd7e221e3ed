/*
 * Describes a segment type by id, name and description for JSON; the int id ignores the null
 * setting and is written as 0 when unset.
 */
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
	public class SegmentType
	{
		[JsonProperty(PropertyName = "SegmentTypeId", NullValueHandling=NullValueHandling.Ignore)]
		public int SegmentTypeId { get; set; }

		[JsonProperty(PropertyName = "SegmentTypeName", NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentTypeName { get; set; }

		[JsonProperty(PropertyName = "SegmentTypeDescription",  NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentTypeDescription { get; set; }
	}
}
