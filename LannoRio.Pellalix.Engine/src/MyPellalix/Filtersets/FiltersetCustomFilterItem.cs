/*
 * Links a filterset id and a filter item id to one custom filter item object for Json.NET. The two
 * Guid ids are not nullable, so they are always written, and only a null FilterCustomItem is
 * omitted.
 */
#region Using Directives

using Newtonsoft.Json;
using System;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Filtersets
{
	public class FiltersetCustomFilterItem
	{
		[JsonProperty(PropertyName = "FiltersetId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid FiltersetId { get; set; }

		[JsonProperty(PropertyName = "FilterItemId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid FilterItemId { get; set; }

		[JsonProperty(PropertyName = "FilterCustomItem", NullValueHandling = NullValueHandling.Ignore)]
		public FilterCustomItem FilterCustomItem { get; set; }
	}
}
