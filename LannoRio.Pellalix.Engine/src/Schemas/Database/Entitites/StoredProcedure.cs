/*
 * Represents a stored procedure in the schema tree, adding a public Checked flag.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Schemas.Database.Entitites;

public class StoredProcedure : SchemaBaseElement
{
	public bool Checked = false;

	[System.Xml.Serialization.XmlArray(ElementName = "Members")]
	public List<Column> Members
	{
		get
		{
			return null;
		}
	}
}
