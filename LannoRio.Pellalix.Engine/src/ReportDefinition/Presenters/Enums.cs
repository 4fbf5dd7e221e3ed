/*
 * Declares the enums that presenters and their charts, maps, grids and tiles use for their
 * settings. Most values step by ten, leaving room for new members between existing ones. Where no
 * member is 0, an unassigned field holds a number with no name. Some enums put a member below 0 so
 * that the default 0 lands on a middle choice, and Description and Usage attributes attach text
 * and client lists to members.
 */
using System.ComponentModel;
using Pellalix.Common;
using UsageType = Pellalix.Common.UsageType;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

/// <summary>
/// PopUp is 0, so an unset mode reads as PopUp; PopupRowsAndColumns sits at 5, between the tens.
/// </summary>
public enum AlternativeAxesMode
{
    PopUp = 0,
    PopupRowsAndColumns = 5,
    HorizontalButtonRow = 10,
    HorizontalAndVerticalButtonRow = 20,
    ForceEnable = 30,
}

/// <summary>
/// No member is 0, so an unassigned field is neither Y1 nor Y2 until it is set.
/// </summary>
public enum AxisYType
{
    Y1 = 10,
    Y2 = 20
}

public enum BPControl
{
    DashboardList = 10,
    Custom = 99
}

public enum ChartLineType
{
    Solid = 0,
    Dash = 10,
    DashDot = 20,
    Dot = 30,
    LongDash = 40,
    LongDashDot = 50,
    LongDashDotDot = 60
}

/// <summary>
/// Uses the same numbers as TileFlowOrientation and LegendOrientation, so 10 means horizontal and
/// 20 vertical in all three.
/// </summary>
public enum FilterOrientation
{
    Horizontal = 10,
    Vertical = 20
}
public enum LabelBulletPositionType
{
    After = 0,
    Before = 10,
    Middle=20,
    Auto = 30
}
/// <summary>
/// The infobox and tooltip templates share names and numbers, from Standard at 10 to Custom at 40.
/// </summary>
public enum ImageSliderInfoboxTemplate
{
    Standard = 10,
    Small = 20,
    Large = 30,
    Custom = 40,
}
public enum ImageSliderTooltipTemplate
{
    Standard = 10,
    Small = 20,
    Large = 30,
    Custom = 40,
}
public enum ImageSliderTransitionEffect
{
    None = 0,
    Fade = 10,
    Slide = 20
}
public enum ImageSize
{
    Thumbnail=0,
    Small=10,
    Medium=20,
    Large=30
}
/// <summary>
/// Numbered one apart from 0 to 7, unlike most enums here, so no value is free between members; a
/// new type takes 8.
/// </summary>
public enum InputDatatype
{
    Int=0,
    Double=1,
    Percent=2,
    String=3,
    Options=4,
    MaskedInput=5,
    Date=6,
    Boolean=7,
}
public enum InputType
{
    TARGET=0,
    COMMENT=1,
}
public enum LabelBulletType
{
    None = 0,
    ValueOnly = 10,
    ValueAndCategory = 20
}

/// <summary>
/// Larger sizes have lower numbers and Medium is 0, so ordering by value runs from largest to
/// smallest, and an unset field reads as Medium.
/// </summary>
public enum LegendMarkerSizeType
{
    XLarge = -20,
    Large = -10,
    Medium = 0,
    Normal = 10,
    Small = 20,
    XSmall = 30
}

public enum LegendPosition
{
    Left = 10,
    Right = 20,
    Top = 30,
    Bottom = 40
}

/// <summary>
/// No member is 0, so a field never assigned holds none of the four ways of handling a missing
/// value.
/// </summary>
public enum MissingValuesHandling
{
    Gap = 10,
    Interpolate = 20,
    Zero = 30,
    ValueRefToAxis = 40
}
/// <summary>
/// Each Description repeats its member's name; the numbers skip from 20 to 50.
/// </summary>
public enum OperationsComponentType
{
    [Description("SurveyPresenter")]
    SurveyPresenter=0,
    [Description("PictureApproval")]
    PictureApproval=10,
    [Description("FollowUps")]
    FollowUps=20,
    [Description("NavigateToOperations")]
    NavigateToOperations=50,
    [Description("TemplateList")]
    TemplateList=60,
}
public enum PieLabelStyleType
{
    /// <summary>
    /// None is -10, so the default value 0 means Standard, not None.
    /// </summary>
    None = -10,
    Standard = 0,
    Tight = 10,
    Inside = 20,
    Curved = 30,
    Smart = 40,
    Normal = 50
}

