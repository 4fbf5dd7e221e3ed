/*
 * What a result slice covers: cells, row members or column members.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

public enum SliceType
{
    Cells = 10,
    RowMembers = 20,
    ColumnMembers = 30
}
