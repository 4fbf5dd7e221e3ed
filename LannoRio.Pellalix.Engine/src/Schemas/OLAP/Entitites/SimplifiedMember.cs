/*
 * Flat copy of a member's identity, level position and ChildCount, with no child loading or
 * placeholder logic.
 */
namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

public class SimplifiedMember
{
	public string CatalogName { get; set; }

	public string CubeName { get; set; }

	public string UniqueName { get; set; }

	public string Caption { get; set; }

	public int ChildCount { get; set; }

	public string Dimension { get; set; }

	public string Hierarchy { get; set; }

	public string ParentUniqueName { get; set; }

	public string LevelName { get; set; }

	public int LevelNumber { get; set; }

	public int MemberType { get; set; }
}
