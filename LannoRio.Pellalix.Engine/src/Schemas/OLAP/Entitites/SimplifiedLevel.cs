/*
 * Carries a level's identifying values and ordinal as plain properties, without tree state or lazy
 * loading.
 */
namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

public class SimplifiedLevel
{
	public string CatalogName { get; set; }

	public string CubeName { get; set; }

	public string UniqueName { get; set; }

	public string Caption { get; set; }

	public string Dimension { get; set; }

	public string Hierarchy { get; set; }

	public int Ordinal { get; set; }

	public string LevelType { get; set; }
}
