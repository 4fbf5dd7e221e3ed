namespace LannoRio.Pellalix.Engine.ReportDefinition.Common
{
    /// <summary>
    /// Compares the sizes of an overridable column definition, where null means "not overridden".
    /// Two unset sizes are equal, so the rules are those of LayoutSizeComparer.
    /// </summary>
    public class OverridableLayoutSizeComparer : LayoutSizeComparer
    {
    }
}
