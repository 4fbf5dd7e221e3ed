/*
 * Represents a table whose columns load lazily. Collapsed, it yields one placeholder; once
 * expanded, it fetches columns by Name from DbProvider a single time and caches them.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Schemas.Database.Entitites;

public class Table : SchemaBaseElement
{
	private List<SchemaBaseElement> _columns;

	public bool Checked = false;

	[System.Xml.Serialization.XmlArray(ElementName = "Members")]
	public List<SchemaBaseElement> Members
	{
		get
		{
			if (!IsExpanded)
			{
				return [new SchemaBaseElement()];
			}
			// A null DbProvider returns null and a later read retries; each result is cast to
			// Column.
			if (_columns == null && DbProvider != null)
			{
				_columns = DbProvider.GetColumns(Name);
				foreach (Column column in _columns)
				{
					column.QueryConnection = QueryConnection;
				}
			}
			return _columns;
		}
	}
}
