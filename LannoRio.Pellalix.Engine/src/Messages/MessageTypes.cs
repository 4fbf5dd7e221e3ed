/*
 * Names the kinds of message exchanged in the engine, each with a fixed integer code. Codes are
 * grouped by hundreds: report actions from 100, query actions from 200, schema at 300, filters
 * from 400, context filters at 450, report containers from 500, input schema at 600, accounts and
 * tools from 700, repository elements from 800, menus from 900 and template groups at 1000. No
 * member is 0, so a default MessageTypes value matches no name.
 */
namespace LannoRio.Pellalix.Engine.Messages;

public enum MessageTypes
{
    /// <summary>
    /// The only code below 100, outside the hundreds grouping.
    /// </summary>
    RaiseErrorMessage=10
    ,
    /// <summary>
    /// Values are explicit, so a new member needs a code not yet used; C# accepts a repeated value
    /// silently, and two names sharing it would compare equal.
    /// </summary>
    OpenReportFromFile = 100,
    SaveReportToFile = 101,

    NewReport = 102,
    PreviewReport = 103,
    ReportDefinitionChanged = 104,
    RefreshReportQuery = 105,
    ReportDefinitionLoadedAndReady = 106,

    RequestPDFContent = 110,
    ResponsePDFContent = 111,
    PDFDocumentReadyOnServer = 112,

    /// <summary>
    /// Request and response pairs take consecutive codes, 113 and 114 here as 110 and 111 above.
    /// </summary>
    RequestQueryResult = 113,
    ResponseQueryResult = 114,

    QueryRowSelected = 115,
    QueryColumnSelected = 116,

    MaximizeReport = 120,
    MinimizeReport = 121,

    SubReportRequested = 130,

    TextPresenterAction = 140,

    ExternalUrlRequested = 150,

    RefreshReportContainer = 160,
    ShowReportContainerPrintPreview = 170,
    TimeToAutoRefreshChanged = 171,

    DatePickerResolvedComplete = 180,
    DatePickerSetNoDate = 181,


    OpenQueryFromFile = 200,
    SaveQueryToFile = 201,

    NewQuery = 202,
    QueryChanged = 210,

    QueryExecuted = 211,

    DrillDownRequested = 212,
    DrillDownExecuted = 213,
    RefreshAllQueries=214,
    DatabaseQueryChanged = 215,
    QuerySelected = 216,
    QueryConnectionAddedOrDeleted = 217,
    AppInsightsQueryChanged = 218,
    DaxQueryChanged=219,
    UnDrillDown = 220,
    UnDrillDownByAncestor = 221,

    SortQuery = 222,
    UnDrillDownExecuted = 223,
    /// <summary>
    /// 224 is unused, so codes in a block are not contiguous and a range check over a block cannot
    /// assume every number has a name.
    /// </summary>
    QueryFailed = 225,
    ExcelDocumentReadyOnServer = 226,
    SchemaElementSelected = 300,
    ConnectToServer = 301,

    FilterDefinitionChanged = 400,
    FilterItemAdded = 401,
    FilterItemRemoved = 402,
    ApplyAllFilters = 403,
    InitializeDynamicFilterContainer = 404,
    ReAddAllFiltersPlease = 405,
    FilterReadyToGo = 406,
    FilterContainerReadyToGo = 407,
    NumberOfFiltersEstablished = 408,

    ContextFilterDefinitionChanged = 450,

    ReportContainerDefinitionChanged = 500,
    InitializeReportContainer = 501,
    ClosePrintPreview=502,
    ShowInfo=503,
    CloseMainContents=504,
    CloseFlyoutMenu=505,
    SynchronizeFiltersReportContainer=510,

    InitializeInputSchema = 600,
    CloseInputSchema = 601,

    UserAccountsManagementMenuClicked=710,
    CreateAccountViewClosed=711,
    ChangePasswordViewClosed = 712,
    RequestPasswordChangeViewClosed = 713,
    EditAccountViewClosed = 714,
    EditAccountViewOpen = 715,

    OpenTools=716,
    CloseTools=717,
    CloseAll = 718,
    RequestReconnectToFramework=719,
    CommonFrameworkDBProviderChanged = 720,

    NewElementAdded=801,
    NewElementRemovedBeforeSave = 802,
    ElementDeleted=803,
    ElementSaved=804,
    FolderChanged=805,
    ElementCaptionChanged = 806,
    RequestOpenElement = 807,
    RequestDeleteElement = 808,
    RequestSaveElement = 809,
    RequestCreateElement = 810,
    IsBusy = 811,
    RequestExport = 812,
    SelectFolder = 813,
    CloseAllPanesButThis = 814,
    ImportElement = 815,
    RefreshReportPreview = 816,
    ClosePane = 817,
    StatusMessageUpdated = 818,
    RequestReportingElements=819,
    RefreshReportingElements=820,
    ReturningReportingElements=821,
    ServerDisconnected=822,

    EnvironmentsChanged=823,
    InvalidEmailAddress=824,
    ElementOpened=825,
    GetTranslations=826,
    SaveTranslation=827,
    SaveTranslations=828,
    CloseOnePane=829,
    /// <summary>
    /// 830 is skipped between CloseOnePane and CloseAllPanes.
    /// </summary>
    CloseAllPanes = 831,
    ElementNameChanged=832,
    ElementClosed = 833,
    ElementStatusChanged = 834,
    ElementCachePolicyChanged = 835,
    ElementDescriptionChanged = 836,
    ConnectionsChanged = 837,
    RestoreFromHistory=838,
    RestoreCopyFromHistory=839,
    SystemElementNoOverrideChanged = 840,
    AddFilterToReportIfNeeded = 841,
    HiddenChanged = 842,
    
    MenuItemSelected = 901,
    /// <summary>
    /// Menu codes also jump within the 900 block: 901, 905, 910, 920, 921 and 930.
    /// </summary>
    MenuItemEmulateSelected=905,
    FlyoutMenuButtonsAvailabilityChangeMessage = 910,
    MenuDropDownOpened=920,
    RequestOpenRole = 921,

    SearchInElement = 930,

    RequestSaveTemplateGroupToRepository=1000,
}
