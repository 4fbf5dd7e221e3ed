/*
 * Links a filterset id and a filter item id to one filter item object for Json.NET. The two Guid
 * ids are always written, and only a null FilterItem is left out.
 */
#region Using Directives

using Newtonsoft.Json;
using System;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Filtersets
{
	public class FiltersetFilterItem
	{
		[JsonProperty(PropertyName = "FiltersetId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid FiltersetId { get; set; }

		[JsonProperty(PropertyName = "FilterItemId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid FilterItemId { get; set; }

		[JsonProperty(PropertyName = "FilterItem", NullValueHandling = NullValueHandling.Ignore)]
		public FilterItem FilterItem { get; set; }
	}
}