public enum PointBulletShapeType
{
    None=0,
    Circle=10,
    Square=20,
    Triangle=30,
    Void=40
}


/// <summary>
/// Same names and numbers as LegendMarkerSizeType, so Medium is the default here too and a number
/// names the same size in both.
/// </summary>
public enum PointBulletSizeType
{
    XLarge = -20,
    Large = -10,
    Medium = 0,
    Normal = 10,
    Small = 20,
    XSmall = 30
}

/// <summary>
/// Related elements share a band of numbers: names and descriptions from 10 to 70, axes at 130 and
/// 131, auto-refresh at 350 and 360, and segments at 550 and 551. None is 0, so an unset element
/// reads as None.
/// </summary>
public enum ReportPropertyElement
{
    None                        =   0,
    Default                     =   1,

    StaticText                  =   5,

    Caption                     =   10,
    FavoriteName                =   12,
    FavoriteDescription         =   13,
    ReportFavoriteName          =   14,
    ReportFavoriteDescription   =   15,
    Description                 =   20,
    Folder                      =   30,
    Query                       =   40,
    LastUpdated                 =   50,
    LastDataUpdate              =   60,
    LastSchemaUpdate            =   70,

    SelectedFilter              =   100,

    SelectedAxisX               =   130,
    SelectedAxisY               =   131,

    DatePicker                  =   200,

    LastSelectedMenuCaption     =   210,

    ExecutionOwner              =   300,
    ExecutionDate               =   310,

    AutoRefreshCountdown        =   350,
    AutoRefreshCountdownReportContainer =   360,

    MdxSqlQuery                 =   400,

    ClickedRowValue             =   450,

    Clock                       =   500,

    SelectedSegmentName         =   550,
    SelectedSegmentDescription  =   551,

    ActiveContextFilters         =  600,

    SystemMessage               =   700
}

/// <summary>
/// SystemPalette is 0 and so is the default; the named palettes step by ten from 10 to 130, and
/// Custom sits apart at 999.
/// </summary>
public enum PellalixChartPalette
{
    SystemPalette=0,

    Default = 10,
    Apex = 20,
    Aspect = 30,
    Civic = 40,
    Concourse = 50,
    Metro = 60,
    Origin = 70,
    Paper = 80,
    Technic = 90,
    Urban = 100,
    Office = 110,
    
    GrayScale =120,
    Flow = 130,

    Custom=999

}
/// <summary>
/// Lowercase names, so ToString gives text such as "circle"; values run one apart from 0 to 4.
/// </summary>
public enum PellalixChartSeriesMarkerType
{
    none = 0,
    circle = 1,
    square = 2,
    triangle = 3,
    cross = 4
}
public enum PellalixChartSeriesType
{
    Column = 0,
    Row = 1
}
/// <summary>
/// Each chart family has a base value in tens and its variants sit just above it, so rounding a
/// value down to tens gives the family: 36, LineSymbolsStacked, rounds to 30, Line, and 111 rounds
/// to 110, Waterfall.
/// </summary>
public enum PellalixChartType
{
    Default = 0,

    Column = 10,
    ColumnStacked = 11,
    ColumnStacked100pc = 12,

    Bar = 20,
    BarStacked = 21,
    BarStacked100pc = 22,

    Line = 30,
    LineSmoothed = 31,
    LineStacked = 32,
    LineStacked100pc = 33,
    LineSymbols = 34,
    LineSymbolsSmoothed = 35,
    LineSymbolsStacked = 36,
    LineSymbolsStacked100pc = 37,

    Pie = 40,
    PieExploded = 41,
    PieDoughnut = 42,
    PieExplodedDoughnut = 43,

    Area = 50,
    AreaStacked = 51,
    AreaStacked100pc = 52,
    AreaSmoothed = 53,

    Step = 60,
    StepArea = 61,
    StepSymbols = 62,

    Funnel = 70,

    RangeColumn = 80,
    RangeBar=81,


    Bubble = 90,

