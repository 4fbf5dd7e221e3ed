/*
 * Plain holder for a set's expression, caption, folder name and dimensions string, together with
 * its catalog and cube.
 */
namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

public class SimplifiedSet
{
	public string CatalogName { get; set; }

	public string CubeName { get; set; }

	public string Expression { get; set; }

	public string UniqueName { get; set; }

	public string Caption { get; set; }

	public string DisplayFolderName { get; set; }

	public string Dimensions { get; set; }
}
