/*
 * Ascending or descending order for query results, valued 10 and 20.
 */
namespace LannoRio.Pellalix.Engine.Result
{
    public enum QueryResultSortOrder
    {
        ASC = 10, DESC =20
    }
}