    Scatter = 100,
    ScatterLine = 101,

    Waterfall = 110,
    HorizontalWaterfall = 111
}

public enum PellalixGridLinesVisibility
{
    None = 0,
    Horizontal = 10,
    Vertical = 20,
    All = 30
}
/// <summary>
/// None is 99 and no member is 0, so an unset mode is not None.
/// </summary>
public enum PellalixGridSelectionMode
{
    Cell = 10,
    Row = 20,
    Extended = 30,

    None = 99
}
public enum TileCarouselMode
{
    None=0,
    Ticker=10,
    Slider=20,
    ContinualSlider=30
}
public enum TileFlowOrientation
{
    Horizontal = 10,
    Vertical = 20
}
public enum PinnedMode
{
    None = 0,
    Left = 10,
    Right = 20
}
public enum TooltipType
{
    None=0,
    ValueOnly=10,
    ValueAndCategory=20,
    ExtendedSummary=30
}

public enum LegendOrientation
{
    Horizontal = 10,
    Vertical = 20
}
/// <summary>
/// No member is 0, so a BasePresenter whose PresenterType is never assigned holds 0, which names no
/// presenter type. Values mostly step by ten, with Video at 25 and later types in the hundreds from
/// EntityView at 200.
/// </summary>
public enum PresenterType
{
    Chart=10,
    Image=20,
    Video=25,
    SimpleValue=40,
    Status = 50,
    Table = 60,
    Text = 70,
    Trend = 80,
    Border = 90,
    Html=100,
    Tile=110,

	EntityView=200,
	BestPractice = 300,     // Used by plugin
	TemplatePresenter=310,  // Used by plugin
    Funnel=320,
    Gauge=330,

    SelectedFilter=340,
    Tasks=350,
    Plugin=360,
    PieDonut=370,
    ImageSlider=380,
    
    Input=390,

    AmChart = 400,


    Map=500,
    Operations=510,
    Generic=520,
    RadialProgress=540,
    LinearProgress=550,
    Sparkline=560,
    Favorite=570,
}
/// <summary>
/// Left to Bottom use the same numbers as LegendPosition; this enum adds None at 0, which is the
/// default.
/// </summary>
public enum LegendType
{
    None = 0,
    Left = 10,
    Right = 20,
    Top = 30,
    Bottom = 40
}
public enum HighlightType
{
    None=0,
    TableClick=10,
    TableHover=20
}

/// <summary>
/// No member is 0, so an unset icon type is neither Dark nor Light.
/// </summary>
public enum TableIconsType
{
    Dark=10,
    Light=20
}

public enum ColumnDisplayType
{
    /// <summary>
    /// Unset is -10, so a column left at the enum's default value 0 means Default, not Unset.
    /// </summary>
    [Description("")][Usage(UsageType.All)] Unset=-10,
    [Usage(UsageType.All)]Default=0,
    [Usage(UsageType.All)]Text=10,
    [Usage(UsageType.All)]StatusSimple=20,
    [Usage(UsageType.All)]TrendSimple=30,

    [Usage(UsageType.All)]ValueBar=50,

    [Usage(UsageType.All)]DynamicImage=60,

    /// <summary>
    /// The Usage attributes list the clients where each display type applies; types with All are
    /// available on every client.
    /// </summary>
    [Usage(UsageType.Web, UsageType.Mobile)]FontAwesomeImage=62,

    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]TransactionalImage=65,
    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]OperationalImage=68,
    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]OperationalImageByPictureId=69,
    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]BPActivityIndicated=70,
    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]BPCommentIndicated=71,
    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]CheckBox=80,
    [Usage(UsageType.Web, UsageType.Mobile, UsageType.BestPracticesOnly, UsageType.OperationsOnly)]TextBox=90,
    [Usage(UsageType.All)]IconSet=100,
    [Usage(UsageType.All)]HistogramSlider=110
}
public enum ColumnSeperator
{
    /// <summary>
    /// Unset is -10, so the default value 0 maps to None.
    /// </summary>
    [Description("")] Unset = -10,
    None = 0,
    Before = 10,
    After = 20,
    BeforeAndAfter = 30
}

/// <summary>
/// NotSet is 0, so a selector never assigned reads as NotSet.
/// </summary>
public enum EntitySelectorType
{
    NotSet = 0,
    Constant = 10,
    Filter = 20,
    TableSelection = 30,
    QueryResult=40
}

