/*
 * Describes a filterset group for Json.NET: a required group id, name, description, a nullable
 * parent group id, owner store, visibility, status and sync metadata. The group id is a plain Guid
 * and is always written. Filterset.FiltersetGroupId, by contrast, is nullable and is dropped when
 * unset. The parent id, the strings and the date are omitted while null.
 */
#region Using Directives

using Newtonsoft.Json;
using System;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Filtersets
{
	public class FiltersetGroup
	{
		/// <summary>
		/// Action(FiltersetGroupId)
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetGroupId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid FiltersetGroupId { get; set; }

		/// <summary>
		/// Left out of the JSON while null, as with every string member here.
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetGroupName", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetGroupName { get; set; }

		[JsonProperty(PropertyName = "FiltersetGroupDescription", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetGroupDescription { get; set; }

		/// <summary>
		/// Action(FiltersetParentGroupId)
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetParentGroupId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid? FiltersetParentGroupId { get; set; }

		/// <summary>
		/// Omitted when null.
		/// </summary>
		[JsonProperty(PropertyName = "UserId", NullValueHandling = NullValueHandling.Ignore)]
		public string UserId { get; set; }

		/// <summary>
		/// Action(OwnerStore)
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetGroupOwnerStore", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetGroupOwnerStore { get; set; }

		/// <summary>
		/// Plain bool, always serialized, false included.
		/// </summary>
		[JsonProperty(PropertyName = "IsPublic", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsPublic { get; set; }

		/// <summary>
		/// Action(Status)
		/// </summary>
		[JsonProperty(PropertyName = "StatusNo", NullValueHandling = NullValueHandling.Ignore)]
		public int StatusNo { get; set; }

		/// <summary>
		/// Nullable, so an unset date is omitted.
		/// </summary>
		[JsonProperty(PropertyName = "CreatedDate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? CreatedDate { get; set; }

		[JsonProperty(PropertyName = "ProviderId", NullValueHandling = NullValueHandling.Ignore)]
		public string ProviderId { get; set; }

		/// <summary>
		/// Plain bool, always written.
		/// </summary>
		[JsonProperty(PropertyName = "IsNew", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsNew { get; set; }
	}
}
