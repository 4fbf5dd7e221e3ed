namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

/// <summary>
/// What a report structure node lists: layout rows or layout columns.
/// </summary>
public enum ItemTypes
{
    Rows = 10,
    Columns = 20
}
