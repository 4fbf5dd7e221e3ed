/*
 * Ways a result section can be identified; None is 1, so the default value 0 names no member.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    public enum SectionIdentificationMode
    {
        None = 1,
        Indexes = 10,
        Tuples = 20,
        Members = 30,
        Levels = 40,
        Column = 50,
        Row = 60,
        QueryMember = 70,
        Hierarchy = 80,
        PrefixColumn = 90,
        WildCards = 100
    }
}
