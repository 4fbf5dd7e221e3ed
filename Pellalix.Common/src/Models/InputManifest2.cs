using Newtonsoft.Json;

namespace Pellalix.Common.Models;

/// <summary>
/// The manifest 2 input format: the filters the input was given under and the members it is for.
/// </summary>
public class InputManifest2
{
	[JsonProperty(PropertyName = "filters", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public List<InputFilter2>? Filters { get; set; }

	[JsonProperty(PropertyName = "members", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public List<InputMember2>? Members { get; set; }
}
