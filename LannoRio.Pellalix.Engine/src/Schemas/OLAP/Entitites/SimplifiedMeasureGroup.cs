/*
 * Plain holder for a measure group's cube, unique name, caption and description.
 */
namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

public class SimplifiedMeasureGroup
{
	public string CubeName { get; set; }

	public string Description { get; set; }

	public string UniqueName { get; set; }

	public string Caption { get; set; }
}
