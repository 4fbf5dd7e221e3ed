/*
 * Property bag that pairs a DateOnly with a date-type id, name and description, a country id and a
 * normally-closed flag.
 */
namespace Pellalix.Common.Models;

public class TimeDate
{
    public int TimeDateTypeId { get; set; }

    public string TimeDateTypeName { get; set; }

    public string TimeDateTypeDescription { get; set; }

    public string CountryId { get; set; }

    public DateOnly Date { get; set; }

    public bool NormallyClosed { get; set; }
}
