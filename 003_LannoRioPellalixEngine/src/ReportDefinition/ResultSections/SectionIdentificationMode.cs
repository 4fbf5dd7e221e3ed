namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    /// <summary>
    /// None is 1 rather than 0, so a default zero value matches no member.
    /// </summary>
    public enum SectionIdentificationMode
    {
        None = 1,
        Indexes = 10,
        Tuples = 20,
        Members = 30,
        Levels = 40
    }
}
