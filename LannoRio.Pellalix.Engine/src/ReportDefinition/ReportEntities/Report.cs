/*
 * Report holds the serializable definition of a report: its query binding, display and toolbar
 * options, export, auto-refresh and cache settings, and its filter lists. Most setters store a
 * value and raise a change notification only when the value differs. Query-related getters such as
 * DataOriginType, ConnectionID, CubeName, ExecutionTimeout and DisableClientSideSort read from the
 * attached Query first and use the stored field only as a fallback. The filter collections are
 * created lazily and wired to handlers. Those handlers cascade removals, resolve parameters
 * through Query.GetParameter and set IsDirty. Clone, Validate and ApplyConfigs build on these
 * collections and on the inherited Regions, Rows and Columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pellalix.Common;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.ReportDefinition.Navigation;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using DBQuery = LannoRio.Pellalix.Engine.Query;
namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Report raises its own property names through RaisePropertyChanged and tracks unsaved edits
    /// through IsDirty. Both come from outside this file, and nearly every setter and collection
    /// handler below feeds one or both.
    /// </summary>
    public class Report :PresenterContainer, global::Pellalix.Common.IPellalixBaseElement,  System.ComponentModel.INotifyPropertyChanged 
    {
        /// <summary>
        /// The single source for every query-derived getter below. Swapping it changes what
        /// DataOriginType, ConnectionID, CubeName, CanBeClientSorted, HierarchicalSorting,
        /// ExecutionTimeout, DisableClientSideSort and AlternativeAxes return, without any of those
        /// properties raising a notification.
        /// </summary>
        private DBQuery.Definition.CommonQueryDefinition _query;

        /// <summary>
        /// Stays null until ForcedSubCubeProperties is first read or assigned. The getter then
        /// creates it and subscribes it for dirty tracking.
        /// </summary>
        private ForcedSubCubeProperties _forcedSubCubeProperties = null;

        /// <summary>
        /// These stored values are only fallbacks. Each matching getter below consults the query
        /// first, so assigning one of these while a query is attached may have no visible effect.
        /// </summary>
        private String _dataOriginType = null;
        /// <summary>
        /// Null means no explicit choice. The getter then falls through to the MDX query's setting,
        /// or to true. A non-null value overrides the query.
        /// </summary>
        private Nullable<Boolean> _canBeClientSorted = null;
        private Nullable<Boolean> _hierarchicalSorting = null;
        /// <summary>
        /// ConnectionID returns this only while Query is null. With a query attached, the query's
        /// ConnectionID is returned instead.
        /// </summary>
        private String _connectionId = null;
        private String _cubeName = null;
        /// <summary>
        /// Used only when the attached query has no timeout of its own, or when there is no query
        /// at all.
        /// </summary>
        private Nullable<int> executionTimeout = null;
        private Boolean disableClientSideSort = false;

        /// <summary>
        /// Created on first read by ReportContainers. The property is XmlIgnore, so this list is
        /// not written to XML.
        /// </summary>
        private ObservableCollection<Containers.ReportContainer> _reportContainers = null;
        /// <summary>
        /// Both click actions stay null until assigned. Their setters attach handlers that re-raise
        /// inner edits under the report's property name.
        /// </summary>
        private ReportClickAction _customToolbarClickAction = null;
        private ReportClickAction _infoToolbarClickAction = null;



        /// <summary>
        /// The show and enable flags that follow are plain booleans. Each one is exposed through a
        /// property that notifies only when the value actually changes.
        /// </summary>
        private Boolean _showHeader = false;
        private Boolean _showCustomToolbarIcon = false;

        private Boolean _showPrint = false;
        private Boolean _showExcel = false;
        private Boolean showFilters = false;
        /// <summary>
        /// The field carries the Obsolete attribute, yet the ShowYammer property still reads and
        /// writes it and keeps it in the XML as an attribute.
        /// </summary>
        [Obsolete]
        private Boolean _showYammer = false;
        private Boolean showFeed = false;
        private Boolean _showToggleChart = true;
        private Boolean _showRefresh = false;
        private Boolean _showZoom = false;
        private Boolean _showDevTools = false;
        private Boolean _enableMaximize = false;
        private Boolean _collapseHeaderMenu = false;
        /// <summary>
        /// Stored and exposed through SuppressExecutionDeniedMessage. No code in this class reads
        /// it for any decision.
        /// </summary>
        private Boolean suppressExecutionDeniedMessage = false;
        


        /// <summary>
        /// Regions are shown by default, while grid lines and debug information are off until set.
        /// </summary>
        private Boolean _showRegions = true;
        private Boolean _showGridLines = false;
        private Boolean _showDebugInfo = false;


        private Boolean _allowFeedback = true;
        /// <summary>
        /// Neither this flag nor the one below has an Xml attribute on its property. XmlSerializer
        /// therefore writes them as child elements named after the properties.
        /// </summary>
        private bool alwaysRequestColumnDefinitions = false;

        /// <summary>
        /// Off by default. The related CopilotInstructions text below keeps its default even when
        /// this flag is false.
        /// </summary>
        private Boolean enablePellalixCopilot = false;

        /// <summary>
        /// Both default to false. Their properties write them as XML elements, not attributes.
        /// </summary>
        private Boolean _ignoreGlobalRefresh = false;
        private bool inheritConnection = false;

        private PrintProperties _printProperties = null;
        private DatePickerProperties _datePickerProperties = null;

        /// <summary>
        /// All filter collections start null. Their getters create each one on first access and
        /// attach the handlers that cascade changes and set IsDirty.
        /// </summary>
        private ObservableCollectionEx<FilterAssociation> _filterAssociations = null;
        /// <summary>
        /// Each entry links a filter, by FilterID, to a query parameter, by ParameterID. Adding
        /// entries makes the report resolve the matching FilterAssociation's parameter.
        /// </summary>
        private ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation> _filterParameterAssociations = null;
        private ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation> _contextFilterParameterAssociations = null;

        /// <summary>
        /// The context-filter lists mirror the plain filter lists. Their parameter links are
        /// matched on ContextFilterID rather than FilterID.
        /// </summary>
        private ObservableCollectionEx<ContextFilterAssociation> _contextFilterAssociations = null;
        private ObservableCollectionEx<FreeTextFilterAssociation> _freeTextfilterAssociations = null;
        private ObservableCollectionEx<HierarchyContextFilterLink> _hierarchyContextFilterLinks = null;
        /// <summary>
        /// Filled at run time. Its collection-changed handler copies captions, and the AlwaysThrow
        /// flag, into the persisted HierarchyContextFilterLinks.
        /// </summary>
        private ObservableCollectionEx<HierarchyContextFilterLink> _availableHierarchyContextFilterLinks = null;
        private ObservableCollectionEx<AlternativeView> _alternativeViews = null;
        /// <summary>
        /// Two independent report-wide flags for context filters. Nothing in this class couples
        /// them to each other or to the per-link AlwaysThrow values.
        /// </summary>
        private Boolean alwaysThrowContextFilters = false;
        private Boolean acceptAllContextFilters = false;

        private NavigationProperties _navigationProperties = null;


        /// <summary>
        /// AutoRefresh and AutoRefreshDefinition are separate flags. Neither setter changes the
        /// other.
        /// </summary>
        private Boolean _autoRefresh = false;
        private Boolean _autoRefreshDefinition = false;
        /// <summary>
        /// By default the report refreshes once an hour, starting when the report loads, at the
        /// interval set below.
        /// </summary>
        private double _autoRefreshInterval = 1;
        /// <summary>
        /// Together with the interval above, these defaults give a refresh every 1 Hour, counted
        /// from report load.
        /// </summary>
        private AutoRefreshIntervalType _autoRefreshIntervalType = AutoRefreshIntervalType.Hour;
        private AutoRefreshIntervalStartType _autoRefreshIntervalStartType = AutoRefreshIntervalStartType.WhenReportLoads;
        /// <summary>
        /// This start time string is only relevant for start types other than WhenReportLoads.
        /// </summary>
        private String _autoRefreshIntervalStart = "12:00";
        /// <summary>
        /// The interpolation settings below are stored and exposed only. This class performs no
        /// interpolation itself.
        /// </summary>
        private Boolean _autoRefreshInterpolate = false;
        private Boolean _autoRefreshContinousEmulation = false;
        /// <summary>
        /// The default range runs from 500 to 3000. Each bound has its own setter, and neither
        /// setter compares it with the other bound.
        /// </summary>
        private int _autoRefreshInterpolateRandomMin = 500;
        private int _autoRefreshInterpolateRandomMax = 3000;

        /// <summary>
        /// The default is 1.001. It is exposed unchanged through
        /// AutoRefreshInterpolateInitialDeltaEstimate.
        /// </summary>
        private double _autoRefreshInterpolateInitialDeltaEstimate = 1.001;
        /// <summary>
        /// Null until first read, at which point the getter replaces it with an empty ResultSlice.
        /// </summary>
        private ResultSlice _autoRefreshInterpolateInitialDeltaRowSection = null;


        /// <summary>
        /// An empty string by default. The value is stored as given, with no parsing in this class.
        /// </summary>
        private String _autoRefreshInterpolateShares = "";
        private bool _visualizeAutoRefreshCountdown = false;

        /// <summary>
        /// Starts at the enum's zero value. The setter only raises notifications when a different
        /// value arrives, but it records OriginalCachePolicy on its first call either way.
        /// </summary>
        private global::Pellalix.Common.QueryResultCacheType cachePolicy;
        /// <summary>
        /// Null means no CachePolicy assignment has happened yet. The first assignment fills it,
        /// and later ones leave it alone.
        /// </summary>
        private global::Pellalix.Common.QueryResultCacheType? _originalCachePolicy = null;
        /// <summary>
        /// The default cache duration is 60. The unit depends on whoever consumes it.
        /// </summary>
        private int cacheDuration = 60;
        /// <summary>
        /// Both flags default to false and are exposed through notifying properties further down.
        /// </summary>
        private Boolean hasDefaultCacheProperties = false;
        private Boolean refreshAfterExpiration = false;

        /// <summary>
        /// Tile sizes are kept as strings and default to empty. Any interpretation of the text
        /// happens outside this class.
        /// </summary>
        private string _tileWidth = String.Empty;
        private string _tileHeight = String.Empty;

        /// <summary>
        /// An empty message by default, while ShowCustomLoadingMessage defaults to true. The flag
        /// and the text are set separately.
        /// </summary>
        private string _customLoadingMessage = String.Empty;

        private Boolean _showCustomLoadingMessage = true;
        private string _loadingOverlayColor = String.Empty;



        /// <summary>
        /// QueryID and the stored QueryLastSaved start empty. The QueryLastSaved getter falls back
        /// to Query.LastSaved while this field is empty.
        /// </summary>
        private string _queryId = String.Empty;
        private string _queryLastSaved = String.Empty;

        /// <summary>
        /// The toolbar defaults are a Chart icon, an empty tooltip and margin, and a horizontal
        /// toolbar aligned top right.
        /// </summary>
        private ToolbarIcon _customToolbarIcon = ToolbarIcon.Chart;
        private String _customToolbarIconTooltip = "";
        /// <summary>
        /// All of these toolbar layout settings are free-form strings. Setters accept any text,
        /// including null, and store it unchanged.
        /// </summary>
        private String _toolbarMargin = "";
        private String _toolbarOrientation = "Horizontal";
        private String _toolbarHorizontalAlignment = "Right";
        private String _toolbarVerticalAlignment = "Top";
        private String _toolbarOpacity = "";
        /// <summary>
        /// The colour strings use the #AARRGGBB form. An alpha of 00 makes the toolbar background,
        /// shadow and border fully transparent by default.
        /// </summary>
        private String _toolbarBackgroundColor = "#00000000";

        private String _toolbarShadowColor = "#00000000";
        private String _toolbarBorderColor = "#00000000";
        private String _toolbarBorderThickness = "0";



        /// <summary>
        /// The export-related flags below default to true, except where a field says otherwise.
        /// </summary>
        private Boolean _cacheFormatsOnExport = true;

        /// <summary>
        /// An empty string by default, meaning no character has been configured. The value is
        /// stored as given.
        /// </summary>
        private string _excelDecimalCharacter = String.Empty;
        private string _helpHtmlDocumentID = String.Empty;

        /// <summary>
        /// Both flags default to true and are written as XML attributes through their properties.
        /// </summary>
        private Boolean _exportStatusTrendGraphicsToExcel = true;
        private Boolean _exportFilterInformationToExcel = true;

        private Boolean _showInformation = true;


        /// <summary>
        /// Both scrollbars default to Visible. Their properties write them as XML elements.
        /// </summary>
        private global::Pellalix.Common.ScrollbarVisibility _horizontalScrollbarVisbility = global::Pellalix.Common.ScrollbarVisibility.Visible;
        private global::Pellalix.Common.ScrollbarVisibility _verticalScrollbarVisbility = global::Pellalix.Common.ScrollbarVisibility.Visible;

        /// <summary>
        /// The default instruction text, used until CopilotInstructions is assigned.
        /// </summary>
        private string copilotInstructions ="Summarize the contents of this report";

        /// <summary>
        /// Ignored by the XML, JSON and BSON serializers, so it is computed on read and never
        /// stored.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            // A fixed value for all reports. It sets where reports fall relative to other entity
            // types that use UpdateOrder.
            get { return 600; }
        }

        /// <summary>
        /// Always returns PellalixEntityType.Report for this class. The property is excluded from
        /// all three serializers.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get { return PellalixEntityType.Report; }
        }

        /// <summary>
        /// XmlSerializer skips this property because it has no setter and no Xml attribute.
        /// </summary>
        public string DescriptionWithExplanation
        {
            get
            {
                // A blank or whitespace-only description falls back to a fixed HTML placeholder,
                // so the result is never empty.
                if (!String.IsNullOrWhiteSpace(Description))
                    return Description;
                else
                    return "<p style = \"font-family:segoe ui; font-size:12px;\">&lt;No info to show for Report&gt;</p>";
            }
        }
    

        /// <summary>
        /// This is kept in memory only and is never saved with the report.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public Boolean ShowAutoRefresh { get; set; }
     
        /// <summary>
        /// The Query that the report uses to retrieve data
        /// </summary>
        /// 
        [XmlElement("Query")]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public DBQuery.Definition.CommonQueryDefinition Query
        {
            // Only XML stores the query. JSON and BSON ignore it, so documents written with those
            // serializers carry no Query.
            get { return _query; }
            set 
            {
                // A replacement query with the same ID as the current one is still stored, but no
                // change notification is raised. Only a switch to a different query, or to or from
                // null, notifies listeners.
                if (_query != value)
                {
                    bool isDirty = true;
                    // The ID comparison runs only when both old and new queries exist. A null on
                    // either side leaves isDirty true.
                    if (_query != null && value != null)
                    {
                        if (_query.ID == value.ID)
                        {
                            isDirty = false;
                        }
                    }
                    // The field is assigned before the notification, so handlers that read Query
                    // see the new instance.
                    _query = value;
                    if (isDirty)
                    {
                        RaisePropertyChanged("Query"); 
                    }
                }
            }
        }

        /// <summary>
        /// A new list is built on every get, so changes to it are not kept. The result is null when
        /// the query is missing or is neither MDX nor DAX.
        /// </summary>
        [XmlArray("AlternativeAxes")]
        public List<AlternativeAxisDefinition> AlternativeAxes
        {
            // It is marked XmlArray, yet it is computed from Query on every read and has no
            // setter.
            get {
                List<AlternativeAxisDefinition> lstAA = null;
                // The MDX branch copies each AlternativeAxis field for field, keeping the source's
                // own ID and ValidFor values.
                if (this.Query != null && this.Query is DBQuery.Definition.QueryDefinition)
                {
                    lstAA = new List<AlternativeAxisDefinition>();

                    // A query whose AlternativeAxes is null or empty produces an empty list here,
                    // not null. For example, an MDX query with no alternative axes returns a list
                    // of count 0.
                    if (((DBQuery.Definition.QueryDefinition)this.Query).AlternativeAxes != null &&
                        ((DBQuery.Definition.QueryDefinition)this.Query).AlternativeAxes.Count > 0)
                    {
                        foreach (DBQuery.Definition.AlternativeAxis aa in ((DBQuery.Definition.QueryDefinition)this.Query).AlternativeAxes)
                        {
                            // DisabledWhen is copied into a new list with ToList, so later edits
                            // to the returned definition do not touch the query's list.
                            lstAA.Add(new AlternativeAxisDefinition()
                            {
                                ID = aa.ID,
                                Name = aa.Name,
                                Caption = aa.Caption,
                                Description = aa.Description,
                                IsDefault = aa.IsDefault,
                                ValidFor = aa.ValidFor,
                                PreventIndent = aa.PreventIndent,
                                DrilldownEnabled = aa.DrilldownEnabled,
                                SortEnabled = aa.SortEnabled,
                                DisableClientSideSort = aa.DisableClientSideSort,
                                HierarchicalSorting = aa.HierarchicalSorting,
                                DisabledWhen = aa.DisabledWhen.ToList()
                            });
                        }
                    }
                }
                else if (this.Query != null && this.Query is DBQuery.Definition.DaxQueryDefinition)
                {
                    // For DAX the axes come from the query's column and row axes, columns first.
                    // Each axis Name is used as its ID, and ValidFor is set by the list the axis
                    // came from.
                    lstAA = new List<AlternativeAxisDefinition>();

                    // Column axes are added first. A null or empty ColumnAxes adds nothing, and
                    // the list stays non-null.
                    if (((DBQuery.Definition.DaxQueryDefinition)this.Query).ColumnAxes != null &&
                        ((DBQuery.Definition.DaxQueryDefinition)this.Query).ColumnAxes.Count > 0)
                    {
                        foreach (DBQuery.State.Dax.DaxDefinitionAxis aa in ((DBQuery.Definition.DaxQueryDefinition)this.Query).ColumnAxes)
                        {
                            lstAA.Add(new AlternativeAxisDefinition()
                            {
                                ID = aa.Name,
                                Name = aa.Name,
                                Caption = aa.Caption,
                                Description = aa.Description,
                                IsDefault = aa.IsDefault,
                                ValidFor = DBQuery.Definition.ValidAxisType.Columns,
                                PreventIndent = aa.PreventIndent,
                                DrilldownEnabled = aa.DrilldownEnabled,
                                SortEnabled = aa.SortEnabled,
                                DisableClientSideSort = aa.DisableClientSideSort,
                                HierarchicalSorting = aa.HierarchicalSorting,
                            });
                        }
                    }

                    // Row axes are appended after the columns. For example, two column axes and
                    // one row axis produce three definitions: Columns, Columns, then Rows.
                    if (((DBQuery.Definition.DaxQueryDefinition)this.Query).RowAxes != null &&
                     ((DBQuery.Definition.DaxQueryDefinition)this.Query).RowAxes.Count > 0)
                    {
                        foreach (DBQuery.State.Dax.DaxDefinitionAxis aa in ((DBQuery.Definition.DaxQueryDefinition)this.Query).RowAxes)
                        {
                            lstAA.Add(new AlternativeAxisDefinition()
                            {
                                ID = aa.Name,
                                Name = aa.Name,
                                Caption = aa.Caption,
                                Description = aa.Description,
                                IsDefault = aa.IsDefault,
                                ValidFor = DBQuery.Definition.ValidAxisType.Rows,
                                PreventIndent = aa.PreventIndent,
                                DrilldownEnabled = aa.DrilldownEnabled,
                                SortEnabled = aa.SortEnabled,
                                DisableClientSideSort = aa.DisableClientSideSort,
                                HierarchicalSorting = aa.HierarchicalSorting,
                            });
                        }
                    }
                }

                // Null is returned only when the query is missing or is neither of the two types
                // checked above.
                return lstAA;
            }
        }

        /// <summary>
        /// Serialized as an XML element and, through JsonProperty, as a JSON property of the same
        /// name.
        /// </summary>
        [XmlElement("ForcedSubCubeProperties")]
        [JsonProperty("ForcedSubCubeProperties")]
        public ForcedSubCubeProperties ForcedSubCubeProperties 
        { 
            get 
            {
                // Created on first access and subscribed for dirty tracking, so callers never see
                // null from this getter.
                if (_forcedSubCubeProperties == null)
                {
                    _forcedSubCubeProperties = new ForcedSubCubeProperties();
                    _forcedSubCubeProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged); 
                }
                return _forcedSubCubeProperties; 
            }
            set
            {
                if (_forcedSubCubeProperties != value)
                {
                    // The handler is detached from the old instance before the new one is
                    // attached, so edits to a replaced object no longer mark this report dirty.
                    if (_forcedSubCubeProperties != null)
                        _forcedSubCubeProperties.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                    _forcedSubCubeProperties = value;
                    if (_forcedSubCubeProperties != null)
                        _forcedSubCubeProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                    // The notification is raised even when the new value is null. The next read
                    // then creates and subscribes a fresh default instance.
                    RaisePropertyChanged("ForcedSubCubeProperties");
                }
            }
        }

        /// <summary>
        /// When a query is present, the type comes from the query class: "mdx", "sql", "kql" or
        /// "dax". Any other query class gives null, and the stored value is then ignored.
        /// </summary>
        [XmlIgnore]
        public string DataOriginType
        {
            // Because it is XmlIgnore, the stored fallback is not written to XML, and the result
            // for a query-backed report is always recomputed.
            get 
            {
                
                string result = null;

                if (this.Query != null)
                {
                    if (this.Query is DBQuery.Definition.QueryDefinition)
                        result = "mdx";
                    else if (this.Query is DBQuery.Definition.DatabaseQueryDefinition)
                        result = "sql";
                    else if (this.Query is DBQuery.Definition.AppInsightsQueryDefinition)
                        result = "kql";
                    else if (this.Query is DBQuery.Definition.DaxQueryDefinition)
                        result = "dax";

                    return result;
                }
                    // The stored value is used only when there is no query.
                    return _dataOriginType; 
            }
            // The setter stores the value without raising any notification, unlike most setters in
            // this class.
            set { _dataOriginType = value; }

        }

        #region Query properties

        /// <summary>
        /// XmlIgnore applies, so the explicit override is not written to XML and is lost across an
        /// XML round trip.
        /// </summary>
        [XmlIgnore]
        public Boolean CanBeClientSorted
        {
            get 
            {
                // Resolution order: an explicit value wins, then the MDX query's setting, and
                // otherwise true.
                Boolean result = true;
                // For example, with _canBeClientSorted set to false and an MDX query whose
                // CanBeClientSorted is true, the result is false. With the field null, the result
                // is true.
                if (_canBeClientSorted != null)
                {
                    result = (Boolean)_canBeClientSorted;
                }                
                else 
                if (this.Query != null && this.Query is DBQuery.Definition.QueryDefinition)
                {
                    result = ((DBQuery.Definition.QueryDefinition)this.Query).CanBeClientSorted;
                }
                return result;
            }
            // The property type is non-nullable, so once set, the override cannot be cleared back
            // to null through this setter.
            set 
            { 

                _canBeClientSorted = value;
            }
        }

        /// <summary>
        /// This follows the same override-then-query pattern as CanBeClientSorted, with one extra
        /// DAX branch.
        /// </summary>
        [XmlIgnore]
        public bool HierarchicalSorting
        {
            get
            {
                // Resolution order: an explicit value wins, then the MDX query properties or the
                // DAX query, and otherwise true.
                bool result = true;
                if (_hierarchicalSorting != null)
                {
                    result = (bool)_hierarchicalSorting;
                }
                else if (this.Query != null && this.Query is DBQuery.Definition.QueryDefinition)
                {
                    // MDX keeps this flag in QueryProperties, while DAX keeps it directly on the
                    // query. SQL and KQL queries fall through to the default true.
                    result = ((DBQuery.Definition.QueryDefinition)this.Query).QueryProperties.HierarchicalSorting;
                }
                else if (this.Query != null && this.Query is DBQuery.Definition.DaxQueryDefinition)
                {
                    result = ((DBQuery.Definition.DaxQueryDefinition)this.Query).HierarchicalSorting;
                }
                return result;
            }
            set
            {
                _hierarchicalSorting = value;
            }
        }

        /// <summary>
        /// XmlIgnore applies, so only the query's connection survives an XML round trip. A report
        /// without a query loses its stored connection there.
        /// </summary>
        [XmlIgnore]
        public String ConnectionID
        {
            get 
            {
          
                // While a query is attached it supplies the connection, and a value set here has
                // no effect until the query is removed.
                if (this.Query != null )
				{
						return this.Query.ConnectionID;
				}
				else
				{
						return _connectionId; 
				}
            }
            // The setter stores the value silently. A binding to ConnectionID is not told about
            // the change.
            set { _connectionId = value; }
        }

        /// <summary>
        /// Only an MDX query (QueryDefinition) answers this. DAX, SQL and KQL reports return the
        /// stored _cubeName even though a query is attached.
        /// </summary>
        [XmlIgnore]
        public String CubeName
        {
            get 
            { 
                // Only an MDX query supplies the cube name. Other query types fall back to the
                // stored value.
                if (this.Query != null && this.Query is DBQuery.Definition.QueryDefinition)
                {
                    return ((DBQuery.Definition.QueryDefinition)this.Query).CubeName;
                }
                else
                    return _cubeName; 
            }
            // The setter stores the value silently, and it is not written to XML because the
            // property is XmlIgnore.
            set { _cubeName = value; }
        }

        /// <summary>
        /// From here on, most properties follow one pattern: the field is compared with the new
        /// value, and the field is set and notified only on a difference, so reassigning the same
        /// value is silent.
        /// </summary>
        [XmlAttribute("TileWidth")]
        public string TileWidth
        {
            get { return _tileWidth; }
            set { 
                if (_tileWidth != value) { 
                    _tileWidth = value; 
                    RaisePropertyChanged("TileWidth"); }             
            }
        }

        /// <summary>
        /// Like TileWidth, this is an XML attribute holding free text, for example "300" or an
        /// empty string.
        /// </summary>
        [XmlAttribute("TileHeight")]
        public string TileHeight
        {
            get { return _tileHeight; }
            set
            {
                if (_tileHeight != value)
                {
                    _tileHeight = value;
                    RaisePropertyChanged("TileHeight");
                }
            }
        }


        [XmlAttribute("CustomLoadingMessage")]
        public string CustomLoadingMessage
        {
            get { return _customLoadingMessage; }
            set { 
                if (_customLoadingMessage != value) { 
                    _customLoadingMessage = value; 
                    RaisePropertyChanged("CustomLoadingMessage"); }
            }
        }

        /// <summary>
        /// Defaults to true, so a non-empty CustomLoadingMessage is shown unless this flag is
        /// turned off.
        /// </summary>
        [XmlAttribute("ShowCustomLoadingMessage")]
        public bool ShowCustomLoadingMessage
        {
            get { return _showCustomLoadingMessage; }
            set 
            { 
                if (_showCustomLoadingMessage != value)
                {
                    _showCustomLoadingMessage = value;
                    RaisePropertyChanged("ShowCustomLoadingMessage");
                }
            }
        }



        /// <summary>
        /// An empty string by default. Any colour text is accepted and stored unchanged.
        /// </summary>
        [XmlAttribute("LoadingOverlayColor")]
        public string LoadingOverlayColor
        {
            get { return _loadingOverlayColor; }
            set
            {
                if (_loadingOverlayColor != value)
                {
                    _loadingOverlayColor = value;
                    RaisePropertyChanged("LoadingOverlayColor");
                }
            }
        }

        


        /// <summary>
        /// Setting QueryID does not load or change Query. The two are kept independently in this
        /// class.
        /// </summary>
        [XmlAttribute("QueryID")]
        public String QueryID 
        { 
            get { return _queryId; }
            set 
            {
                if (_queryId != value)
                {
                    _queryId = value;
                    RaisePropertyChanged("QueryID");
                }
            }
        }

        /// <summary>
        /// It is written as an XML attribute, which holds the stored field's value, not the
        /// fallback from the query.
        /// </summary>
        [XmlAttribute("QueryLastSaved")]
        public String QueryLastSaved
        {
            get
            {
                // A stored timestamp takes precedence over the query's own LastSaved. An empty
                // stored value falls through to the query, and then to an empty string.
                if (!String.IsNullOrEmpty(_queryLastSaved))
                {
                    return _queryLastSaved;
                }
                else if (Query != null)
                {
                    return Query.LastSaved;
                }
                else
                {
                    return "";
                }
            }
            // Assigning an empty string turns the getter's fallback back on, so Query.LastSaved
            // shows through again.
            set 
            {
                if (_queryLastSaved != value)
                {
                    _queryLastSaved = value;
                    RaisePropertyChanged("QueryLastSaved");
                }
            }
        }

        /// <summary>
        /// An XML element wrapping a nullable int. It stays empty when no timeout was ever set.
        /// </summary>
        [XmlElement("ExecutionTimeout")]
        public Nullable<int> ExecutionTimeout
        {
            get
            {
                // A non-null timeout on the query overrides the value stored on the report.
                if (Query != null)
                {
                    // For example, with a report value of 30: a query timeout of null gives 30,
                    // and a query timeout of 120 gives 120. Without a query, the result is 30.
                    if (Query.ExecutionTimeout != null)
                    {
                        return Query.ExecutionTimeout;
                    }
                }
                return executionTimeout;
            }
            set
            {
                executionTimeout = value;
            }
        }

        /// <summary>
        /// Written as an XML element, but XML serialization reads the getter. With a query
        /// attached, it writes the query's value, not the stored one.
        /// </summary>
        [XmlElement("DisableClientSideSort")]
        public Boolean DisableClientSideSort
        {
            get
            {
                // Any attached query decides this, even when its value is false, so the stored
                // value applies only without a query.
                if (Query != null)
                {
                    return Query.DisableClientSideSort;
                }
                return disableClientSideSort;
            }
            // The setter stores silently. The stored value becomes visible only when Query is
            // null.
            set
            {
                disableClientSideSort = value;
            }
        }

        /// <summary>
        /// A plain auto-property that stays null until assigned. It has no lazy creation and no
        /// notification.
        /// </summary>
        [XmlArray("RowRepeaters")]
        public List<object> RowRepeaters { get; set; }
        #endregion

        #region Containers

        /// <summary>
        /// XmlIgnore applies, so containers are not part of the XML form of the report.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Containers.ReportContainer> ReportContainers
        {
            get 
            {
                if (_reportContainers == null)
                {
                    _reportContainers = new ObservableCollection<Containers.ReportContainer>();
                }
                return _reportContainers; 
            }
            // The setter always raises the notification, even for the same instance, and it
            // accepts null. The next read then creates an empty collection.
            set 
            { 
                _reportContainers = value;
                RaisePropertyChanged("ReportContainers");
            }
        }

        #endregion

        /// <summary>
        /// Defaults to ToolbarIcon.Chart and is written as an XML attribute.
        /// </summary>
        [XmlAttribute("CustomToolbarIcon")]
        public ToolbarIcon CustomToolbarIcon
        {
            get { return _customToolbarIcon; }
            set 
            { 
                if (_customToolbarIcon != value)
                {
                    _customToolbarIcon = value;
                    RaisePropertyChanged("CustomToolbarIcon");           
                }
            }

            
        }

        /// <summary>
        /// Written as an XML element. Null is allowed and means no custom action is configured.
        /// </summary>
        [XmlElement("CustomToolbarClickAction")]
        public ReportClickAction CustomToolbarClickAction 
        {
            get { return _customToolbarClickAction; }
            set
            {
                if (_customToolbarClickAction != value)
                {
                    _customToolbarClickAction = value;
                    // The handler is attached only to a non-null new action. Inner edits are then
                    // raised as "CustomToolbarClickAction" on the report.
                    if (_customToolbarClickAction != null)
                    {
                        _customToolbarClickAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_customToolbarClickAction_PropertyChanged);
                    }
                    RaisePropertyChanged("CustomToolbarClickAction");
                }
            }       
        
        }


        /// <summary>
        /// Re-raises the report's own property name, so a binding to CustomToolbarClickAction
        /// refreshes when the action's inner properties change. It does not set IsDirty.
        /// </summary>
        void _customToolbarClickAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("CustomToolbarClickAction");
        }

        /// <summary>
        /// This works the same way as CustomToolbarClickAction but serves the info toolbar button,
        /// and it has its own relay handler below.
        /// </summary>
        [XmlElement("InfoToolbarClickAction")]
        public ReportClickAction InfoToolbarClickAction
        {
            get { return _infoToolbarClickAction; }
            set
            {
                if (_infoToolbarClickAction != value)
                {
                    _infoToolbarClickAction = value;
                    if (_infoToolbarClickAction != null)
                    {
                        _infoToolbarClickAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_infoToolbarClickAction_PropertyChanged);
                    }
                    RaisePropertyChanged("InfoToolbarClickAction");
                }
            }
        }


        /// <summary>
        /// This relays inner edits under "InfoToolbarClickAction" and, like the custom action
        /// handler, leaves IsDirty untouched.
        /// </summary>
        void _infoToolbarClickAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("InfoToolbarClickAction");
        }

        [XmlAttribute("CustomToolbarIconTooltip")]
        public String CustomToolbarIconTooltip
        {
            get { return _customToolbarIconTooltip; }
            set 
            { 
                if (_customToolbarIconTooltip != value)
                {
                    _customToolbarIconTooltip = value;
                    RaisePropertyChanged("CustomToolbarIconTooltip");
                }
            }
        }
        
        
        [XmlAttribute("ToolbarMargin")]
        public String ToolbarMargin
        {
            get { return _toolbarMargin; }
            set 
            { 
                if (_toolbarMargin != value)
                {
                    _toolbarMargin = value;
                    RaisePropertyChanged("ToolbarMargin");
                }
            }
        }


        
        /// <summary>
        /// Stored as free text with the default "Horizontal". Nothing here restricts it to known
        /// orientation names.
        /// </summary>
        [XmlAttribute("ToolbarOrientation")]
        public String ToolbarOrientation
        {
            get { return _toolbarOrientation; }
            set 
            {
                if (_toolbarOrientation != value)
                {
                    _toolbarOrientation = value;
                    RaisePropertyChanged("ToolbarOrientation");
                }
            }
        }

        [XmlAttribute("ToolbarHorizontalAlignment")]
        public String ToolbarHorizontalAlignment
        {
            get { return _toolbarHorizontalAlignment; }
            set 
            {
                if (_toolbarHorizontalAlignment != value)
                {
                    _toolbarHorizontalAlignment = value; 
                    RaisePropertyChanged("ToolbarHorizontalAlignment");
                }
            }
        }
        
        [XmlAttribute("ToolbarVerticalAlignment")]
        public String ToolbarVerticalAlignment
        {
            get { return _toolbarVerticalAlignment; }
            set 
            {
                if (_toolbarVerticalAlignment != value)
                {
                    _toolbarVerticalAlignment = value;
                    RaisePropertyChanged("ToolbarVerticalAlignment");
                }
            }
        }

        /// <summary>
        /// Written as an XML element, unlike the neighbouring toolbar settings, which are
        /// attributes. Renaming the attribute kind changes how saved reports are read.
        /// </summary>
        [XmlElement("ToolbarOpacity")]
        public String ToolbarOpacity
        {
            get { return _toolbarOpacity; }
            set 
            {
                if (_toolbarOpacity != value)
                {
                    _toolbarOpacity = value;
                    RaisePropertyChanged("ToolbarOpacity");
                }
            }
        }

        /// <summary>
        /// The colour setters compare strings exactly, so "#00000000" and "#00000000 " count as
        /// different values and trigger a notification.
        /// </summary>
        [XmlAttribute("ToolbarBackgroundColor")]
        public String ToolbarBackgroundColor
        {
            get { return _toolbarBackgroundColor; }
            set 
            {
                if (_toolbarBackgroundColor != value)
                {
                    _toolbarBackgroundColor = value;
                    RaisePropertyChanged("ToolbarBackgroundColor");
                }
            }
        }
        
        [XmlAttribute("ToolbarShadowColor")]     
        public String ToolbarShadowColor
        {
            get { return _toolbarShadowColor; }
            set 
            {
                if (_toolbarShadowColor != value)
                {
                    _toolbarShadowColor = value;
                    RaisePropertyChanged("ToolbarShadowColor");
                }
            }
        }

        [XmlAttribute("ToolbarBorderColor")] 
        public String ToolbarBorderColor
        {
            get { return _toolbarBorderColor; }
            set 
            {
                if (_toolbarBorderColor != value)
                {
                    _toolbarBorderColor = value;
                    RaisePropertyChanged("ToolbarBorderColor");
                }
            }
        }

        
        /// <summary>
        /// Stored as a string with the default "0". It is not parsed into a number here.
        /// </summary>
        [XmlAttribute("ToolbarBorderThickness")]
        public String ToolbarBorderThickness
        {
            get { return _toolbarBorderThickness; }
            set 
            {
                if (_toolbarBorderThickness != value)
                {
                    _toolbarBorderThickness = value;
                    RaisePropertyChanged("ToolbarBorderThickness");
                }
            }
        }

        /// <summary>
        /// The display flags below all follow the compare-then-notify pattern and are written as
        /// XML attributes named after their properties.
        /// </summary>
        [XmlAttribute("ShowHeader")]
        public Boolean ShowHeader
        {
            get { return _showHeader; }
            set 
            { 
                if (_showHeader != value)
                {
                    _showHeader = value;
                    RaisePropertyChanged("ShowHeader");
                }
            }
        }

        [XmlAttribute("ShowCustomToolbarIcon")]
        public Boolean ShowCustomToolbarIcon
        {
            get { return _showCustomToolbarIcon; }
            set 
            {
                if (_showCustomToolbarIcon != value)
                {
                    _showCustomToolbarIcon = value;
                    RaisePropertyChanged("ShowCustomToolbarIcon");
                }
            }
        }

        [XmlAttribute("ShowPrint")]
        public Boolean ShowPrint
        {
            get { return _showPrint; }
            set 
            {
                if (_showPrint != value)
                {
                    _showPrint = value;
                    RaisePropertyChanged("ShowPrint");
                }
            }
        }

        [XmlAttribute("ShowExcel")]
        public Boolean ShowExcel
        {
            get { return _showExcel; }
            set 
            {
                if (_showExcel != value)
                {
                    _showExcel = value;
                    RaisePropertyChanged("ShowExcel");
                }
            }
        }

        [XmlAttribute("ShowFilters")]
        public Boolean ShowFilters
        {
            get { return showFilters; }
            set 
            {
                if (showFilters != value)
                {
                    showFilters = value;
                    RaisePropertyChanged("ShowFilters");
                }
            }
        }

        /// <summary>
        /// This property still reads and writes the field marked [Obsolete] above, and stays in the
        /// XML as an attribute.
        /// </summary>
        [XmlAttribute("ShowYammer")]
        public Boolean ShowYammer
        {
            get { return _showYammer; }
            set 
            {
                if (_showYammer != value)
                {
                    _showYammer = value;
                    RaisePropertyChanged("ShowYammer");
                }
            }
        }

        [XmlAttribute("ShowFeed")]
        public Boolean ShowFeed
        {
            get { return showFeed; }
            set 
            {
                if (showFeed != value)
                {
                    showFeed = value;
                    RaisePropertyChanged("ShowFeed");
                }
            }
        }

        /// <summary>
        /// Defaults to true. Like the other export options, it is only stored and exposed here.
        /// </summary>
        [XmlAttribute("CacheFormatsOnExport")]
        public Boolean CacheFormatsOnExport
        {
            get { return _cacheFormatsOnExport; }
            set
            {
                if (_cacheFormatsOnExport != value)
                {
                    _cacheFormatsOnExport = value;
                    RaisePropertyChanged("CacheFormatsOnExport");
                }
            }
        }

        /// <summary>
        /// Empty by default. The value is passed through as a string, and any character choice is
        /// made by its consumers.
        /// </summary>
        [XmlAttribute("ExcelDecimalCharacter")]
        public string ExcelDecimalCharacter
        {
            get { return _excelDecimalCharacter; }
            set
            {
                if (_excelDecimalCharacter != value)
                {
                    _excelDecimalCharacter = value;
                    RaisePropertyChanged("ExcelDecimalCharacter");
                }
            }
        }

        /// <summary>
        /// An empty ID by default. Setting it does not check that the document exists.
        /// </summary>
        [XmlAttribute("HelpHtmlDocumentID")]
        public string HelpHtmlDocumentID
        {
            get { return _helpHtmlDocumentID; }
            set
            {
                if (_helpHtmlDocumentID != value)
                {
                    _helpHtmlDocumentID = value;
                    RaisePropertyChanged("HelpHtmlDocumentID");
                }
            }
        }

        [XmlAttribute("ExportStatusTrendGraphicsToExcel")]
        public Boolean ExportStatusTrendGraphicsToExcel
        {
            get { return _exportStatusTrendGraphicsToExcel; }
            set 
            {
                if (_exportStatusTrendGraphicsToExcel != value)
                {
                    _exportStatusTrendGraphicsToExcel = value;
                    RaisePropertyChanged("ExportStatusTrendGraphicsToExcel");
                }
            }
        }

        [XmlAttribute("ExportFilterInformationToExcel")]
        public Boolean ExportFilterInformationToExcel
        {
            get { return _exportFilterInformationToExcel; }
            set 
            {
                if (_exportFilterInformationToExcel != value)
                {
                    _exportFilterInformationToExcel = value;
                    RaisePropertyChanged("ExportFilterInformationToExcel");
                }
            }
        }

        /// <summary>
        /// Defaults to true, unlike most show flags in this class, which default to false.
        /// </summary>
        [XmlAttribute("ShowToggleChart")]
        public Boolean ShowToggleChart
        {
            get { return _showToggleChart; }
            set 
            {
                if (_showToggleChart != value)
                {
                    _showToggleChart = value;
                    RaisePropertyChanged("ShowToggleChart");
                }
            }
        }

        [XmlAttribute("ShowRefresh")]
        public Boolean ShowRefresh
        {
            get { return _showRefresh; }
            set 
            {
                if (_showRefresh != value)
                {
                    _showRefresh = value;
                    RaisePropertyChanged("ShowRefresh");
                }
            }
        }

        [XmlAttribute("ShowZoom")]
        public Boolean ShowZoom
        {
            get { return _showZoom; }
            set 
            {
                if (_showZoom != value)
                {
                    _showZoom = value;
                    RaisePropertyChanged("ShowZoom");
                }
            }
        }

        [XmlAttribute("ShowInformation")]
        public Boolean ShowInformation
        {
            get { return _showInformation; }
            set 
            {
                if (_showInformation != value)
                {
                    _showInformation = value;
                    RaisePropertyChanged("ShowInformation");
                }
            }
        }

        /// <summary>
        /// Off by default. Like EnableMaximize below, it only stores the flag and notifies on
        /// change.
        /// </summary>
        [XmlAttribute("ShowDevTools")]
        public Boolean ShowDevTools
        {
            get
            {
                return _showDevTools;
            }
            set
            {
                if (_showDevTools != value)
                {
                    _showDevTools = value;
                    RaisePropertyChanged("ShowDevTools");
                }
            }
        }

        [XmlAttribute("EnableMaximize")]
        public Boolean EnableMaximize
        {
            get
            {
                return _enableMaximize;
            }
            set
            {
                if (_enableMaximize != value)
                {
                    _enableMaximize = value;
                    RaisePropertyChanged("EnableMaximize");
                }
            }
        }

        /// <summary>
        /// The header menu flags below are plain booleans with the same compare-then-notify setter.
        /// </summary>
        [XmlAttribute("CollapseHeaderMenu")]
        public bool CollapseHeaderMenu
        {
            get { return _collapseHeaderMenu; }
            set
            {
                if (_collapseHeaderMenu != value)
                {
                    _collapseHeaderMenu = value;
                    RaisePropertyChanged("CollapseHeaderMenu");
                }
            }
        }

        /// <summary>
        /// When set, it only stores the flag. This class never consults it.
        /// </summary>
        [XmlAttribute("SuppressExecutionDeniedMessage")]
        public bool SuppressExecutionDeniedMessage
        {
            get { return suppressExecutionDeniedMessage; }
            set
            {
                if (suppressExecutionDeniedMessage != value)
                {
                    suppressExecutionDeniedMessage = value;
                    RaisePropertyChanged("SuppressExecutionDeniedMessage");
                }
            }
        }

        /// <summary>
        /// Defaults to true. ShowGridLines and ShowDebugInfo below default to false.
        /// </summary>
        [XmlAttribute("ShowRegions")]
        public Boolean ShowRegions
        {
            get { return _showRegions; }
            set 
            {
                if (_showRegions != value)
                {
                    _showRegions = value;
                    RaisePropertyChanged("ShowRegions");
                }
            }
        }

        [XmlAttribute("ShowGridLines")]
        public Boolean ShowGridLines
        {
            get { return _showGridLines; }
            set 
            {
                if (_showGridLines != value)
                {
                    _showGridLines = value;
                    RaisePropertyChanged("ShowGridLines");
                }
            }
        }

        [XmlAttribute("ShowDebugInfo")]
        public Boolean ShowDebugInfo
        {
            get { return _showDebugInfo; }
            set
            {
                if (_showDebugInfo != value)
                {
                    _showDebugInfo = value;
                    RaisePropertyChanged("ShowDebugInfo");
                }
            }
        }

        /// <summary>
        /// Both scrollbar settings are XML elements holding the ScrollbarVisibility enum, and both
        /// default to Visible.
        /// </summary>
        [XmlElement("HorizontalScrollBarVisibility")]
        public global::Pellalix.Common.ScrollbarVisibility HorizontalScrollBarVisibility
        {
            get { return _horizontalScrollbarVisbility; }
            set 
            {
                if (_horizontalScrollbarVisbility != value)
                {
                    _horizontalScrollbarVisbility = value;
                    RaisePropertyChanged("HorizontalScrollBarVisibility");
                }
            }
        }

        [XmlElement("VerticalScrollBarVisibility")]
        public global::Pellalix.Common.ScrollbarVisibility VerticalScrollBarVisibility 
        {
            get { return _verticalScrollbarVisbility; }
            set 
            {
                if (_verticalScrollbarVisbility != value)
                {
                    _verticalScrollbarVisbility = value;
                    RaisePropertyChanged("VerticalScrollBarVisibility");
                }
            }
        }



        /// <summary>
        /// With no Xml attribute, XmlSerializer writes this as an element named AllowFeedback. It
        /// defaults to true.
        /// </summary>
        public bool AllowFeedback
        {
            get { return _allowFeedback; }
            set 
            { 
                if (_allowFeedback != value)
                {
                    _allowFeedback = value; 
                    RaisePropertyChanged("AllowFeedback");
                }
            }
        }

        /// <summary>
        /// Off by default. This class only stores the flag and raises
        /// "AlwaysRequestColumnDefinitions" when it changes.
        /// </summary>
        public bool AlwaysRequestColumnDefinitions
        {
            get
            {
                return alwaysRequestColumnDefinitions;
            }
            set
            {
                if (alwaysRequestColumnDefinitions != value)
                {
                    alwaysRequestColumnDefinitions = value;
                    RaisePropertyChanged("AlwaysRequestColumnDefinitions");
                }
            }
        }

        /// <summary>
        /// This flag is independent of CopilotInstructions. Turning it off leaves the stored
        /// instructions unchanged.
        /// </summary>
        public bool EnablePellalixCopilot
        {
            get
            {
                return enablePellalixCopilot;
            }
            set
            {
                if (enablePellalixCopilot != value)
                {
                    enablePellalixCopilot = value;
                    RaisePropertyChanged("EnablePellalixCopilot");
                }
            }
        }

        /// <summary>
        /// This holds the default prompt text from the field above until it is replaced. Any
        /// string, including empty, is accepted.
        /// </summary>
        public string CopilotInstructions 
        {
            get
            {
                return copilotInstructions;
            }
            set
            {
                if (copilotInstructions != value)
                {
                    copilotInstructions = value;
                    RaisePropertyChanged("CopilotInstructions");
                }
            }
        }



        /// <summary>
        /// Stored as a double and compared exactly in the setter, so 0.2 and 0.20000001 count as
        /// different values.
        /// </summary>
        [XmlAttribute("ShadowOpacity")]
        public double ShadowOpacity
        {
            get { return _shadowOpacity; }
            set 
            {
                if (_shadowOpacity != value)
                {
                    _shadowOpacity = value;
                    RaisePropertyChanged("ShadowOpacity");
                }
            }
        }
        /// <summary>
        /// The backing fields below are declared next to their properties. Their initial values are
        /// the defaults used when the serialized data omits them.
        /// </summary>
        private double _shadowOpacity = 0.2;


        /// <summary>
        /// Empty by default, which leaves the font unset on the report.
        /// </summary>
        [XmlAttribute("FontFamily")]
        public String FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (_fontFamily != value)
                {
                    _fontFamily = value;
                    RaisePropertyChanged("FontFamily");
                }
            }
        }
        private String _fontFamily = string.Empty;

        /// <summary>
        /// Serialized under the element name IncludeFiltersInExcel, which differs from the property
        /// name. Renaming either side changes which saved value is read back.
        /// </summary>
        [XmlElement("IncludeFiltersInExcel")]
        public Boolean IncludeTitleInExcel
        {
            get { return _includeTitleInExcel; }
            set 
            {
                if (_includeTitleInExcel != value)
                {
                    _includeTitleInExcel = value;
                    RaisePropertyChanged("IncludeTitleInExcel");
                }
            }
        }
        private Boolean _includeTitleInExcel = true;

        /// <summary>
        /// Defaults to false and is written as an XML element.
        /// </summary>
        [XmlElement("IgnoreGlobalRefresh")]
        public Boolean IgnoreGlobalRefresh
        {
            get { return _ignoreGlobalRefresh; }
            set 
            {
                if (_ignoreGlobalRefresh != value)
                {
                    _ignoreGlobalRefresh = value;
                    RaisePropertyChanged("IgnoreGlobalRefresh");
                }
            }
        }

        /// <summary>
        /// Defaults to false. Nothing in this class changes ConnectionID based on this flag.
        /// </summary>
        [XmlElement("InheritConnection")]
        public bool InheritConnection
        {
            get { return inheritConnection; }
            set 
            { 
                if (inheritConnection != value)
                {
                    inheritConnection = value;
                    RaisePropertyChanged("InheritConnection");
                }
            }
        }
        
        /// <summary>
        /// PrintProperties and NavigationProperties share properties_PropertyChanged, so inner
        /// edits in either one only set IsDirty.
        /// </summary>
        [XmlElement("PrintProperties")]
        public PrintProperties PrintProperties
        {
            get
            {
                // Created on demand, so a report loaded without print settings still returns
                // usable defaults.
                if (_printProperties == null)
                {
                    _printProperties = new PrintProperties();
                    _printProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                }
                return _printProperties;
            }
            set
            {
                if (_printProperties != value)
                {
                    // Removing with a freshly built delegate works because delegates compare equal
                    // by target and method, so the original subscription is found and dropped.
                    if (_printProperties != null)
                        _printProperties.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                    _printProperties = value;
                    if (_printProperties != null)
                        _printProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                    RaisePropertyChanged("PrintProperties");
                }
            }
        }



        /// <summary>
        /// Unlike the other property objects, the date picker uses its own handler. Inner edits
        /// both set IsDirty and are raised again under the inner property name.
        /// </summary>
        [XmlElement("DatePickerProperties")]
        public DatePickerProperties DatePickerProperties
        {
            get
            {
                // Created on demand and wired to the date picker handler, which also re-raises
                // property names.
                if (_datePickerProperties == null)
                {
                    _datePickerProperties = new DatePickerProperties();
                    _datePickerProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_datePickerProperties_PropertyChanged);
                }
                return _datePickerProperties;
            }
            set
            {
                // The old instance is unsubscribed first, then the new one is subscribed, and the
                // notification goes out last.
                if (_datePickerProperties != value)
                {
                    if (_datePickerProperties != null)
                        _datePickerProperties.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_datePickerProperties_PropertyChanged);
                    _datePickerProperties = value;
                    if (_datePickerProperties != null)
                        _datePickerProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_datePickerProperties_PropertyChanged);
                    RaisePropertyChanged("DatePickerProperties");
                }
            }
        }

        /// <summary>
        /// Removing an entry here also removes its FilterParameterAssociation. Edits to entries set
        /// IsDirty through FilterAssociationsChanged.
        /// </summary>
        [XmlArray("FilterAssociations")]
        public ObservableCollectionEx<FilterAssociation> FilterAssociations
        {
            get
            {
                // The lazily created collection is wired for removal cascading and for item-level
                // dirty tracking.
                if (_filterAssociations == null)
                {
                    _filterAssociations = new ObservableCollectionEx<FilterAssociation>();
                    _filterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_filterAssociations_CollectionChanged);
                    _filterAssociations.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(FilterAssociationsChanged);
                }
                return _filterAssociations;
            }
            // The setter stores the given collection and raises "FilterAssociations". Handler
            // wiring happens only on the getter's lazy creation path.
            set
            {
                if (_filterAssociations != value)
                {
                    _filterAssociations = value;
                    RaisePropertyChanged("FilterAssociations");
                }
            }
        }

        /// <summary>
        /// Each entry added here triggers parameter resolution against the current Query, so the
        /// matching FilterAssociation should already be in place.
        /// </summary>
        [XmlArray("FilterParameterAssociations")]
        public ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation> FilterParameterAssociations
        {
            get
            {
                if (_filterParameterAssociations == null)
                {
                    _filterParameterAssociations = new ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation>();
                    _filterParameterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_filterParameterAssociations_CollectionChanged);
                }

                return _filterParameterAssociations;

            }
            // Any non-null replacement gets the collection-changed handler, which is how Clone's
            // rebuilt list gets parameter resolution. This setter raises no property notification.
            set
            {
                if (_filterParameterAssociations != value)
                {
                    _filterParameterAssociations = value;
                    if (_filterParameterAssociations != null)
                        _filterParameterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_filterParameterAssociations_CollectionChanged);
                }
            }
        }

        /// <summary>
        /// This is the context-filter counterpart of FilterParameterAssociations. Its FilterID is
        /// matched against ContextFilterAssociation.ContextFilterID.
        /// </summary>
        [XmlArray("ContextFilterParameterAssociations")]
        public ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation> ContextFilterParameterAssociations
        {
            get
            {
                if (_contextFilterParameterAssociations == null)
                {
                    _contextFilterParameterAssociations = new ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation>();
                    _contextFilterParameterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_contextFilterParameterAssociations_CollectionChanged);
                }

                return _contextFilterParameterAssociations;

            }
            // Like the plain parameter list, the setter wires non-null replacements and raises no
            // notification.
            set
            {
                if (_contextFilterParameterAssociations != value)
                {
                    _contextFilterParameterAssociations = value;
                    if (_contextFilterParameterAssociations != null)
                        _contextFilterParameterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_contextFilterParameterAssociations_CollectionChanged);
                }
            }
        }


        /// <summary>
        /// Item edits flow to ContextFilterAssociationsChanged, which reports them as
        /// "FilterAssociations". Adds and removes reach only the empty collection handler.
        /// </summary>
        [XmlArray("ContextFilterAssociations")]
        public ObservableCollectionEx<ContextFilterAssociation> ContextFilterAssociations
        {
            get
            { 
                if (_contextFilterAssociations == null)
                {
                    _contextFilterAssociations = new ObservableCollectionEx<ContextFilterAssociation>();
                    _contextFilterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_contextFilterAssociations_CollectionChanged);
                    _contextFilterAssociations.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ContextFilterAssociationsChanged);
                }
                return _contextFilterAssociations; 
            }
            // Only CollectionChanged is attached to a replacement collection here, and its handler
            // does nothing. The notification is raised after the assignment.
            set 
            { 
                if (_contextFilterAssociations != value)
                {
                    _contextFilterAssociations = value;
                    if (_contextFilterAssociations != null)
                        _contextFilterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_contextFilterAssociations_CollectionChanged);
                    RaisePropertyChanged("ContextFilterAssociations");
                }
            }
        }

        /// <summary>
        /// Both adds and removes here raise "FreeTextFilterAssociations" through the collection
        /// handler, but neither one sets IsDirty.
        /// </summary>
        [XmlArray("FreeTextFilterAssociations")]
        public ObservableCollectionEx<FreeTextFilterAssociation> FreeTextFilterAssociations
        {
            get
            {
                if (_freeTextfilterAssociations == null)
                {
                    _freeTextfilterAssociations = new ObservableCollectionEx<FreeTextFilterAssociation>();
                    _freeTextfilterAssociations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_freeTextFilterAssociations_CollectionChanged);
                    _freeTextfilterAssociations.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(FreeTextFilterAssociationsChanged);
                }
                return _freeTextfilterAssociations;
            }
            // The setter stores the collection and notifies. Handlers are attached only when the
            // getter creates the collection itself.
            set
            {
                if (_freeTextfilterAssociations != value)
                {
                    _freeTextfilterAssociations = value;
                    RaisePropertyChanged("FreeTextFilterAssociations");
                }
            }
        }

        /// <summary>
        /// Attached to the FilterAssociations collection's PropertyChanged event. Any name outside
        /// the ignore list counts as a change that needs saving.
        /// </summary>
        private void FilterAssociationsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names in the shared ignore list (GlobalConstants.PropertyIgnore) are
            // skipped, so those changes neither notify nor mark the report dirty.
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("FilterAssociations");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Attached to the ContextFilterAssociations collection. It sets IsDirty in the same way as
        /// FilterAssociationsChanged.
        /// </summary>
        private void ContextFilterAssociationsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This is also raised as "FilterAssociations", so a single listener covers both kinds
            // of filter association.
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("FilterAssociations");
                IsDirty = true;
            }
        }

        /// <summary>
        /// This does nothing, so adding or removing a context filter association neither notifies
        /// nor sets IsDirty.
        /// </summary>
        void _contextFilterAssociations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// These links are persisted as an XML array. Captions and AlwaysThrow values can be copied
        /// into them from AvailableHierarchyContextFilterLinks.
        /// </summary>
        [XmlArray("HierarchyContextFilterLinks")]
        public ObservableCollectionEx<HierarchyContextFilterLink> HierarchyContextFilterLinks
        {
            get
            {
                if (_hierarchyContextFilterLinks == null)
                {
                    _hierarchyContextFilterLinks = new ObservableCollectionEx<HierarchyContextFilterLink>();
                    _hierarchyContextFilterLinks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_hierarchyContextFilterLinks_CollectionChanged);
                    _hierarchyContextFilterLinks.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(HierarchyContextFilterLinks_PropertyChanged);
                }
                return _hierarchyContextFilterLinks;
            }
            // A replacement collection gets both handlers attached before the notification is
            // raised.
            set
            {
                if (_hierarchyContextFilterLinks != value)
                {
                    _hierarchyContextFilterLinks = value;
                    _hierarchyContextFilterLinks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_hierarchyContextFilterLinks_CollectionChanged);
                    _hierarchyContextFilterLinks.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(HierarchyContextFilterLinks_PropertyChanged);
                    RaisePropertyChanged("HierarchyContextFilterLinks");
                }
            }
        }

        /// <summary>
        /// Not persisted. This list is rebuilt at run time and only used to fill in the configured
        /// links.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<HierarchyContextFilterLink> AvailableHierarchyContextFilterLinks
        {
            // Created lazily like the other lists. Adding to it runs the caption-copy handler
            // below against the current HierarchyContextFilterLinks.
            get
            {
                if (_availableHierarchyContextFilterLinks == null)
                {
                    _availableHierarchyContextFilterLinks = new ObservableCollectionEx<HierarchyContextFilterLink>();
                    _availableHierarchyContextFilterLinks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_availableHierarchyContextFilterLinks_CollectionChanged);
                    _availableHierarchyContextFilterLinks.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AvailableHierarchyContextFilterLinks_PropertyChanged);
                }
                return _availableHierarchyContextFilterLinks;
            }
            set
            {
                if (_availableHierarchyContextFilterLinks != value)
                {
                    _availableHierarchyContextFilterLinks = value;
                    _availableHierarchyContextFilterLinks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_availableHierarchyContextFilterLinks_CollectionChanged);
                    _availableHierarchyContextFilterLinks.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AvailableHierarchyContextFilterLinks_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// When the available links change, each configured link that has no caption copies its
        /// caption and hidden flag from the available link. The match must have the same hierarchy
        /// unique name and the same source.
        /// </summary>
        void _availableHierarchyContextFilterLinks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("AvailableHierarchyContextFilterLinks");
            // With no available links there is nothing to copy from, so existing links keep their
            // empty captions.
            if (AvailableHierarchyContextFilterLinks.Count > 0)
            {
                // Links that already have a caption are skipped, so a caption set by hand is never
                // overwritten by this pass.
                foreach (HierarchyContextFilterLink link in HierarchyContextFilterLinks)
                {
                    if (String.IsNullOrEmpty(link.ContextFilterCaption))
                    {
                        // Both the unique name and the source must match. FirstOrDefault picks the
                        // first available link when several match.
                        HierarchyContextFilterLink hl = AvailableHierarchyContextFilterLinks.Where(p => p.HierarchyUniqueName == link.HierarchyUniqueName && p.HierarchySource == link.HierarchySource).FirstOrDefault();
                        if (hl != null)
                        {
                            // For example, a configured link with an empty caption, for hierarchy
                            // H from source S, takes caption "Year" and its hidden flag from an
                            // available link for H and S.
                            link.ContextFilterCaption = hl.ContextFilterCaption;
                            link.ContextFilterHidden = hl.ContextFilterHidden;
                        }
                    }
                }
            }
        }

        void AvailableHierarchyContextFilterLinks_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("AvailableHierarchyContextFilterLinks");
                // A change to AlwaysThrow on an available link is copied to the configured link
                // with the same hierarchy unique name. SingleOrDefault throws if two configured
                // links share that name.
                if (e.PropertyName == "AlwaysThrow")
                {
                    // Every item is copied, not just the sender, so all configured links are
                    // brought into line with the available list.
                    foreach (HierarchyContextFilterLink item in AvailableHierarchyContextFilterLinks)
                    {
                        HierarchyContextFilterLink match = HierarchyContextFilterLinks.SingleOrDefault(x => x.HierarchyUniqueName == item.HierarchyUniqueName);
                        if (match != null)
                        {
                            match.AlwaysThrow = item.AlwaysThrow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Edits to the views set IsDirty through AlternativeViewsChanged. Adds and removes reach
        /// only the empty handler.
        /// </summary>
        [XmlArray("AlternativeViews")]
        public ObservableCollectionEx<AlternativeView> AlternativeViews
        {
            get
            {
                if (_alternativeViews == null)
                {
                    _alternativeViews = new ObservableCollectionEx<AlternativeView>();
                    _alternativeViews.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_alternativeViews_CollectionChanged);
                    _alternativeViews.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AlternativeViewsChanged);
                }
                return _alternativeViews;
            }
            // The replacement is stored and notified, but no handlers are attached to it here.
            set
            {
                if (_alternativeViews != value)
                {
                    _alternativeViews = value;
                    RaisePropertyChanged("AlternativeViews");
                }
            }
        }

        /// <summary>
        /// A report-wide flag, separate from the per-link AlwaysThrow values that the
        /// available-links handler copies.
        /// </summary>
        public bool AlwaysThrowContextFilters
        {
            get { return alwaysThrowContextFilters; }
            set 
            { 
                if (alwaysThrowContextFilters != value)
                {
                    alwaysThrowContextFilters = value;
                    RaisePropertyChanged("AlwaysThrowContextFilters");
                } 
            }
        }

        /// <summary>
        /// It is stored and notified only. This class never reads it to filter anything.
        /// </summary>
        public bool AcceptAllContextFilters
        {
            get { return acceptAllContextFilters; }
            set
            {
                if (acceptAllContextFilters != value)
                {
                    acceptAllContextFilters = value;
                    RaisePropertyChanged("AcceptAllContextFilters");
                }
            }
        }

        /// <summary>
        /// Written as an XML element. Inner edits set IsDirty through the shared properties
        /// handler.
        /// </summary>
        [XmlElement("NavigationProperties")]
        public NavigationProperties NavigationProperties
        {
            // Created on first read with default values and subscribed at once, so a later edit to
            // it marks the report dirty.
            get
            {
                if (_navigationProperties == null)
                {
                    _navigationProperties = new NavigationProperties();
                    _navigationProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                }
                return _navigationProperties;
            }
            set
            {
                if (_navigationProperties != value)
                {
                    if (_navigationProperties != null)
                        _navigationProperties.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                    _navigationProperties = value;
                    if (_navigationProperties != null)
                        _navigationProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(properties_PropertyChanged);
                    RaisePropertyChanged("NavigationProperties");                  
                }
            }
        }

        /// <summary>
        /// The auto-refresh properties below are XML attributes. Each setter notifies only when its
        /// value changes.
        /// </summary>
        [XmlAttribute("AutoRefresh")]
        public Boolean AutoRefresh 
        { 
            get { return _autoRefresh; }
            set 
            {
                if (_autoRefresh != value)
                {
                    _autoRefresh = value;
                    RaisePropertyChanged("AutoRefresh");
                }
            }
        }

        /// <summary>
        /// A separate flag from AutoRefresh. Setting one does not change the other.
        /// </summary>
        [XmlAttribute("AutoRefreshDefinition")]
        public Boolean AutoRefreshDefinition
        {
            get { return _autoRefreshDefinition; }
            set
            {
                if (_autoRefreshDefinition != value)
                {
                    _autoRefreshDefinition = value;
                    RaisePropertyChanged("AutoRefreshDefinition");
                }
            }
        }


        /// <summary>
        /// Stored as a double, so fractional intervals such as 0.5 are accepted. No range check is
        /// applied.
        /// </summary>
        [XmlAttribute("AutoRefreshInterval")]
        public double AutoRefreshInterval
        {
            get { return _autoRefreshInterval; }
            set
            {
                if (_autoRefreshInterval != value)
                {
                    _autoRefreshInterval = value;
                    RaisePropertyChanged("AutoRefreshInterval");
                }
            }
        }

        /// <summary>
        /// Defaults to Hour and is read together with AutoRefreshInterval.
        /// </summary>
        [XmlAttribute("AutoRefreshIntervalType")]
        public AutoRefreshIntervalType AutoRefreshIntervalType
        {
            get { return _autoRefreshIntervalType; }
            set
            {
                if (_autoRefreshIntervalType != value)
                {
                    _autoRefreshIntervalType = value;
                    RaisePropertyChanged("AutoRefreshIntervalType");
                }
            }
        }

        /// <summary>
        /// Defaults to WhenReportLoads, the case in which AutoRefreshIntervalStart is not used.
        /// </summary>
        [XmlAttribute("AutoRefreshIntervalStartType")]
        public AutoRefreshIntervalStartType AutoRefreshIntervalStartType
        {
            get { return _autoRefreshIntervalStartType; }
            set
            {
                if (_autoRefreshIntervalStartType != value)
                {
                    _autoRefreshIntervalStartType = value;
                    RaisePropertyChanged("AutoRefreshIntervalStartType");
                }
            }
        }

        /// <summary>
        /// Kept as the raw text "12:00" by default. It is not parsed or validated here.
        /// </summary>
        [XmlAttribute("AutoRefreshIntervalStart")]
        public String AutoRefreshIntervalStart
        {
            get { return _autoRefreshIntervalStart; }
            set
            {
                if (_autoRefreshIntervalStart != value)
                {
                    _autoRefreshIntervalStart = value;
                    RaisePropertyChanged("AutoRefreshIntervalStart");
                }
            }
        }

        /// <summary>
        /// Off by default. The interpolation range and estimate properties below are stored whether
        /// or not it is on.
        /// </summary>
        [XmlAttribute("AutoRefreshInterpolate")]
        public Boolean AutoRefreshInterpolate
        {
            get { return _autoRefreshInterpolate; }
            set
            {
                if (_autoRefreshInterpolate != value)
                {
                    _autoRefreshInterpolate = value;
                    RaisePropertyChanged("AutoRefreshInterpolate");
                }
            }
        }

        /// <summary>
        /// The property name follows the field's spelling, which is also the XML attribute name
        /// used for saved reports.
        /// </summary>
        [XmlAttribute("AutoRefreshContinousEmulation")]
        public Boolean AutoRefreshContinousEmulation
        {
            get { return _autoRefreshContinousEmulation; }
            set
            {
                if (_autoRefreshContinousEmulation != value)
                {
                    _autoRefreshContinousEmulation = value;
                    RaisePropertyChanged("AutoRefreshContinousEmulation");
                }
            }
        }


        /// <summary>
        /// The min and max values are set independently. The defaults are 500 and 3000.
        /// </summary>
        [XmlAttribute("AutoRefreshInterpolateRandomMin")]
        public int AutoRefreshInterpolateRandomMin
        {
            get { return _autoRefreshInterpolateRandomMin; }
            set
            {
                if (_autoRefreshInterpolateRandomMin != value)
                {
                    _autoRefreshInterpolateRandomMin = value;
                    RaisePropertyChanged("AutoRefreshInterpolateRandomMin");
                }
            }
        }

        [XmlAttribute("AutoRefreshInterpolateRandomMax")]
        public int AutoRefreshInterpolateRandomMax
        {
            get { return _autoRefreshInterpolateRandomMax; }
            set
            {
                if (_autoRefreshInterpolateRandomMax != value)
                {
                    _autoRefreshInterpolateRandomMax = value;
                    RaisePropertyChanged("AutoRefreshInterpolateRandomMax");
                }
            }
        }

        /// <summary>
        /// Compared exactly as a double, with the default 1.001.
        /// </summary>
        [XmlAttribute("AutoRefreshInterpolateInitialDeltaEstimate")]
        public double AutoRefreshInterpolateInitialDeltaEstimate
        {
            get { return _autoRefreshInterpolateInitialDeltaEstimate; }
            set
            {
                if (_autoRefreshInterpolateInitialDeltaEstimate != value)
                {
                    _autoRefreshInterpolateInitialDeltaEstimate = value;
                    RaisePropertyChanged("AutoRefreshInterpolateInitialDeltaEstimate");
                }
            }
        }

        /// <summary>
        /// Written as an XML element. Because the getter lazily creates a slice, serializing a
        /// report writes an empty slice even when none was set.
        /// </summary>
        [XmlElement("AutoRefreshInterpolateInitialDeltaRowSection")]
        public ResultSlice AutoRefreshInterpolateInitialDeltaRowSection
        {
            get
            {
                // A missing row section is replaced by an empty ResultSlice on first read, so this
                // getter does not return null.
                if (_autoRefreshInterpolateInitialDeltaRowSection == null)
                {
                    _autoRefreshInterpolateInitialDeltaRowSection = new ResultSlice();
                }
                return _autoRefreshInterpolateInitialDeltaRowSection;
            }
            set
            {
                if (_autoRefreshInterpolateInitialDeltaRowSection != value)
                {
                    _autoRefreshInterpolateInitialDeltaRowSection = value;
                    _autoRefreshInterpolateInitialDeltaRowSection.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_autoRefreshInterpolateInitialDeltaRowSection_PropertyChanged);
                    // After the assignment the new slice is subscribed, so its inner edits are
                    // raised under this property's name by the handler further down.
                    RaisePropertyChanged("AutoRefreshInterpolateInitialDeltaRowSection");
                }
            }
        }

        /// <summary>
        /// An empty string by default. Stored as given.
        /// </summary>
        [XmlAttribute("AutoRefreshInterpolateShares")]
        public String AutoRefreshInterpolateShares
        {
            get { return _autoRefreshInterpolateShares; }
            set
            {
                if (_autoRefreshInterpolateShares != value)
                {
                    _autoRefreshInterpolateShares = value;
                    RaisePropertyChanged("AutoRefreshInterpolateShares");
                }
            }
        }

        /// <summary>
        /// Off by default. It is written as an XML attribute and notifies on change.
        /// </summary>
        [XmlAttribute("VisualizeAutoRefreshCountdown")]
        public bool VisualizeAutoRefreshCountdown
        {
            get
            {
                return _visualizeAutoRefreshCountdown;
            }
            set
            {
                if (_visualizeAutoRefreshCountdown != value)
                {
                    _visualizeAutoRefreshCountdown = value;
                    RaisePropertyChanged("VisualizeAutoRefreshCountdown");
                }
            }
        }

        public global::Pellalix.Common.QueryResultCacheType CachePolicy
        {
            get { return cachePolicy; }
            set 
            { 
                // For example, if the first assignment is Public, the value changes from the zero
                // default, both notifications fire, and OriginalCachePolicy becomes Public. A
                // later different value notifies again but leaves OriginalCachePolicy at Public.
                if (cachePolicy != value)
                {
                    cachePolicy = value;
                    RaisePropertyChanged("CachePolicy");
                    // HasPublicCachePolicy is derived from CachePolicy, so bindings to it need
                    // their own notification here.
                    RaisePropertyChanged("HasPublicCachePolicy");
                }
                // The first CachePolicy assignment is recorded as OriginalCachePolicy, even when
                // it equals the current value. Later assignments never overwrite it, so it keeps
                // the policy the report started with.
                if (OriginalCachePolicy == null)
                {
                    OriginalCachePolicy = cachePolicy;
                }
            }
        }

        /// <summary>
        /// Computed only, with no setter. It becomes true exactly when CachePolicy equals Public,
        /// and the CachePolicy setter raises its notification.
        /// </summary>
        public bool HasPublicCachePolicy
        {
            get 
            {
                return this.CachePolicy == global::Pellalix.Common.QueryResultCacheType.Public;
            }
        }

        /// <summary>
        /// This is not serialized to XML, JSON or BSON. After each load it is set again by the
        /// first CachePolicy assignment.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public global::Pellalix.Common.QueryResultCacheType? OriginalCachePolicy
        {
            // The setter is public and raises no notification. Assigning null makes the next
            // CachePolicy assignment record a new original.
            get { return _originalCachePolicy; }
            set
            {
                _originalCachePolicy = value;
            }
        }

        /// <summary>
        /// Defaults to 60 and notifies on change. The unit is left to the code that reads it.
        /// </summary>
        public int CacheDuration
        {
            get { return cacheDuration; }
            set 
            { 
                if (cacheDuration != value)
                {
                    cacheDuration = value; 
                    RaisePropertyChanged("CacheDuration");
                }
            }
        }

        /// <summary>
        /// Stored and notified only. This class does not change the cache values based on this
        /// flag.
        /// </summary>
        public bool HasDefaultCacheProperties
        {
            get { return hasDefaultCacheProperties; }
            set 
            { 
                if (hasDefaultCacheProperties != value)
                {
                    hasDefaultCacheProperties = value; 
                    RaisePropertyChanged("HasDefaultCacheProperties");
                }
            }
        }

        /// <summary>
        /// Off by default. This class stores it without acting on it.
        /// </summary>
        public bool RefreshAfterExpiration
        {
            get { return refreshAfterExpiration; }
            set
            {
                if (refreshAfterExpiration != value)
                {
                    refreshAfterExpiration = value;
                    RaisePropertyChanged("RefreshAfterExpiration");
                }
            }
        }

        /// <summary>
        /// The client cache defaults to the timer policy with a duration of 60. Both properties are
        /// marked obsolete.
        /// </summary>
        private ClientCachePolicy clientCachePolicy = ClientCachePolicy.Timer;

        /// <summary>
        /// Kept for compatibility with the Obsolete attribute, and defaults to the Timer policy.
        /// </summary>
        [Obsolete]
        public ClientCachePolicy ClientCachePolicy
        {
            get
            {
                return clientCachePolicy;
            }
            set
            {
                if (clientCachePolicy != value)
                {
                    clientCachePolicy = value;
                    RaisePropertyChanged("ClientCachePolicy");
                }
            }
        }

        /// <summary>
        /// Defaults to 60. It is read and written only through the obsolete property below.
        /// </summary>
        private int clientCacheDuration = 60;

        [Obsolete]
        public int ClientCacheDuration
        {
            get { return clientCacheDuration; }
            set
            {
                if (clientCacheDuration != value)
                {
                    clientCacheDuration = value;
                    RaisePropertyChanged("ClientCacheDuration");
                }
            }
        }
        


        /// <summary>
        /// Item edits to configured links set IsDirty. Adds and removes go through the collection
        /// handler further down, which only notifies.
        /// </summary>
        void HierarchyContextFilterLinks_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("HierarchyContextFilterLinks");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Free-text filter edits notify listeners but, unlike the other filter lists, do not mark
        /// the report dirty.
        /// </summary>
        void FreeTextFilterAssociationsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("FreeTextFilterAssociations");
            }
        }

        /// <summary>
        /// Fires for every kind of collection change, adds included, and raises the notification
        /// without setting IsDirty.
        /// </summary>
        void _freeTextFilterAssociations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("FreeTextFilterAssociations");
        }

        void ReportLinksChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("ReportLinks");
            }
        }

        /// <summary>
        /// Collection changes to the configured links raise the notification but leave IsDirty
        /// unchanged.
        /// </summary>
        void _hierarchyContextFilterLinks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HierarchyContextFilterLinks");
        }

        /// <summary>
        /// Only removals are handled here. Adding a filter association neither raises a
        /// notification nor marks the report dirty.
        /// </summary>
        void _filterAssociations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                // Removing a filter also removes its parameter link, matched by FilterID. Only the
                // first matching parameter association is removed for each filter.
                foreach (FilterAssociation fa in e.OldItems)
                {
                    // For example, removing the filter with FilterID "F1" when two parameter
                    // associations carry "F1" removes only the first, and the second stays.
                    DBQuery.Definition.FilterParameterAssociation fpa = FilterParameterAssociations.Where(c => c.FilterID == fa.FilterID).FirstOrDefault();
                    if (fpa != null)
                    {
                        // The removal fires FilterParameterAssociations' own CollectionChanged.
                        // That handler acts only on NewItems, so it does nothing further here.
                        FilterParameterAssociations.Remove(fpa);
                    }
                }
                // This runs once per event, after every removed filter has been processed. It also
                // covers change events that carry OldItems, such as a replace.
                RaisePropertyChanged("FilterAssociations");                               
                IsDirty = true;
            }  
        }

        /// <summary>
        /// This runs when parameter associations are added and re-points each matching filter at
        /// the query's parameter with that ID.
        /// </summary>
        void _filterParameterAssociations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // For example, a new association with FilterID "F1" and ParameterID "P1" finds
                // filter F1. If F1's current parameter has UniqueName "@a" while the query's P1
                // has "@b", F1 is re-pointed to P1.
                foreach (DBQuery.Definition.FilterParameterAssociation fpa in e.NewItems)
                {
                    FilterAssociation fp = FilterAssociations.Where(c => c.FilterID == fpa.FilterID).FirstOrDefault();
                    // There is nothing to resolve without a matching filter or a query, but the
                    // report is still marked dirty below.
                    if (fp != null && Query != null)
                    {
                        // GetParameter may return null, and then the filter keeps its current
                        // parameter.
                        DBQuery.Definition.Parameter param = Query.GetParameter(fpa.ParameterID);

                        // A filter without a parameter association is left unset. An existing
                        // association is replaced only when its UniqueName differs from that of
                        // the resolved parameter.
                        if (param != null && fp != null && fp.ParameterAssociation != null && fp.ParameterAssociation.UniqueName != param.UniqueName)
                        {
                            fp.ParameterAssociation = param;
                        }
                    }
                }
                // This is raised even when no filter was found or no parameter changed, so any add
                // marks the report dirty.
                RaisePropertyChanged("FilterAssociations");
                IsDirty = true;
            }
        }

        /// <summary>
        /// This is the context-filter counterpart of the handler above, matching on
        /// ContextFilterID.
        /// </summary>
        void _contextFilterParameterAssociations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // For example, an association whose FilterID is "C1" is matched against the
                // context filter whose ContextFilterID is "C1".
                foreach (DBQuery.Definition.FilterParameterAssociation fpa in e.NewItems)
                {
                    ContextFilterAssociation fp = ContextFilterAssociations.Where(c => c.ContextFilterID == fpa.FilterID).FirstOrDefault();
                    if (fp != null && Query != null)
                    {
                        // As in the plain handler, a null result from GetParameter leaves the
                        // context filter's parameter unchanged.
                        DBQuery.Definition.Parameter param = Query.GetParameter(fpa.ParameterID);

                        // This compares by reference rather than by UniqueName, so an equal
                        // parameter that is a different instance is still reassigned.
                        if (param != null && fp != null && fp.ParameterAssociation != param)
                        {
                            fp.ParameterAssociation = param;
                        }
                    }
                }
                // Context filter changes are reported under the FilterAssociations name. Listeners
                // for "ContextFilterAssociations" are not notified from here.
                RaisePropertyChanged("FilterAssociations");
                IsDirty = true;
            }

        }

        /// <summary>
        /// Attached to the AlternativeViews collection. Any name outside the ignore list notifies
        /// and sets IsDirty.
        /// </summary>
        void AlternativeViewsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("AlternativeViews");
                IsDirty = true;
            }
        }

        /// <summary>
        /// This does nothing, so adding or removing an alternative view neither notifies nor sets
        /// IsDirty.
        /// </summary>
        void _alternativeViews_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Changes inside the print, navigation and forced-subcube property objects mark the report
        /// dirty but raise no report-level property notification.
        /// </summary>
        void properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// The date picker's own property name is raised again on the report, so a binding to a
        /// report property with the same name also refreshes.
        /// </summary>
        void _datePickerProperties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                IsDirty = true;
                RaisePropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// This only relays the change. An edit inside the slice does not set IsDirty.
        /// </summary>
        void _autoRefreshInterpolateInitialDeltaRowSection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("AutoRefreshInterpolateInitialDeltaRowSection");
        }

        /// <summary>
        /// The base initialization runs first, and the placeholder caption and name set here then
        /// override whatever it assigned.
        /// </summary>
        public override void InitializeNewPresenterContainer()
        {
            // A fresh report therefore shows "<<New Report>>" as both caption and name until the
            // user renames it.
            base.InitializeNewPresenterContainer();
            this.Caption = "<<New Report>>";
            this.Name = "<<New Report>>";
        }

        /// <summary>
        /// MemberwiseClone copies every field by reference, including Query, the property objects
        /// and the containers. Only the collections rebuilt below get cloned items, and every other
        /// reference stays shared with the source report.
        /// </summary>
        public object Clone()
        {
            // The null check covers only the as-cast. A successful copy always continues to the
            // collection rebuilding below.
            Report o = this.MemberwiseClone() as Report;
            if (o == null)
                return null;
            // Each collection is replaced through its property setter. The new instance never
            // equals the shared one, so the setter always assigns it and raises its own
            // notification on the clone.
            o.AlternativeViews = new ObservableCollectionEx<AlternativeView>();
            // The cloned views are added to the clone's new collection. Since the AlternativeViews
            // setter attaches no handlers, these adds raise nothing.
            foreach (AlternativeView av in AlternativeViews)
            {
                o.AlternativeViews.Add(av.Clone() as AlternativeView);
            }
            // Adding the cloned available links runs the clone's caption-copy handler against
            // whatever HierarchyContextFilterLinks the clone holds at that moment.
            o.AvailableHierarchyContextFilterLinks = new ObservableCollectionEx<HierarchyContextFilterLink>();
            foreach (HierarchyContextFilterLink link in AvailableHierarchyContextFilterLinks)
            {
                o.AvailableHierarchyContextFilterLinks.Add(link.Clone() as HierarchyContextFilterLink);
            }
            o.ContextFilterAssociations = new ObservableCollectionEx<ContextFilterAssociation>();
            foreach (ContextFilterAssociation association in ContextFilterAssociations)
            {
                o.ContextFilterAssociations.Add(association.Clone() as ContextFilterAssociation);
            }

            // ContextFilterAssociations must already be filled at this point. Each add here raises
            // the clone's collection-changed handler, which looks up the matching context filter
            // in the clone and marks the clone dirty.
            o.ContextFilterParameterAssociations = new ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation>();
            foreach (DBQuery.Definition.FilterParameterAssociation fpa in ContextFilterParameterAssociations)
            {
                o.ContextFilterParameterAssociations.Add(fpa.Clone() as DBQuery.Definition.FilterParameterAssociation);
            }
  
            // FilterAssociations is filled before FilterParameterAssociations. The handler that
            // runs on each added parameter association resolves its filter from this collection.
            o.FilterAssociations = new ObservableCollectionEx<FilterAssociation>();
            foreach (FilterAssociation association in FilterAssociations)
            {
                o.FilterAssociations.Add(association.Clone() as FilterAssociation);
            }
            // Adding any item here marks the clone as dirty. A clone of a report that has filter
            // parameter associations therefore starts out dirty.
            o.FilterParameterAssociations = new ObservableCollectionEx<DBQuery.Definition.FilterParameterAssociation>();
            foreach (DBQuery.Definition.FilterParameterAssociation fpa in FilterParameterAssociations)
            {
                o.FilterParameterAssociations.Add(fpa.Clone() as DBQuery.Definition.FilterParameterAssociation);
            }
            // Free-text entries are cloned in source order. The adds raise
            // "FreeTextFilterAssociations" on the clone only when the collection is wired.
            o.FreeTextFilterAssociations = new ObservableCollectionEx<FreeTextFilterAssociation>();
            foreach (FreeTextFilterAssociation association in FreeTextFilterAssociations)
            {
                o.FreeTextFilterAssociations.Add(association.Clone() as FreeTextFilterAssociation);
            }

            // The configured links are rebuilt after the available links, so the clone ends up
            // with its own list of cloned links.
            o.HierarchyContextFilterLinks = new ObservableCollectionEx<HierarchyContextFilterLink>();
            foreach (HierarchyContextFilterLink link in HierarchyContextFilterLinks)
            {
                o.HierarchyContextFilterLinks.Add(link.Clone() as HierarchyContextFilterLink);
            }
            // Regions, Rows and Columns are inherited collections. They are rebuilt the same way,
            // with each item cloned through its own Clone.
            o.Regions = new ObservableCollectionEx<ReportRegion>();
            foreach (ReportRegion region in Regions)
            {
                o.Regions.Add(region.Clone() as ReportRegion);
            }
            // Rows are cloned in source order, so row positions match the source report.
            o.Rows = new ObservableCollectionEx<RowDef>();
            foreach (RowDef row in Rows)
            {
                o.Rows.Add(row.Clone() as RowDef);
            }
            // Columns are cloned last. Any other list not rebuilt in this method stays shared with
            // the source.
            o.Columns = new ObservableCollectionEx<ColDef>();
            foreach (ColDef column in Columns)
            {
                o.Columns.Add(column.Clone() as ColDef);
            }
            // The clone is returned as object, so callers cast it back to Report.
            return o;

        }

        /// <summary>
        /// This returns false for the first filter association or context filter association that
        /// has no parameter, and ValidationMessage is set to describe it. Only database and
        /// Application Insights queries are checked.
        /// </summary>
        public bool Validate()
        {
            // A null Query fails both type checks, so a report without a query passes validation.
            // MDX and DAX reports are never checked.
            if ((this.Query != null && this.Query is DBQuery.Definition.DatabaseQueryDefinition) || this.Query is DBQuery.Definition.AppInsightsQueryDefinition)
            {
                // Filters are checked in collection order, so the message names only the first
                // failing filter, even when several lack a parameter.
                foreach (FilterAssociation fa in this.FilterAssociations)
                {
                    // Column filters and the filter with ID "DATEPICKER" are exempt, because they
                    // do not bind to a query parameter.
                    if (fa.ParameterAssociation == null && fa.FilterType != global::Pellalix.Common.FilterType.ColumnFilter && fa.FilterID != "DATEPICKER")
                    {
                        ValidationMessage = "On SQL reports every filter association needs to have a parameter selected. The filter association " + fa.Caption + " is missing a parameter.";
                        return false;
                    }
                }

                // Context filter associations have no exemptions, so every one of them needs a
                // parameter.
                foreach (ContextFilterAssociation fa in this.ContextFilterAssociations)
                {
                    if (fa.ParameterAssociation == null)
                    {
                        ValidationMessage = "On SQL reports every context filter association needs to have a parameter selected. The filter association " + fa.Caption + " is missing a parameter.";
                        return false;
                    }
                }
            }
            // ValidationMessage is not cleared on success, so an earlier failure message stays
            // until the next failure overwrites it.
            return true;
        }    

        /// <summary>
        /// The report's background colour is resolved first, then each region, then the query. The
        /// report is flagged as configured only after all of them have been applied.
        /// </summary>
        public void ApplyConfigs(SettingsEngine settingsEngine)
        {
            // The current BackgroundColor and DefaultBackgroundColor are passed to the engine
            // together with the report's object type and ID under the key "BackgroundColor". The
            // result then replaces BackgroundColor.
            this.BackgroundColor = settingsEngine.Get<string>(this.BackgroundColor, DefaultBackgroundColor, LannoRio.Pellalix.Engine.General.ObjectType.Report, this.ID, "BackgroundColor");

            // Each region applies its own settings from the same engine before the query does.
            foreach (ReportRegion reg in this.Regions)
            {
                reg.ApplyConfigs(settingsEngine);
            }
            // A report without a query skips this step but is still marked as configured below.
            if (this.Query != null)
            {
                this.Query.ApplyConfigs(settingsEngine);                
            }
            // This is set only after the regions and query have finished. If one of them throws,
            // the flag and the stored setting count keep their previous values.
            SettingsEngineHasBeenApplied = true;
            // The setting count is recorded at the time of applying, so a later change in the
            // engine's count can be detected against it.
            NumberOfSettingsInSettingsEngine = settingsEngine.NumberOfSettings;
        }

        /// <summary>
        /// Stays null until the getter below creates it and wires both handlers.
        /// </summary>
        private ObservableCollectionEx<FilterCategory> _filterCategories = null;
        [XmlArray("FilterCategories")]
        public ObservableCollectionEx<FilterCategory> FilterCategories
        {
            get
            {
                if (_filterCategories == null)
                {
                    _filterCategories = new ObservableCollectionEx<FilterCategory>();
                    // The method-group form attaches the same handlers as the explicit delegate
                    // constructors used elsewhere in this class.
                    _filterCategories.CollectionChanged += _filterCategories_CollectionChanged;
                    _filterCategories.PropertyChanged += FilterCategoriesChanged;
                }
                return _filterCategories;
            }
            // A replacement collection is stored and notified, but only the getter's own instance
            // has handlers attached.
            set
            {
                if (_filterCategories != value)
                {
                    _filterCategories = value;
                    RaisePropertyChanged("FilterCategories");
                }
            }
        }

        /// <summary>
        /// Only removals mark the report dirty. Adding a category does neither.
        /// </summary>
        private void _filterCategories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                RaisePropertyChanged("FilterCategories");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Category edits outside the ignore list both notify and set IsDirty, like the other
        /// filter lists.
        /// </summary>
        void FilterCategoriesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!global::Pellalix.Common.GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("FilterCategories");
                IsDirty = true;
            }
        }

    }
    
}
