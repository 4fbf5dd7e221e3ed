/*
 * Represents a measure display folder in the tree. It holds its child folders or measures in
 * Members, a list that is created empty on first read and is never null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

[System.Serializable]
public class MeasureDisplayFolder : SchemaBaseElement
{
	/// <summary>
	/// Shared by every instance; only the two-argument constructor takes an ID from it.
	/// </summary>
	private static int Counter = 0;

	public bool IsOpen = false;

	//child display folder of measure display folder or the current member of a display folder
	private List<SchemaBaseElement> _members;

	public string ParentDisplayFolderPath = string.Empty;

	public string Path = string.Empty;


	[System.Xml.Serialization.XmlArray(ElementName = "Members")]
	public List<SchemaBaseElement> Members
	{
		get
		{
			if (_members == null)
			{
				_members = [];
			}
			return _members;
		}
	}

	public MeasureDisplayFolder()
	{
		ImageKey = "FolderYellow";
	}

	public MeasureDisplayFolder(string Name, string Path)
		: this()
	{
		this.Name = Name;
		this.Path = Path;
		// The parent path is everything before the last backslash: "Sales\Margins" gives "Sales",
		// and "Sales" alone gives an empty string because LastIndexOf returns -1.
		ParentDisplayFolderPath = Path.Substring(0, Math.Max(0, Path.LastIndexOf("\\")));
		ID = Counter++;
	}
}
