using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Engine.Query.State.Dax;

public enum DefinitionObjectType
{
    Column,
    Row,
    Value,
    Variable,
    Filter,
    Measure,
    Kpi,
    Hierarchy,
    Level,
    Folder,
}

/// <summary>
/// The names list which of rows, values and columns a DAX query has; the comments group them by how
/// predictable the resulting column set is.
/// </summary>
public enum InternalDaxQueryType
{
    // Row space
    NoRows_NoValues_NoColumns = 10,
    Rows_NoValues_NoColumns = 20,
    // Predictable column space
    NoRows_Values_NoColumns = 30,
    NoRows_NoValues_Columns = 40,
    Rows_Values_NoColumns = 50,
    // Unpredictable column space
    Rows_Values_Columns = 60,
    Rows_NoValues_Columns = 70,
}

public enum OriginType
{
    Column=10,
    Measure=20,
    Kpi=30,
    Variable=40,
    ///<summary>
    ///Used when formula references columns that are mathematical or logical operations on measures
    ///</summary>
    QueryMeasure=50,
}


public enum RollupLocation
{
    Rows=10,
    Columns=20
}

public enum TopNFilterType
{
    TOP = 10,
    BOTTOM = 20
}
