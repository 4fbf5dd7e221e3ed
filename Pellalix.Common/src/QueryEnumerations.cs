/*
 * Holds query-related codes. OrderType and OrderTypeDax both give ASC 0 and DESC 2, so a cast
 * between them keeps those two values, while OrderTypeDax has no value for NONE, BASC or BDESC.
 */
namespace Pellalix.Common
{
    public enum OrderType { NONE = -1, ASC = 0, BASC = 1, DESC = 2, BDESC = 3 };
    public enum OrderTypeDax { ASC = 0, DESC = 2 };

    public enum QueryResultCacheType
    {
        None = 0,
        Private = 10,
        Public = 20,
    }

    public enum UsageType
    {
        None = -1,
        All = 0,
        Web = 1,
        Mobile = 2,
        Excel = 3,
        Pdf = 4,
        Email = 5,
        BestPracticesOnly = 6,
        OperationsOnly = 7,
        Viewer = 8,
        parent = 9
    }

    public enum ReportUsageAction
    {
        Unknown = 0,
        Execute = 10,
        InitialExecute = 20,
        Refresh = 30,
        DrillY = 40,
        Sort = 50,
        FilterDefaultMember = 60,
    }

    /// <summary>
    /// Every value except OK is negative, with the per-language errors -21 to -25 under
    /// GeneralError -20, so any status below zero means the query did not finish cleanly.
    /// </summary>
    public enum QueryStatus
    {
        Unknown = -1,
        OK = 0,
        Warning = -10,
        GeneralError = -20,
        MdxError = -21,
        ConnectionError = -22,
        SqlError = -23,
        KqlError = -24,
        DaxError = -25,
        QueryGenerateError = -30,
        QueryBuildError = -40,
        QuerySyntaxError = -50,
    }


    public enum ReportingElementType
    {
        None = 0,
        Layer = 10,
    }

    public enum SupportedPlatforms // (Currently set on the report, not the container)
    {
        PC = 10,
        SmallMobile = 20, // Phone in portrait, Tablet in Landscape
        LargeMobile = 30, // Tablet in Portrait
    }
}
