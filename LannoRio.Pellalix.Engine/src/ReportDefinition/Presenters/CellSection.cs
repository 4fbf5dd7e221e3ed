namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A section of result cells dragged onto a presenter; a border presenter accepts a list of
    /// them.
    /// </summary>
    public class CellSection
    {
    }
}
