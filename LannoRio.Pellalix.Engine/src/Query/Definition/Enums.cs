/*
 * Enums describing query definitions: axis, structure areas for OLAP-style, database, DAX and
 * Application Insights queries, periodic member kinds, element sources, top or bottom and sort
 * direction. The area enums number independently: CustomFilters is 50 in three of them but 80 in
 * QueryStructureArea, so casting one area enum to another by integer does not keep the name.
 */
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.Definition;

public enum ValidAxisType
{
    Columns = 10,
    Rows = 20
}

public enum AppInsightsQueryStructureArea
{
    Parameters = 10,
    CustomFilters = 50
}

public enum DatabaseQueryStructureArea
{
    Parameters = 10,
    Where = 20,
    OrderBy = 30,
    GroupBy = 40,
    CustomFilters = 50
}

public enum DaxQueryStructureArea
{
    Parameters=10,
    CustomFilters=50,
    Filters=70,
    Variables=100,
    Columns=110,
    Rows=120,
    Values=130,
    Measures=140,
    Tables=150
}

public enum PeriodicMemberType
{
    CurrentPeriod = 10,
    PreviousPeriod = 20,
    YearToDate = 30,
    YearToDateLY = 40,
    PeriodToDate = 50,
    PeriodToDateLY = 60,
    FirstDateInRange = 70,
    LastDateInRange = 80,
    FirstDateInRangeLY = 90,
    LastDateInRangeLY = 100
}

public enum QueryStructureArea
{
    CalculatedMembers = 10,
    Measures = 20,
    Columns = 30,
    Rows = 40,
    Filters = 50,
    Parameters = 60,
    DesigntimeFilters = 70,
    CustomFilters = 80
}

public enum ElementSourceType
{
    CalculatedMember = 0,
    CalculatedMemberDefinition = 5,
    Cube = 10,
    Dimension = 20,
    Hierarchy = 30,
    Level = 40,
    Member = 50,
    Measure = 60,
    Set=70,
    Parameter=80,
    ParameterDefinition=85,
    KPIMember = 90,
    CustomFilter = 100,
    DatePicker = 110,
    Olap = 120,
    DAXQuery = 130,
    APPINSIGHTSPROPERTY = 140,
    /// <summary>
    /// None is 999, not 0, so a default ElementSourceType reads as CalculatedMember.
    /// </summary>
    None = 999
}
public enum DatabaseElementSourceType
{
    Table = 0,
    View = 10,
}
public enum TopOrBottom
{
    Unset = 0,
    Top = 10,
    Bottom = 20
};

/// <summary>
/// No member is 0, so a default OrderByDirection is neither ASC, DESC nor None.
/// </summary>
public enum OrderByDirection
{ ASC = 10, DESC = 20, None=30 }; 
