/*
 * Represents a cube level whose members are fetched from Provider on first expansion and cached.
 * The read is capped: the provider is asked for 201 members, the first 200 are kept, and a 201st
 * is replaced by a marker entry saying more rows exist. Setting Ordinal rebuilds the image key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

[System.Serializable]
public class Level : SchemaBaseElement
{
	private int _ordinal;

	private List<Member> _members;

	[System.Xml.Serialization.XmlElement(ElementName = "Ordinal")]
	public int Ordinal
	{
		get
		{
			return _ordinal;
		}
		set
		{
			_ordinal = value;
			CreateNewImageKey();
		}
	}

	[System.Xml.Serialization.XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public List<Member> Members
	{
		get
		{
			if (!IsExpanded)
			{
				// Placeholder child while collapsed; each read builds a new one.
				return [new Member()];
			}
			// A null Provider leaves the list null so a later read retries; once filled, the list
			// is not refreshed, even after collapsing and expanding again.
			if (_members == null && Provider != null)
			{
				_members = [];
				int num = 0;
				foreach (Member member in Provider.GetMembers(base.CubeName, base.Dimension, base.Hierarchy, base.UniqueName, Ordinal.ToString(), 201))
				{
					num++;
					// The marker copies cube, dimension and provider context from the 201st
					// member, then the loop stops. For example, 201 returned members give members
					// 1 to 200 plus the marker.
					if (num > 200)
					{
						Member item = new Member
						{
							Caption = "More than 200 rows...",
							CubeName = member.CubeName,
							DatabaseName = member.DatabaseName,
							DbProvider = member.DbProvider,
							Description = "Pellalix stopped loading members after 200 rows.",
							Dimension = member.Dimension,
							FrameworkProvider = member.FrameworkProvider,
							MemberType = member.MemberType,
							Provider = member.Provider,
							QueryConnection = QueryConnection
						};
						_members.Add(item);
						break;
					}
					member.QueryConnection = QueryConnection;
					_members.Add(member);
				}
			}
			return _members;
		}
	}

	public string LevelType { get; set; }

	private void CreateNewImageKey()
	{
		// Key is built from the ordinal, e.g. Ordinal 2 gives "Level2".
		base.ImageKey = "Level" + Ordinal.ToString();
	}
}
