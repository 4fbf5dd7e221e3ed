/*
 * Icons a toolbar item can show; 0 names no member.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

public enum ToolbarIcon
{
    Chart = 10,
    Question = 20,
    RightArrow = 30,
}
