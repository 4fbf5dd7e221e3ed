/*
 * Flat holder for a measure's identity, expression, visibility, folder and group. Ordinal defaults
 * to 0 here, unlike Measure, which starts at -1.
 */
namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

public class SimplifiedMeasure
{
	public string CatalogName { get; set; }

	public string CubeName { get; set; }


	public string Name { get; set; }

	public string UniqueName { get; set; }

	public string Caption { get; set; }

	public bool IsCalculated { get; set; }

	public string Expression { get; set; }

	public bool IsVisible { get; set; }

	public string Dimension { get; set; }

	public string Hierarchy { get; set; }

	public string MeasureDisplayFolder { get; set; }


	public string MeasureGroupName { get; set; }

	public int Ordinal { get; set; }
}
