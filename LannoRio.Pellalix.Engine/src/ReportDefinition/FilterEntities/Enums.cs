/*
 * Enums for filters: how a filter is shown, how a custom filter compares values, and which kind of
 * impersonation expression applies. None has a 0 member, so a default value is unnamed.
 */
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;


public enum FilterVisualization
{
    Textbox = 10,
    Checkbox = 20,
    Switch = 25,
    Radiobutton = 30,
    Combobox = 40,
    Range = 50
}

public enum CustomFilterEqualityComparer
{
    // Comparisons based on one value
    Smaller=10,
    SmallerOrEqual=20,
    Equal=30,
    LargerOrEqual=40,
    Larger=50,

    // Comparisons based on two values
    BetweenExcludingLimits=60,
    BetweenIncludingLimits=70
}


public enum ImpersonationExpressionType
{
    TemplateExpression = 10,
    FilterExpression = 20
}
