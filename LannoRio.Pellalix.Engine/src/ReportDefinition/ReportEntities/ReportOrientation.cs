/*
 * Report page orientation; the default value 0 names no member.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

public enum ReportOrientation
{
    Portrait =  10,
    Landscape = 20
}
