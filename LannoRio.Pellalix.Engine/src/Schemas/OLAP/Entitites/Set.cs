/*
 * Represents a named set with its display folder, parent hierarchy and the dimensions it spans,
 * held as one string.
 */
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

[System.Serializable]
public class Set : SchemaBaseElement
{
	[System.Xml.Serialization.XmlElement(ElementName = "DisplayFolderName")]
	public string DisplayFolderName { get; set; }

	[System.Xml.Serialization.XmlElement(ElementName = "DisplayFolder")]
	public DisplayFolder DisplayFolder { get; set; }

	public Hierarchy ParentHierarchy { get; set; }

	public string Dimensions { get; set; }

	public Set()
	{
		ImageKey = "Set";
	}

	public bool IsSetPartOfDimension(string dimension)
	{
		// This is a substring test: with Dimensions "[Product],[Date]", the argument "Date"
		// returns true. A null Dimensions throws.
		if (Dimensions.Contains(dimension))
		{
			return true;
		}
		return false;
	}
}
