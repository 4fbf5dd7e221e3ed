/*
 * Enums for report presentation choices: query selector kind, image sizing, statistics granularity
 * and font family. Each has a member at 0, so a default value lands on Index, None, Total or
 * Roboto.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Common;

public enum QuerySelectorType
{
    Index=0,
    Tuple=10
}

public enum ImageSizing
{
    None=0,
    Uniform=10,
    UniformToFill=20,
    Fill=30
}

public enum StatsGranularity
{
    Total = 0,
    Daily = 10
}

public enum FontFamily
{
    Roboto=0,
    RobotoLight=10,
    RobotoMedium=12,
    RobotoCondensed=14,
    ArchitectsDaughter=20,
    CaviarDreams=30,
    Journal=40,
    Lane=50,
    OstrichSans=60,
    Verdana=70,
    Arial=80,
    TimesNewRoman=90,
    BrandonGrotesque=100,
    OpenSans=110,
    Oswald=120,
}
