/*
 * Identifies one member in saved drill state by id, caption, unique name, dimension, hierarchy and
 * parent unique name. Every property is nullable, so a freshly created StateMember serializes to
 * {} with Json.NET's null-ignoring setting, and each set value adds only its own key.
 */
#region Using Directives

using Newtonsoft.Json;
using System;

#endregion

namespace LannoRio.Pellalix.Engine.MyPellalix.Favorites
{
	public class StateMember
	{
		/// <summary>
		/// Action(StateMemberId)
		/// </summary>
		[JsonProperty(PropertyName = "StateMemberId", NullValueHandling = NullValueHandling.Ignore)]
		public Guid? StateMemberId { get; set; }

		[JsonProperty(PropertyName = "Caption", NullValueHandling = NullValueHandling.Ignore)]
		public string Caption { get; set; }

		[JsonProperty(PropertyName = "UniqueName", NullValueHandling = NullValueHandling.Ignore)]
		public string UniqueName { get; set; }

		[JsonProperty(PropertyName = "Dimension", NullValueHandling = NullValueHandling.Ignore)]
		public string Dimension { get; set; }

		[JsonProperty(PropertyName = "Hierarchy", NullValueHandling = NullValueHandling.Ignore)]
		public string Hierarchy { get; set; }

		/// <summary>
		/// Left out of the JSON while null, like the other string members.
		/// </summary>
		[JsonProperty(PropertyName = "ParentUniqueName", NullValueHandling = NullValueHandling.Ignore)]
		public string ParentUniqueName { get; set; }
	}
}
