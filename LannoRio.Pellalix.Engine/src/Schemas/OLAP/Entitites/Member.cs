/*
 * Represents a cube member that can expand into its child members. Collapsed, it yields an empty
 * list or one placeholder depending on ChildCount. Expanded, it asks Provider once for children
 * under its level and unique name, keeps at most 200, and adds a marker entry when a 201st
 * arrives. The loaded list is cached.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

[System.Serializable]
public class Member : SchemaBaseElement
{
	private static int Counter = 0;

	private List<Member> _members;


	public string ParentUniqueName { get; set; }

	public string LevelName { get; set; }

	public int LevelNumber { get; set; }

	public int MemberType { get; set; }

	public int ChildCount { get; set; }

	[System.Xml.Serialization.XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	public List<Member> Members
	{
		get
		{
			if (!IsExpanded)
			{
				List<Member> list = [];
				//If children count is 0, we don't create a caption to display (+) to the left of a member without children
				if (ChildCount > 0)
				{
					list.Add(new Member());
				}
				return list;
			}
			// A null Provider returns null, and a later read retries.
			if (_members == null && Provider != null)
			{
				_members = [];
				int num = 0;
				foreach (Member member in Provider.GetMemberMembers(base.CubeName, base.Dimension, base.Hierarchy, LevelName, LevelNumber.ToString(), base.UniqueName, 201))
				{
					num++;
					// Same 200-row cap as on Level: the marker copies context from the 201st child
					// and ends the loop.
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

	public Member() : base()
	{
		// Every construction, including each collapsed placeholder, takes the next ID from the
		// counter shared by all members.
		ID = Counter++;
		ImageKey = "Member";
	}
}
