/*
 * Enums for report container display: filter container mode, filter flyout pinning, layout and tab
 * strip style. All but TabStripModeType have a 0 member that a default value takes.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers;

public enum FilterContainerMode
{
    Default = 0,
    Disabled=10,
    Collapsed=20,
    Expanded = 30
}
public enum FilterFlyoutPinMode
{
    Undetermined=0,
    Default = 10,
    None=20,
    OnlyMenu=30,
    All = 40,
    Disabled=50
}
public enum LayoutMode
{
    Default=0,
    FixedGrid=10,
    ElasticGrid=15,
    Tiles=20,
    JoinedTiles=30,
    StackedTiles=40,
    CardView=50
}

public enum TabStripModeType
{
    Standout=10,
    ReportBackground=20,
    ReportContainerBackground=30
}
