/*
 * Numbers element kinds and server kinds. Entity codes cluster by hundreds, with queries in 100 to
 * 199, filters in 500 to 599 and so on. The second block mostly fills codes inside those ranges.
 * ServerTypes puts engine variants next to their base value, such as SSAS_TABULAR 11 after
 * AnalysisServices 10, and the database engines 21 to 27 after DatabaseEngine 20.
 */
using System;
using System.Xml.Serialization;

namespace Pellalix.Common
{
    public enum PellalixEntityType
    {
        /// <summary>
        /// Implicitly 0, the value an unset field holds.
        /// </summary>
        Unknown,

        // These values are also used in IWebApiManager and possibly other places
        Query = 100,
        ReportContainerQueries = 110,
        ReportQuery = 120,
        DatabaseQuery = 150,
        AppInsightsQuery = 160,
        DaxQuery = 170,
        Report = 200,
        ReportContainer = 250,
        Folder = 300,
        MenuGroup = 400,
        Menu = 450,
        Filter = 500,
        ContextFilter = 510,
        SystemFilter = 520,
        FreeTextFilter = 530,
        CustomFilter = 540,
        Image = 600,
        UserRole = 700, //Deprecated. Only used in opening 67.0 reports which do not have UserRoles yet, but have Agents
        RowTemplate = 750,
        Connection = 900,
        ClickActionFilter = 1004,
        Template = 1100,
        HtmlDocument = 1200,
        Translation = 1300,
        GlobalVariable = 1400,
        SystemColor = 1500,
        Palette = 1510,
        SystemColorUserRole = 1520,
        PaletteColor = 1530,
        TemplateGroup = 1600,
        TemplateCustomizations = 1610,
        HtmlTemplate = 1700,
        Skin = 1800,
        FilterGroup = 1900,
        EmailTemplate = 2000,
        ColumnType = 2100, // Old name for Doc Type
        /// <summary>
        /// Shares 2100 with ColumnType, so both names parse to the same value and ToString on 2100
        /// may give either name.
        /// </summary>
        DocType = 2100, // New name for Column Type
        TextStyle = 2200,
        FilterCategory = 2300,
        TileTemplate = 2400,
        InputDefinition = 2500, 
        MapPresenterLayer = 2600, // Map layer within report definition
        PresenterContainer = 3000,

        CustomQuery = 130,
        VariantQuery = 140,
        SourceQuery = 175,
        ParameterQuery = 180,
        QueryDefinition = 190,
        SqlStatement = 195,
        DashboardGauge = 270,
        MdxFilter = 550,
        QueryFilter = 555,
        StandardFilter = 560,
        CustomFilterDefinition = 565,
        CategoryFilter = 570,
        DimensionFilter = 575,
        KPIFilter = 580,
        DateFilter = 585,
        ParameterFilter = 590,
        ImageStyle = 610,
        Datasource = 950,
        DocumentPart = 1210,
        OpenXmlTable = 1220,
        OpenXmlChart = 1230,
        SystemColorRole = 1540,
        Application = 3100,
        ProjectListItem = 3200,
    }
  
    [Serializable]
    public enum ServerTypes
    {
        AnalysisServices = 10,
        DatabaseEngine = 20,
        OracleEngine = 30,
        Activity = 40,
        Entity = 50,
        Framework = 60,
        AppInsights = 70,
        MasterEntity = 80,
        Master = 90,
        WebApi = 95,
        All = 99,

        NotSet = -1,
        /// <summary>
        /// Default is 0, so an unassigned ServerTypes field reads as Default, while NotSet has to
        /// be assigned as -1 explicitly.
        /// </summary>
        Default = 0,
        SSAS_TABULAR = 11,
        Vertica = 21,
        MySQL = 22,
        PostgreSQL = 23,
        ODBC = 24,
        SQLite = 25,
        OleDB = 26,
        AzureSQL = 27,
        ControlDatabase = 61,

    }
}
