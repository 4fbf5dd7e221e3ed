-- Pellalix framework repository: the tables, views and procedures that the statements of
-- FrameworkDbProvider and SQLStatements read and write (SQL Server 2017 or later: string_agg).
-- Run once on an empty database. Ids are GUID strings made by the program unless a reader takes
-- them as Guid (uniqueidentifier); *XML columns are xml; the readers cast bit, smallint, int,
-- tinyint and float columns exactly, so those types must stay as they are.

-- Framework elements

CREATE TABLE dbo.Folders (
    FolderID nvarchar(100) NOT NULL PRIMARY KEY,
    FolderCaption nvarchar(255) NULL,
    FolderDescription nvarchar(max) NULL,
    InternalName nvarchar(255) NULL,
    ParentFolder nvarchar(100) NULL,
    FolderSortOrder smallint NULL,
    DefaultFolder nvarchar(100) NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    CustomerID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.Queries (
    QueryID nvarchar(100) NOT NULL PRIMARY KEY,
    QueryName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    QueryXML xml NULL,
    QueryDescription nvarchar(max) NULL,
    QueryTypeID nvarchar(50) NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    CustomerID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.QueriesHistory (
    RevisionDate datetime2(7) NOT NULL,
    RevisionBy nvarchar(255) NULL,
    IsPublishRevision bit NULL,
    QueryID nvarchar(100) NOT NULL,
    QueryName nvarchar(255) NULL,
    QueryDescription nvarchar(max) NULL,
    QueryTypeID nvarchar(50) NULL,
    QueryXML xml NULL,
    FolderID nvarchar(100) NULL,
    InternalName nvarchar(255) NULL,
    CreatedDate datetime NULL,
    CustomerID nvarchar(100) NULL,
    UpdatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    DeletedDate datetime NULL,
    PRIMARY KEY (QueryID, RevisionDate)
);

CREATE TABLE dbo.Reports (
    ReportID nvarchar(100) NOT NULL PRIMARY KEY,
    ReportName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    ReportDescription nvarchar(max) NULL,
    CachePolicy int NULL,
    ReportXML xml NULL,
    ReportTypeID nvarchar(50) NULL,
    ReportLastPublished datetime NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    QueryID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.ReportFilterLinks (
    ReportID nvarchar(100) NOT NULL,
    FilterID nvarchar(100) NOT NULL,
    CreatedDate datetime NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.ReportContainers (
    ReportContainerID nvarchar(100) NOT NULL PRIMARY KEY,
    ReportContainerName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    ReportContainerDescription nvarchar(max) NULL,
    ReportContainerXML xml NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.ReportContainerContents (
    ReportContainerID nvarchar(100) NOT NULL,
    ReportID nvarchar(100) NULL,
    ContentRow smallint NULL,
    ContentColumn smallint NULL,
    ContentRowSpan smallint NULL,
    ContentColumnSpan smallint NULL,
    ContentHorizontalAlignment nvarchar(50) NULL,
    ContentVerticalAlignment nvarchar(50) NULL,
    ContentMargin nvarchar(50) NULL,
    ContentPrintInclude smallint NULL,
    ContentPrintPageAfterBreak smallint NULL,
    ContentXML xml NULL,
    CreatedDate datetime NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.ReportContainerFilterLinks (
    ReportContainerID nvarchar(100) NOT NULL,
    FilterID nvarchar(100) NOT NULL,
    FilterAllowMultiple smallint NULL,
    FilterAutoApply smallint NULL,
    CreatedDate datetime NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.FilterGroups (
    Id nvarchar(100) NOT NULL PRIMARY KEY,
    Name nvarchar(255) NULL,
    Description nvarchar(max) NULL,
    SortOrder smallint NULL,
    OpenByDefault bit NULL,
    CreatedDate datetime NULL,
    CreatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

-- FilterTypeID is 'STANDARD' or 'CONTEXT'.
CREATE TABLE dbo.Filters (
    FilterID nvarchar(100) NOT NULL PRIMARY KEY,
    FilterName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    FilterDescription nvarchar(max) NULL,
    CachePolicy int NULL,
    FilterXML xml NULL,
    FilterTypeID nvarchar(50) NULL,
    FilterGroupID nvarchar(100) NULL,
    FilterSortOrder smallint NULL,
    Active bit NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    QueryID nvarchar(100) NULL,
    CustomerID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.Images (
    ImageID nvarchar(100) NOT NULL PRIMARY KEY,
    ImageName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    ImageDescription nvarchar(max) NULL,
    Image varbinary(max) NULL,
    MimeType nvarchar(100) NULL,
    IncludeInApp smallint NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.HtmlTemplates (
    HtmlTemplateId nvarchar(100) NOT NULL PRIMARY KEY,
    HtmlTemplateName nvarchar(255) NULL,
    HtmlTemplateDescription nvarchar(max) NULL,
    HtmlTemplate nvarchar(max) NULL,
    HtmlTemplateType int NULL,
    PreviewImage varbinary(max) NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    LastUpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.TileTemplates (
    TileTemplateId nvarchar(100) NOT NULL PRIMARY KEY,
    TileTemplateName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    TileTemplateDescription nvarchar(max) NULL,
    TileTemplateXml xml NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.MenuGroups (
    MenuGroupID nvarchar(100) NOT NULL PRIMARY KEY,
    MenuGroupName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    MenuGroupDescription nvarchar(max) NULL,
    MenuGroupSortOrder int NULL,
    MenuGroupEnabled smallint NULL,
    MenuGroupTypeID nvarchar(50) NULL,
    ExposeInHeader bit NULL,
    AutomaticRotation bit NULL,
    AutomaticRotationDuration int NULL,
    AutomaticRefreshEachEntry bit NULL,
    ManualNavigationEnabled bit NULL,
    RefreshReportInterval int NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.Menus (
    MenuID nvarchar(100) NOT NULL PRIMARY KEY,
    MenuName nvarchar(255) NULL,
    MenuDescription nvarchar(max) NULL,
    MenuSortOrder smallint NULL,
    MenuEnabled smallint NULL,
    MenuDefault smallint NULL,
    MenuVisibility nvarchar(50) NULL,
    MenuGroupID nvarchar(100) NULL,
    MenuTypeID nvarchar(50) NULL,
    ReportContainerID nvarchar(100) NULL,
    MenuURL nvarchar(max) NULL,
    AssemblyURI nvarchar(max) NULL,
    AssemblyStartupClass nvarchar(255) NULL,
    MenuXML xml NULL,
    CreatedDate datetime NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.TemplateGroups (
    TemplateGroupID nvarchar(100) NOT NULL PRIMARY KEY,
    TemplateGroupName nvarchar(255) NULL,
    InternalName nvarchar(255) NULL,
    TemplateGroupDescription nvarchar(max) NULL,
    TemplateGroupXML xml NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    Hidden bit NULL,
    FolderID nvarchar(100) NULL,
    CustomerID nvarchar(100) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.TemplateGroupsHistory (
    RevisionDate datetime2(7) NOT NULL,
    RevisionBy nvarchar(255) NULL,
    IsPublishRevision bit NULL,
    TemplateGroupID nvarchar(100) NOT NULL,
    TemplateGroupName nvarchar(255) NULL,
    TemplateGroupDescription nvarchar(max) NULL,
    TemplateGroupXML xml NULL,
    FolderID nvarchar(100) NULL,
    InternalName nvarchar(255) NULL,
    CreatedDate datetime NULL,
    CustomerID nvarchar(100) NULL,
    UpdatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    DeletedDate datetime NULL,
    PRIMARY KEY (TemplateGroupID, RevisionDate)
);

CREATE TABLE dbo.TemplateCustomizations (
    TemplateCustomizationID nvarchar(100) NOT NULL PRIMARY KEY,
    TemplateID nvarchar(100) NULL,
    TemplateVersion nvarchar(50) NULL,
    TemplateCustomizationXML xml NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

-- Settings and shared definitions

-- ConnectionTypeID is a QueryType name (MDX, SQL, API, AppInsight).
CREATE TABLE dbo.Connections (
    ConnectionID nvarchar(100) NOT NULL PRIMARY KEY,
    ConnectionName nvarchar(255) NULL,
    ConnectionDescription nvarchar(max) NULL,
    ConnectionTypeID nvarchar(50) NULL,
    ConnectionXML xml NULL,
    DataSource nvarchar(255) NULL,
    InitialCatalog nvarchar(255) NULL,
    ConnectionDefault bit NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.Configs (
    ConfigId uniqueidentifier NOT NULL PRIMARY KEY,
    Type nvarchar(100) NULL,
    ObjectType nvarchar(100) NULL,
    EvalTag nvarchar(255) NULL,
    SettingsKey nvarchar(255) NULL,
    SettingsValue nvarchar(max) NULL,
    EditType nvarchar(100) NULL
);

CREATE TABLE dbo.SystemParameters (
    ParameterID nvarchar(100) NOT NULL PRIMARY KEY,
    ParameterValue nvarchar(max) NULL,
    ParameterType nvarchar(100) NULL,
    ParameterEditType nvarchar(100) NULL,
    ParameterTooltip nvarchar(max) NULL,
    HiddenInList bit NULL
);

CREATE TABLE dbo.GlobalVariables (
    VariableID nvarchar(100) NOT NULL PRIMARY KEY,
    VariableDescription nvarchar(max) NULL,
    VariableValue nvarchar(max) NULL,
    VariableType nvarchar(50) NULL,
    CreatedDate datetime NULL,
    CreatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.InputDefinitions (
    InputGuid nvarchar(100) NOT NULL PRIMARY KEY,
    InputId nvarchar(255) NULL,
    InputDescription nvarchar(max) NULL,
    InputXML xml NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.MapPresenterLayers (
    MapPresenterLayerId nvarchar(100) NOT NULL PRIMARY KEY,
    Caption nvarchar(255) NULL,
    Description nvarchar(max) NULL,
    GeoJson nvarchar(max) NULL,
    MappingId nvarchar(255) NULL,
    MappingName nvarchar(255) NULL,
    Dimension nvarchar(255) NULL,
    Hierarchy nvarchar(255) NULL,
    UniqueNameTemplate nvarchar(max) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

-- MapProvider is a MapPresenterMapProviders name.
CREATE TABLE dbo.MapPresenterInitialPresets (
    InitialPresetId nvarchar(100) NOT NULL PRIMARY KEY,
    Caption nvarchar(255) NULL,
    MapProvider nvarchar(100) NULL,
    InitialLng float NULL,
    InitialLat float NULL,
    InitialZoom int NULL,
    SortOrder smallint NULL
);

CREATE TABLE dbo.ColumnTypes (
    Id nvarchar(100) NOT NULL PRIMARY KEY,
    Caption nvarchar(255) NULL,
    Description nvarchar(max) NULL,
    Category nvarchar(255) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.DocTypes (
    DocTypeId uniqueidentifier NOT NULL PRIMARY KEY,
    Name nvarchar(255) NULL,
    Description nvarchar(max) NULL,
    Category nvarchar(255) NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.TextStyles (
    Id nvarchar(100) NOT NULL PRIMARY KEY,
    Description nvarchar(max) NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.Colors (
    ColorID smallint NOT NULL PRIMARY KEY,
    ColorDescription nvarchar(255) NULL,
    [Start] nvarchar(50) NULL,
    [End] nvarchar(50) NULL,
    CreatedDate datetime NULL,
    CreatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.Palettes (
    PaletteID nvarchar(100) NOT NULL PRIMARY KEY,
    PaletteDescription nvarchar(255) NULL,
    IsStandardPalette bit NULL,
    CreatedDate datetime NULL,
    CreatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

-- InsertPalette leaves PaletteColorID to the identity; InsertPaletteColor sets IDENTITY_INSERT.
CREATE TABLE dbo.PaletteColors (
    PaletteColorID smallint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PaletteID nvarchar(100) NULL,
    ColorID smallint NULL,
    CreatedDate datetime NULL,
    CreatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.Skins (
    SkinID nvarchar(100) NOT NULL PRIMARY KEY,
    SkinName nvarchar(255) NULL,
    SkinDescription nvarchar(max) NULL,
    SkinCss nvarchar(max) NULL,
    IsSystemElement bit NULL,
    SystemElementNoOverride bit NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.ReportingElements (
    ReportingElementID nvarchar(100) NOT NULL PRIMARY KEY,
    ReportingElementName nvarchar(255) NULL,
    ReportingElementDescription nvarchar(max) NULL,
    ReportingElementType nvarchar(100) NULL,
    ReportingElementXML xml NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.Environments (
    EnvironmentID nvarchar(100) NOT NULL PRIMARY KEY,
    EnvironmentDescription nvarchar(max) NULL,
    IsDefault bit NULL,
    IsEnabled bit NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL
);

CREATE TABLE dbo.Languages (
    LanguageID nvarchar(10) NOT NULL PRIMARY KEY,
    LanguageName nvarchar(255) NULL,
    IsEnabled bit NULL,
    IsDefault bit NULL,
    CreatedDate datetime NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    DeletedDate datetime NULL
);

CREATE TABLE dbo.ComparablePeriodeDeviations (
    ComparablePeriodeDeviationID uniqueidentifier NOT NULL PRIMARY KEY,
    FromDate datetime NULL,
    ToDate datetime NULL,
    Offset tinyint NULL
);

CREATE TABLE dbo.EmailTemplates (
    Id nvarchar(100) NOT NULL PRIMARY KEY,
    Name nvarchar(255) NULL,
    Description nvarchar(max) NULL,
    MetaData nvarchar(max) NULL,
    Html nvarchar(max) NULL,
    SortOrder smallint NULL,
    CreatedBy nvarchar(255) NULL,
    CreatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL
);

-- One row per translation; TranslationXML is the serialised Translation.
CREATE TABLE dbo.Translations (
    ID nvarchar(400) NOT NULL,
    TranslationType nvarchar(20) NOT NULL,
    TranslationCategory nvarchar(255) NULL,
    TranslationXML xml NULL,
    CreatedDate datetime NULL,
    CreatedBy nvarchar(255) NULL,
    UpdatedDate datetime NULL,
    UpdatedBy nvarchar(255) NULL,
    PRIMARY KEY (ID, TranslationType)
);

CREATE TABLE dbo.QueryResults (
    QueryId nvarchar(100) NOT NULL,
    QueryResult nvarchar(max) NULL,
    CreatedBy nvarchar(255) NULL,
    CreatedDate datetime NULL
);

CREATE TABLE dbo.CompareFrameworksLog (
    CompareStartedDateUtc datetime NULL,
    LogDateUtc datetime NULL,
    UserName nvarchar(255) NULL,
    Target nvarchar(255) NULL,
    ElementId nvarchar(100) NULL,
    ElementType nvarchar(100) NULL,
    ElementName nvarchar(255) NULL,
    ElementCaption nvarchar(255) NULL,
    Message nvarchar(max) NULL
);

CREATE TABLE dbo.Followers (
    Actor nvarchar(255) NOT NULL,
    Follows nvarchar(255) NOT NULL
);

-- MyPellalix: favorites and filtersets. The inserts leave CreatedDate to its default. GetFavorite
-- reads SELECT * over these tables and tells repeated names apart by their order (CreatedDate1 is
-- the report state's, UserId2 the filterset's, ...), so StateMembers has no CreatedDate, UserId or
-- ProviderId.

CREATE TABLE dbo.Favorites (
    FavoriteId uniqueidentifier NOT NULL PRIMARY KEY,
    FavoriteType int NULL,
    FavoriteName nvarchar(255) NULL,
    FavoriteDescription nvarchar(max) NULL,
    ReportContainerId nvarchar(100) NULL,
    ReportId nvarchar(100) NULL,
    MenuId nvarchar(100) NULL,
    OwnerStore nvarchar(255) NULL,
    IncludePeriode bit NULL,
    IncludeFilters bit NULL,
    IncludeSorting bit NULL,
    IncludeAxes bit NULL,
    IncludeDrill bit NULL,
    UseAsStartPage bit NULL,
    IsDefault bit NULL,
    IsPublic bit NULL,
    StatusNo int NULL,
    OrderNo int NULL,
    UserId nvarchar(255) NULL,
    ProviderId nvarchar(255) NULL,
    Availability int NULL,
    Roles nvarchar(max) NULL,
    CreatedDate datetime NULL DEFAULT (GETUTCDATE())
);

CREATE TABLE dbo.ReportStates (
    ReportStateId uniqueidentifier NOT NULL PRIMARY KEY,
    ReportId nvarchar(100) NULL,
    SortBy nvarchar(255) NULL,
    SortType nvarchar(50) NULL,
    AlternativeAxisX uniqueidentifier NULL,
    AlternativeAxisY uniqueidentifier NULL,
    UserId nvarchar(255) NULL,
    ProviderId nvarchar(255) NULL,
    JsonDefinition nvarchar(max) NULL,
    FavoriteId uniqueidentifier NULL,
    CreatedDate datetime NULL DEFAULT (GETUTCDATE())
);

-- Type is 'DrillDown' or 'UnDrillDown'.
CREATE TABLE dbo.StateMembers (
    StateMemberId uniqueidentifier NOT NULL PRIMARY KEY,
    Caption nvarchar(255) NULL,
    UniqueName nvarchar(max) NULL,
    Dimension nvarchar(255) NULL,
    Hierarchy nvarchar(255) NULL,
    ParentUniqueName nvarchar(max) NULL,
    ReportStateId uniqueidentifier NULL,
    Type nvarchar(50) NULL
);

CREATE TABLE dbo.Filtersets (
    FavoriteId uniqueidentifier NULL,
    FiltersetId uniqueidentifier NOT NULL PRIMARY KEY,
    FiltersetName nvarchar(255) NULL,
    FiltersetDescription nvarchar(max) NULL,
    FiltersetGroupId uniqueidentifier NULL,
    FiltersetOwnerStore nvarchar(255) NULL,
    IsPublic bit NULL,
    StatusNo int NULL,
    OrderNo int NULL,
    FiltersetType int NULL,
    UserId nvarchar(255) NULL,
    ProviderId nvarchar(255) NULL,
    FilterId nvarchar(100) NULL,
    Availability int NULL,
    Roles nvarchar(max) NULL,
    CreatedDate datetime NULL DEFAULT (GETUTCDATE())
);

CREATE TABLE dbo.FiltersetGroups (
    FiltersetGroupId uniqueidentifier NOT NULL PRIMARY KEY,
    FiltersetGroupName nvarchar(255) NULL,
    FiltersetGroupDescription nvarchar(max) NULL,
    FiltersetParentGroupId uniqueidentifier NULL,
    FiltersetGroupOwner nvarchar(255) NULL,
    FiltersetGroupOwnerStore nvarchar(255) NULL,
    IsPublic bit NULL,
    UserId nvarchar(255) NULL,
    ProviderId nvarchar(255) NULL,
    CreatedDate datetime NULL DEFAULT (GETUTCDATE())
);

CREATE TABLE dbo.FilterItems (
    FilterItemId uniqueidentifier NOT NULL PRIMARY KEY,
    FilterId nvarchar(100) NULL,
    FilterCaption nvarchar(255) NULL,
    UniqueName nvarchar(max) NULL,
    Caption nvarchar(255) NULL,
    Hierarchy nvarchar(255) NULL,
    Dimension nvarchar(255) NULL,
    Level nvarchar(255) NULL,
    Cube nvarchar(255) NULL,
    UserId nvarchar(255) NULL,
    ProviderId nvarchar(255) NULL,
    FiltersetId uniqueidentifier NULL,
    CreatedDate datetime NULL DEFAULT (GETUTCDATE())
);

CREATE TABLE dbo.FilterCustomItems (
    FilterItemId uniqueidentifier NOT NULL PRIMARY KEY,
    FilterId nvarchar(100) NULL,
    FilterCaption nvarchar(255) NULL,
    Value01 nvarchar(max) NULL,
    Value02 nvarchar(max) NULL,
    ItemCaption nvarchar(255) NULL,
    UserId nvarchar(255) NULL,
    ProviderId nvarchar(255) NULL,
    FiltersetId uniqueidentifier NULL,
    CreatedDate datetime NULL DEFAULT (GETUTCDATE())
);

CREATE TABLE dbo.FiltersetFilterItems (
    FilterItemId uniqueidentifier NOT NULL,
    FiltersetId uniqueidentifier NOT NULL
);

CREATE TABLE dbo.FiltersetCustomFilterItems (
    FilterItemId uniqueidentifier NOT NULL,
    FiltersetId uniqueidentifier NOT NULL
);
GO

-- Link views the readers name; the rows themselves carry the links.

CREATE VIEW dbo.FavoriteFiltersets AS
SELECT FavoriteId, FiltersetId FROM dbo.Filtersets WHERE FavoriteId IS NOT NULL;
GO

CREATE VIEW dbo.FavoriteReportStates AS
SELECT FavoriteId, ReportStateId FROM dbo.ReportStates WHERE FavoriteId IS NOT NULL;
GO

CREATE VIEW dbo.ReportStateDrillDowns AS
SELECT ReportStateId, StateMemberId FROM dbo.StateMembers WHERE Type = 'DrillDown';
GO

CREATE VIEW dbo.ReportStateUnDrillDowns AS
SELECT ReportStateId, StateMemberId FROM dbo.StateMembers WHERE Type = 'UnDrillDown';
GO

-- The framework build number that GetBuildNumber reads.
CREATE VIEW dbo.vBuildNumber AS
SELECT CAST(N'1.0' AS nvarchar(50)) AS BuildNumber;
GO

-- The folder tree: every folder and every element in a folder, one row each. FolderID is the
-- row's own id and ParentFolder its folder; Level is the depth, so that parents come first.
CREATE VIEW dbo.vPellalix_FolderStructure AS
WITH FolderLevels AS (
    SELECT FolderID, 0 AS [Level]
    FROM dbo.Folders
    WHERE ISNULL(ParentFolder, '') = '' AND DeletedDate IS NULL
    UNION ALL
    SELECT f.FolderID, fl.[Level] + 1
    FROM dbo.Folders f
    INNER JOIN FolderLevels fl ON f.ParentFolder = fl.FolderID
    WHERE f.DeletedDate IS NULL
),
Elements AS (
    SELECT 'Folder' AS EntityType, FolderID, FolderCaption, InternalName, InternalName AS FolderName,
        FolderDescription, NULLIF(ParentFolder, '') AS ParentFolder, FolderSortOrder, DefaultFolder,
        IsSystemElement, SystemElementNoOverride, Hidden, CAST(NULL AS int) AS CachePolicy,
        CAST(NULL AS nvarchar(max)) AS Xml, CAST(NULL AS nvarchar(max)) AS SimpleDescription,
        CAST(NULL AS nvarchar(max)) AS Subdata, CreatedDate, UpdatedDate, CAST(NULL AS nvarchar(255)) AS UpdatedBy
    FROM dbo.Folders WHERE DeletedDate IS NULL
    UNION ALL
    SELECT CASE QueryTypeID WHEN 'SQL' THEN 'DatabaseQuery' WHEN 'AppInsight' THEN 'AppInsightsQuery' WHEN 'DAX' THEN 'DaxQuery' ELSE 'Query' END,
        QueryID, QueryName, InternalName, NULL, QueryDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, NULL, NULL, NULL, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.Queries WHERE DeletedDate IS NULL
    UNION ALL
    SELECT 'Report', ReportID, ReportName, InternalName, NULL, ReportDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, CachePolicy, NULL, ReportDescription, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.Reports WHERE DeletedDate IS NULL
    UNION ALL
    SELECT 'ReportContainer', ReportContainerID, ReportContainerName, InternalName, NULL, ReportContainerDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, NULL, NULL, NULL, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.ReportContainers WHERE DeletedDate IS NULL
    UNION ALL
    SELECT CASE FilterTypeID WHEN 'CONTEXT' THEN 'ContextFilter' ELSE 'Filter' END,
        FilterID, FilterName, InternalName, NULL, FilterDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, CachePolicy, CAST(FilterXML AS nvarchar(max)), NULL, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.Filters WHERE DeletedDate IS NULL
    UNION ALL
    SELECT 'Image', ImageID, ImageName, InternalName, NULL, ImageDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, NULL, NULL, NULL, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.Images WHERE DeletedDate IS NULL
    UNION ALL
    SELECT 'TemplateGroup', TemplateGroupID, TemplateGroupName, InternalName, NULL, TemplateGroupDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, NULL, NULL, NULL, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.TemplateGroups WHERE DeletedDate IS NULL
    UNION ALL
    SELECT 'TileTemplate', TileTemplateId, TileTemplateName, InternalName, NULL, TileTemplateDescription, FolderID, NULL, NULL,
        IsSystemElement, SystemElementNoOverride, Hidden, NULL, NULL, TileTemplateDescription, NULL, CreatedDate, UpdatedDate, UpdatedBy
    FROM dbo.TileTemplates
    UNION ALL
    SELECT 'MenuGroup', mg.MenuGroupID, mg.MenuGroupName, mg.InternalName, NULL, mg.MenuGroupDescription, mg.FolderID, NULL, NULL,
        mg.IsSystemElement, mg.SystemElementNoOverride, mg.Hidden, NULL, NULL, NULL,
        (SELECT STRING_AGG(CAST(m.MenuID AS nvarchar(max)), ',') FROM dbo.Menus m WHERE m.MenuGroupID = mg.MenuGroupID AND m.DeletedDate IS NULL),
        mg.CreatedDate, mg.UpdatedDate, mg.UpdatedBy
    FROM dbo.MenuGroups mg WHERE mg.DeletedDate IS NULL
)
SELECT e.EntityType, e.FolderID, e.FolderCaption, e.InternalName, e.FolderName, e.FolderDescription,
    e.ParentFolder, e.FolderSortOrder, e.DefaultFolder, e.IsSystemElement, e.SystemElementNoOverride,
    e.Hidden, e.CachePolicy, e.Xml, e.SimpleDescription, e.Subdata, e.CreatedDate, e.UpdatedDate, e.UpdatedBy,
    CASE WHEN e.EntityType = 'Folder' THEN ISNULL(own.[Level], 0) ELSE ISNULL(parent.[Level] + 1, 0) END AS [Level]
FROM Elements e
LEFT OUTER JOIN FolderLevels own ON e.EntityType = 'Folder' AND own.FolderID = e.FolderID
LEFT OUTER JOIN FolderLevels parent ON parent.FolderID = e.ParentFolder;
GO

-- The folder tree with what the framework compare reads besides: the last change and a name.
CREATE VIEW dbo.vPellalix_FolderStructure_Ext1 AS
SELECT fs.*, ISNULL(fs.UpdatedDate, fs.CreatedDate) AS LastDate, fs.InternalName AS ContentName
FROM dbo.vPellalix_FolderStructure fs;
GO

-- @ContentOnly = 1 keeps the filterset row and removes its items.
CREATE PROCEDURE dbo.spSept_DeleteFilterset
    @FiltersetId uniqueidentifier,
    @ContentOnly bit
AS
BEGIN
    DELETE FROM dbo.FilterItems WHERE FiltersetId = @FiltersetId;
    DELETE FROM dbo.FilterCustomItems WHERE FiltersetId = @FiltersetId;
    DELETE FROM dbo.FiltersetFilterItems WHERE FiltersetId = @FiltersetId;
    DELETE FROM dbo.FiltersetCustomFilterItems WHERE FiltersetId = @FiltersetId;
    IF @ContentOnly = 0
        DELETE FROM dbo.Filtersets WHERE FiltersetId = @FiltersetId;
END
GO

-- @ContentOnly = 1 keeps the favorite row and removes its report states and filtersets.
CREATE PROCEDURE dbo.spSept_DeleteFavorite
    @FavoriteId uniqueidentifier,
    @ContentOnly bit
AS
BEGIN
    DELETE FROM dbo.StateMembers WHERE ReportStateId IN (SELECT ReportStateId FROM dbo.ReportStates WHERE FavoriteId = @FavoriteId);
    DELETE FROM dbo.ReportStates WHERE FavoriteId = @FavoriteId;
    DELETE FROM dbo.FilterItems WHERE FiltersetId IN (SELECT FiltersetId FROM dbo.Filtersets WHERE FavoriteId = @FavoriteId);
    DELETE FROM dbo.FilterCustomItems WHERE FiltersetId IN (SELECT FiltersetId FROM dbo.Filtersets WHERE FavoriteId = @FavoriteId);
    DELETE FROM dbo.FiltersetFilterItems WHERE FiltersetId IN (SELECT FiltersetId FROM dbo.Filtersets WHERE FavoriteId = @FavoriteId);
    DELETE FROM dbo.FiltersetCustomFilterItems WHERE FiltersetId IN (SELECT FiltersetId FROM dbo.Filtersets WHERE FavoriteId = @FavoriteId);
    DELETE FROM dbo.Filtersets WHERE FavoriteId = @FavoriteId;
    IF @ContentOnly = 0
        DELETE FROM dbo.Favorites WHERE FavoriteId = @FavoriteId;
END
GO
