using System.ComponentModel;

namespace Pellalix.Common
{
    /// <summary>
    /// Enum for defining Authentication mode.
    /// </summary>
    public enum AuthenticationTypes
    {
        /// <summary>
        /// Explicit values: a stored or transmitted number keeps its meaning only while these
        /// numbers stay unchanged.
        /// </summary>
        WindowsAuthentication = 10,
        SQLServerAuthentication = 20,
        AccessToken = 30
    }

    public enum FilterType
    {
        /// <summary>
        /// The standard human readable filter
        /// </summary>
        Standard = 10,

        /// <summary>
        /// This is a filter based on context for when position button clicking
        /// </summary>
        Context = 20,

        /// <summary>
        /// System filters are filters defined for instance to ensure easy datepart filter
        /// </summary>
        System = 30,

        /// <summary>
        /// This is for customer to query cube direct without any checks
        /// like MDX
        /// </summary>
        Custom = 40,

        Undefined = 0,
        AutoSelect = 60,
        ColumnFilter = 70
    }

    public enum FilterAssociationType
    {
        /// <summary>
        /// Value is the membervalue of the member
        /// </summary>
        MemberValue = 10,

        /// <summary>
        /// Value is based on a key
        /// </summary>
        KeyBased = 20,

        /// <summary>
        /// Value is based on the baseDimensionLevel (unique name)
        /// </summary>
        BaseDimensionLevel = 30,

        /// <summary>
        /// Value is based on the uniqueName of the member
        /// </summary>
        UniqueName = 40,

        AND = 50
    }

    /// <summary>
    /// All is 90, a separate value and not a combination of flags, so members must not be combined
    /// with bitwise OR.
    /// </summary>
    public enum CellProperties
    {
        Default = 0,
        OrdinalOnly = 10,
        ValueOnly = 20,
        ColorFormatting = 30,
        All = 90
    }

    /// <summary>
    /// Date levels for BDML application.
    /// </summary>
    public enum DateLevel
    {
        /// <summary>
        /// Related levels share a decade, such as Day and Days, or Year and YearYWD. NoDate is 999
        /// so that it stays apart from every real level.
        /// </summary>
        Unknown = 0,
        Day = 10,
        Days = 15,
        WeekDay = 20,
        Week = 30,
        Weekdays = 35,
        Month = 40,
        Quarter = 50,
        QuarterToDate = 55,
        HalfYear = 60,
        Year = 70,
        YearYWD = 71,
        WeekToDate = 100,
        MonthToDate = 110,
        YearToDate = 120,
        Last12Months = 130,
        DateRange = 200,
        Last30Days = 210,
        LastXDays = 220,
        NoDate = 999
    }

    /// <summary>
    /// Standard date formats.
    /// </summary>
    public enum DateFormat
    {
        NoDefault = 0,
        YMD = 10,
        YWD = 20,
        YM = 30,
        YBQM = 40,
        NotApplicable = -1,
        DD_MM_YYYY = 50,
        YYYY_MM_DD = 60
    }

    /// <summary>
    /// The values 1 and 256 are fixed numbers, so keep them as they are wherever this is stored or
    /// compared.
    /// </summary>
    public enum ActionType
    {
        URL = 1,
        Drillthrough = 256,
        Action = 0
    }

    /// <summary>
    /// Grouping behavior for actions.
    /// </summary>
    public enum GroupingBehavior
    {
        /// <summary>
        /// Starts at 1, so a default zero value is not a defined member.
        /// </summary>
        Group = 1,
        NoGroup = 2,
        Automatic = 3,
        AutomaticIfPossible = 4,
    }

    public enum FontWeight
    {
        Normal = 10,
        Bold = 20,
        SemiBold = 30,
        /// <summary>
        /// A thin font
        /// </summary>
        Thin = 40
    }

    /// <summary>
    /// Font style
    /// </summary>
    public enum FontStyle
    {
        Normal = 10,
        Italic = 20
    }

    /// <summary>
    /// Filter comparer
    /// </summary>
    public enum ComparerType
    {
        /// <summary>
        /// Greater, ref Greater than.
        /// </summary>
        [Description("Greater")]
        Greater = 0,

        /// <summary>
        /// Greater or equal, ref Greater than or equal.
        /// </summary>
        [Description("Greater or equal")]
        GreaterOrEqual = 10,

        /// <summary>
        /// Equal, ref Equal.
        /// </summary>
        [Description("Equal")]
        Equal = 20,

        /// <summary>
        /// Not equal, ref Not equal.
        /// </summary>
        [Description("Not equal")]
        NotEqual = 30,

        /// <summary>
        /// Smaller.
        /// </summary>
        [Description("Smaller")]
        Smaller = 40,

        /// <summary>
        /// Smaller or equal.
        /// </summary>
        [Description("Smaller or equal")]
        SmallerOrEqual = 50,

        /// <summary>
        /// Not empty
        /// </summary>
        [Description("Not empty")]
        NotEmpty = 60
    }

    public enum DeliveryFormats
    {
        HTML = 10,
        URL = 20
    }

    /// <summary>
    /// There is no member with value 20.
    /// </summary>
    public enum CompareFrameworkFilter
    {
        All = 10,
        New = 30,
        Missing = 40,
        Newest = 50,
        Oldest = 60,
        NewestOnDB1 = 70,
        NewestOnDB2 = 80,
        MissingOnDB1 = 90,
        MissingOnDB2 = 100
    }

    /// <summary>
    /// Numbered from 700, so these numbers must stay distinct from other message numbers.
    /// </summary>
    public enum CommonMessageTypes
    {
        UserAuthenticatedMessage = 700,
        UserLoggedOutMessage = 701
    }

}
