/*
 * Describes a saved filterset as a Json.NET record: id, name, description, an optional group id,
 * owner store, visibility, type, status and order. Under the synchronisable region it adds two
 * lists, filter items and custom filter items, plus sync metadata. Every property is written under
 * its own name. Null members are left out, while int and bool members are always written. Neither
 * item list is created lazily, so code that reads them must handle null.
 */
#region Using Directives

using Newtonsoft.Json;
using System;
using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Filtersets
{
	public class Filterset
	{
		/// <summary>
		/// Backing fields that start as null and are never filled on read.
		/// </summary>
		List<FilterItem> filterItems;
		List<FilterCustomItem> customFilterItems;

		/// <summary>
		/// Action(FiltersetId)
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid? FiltersetId { get; set; }

		[JsonProperty(PropertyName = "FiltersetName", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetName { get; set; }

		[JsonProperty(PropertyName = "FiltersetDescription", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetDescription { get; set; }

		/// <summary>
		/// Action(FiltersetGroupId)
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetGroupId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid? FiltersetGroupId { get; set; }

		/// <summary>
		/// Action(OwnerStore)
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetOwnerStore", NullValueHandling = NullValueHandling.Ignore)]
		public string FiltersetOwnerStore { get; set; }

		/// <summary>
		/// Plain bool, always serialized, false included.
		/// </summary>
		[JsonProperty(PropertyName = "IsPublic", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsPublic { get; set; }

		/// <summary>
		/// Nummer zur Unterscheidung nach Menu-Filtern, Filterset-Filtern
		/// </summary>
		[JsonProperty(PropertyName = "FiltersetType", NullValueHandling = NullValueHandling.Ignore)]
		public int FiltersetType { get; set; }

		/// <summary>
		/// Action(Status)
		/// </summary>
		[JsonProperty(PropertyName = "StatusNo", NullValueHandling = NullValueHandling.Ignore)]
		public int StatusNo { get; set; }

		/// <summary>
		/// Action(OrderNo)
		/// </summary>
		[JsonProperty(PropertyName = "OrderNo", NullValueHandling = NullValueHandling.Ignore)]
		public int OrderNo { get; set; }

		#region Synchronisable

		/// <summary>
		/// used in "sqlite" and "middleware" and in "provider"
		/// "Filter(Master)"
		/// </summary>
		[JsonProperty(PropertyName = "FilterItems", NullValueHandling = NullValueHandling.Ignore)]
		public List<FilterItem> FilterItems
		{
			get
			{
				// Returns the field as is, null when it was never assigned.
				return this.filterItems;
			}
			set
			{
				// Reference comparison: the same list is not stored again, and any other value,
				// null included, replaces the field.
				if (this.filterItems != value)
				{
					this.filterItems = value;
				}
			}
		}

		/// <summary>
		/// used in "sqlite" and "middleware" and in "provider"
		/// "FilterCustom(Slave)"
		/// </summary>
		[JsonProperty(PropertyName = "CustomFilterItems", NullValueHandling = NullValueHandling.Ignore)]
		public List<FilterCustomItem> CustomFilterItems
		{
			get
			{
				// Same as FilterItems: null until assigned, and then omitted from the JSON.
				return this.customFilterItems;
			}
			set
			{
				if (this.customFilterItems != value)
				{
					this.customFilterItems = value;
				}
			}
		}

		/// <summary>
		/// Nullable, so an unset date is left out of the JSON.
		/// </summary>
		[JsonProperty(PropertyName = "CreatedDate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? CreatedDate { get; set; }

		[JsonProperty(PropertyName = "UserId", NullValueHandling = NullValueHandling.Ignore)]
		public string UserId { get; set; }

		[JsonProperty(PropertyName = "ProviderId", NullValueHandling = NullValueHandling.Ignore)]
		public string ProviderId { get; set; }

		[JsonProperty(PropertyName = "IsNew", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsNew { get; set; }

		/// <summary>
		/// A string id kept apart from the Guid FiltersetId, and omitted while null.
		/// </summary>
		[JsonProperty(PropertyName = "FilterId", NullValueHandling = NullValueHandling.Ignore)]
		public string FilterId { get; set; }

		/// <summary>
		/// Plain int, always written even when 0.
		/// </summary>
		[JsonProperty(PropertyName = "Availability", NullValueHandling = NullValueHandling.Ignore)]
		public int Availability { get; set; }

		/// <summary>
		/// Not created lazily, so it can be null and is then omitted.
		/// </summary>
		[JsonProperty(PropertyName = "Roles", NullValueHandling = NullValueHandling.Ignore)]
		public List<string> Roles { get; set; }

		#endregion
	}
}
