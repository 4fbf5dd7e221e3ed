/*
 * Error record with a code, text, origin and description, with text and JSON forms. Opt-in
 * serialization writes only the four attributed properties.
 */
using Newtonsoft.Json;

namespace Pellalix.Common.Models;

[JsonObject(MemberSerialization.OptIn)]
public class PellalixError
{
	[JsonProperty(PropertyName = "code", Order = 1)]
	public int Code { get; set; }

	[JsonProperty(PropertyName = "text", Order = 2)]
	public string Text { get; set; } = string.Empty;

	[JsonProperty(PropertyName = "origin", Order = 3)]
	public string Origin { get; set; } = string.Empty;

	[JsonProperty(PropertyName = "description", Order = 1)]
	public string Description { get; set; } = string.Empty;

	public override string ToString()
	{
		// For example, Code 7, Text "x" and an empty Origin and Description give "PellalixError: 7
		// - x"; each suffix is added only when its value is non-empty.
		var res = $"{nameof(PellalixError)}: {Code} - {Text}";
		if (!string.IsNullOrEmpty(Origin))
			res = res + $" | Origin: {Origin}";
		if (!string.IsNullOrEmpty(Description))
			res = res + $" (Description: {Description})";

		return res;
	}

	public string ToJson()
	{
		return JsonConvert.SerializeObject(this);
	}
}
