/*
 * Stores a saved favorite as a Json.NET record: its identity and names, the report, container and
 * menu it points to, and flags choosing which parts of report state are kept. Under the
 * synchronisable region it adds an optional filterset, a list of per-report states, and owner and
 * sync metadata. Every property is written under its own name. NullValueHandling.Ignore only drops
 * values that can be null, so int and bool members are always written; for example, IsPublic set
 * to false still appears as false. ReportStates is the only member created lazily, so readers
 * never get null from it.
 */
#region Using Directives

using Newtonsoft.Json;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using System;
using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Favorites
{
	public class Favorite
	{
		/// <summary>
		/// Backing field for Filterset; it stays null until assigned, and a favorite without a
		/// filterset then omits the key when serialized.
		/// </summary>
		Filterset filterset;
		/// <summary>
		/// Backing field for ReportStates, filled lazily by its getter.
		/// </summary>
		List<ReportState> reportStates;

		/// <summary>
		/// Action(FavoriteId)
		/// </summary>
		[JsonProperty(PropertyName = "FavoriteId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid? FavoriteId { get; set; }

		/// <summary>
		/// Plain int, so the Ignore setting has no effect here and the value is always serialized,
		/// 0 included.
		/// </summary>
		[JsonProperty(PropertyName = "FavoriteType", NullValueHandling = NullValueHandling.Ignore)]
		public int FavoriteType { get; set; }

		/// <summary>
		/// Id von Report(Master)
		/// </summary>
		[JsonProperty(PropertyName = "ReportId", NullValueHandling = NullValueHandling.Ignore)]
		public string ReportId { get; set; }

		/// <summary>
		/// Left out of the JSON while null; MenuId can hold this same container id instead of a
		/// menu id.
		/// </summary>
		[JsonProperty(PropertyName = "ReportContainerId", NullValueHandling = NullValueHandling.Ignore)]
		public string ReportContainerId { get; set; }

		[JsonProperty(PropertyName = "ReportContainerName", NullValueHandling = NullValueHandling.Ignore)]
		public string ReportContainerName { get; set; }

		/// <summary>
		/// Muster: entweder Id von Menu(Report/Topic) oder ReportContainerId
		/// </summary>
		[JsonProperty(PropertyName = "MenuId", NullValueHandling = NullValueHandling.Ignore)]
		public string MenuId { get; set; }

		[JsonProperty(PropertyName = "MenuName", NullValueHandling = NullValueHandling.Ignore)]
		public string MenuName { get; set; }

		/// <summary>
		/// Left out of the JSON while null, like every other string member here.
		/// </summary>
		[JsonProperty(PropertyName = "FavoriteName", NullValueHandling = NullValueHandling.Ignore)]
		public string FavoriteName { get; set; }

		[JsonProperty(PropertyName = "FavoriteDescription", NullValueHandling = NullValueHandling.Ignore)]
		public string FavoriteDescription { get; set; }

		/// <summary>
		/// Action(OwnerStore)
		/// </summary>
		[JsonProperty(PropertyName = "OwnerStore", NullValueHandling = NullValueHandling.Ignore)]
		public string OwnerStore { get; set; }

		/// <summary>
		/// Plain bool, so it is always written, false included.
		/// </summary>
		[JsonProperty(PropertyName = "IsPublic", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsPublic { get; set; }

		/// <summary>
		/// The Include flags below are plain bools that are always written; when a key is missing
		/// on read, the flag keeps its default of false.
		/// </summary>
		[JsonProperty(PropertyName = "IncludePeriode", NullValueHandling = NullValueHandling.Ignore)]
		public bool IncludePeriode { get; set; }

		[JsonProperty(PropertyName = "IncludeFilters", NullValueHandling = NullValueHandling.Ignore)]
		public bool IncludeFilters { get; set; }

		[JsonProperty(PropertyName = "IncludeSorting", NullValueHandling = NullValueHandling.Ignore)]
		public bool IncludeSorting { get; set; }

		[JsonProperty(PropertyName = "IncludeAxes", NullValueHandling = NullValueHandling.Ignore)]
		public bool IncludeAxes { get; set; }

		[JsonProperty(PropertyName = "IncludeDrill", NullValueHandling = NullValueHandling.Ignore)]
		public bool IncludeDrill { get; set; }

		[JsonProperty(PropertyName = "UseAsStartPage", NullValueHandling = NullValueHandling.Ignore)]
		public bool UseAsStartPage { get; set; }

		/// <summary>
		/// Action(Status)
		/// </summary>
		[JsonProperty(PropertyName = "StatusNo", NullValueHandling = NullValueHandling.Ignore)]
		public int StatusNo { get; set; }

		/// <summary>
		/// Always serialized, 0 included, because an int is never null.
		/// </summary>
		[JsonProperty(PropertyName = "OrderNo", NullValueHandling = NullValueHandling.Ignore)]
		public int OrderNo { get; set; }

		[JsonProperty(PropertyName = "IsDefault", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsDefault { get; set; }

		#region Synchronisable

		/// <summary>
		/// used in "sqlite" and "middleware" and in "provider"
		/// </summary>
		[JsonProperty(PropertyName = "Filterset", NullValueHandling = NullValueHandling.Ignore)]
		public Filterset Filterset
		{
			// Returns the field as is, so null means no filterset and nothing is created on read.
			get
			{
				return this.filterset;
			}
			set
			{
				// Reference comparison: assigning the same instance again stores nothing new,
				// while any other value, null included, replaces the field.
				if (this.filterset != value)
				{
					this.filterset = value;
				}
			}
		}

		/// <summary>
		/// used in "sqlite" and "middleware" and in "provider"
		/// </summary>
		[JsonProperty(PropertyName = "ReportStates", NullValueHandling = NullValueHandling.Ignore)]
		public List<ReportState> ReportStates
		{
			get
			{
				// Creating the list on first read means a favorite always serializes a
				// ReportStates array, [] when no states were added, because the value is never
				// null.
				if (reportStates == null) { reportStates = new List<ReportState>(); }
				return this.reportStates;
			}
			set
			{
				// Reference comparison; assigning null clears the field, but the next read creates
				// a fresh empty list.
				if (this.reportStates != value)
				{
					this.reportStates = value;
				}
			}
		}

		/// <summary>
		/// Nullable, so an unset date is omitted from the JSON.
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
		/// Plain int, always serialized even when 0.
		/// </summary>
		[JsonProperty(PropertyName = "Availability", NullValueHandling = NullValueHandling.Ignore)]
		public int Availability { get; set; }

		/// <summary>
		/// Not created lazily, unlike ReportStates, so it can be null and is then omitted.
		/// </summary>
		[JsonProperty(PropertyName = "Roles", NullValueHandling = NullValueHandling.Ignore)]
		public List<string> Roles { get; set; }

		#endregion
	}
}
