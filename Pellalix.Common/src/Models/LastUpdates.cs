/*
 * Both lists start empty rather than null, so callers can add to them without allocating.
 */
namespace Pellalix.Common.Models;

public class LastUpdates
{
    public List<LastUpdated> ReportContainers { get; set; } = new List<LastUpdated>();

    public List<LastUpdated> Filters { get; set; } = new List<LastUpdated>();
}
