/*
 * Describes one filter selection in the JSON shape Newtonsoft reads and writes, with camelCase
 * keys. Null strings are left out of the output, and every member uses Required.Default, so
 * missing keys are allowed.
 */
using Newtonsoft.Json;

namespace Pellalix.Common.Models;

public class InputFilter2
{
	[JsonProperty(PropertyName = "filterId", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? FilterId { get; set; }

	[JsonProperty(PropertyName = "filterCaption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? FilterCaption { get; set; }

	[JsonProperty(PropertyName = "caption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Caption { get; set; }

	[JsonProperty(PropertyName = "dimension", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Dimension { get; set; }

	[JsonProperty(PropertyName = "hierarchy", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Hierarchy { get; set; }

	/// <summary>
	/// An int can never be null, so this key is always written. When the key is missing or null in
	/// the input JSON the value stays 0, which looks the same as a real level 0.
	/// </summary>
	[JsonProperty(PropertyName = "levelNumber", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public int LevelNumber { get; set; }

	[JsonProperty(PropertyName = "uniqueName", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? UniqueName { get; set; }
}
