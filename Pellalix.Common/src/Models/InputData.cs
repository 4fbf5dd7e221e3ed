namespace Pellalix.Common.Models;

/// <summary>
/// One entry of an InputWithMultipleInputs submission: one input id with its value.
/// </summary>
public class InputData
{
    public string InputID { get; set; }

    public string Value { get; set; }
}
