/*
 * Chart axis roles: one category axis and two value axes.
 */
namespace Pellalix.Engine.ReportDefinition.ReportEntities.Presenters
{
    public enum AxisType
    {
        CategoryAxis = 0,
        ValueAxis1 = 10,
        ValueAxis2 = 20
    }
}
