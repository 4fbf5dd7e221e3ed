/*
 * Defines the copy contract for objects that can produce a deep copy of themselves and report what
 * kind of object they are through a CopyableObjectType tag. The enum gives every kind an explicit
 * number, mostly in steps of ten with gaps, so adding or reordering members never shifts an
 * existing value.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Pellalix.Common
{
    public interface ICopyableObject
    {
        /// <summary>
        /// Creates a new instance of the object which is a deepcopy
        /// </summary>
        /// <returns></returns>
        object Copy();

        /// <summary>
        /// Settable by callers, so the tag is not fixed by the implementing type.
        /// </summary>
        CopyableObjectType CopyType { get; set; }
    }

    public enum CopyableObjectType
    {
        /// <summary>
        /// Zero is the value an enum field holds before it is assigned, so an unset tag reads as
        /// Unknown.
        /// </summary>
        Unknown = 0,
        ReportRegion = 10,
        TablePresenter = 20,
        ChartPresenter = 30,
        ImagePresenter = 40,
        SimpleValuePresenter = 60,
        StatusPresenter = 70,
        TextPresenter = 80,
        BorderPresenter = 85,
        TrendPresenter = 90,
        CalculatedMember = 100,
        Parameter = 110,
        DatabaseParameter= 120,
        AppInsightsParameter= 125,
        QueryBaseElement = 130,
        DatabaseQueryElement = 140,
        Layer = 150,
        TableRowHeaderColumnDefinition = 160,
        TableColumnDefinition = 170,
        ChartSeries = 180,
        ReportClickAction = 190,
        EntityViewPresenter = 200,
        ContentRepeater = 210,
        HtmlPresenter = 220,
        TilePresenter = 230,
        Menu = 240,
        BestPracticePresenter = 250,
        TemplatePresenter = 270,
        HtmlTemplate = 280,
        FunnelPresenter = 290,
        GaugePresenter = 300,
        PieDonutPresenter = 310,
        BubblePresenter = 320,
        ChartPlotbands = 330,
        SelectedFilterPresenter = 340,
        TasksPresenter = 350,
        PluginPresenter = 360,
        CalcMemberFolder = 370,
        ImageSliderPresenter = 380,
        AlternativeAxis = 390,
        InputPresenter = 400,
        AmChartPresenter=410,
        AmChartSeries=420,
        MapPresenter= 500,
        OperationsPresenter = 510,
        GenericPresenter = 530,
        RadialProgressPresenter = 540,
        LinearProgressPresenter = 550,
        SparklinePresenter = 560,
        FavoritePresenter = 570,
        VideoPresenter = 580,
        Axis = 590,
        /// <summary>
        /// CloneOnly and FullModel are single bits above the other numbers, so the two can be
        /// OR-ed (QueryDefinitionBaseElement's default) without giving another member's value.
        /// </summary>
        CloneOnly = 1024,
        /// <summary>
        /// Combined, CloneOnly | FullModel is 1024 + 2048 = 3072; the enum has no Flags attribute,
        /// so ToString of that value gives the number rather than both names.
        /// </summary>
        FullModel = 2048
    }
}
