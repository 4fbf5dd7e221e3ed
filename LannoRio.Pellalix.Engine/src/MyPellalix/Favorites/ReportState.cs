/*
 * Holds one report's saved state for a favorite: the sort column and direction as strings,
 * alternative axis names, lists of drill-down and undrill-down members, a raw JSON definition
 * string, and sync metadata. Json.NET writes each property under its own name and drops the null
 * ones. IsNew is a bool and is always written. Neither member list is created lazily.
 */
#region Using Directives

using Newtonsoft.Json;
using System;
using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Favorites
{
	public class ReportState
	{
		/// <summary>
		/// Backing fields for DrillDowns and UnDrillDowns; unlike Favorite.ReportStates they are
		/// never created on read, so both can be null.
		/// </summary>
		List<StateMember> drillDowns;
		List<StateMember> unDrillDowns;

		/// <summary>
		/// Action(ReportStateId)
		/// </summary>
		[JsonProperty(PropertyName = "ReportStateId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid? ReportStateId { get; set; }

		/// <summary>
		/// Action(ReportId)
		/// </summary>
		[JsonProperty(PropertyName = "ReportId", NullValueHandling = NullValueHandling.Ignore)]
		public string ReportId { get; set; }

		[JsonProperty(PropertyName = "SortBy", NullValueHandling = NullValueHandling.Ignore)]
		public string SortBy { get; set; }

		[JsonProperty(PropertyName = "SortType", NullValueHandling = NullValueHandling.Ignore)]
		public string SortType { get; set; }

		[JsonProperty(PropertyName = "AlternativeAxisX", NullValueHandling = NullValueHandling.Ignore)]
		public string AlternativeAxisX { get; set; }

		[JsonProperty(PropertyName = "AlternativeAxisY", NullValueHandling = NullValueHandling.Ignore)]
		public string AlternativeAxisY { get; set; }

		#region Synchronisable

		/// <summary>
		/// used in "sqlite" and "middleware" and in "provider"
		/// </summary>
		[JsonProperty(PropertyName = "DrillDowns", NullValueHandling = NullValueHandling.Ignore)]
		public List<StateMember> DrillDowns
		{
			get
			{
				// Returns null when nothing was assigned, so callers must check before iterating.
				return this.drillDowns;
			}
			set
			{
				// Reference comparison; reassigning the same list stores nothing new, and any
				// other value, null included, replaces it.
				if (this.drillDowns != value)
				{
					this.drillDowns = value;
				}
			}
		}

		/// <summary>
		/// used in "sqlite" and "middleware" and in "provider"
		/// </summary>
		[JsonProperty(PropertyName = "UnDrillDowns", NullValueHandling = NullValueHandling.Ignore)]
		public List<StateMember> UnDrillDowns
		{
			get
			{
				// Same null rule as DrillDowns: no list is created on read.
				return this.unDrillDowns;
			}
			set
			{
				if (this.unDrillDowns != value)
				{
					this.unDrillDowns = value;
				}
			}
		}

		[JsonProperty(PropertyName = "CreatedDate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? CreatedDate { get; set; }

		[JsonProperty(PropertyName = "UserId", NullValueHandling = NullValueHandling.Ignore)]
		public string UserId { get; set; }

		[JsonProperty(PropertyName = "ProviderId", NullValueHandling = NullValueHandling.Ignore)]
		public string ProviderId { get; set; }

		/// <summary>
		/// Kept as an opaque string; this class neither parses nor builds it, and it is omitted
		/// while null.
		/// </summary>
		[JsonProperty(PropertyName = "JsonDefinition", NullValueHandling = NullValueHandling.Ignore)]
		public string JsonDefinition { get; set; }

		/// <summary>
		/// Plain bool, always written.
		/// </summary>
		[JsonProperty(PropertyName = "IsNew", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsNew { get; set; }

		#endregion
	}
}
