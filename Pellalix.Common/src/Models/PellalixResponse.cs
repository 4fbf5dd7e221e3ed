using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Pellalix.Common.Models;

/// <summary>
/// With OptIn, HasError is written even though it has no setter.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PellalixResponse
{
	[JsonProperty(PropertyName = "type", Order = 1)]
	public string Type { get; set; } = string.Empty;

	[JsonProperty(PropertyName = "origin", Order = 2)]
	public string Origin { get; set; } = string.Empty;

	[JsonProperty(PropertyName = "message", Order = 3)]
	public string Message { get; set; } = string.Empty;

	/// <summary>
	/// Derived from Error, so clearing Error also clears the flag; on deserialization it is
	/// read-only and cannot be set.
	/// </summary>
	[JsonProperty(PropertyName = "hasError", Order = 4)]
	public bool HasError => Error != null;

	[JsonProperty(PropertyName = "data", Order = 5, NullValueHandling = NullValueHandling.Ignore)]
	public object? Data { get; set; }

	[JsonProperty(PropertyName = "error", Order = 6, NullValueHandling = NullValueHandling.Ignore)]
	public PellalixError? Error { get; set; }

	/// <summary>
	/// CallerMemberName fills origin with the calling member's name, so the response's own Origin
	/// is used only when null is passed on purpose. message and description are stored as given, so
	/// a null overwrites the empty-string defaults of PellalixError.
	/// </summary>
	public void SetError(int code, [CallerMemberName]string origin = null, string message = null, string description = null)
	{
		PellalixError error = new PellalixError();
		error.Code = code;
		error.Description = description;
		if(origin != null)
			error.Origin = origin;
		else
			error.Origin = Origin;

		error.Text = message;
		// Replaces any earlier error; only the last call remains.
		Error = error;
	}

	public override string ToString()
	{
		return $"PellalixReponse: Type={Type}, Message={Message}";
	}

	public string ToJson()
	{
		return JsonConvert.SerializeObject(this);
	}
}