public enum MapIconTypes
{
    FontAwesome=0,
    Database=10
}
/// <summary>
/// No member is 0; MapPresenterInitialPreset gives Provider an initial value of OpenStreetMaps so
/// that a new preset names a provider.
/// </summary>
public enum MapPresenterMapProviders
{
    OpenStreetMaps = 10,
    GoogleMaps = 20,
    BingMaps = 30
}
/// <summary>
/// Default is 0, and NoMap sits apart at 99.
/// </summary>
public enum MapStyles
{
    Default=0,
    Light=10,
    NoMap=99
}

public enum MapPresenterMarkerSizes
{
    /// <summary>
    /// The Description holds the marker size as text, matching the numeric value of each member.
    /// </summary>
    [Description("10")] Ten =10,
    [Description("20")] Twenty = 20,
    [Description("30")] Thirty = 30,

    [Description("40")] Fourty = 40,
    [Description("50")] Fifty = 50,

}
public enum MapPresenterMarkerShapes
{
    Circle = 10,
    Square = 20,
    Triangle=30,
    MapMarker=40,
    ImageIcon=50,
    FontAwesomeIcon=60
}

public enum PellalixPointLabelType
{
    None=0,
    Simple=10,
    Extended=20
}

/// <summary>
/// No member is 0, so an unset plugin type names none of the three.
/// </summary>
public enum PluginPresenterType
{
    MobileDevicesAdmin=10,
    SmsServiceQueue=20,
    SmsServiceAddMessage=30
}

public enum SelectedFilterVisualizationType
{
    Original=0,
    HorizontalStacked=10,
    VerticalStacked=20,
    DropDown=30,
    Switch=40

}

/// <summary>
/// These values match the Description strings on PellalixAmChartType, which name the overall chart
/// each chart type belongs to.
/// </summary>
public enum PellalixOverallAmChartType
{
    XYChart=0,
    PieChart=10,
    TreeMapChart=20,
    SlicedChart=30
}


// https://www.amcharts.com/demos/#graph-collection
public enum PellalixAmChartType
{
    // XYChartDataItem
    [Description("XYChart")]Column=10,
    /// <summary>
    /// The Description text, not the number, ties each member to PellalixOverallAmChartType: Bar's
    /// "XYChart" matches XYChart, which is 0, while Bar itself is 20. No member is 60.
    /// </summary>
    [Description("XYChart")]Bar=20,
    [Description("XYChart")]Line=30,
    [Description("XYChart")]Area=40,

    // PieChartDataItem
    [Description("PieChart")]Pie=50,

    // XYChartDataItem
    [Description("XYChart")]Range=70,
    [Description("XYChart")]Waterfall=80,
    [Description("XYChart")]Bubble=90,
    [Description("XYChart")]Scatter=100,

    // HierarchyChartDataItem
    [Description("TreeMapChart")]TreeMap=110,

    // SlicedChartDataItem
    [Description("SlicedChart")]Funnel=120,
    [Description("SlicedChart")]Pyramid=130
}

/// <summary>
/// Uses the same values and Description strings as PellalixAmChartType, so the two enums should be
/// changed together.
/// </summary>
public enum SparklineChartType
{
    [Description("XYChart")]Column=10,
    [Description("XYChart")]Bar=20,
    [Description("XYChart")]Line=30,
    [Description("XYChart")]Area=40,

    [Description("PieChart")]Pie=50,

    [Description("XYChart")]Range=70,
    [Description("XYChart")]Waterfall=80,
    [Description("XYChart")]Bubble=90,
    [Description("XYChart")]Scatter=100,

    [Description("TreeMapChart")]TreeMap=110,

    [Description("SlicedChart")]Funnel=120,
    [Description("SlicedChart")]Pyramid=130
}

/// <summary>
/// No member is 0, so an unset layout is neither Badge nor Template.
/// </summary>
public enum TasksPresenterLayoutType
{
    Badge=10,
    Template=20
}

/// <summary>
/// None is 0, so an unset zoom reads as None.
/// </summary>
public enum ZoomType
{
    None = 0,
    XAxis = 10,
    YAxis = 20,
    Both = 30
}
