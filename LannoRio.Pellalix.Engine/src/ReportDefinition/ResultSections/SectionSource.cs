/*
 * Whether a result section is taken from rows or from columns.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

public enum SectionSource
{
    Row = 10,
    Column = 20,
}
