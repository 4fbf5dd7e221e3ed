/*
 * Describes a relational column as a schema element that also carries hierarchy settings: display
 * folder, default and all members, and whether it can be aggregated. Setting HierarchyOrigin picks
 * the column's image key, and setting UniqueName also sets the base Hierarchy, so both hold the
 * same value after that assignment.
 */
using System.Xml.Serialization;
using Pellalix.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using LannoRio.Pellalix.Engine.Schemas.Database.Entities;

namespace LannoRio.Pellalix.Engine.Schemas.Database.Entitites;

public class Column : SchemaBaseElement
{
	private int _hierarchyOrigin;

	public bool Checked = false;

	public GroupingBehavior GroupingBehavior = GroupingBehavior.Automatic;

	[XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public int HierarchyOrigin
	{
		get
		{
			return _hierarchyOrigin;
		}
		set
		{
			// Every assignment recomputes ImageKey, even when the value is unchanged.
			_hierarchyOrigin = value;
			CreateNewImageKey();
		}
	}

	[XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public bool IsUserHierarchy
	{
		get
		{
			if ((HierarchyOrigin & GlobalConstants.HierarchyOriginType.UserDefined) == 1)
			{
				return true;
			}
			return false;
		}
	}

	[XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public bool IsAttributeHierarchy
	{
		get
		{
			if ((HierarchyOrigin & GlobalConstants.HierarchyOriginType.Attribute) == 2)
			{
				return true;
			}
			return false;
		}
	}

	[XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public bool IsParentChildAttribute
	{
		get
		{
			if ((HierarchyOrigin & GlobalConstants.HierarchyOriginType.ParentChildAttribute) == 3)
			{
				return true;
			}
			return false;
		}
	}

	public string DisplayFolderName { get; set; }

	public bool IsAggregatable { get; set; }

	public string DefaultMember { get; set; }

	public string AllMember { get; set; }

	[XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public bool AllMemberIsDefaultMember
	{
		get
		{
			// Also true when both are null.
			return DefaultMember == AllMember;
		}
	}

	/// <summary>
	/// This property hides the base UniqueName rather than overriding it, so assignments made
	/// through a SchemaBaseElement reference skip this setter and leave Hierarchy unchanged.
	/// </summary>
	public string UniqueName
	{
		get
		{
			return base.UniqueName;
		}
		set
		{
			base.Hierarchy = value;
			base.UniqueName = value;
		}
	}

	public Column()
	{
		// Columns count as aggregatable unless set otherwise.
		IsAggregatable = true;
	}

	/// <summary>
	/// Maps origin values to keys: 1 gives Hierarchy, 2 and 6 give AttributeHierarchy, 3 gives
	/// HierarchyMultiple, and any other value, including 0, gives Hierarchy.
	/// </summary>
	private void CreateNewImageKey()
	{
		if (HierarchyOrigin == 1)
		{
			base.ImageKey = "Hierarchy";
			return;
		}
		if (HierarchyOrigin == 2)
		{
			base.ImageKey = "AttributeHierarchy";
			return;
		}
		if (HierarchyOrigin == 3)
		{
			base.ImageKey = "HierarchyMultiple";
			return;
		}
		if (HierarchyOrigin == 6)
		{
			base.ImageKey = "AttributeHierarchy";
			return;
		}
		//Fall back
		base.ImageKey = "Hierarchy";
	}
}
