/*
 * Newtonsoft model of an input schema: header fields, key definitions, input-value definitions and
 * metadata. Keys and input values both point to an InputSchemaModelOrigin that names an origin
 * type, dimension, hierarchy and member. Keys add a data type and a length, while input values add
 * an InputSchemaUserInterface that describes the entry control, its bounds, its formatting and its
 * choice options. Every member uses NullValueHandling.Ignore and Required.Default, so nulls are
 * omitted on write, JSON nulls are skipped on read, and missing keys leave .NET defaults instead
 * of raising errors.
 */
using Newtonsoft.Json;

namespace Pellalix.Common.Models;

public class InputSchemaModel
{
    /// <summary>
    /// Uses the same JSON key names as schemaId and reportId in InputManifestV3.
    /// </summary>
    [JsonProperty(PropertyName = "schemaId", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
    public string? SchemaId { get; set; }
    
    [JsonProperty(PropertyName = "reportId", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
    public string? ReportId { get; set; }

    [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
    public string? Name { get; set; }

	[JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Description { get; set; }

	/// <summary>
	/// Kept as raw text; nothing here parses the value or checks the date format.
	/// </summary>
	[JsonProperty(PropertyName = "createdDateUtc", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? CreatedDateUtc { get; set; }


	[JsonProperty(PropertyName = "viewName", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? ViewName { get; set; }

	/// <summary>
	/// Null, not empty, when the key is absent from the JSON.
	/// </summary>
	[JsonProperty(PropertyName = "keys", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public List<InputSchemaModelKey>? Keys { get; set; }

	[JsonProperty(PropertyName = "inputValues", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public List<InputSchemaModelInputValue>? InputValues { get; set; }

	[JsonProperty(PropertyName = "metaData", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public InputMetaData? MetaData { get; set; }
}

public class InputSchemaModelKey
{
	[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Id { get; set; }

	[JsonProperty(PropertyName = "caption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Caption { get; set; }

	[JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Description { get; set; }

	/// <summary>
	/// The data type is free text; no set of values is enforced here.
	/// </summary>
	[JsonProperty(PropertyName = "dataType", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? DataType { get; set; }

	/// <summary>
	/// A missing length deserializes as 0, so 0 cannot tell an unset length from a real one.
	/// </summary>
	[JsonProperty(PropertyName = "length", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public int Length { get; set; }

	/// <summary>
	/// Input values use the same origin type, so a change here affects both.
	/// </summary>
	[JsonProperty(PropertyName = "origin", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public InputSchemaModelOrigin? Origin { get; set; }

}

public class InputSchemaModelInputValue
{
	[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Id { get; set; }

	[JsonProperty(PropertyName = "caption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Caption { get; set; }

	[JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Description { get; set; }

	[JsonProperty(PropertyName = "origin", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public InputSchemaModelOrigin? Origin { get; set; }

	/// <summary>
	/// Only input values carry UI settings; keys have none.
	/// </summary>
	[JsonProperty(PropertyName = "userInterface", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public InputSchemaUserInterface? UserInterface { get; set; }
}

public class InputSchemaModelOrigin
{
	/// <summary>
	/// originType is free text, and dimension, hierarchy and member are plain strings that are not
	/// checked against each other.
	/// </summary>
	[JsonProperty(PropertyName = "originType", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? OriginType { get; set; }

	[JsonProperty(PropertyName = "dimension", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Dimension { get; set; }

	[JsonProperty(PropertyName = "hierarchy", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Hierarchy { get; set; }

	[JsonProperty(PropertyName = "member", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Member { get; set; }
}

public class InputSchemaUserInterface
{
	/// <summary>
	/// The UI type is free text, and nothing links it to which of the fields below apply.
	/// </summary>
	[JsonProperty(PropertyName = "inputUIType", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? InputUIType { get; set; }

	[JsonProperty(PropertyName = "mask", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Mask { get; set; }

	/// <summary>
	/// Value types here are always serialized, because NullValueHandling only acts on nulls. A
	/// schema with no bounds therefore writes minValue 0 and maxValue 0 back out.
	/// </summary>
	[JsonProperty(PropertyName = "minValue", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public long MinValue { get; set; }

	[JsonProperty(PropertyName = "maxValue", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public long MaxValue { get; set; }

	[JsonProperty(PropertyName = "numberOfDecimals", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public int NumberOfDecimals { get; set; }

	/// <summary>
	/// Defaults to 0 when missing, as numberOfDecimals and textMaxLength do.
	/// </summary>
	[JsonProperty(PropertyName = "textAreaRows", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public int TextAreaRows { get; set; }

	/// <summary>
	/// Bound to the JSON key textMaxLength; C# code must use the property name TextMaxLengt.
	/// </summary>
	[JsonProperty(PropertyName = "textMaxLength", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public int TextMaxLengt { get; set; }

	/// <summary>
	/// Null when the key is absent; each option pairs a value string with a caption string.
	/// </summary>
	[JsonProperty(PropertyName = "options", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public List<InputSchemaOption>? Options { get; set; }

	/// <summary>
	/// False when the key is absent.
	/// </summary>
	[JsonProperty(PropertyName = "multiSelect", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public bool MultiSelect { get; set; }


}


public class InputSchemaOption
{
	[JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Value { get; set; }

	[JsonProperty(PropertyName = "caption", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default)]
	public string? Caption { get; set; }


}
