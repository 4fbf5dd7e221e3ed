/*
 * JSON model of one dimension member: caption, dimension, hierarchy, level number and unique name.
 * It uses the same keys and null handling as InputFilter2, without the filter id and filter
 * caption.
 */
using Newtonsoft.Json;

namespace Pellalix.Common.Models;

public class InputMember2
{
	[JsonProperty(PropertyName = "caption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Caption { get; set; }

	[JsonProperty(PropertyName = "dimension", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Dimension { get; set; }

	[JsonProperty(PropertyName = "hierarchy", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Hierarchy { get; set; }

	/// <summary>
	/// Stays 0 when the key is absent, and is always written because an int is never null.
	/// </summary>
	[JsonProperty(PropertyName = "levelNumber", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public int LevelNumber { get; set; }

	[JsonProperty(PropertyName = "uniqueName", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? UniqueName { get; set; }

}
