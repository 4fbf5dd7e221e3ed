namespace Pellalix.Common.Models;

/// <summary>
/// A single user input saved to the DWH: the report context it was given in, one input id and its
/// value. Saving it returns the execute-input GUID.
/// </summary>
public class Input
{
    public Guid ReportContainerId { get; set; }

    public Guid ReportId { get; set; }

    public string LoggedOnUserName { get; set; }

    public string OrgUniqueName { get; set; }

    public string InputID { get; set; }

    public string Value { get; set; }
}
