/*
 * Value type that bundles report ids, user and organisation names, date-picker settings and a list
 * of inputs.
 */
namespace Pellalix.Common.Models;

public struct InputWithMultipleInputs
{
    public Guid ReportContainerId { get; set; }

    public Guid ReportId { get; set; }

    public string LoggedOnUserName { get; set; }

    public string LoggedOnFriendlyName { get; set; }

    public string OrgUniqueName { get; set; }

    public string OrgDisplayName { get; set; }

    public string DatePickerPeriodType { get; set; }
    public string DatePickerStart { get; set; }
    public string DatePickerEnd { get; set; }

    public string DatePickerStartSql { get; set; }
    public string DatePickerEndSql { get; set; }

    /// <summary>
    /// Copying the struct copies only this list reference, so all copies share one list.
    /// default(InputWithMultipleInputs) leaves this list and every string null.
    /// </summary>
    public List<InputData> InputDatas { get; set; }

}
