using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pellalix.Common.Models;

/// <summary>
/// The metaData object of an input manifest or schema; its fields are free, so every JSON member
/// the client sends is kept by name.
/// </summary>
public class InputMetaData
{
	[JsonExtensionData]
	public IDictionary<string, JToken>? Values { get; set; }
}
