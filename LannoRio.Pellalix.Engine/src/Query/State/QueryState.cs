/*
 * Holds the editable state of one report query and turns it, on demand, into MDX, SQL or KQL text.
 * A constructor picks the server type from the definition it receives and copies axes, measures,
 * parameters and clauses into lazily created collections. Callers then add filter items, custom
 * filter items, date picker values, drills and sort settings. Reading Mdx, Sql or Kql runs the
 * matching builder. Each builder substitutes parameter tokens from filter associations or
 * defaults, then replaces <<...>> tokens from the shared _systemVariables dictionary, and finally
 * global variables. The getters catch build failures into Status and StatusMessage, and BuildMdx
 * also changes the state it reads (alternative axes, sort flags), so later builds start from the
 * adjusted values.
 */
#define TRACE

using Microsoft.Extensions.Logging;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Logging;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.OLAP;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State
{
    /// <summary>
    /// The XmlInclude and KnownType attributes let the XML and data-contract serializers write and
    /// read DatePickerAppliedFilterItem instances held in members typed as AppliedFilterItem, such
    /// as AppliedFilterItems. Members marked XmlIgnore, JsonIgnore and BsonIgnore (built query
    /// texts, status, provider, system variables) are runtime-only and are left out of stored
    /// copies.
    /// </summary>
    [XmlType(TypeName = "QueryState")]
    [XmlInclude(typeof(DatePickerAppliedFilterItem))]
    [XmlInclude(typeof(AppliedFilterItem))]
    [KnownType(typeof(DatePickerAppliedFilterItem))]
    public class QueryState
    {
        /// <summary>
        /// Set to AnalysisServices, DatabaseEngine or AppInsights by the constructors that take a
        /// definition; the parameterless constructor leaves the enum's default value.
        /// MustResolveSqlKeys only reports pending keys when this is DatabaseEngine.
        /// </summary>
        private ServerTypes QueryStateType { get; set; }
        /// <summary>
        /// Created in every constructor. It is used by the builder getters' catch blocks, by
        /// AddFilterItem's rejection warnings, and by the MDX helpers that log and rethrow.
        /// </summary>
        private ILogger<QueryState> log;
        /// <summary>
        /// Line break used while assembling MDX text. Some MDX steps append Environment.NewLine
        /// directly, which gives the same value.
        /// </summary>
        private string NEW_LINE = Environment.NewLine;
        /// <summary>
        /// When true, three things change. Parameters with a non-blank DesigntimeDefaultValue use
        /// it instead of DefaultValue in all three builders. BuildMdx leaves out the Non Empty
        /// wrappers on both axes. CreateFromClause merges the design-time filter axis into the
        /// filters.
        /// </summary>
        public bool InPreviewMode = false;

        /// <summary>
        /// These backing fields start null, and each property getter creates an empty collection on
        /// first read. Code going through the properties therefore never sees null. A setter can
        /// still store null, which the next read replaces with a fresh empty collection.
        /// </summary>
        private Collection<FilterParameterAssociation> _filterParameterAssociations = null;
        private Collection<FilterParameterAssociation> _contextFilterParameterAssociations = null;
        private List<CalculatedMember> _calculateMembers = null;
        private List<Parameter> _parameterMembers = null;
        private List<CustomFilterDefault> _customFilterDefaults = null;

        /// <summary>
        /// Public backing field for FilterExpressions; the ignore attributes keep this field itself
        /// out of JSON, BSON and XML output.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<string> _filterExpressions = null;
        /// <summary>
        /// Token-to-text map keyed by placeholders such as &lt;&lt;ORDER_BY&gt;&gt; or
        /// &lt;&lt;DP_CP_MEMBER&gt;&gt;, whose values replace those tokens in the built query.
        /// Unlike the other backing fields it starts non-null. AddSystemParameter,
        /// RemoveSystemParameter, InjectSystemAndDateParameter and the SQL date picker step read
        /// this field directly, not through SystemVariables.
        /// </summary>
        private Dictionary<string, string> _systemVariables = new Dictionary<string, string>();
        /// <summary>
        /// Public backing field for CustomFilterValues; AddCustomFilterValue writes to it through
        /// the property.
        /// </summary>
        public Dictionary<string, string> _customFilterValues = null;

        /// <summary>
        /// Empty means not set. The CubeName and DataBaseName getters turn empty into a visible
        /// sentinel text instead of returning it.
        /// </summary>
        private string _cubeName = string.Empty;
        private string _dataBaseName = string.Empty;

        /// <summary>
        /// Database clause lists for SQL queries. BuildSql works on clones of their elements, so
        /// the stored expressions keep their tokens between builds.
        /// </summary>
        private List<DatabaseQueryElement> _whereClauses = null;
        private List<DatabaseQueryElement> _orderByClauses = null;
        private List<DatabaseQueryElement> _groupByClauses = null;
        /// <summary>
        /// Measures and the four axes are created lazily by their getters. BuildMdx may clear and
        /// refill the XAxis and YAxis hierarchies from an alternative axis.
        /// </summary>
        private List<BaseElement> _measures = null;
        private Axis _xaxis = null;
        private Axis _yaxis = null;
        private Axis _filterAxis = null;
        private Axis _designtimeFilterAxis = null;
        /// <summary>
        /// Alternative axis definitions plus the IDs that choose one per axis type. A null or empty
        /// ID means the axis flagged IsDefault is used.
        /// </summary>
        private List<AlternativeAxis> _alternativeAxes = null;
        private string _alternativeRowAxisID = null;
        private string _alternativeColumnAxisID = null;
        /// <summary>
        /// Null until assigned. CreateFromClause only builds a forced subcube when this is set and
        /// Enabled.
        /// </summary>
        private ForcedSubCubeProperties _forcedSubCubeProperties = null;
        private QueryStateProperties _queryProperties = null;
        /// <summary>
        /// Row drill and undrill tuples. BuildMdx adds drill expressions to the row set with + and
        /// removes undrill expressions with -.
        /// </summary>
        private List<Tuple> _yaxisDrills = null;
        private List<Tuple> _yaxisUnDrills = null;
        private List<AppliedFilterItem> _appliedFilterItems = null;
        private List<AppliedCustomFilterItem> _appliedCustomFilterItems = null;
        private string _orderByUniqueName = null;
        /// <summary>
        /// Starts at NONE without going through the OrderType setter, so &lt;&lt;ORDER_TYPE&gt;&gt;
        /// is absent from the system variables until OrderType is first assigned.
        /// </summary>
        private OrderType _orderType = OrderType.NONE;
        /// <summary>
        /// When true, the order-by name and order type stored here win over the values of the
        /// alternative axis in use.
        /// </summary>
        private bool _orderByIsOverridden = false;
        /// <summary>
        /// Holds at most one value-filter item. AddCustomFilterItem builds it from a non-template
        /// impersonating custom filter, and it is handed on to the forced subcube.
        /// </summary>
        private AppliedFilterItem _singleAppliedFilterValueItem = null;
        /// <summary>
        /// Defaults to true. When false, Sort and BuildMdx switch ASC and DESC to the MDX
        /// break-hierarchy flags BASC and BDESC.
        /// </summary>
        private bool _hierarchicalSorting = true;
        /// <summary>
        /// When true, ExistOnOtherAxis matches filter hierarchies to axis hierarchies by dimension
        /// name instead of by full hierarchy name.
        /// </summary>
        private bool _resolveSubCubeBasedOnDimension = false;

        /// <summary>
        /// Links a parameter's unique name to a filter ID; the builders fill that parameter from
        /// the applied filter items carrying that ID. It is private and filled through
        /// AddFilterParameterAssociation, which keeps one entry per parameter.
        /// </summary>
        [XmlArray("FilterParameterAssociations")]
        private Collection<FilterParameterAssociation> FilterParameterAssociations
        {
            get
            {
                if (_filterParameterAssociations == null)
                {
                    _filterParameterAssociations = new Collection<FilterParameterAssociation>();
                }
                return _filterParameterAssociations;
            }
            set
            {
                if (_filterParameterAssociations != value)
                {
                    _filterParameterAssociations = value;
                }
            }
        }

        /// <summary>
        /// Second parameter-to-filter map with the same shape. BuildSql reads it before
        /// FilterParameterAssociations, so a regular association with matching items overrides it.
        /// BuildMdx reads it afterwards: its substitution only shows when the regular association
        /// did not already replace the token, though it still marks its items as used.
        /// </summary>
        [XmlArray("ContextFilterParameterAssociations")]
        private Collection<FilterParameterAssociation> ContextFilterParameterAssociations
        {
            get
            {
                if (_contextFilterParameterAssociations == null)
                {
                    _contextFilterParameterAssociations = new Collection<FilterParameterAssociation>();
                }
                return _contextFilterParameterAssociations;
            }
            set
            {
                if (_contextFilterParameterAssociations != value)
                {
                    _contextFilterParameterAssociations = value;
                }
            }
        }

        [XmlElement(ElementName = "ID")]
        public string ID { get; set; }

        [XmlElement(ElementName = "Caption")]
        public string Caption { get; set; }

        [XmlElement(ElementName = "Description")]
        public string Description { get; set; }

        [XmlElement(ElementName = "CatalogName")]
        public string CatalogName { get; set; }

        /// <summary>
        /// Query text for database and AppInsights definitions. BuildSql and BuildKql start from it
        /// and substitute parameter and system tokens into it; BuildMdx does not read it.
        /// </summary>
        [XmlElement(ElementName = "Expression")]
        public string Expression { get; set; }

        /// <summary>
        /// When true, BuildMdx asks for member keys on this axis by adding Member_Key to its
        /// PROPERTIES list; the same holds for the column flag below.
        /// </summary>
        [XmlElement(ElementName = "GetMemberKeysOnRows")]
        public bool GetMemberKeysOnRows { get; set; }

        [XmlElement(ElementName = "GetMemberKeysOnColumns")]
        public bool GetMemberKeysOnColumns { get; set; }

        /// <summary>
        /// Nullable. ConciderRunningTotals swaps in running-total expressions only when this is
        /// explicitly false; null behaves the same as true.
        /// </summary>
        [XmlElement(ElementName = "UseRunningTotalsForYesterday")]
        public bool? UseRunningTotalsForYesterday { get; set; }

        /// <summary>
        /// Returns the sentinel CUBE-NOT-SET when empty, so an unset cube gives [CUBE-NOT-SET] in
        /// the MDX FROM clause instead of empty brackets. Clear sets it back to empty. A copy made
        /// through the getter, as DrillYEx does, stores the sentinel text itself.
        /// </summary>
        [XmlElement(ElementName = "CubeName")]
        public string CubeName
        {
            get
            {
                if (string.IsNullOrEmpty(_cubeName))
                {
                    return "CUBE-NOT-SET";
                }
                return _cubeName;
            }
            set
            {
                _cubeName = value;
            }
        }

        /// <summary>
        /// Same sentinel scheme as CubeName. DATABASE-NOT-SET is what
        /// &lt;&lt;USE_CONNECTION_DATABASE&gt;&gt; becomes in SQL and KQL when no database was set.
        /// </summary>
        [XmlElement(ElementName = "DataBaseName")]
        public string DataBaseName
        {
            get
            {
                if (string.IsNullOrEmpty(_dataBaseName))
                {
                    return "DATABASE-NOT-SET";
                }
                return _dataBaseName;
            }
            set
            {
                _dataBaseName = value;
            }
        }

        /// <summary>
        /// Each member becomes one MEMBER or SET line of the MDX WITH clause, in list order.
        /// </summary>
        [XmlArray("CalculatedMembers")]
        public List<CalculatedMember> CalculatedMembers
        {
            get
            {
                if (_calculateMembers == null)
                {
                    _calculateMembers = new List<CalculatedMember>();
                }
                return _calculateMembers;
            }
            set
            {
                if (_calculateMembers != value)
                {
                    _calculateMembers = value;
                }
            }
        }

        /// <summary>
        /// Each parameter's UniqueName is the token the builders search for in the query text. Its
        /// Name is used for SystemVariables lookups in BuildSql and for default-value references in
        /// BuildMdx.
        /// </summary>
        [XmlArray("Parameters")]
        public List<Parameter> Parameters
        {
            get
            {
                if (_parameterMembers == null)
                {
                    _parameterMembers = new List<Parameter>();
                }
                return _parameterMembers;
            }
            set
            {
                if (_parameterMembers != value)
                {
                    _parameterMembers = value;
                }
            }
        }

        /// <summary>
        /// Read by InjectCustomFilterValues. It maps named custom-filter tokens to per-filter-ID
        /// tokens and supplies fallback values for filters that have no applied item.
        /// </summary>
        [XmlArray("CustomFilterDefaults")]
        public List<CustomFilterDefault> CustomFilterDefaults
        {
            get
            {
                if (_customFilterDefaults == null)
                {
                    _customFilterDefaults = new List<CustomFilterDefault>();
                }
                return _customFilterDefaults;
            }
            set
            {
                if (_customFilterDefaults != value)
                {
                    _customFilterDefaults = value;
                }
            }
        }

        /// <summary>
        /// Unlike its backing field, this property carries no ignore attributes. The setter accepts
        /// null, and the next read then creates an empty list.
        /// </summary>
        public List<string> FilterExpressions
        {
            get
            {
                if (_filterExpressions == null)
                {
                    _filterExpressions = new List<string>();
                }
                return _filterExpressions;
            }
            set
            {
                _filterExpressions = value;
            }
        }

        /// <summary>
        /// Runtime-only token map. Assigning a new dictionary here also changes what the methods
        /// reading _systemVariables directly see, since they share the field.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Dictionary<string, string> SystemVariables
        {
            get
            {
                if (_systemVariables == null)
                {
                    _systemVariables = new Dictionary<string, string>();
                }
                return _systemVariables;
            }
            set
            {
                if (_systemVariables != value)
                {
                    _systemVariables = value;
                }
            }
        }

        /// <summary>
        /// Runtime-only map filled by AddCustomFilterValue, which overwrites an existing key
        /// instead of throwing.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Dictionary<string, string> CustomFilterValues
        {
            get
            {
                if (_customFilterValues == null)
                {
                    _customFilterValues = new Dictionary<string, string>();
                }
                return _customFilterValues;
            }
            set
            {
                if (_customFilterValues != value)
                {
                    _customFilterValues = value;
                }
            }
        }

        /// <summary>
        /// SQL WHERE fragments. BuildSql joins the ones it keeps with AND and drops optional ones
        /// whose tokens stayed unresolved.
        /// </summary>
        [XmlArray("WhereClauses")]
        public List<DatabaseQueryElement> WhereClauses
        {
            get
            {
                if (_whereClauses == null)
                {
                    _whereClauses = new List<DatabaseQueryElement>();
                }
                return _whereClauses;
            }
            set
            {
                if (_whereClauses != value)
                {
                    _whereClauses = value;
                }
            }
        }

        /// <summary>
        /// SQL ORDER BY fragments, each followed by its Direction. BuildSql applies the same
        /// keep-or-throw rules as for WhereClauses, minus the custom-filter exception.
        /// </summary>
        [XmlArray("OrderByClauses")]
        public List<DatabaseQueryElement> OrderByClauses
        {
            get
            {
                if (_orderByClauses == null)
                {
                    _orderByClauses = new List<DatabaseQueryElement>();
                }
                return _orderByClauses;
            }
            set
            {
                if (_orderByClauses != value)
                {
                    _orderByClauses = value;
                }
            }
        }

        /// <summary>
        /// SQL GROUP BY fragments, joined with commas. BuildSql applies no parameter substitution
        /// to these.
        /// </summary>
        [XmlArray("GroupByClauses")]
        public List<DatabaseQueryElement> GroupByClauses
        {
            get
            {
                if (_groupByClauses == null)
                {
                    _groupByClauses = new List<DatabaseQueryElement>();
                }
                return _groupByClauses;
            }
            set
            {
                if (_groupByClauses != value)
                {
                    _groupByClauses = value;
                }
            }
        }

        /// <summary>
        /// Holds mixed element types. BuildMdx emits UniqueName for calculated members and
        /// cube-sourced elements, and Expression for the rest.
        /// </summary>
        [XmlArray(ElementName = "Measures")]
        public List<BaseElement> Measures
        {
            get
            {
                if (_measures == null)
                {
                    _measures = new List<BaseElement>();
                }
                return _measures;
            }
            set
            {
                _measures = value;
            }
        }

        /// <summary>
        /// Column axis. BuildMdx crossjoins its hierarchies and then the measures.
        /// </summary>
        [XmlElement("XAxis")]
        public Axis XAxis
        {
            get
            {
                if (_xaxis == null)
                {
                    _xaxis = new Axis();
                }
                return _xaxis;
            }
            set
            {
                _xaxis = value;
            }
        }

        /// <summary>
        /// Row axis. BuildMdx crossjoins its hierarchies unless the ExcludeFromSort split applies.
        /// DrillYEx builds a separate state whose row axis holds only the drilled tuple.
        /// </summary>
        [XmlElement("YAxis")]
        public Axis YAxis
        {
            get
            {
                if (_yaxis == null)
                {
                    _yaxis = new Axis();
                }
                return _yaxis;
            }
            set
            {
                _yaxis = value;
            }
        }

        /// <summary>
        /// Static filters from the definition. CreateFromClause adds applied filter items to a
        /// clone of this axis rather than to the axis itself.
        /// </summary>
        [XmlElement("FilterAxis")]
        public Axis FilterAxis
        {
            get
            {
                if (_filterAxis == null)
                {
                    _filterAxis = new Axis();
                }
                return _filterAxis;
            }
            set
            {
                _filterAxis = value;
            }
        }

        /// <summary>
        /// Only merged into the filters when InPreviewMode is true.
        /// </summary>
        [XmlElement("DesigntimeFilterAxis")]
        public Axis DesigntimeFilterAxis
        {
            get
            {
                if (_designtimeFilterAxis == null)
                {
                    _designtimeFilterAxis = new Axis();
                }
                return _designtimeFilterAxis;
            }
            set
            {
                _designtimeFilterAxis = value;
            }
        }

        /// <summary>
        /// Candidate axes for rows or columns. GetAlternativeAxisInUse and BuildMdx pick one by ID,
        /// or by IsDefault when no ID is set.
        /// </summary>
        [XmlArray("AlternativeAxes")]
        public List<AlternativeAxis> AlternativeAxes
        {
            get
            {
                if (_alternativeAxes == null)
                {
                    _alternativeAxes = new List<AlternativeAxis>();
                }
                return _alternativeAxes;
            }
            set
            {
                if (_alternativeAxes != value)
                {
                    _alternativeAxes = value;
                }
            }
        }

        /// <summary>
        /// Null or empty selects the default row alternative; the column ID below works the same
        /// way for columns.
        /// </summary>
        public string AlternativeRowAxisID
        {
            get
            {
                return _alternativeRowAxisID;
            }
            set
            {
                if (_alternativeRowAxisID != value)
                {
                    _alternativeRowAxisID = value;
                }
            }
        }

        public string AlternativeColumnAxisID
        {
            get
            {
                return _alternativeColumnAxisID;
            }
            set
            {
                if (_alternativeColumnAxisID != value)
                {
                    _alternativeColumnAxisID = value;
                }
            }
        }

        /// <summary>
        /// Null unless set. When set and Enabled, the FROM clause is built around a ForcedSubCube
        /// query.
        /// </summary>
        [XmlElement("ForcedSubCubeProperties")]
        [JsonProperty("ForcedSubCubeProperties")]
        public ForcedSubCubeProperties ForcedSubCubeProperties
        {
            get
            {
                return _forcedSubCubeProperties;
            }
            set
            {
                if (_forcedSubCubeProperties != value)
                {
                    _forcedSubCubeProperties = value;
                }
            }
        }

        /// <summary>
        /// Per-query switches read by BuildMdx and BuildSql: hierarchize and include-empty flags
        /// per axis, include-null flags, and maximum row and column counts. A count of zero or less
        /// means no limit.
        /// </summary>
        [XmlElement("QueryProperties")]
        public QueryStateProperties QueryProperties
        {
            get
            {
                if (_queryProperties == null)
                {
                    _queryProperties = new QueryStateProperties();
                }
                return _queryProperties;
            }
            set
            {
                _queryProperties = value;
            }
        }

        /// <summary>
        /// Selects the CELL PROPERTIES clause BuildMdx appends. Values other than All,
        /// ColorFormatting, OrdinalOnly and ValueOnly add none.
        /// </summary>
        [XmlElement("CellProperties")]
        public CellProperties CellProperties { get; set; }

        /// <summary>
        /// Filled by DrillYEx; BuildMdx adds each tuple's Expression to the row set.
        /// </summary>
        [XmlArray("YAxisDrills")]
        public List<Tuple> YAxisDrills
        {
            get
            {
                if (_yaxisDrills == null)
                {
                    _yaxisDrills = new List<Tuple>();
                }
                return _yaxisDrills;
            }
            set
            {
                _yaxisDrills = value;
            }
        }

        /// <summary>
        /// Filled by UnDrillYEx; BuildMdx subtracts each tuple's Expression from the row set.
        /// </summary>
        [XmlArray("YAxisUnDrills")]
        public List<Tuple> YAxisUnDrills
        {
            get
            {
                if (_yaxisUnDrills == null)
                {
                    _yaxisUnDrills = new List<Tuple>();
                }
                return _yaxisUnDrills;
            }
            set
            {
                _yaxisUnDrills = value;
            }
        }

        /// <summary>
        /// AddFilterItem rejects incomplete and duplicate items, but this setter and direct list
        /// access bypass those checks.
        /// </summary>
        [XmlArray(ElementName = "AppliedFilterItems")]
        public List<AppliedFilterItem> AppliedFilterItems
        {
            get
            {
                if (_appliedFilterItems == null)
                {
                    _appliedFilterItems = new List<AppliedFilterItem>();
                }
                return _appliedFilterItems;
            }
            set
            {
                _appliedFilterItems = value;
            }
        }

        /// <summary>
        /// Filled through AddCustomFilterItem, which keeps one item per filter ID regardless of
        /// case.
        /// </summary>
        [XmlArray(ElementName = "AppliedCustomFilterItems")]
        public List<AppliedCustomFilterItem> AppliedCustomFilterItems
        {
            get
            {
                if (_appliedCustomFilterItems == null)
                {
                    _appliedCustomFilterItems = new List<AppliedCustomFilterItem>();
                }
                return _appliedCustomFilterItems;
            }
            set
            {
                _appliedCustomFilterItems = value;
            }
        }

        /// <summary>
        /// Copied from the MDX definition.
        /// </summary>
        [XmlAttribute("ConsumeDatePicker")]
        public bool ConsumeDatePicker { get; set; }

        /// <summary>
        /// Set by SetDatePickerParameters.
        /// </summary>
        public DatePickerAppliedFilterItem DatePickerAfi { get; set; }


        /// <summary>
        /// Keeps the &lt;&lt;ORDER_BY&gt;&gt; system variable in step with the value: a non-empty
        /// name is stored under it, and an empty one removes it. The sync only runs when the value
        /// changes, so assigning the current value again does not restore a variable removed by
        /// other means.
        /// </summary>
        public string OrderByUniqueName
        {
            get
            {
                return _orderByUniqueName;
            }
            set
            {
                if (_orderByUniqueName != value)
                {
                    _orderByUniqueName = value;
                    if (string.IsNullOrEmpty(_orderByUniqueName))
                    {
                        RemoveSystemParameter("<<ORDER_BY>>");
                    }
                    else
                    {
                        AddSystemParameter("<<ORDER_BY>>", _orderByUniqueName);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the order-by name for an axis type. It returns the stored value unless an
        /// alternative axis for that type is in use, the order is not overridden, and that axis has
        /// its own non-blank order-by. The chosen name is written back through OrderByUniqueName,
        /// which updates &lt;&lt;ORDER_BY&gt;&gt;. Example: stored [Measures].[Sales] with a row
        /// alternative using [Measures].[Qty] gives [Measures].[Qty], which then stays stored.
        /// </summary>
        private string GetOrderByUniqueName(string alternativeAxisId, ValidAxisType axisType)
        {
            string orderByUniqueName = OrderByUniqueName;
            if (!_orderByIsOverridden && AlternativeAxes != null)
            {
                if (AlternativeAxes.Any(x => x.ValidFor == axisType))
                {
                    AlternativeAxis alternativeAxisInUse = GetAlternativeAxisInUse(alternativeAxisId, axisType);

                    if (alternativeAxisInUse != null)
                    {
                        orderByUniqueName = !string.IsNullOrWhiteSpace(alternativeAxisInUse.OrderByUniqueName) ? alternativeAxisInUse.OrderByUniqueName : orderByUniqueName;
                        OrderByUniqueName = orderByUniqueName;
                    }
                }
            }
            return orderByUniqueName;
        }

        /// <summary>
        /// Every assignment rewrites &lt;&lt;ORDER_TYPE&gt;&gt; with the enum name, NONE included,
        /// even when the value is unchanged.
        /// </summary>
        public OrderType OrderType
        {
            get
            {
                return _orderType;
            }
            set
            {
                _orderType = value;
                AddSystemParameter("<<ORDER_TYPE>>", _orderType.ToString());
            }
        }

        /// <summary>
        /// Set by callers. GetOrderByUniqueName and GetOrderType read the backing field to decide
        /// whether alternative axes may change the order.
        /// </summary>
        public bool OrderByIsOverridden
        {
            get
            {
                return _orderByIsOverridden;
            }
            set
            {
                _orderByIsOverridden = value;
            }
        }

        /// <summary>
        /// Resolves the order type for an axis type the same way GetOrderByUniqueName resolves the
        /// name. An alternative axis in use supplies its OrderType unless that is NONE, and the
        /// result is written back through OrderType. Example: stored ASC with an alternative DESC
        /// gives DESC; an alternative NONE keeps ASC.
        /// </summary>
        private OrderType GetOrderType(string alternativeAxisId, ValidAxisType axisType)
        {
            OrderType orderType = OrderType;
            if (!_orderByIsOverridden && AlternativeAxes != null)
            {
                if (AlternativeAxes.Any(x => x.ValidFor == axisType))
                {
                    AlternativeAxis alternativeAxisInUse = GetAlternativeAxisInUse(alternativeAxisId, axisType);

                    if (alternativeAxisInUse != null)
                    {
                        orderType = (alternativeAxisInUse.OrderType != OrderType.NONE) ? alternativeAxisInUse.OrderType : OrderType;
                        OrderType = orderType;
                    }
                }
            }
            return orderType;
        }

        /// <summary>
        /// Used by TranslateGlobalVariables, which replaces each VariableID with its VariableValue
        /// as the last step of every builder; null skips that step.
        /// </summary>
        public ObservableCollection<GlobalVariable> GlobalVariables { get; set; }

        /// <summary>
        /// Builds fresh MDX on each read. Any exception becomes QueryGenerateError in Status, a
        /// message in StatusMessage, and an empty result. Status is assigned here only on failure.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string Mdx
        {
            get
            {
                string mdx = string.Empty;
                try
                {
                    mdx = BuildMdx(false);
                }
                catch (Exception e)
                {
                    string errorMessage = string.Format("An error occured while generating the MDX expression. Error: {0}", e.Message);
                    Status = QueryStatus.QueryGenerateError;
                    StatusMessage = errorMessage;
                    log.LogError(e, String.Empty);
                    mdx = String.Empty;
                }
                return mdx;
            }
        }

        /// <summary>
        /// Same as Mdx, but calls BuildMdx with true, which is passed on to CreateFromClause.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string MdxFiltersetPreview
        {
            get
            {
                string mdx = string.Empty;
                try
                {
                    mdx = BuildMdx(true);
                }
                catch (Exception e)
                {
                    string errorMessage = string.Format("An error occured while generating the MDX expression. Error: {0}", e.Message);
                    Status = QueryStatus.QueryGenerateError;
                    StatusMessage = errorMessage;
                    log.LogError(e, String.Empty);
                    mdx = String.Empty;
                }
                return mdx;
            }
        }

        /// <summary>
        /// On failure this returns the error message itself, not an empty string, and sets
        /// QueryBuildError. Success must therefore be told apart through Status, not through the
        /// text.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string Sql
        {
            get
            {
                string sql = string.Empty;
                try
                {
                    sql = BuildSql();
                }
                catch (Exception e)
                {
                    string errorMessage = string.Format("An error occured while generating the SQL expression. Error: {0}", e.Message);
                    Status = QueryStatus.QueryBuildError;
                    StatusMessage = errorMessage;
                    log.LogError(e, String.Empty);
                    sql = errorMessage;
                }
                return sql;
            }
        }

        /// <summary>
        /// Same pattern as Sql, with QuerySyntaxError as the failure status.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string Kql
        {
            get
            {
                string kql = string.Empty;
                try
                {
                    kql = BuildKql();
                }
                catch (Exception e)
                {
                    string errorMessage = string.Format("An error occured while generating the KQL expression. Error: {0}", e.Message);
                    Status = QueryStatus.QuerySyntaxError;
                    StatusMessage = errorMessage;
                    log.LogError(e, String.Empty);
                    kql = errorMessage;
                }
                return kql;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public IProvider Provider { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string StatusMessage { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryStatus Status { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryResult LastResult { get; set; }

        /// <summary>
        /// True only for DatabaseEngine states that hold an applied filter item which came from an
        /// MDX filter and has no SqlMemberName yet. BuildSql fills SQL parameters from
        /// SqlMemberName, so such items need their keys resolved first.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool MustResolveSqlKeys
        {
            get
            {
                if (QueryStateType == ServerTypes.DatabaseEngine)
                {
                    foreach (var afi in AppliedFilterItems)
                    {
                        if (afi.OriginatesFromMdxFilter && string.IsNullOrEmpty(afi.SqlMemberName))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        [XmlAttribute("DataCategory")]
        public string DataCategory { get; set; }

        /// <summary>
        /// Both this flag and DrillDownNonEmptyExpression must be set for DrillY to wrap drilled
        /// children in NonEmpty; either alone leaves plain .CHILDREN.
        /// </summary>
        public bool UseDrillDownNonEmptyExpression { get; set; }
        public string DrillDownNonEmptyExpression { get; set; }

        /// <summary>
        /// XmlSerializer needs this constructor, and DrillYEx uses it for its copy. It leaves
        /// QueryStateType at its default and every collection empty.
        /// </summary>
        public QueryState()
        {
            log = Logging.LoggerFactory.CreateLogger<QueryState>();
        }

        /// <summary>
        /// Dispatches on the runtime type of the definition, checked in the listed order, to set
        /// QueryStateType and copy the definition's contents. Any other type throws.
        /// </summary>
        public QueryState(CommonQueryDefinition Def) : this()
        {
            log = Logging.LoggerFactory.CreateLogger<QueryState>();

            if (Def is QueryDefinition)
            {
                QueryStateType = ServerTypes.AnalysisServices;
                PopulateFromQueryDefinition((Def as QueryDefinition));
            }
            else if (Def is DatabaseQueryDefinition)
            {
                QueryStateType = ServerTypes.DatabaseEngine;
                PopulateFromQueryDefinition((Def as DatabaseQueryDefinition));
            }
            else if (Def is AppInsightsQueryDefinition)
            {
                QueryStateType = ServerTypes.AppInsights;
                PopulateFromQueryDefinition((Def as AppInsightsQueryDefinition));
            }
            else
            {
                throw new Exception("Unknown query type on creation of QueryState.");
            }
        }

        /// <summary>
        /// Typed overload for MDX definitions. The one below covers database definitions; there is
        /// no AppInsights-typed overload, so those definitions go through the CommonQueryDefinition
        /// constructor.
        /// </summary>
        public QueryState(QueryDefinition Def) : this()
        {
            log = Logging.LoggerFactory.CreateLogger<QueryState>();

            QueryStateType = ServerTypes.AnalysisServices;
            PopulateFromQueryDefinition(Def);
        }

        public QueryState(DatabaseQueryDefinition Def) : this()
        {
            log = Logging.LoggerFactory.CreateLogger<QueryState>();

            QueryStateType = ServerTypes.DatabaseEngine;
            PopulateFromQueryDefinition(Def);
        }

        /// <summary>
        /// Resets axes, measures, parameters, applied filter items, both association maps, cell
        /// properties and the value filter, and empties CatalogName and CubeName. Calculated
        /// members, alternative axes, custom filters, drills, sort settings and system variables
        /// are kept.
        /// </summary>
        public void Clear()
        {
            CatalogName = string.Empty;
            CubeName = string.Empty;
            XAxis.Clear();
            YAxis.Clear();
            FilterAxis.Clear();
            DesigntimeFilterAxis.Clear();
            Measures.Clear();
            Parameters.Clear();
            AppliedFilterItems.Clear();
            FilterParameterAssociations.Clear();
            ContextFilterParameterAssociations.Clear();
            CellProperties = CellProperties.Default;
            SingleAppliedValueFilterItem = null;
        }

        /// <summary>
        /// Keeps the first association per parameter, matching IDs case-sensitively. A later call
        /// with the same parameterID and a different filterID is ignored: adding (P1, F1) then (P1,
        /// F2) leaves P1 tied to F1.
        /// </summary>
        public void AddFilterParameterAssociation(string parameterID, string filterID)
        {
            FilterParameterAssociation fpa = FilterParameterAssociations.Where(h => h.ParameterID == parameterID).FirstOrDefault();
            if (fpa == null)
            {
                fpa = new FilterParameterAssociation
                {
                    ParameterID = parameterID,
                    FilterID = filterID
                };
                FilterParameterAssociations.Add(fpa);
            }
        }

        /// <summary>
        /// Same first-wins rule for the context map. DrillYEx relies on both Add methods to copy
        /// the maps.
        /// </summary>
        public void AddContextFilterParameterAssociation(string parameterID, string filterID)
        {
            FilterParameterAssociation fpa = ContextFilterParameterAssociations.Where(h => h.ParameterID == parameterID).FirstOrDefault();
            if (fpa == null)
            {
                fpa = new FilterParameterAssociation
                {
                    ParameterID = parameterID,
                    FilterID = filterID
                };
                ContextFilterParameterAssociations.Add(fpa);
            }
        }

        /// <summary>
        /// Registers a custom filter once per FilterID, compared case-insensitively, so the first
        /// item for an ID wins. Impersonating items are also turned into MDX. With a template, the
        /// result becomes an ordinary applied filter item via AddFilterItem; otherwise a FILTER
        /// expression over Level and Measure becomes the single value-filter item.
        /// Non-impersonating items only feed token substitution in the builders.
        /// </summary>
        public void AddCustomFilterItem(AppliedCustomFilterItem customFilterItem)
        {
            // Both the stored items and the new one need a non-null FilterID for this comparison.
            if (AppliedCustomFilterItems.Where(p => p.FilterID.ToLower() == customFilterItem.FilterID.ToLower()).FirstOrDefault() != null)
            {
                return;
            }

            AppliedCustomFilterItems.Add(customFilterItem);

            if (customFilterItem.ImpersonateMember)
            {
                if (!string.IsNullOrEmpty(customFilterItem.Template))
                {
                    // Template placeholders are swapped verbatim; a null value removes its
                    // placeholder, since string.Replace with null deletes the match.
                    string tuple = customFilterItem.Template;
                    tuple = tuple.Replace("{VALUE01}", customFilterItem.Value01);
                    tuple = tuple.Replace("{VALUE02}", customFilterItem.Value02);

                    AppliedFilterItem filterItem = new AppliedFilterItem(customFilterItem.FilterID, customFilterItem.Dimension, customFilterItem.Hierarchy, tuple);
                    // AddFilterItem drops the result if it lacks a FilterID or expression, or if
                    // it duplicates an existing item.
                    AddFilterItem(filterItem);
                }
                else
                {
                    string level = customFilterItem.Level;
                    string hierarchy = customFilterItem.Hierarchy;
                    string measure = customFilterItem.Measure;
                    CustomFilterEqualityComparer comparer = customFilterItem.EqualityComparer;

                    string tuple = string.Empty;
                    string compString = "";

                    // Maps the comparer to an MDX operator. The between comparers and any other
                    // value fall back to =, which only matters when Value02 is empty.
                    switch (comparer)
                    {
                        case CustomFilterEqualityComparer.Smaller:
                            compString = "<";
                            break;
                        case CustomFilterEqualityComparer.SmallerOrEqual:
                            compString = "<=";
                            break;
                        case CustomFilterEqualityComparer.Equal:
                            compString = "=";
                            break;
                        case CustomFilterEqualityComparer.LargerOrEqual:
                            compString = ">=";
                            break;
                        case CustomFilterEqualityComparer.Larger:
                            compString = ">";
                            break;
                        default:
                            compString = "=";
                            break;
                    }

                    // One value gives a single comparison. Example: Level [Store].[City].Members,
                    // Measure [Measures].[Sales], Larger and Value01 1000 give
                    // FILTER([Store].[City].Members, ([Measures].[Sales] > 1000)).
                    if (string.IsNullOrEmpty(customFilterItem.Value02))
                    {
                        tuple = string.Format("FILTER({0}, ({1} {2} {3}))", level, measure, compString, customFilterItem.Value01);
                    }
                    else
                    {
                        // Two values give a range test. Its ends are inclusive only for
                        // BetweenIncludingLimits and exclusive for every other comparer. Example:
                        // 10 and 20 with BetweenIncludingLimits give ([Measures].[Sales] >= 10 AND
                        // [Measures].[Sales] <= 20).
                        if (comparer == CustomFilterEqualityComparer.BetweenIncludingLimits)
                        {
                            tuple = string.Format("FILTER({0}, ({1} >= {2} AND {1} <= {3}))", level, measure, customFilterItem.Value01, customFilterItem.Value02);
                        }
                        else
                        {
                            tuple = string.Format("FILTER({0}, ({1} > {2} AND {1} < {3}))", level, measure, customFilterItem.Value01, customFilterItem.Value02);
                        }
                    }

                    // The FILTER text is stored as the UniqueName of the tuple's single element,
                    // together with caption, dimension and hierarchy.
                    AppliedFilterItem filterItem = new AppliedFilterItem();
                    filterItem.FilterID = customFilterItem.FilterID;
                    filterItem.FilterCaption = customFilterItem.FilterCaption;
                    filterItem.Tuple = new Tuple();
                    filterItem.Tuple.Elements.Add(new QueryStateBaseElement { Caption = customFilterItem.Caption, Hierarchy = hierarchy, Dimension = customFilterItem.Dimension, UniqueName = tuple });

                    // Replaces any earlier value filter; only the most recent non-template
                    // impersonating item is kept.
                    SingleAppliedValueFilterItem = filterItem;
                }
            }
        }

        /// <summary>
        /// Read by CreateForcedSubCubeExpression and copied by DrillYEx.
        /// </summary>
        public AppliedFilterItem SingleAppliedValueFilterItem
        {
            get
            {
                return _singleAppliedFilterValueItem;
            }
            set
            {
                _singleAppliedFilterValueItem = value;
            }
        }

        /// <summary>
        /// Adds an applied filter item after three checks, each of which logs a warning and returns
        /// on failure. The item must be non-null, have a FilterID, and have a Tuple with an
        /// Expression. Duplicates are skipped when FilterID and expression both match ignoring
        /// case: ('Region', '[Geo].[Region].&amp;[N]') and ('region', '[GEO].[Region].&amp;[n]')
        /// count as the same item.
        /// </summary>
        public void AddFilterItem(AppliedFilterItem filterItem)
        {
            if (filterItem == null)
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning("FilterItem was null! Cannot add this filter...!");
                return;
            }

            string filterId = filterItem.FilterID != null ? filterItem.FilterID.ToLower() : "";
            string expression = filterItem.Tuple != null && filterItem.Tuple.Expression != null ? filterItem.Tuple.Expression.ToLower() : "";

            if (string.IsNullOrEmpty(filterId))
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning("FilterItem is missing FilterId! Cannot add this FilterItem");
                return;
            }

            if (string.IsNullOrEmpty(expression))
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning("FilterItem on filter '" + filterId + "' is missing Tuple/Expression! Cannot add this FilterItem");
                return;
            }

            // The comparison expects every stored item to have a FilterID and a Tuple expression,
            // as items added through this method do.
            if (AppliedFilterItems != null && AppliedFilterItems.Count > 0)
            {
                if (AppliedFilterItems.Where(p => (p.FilterID.ToLower() == filterId) && (p.Tuple.Expression.ToLower() == expression)).FirstOrDefault() != null)
                {
                    return;
                }
            }

            AppliedFilterItems.Add(filterItem);
        }

        /// <summary>
        /// Overwrites instead of throwing on a repeated key.
        /// </summary>
        private void AddCustomFilterValue(string Key, string Value)
        {
            if (CustomFilterValues.ContainsKey(Key))
            {
                CustomFilterValues.Remove(Key);
            }
            CustomFilterValues.Add(Key, Value);
        }

        /// <summary>
        /// Appends without any duplicate check.
        /// </summary>
        public void AddFilterExpression(string Expression)
        {
            FilterExpressions.Add(Expression);
        }

        /// <summary>
        /// Remove-then-add gives overwrite semantics, so repeated calls with the same name keep
        /// only the last value.
        /// </summary>
        public void AddSystemParameter(string ParameterName, string ParameterValue)
        {
            if (_systemVariables.ContainsKey(ParameterName))
            {
                _systemVariables.Remove(ParameterName);
            }
            _systemVariables.Add(ParameterName, ParameterValue);
        }

        /// <summary>
        /// Names that are not present are ignored.
        /// </summary>
        public void RemoveSystemParameter(string ParameterName)
        {
            if (_systemVariables.ContainsKey(ParameterName))
            {
                _systemVariables.Remove(ParameterName);
            }
        }

        /// <summary>
        /// The lookup matches FilterID and expression ignoring case, but it only gates the call.
        /// List.Remove then removes the first element equal to the argument under the item type's
        /// Equals. The argument needs a FilterID and a Tuple expression.
        /// </summary>
        public void RemoveFilterItem(AppliedFilterItem filterItem)
        {
            if (AppliedFilterItems.Where(p => (p.FilterID.ToLower() == filterItem.FilterID.ToLower()) && (p.Tuple.Expression.ToLower() == filterItem.Tuple.Expression.ToLower())).FirstOrDefault() == null)
            {
                return;
            }

            AppliedFilterItems.Remove(filterItem);
        }

        /// <summary>
        /// Clears every applied filter item by delegating with no ID.
        /// </summary>
        public void ClearAllFilterItems()
        {
            ClearAllFilterItems(null);
        }

        /// <summary>
        /// Null or empty removes all items; otherwise each item whose FilterID matches ignoring
        /// case is removed. The loop runs from the end so RemoveAt does not shift items still to be
        /// visited: items F1, F2, F1 with 'f1' leave only F2.
        /// </summary>
        public void ClearAllFilterItems(string FilterID)
        {
            if (string.IsNullOrEmpty(FilterID))
            {
                AppliedFilterItems.Clear();
            }
            else
            {
                for (int i = AppliedFilterItems.Count - 1; i >= 0; i--)
                {
                    if (AppliedFilterItems[i].FilterID.ToLower() == FilterID.ToLower())
                    {
                        AppliedFilterItems.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a clicked row into a tuple and returns MDX for its children. Every member but the
        /// last becomes a braced set of itself. The last becomes the set of its children, wrapped
        /// in NonEmpty when that option is configured. Example: members [Geo].&amp;[SE] and
        /// [Prod].&amp;[Bike] give {[Geo].&amp;[SE]} and {[Prod].&amp;[Bike].CHILDREN}.
        /// </summary>
        public string DrillY(QueryRow DrilledRow)
        {
            Tuple DrilledTuple = new Tuple();

            foreach (QueryMember DrilledMember in DrilledRow.Members)
            {
                QueryStateBaseElement DrilledElement = new QueryStateBaseElement();

                // The last position is found with IndexOf, which returns the index of the first
                // member equal to the current one.
                if (DrilledRow.Members.IndexOf(DrilledMember) == DrilledRow.Members.Count - 1)
                {
                    if (UseDrillDownNonEmptyExpression && !string.IsNullOrEmpty(DrillDownNonEmptyExpression))
                    {
                        DrilledElement.UniqueName = "NonEmpty({" + DrilledMember.UniqueName + ".CHILDREN}, " + DrillDownNonEmptyExpression + ")";
                    }
                    else
                    {
                        DrilledElement.UniqueName = "{" + DrilledMember.UniqueName + ".CHILDREN}";

                    }
                    // For the drilled member, Name, UniqueName and Expression all hold the same
                    // set text; for the other members, Name keeps the bare unique name.
                    DrilledElement.Name = DrilledElement.UniqueName;
                    DrilledElement.Expression = DrilledElement.UniqueName;
                }
                else
                {
                    DrilledElement.Name = DrilledMember.UniqueName;
                    DrilledElement.UniqueName = "{" + DrilledMember.UniqueName + "}";
                    DrilledElement.Expression = "{" + DrilledMember.UniqueName + "}";
                }
                DrilledElement.Dimension = DrilledMember.Dimension;
                DrilledElement.Hierarchy = DrilledMember.Hierarchy;
                DrilledTuple.Elements.Add(DrilledElement);
            }

            return DrillYEx(DrilledTuple);
        }

        /// <summary>
        /// Records the drill and returns MDX for the drilled rows alone. A matching undrill is
        /// cancelled instead of adding a drill, and an existing drill with the same unique name
        /// (ignoring case) is not added twice. The returned text comes from a fresh QueryState
        /// whose row axis holds only the drilled tuple. Build errors land in that copy's Status,
        /// not here.
        /// </summary>
        private string DrillYEx(Tuple DrilledTuple)
        {
            Tuple unDrillMember = YAxisUnDrills.Where(p => p.UniqueName.ToLower() == DrilledTuple.UniqueName.ToLower()).FirstOrDefault();

            if (unDrillMember != null)
            {
                YAxisUnDrills.Remove(unDrillMember);
            }
            else
            {
                if (YAxisDrills.Where(p => p.UniqueName.ToLower() == DrilledTuple.UniqueName.ToLower()).FirstOrDefault() == null)
                {
                    YAxisDrills.Add(DrilledTuple);
                }
            }

            //// Copy state and make changes
            QueryState qsCopy = new QueryState();

            // Axes, measures, query properties and forced subcube settings are assigned by
            // reference, so the copy shares those objects. The HierarchizeRows and
            // IncludeEmptyRows changes below therefore also reach this instance's QueryProperties.
            qsCopy.CatalogName = CatalogName;
            qsCopy.CellProperties = CellProperties;
            qsCopy.CubeName = CubeName;
            qsCopy.FilterAxis = FilterAxis;
            qsCopy.DesigntimeFilterAxis = DesigntimeFilterAxis;
            qsCopy.Measures = Measures;
            qsCopy.QueryProperties = QueryProperties;
            qsCopy.AlternativeColumnAxisID = AlternativeColumnAxisID;
            qsCopy.AlternativeRowAxisID = AlternativeRowAxisID;
            // Only column alternatives are copied. With no row alternatives, the copy's BuildMdx
            // leaves its YAxis alone instead of replacing the drilled tuple with a row
            // alternative's elements.
            foreach (AlternativeAxis aa in AlternativeAxes)
            {
                if (aa.ValidFor == ValidAxisType.Columns)
                {
                    qsCopy.AlternativeAxes.Add(aa);
                }
            }
            qsCopy.XAxis = XAxis;

            foreach (CalculatedMember cm in CalculatedMembers)
            {
                qsCopy.CalculatedMembers.Add(cm);
            }

            //// Drilled row axis
            foreach (QueryStateBaseElement DrilledElement in DrilledTuple.Elements)
            {
                // The row alternative selected on this instance still supplies sorting,
                // hierarchize and empty-row settings to the copy. The check runs once per element
                // with the same result each time.
                qsCopy.YAxis.AddElement(DrilledElement);
                if (AlternativeAxes.Count > 0 && !string.IsNullOrEmpty(AlternativeRowAxisID))
                {
                    AlternativeAxis alternativeAxisInUse = AlternativeAxes.Where(p => p.ID == AlternativeRowAxisID).FirstOrDefault();

                    if (alternativeAxisInUse != null)
                    {
                        if (alternativeAxisInUse.HierarchicalSorting.HasValue)
                        {
                            qsCopy.HierarchicalSorting = alternativeAxisInUse.HierarchicalSorting.Value;
                        }
                        if (alternativeAxisInUse.Hierarchize.HasValue)
                        {
                            qsCopy.QueryProperties.HierarchizeRows = alternativeAxisInUse.Hierarchize.Value;
                        }
                        if (alternativeAxisInUse.IncludeEmptyRows.HasValue)
                        {
                            qsCopy.QueryProperties.IncludeEmptyRows = alternativeAxisInUse.IncludeEmptyRows.Value;
                        }
                    }
                }
            }

            // The Add methods keep the first association per parameter, matching how this instance
            // filled its own maps.
            foreach (FilterParameterAssociation fpa in FilterParameterAssociations)
            {
                qsCopy.AddFilterParameterAssociation(fpa.ParameterID, fpa.FilterID);
            }

            foreach (FilterParameterAssociation cpa in ContextFilterParameterAssociations)
            {
                qsCopy.AddContextFilterParameterAssociation(cpa.ParameterID, cpa.FilterID);
            }

            foreach (Parameter pm in Parameters)
            {
                if (qsCopy.Parameters != null) qsCopy.Parameters.Add(pm);
            }

            // The copy's dictionary starts empty, so Add cannot collide. At the end, the OrderType
            // assignment rewrites <<ORDER_TYPE>>, and the OrderByUniqueName assignment rewrites
            // <<ORDER_BY>> when the name is not empty.
            foreach (KeyValuePair<string, string> kvp in SystemVariables)
            {
                if (qsCopy.SystemVariables != null)
                {
                    qsCopy.SystemVariables.Add(kvp.Key, kvp.Value);
                }
            }

            // A new collection holding the same variable objects.
            if (GlobalVariables != null)
            {
                qsCopy.GlobalVariables = new ObservableCollection<GlobalVariable>();
                foreach (GlobalVariable kvp in GlobalVariables)
                {
                    if (qsCopy.GlobalVariables != null)
                    {
                        qsCopy.GlobalVariables.Add(kvp);
                    }
                }
            }

            // Filter items are cloned before the custom filter items are re-added. Any filter item
            // an impersonating custom filter derives is then deduplicated by AddFilterItem against
            // these clones.
            foreach (AppliedFilterItem afi in this.AppliedFilterItems)
            {
                qsCopy.AppliedFilterItems.Add(afi.Clone());
            }

            foreach (var customFilterItem in this.AppliedCustomFilterItems)
            {
                qsCopy.AddCustomFilterItem(customFilterItem);
            }

            foreach (CustomFilterDefault cfd in this.CustomFilterDefaults)
            {
                qsCopy.CustomFilterDefaults.Add(cfd);
            }


            // Assigned after the custom filters, so this instance's value filter replaces any one
            // the re-added custom filters produced.
            qsCopy.SingleAppliedValueFilterItem = SingleAppliedValueFilterItem;
            qsCopy.ForcedSubCubeProperties = ForcedSubCubeProperties;
            qsCopy.OrderByUniqueName = OrderByUniqueName;
            qsCopy.OrderType = OrderType;
            // Reading Mdx on the copy runs BuildMdx there, which may also rewrite the shared
            // QueryProperties.
            return qsCopy.Mdx;
        }

        /// <summary>
        /// Builds the tuple of a collapsed row and records it through UnDrillYEx. Unlike DrillY,
        /// the elements carry no braces: the last member becomes member.CHILDREN and the others
        /// stay bare. Nothing is returned; the next build shows the change.
        /// </summary>
        public void UnDrillY(QueryRow UnDrilledRow)
        {
            Tuple UnDrilledTuple = new Tuple();
            foreach (QueryMember UnDrilledMember in UnDrilledRow.Members)
            {
                QueryStateBaseElement UnDrilledElement = new QueryStateBaseElement();
                if (UnDrilledRow.Members.IndexOf(UnDrilledMember) == UnDrilledRow.Members.Count - 1)
                {
                    UnDrilledElement.Name = UnDrilledMember.UniqueName + ".CHILDREN";
                    UnDrilledElement.UniqueName = UnDrilledMember.UniqueName + ".CHILDREN";
                    UnDrilledElement.Expression = UnDrilledMember.UniqueName + ".CHILDREN";
                }
                else
                {
                    UnDrilledElement.Name = UnDrilledMember.UniqueName;
                    UnDrilledElement.UniqueName = UnDrilledMember.UniqueName;
                    UnDrilledElement.Expression = UnDrilledMember.UniqueName;
                }
                UnDrilledElement.Dimension = UnDrilledMember.Dimension;
                UnDrilledElement.Hierarchy = UnDrilledMember.Hierarchy;
                UnDrilledTuple.Elements.Add(UnDrilledElement);
            }

            UnDrillYEx(UnDrilledTuple);
        }

        /// <summary>
        /// If a recorded drill has the same unique name ignoring case, that drill is removed,
        /// undoing it. Otherwise the tuple is stored as an undrill, without a duplicate check.
        /// </summary>
        private void UnDrillYEx(Tuple UnDrilledTuple)
        {
            Tuple DrillMember = YAxisDrills.Where(p => p.UniqueName.ToLower() == UnDrilledTuple.UniqueName.ToLower()).FirstOrDefault();

            if (DrillMember != null)
            {
                YAxisDrills.Remove(DrillMember);
            }
            else
            {
                YAxisUnDrills.Add(UnDrilledTuple);
            }
        }

        /// <summary>
        /// Sets the order member and direction and returns freshly built MDX. With
        /// HierarchicalSorting off, ASC becomes BASC and DESC becomes BDESC. Both setters also
        /// update &lt;&lt;ORDER_BY&gt;&gt; and &lt;&lt;ORDER_TYPE&gt;&gt;. Unlike the Mdx getter,
        /// exceptions from BuildMdx propagate to the caller.
        /// </summary>
        public string Sort(string UniqueName, OrderType SortingType)
        {
            OrderByUniqueName = UniqueName;
            OrderType = SortingType;
            if (!HierarchicalSorting)
            {
                if (OrderType == OrderType.ASC)
                {
                    OrderType = OrderType.BASC;
                }
                else if (OrderType == OrderType.DESC)
                {
                    OrderType = OrderType.BDESC;
                }
            }
            return BuildMdx(false);
        }

        /// <summary>
        /// Qualifies a date picker hierarchy with its dimension when the bracket-free, lower-cased
        /// hierarchy name does not contain the dimension name: [Date] in [Calendar] gives
        /// [Calendar].[Date], while [Calendar].[Date] stays unchanged. It also writes the result
        /// into every X and Y axis hierarchy still named &lt;&lt;DP_DIMHIER&gt;&gt;, so the first
        /// call in SetDatePickerParameters fills those placeholders.
        /// </summary>
        private string ResolveDatePickerHierarchy(string hierCandidate, string dimension)
        {
            string hierarchy = "";
            // CHECK: Might not be true in all cases! but usually it's ok..
            string checkableHierName = hierCandidate.Replace("[", "").Replace("]", "").ToLower();
            string compDimension = dimension.Replace("[", "");
            compDimension = compDimension.Replace("]", "");
            compDimension = compDimension.ToLower();

            if (!checkableHierName.Contains(compDimension))
            {
                hierarchy = dimension + "." + hierCandidate;
            }
            else
            {
                hierarchy = hierCandidate;
            }

            foreach (Hierarchy tempH in this.XAxis.Hierarchies)
            {
                if (tempH.Hierarchy == "<<DP_DIMHIER>>")
                {
                    tempH.Hierarchy = hierarchy;
                }
            }
            foreach (Hierarchy tempH in this.YAxis.Hierarchies)
            {
                if (tempH.Hierarchy == "<<DP_DIMHIER>>")
                {
                    tempH.Hierarchy = hierarchy;
                }
            }

            return hierarchy;
        }

        /// <summary>
        /// Same qualification rule, without touching the axes. ExistOnOtherAxis uses it to compare
        /// axis hierarchies with filter hierarchies.
        /// </summary>
        private string ResolveBracketlessHierarchy(string hierCandidate, string dimension)
        {
            string hierarchy = "";
            // CHECK: Might not be true in all cases! but usually it's ok..
            string checkableHierName = hierCandidate.Replace("[", "").Replace("]", "").ToLower();
            string compDimension = dimension.Replace("[", "");
            compDimension = compDimension.Replace("]", "");
            compDimension = compDimension.ToLower();

            if (!checkableHierName.Contains(compDimension))
            {
                hierarchy = dimension + "." + hierCandidate;
            }
            else
            {
                hierarchy = hierCandidate;
            }

            return hierarchy;
        }

        /// <summary>
        /// Publishes a date picker filter as system variables. These cover the resolved filter and
        /// comparison hierarchies, SQL member names, date level, selected, today, period and shift
        /// members, and the first and last years of both periods.
        /// InjectSystemAndDatePickerVariables substitutes most of them into MDX, and BuildSql
        /// substitutes the SQL member ones. Returns early when the filter tuple is empty, and
        /// expects TuplePP to hold at least one element.
        /// </summary>
        public void SetDatePickerParameters(DatePickerAppliedFilterItem dpAfi)
        {
            if (dpAfi.Tuple.Elements.Count == 0)
            {
                return;
            }

            // NB: We need to guess a Dimension & Hierarchy for Today_Day_Member + Today_WeekDay_Member since this is not known by the Template we have saved...
            string dpFilterHierarchy = ResolveDatePickerHierarchy(dpAfi.Tuple.Elements[0].Hierarchy, dpAfi.Tuple.Elements[0].Dimension);

            // The comparison-period hierarchy is resolved the same way; any <<DP_DIMHIER>> axis
            // placeholders were already replaced by the first call.
            string dpCompHierarchy = ResolveDatePickerHierarchy(dpAfi.TuplePP.Elements[0].Hierarchy, dpAfi.TuplePP.Elements[0].Dimension);


            this.DatePickerAfi = dpAfi;
            AddSystemParameter("<<DP_SQL_MEMBER>>", dpAfi.SqlMemberName);
            AddSystemParameter("<<DP_SQL_MEMBER_ESCAPED>>", dpAfi.SqlMemberNameEscaped);

            AddSystemParameter("<<DP_SQL_SELECTED_MEMBER>>", dpAfi.SqlMemberSELECTEDName);
            AddSystemParameter("<<DP_SQL_SELECTED_MEMBER_ESCAPED>>", dpAfi.SqlMemberSELECTEDNameEscaped);

            AddSystemParameter("<<DP_DIMHIER>>", dpFilterHierarchy);
            AddSystemParameter("<<DP_DIMHIER_PP>>", dpCompHierarchy);
            AddSystemParameter("<<DP_USED_DATE_LEVEL>>", dpAfi.DateLevel.ToString());


            AddSystemParameter("<<DP_SELECTED_MEMBER_DAY>>", dpAfi.SELECTEDDAY_Member);
            AddSystemParameter("<<DP_SELECTED_MEMBER_DAY_CAPTION>>", dpAfi.SELECTEDDAY_Member_Caption);

            AddSystemParameter("<<DP_LAST_SELECTED_MEMBER_DAY>>", dpAfi.LastSELECTEDDAY_Member);

            AddSystemParameter("<<DP_SELECTED_MEMBER_WEEKDAY>>", dpAfi.SELECTEDWEEKDAY_Member);
            AddSystemParameter("<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>", dpAfi.SELECTEDWEEKDAY_Member_Caption);

            AddSystemParameter("<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>", dpAfi.LastSELECTEDWEEKDAY_Member);

            AddSystemParameter("<<DP_TODAY_DAY>>", dpAfi.Today_Day_Member);
            AddSystemParameter("<<DP_TODAY_WEEKDAY>>", dpAfi.Today_WeekDay_Member);

            AddSystemParameter("<<DP_CP_MEMBER_CAPTION>>", dpAfi.CP_Member_Caption);
            AddSystemParameter("<<DP_CP_MEMBER>>", dpAfi.CP_Member);
            AddSystemParameter("<<DP_CP_MEMBER_START>>", dpAfi.CP_Member_Start);
            AddSystemParameter("<<DP_CP_MEMBER_END>>", dpAfi.CP_Member_End);
            AddSystemParameter("<<DP_CP_SET>>", dpAfi.CP_Set);


            AddSystemParameter("<<DP_PP_MEMBER_CAPTION>>", dpAfi.PP_Member_Caption);
            AddSystemParameter("<<DP_PP_MEMBER>>", dpAfi.PP_Member);
            AddSystemParameter("<<DP_PP_MEMBER_START>>", dpAfi.PP_Member_Start);
            AddSystemParameter("<<DP_PP_MEMBER_END>>", dpAfi.PP_Member_End);
            AddSystemParameter("<<DP_PP_SET>>", dpAfi.PP_Set);

            AddSystemParameter("<<DP_YTD_MEMBER_CAPTION>>", dpAfi.YTD_Member_Caption);
            AddSystemParameter("<<DP_YTD_MEMBER>>", dpAfi.YTD_Member);
            AddSystemParameter("<<DP_YTD_MEMBER_START>>", dpAfi.YTD_Member_Start);
            AddSystemParameter("<<DP_YTD_MEMBER_END>>", dpAfi.YTD_Member_End);
            AddSystemParameter("<<DP_YTD_SET>>", dpAfi.YTD_Set);

            AddSystemParameter("<<DP_YTDLY_MEMBER_CAPTION>>", dpAfi.YTDLY_Member_Caption);
            AddSystemParameter("<<DP_YTDLY_MEMBER>>", dpAfi.YTDLY_Member);
            AddSystemParameter("<<DP_YTDLY_MEMBER_START>>", dpAfi.YTDLY_Member_Start);
            AddSystemParameter("<<DP_YTDLY_MEMBER_END>>", dpAfi.YTDLY_Member_End);
            AddSystemParameter("<<DP_YTDLY_SET>>", dpAfi.YTDLY_Set);

            AddSystemParameter("<<DP_PTD_MEMBER_CAPTION>>", dpAfi.PTD_Member_Caption);
            AddSystemParameter("<<DP_PTD_MEMBER>>", dpAfi.PTD_Member);
            AddSystemParameter("<<DP_PTD_MEMBER_START>>", dpAfi.PTD_Member_Start);
            AddSystemParameter("<<DP_PTD_MEMBER_END>>", dpAfi.PTD_Member_End);
            AddSystemParameter("<<DP_PTD_SET>>", dpAfi.PTD_Set);

            AddSystemParameter("<<DP_PTDLY_MEMBER_CAPTION>>", dpAfi.PTDLY_Member_Caption);
            AddSystemParameter("<<DP_PTDLY_MEMBER>>", dpAfi.PTDLY_Member);
            AddSystemParameter("<<DP_PTDLY_MEMBER_START>>", dpAfi.PTDLY_Member_Start);
            AddSystemParameter("<<DP_PTDLY_MEMBER_END>>", dpAfi.PTDLY_Member_End);
            AddSystemParameter("<<DP_PTDLY_SET>>", dpAfi.PTDLY_Set);

            AddSystemParameter("<<DP_SHIFT_NEXT_MEMBER>>", dpAfi.SHIFT_NEXT_Member);
            AddSystemParameter("<<DP_SHIFT_NEXT_MEMBER_CAPTION>>", dpAfi.SHIFT_NEXT_Member_Caption);

            AddSystemParameter("<<DP_SHIFT_NEXT_LY_MEMBER>>", dpAfi.SHIFT_NEXT_LY_Member);
            AddSystemParameter("<<DP_SHIFT_NEXT_LY_MEMBER_CAPTION>>", dpAfi.SHIFT_NEXT_LY_Member_Caption);

            AddSystemParameter("<<DP_SHIFT_PREV_MEMBER>>", dpAfi.SHIFT_PREV_Member);
            AddSystemParameter("<<DP_SHIFT_PREV_MEMBER_CAPTION>>", dpAfi.SHIFT_PREV_Member_Caption);

            AddSystemParameter("<<DP_SHIFT_PREV_LY_MEMBER>>", dpAfi.SHIFT_PREV_LY_Member);
            AddSystemParameter("<<DP_SHIFT_PREV_LY_MEMBER_CAPTION>>", dpAfi.SHIFT_PREV_LY_Member_Caption);

            // Each year is the Year of the nullable date as text, or an empty string when the date
            // is missing.
            AddSystemParameter("<<DP_CP_FIRST_YEAR>>", dpAfi.FirstCPDate.HasValue ? dpAfi.FirstCPDate.Value.Year.ToString() : "");
            AddSystemParameter("<<DP_CP_LAST_YEAR>>", dpAfi.LastCPDate.HasValue ? dpAfi.LastCPDate.Value.Year.ToString() : "");
            AddSystemParameter("<<DP_PP_FIRST_YEAR>>", dpAfi.FirstPPDate.HasValue ? dpAfi.FirstPPDate.Value.Year.ToString() : "");
            AddSystemParameter("<<DP_PP_LAST_YEAR>>", dpAfi.LastPPDate.HasValue ? dpAfi.LastPPDate.Value.Year.ToString() : "");

        }

        /// <summary>
        /// Picks a running-totals replacement for a date element. When UseRunningTotalsForYesterday
        /// is explicitly false and BeforeRunningTotals has entries, it returns the first entry for
        /// dateElement with a non-empty Expression. Otherwise originalValue comes back unchanged.
        /// </summary>
        private string ConciderRunningTotals(DatePickerAppliedFilterItem dpAfi, string dateElement, string originalValue)
        {
            if (dpAfi.BeforeRunningTotals?.Count > 0 && UseRunningTotalsForYesterday == false)
            {
                DateElementExpression dateElementExpression = null;
                dateElementExpression = dpAfi.BeforeRunningTotals?.Find(p => p.DateElement == dateElement && !string.IsNullOrEmpty(p.Expression));

                if (dateElementExpression != null)
                {
                    return dateElementExpression.Expression;
                }
            }

            return originalValue;
        }

        /// <summary>
        /// Removes the date picker tokens set by SetDatePickerParameters. The four first and last
        /// year tokens and DatePickerAfi are not touched here.
        /// </summary>
        public void ClearDatePickerParameters()
        {
            RemoveSystemParameter("<<DP_SQL_MEMBER>>");
            RemoveSystemParameter("<<DP_SQL_MEMBER_ESCAPED>>");
            RemoveSystemParameter("<<DP_SQL_SELECTED_MEMBER>>");
            RemoveSystemParameter("<<DP_SQL_SELECTED_MEMBER_ESCAPED>>");
            RemoveSystemParameter("<<DP_DIMHIER>>");
            RemoveSystemParameter("<<DP_DIMHIER_PP>>");
            RemoveSystemParameter("<<DP_USED_DATE_LEVEL>>");

            RemoveSystemParameter("<<DP_SELECTED_MEMBER_DAY>>");
            RemoveSystemParameter("<<DP_SELECTED_MEMBER_DAY_CAPTION>>");

            RemoveSystemParameter("<<DP_SELECTED_MEMBER_WEEKDAY>>");
            RemoveSystemParameter("<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>");

            RemoveSystemParameter("<<DP_LAST_SELECTED_MEMBER_DAY>>");
            RemoveSystemParameter("<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>");

            RemoveSystemParameter("<<DP_TODAY_DAY>>");
            RemoveSystemParameter("<<DP_TODAY_WEEKDAY>>");

            RemoveSystemParameter("<<DP_CP_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_CP_MEMBER>>");
            RemoveSystemParameter("<<DP_CP_MEMBER_START>>");
            RemoveSystemParameter("<<DP_CP_MEMBER_END>>");
            RemoveSystemParameter("<<DP_CP_SET>>");

            RemoveSystemParameter("<<DP_PP_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_PP_MEMBER>>");
            RemoveSystemParameter("<<DP_PP_MEMBER_START>>");
            RemoveSystemParameter("<<DP_PP_MEMBER_END>>");
            RemoveSystemParameter("<<DP_PP_SET>>");

            RemoveSystemParameter("<<DP_YTD_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_YTD_MEMBER>>");
            RemoveSystemParameter("<<DP_YTD_MEMBER_START>>");
            RemoveSystemParameter("<<DP_YTD_MEMBER_END>>");
            RemoveSystemParameter("<<DP_YTD_SET>>");

            RemoveSystemParameter("<<DP_YTDLY_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_YTDLY_MEMBER>>");
            RemoveSystemParameter("<<DP_YTDLY_MEMBER_START>>");
            RemoveSystemParameter("<<DP_YTDLY_MEMBER_END>>");
            RemoveSystemParameter("<<DP_YTDLY_SET>>");

            RemoveSystemParameter("<<DP_PTD_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_PTD_MEMBER>>");
            RemoveSystemParameter("<<DP_PTD_MEMBER_START>>");
            RemoveSystemParameter("<<DP_PTD_MEMBER_END>>");
            RemoveSystemParameter("<<DP_PTD_SET>>");

            RemoveSystemParameter("<<DP_PTDLY_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_PTDLY_MEMBER>>");
            RemoveSystemParameter("<<DP_PTDLY_MEMBER_START>>");
            RemoveSystemParameter("<<DP_PTDLY_MEMBER_END>>");
            RemoveSystemParameter("<<DP_PTDLY_SET>>");

            RemoveSystemParameter("<<DP_SHIFT_NEXT_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_SHIFT_NEXT_MEMBER>>");

            RemoveSystemParameter("<<DP_SHIFT_NEXT_LY_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_SHIFT_NEXT_LY_MEMBER>>");

            RemoveSystemParameter("<<DP_SHIFT_PREV_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_SHIFT_PREV_MEMBER>>");

            RemoveSystemParameter("<<DP_SHIFT_PREV_LY_MEMBER_CAPTION>>");
            RemoveSystemParameter("<<DP_SHIFT_PREV_LY_MEMBER>>");
        }

        /// <summary>
        /// Builds a SQL Server full-text search over a member index table and returns the T-SQL
        /// text. Matching runs on node_name with the CONTAINS term from BuildContainsStatement,
        /// optionally narrowed to a hierarchy and a level. Results are ordered by level number,
        /// then name. Max adds a TOP clause, a blank table name falls back to the default index
        /// table, and reads use read-uncommitted isolation.
        /// </summary>
        public string GetFullTextSearchSql(string Cube, string Dimension, string Hierarchy, string FullTextTable, List<string> searchStrings, int? Max = null, int? maxLevelDepth = null, string levelNames = null, string rawQuery = null, string limitToLevel = null)
        {
            if (string.IsNullOrWhiteSpace(FullTextTable))
                FullTextTable = @"[pellalix].[CubeContent_IndexSearch]";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Set transaction isolation level read uncommitted");

            if (!string.IsNullOrEmpty(Hierarchy))
            {
                // Values go into T-SQL literals with single quotes doubled, and are wrapped in
                // double quotes so CONTAINS treats them as one phrase: Store's becomes
                // '"Store''s"'.
                sb.AppendLine($"DECLARE @hierarchy sysname = '\"{Hierarchy.Replace("'", "''")}\"'");
            }
            if (!string.IsNullOrEmpty(limitToLevel))
            {
                // The level name is trimmed of spaces and asterisks before quoting.
                sb.AppendLine($"DECLARE @levelName sysname = '\"{limitToLevel.Trim().Trim('*').Replace("'", "''")}\"'");
            }
            // An empty or null rawQuery yields an empty search term.
            string searchStatement = "DECLARE @search varchar(8000) = '" + BuildContainsStatement(rawQuery).Replace("'", "''") + "'";

            sb.AppendLine(searchStatement);
            sb.AppendLine("");
            sb.Append("SELECT ");
            if (Max != null)
            {
                sb.AppendLine("TOP " + Max.GetValueOrDefault().ToString() + " ");
            }

            sb.AppendLine("[node_unique_name] as [__UniqueName__]");
            sb.AppendLine(",[node_name] as [__Caption__]");
            sb.AppendLine(",[Cube_Name] as [__CubeName__]");
            // Dimension and hierarchy come back wrapped in square brackets; the other columns are
            // returned as stored.
            sb.AppendLine(",'[' + [node_dimension] + ']' as [__Dimension__]");
            sb.AppendLine(",'[' + [node_hierarchy] + ']' as [__Hierarchy__]");
            sb.AppendLine(",[node_level] as [__Level__]");
            sb.AppendLine(",[node_key] as [Key]");
            sb.AppendLine(",[node_level_no] as [__LevelNo__]");
            sb.AppendLine(",[parent_unique_name] as [__ParentUniqueName__]");
            sb.AppendLine(",[Node_Id] as NodeId");
            sb.AppendLine(",[Tabular_Member] as [__TabularMember__]");

            // The table name is inserted as given, without the quoting applied to the declared
            // variables.
            sb.AppendLine("FROM " + FullTextTable);
            sb.AppendLine("WHERE CONTAINS([node_name], @search)");

            if (!string.IsNullOrEmpty(Hierarchy))
            {
                sb.AppendLine("AND CONTAINS([node_hierarchy], @hierarchy)");
            }

            // A level of just * declares @levelName but adds no level condition, so all levels are
            // searched.
            if (!string.IsNullOrEmpty(limitToLevel))
            {
                if (limitToLevel != "*")
                {
                    sb.AppendLine("AND CONTAINS([node_level], @levelName)");
                }
            }

            sb.AppendLine(Environment.NewLine + "ORDER BY [node_level_no], [node_name]");

            return sb.ToString();
        }

        /// <summary>
        /// Turns comma- and plus-separated user input into a CONTAINS condition. Commas become OR,
        /// plus signs become AND, and each part is quoted with a wildcard by
        /// HandleFullTextSearchQueryPart. Example: bike,red+blue gives "bike*" OR "red*" AND
        /// "blue*". Input without delimiters is quoted as a whole, untrimmed.
        /// </summary>
        private string BuildContainsStatement(string rawQuery)
        {
            string searchStringStatement = "";
            if (!string.IsNullOrEmpty(rawQuery))
            {
                List<string> searchParts = new List<string>();

                int lastComaIndex = 0;
                for (int i = 0; i < rawQuery.Length; i++)
                {
                    char currentChar = rawQuery[i];
                    if (currentChar == ',' || currentChar == '+')
                    {
                        // The part runs from just after the previous delimiter to this one,
                        // trimmed. Empty parts, such as the one between two adjacent commas, are
                        // skipped.
                        string searchPart = rawQuery.Substring(lastComaIndex, i - lastComaIndex).Trim();

                        if (!string.IsNullOrEmpty(searchPart))
                        {
                            searchPart = HandleFullTextSearchQueryPart(searchPart);

                            // No connector is added when the delimiter is the final character, so
                            // a trailing comma or plus adds nothing.
                            if (i < (rawQuery.Length - 1))
                            {
                                // Not the last
                                if (currentChar == ',')
                                    searchPart += " OR ";
                                else if (currentChar == '+')
                                    searchPart += " AND ";
                            }

                            searchParts.Add(searchPart);
                        }
                        lastComaIndex = i + 1;
                    }
                }

                // The text after the last delimiter is added when it is non-blank and the input
                // does not end with a delimiter.
                if (rawQuery.Contains(',') || rawQuery.Contains('+'))
                {
                    if (!rawQuery.EndsWith(",") && !(rawQuery.EndsWith("+")) && !string.IsNullOrEmpty(rawQuery.Substring(lastComaIndex).Trim()))
                    {
                        string lastpart = rawQuery.Substring(lastComaIndex).Trim();
                        lastpart = HandleFullTextSearchQueryPart(lastpart);
                        searchParts.Add(lastpart ?? "");
                    }
                }

                string tempSearchStringStatement = string.Empty;
                if (searchParts.Count > 0)
                {
                    foreach (string tempSearchPart in searchParts)
                    {
                        tempSearchStringStatement += tempSearchPart;
                    }
                }
                else
                {
                    tempSearchStringStatement = HandleFullTextSearchQueryPart(rawQuery);
                }

                // Handle traling delimeters
                if (tempSearchStringStatement.EndsWith(" AND "))
                {
                    // A trailing connector remains when a delimiter is followed only by spaces.
                    // For example, bike+ with a trailing space gives "bike*" AND, which is cut
                    // back to "bike*". The index test leaves a connector at position 0 in place.
                    int trailingAndIndex = tempSearchStringStatement.LastIndexOf(" AND ");
                    if (trailingAndIndex > 0)
                    {
                        tempSearchStringStatement = tempSearchStringStatement.Substring(0, trailingAndIndex);
                    }
                }
                if (tempSearchStringStatement.EndsWith(" OR "))
                {
                    int trailingOrIndex = tempSearchStringStatement.LastIndexOf(" OR ");
                    if (trailingOrIndex > 0)
                    {
                        tempSearchStringStatement = tempSearchStringStatement.Substring(0, trailingOrIndex);
                    }
                }
                searchStringStatement = tempSearchStringStatement;
            }
            return searchStringStatement;
        }

        /// <summary>
        /// Strips every * and then quotes the part; unquoted input also gets a trailing wildcard.
        /// So bike becomes "bike*", and "red bike" stays an exact phrase. A part that only starts
        /// or only ends with a quote gets no wildcard: "red becomes "red".
        /// </summary>
        private string HandleFullTextSearchQueryPart(string queryPart)
        {
            string handledQueryPart = queryPart.Replace("*", "");
            if (!handledQueryPart.StartsWith("\"") && !handledQueryPart.EndsWith("\""))
            {
                handledQueryPart += "*";
            }
            if (!handledQueryPart.StartsWith("\""))
            {
                handledQueryPart = "\"" + handledQueryPart;
            }
            if (!handledQueryPart.EndsWith("\""))
            {
                handledQueryPart += "\"";
            }
            return handledQueryPart;
        }

        /// <summary>
        /// Builds an MDX query that finds hierarchy members whose caption matches each search
        /// string, returning helper measures for level, parent, default-member, leaf and
        /// child-count flags. Matches for all search strings are unioned, ordered by caption with
        /// BASC, wrapped in HEAD when Max is set, then DISTINCT, and placed on rows. SearchOption
        /// exact compares whole captions, startswith requires Instr = 1, and anything else accepts
        /// a match at any position (Instr &gt; 0). At least one search string is expected.
        /// </summary>
        public string GetFreeTextSearchMdx(string Cube, string Dimension, string Hierarchy, List<string> searchStrings, int? Max = null, string FreeTextModifier = null, string LimitToLevel = null, string ValidLevels = null, int? MaxLevelDepth = null, string SearchOption = null)
        {
            StringBuilder sb = new StringBuilder();

            // Outer brackets are stripped so the names can be re-bracketed uniformly in the
            // generated text.
            Cube = Cube.Trim('[');
            Cube = Cube.Trim(']');

            Dimension = Dimension.Trim('[');
            Dimension = Dimension.Trim(']');

            Hierarchy = Hierarchy.Trim('[');
            Hierarchy = Hierarchy.Trim(']');

            sb.AppendLine("WITH");

            sb.AppendLine("MEMBER [Measures].nonEmptyMeasure AS [Measures].DefaultMember, Caption='nonEmptyMeasure'");
            // memLevel is null wherever the default measure is empty, so such members report no
            // level.
            sb.AppendLine($"MEMBER [Measures].memLevel AS iif(Isempty(nonEmptyMeasure),null,[{Dimension}].[{Hierarchy}].CurrentMember.Level.Ordinal), Caption='memLevel'");
            sb.AppendLine($"MEMBER [Measures].parentName AS [{Dimension}].[{Hierarchy}].CurrentMember.Parent.Name, Caption='parentName'");
            sb.AppendLine($"MEMBER [Measures].__parentUniqueName__ AS [{Dimension}].[{Hierarchy}].CurrentMember.Parent.UniqueName, Caption='parentNameUniqueName'");
            sb.AppendLine($"MEMBER [Measures].isDefMem AS iif([{Dimension}].[{Hierarchy}].CurrentMember is [{Dimension}].[{Hierarchy}].DefaultMember,1,Null), Caption='isDefMem'");
            sb.AppendLine($"MEMBER [Measures].isLeafMem AS iif (isLeaf([{Dimension}].[{Hierarchy}].CurrentMember), 1, null), Caption='isLeafMem'");
            sb.AppendLine($"MEMBER [Measures].childCount AS [{Dimension}].[{Hierarchy}].CurrentMember.Children.Count, Caption='childCount'");

            sb.AppendLine("SELECT");
            sb.AppendLine("{");
            sb.AppendLine("[Measures].nonEmptyMeasure,");
            sb.AppendLine("[Measures].memLevel,\t");
            sb.AppendLine("[Measures].parentName,");
            sb.AppendLine("[Measures].isDefMem,");
            sb.AppendLine("[Measures].isLeafMem,");
            sb.AppendLine("[Measures].childCount,");
            sb.AppendLine("[Measures].__parentUniqueName__");
            sb.AppendLine("}");
            sb.AppendLine("ON COLUMNS, ");

            if (Max != null)
            {
                sb.AppendLine("DISTINCT ( HEAD ({ ORDER (");
            }
            else
            {
                sb.AppendLine("DISTINCT ( { ORDER (");
            }
            sb.AppendLine("{");

            string searchOptionExpression = "> 0";
            if (!string.IsNullOrEmpty(SearchOption) && SearchOption == "startswith")
            {
                searchOptionExpression = "= 1";
            }
            // Single quotes in the search string are doubled for the MDX string literal.
            // FreeTextModifier, when given, replaces AllMembers as the set being filtered.
            foreach (string tempSearchString in searchStrings)
            {
                if (SearchOption == "exact")
                {
                    if (!string.IsNullOrEmpty(FreeTextModifier))
                        sb.Append($" Filter({FreeTextModifier}, [{Dimension}].[{Hierarchy}].CurrentMember.Properties(\"Caption\") = '{tempSearchString.Replace("'", "''")}'");
                    else
                        sb.Append($" Filter([{Dimension}].[{Hierarchy}].AllMembers, [{Dimension}].[{Hierarchy}].CurrentMember.Properties(\"Caption\") = '{tempSearchString.Replace("'", "''")}'");
                }
                else
                {
                    if (!string.IsNullOrEmpty(FreeTextModifier))
                        sb.Append($" Filter({FreeTextModifier}, Instr([{Dimension}].[{Hierarchy}].CurrentMember.Properties(\"Caption\"), '{tempSearchString.Replace("'", "''")}') {searchOptionExpression}");
                    else
                        sb.Append($" Filter([{Dimension}].[{Hierarchy}].AllMembers, Instr([{Dimension}].[{Hierarchy}].CurrentMember.Properties(\"Caption\"), '{tempSearchString.Replace("'", "''")}') {searchOptionExpression}");
                }

                // The depth limit, level list and level restriction are ANDed into the same Filter
                // condition before its closing parenthesis.
                if (MaxLevelDepth != null)
                    sb.AppendLine($" AND [{Dimension}].[{Hierarchy}].CurrentMember.Level.Ordinal <= {MaxLevelDepth.Value.ToString()} ");

                if (!string.IsNullOrEmpty(ValidLevels))
                {
                    // ValidLevels is a comma list of level names, ORed together: City,Store gives
                    // (Level.Name = 'City' OR Level.Name = 'Store').
                    string[] validLevelsArray = ValidLevels.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (validLevelsArray.Length > 0)
                    {
                        sb.Append(" AND (");
                        for (int i = 0; i < validLevelsArray.Length; i++)
                        {
                            sb.AppendLine($"[{Dimension}].[{Hierarchy}].CurrentMember.Level.Name = '{validLevelsArray[i]}'");
                            if (i < (validLevelsArray.Length - 1))
                                sb.AppendLine(" OR ");
                        }
                        sb.AppendLine(") ");
                    }
                }

                if (!string.IsNullOrEmpty(LimitToLevel))
                {
                    sb.AppendLine($"AND [{Dimension}].[{Hierarchy}].CurrentMember.Level.Name = '{LimitToLevel.Trim('*')}'");
                }
                sb.Append(") ");
                sb.Append(",");
            }
            // Removes the comma after the last Filter(...).
            sb.Length--;
            sb.AppendLine("} ");

            sb.AppendLine($", [{Dimension}].[{Hierarchy}].CurrentMember.Properties(\"Caption\"), BASC)");

            sb.Append("} ");
            if (Max != null)
                sb.AppendLine($", {Max.Value.ToString()})");

            sb.AppendLine(") ON ROWS ");
            sb.AppendLine($" FROM [{Cube}]");


            return sb.ToString();
        }

        /// <summary>
        /// Plain text replacement in collection order. A value that contains a later VariableID is
        /// therefore replaced again by that later variable.
        /// </summary>
        private void TranslateGlobalVariables(ref string toBeTranslated)
        {
            if (GlobalVariables == null)
            {
                return;
            }

            foreach (GlobalVariable gv in GlobalVariables)
            {
                toBeTranslated = toBeTranslated.Replace(gv.VariableID, gv.VariableValue);
            }
        }

        /// <summary>
        /// Copies an MDX definition into this state. Parameters are cloned. Calculated members,
        /// custom filter defaults, measures and alternative axes are added as the same objects.
        /// Query properties are copied field by field into this state's own QueryProperties.
        /// </summary>
        private void PopulateFromQueryDefinition(QueryDefinition Def)
        {
            if (Def == null)
            {
                return;
            }

            this.ID = Def.ID;
            this.Caption = Def.Caption;
            this.Description = Def.Description;
            this.CubeName = Def.CubeName;

            foreach (CalculatedMember cm in Def.CalculatedMembers)
            {
                CalculatedMembers.Add(cm);
            }

            foreach (Parameter pm in Def.Parameters)
            {
                Parameters.Add(pm.Clone());
            }

            foreach (CustomFilterDefault cfd in Def.CustomFilterDefaults)
            {
                CustomFilterDefaults.Add(cfd);
            }

            foreach (QueryDefinitionBaseElement me in Def.Measures)
            {
                this.Measures.Add(me);
            }

            foreach (QueryDefinitionBaseElement ee in Def.XAxis.Elements)
            {
                XAxis.AddElement(ee);
            }

            foreach (QueryDefinitionBaseElement ee in Def.YAxis.Elements)
            {
                YAxis.AddElement(ee);
            }

            foreach (QueryDefinitionBaseElement ee in Def.FilterAxis.Elements)
            {
                FilterAxis.AddElement(ee);
            }

            foreach (QueryDefinitionBaseElement ee in Def.DesigntimeFilterAxis.Elements)
            {
                DesigntimeFilterAxis.AddElement(ee);
            }

            foreach (AlternativeAxis aa in Def.AlternativeAxes)
            {
                AlternativeAxes.Add(aa);
            }

            CellProperties = Def.CellProperties;

            QueryProperties.HierarchizeColumns = Def.QueryProperties.HierarchizeColumns;
            QueryProperties.HierarchizeRows = Def.QueryProperties.HierarchizeRows;
            QueryProperties.IncludeEmptyColumns = Def.QueryProperties.IncludeEmptyColumns;
            QueryProperties.IncludeEmptyRows = Def.QueryProperties.IncludeEmptyRows;
            QueryProperties.MaxColumnCount = Def.QueryProperties.MaxColumnCount;
            QueryProperties.MaxRowCount = Def.QueryProperties.MaxRowCount;
            ConsumeDatePicker = Def.ConsumeDatePicker;
            QueryProperties.IncludeNullOnColumns = Def.IncludeNullOnColumns;
            QueryProperties.IncludeNullOnRows = Def.IncludeNullOnRows;
            // QueryProperties receives the order settings first. Assigning OrderByUniqueName and
            // OrderType then goes through their setters, which register <<ORDER_BY>> when the name
            // is non-empty and always register <<ORDER_TYPE>>.
            QueryProperties.OrderByUniqueName = Def.QueryProperties.OrderByUniqueName;
            QueryProperties.OrderType = Def.QueryProperties.OrderType;
            OrderByUniqueName = QueryProperties.OrderByUniqueName;
            OrderType = QueryProperties.OrderType;
            HierarchicalSorting = Def.QueryProperties.HierarchicalSorting;
            ResolveSubCubeBasedOnDimension = Def.ResolveSubCubeBasedOnDimension;


            // New drill down non-empty queryproperties..
            UseDrillDownNonEmptyExpression = Def.QueryProperties.UseDrillDownNonEmptyExpression;
            DrillDownNonEmptyExpression = Def.QueryProperties.DrillDownNonEmptyExpression;

            // Running totals keeper ...
            UseRunningTotalsForYesterday = Def.UseRunningTotalsForYesterday;
        }

        [XmlAttribute("ResolveSubCubeBasedOnDimension")]
        public bool ResolveSubCubeBasedOnDimension
        {
            get
            {
                return _resolveSubCubeBasedOnDimension;
            }
            set
            {
                _resolveSubCubeBasedOnDimension = value;
            }
        }

        [XmlAttribute(AttributeName = "HierarchicalSorting")]
        [System.ComponentModel.Category("Hierarchy and ordering")]
        [System.ComponentModel.Description("Boolean flag to determine whether to sort this query hierarchically or not. Default is True")]
        public bool HierarchicalSorting
        {
            get
            {
                return _hierarchicalSorting;
            }
            set
            {
                _hierarchicalSorting = value;
            }
        }

        /// <summary>
        /// Copies a database definition: text, database name, max rows, parameters, custom filter
        /// defaults and the three clause lists. Unlike the MDX overload, parameters are added
        /// without cloning. BuildSql clones the clauses before changing them.
        /// </summary>
        private void PopulateFromQueryDefinition(DatabaseQueryDefinition def)
        {
            if (def == null)
            {
                return;
            }

            ID = def.ID;
            Caption = def.Caption;
            Description = def.Description;
            Expression = def.Expression;
            this.DataBaseName = def.Database;

            QueryProperties.MaxRowCount = def.MaxRowCount;

            foreach (Parameter pm in def.Parameters)
            {
                Parameters.Add(pm);
            }

            foreach (CustomFilterDefault cfd in def.CustomFilterDefaults)
            {
                CustomFilterDefaults.Add(cfd);
            }

            foreach (DatabaseQueryElement wc in def.WhereClauses)
            {
                WhereClauses.Add(wc);
            }

            foreach (DatabaseQueryElement oc in def.OrderBy)
            {
                OrderByClauses.Add(oc);
            }

            foreach (DatabaseQueryElement gc in def.GroupBy)
            {
                GroupByClauses.Add(gc);
            }
        }

        /// <summary>
        /// Same as the database overload minus the clause lists, which BuildKql does not read.
        /// </summary>
        private void PopulateFromQueryDefinition(AppInsightsQueryDefinition def)
        {
            if (def == null)
            {
                return;
            }

            ID = def.ID;
            Caption = def.Caption;
            Description = def.Description;
            Expression = def.Expression;
            this.DataBaseName = def.Database;

            QueryProperties.MaxRowCount = def.MaxRowCount;

            foreach (Parameter pm in def.Parameters)
            {
                Parameters.Add(pm);
            }

            foreach (CustomFilterDefault cfd in def.CustomFilterDefaults)
            {
                CustomFilterDefaults.Add(cfd);
            }
        }

        /// <summary>
        /// Builds SQL from Expression in stages: parameters first, then the kept WHERE, GROUP BY
        /// and ORDER BY clauses, then the known system and date picker tokens, custom filter
        /// values, an optional TOP limit and global variables. Clauses are cloned so substitution
        /// never changes the stored ones. Throws when a required WHERE or ORDER BY clause still
        /// holds an unresolved token.
        /// </summary>
        private string BuildSql()
        {
            string filterParmPrefix = "WHERE ";
            string orderByParmPrefix = "ORDER BY ";
            string groupByParmPrefix = "GROUP BY ";
            string delimiter = string.Empty;

            StringBuilder sbExpression = new StringBuilder();

            // Copy expression.
            sbExpression.AppendLine(Expression);

            // Copy WhereClauses
            List<DatabaseQueryElement> wcClone = new List<DatabaseQueryElement>();
            foreach (var wc in WhereClauses)
            {
                DatabaseQueryElement temp = wc.Clone() as DatabaseQueryElement;
                wcClone.Add(temp);
            }

            // Copy OrderByClauses
            List<DatabaseQueryElement> obClone = new List<DatabaseQueryElement>();
            foreach (var ob in OrderByClauses)
            {
                DatabaseQueryElement temp = ob.Clone() as DatabaseQueryElement;
                obClone.Add(temp);
            }

            // Copy GroubByClauses
            List<DatabaseQueryElement> gbClone = new List<DatabaseQueryElement>();
            foreach (var gb in GroupByClauses)
            {
                DatabaseQueryElement temp = gb.Clone() as DatabaseQueryElement;
                gbClone.Add(temp);
            }

            // Reset so that this build alone decides which filter items feed parameters.
            foreach (var afi in AppliedFilterItems)
            {
                afi.UsedInDynamicParameter = false;
            }

            // Register all parameters.
            string finalParamValue = string.Empty;
            // For each parameter, later sources override earlier ones. The order is: context
            // association items, regular association items, the first custom filter's Value01 if
            // the value is still empty, then a SystemVariables entry under the parameter's Name.
            // Defaults apply only when none of these matched.
            foreach (Parameter param in Parameters)
            {
                bool paramAdded = false;
                finalParamValue = string.Empty;

                FilterParameterAssociation contfiltparm = ContextFilterParameterAssociations.Where(h => h.ParameterID == param.UniqueName).FirstOrDefault();
                if (contfiltparm != null)
                {
                    // Context values use each item's SqlMemberName, falling back to the tuple's
                    // unique name. Items still without a name are logged and skipped but marked as
                    // used. Example: names A and B give A,B.
                    var fic = AppliedFilterItems.Where(h => h.FilterID == contfiltparm.FilterID);
                    if (fic != null && fic.Count() > 0)
                    {
                        finalParamValue = string.Empty;
                        foreach (AppliedFilterItem afi in fic)
                        {
                            if (string.IsNullOrEmpty(afi.SqlMemberName))
                            {
                                afi.SqlMemberName = afi.Tuple != null ? afi.Tuple.UniqueName : null;
                            }
                            if (string.IsNullOrEmpty(afi.SqlMemberName))
                            {
                                afi.SqlMemberName = afi.Tuple.UniqueName;
                                if (log.IsEnabled(LogLevel.Warning))
                                {
                                    log.LogWarning(string.Format("A ContextFilterItem was passed into SQL-Query {0} without having its SqlMemberName resolved! This filter-item will be ignored!", this.ID));
                                }
                            }
                            else
                            {
                                finalParamValue += afi.SqlMemberName + ",";
                                paramAdded = true;
                            }
                            afi.UsedInDynamicParameter = true;
                        }

                        finalParamValue = finalParamValue.Trim(',');
                    }
                }

                FilterParameterAssociation filtparm = FilterParameterAssociations.Where(h => h.ParameterID == param.UniqueName).FirstOrDefault();
                if (filtparm != null)
                {
                    var fic = AppliedFilterItems.Where(h => h.FilterID == filtparm.FilterID);
                    if (fic != null && fic.Count() > 0)
                    {
                        // Matching items replace any context value. Only items with a
                        // SqlMemberName contribute and are marked as used.
                        finalParamValue = string.Empty;
                        foreach (AppliedFilterItem afi in fic)
                        {
                            if (!string.IsNullOrEmpty(afi.SqlMemberName))
                            {
                                finalParamValue += afi.SqlMemberName + ",";
                                paramAdded = true;
                                afi.UsedInDynamicParameter = true;
                            }
                        }
                        finalParamValue = finalParamValue.Trim(',');
                    }

                    // No member selected - check for custom filter...
                    if (string.IsNullOrEmpty(finalParamValue))
                    {
                        // Only the first matching custom filter item counts, and only its Value01.
                        var cfic = AppliedCustomFilterItems.Where(h => h.FilterID == filtparm.FilterID);
                        if (cfic != null && cfic.Count() > 0)
                        {
                            finalParamValue = cfic.First().Value01;
                            paramAdded = true;
                        }
                    }
                }

                // A system variable named like the parameter wins over every filter-derived value.
                if (SystemVariables.ContainsKey(param.Name))
                {
                    paramAdded = true;
                    finalParamValue = SystemVariables[param.Name];
                }

                // The default is the design-time value in preview mode if non-blank, else
                // DefaultValue if non-empty. With neither, the token stays in the text, and the
                // optional-clause rules below then act on it.
                if (!paramAdded)
                {
                    if (InPreviewMode && !string.IsNullOrWhiteSpace(param.DesigntimeDefaultValue))
                    {
                        finalParamValue += param.DesigntimeDefaultValue + ",";
                        paramAdded = true;
                    }
                    else if (!string.IsNullOrEmpty(param.DefaultValue))
                    {
                        finalParamValue += param.DefaultValue + ",";
                        paramAdded = true;
                    }
                }
                // Removes leading and trailing commas: A,B, becomes A,B.
                finalParamValue = finalParamValue.Trim(',');

                // The token is replaced in the expression and in the WHERE and ORDER BY clones;
                // the GROUP BY clones keep it.
                if (paramAdded)
                {
                    // Handle the parameter in the SQL-Expression:
                    sbExpression = sbExpression.Replace(param.UniqueName, finalParamValue);

                    // Handle the parameter in the Where clauses:
                    foreach (var p in wcClone)
                    {
                        p.Expression = p.Expression.Replace(param.UniqueName, finalParamValue);
                    }

                    // Handle the parameter in the OrderBy clauses:
                    foreach (var p in obClone)
                    {
                        p.Expression = p.Expression.Replace(param.UniqueName, finalParamValue);
                    }
                }

            }

            // Handle other parameters and filters that did not make it through the Parameter section ...
            foreach (KeyValuePair<string, string> kvp in SystemVariables)
            {
                // Look in WhereClauses
                var whereConds = wcClone.Where(p => p.Expression.Contains(kvp.Key)).ToList();
                // Every system variable is substituted into the WHERE clones, which covers tokens
                // that no declared parameter names. The main expression only gets the fixed token
                // list further down.
                if (whereConds != null && whereConds.Count > 0)
                {
                    foreach (var p in whereConds)
                    {
                        p.Expression = p.Expression.Replace(kvp.Key, kvp.Value);
                    }
                }
            }

            // A clause still holding << or >> that is not Optional throws, unless it contains a
            // custom filter token, which InjectCustomFilterValues resolves later. Clauses are kept
            // if they hold a custom filter token, have no markers, or are required. An optional
            // clause with an unresolved token is dropped: optional Region = <<R>> with no value
            // for <<R>> is left out.
            foreach (var wc in wcClone)
            {
                if (!wc.Expression.Contains("<<CUSTOM_FILTER_VALUE0"))
                {
                    if (wc.Expression.Contains("<<") || wc.Expression.Contains(">>"))
                    {
                        if (!wc.Optional)
                        {
                            throw new Exception("A SQL with parameters and a non required where clause could not be run because one or more of the parameteters is missing a value.");
                        }
                    }
                }

                if (wc.Expression.Contains("<<CUSTOM_FILTER_VALUE0") || ((!wc.Expression.Contains("<<") && !wc.Expression.Contains(">>")) || !wc.Optional))
                {
                    // The prefix variable is emptied after its first use, so later clauses add
                    // just a line break before the AND delimiter.
                    if (!sbExpression.ToString().EndsWith("WHERE"))
                    {
                        sbExpression.AppendLine(filterParmPrefix);
                        filterParmPrefix = string.Empty;
                    }

                    sbExpression.Append(delimiter);
                    sbExpression.AppendLine(wc.Expression);
                    delimiter = " AND ";
                }
            }

            // Group by clauses
            delimiter = string.Empty;
            // GROUP BY clones are all added, comma-separated, without token checks.
            foreach (var ob in gbClone)
            {
                if (!sbExpression.ToString().EndsWith("GROUP BY"))
                {
                    sbExpression.AppendLine(groupByParmPrefix);
                    groupByParmPrefix = string.Empty;
                }

                sbExpression.Append(delimiter);
                sbExpression.AppendLine(ob.Expression);

                delimiter = ",";
            }
            // OrderBy clauses
            delimiter = string.Empty;
            // Same throw-or-drop rules as WHERE, without the custom filter exception. Each kept
            // clause gets its Direction appended.
            foreach (var ob in obClone)
            {
                if (ob.Expression.Contains("<<") || ob.Expression.Contains(">>"))
                {
                    if (!ob.Optional)
                    {
                        throw new Exception("A SQL with parameters and a non required order by clause could not be run because one or more of the parameteters is missing a value.");
                    }
                }

                if (!ob.Expression.Contains("<<") && !ob.Expression.Contains(">>") || !ob.Optional)
                {
                    if (!sbExpression.ToString().EndsWith("ORDER BY"))
                    {
                        sbExpression.AppendLine(orderByParmPrefix);
                        orderByParmPrefix = string.Empty;
                    }

                    sbExpression.Append(delimiter);
                    sbExpression.AppendLine(ob.Expression + " " + ob.Direction.ToString());
                    delimiter = ",";
                }
            }



            // Look for standard parameters:

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<SELF>>");
            // Each fixed token is replaced only when its system variable exists; a missing one
            // stays in the SQL text.
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<SELF_FRIENDLY>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<CUBE_ROLE>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<CONNECTION_STRING_CUSTOM_DATA>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<FRAMEWORK_ROLES>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<Today>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_UNIQUE_NAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORG_UNIQUE_NAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORG_UNIQUE_NAMES>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<Today>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORDER_BY>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORDER_TYPE>>");

            // Uses the DataBaseName getter, so an unset database inserts DATABASE-NOT-SET.
            if (sbExpression.ToString().Contains("<<USE_CONNECTION_DATABASE>>"))
            {
                sbExpression = sbExpression.Replace("<<USE_CONNECTION_DATABASE>>", DataBaseName);
            }

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EXECUTING_ACTOR_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EXECUTING_ACTOR_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EXECUTING_ACTOR_KEY>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_EXECUTING_ON_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_EXECUTING_ON_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_EXECUTING_ON_KEY>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<TASK_TAGS>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_X_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_X_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_Y_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_Y_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_ORIGIN_FORMATTEDVALUE>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_ORIGIN_VALUE>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EMAIL_PARAM_1>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EMAIL_PARAM_2>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EMAIL_PARAM_3>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<STORES_BEING_FOLLOWED>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<DEVICE_TYPE>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<SCANNED_BARCODE>>");

            // The date picker SQL tokens are replaced here directly. Each token ends in >>, so
            // replacing <<DP_SQL_MEMBER>> leaves <<DP_SQL_MEMBER_ESCAPED>> intact.
            if (_systemVariables.ContainsKey("<<DP_SQL_MEMBER>>"))
                sbExpression = sbExpression.Replace("<<DP_SQL_MEMBER>>", _systemVariables["<<DP_SQL_MEMBER>>"]);

            if (_systemVariables.ContainsKey("<<DP_SQL_MEMBER_ESCAPED>>"))
                sbExpression = sbExpression.Replace("<<DP_SQL_MEMBER_ESCAPED>>", _systemVariables["<<DP_SQL_MEMBER_ESCAPED>>"]);

            if (_systemVariables.ContainsKey("<<DP_SQL_SELECTED_MEMBER>>"))
                sbExpression = sbExpression.Replace("<<DP_SQL_SELECTED_MEMBER>>", _systemVariables["<<DP_SQL_SELECTED_MEMBER>>"]);

            if (_systemVariables.ContainsKey("<<DP_SQL_SELECTED_MEMBER_ESCAPED>>"))
                sbExpression = sbExpression.Replace("<<DP_SQL_SELECTED_MEMBER_ESCAPED>>", _systemVariables["<<DP_SQL_SELECTED_MEMBER_ESCAPED>>"]);

            // Custom filter tokens are resolved after all system tokens.
            sbExpression = InjectCustomFilterValues(sbExpression);


            // A MaxRowCount above zero turns a leading SELECT into SELECT TOP n, unless the text
            // already starts with a TOP form. The check is on the very start of the lower-cased
            // text, so leading spaces or comments prevent it. Example: select a from t with 100
            // becomes SELECT TOP 100 a from t.
            if (QueryProperties.MaxRowCount > 0)
            {
                if (log.IsEnabled(LogLevel.Warning))
                    log.LogWarning($"BuildSql detected MaxRowCount set to {QueryProperties.MaxRowCount}");

                if (sbExpression.ToString().ToLower().StartsWith("select") &&
                    !sbExpression.ToString().ToLower().StartsWith("select top") &&
                    !sbExpression.ToString().ToLower().StartsWith("select all top") &&
                    !sbExpression.ToString().ToLower().StartsWith("select distinct top"))
                {
                    if (log.IsEnabled(LogLevel.Warning))
                        log.LogWarning($"BuildSql replaces SELECT with SELECT TOP {QueryProperties.MaxRowCount}");

                    // Replace Select with Select Top XXX
                    sbExpression.Remove(0, "SELECT".Length);
                    sbExpression.Insert(0, "SELECT TOP " + QueryProperties.MaxRowCount);
                }
                else
                {
                    if (log.IsEnabled(LogLevel.Warning))
                        log.LogWarning("BuildSql could not set SELECT TOP because it was already in the query!");
                }
            }

            // Translate global variables
            string globvartrans = sbExpression.ToString();
            // Global variables are translated last, after all tokens.
            TranslateGlobalVariables(ref globvartrans);

            return globvartrans;
        }

        /// <summary>
        /// Applies the fixed list of system and date picker tokens used by BuildMdx. Each is
        /// replaced only when a system variable exists, except the two alternative axis tokens,
        /// which fall back to the current alternative IDs when those are non-null.
        /// </summary>
        private StringBuilder InjectSystemAndDatePickerVariables(StringBuilder sbSource)
        {
            sbSource = InjectSystemAndDateParameter(sbSource, "<<SELF>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<SELF_FRIENDLY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<CUBE_ROLE>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<CONNECTION_STRING_CUSTOM_DATA>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<FRAMEWORK_ROLES>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<USER_LANGUAGE>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ACTOR_UNIQUE_NAME>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ORG_UNIQUE_NAME>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ORG_UNIQUE_NAMES>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<Today>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ORDER_BY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ORDER_TYPE>>");

            // Here the ID acts only as a default. A <<SELECTED_ALTERNATIVE_AXIS_X>> or _Y system
            // variable, which BuildMdx sets for the axis in use, still takes precedence.
            sbSource = InjectSystemAndDateParameter(sbSource, "<<SELECTED_ALTERNATIVE_AXIS_X>>", AlternativeColumnAxisID);
            sbSource = InjectSystemAndDateParameter(sbSource, "<<SELECTED_ALTERNATIVE_AXIS_Y>>", AlternativeRowAxisID);
            sbSource = InjectSystemAndDateParameter(sbSource, "<<COORDINATE_FILTER_X_UNIQUENAME>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<COORDINATE_FILTER_Y_UNIQUENAME>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<COORDINATE_FILTER_X_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<COORDINATE_FILTER_Y_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<COORDINATE_ORIGIN_VALUE>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<COORDINATE_ORIGIN_FORMATTEDVALUE>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<EXECUTING_ACTOR_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<EXECUTING_ACTOR_UNIQUENAME>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<EXECUTING_ACTOR_KEY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ACTOR_EXECUTING_ON_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ACTOR_EXECUTING_ON_UNIQUENAME>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<ACTOR_EXECUTING_ON_KEY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<TASK_TAGS>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<EMAIL_PARAM_1>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<EMAIL_PARAM_2>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<EMAIL_PARAM_3>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<STORES_BEING_FOLLOWED>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DEVICE_TYPE>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<SCANNED_BARCODE>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_DIMHIER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_DIMHIER_PP>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SELECTED_MEMBER_DAY_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SELECTED_MEMBER_DAY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SELECTED_MEMBER_WEEKDAY>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_LAST_SELECTED_MEMBER_DAY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_TODAY_DAY>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_TODAY_WEEKDAY>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_CP_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_CP_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_CP_MEMBER_START>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_CP_MEMBER_END>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_CP_SET>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PP_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PP_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PP_MEMBER_START>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PP_MEMBER_END>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PP_SET>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTD_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTD_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTD_MEMBER_START>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTD_MEMBER_END>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTD_SET>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTDLY_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTDLY_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTDLY_MEMBER_START>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTDLY_MEMBER_END>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_YTDLY_SET>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTD_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTD_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTD_MEMBER_START>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTD_MEMBER_END>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTD_SET>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTDLY_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTDLY_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTDLY_MEMBER_START>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTDLY_MEMBER_END>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_PTDLY_SET>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_NEXT_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_NEXT_MEMBER>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_NEXT_LY_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_NEXT_LY_MEMBER>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_PREV_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_PREV_MEMBER>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_PREV_LY_MEMBER_CAPTION>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SHIFT_PREV_LY_MEMBER>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_USED_DATE_LEVEL>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SQL_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SQL_MEMBER_ESCAPED>>");

            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SQL_SELECTED_MEMBER>>");
            sbSource = InjectSystemAndDateParameter(sbSource, "<<DP_SQL_SELECTED_MEMBER_ESCAPED>>");


            return sbSource;

        }

        /// <summary>
        /// Replaces key with the system variable of that name, or with defaultValue when no such
        /// variable exists and defaultValue is non-null; otherwise the text is unchanged.
        /// StringBuilder.Replace changes the builder in place and returns it.
        /// </summary>
        private StringBuilder InjectSystemAndDateParameter(StringBuilder sbSource, string key, string defaultValue = null)
        {
            if (_systemVariables.ContainsKey(key) || defaultValue != null)
            {
                sbSource = _systemVariables.ContainsKey(key) ? sbSource.Replace(key, _systemVariables[key]) : sbSource.Replace(key, defaultValue);
            }
            return sbSource;
        }

        /// <summary>
        /// Resolves custom filter tokens in three ordered passes. First,
        /// &lt;&lt;CUSTOM_FILTER_VALUE01: name&gt;&gt; and VALUE02 are rewritten to the
        /// &lt;&lt;id_VALUE01&gt;&gt; form. Then applied custom filter values fill those tokens,
        /// with null treated as empty. Last, defaults fill whatever remains. Example: a default
        /// named MinSales with ID F1 and DefaultValue1 0 turns the token into
        /// &lt;&lt;F1_VALUE01&gt;&gt;, then 500 if item F1 has Value01 500, else 0.
        /// </summary>
        private StringBuilder InjectCustomFilterValues(StringBuilder sbSource)
        {
            foreach (CustomFilterDefault cfd in this.CustomFilterDefaults)
            {
                sbSource = sbSource.Replace("<<CUSTOM_FILTER_VALUE01: " + cfd.FilterName + ">>", "<<" + cfd.FilterID + "_VALUE01>>");
                sbSource = sbSource.Replace("<<CUSTOM_FILTER_VALUE02: " + cfd.FilterName + ">>", "<<" + cfd.FilterID + "_VALUE02>>");
            }

            foreach (var customFilterItem in AppliedCustomFilterItems)
            {
                sbSource = sbSource.Replace("<<" + customFilterItem.FilterID + "_VALUE01>>", customFilterItem.Value01 ?? "");
                sbSource = sbSource.Replace("<<" + customFilterItem.FilterID + "_VALUE02>>", customFilterItem.Value02 ?? "");
            }

            // Runs after the applied items, so defaults only reach filters without an applied
            // item. A null default leaves the token in place.
            foreach (CustomFilterDefault cfd in this.CustomFilterDefaults)
            {
                if (cfd.DefaultValue1 != null)
                {
                    sbSource = sbSource.Replace("<<" + cfd.FilterID + "_VALUE01>>", cfd.DefaultValue1);
                }
                if (cfd.DefaultValue2 != null)
                {
                    sbSource = sbSource.Replace("<<" + cfd.FilterID + "_VALUE02>>", cfd.DefaultValue2);
                }
            }

            return sbSource;

        }

        /// <summary>
        /// Builds the MDX statement. Alternative axes are applied to the state first, followed by
        /// the WITH clause, column and row axes, system tokens and parameter values. Then come the
        /// FROM clause with its subcubes and slicer, custom filter values and cell properties, and
        /// final passes for parameters, system variables and global variables. Parameters are
        /// substituted before FROM exists, so their values are kept in tempParameterContainer and
        /// applied again to the finished text.
        /// </summary>
        private string BuildMdx(bool FiltersetPreview)
        {
            StringBuilder sbExpression = new StringBuilder();

            bool separateAxisSet = false;

            Dictionary<string, string> tempParameterContainer = new Dictionary<string, string>();
            if (AlternativeAxes.Count > 0)
            {
                // Picks the row alternative by AlternativeRowAxisID, or the first IsDefault one
                // when no ID is set, and rebuilds YAxis from it. The state itself changes, so
                // later builds and reads of YAxis see the alternative's elements.
                var alternativeRows = this.AlternativeAxes.Where(p => p.ValidFor == ValidAxisType.Rows).ToList();
                if (alternativeRows != null && alternativeRows.Count > 0)
                {
                    AlternativeAxis alternativeAxisInUse = null;
                    if (!string.IsNullOrEmpty(AlternativeRowAxisID))
                        alternativeAxisInUse = alternativeRows.Where(p => p.ID == AlternativeRowAxisID).FirstOrDefault();
                    else
                        alternativeAxisInUse = alternativeRows.Where(p => p.IsDefault).FirstOrDefault();

                    if (alternativeAxisInUse != null)
                    {
                        YAxis.Hierarchies.Clear();
                        foreach (QueryDefinitionBaseElement ee in alternativeAxisInUse.Axis.Elements)
                        {
                            YAxis.AddElement(ee);
                        }

                        if (alternativeAxisInUse.HierarchicalSorting != null)
                        {
                            HierarchicalSorting = alternativeAxisInUse.HierarchicalSorting.Value;
                        }

                        if (alternativeAxisInUse.Hierarchize != null)
                        {
                            QueryProperties.HierarchizeRows = alternativeAxisInUse.Hierarchize.Value;
                        }

                        // Aligns the order flag with the sorting mode. An alternative that asks
                        // for hierarchical sorting turns BASC and BDESC back into ASC and DESC.
                        // Otherwise a non-hierarchical state turns ASC and DESC into BASC and
                        // BDESC. Each change also rewrites <<ORDER_TYPE>>.
                        if (alternativeAxisInUse.HierarchicalSorting.HasValue && alternativeAxisInUse.HierarchicalSorting.Value)
                        {
                            // Reset to hierarchical!
                            if (OrderType == OrderType.BASC)
                            {
                                OrderType = OrderType.ASC;
                            }
                            else if (OrderType == OrderType.BDESC)
                            {
                                OrderType = OrderType.DESC;
                            }
                        }
                        else
                        {
                            if (!HierarchicalSorting)
                            {
                                if (OrderType == OrderType.ASC)
                                {
                                    OrderType = OrderType.BASC;
                                }
                                else if (OrderType == OrderType.DESC)
                                {
                                    OrderType = OrderType.BDESC;
                                }
                            }
                        }

                        // This system variable overrides the ID-based default in
                        // InjectSystemAndDatePickerVariables.
                        AddSystemParameter("<<SELECTED_ALTERNATIVE_AXIS_Y>>", alternativeAxisInUse.ID);
                    }
                }
                // Columns get the same selection, but only the column hierarchize flag is taken
                // from the alternative; sorting is not.
                var alternativeColumns = this.AlternativeAxes.Where(p => p.ValidFor == ValidAxisType.Columns).ToList();
                if (alternativeColumns != null && alternativeColumns.Count > 0)
                {
                    AlternativeAxis alternativeAxisInUse = null;
                    if (!string.IsNullOrEmpty(AlternativeColumnAxisID))
                        alternativeAxisInUse = alternativeColumns.Where(p => p.ID == AlternativeColumnAxisID).FirstOrDefault();
                    else
                        alternativeAxisInUse = alternativeColumns.Where(p => p.IsDefault).FirstOrDefault();

                    if (alternativeAxisInUse != null)
                    {
                        XAxis.Hierarchies.Clear();
                        foreach (QueryDefinitionBaseElement ee in alternativeAxisInUse.Axis.Elements)
                        {
                            XAxis.AddElement(ee);
                        }

                        if (alternativeAxisInUse.Hierarchize != null)
                        {
                            QueryProperties.HierarchizeColumns = alternativeAxisInUse.Hierarchize.Value;
                        }

                        AddSystemParameter("<<SELECTED_ALTERNATIVE_AXIS_X>>", alternativeAxisInUse.ID);
                    }
                }
            }

            StringBuilder sbWith = new StringBuilder();

            // Each calculated member becomes MEMBER prefix.name AS expression, with optional
            // Format_String and Caption. The prefix is the Hierarchy, else the Dimension, else
            // nothing. Sets become SET name AS expression. Example: Hierarchy [Measures], Name
            // [Margin], Expression [Measures].[Sales]-[Measures].[Cost] give MEMBER
            // [Measures].[Margin] AS [Measures].[Sales]-[Measures].[Cost].
            foreach (CalculatedMember cm in CalculatedMembers)
            {
                if (!cm.IsSet)
                {
                    sbWith.Append("MEMBER ");
                    if (!string.IsNullOrEmpty(cm.Hierarchy))
                    {
                        sbWith.Append(cm.Hierarchy + ".");
                    }
                    else if (!string.IsNullOrEmpty(cm.Dimension))
                    {
                        sbWith.Append(cm.Dimension + ".");
                    }

                    sbWith.Append(cm.Name + " AS " + cm.Expression);
                    if (!string.IsNullOrEmpty(cm.FormatString))
                    {
                        sbWith.Append(", Format_String=" + cm.FormatString);
                    }
                    if (!string.IsNullOrEmpty(cm.Caption))
                    {
                        sbWith.Append(", Caption='" + cm.Caption + "'");
                    }
                    sbWith.Append(NEW_LINE);
                }
                else
                {
                    sbWith.Append("SET " + cm.Name + " AS " + cm.Expression);
                    sbWith.Append(NEW_LINE);
                }
            }

            // WITH is emitted only when at least one calculated member exists.
            if (sbWith.Length > 0)
            {
                sbExpression.Append("WITH" + NEW_LINE);
                sbExpression.Append(sbWith.ToString() + NEW_LINE);
            }

            // SELECT CLAUSE
            sbExpression.Append("SELECT" + NEW_LINE);
            StringBuilder sbMeasures = new StringBuilder();
            // Measures are comma-joined. Calculated members and elements sourced from the cube, or
            // with no source type, contribute their UniqueName; any other element contributes its
            // Expression.
            for (int i = 0; i < Measures.Count; i++)
            {
                sbMeasures.Append(sbMeasures.Length == 0 ? string.Empty : ",");
                if (Measures[i] is CalculatedMember)
                {
                    sbMeasures.Append(Measures[i].UniqueName);
                }
                else
                {
                    if (Measures[i] is QueryDefinitionBaseElement)
                    {
                        if (((QueryDefinitionBaseElement)Measures[i]).SourceType == ElementSourceType.Cube || ((QueryDefinitionBaseElement)Measures[i]).SourceType == ElementSourceType.None)
                        {
                            sbMeasures.Append(Measures[i].UniqueName);
                        }
                        else
                        {
                            sbMeasures.Append(Measures[i].Expression);
                        }
                    }
                    else
                    {
                        sbMeasures.Append(Measures[i].Expression);
                    }
                }
            }

            // The list is wrapped in braces to form one MDX set.
            if (sbMeasures.Length > 0 && Measures.Count > 0)
            {
                sbMeasures.Insert(0, "{");
                sbMeasures.Append("}");
            }

            // AXIS COLUMNS
            StringBuilder sbAxisColumns = new StringBuilder();
            // Column hierarchies are crossjoined with *, with the measures set last; the Remove
            // drops the trailing ' * '. Example: hierarchies H1 and H2 with measures M give H1 *
            // H2 * {M}, with line breaks between.
            if (XAxis.Hierarchies.Count > 0)
            {
                foreach (Hierarchy h in XAxis.Hierarchies)
                {
                    sbAxisColumns.Append(sbAxisColumns.Length == 0 ? string.Empty : NEW_LINE);
                    sbAxisColumns.Append("  " + h.Expression);
                    sbAxisColumns.Append(" * ");
                }

                sbAxisColumns.Remove(sbAxisColumns.Length - 3, 3);
                if (sbMeasures.Length > 0)
                {
                    sbAxisColumns.Append(" * " + NEW_LINE + "  " + sbMeasures.ToString());
                }
            }
            else
            {
                // With no column hierarchies the axis is the measures set, or the literal Null
                // when there are no measures. That literal later decides whether ON COLUMNS is
                // written.
                if (sbMeasures.Length > 0)
                {
                    sbAxisColumns.Append(sbMeasures.ToString());
                }
                else
                {
                    sbAxisColumns.Append("Null");
                }
            }


            // Wrappers nest from the inside out: Head for MaxColumnCount, then Hierarchize, then
            // Non Empty. Example with 10 and hierarchize on: Non Empty Hierarchize (
            // Head({...},10) ).
            if (XAxis.Hierarchies.Count > 0 || Measures.Count > 0)
            {
                if (QueryProperties.MaxColumnCount > 0)
                {
                    sbAxisColumns.Insert(0, "  Head({");
                    sbAxisColumns.Append("}," + QueryProperties.MaxColumnCount.ToString() + ")");
                }
                if (QueryProperties.HierarchizeColumns)
                {
                    sbAxisColumns.Insert(0, "Hierarchize (" + NEW_LINE);
                    sbAxisColumns.Append("  )");
                }

                // An alternative column axis in use can override include-empty with its own
                // setting. Preview mode never adds Non Empty.
                bool includeEmppty = QueryProperties.IncludeEmptyColumns;
                if (AlternativeAxes != null)
                {
                    if (AlternativeAxes.Any(x => x.ValidFor == ValidAxisType.Columns))
                    {
                        includeEmppty = GetIncludeEmpty(includeEmppty, AlternativeColumnAxisID, ValidAxisType.Columns);
                    }
                }

                if (includeEmppty == false && InPreviewMode == false)
                {
                    sbAxisColumns.Insert(0, "Non Empty " + NEW_LINE);
                    sbAxisColumns.Append(" ");
                }
            }

            // Member_Key is appended as a new PROPERTIES list, or inserted right after the
            // ten-character word PROPERTIES when a list exists without it. The check is
            // case-insensitive and is skipped for a Null axis.
            if (GetMemberKeysOnColumns && sbAxisColumns.ToString() != "Null")
            {
                if (!sbAxisColumns.ToString().ToLower().Contains("properties"))
                {
                    sbAxisColumns.AppendLine(" PROPERTIES Member_Key ");
                }
                else
                {
                    if (!sbAxisColumns.ToString().ToLower().Contains("member_key"))
                    {
                        int index = sbAxisColumns.ToString().ToLower().IndexOf("properties");
                        sbAxisColumns.Insert(index + 10, " Member_Key,");
                    }
                }
            }

            // A Null column axis is left out unless nulls on columns are wanted. Otherwise ON
            // COLUMNS is written, and separateAxisSet makes the row axis start with a comma.
            bool includeNullOnColums = QueryProperties.IncludeNullOnColumns;
            if (AlternativeAxes != null)
            {
                if (AlternativeAxes.Any(x => x.ValidFor == ValidAxisType.Columns))
                {
                    includeNullOnColums = GetIncludeNullOn(includeNullOnColums, AlternativeColumnAxisID, ValidAxisType.Columns);
                }
            }

            if (sbAxisColumns.ToString() == "Null" && includeNullOnColums == false)
            {
                sbExpression.Append(NEW_LINE);
            }
            else
            {
                sbExpression.Append(sbAxisColumns.ToString());
                sbExpression.Append(NEW_LINE + "ON COLUMNS");
                separateAxisSet = true;
            }


            // AXIS ROWS
            StringBuilder sbAxisRows = new StringBuilder();
            // The split below applies when there is row ordering or hierarchize and exactly one
            // row hierarchy, and that hierarchy holds ExcludeFromSort members. It keeps those
            // members out of ORDER and Hierarchize.
            if (YAxis.Hierarchies.Count > 0)
            {
                bool flagForHierarchicalNonSort = false;
                if (!string.IsNullOrEmpty(GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows)) || QueryProperties.HierarchizeRows)
                {
                    if (YAxis.Hierarchies.Count == 1 && YAxisHasExcludeFromSortMembers())
                    {
                        flagForHierarchicalNonSort = true;
                    }
                }

                if (flagForHierarchicalNonSort)
                {
                    // Elements are split into runs of consecutive sortable or excluded members.
                    // Each sortable run is closed with its drills, undrills, Hierarchize and
                    // ORDER; each excluded run is braced; and the runs are joined with +. Example
                    // in outline: X excluded, A and B sortable, then Y excluded, ordered by M ASC,
                    // give {X} + ORDER({A, B}, M, ASC) + {Y}.
                    List<StringBuilder> builders = new List<StringBuilder>();
                    builders.Add(new StringBuilder());

                    // Null before the first element, true inside a sortable run, false inside an
                    // excluded run.
                    bool? isNonSortOn = null;
                    foreach (QueryDefinitionBaseElement currentElement in YAxis.Hierarchies[0].Elements)
                    {
                        if (currentElement.ExcludeFromSort)
                        {
                            // Leaving a sortable run: it is finished before the excluded one
                            // starts.
                            if (isNonSortOn == true) // When we change status
                            {
                                if (YAxisDrills.Count > 0)
                                {
                                    builders.Last().Append(Environment.NewLine);
                                }

                                foreach (Tuple YAxisDrill in YAxisDrills)
                                {
                                    // The drilled member's name is recovered by dropping
                                    // .children, line breaks and outer braces:
                                    // {[Geo].&[SE].CHILDREN} gives [geo].&[se]. The drill is added
                                    // only to a run that mentions that member.
                                    string drillUniqueName = YAxisDrill.Expression.ToLower().Replace(".children", "").Replace(Environment.NewLine, "").Trim('{').Trim('}').Trim();
                                    if (builders.Last().ToString().ToLower().Contains(drillUniqueName))
                                    {
                                        builders.Last().Append(" + " + YAxisDrill.Expression + Environment.NewLine);
                                    }
                                }
                                foreach (Tuple YAxisUnDrill in YAxisUnDrills)
                                {
                                    if (builders.Last().ToString().ToLower().Contains(YAxisUnDrill.Expression.ToLower()))
                                    {
                                        builders.Last().Append(" - " + YAxisUnDrill.Expression + Environment.NewLine);
                                    }
                                }
                                if (QueryProperties.HierarchizeRows)
                                {
                                    builders.Last().Insert(0, "Hierarchize ({" + NEW_LINE);
                                    builders.Last().Append("})");
                                }
                                if (!string.IsNullOrEmpty(GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows)))
                                {
                                    builders.Last().Insert(0, "ORDER ({" + NEW_LINE);
                                    builders.Last().Append("}, " + GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows) + ", " + GetOrderType(AlternativeRowAxisID, ValidAxisType.Rows).ToString() + ") ");
                                }

                                StringBuilder builder = new StringBuilder();
                                builders.Add(builder);
                            }

                            builders.Last().Append(builders.Last().Length == 0 ? string.Empty : NEW_LINE);

                            if (builders.Last().Length > 2)
                            {
                                builders.Last().Append(",");
                            }

                            builders.Last().Append(currentElement.ExpressionOrName);

                            isNonSortOn = false;
                        }
                        else
                        {
                            if (isNonSortOn != true) // On first time or when we change status
                            {
                                // Leaving an excluded run: it is braced before the next sortable
                                // run starts. On the first element there is nothing to close.
                                if (isNonSortOn == false)
                                {
                                    builders.Last().Insert(0, "{");
                                    builders.Last().Append("}");
                                }

                                StringBuilder builder = new StringBuilder();
                                builders.Add(builder);
                            }

                            builders.Last().Append(builders.Last().Length == 0 ? string.Empty : NEW_LINE);

                            if (builders.Last().Length > 2)
                            {
                                builders.Last().Append(",");
                            }

                            builders.Last().Append(currentElement.ExpressionOrName);

                            isNonSortOn = true;
                        }
                    }
                    // The final run gets the same drill and undrill handling.
                    if (YAxisDrills.Count > 0)
                    {
                        builders.Last().Append(Environment.NewLine);
                    }

                    foreach (Tuple YAxisDrill in YAxisDrills)
                    {
                        string drillUniqueName = YAxisDrill.Expression.ToLower().Replace(".children", "").Replace(Environment.NewLine, "").Trim('{').Trim('}').Trim();
                        if (builders.Last().ToString().ToLower().Contains(drillUniqueName))
                        {
                            builders.Last().Append(" + " + YAxisDrill.Expression + Environment.NewLine);
                        }
                    }

                    foreach (Tuple YAxisUnDrill in YAxisUnDrills)
                    {
                        if (builders.Last().ToString().ToLower().Contains(YAxisUnDrill.Expression.ToLower()))
                        {
                            builders.Last().Append(" - " + YAxisUnDrill.Expression + Environment.NewLine);
                        }
                    }

                    // A final sortable run gets Hierarchize and ORDER; a final excluded run is
                    // braced.
                    if (isNonSortOn == true)
                    {
                        if (QueryProperties.HierarchizeRows)
                        {
                            builders.Last().Insert(0, "Hierarchize ({" + NEW_LINE);
                            builders.Last().Append("})");
                        }
                        if (!string.IsNullOrEmpty(GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows)))
                        {
                            builders.Last().Insert(0, "ORDER ({" + NEW_LINE);
                            builders.Last().Append("}, " + GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows) + ", " + GetOrderType(AlternativeRowAxisID, ValidAxisType.Rows).ToString() + ") ");
                        }

                    }
                    else
                    {
                        builders.Last().Insert(0, "{");
                        builders.Last().Append("}");
                    }

                    // Runs are joined with + (set union), and the Remove drops the last ' + '.
                    foreach (StringBuilder builder in builders)
                    {
                        sbAxisRows.Append(builder.ToString() + Environment.NewLine + " + ");
                    }

                    sbAxisRows.Remove(sbAxisRows.Length - 3, 3);
                }
                else
                {
                    // Standard path: row hierarchies are crossjoined, drills added and undrills
                    // subtracted, then Hierarchize and ORDER wrap the result. Example in outline:
                    // H1 * H2 with drill D, hierarchize on, ordered by M DESC gives ORDER(
                    // Hierarchize( H1 * H2 + D ), M, DESC).
                    foreach (Hierarchy h in YAxis.Hierarchies)
                    {
                        sbAxisRows.Append(sbAxisRows.Length == 0 ? string.Empty : NEW_LINE);
                        sbAxisRows.Append(" " + h.Expression);
                        sbAxisRows.Append(" * ");
                    }

                    sbAxisRows.Remove(sbAxisRows.Length - 3, 3);

                    if (YAxisDrills.Count > 0 || YAxisUnDrills.Count > 0)
                    {
                        sbAxisRows.Append(Environment.NewLine);
                        foreach (Tuple YAxisDrill in YAxisDrills)
                        {
                            sbAxisRows.Append(" + " + YAxisDrill.Expression + Environment.NewLine);
                        }

                        foreach (Tuple YAxisUnDrill in YAxisUnDrills)
                        {
                            sbAxisRows.Append("  - " + YAxisUnDrill.Expression + Environment.NewLine);
                        }
                        sbAxisRows.Append(Environment.NewLine);
                    }

                    if (QueryProperties.HierarchizeRows)
                    {
                        sbAxisRows.Insert(0, "Hierarchize (" + NEW_LINE);
                        sbAxisRows.Append("  )");
                    }

                    // Each GetOrderByUniqueName and GetOrderType call may write the alternative
                    // axis's values back into the stored order settings and their system
                    // variables.
                    if (!string.IsNullOrEmpty(GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows)))
                    {
                        sbAxisRows.Insert(0, "ORDER (" + NEW_LINE);
                        sbAxisRows.Append(", " + GetOrderByUniqueName(AlternativeRowAxisID, ValidAxisType.Rows) + ", " + GetOrderType(AlternativeRowAxisID, ValidAxisType.Rows).ToString() + ") ");
                    }
                }

                // Head takes the first MaxRowCount rows of the ordered set. Non Empty, added next,
                // wraps outside it.
                if (QueryProperties.MaxRowCount > 0)
                {
                    sbAxisRows.Insert(0, "  Head({");
                    sbAxisRows.Append("}," + QueryProperties.MaxRowCount.ToString() + ")");
                }

                bool includeEmppty = QueryProperties.IncludeEmptyRows;
                if (AlternativeAxes != null)
                {
                    if (AlternativeAxes.Any(x => x.ValidFor == ValidAxisType.Rows))
                    {
                        includeEmppty = GetIncludeEmpty(includeEmppty, AlternativeRowAxisID, ValidAxisType.Rows);
                    }
                }

                if (includeEmppty == false && InPreviewMode == false)
                {
                    sbAxisRows.Insert(0, "Non Empty " + NEW_LINE);
                    sbAxisRows.Append(" ");
                }

            }
            else
            {
                sbAxisRows.Append("Null");
            }

            // Same Member_Key handling as for columns.
            if (GetMemberKeysOnRows && sbAxisRows.ToString() != "Null")
            {
                if (!sbAxisRows.ToString().ToLower().Contains("properties"))
                {
                    sbAxisRows.AppendLine(" PROPERTIES Member_Key ");
                }
                else
                {
                    if (!sbAxisRows.ToString().ToLower().Contains("member_key"))
                    {
                        int index = sbAxisRows.ToString().ToLower().IndexOf("properties");
                        sbAxisRows.Insert(index + 10, " Member_Key,");
                    }
                }
            }

            bool includeNullOnRows = QueryProperties.IncludeNullOnRows;
            if (AlternativeAxes != null)
            {
                if (AlternativeAxes.Any(x => x.ValidFor == ValidAxisType.Rows))
                {
                    includeNullOnRows = GetIncludeNullOn(includeNullOnRows, AlternativeRowAxisID, ValidAxisType.Rows);
                }
            }

            // A Null row axis is dropped unless nulls on rows are wanted. Otherwise it follows a
            // comma when a column axis was emitted.
            if (sbAxisRows.ToString() == "Null" && includeNullOnRows == false)
            {
                sbExpression.Append(NEW_LINE);
            }
            else
            {
                if (separateAxisSet)
                {
                    sbExpression.Append(", ");
                }

                sbExpression.Append(NEW_LINE + sbAxisRows.ToString());
                sbExpression.Append(NEW_LINE + "ON ROWS" + NEW_LINE);
            }

            // System and date picker tokens in the SELECT part are replaced now, before
            // parameters. Tokens arriving later with the FROM clause are caught by the final
            // system-variable pass.
            sbExpression = InjectSystemAndDatePickerVariables(sbExpression);

            // Reset so this build decides which filter items parameters consume. CreateFromClause
            // leaves consumed items out of the slicer and subcubes, so it must run after the
            // parameter loop.
            foreach (var afi in AppliedFilterItems)
            {
                afi.UsedInDynamicParameter = false;
            }

            // Register all parameters.
            foreach (Parameter param in Parameters)
            {
                bool paramAdded = false;
                // Items of the associated filter become the value: one expression as is, several
                // as a braced set such as {[Geo].&[1],[Geo].&[2]}. They are marked as consumed
                // unless the parameter has AlwaysIncludeInWhere.
                FilterParameterAssociation filterparm = FilterParameterAssociations.Where(h => h.ParameterID == param.UniqueName).FirstOrDefault();
                if (filterparm != null)
                {
                    var fic = AppliedFilterItems.Where(h => h.FilterID == filterparm.FilterID);
                    if (fic != null && fic.Count() > 0)
                    {
                        string finalParamValue = string.Empty;
                        int ctr = 0;
                        foreach (AppliedFilterItem afi in fic)
                        {
                            finalParamValue += afi.Tuple.Expression + ",";
                            if (param.AlwaysIncludeInWhere == false)
                            {
                                afi.UsedInDynamicParameter = true;
                            }
                            ctr++;
                        }
                        finalParamValue = finalParamValue.Trim(',');
                        if (ctr > 1)
                        {
                            finalParamValue = "{" + finalParamValue + "}";
                        }

                        // StringBuilder.Replace throws when the unique name is null or empty. The
                        // catch logs it, and the parameter then counts as unfilled.
                        try
                        {
                            sbExpression = sbExpression.Replace(param.UniqueName, finalParamValue);
                            // The first value stored per token is the one reapplied after FROM is
                            // built.
                            if (!tempParameterContainer.ContainsKey(param.UniqueName))
                            {
                                tempParameterContainer.Add(param.UniqueName, finalParamValue);
                            }

                            paramAdded = true;
                        }
                        catch (Exception e)
                        {
                            string exceptionMessage = e.Message;

                            log.LogError(exceptionMessage);
                        }
                    }
                }
                else
                {
                    string tempParameter = param.UniqueName;
                    string handledTempParameter = "";
                    StringBuilder tempParameterSb = new StringBuilder(tempParameter);
                    tempParameterSb = InjectSystemAndDatePickerVariables(tempParameterSb);
                    handledTempParameter = tempParameterSb.ToString();

                    if (tempParameter != handledTempParameter)
                    {
                        paramAdded = true;
                        if (!tempParameterContainer.ContainsKey(tempParameter))
                        {
                            tempParameterContainer.Add(tempParameter, handledTempParameter);
                        }
                    }
                }

                //// Context paramter handling
                FilterParameterAssociation contfilterparm = ContextFilterParameterAssociations.Where(h => h.ParameterID == param.UniqueName).FirstOrDefault();
                if (contfilterparm != null)
                {
                    var fic = AppliedFilterItems.Where(h => h.FilterID == contfilterparm.FilterID);
                    if (fic != null && fic.Count() > 0)
                    {
                        string finalParamValue = string.Empty;
                        int ctr = 0;
                        foreach (AppliedFilterItem afi in fic)
                        {
                            finalParamValue += afi.Tuple.Expression + ",";
                            if (param.AlwaysIncludeInWhere == false)
                            {
                                afi.UsedInDynamicParameter = true;
                            }
                            ctr++;
                        }
                        finalParamValue = finalParamValue.Trim(',');
                        if (ctr > 1)
                        {
                            finalParamValue = "{" + finalParamValue + "}";
                        }

                        try
                        {
                            sbExpression = sbExpression.Replace(param.UniqueName, finalParamValue);
                            if (!tempParameterContainer.ContainsKey(param.UniqueName))
                            {
                                tempParameterContainer.Add(param.UniqueName, finalParamValue);
                            }

                            paramAdded = true;
                        }
                        catch (Exception e)
                        {
                            log.LogError(e.Message);
                        }
                    }
                }

                // Unfilled parameters take their default. A default containing <<...>> is resolved
                // one level: the first such token is looked up as another parameter's Name and
                // replaced with that parameter's DefaultValue, or kept if none matches. Example:
                // <<Year>>.Lag(1), with parameter <<Year>> defaulting to [Time].[Y].&[5], gives
                // [Time].[Y].&[5].Lag(1). Such referenced defaults are not added to the container.
                if (!paramAdded)
                {
                    string paramValue = param.DefaultValue;
                    if (InPreviewMode && !string.IsNullOrWhiteSpace(param.DesigntimeDefaultValue))
                    {
                        paramValue = param.DesigntimeDefaultValue;
                    }
                    // A missing default becomes empty text, so the token is removed from the
                    // query.
                    paramValue = paramValue ?? "";

                    if (paramValue.Contains("<<") && paramValue.Contains(">>"))
                    {
                        string paramReferenced = paramValue.Substring(paramValue.IndexOf("<<"), (paramValue.IndexOf(">>") - paramValue.IndexOf("<<") + 2));
                        Parameter replacement = Parameters.Where(p => p.Name == paramReferenced).FirstOrDefault();
                        if (replacement == null)
                        {
                            sbExpression = sbExpression.Replace(param.UniqueName, paramValue);
                            continue;
                        }
                        else
                        {
                            sbExpression = sbExpression.Replace(param.UniqueName, paramValue.Replace(paramReferenced, replacement.DefaultValue));
                            continue;
                        }
                    }


                    try
                    {
                        sbExpression = sbExpression.Replace(param.UniqueName, paramValue);
                        if (!tempParameterContainer.ContainsKey(param.UniqueName))
                        {
                            tempParameterContainer.Add(param.UniqueName, paramValue);
                        }
                    }
                    catch (Exception e)
                    {
                        string exceptionMessage = "Error while replacing the parameter with its default value: " + e.Message;

                        log.LogError(exceptionMessage);
                    }
                    continue;
                }
            }

            // FROM CLAUSE
            string fromExpression = CreateFromClause(FiltersetPreview);
            sbExpression.Append("FROM" + fromExpression);

            // Custom filters must be added. (This could be done via the apply filters in the ParameterSection, but would demand redundant code)
            sbExpression = InjectCustomFilterValues(sbExpression);

            // CELL Properties
            if (CellProperties == CellProperties.All)
            {
                // All appends the full property list; the if/else chain that follows then matches
                // none of its branches.
                sbExpression.Append(" CELL PROPERTIES VALUE, FORMATTED_VALUE, FORE_COLOR, BACK_COLOR, FONT_FLAGS, FONT_NAME, FONT_SIZE ");
            }
            if (CellProperties == CellProperties.ColorFormatting)
            {
                sbExpression.Append(" CELL PROPERTIES VALUE, FORMATTED_VALUE, FORE_COLOR, BACK_COLOR");
            }
            else if (CellProperties == CellProperties.OrdinalOnly)
            {
                sbExpression.Append(" CELL PROPERTIES CELL_ORDINAL");
            }
            else if (CellProperties == CellProperties.ValueOnly)
            {
                sbExpression.Append(" CELL PROPERTIES VALUE");
            }

            // Re-applies the parameter values so tokens inside the FROM clause and slicer, such as
            // those in filter expressions, are filled too.
            foreach (KeyValuePair<string, string> kvp in tempParameterContainer)
            {
                sbExpression.Replace(kvp.Key, kvp.Value);
            }

            // Add system variables.
            foreach (KeyValuePair<string, string> kvp in SystemVariables)
            {
                // Every system variable is then replaced across the whole text, including tokens
                // not in the fixed injection list.
                sbExpression.Replace(kvp.Key, kvp.Value);
            }

            string tempreturn = sbExpression.ToString();
            TranslateGlobalVariables(ref tempreturn);
            // Writes the final MDX to the trace listeners; this is compiled in because TRACE is
            // defined at the top.
            Trace.WriteLine(tempreturn);
            return tempreturn;
        }

        /// <summary>
        /// Returns the include-null flag of the alternative axis in use for the given axis type,
        /// when that axis sets one; otherwise includeNull is returned unchanged. Example: rows
        /// default false with an alternative IncludeNullOnRows of true gives true; an alternative
        /// value of null keeps false.
        /// </summary>
        private bool GetIncludeNullOn(bool includeNull, string alternativeAxisId, ValidAxisType axisType)
        {
            AlternativeAxis alternativeAxisInUse = GetAlternativeAxisInUse(alternativeAxisId, axisType);
            if (alternativeAxisInUse != null)
            {
                includeNull = (axisType == ValidAxisType.Columns) ? alternativeAxisInUse.IncludeNullOnColumns != null ? alternativeAxisInUse.IncludeNullOnColumns.Value : includeNull : alternativeAxisInUse.IncludeNullOnRows != null ? alternativeAxisInUse.IncludeNullOnRows.Value : includeNull;
            }
            return includeNull;
        }

        /// <summary>
        /// Same override rule for the include-empty flags.
        /// </summary>
        private bool GetIncludeEmpty(bool includeEmpty, string alternativeAxisId, ValidAxisType axisType)
        {
            AlternativeAxis alternativeAxisInUse = GetAlternativeAxisInUse(alternativeAxisId, axisType);
            if (alternativeAxisInUse != null)
            {
                includeEmpty = (axisType == ValidAxisType.Columns) ? alternativeAxisInUse.IncludeEmptyColumns != null ? alternativeAxisInUse.IncludeEmptyColumns.Value : includeEmpty : alternativeAxisInUse.IncludeEmptyRows != null ? alternativeAxisInUse.IncludeEmptyRows.Value : includeEmpty;
            }
            return includeEmpty;
        }

        /// <summary>
        /// Finds the alternative axis in use: by ID when alternativeAxisId is non-blank, with no
        /// fallback if that ID is not found, else the one flagged IsDefault. SingleOrDefault throws
        /// when more than one axis matches, so IDs and default flags need to be unique per axis
        /// type. BuildMdx's own selection uses FirstOrDefault instead.
        /// </summary>
        private AlternativeAxis GetAlternativeAxisInUse(string alternativeAxisId, ValidAxisType axisType)
        {
            AlternativeAxis alternativeAxisInUse = null;
            if (!string.IsNullOrWhiteSpace(alternativeAxisId))
            {
                return AlternativeAxes.SingleOrDefault(x => x.ValidFor == axisType && x.ID == alternativeAxisId);
            }

            if (alternativeAxisInUse == null)
            {
                return alternativeAxisInUse = AlternativeAxes.SingleOrDefault(x => x.ValidFor == axisType && x.IsDefault);
            }
            return alternativeAxisInUse;
        }

        /// <summary>
        /// True when any element of any row hierarchy is flagged ExcludeFromSort.
        /// </summary>
        private bool YAxisHasExcludeFromSortMembers()
        {
            foreach (Hierarchy h in YAxis.Hierarchies)
            {
                foreach (QueryDefinitionBaseElement t in h.Elements)
                {
                    if (t.ExcludeFromSort)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Delegates using the hierarchy's dimension and hierarchy names.
        /// </summary>
        private bool ExistOnOtherAxis(Hierarchy hier)
        {
            if (hier == null)
            {
                log.LogError("ExistOnOtherAxis: hier is null!");
            }
            return ExistOnOtherAxis(hier.Dimension, hier.Hierarchy);
        }

        /// <summary>
        /// Decides whether a filter hierarchy also sits on the column axis or the row axis, or is
        /// [Measures] while measures exist; CreateFromClause then moves its filter into a subcube.
        /// Names are compared bracket-free and lower-cased: by dimension when
        /// ResolveSubCubeBasedOnDimension is set, else by the axis hierarchy as qualified through
        /// ResolveBracketlessHierarchy. Example: filter [Geo].[Region] and an X-axis hierarchy
        /// [Region] in dimension [Geo] both become geo.region, so the result is true.
        /// </summary>
        private bool ExistOnOtherAxis(string dimension, string hierarchy)
        {
            if (string.IsNullOrEmpty(dimension))
            {
                return false;
            }

            try
            {
                string checkableHierName = hierarchy.Replace("[", "").Replace("]", "").ToLower();
                string checkableDimensionName = dimension.Replace("[", "").Replace("]", "").ToLower();
                bool onTopAxis = false;
                foreach (Hierarchy tempHier in XAxis.Hierarchies)
                {
                    if (ResolveSubCubeBasedOnDimension)
                    {
                        if (tempHier.Dimension.Replace("[", "").Replace("]", "").ToLower() == checkableDimensionName)
                        {
                            onTopAxis = true;
                            break;
                        }
                    }
                    else
                    {
                        if (ResolveBracketlessHierarchy(tempHier.Hierarchy, tempHier.Dimension).Replace("[", "").Replace("]", "").ToLower() == checkableHierName)
                        {
                            onTopAxis = true;
                            break;
                        }
                    }
                }
                if (onTopAxis)
                {
                    return true;
                }

                bool onLeftAxis = false;
                foreach (Hierarchy tempHier in YAxis.Hierarchies)
                {
                    if (ResolveSubCubeBasedOnDimension)
                    {
                        if (tempHier.Dimension.Replace("[", "").Replace("]", "").ToLower() == checkableDimensionName)
                        {
                            onLeftAxis = true;
                            break;
                        }
                    }
                    else
                    {
                        if (ResolveBracketlessHierarchy(tempHier.Hierarchy, tempHier.Dimension).Replace("[", "").Replace("]", "").ToLower() == checkableHierName)
                        {
                            onLeftAxis = true;
                            break;
                        }
                    }
                }
                if (onLeftAxis)
                {
                    return true;
                }

                // Compared with brackets kept and lower-cased, so only [Measures] in brackets, in
                // any letter case, matches.
                if (hierarchy.ToLower() == "[measures]" && Measures.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception exp)
            {
                log.LogError("An error occured in 'ExistOnOtherAxis': " + exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds the text after FROM: the cube name, a forced subcube or nested subcube selects,
        /// followed by a WHERE slicer. A filter hierarchy becomes a subcube when an element always
        /// demands one, the hierarchy also sits on an axis, free text and regular filters mix, or
        /// an element forces a subcube expression. This does not apply when every element is marked
        /// always-where; those hierarchies and all others go to the slicer.
        /// </summary>
        private string CreateFromClause(bool FiltersetPreview)
        {
            try
            {
                StringBuilder sbExpression = new StringBuilder();
                StringBuilder sbFrom = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();
                List<string> subCubes = new List<string>();
                // Applied filter items and design-time filters are added to this clone, not to
                // FilterAxis.
                Axis tempFilterAxis = FilterAxis.Clone();

                if (this.InPreviewMode)
                {
                    this.AddDesigntimeFilters(tempFilterAxis);
                }

                foreach (AppliedFilterItem afi in AppliedFilterItems)
                {
                    // Ensure no conflicting Tuples...
                    if (afi.Tuple != null && afi.Tuple.Elements.Count > 0 && afi.Tuple.Elements[0] != null && afi.Tuple.Elements[0].Dimension != null && afi.Tuple.Elements[0].Hierarchy != null)
                    {
                        string dimX = afi.Tuple.Elements[0].Dimension.Replace("[", "").Replace("]", "").ToLower();
                        string hierX = afi.Tuple.Elements[0].Hierarchy.Replace("[", "").Replace("]", "").ToLower();
                        string hier = "";
                        // Qualifies the first element's hierarchy with its dimension when the name
                        // has no dot, or when neither name is measures and the hierarchy name does
                        // not contain the dimension name. Example: dimension [Geo] and hierarchy
                        // [Region] give [Geo].[Region]. The result is written back into the item,
                        // and an already qualified name is left as is on later builds.
                        if (((hierX != "measures") && (dimX != "measures") && !hierX.Contains(dimX)) || !hierX.Contains("."))
                        {
                            hier = afi.Tuple.Elements[0].Dimension + "." + afi.Tuple.Elements[0].Hierarchy;
                        }
                        else
                        {
                            hier = afi.Tuple.Elements[0].Hierarchy;
                        }
                        afi.Tuple.Elements[0].Hierarchy = hier;
                    }

                    // Items consumed by a parameter are skipped. Free text items are added as
                    // whole tuples; the others are added element by element, with the item's
                    // SubCubeBehavior copied onto each element.
                    if (afi.UsedInDynamicParameter == false)
                    {
                        if (afi.IsFreeTextFilterMember == false)
                        {
                            if (afi is DatePickerAppliedFilterItem)
                            {
                                foreach (QueryStateBaseElement ee in ((DatePickerAppliedFilterItem)afi).Tuple.Elements)
                                {
                                    ee.SubCubeBehavior = afi.SubCubeBehavior;
                                    tempFilterAxis.AddElement(ee);
                                }
                            }
                            else
                            {
                                foreach (QueryStateBaseElement ee in afi.Tuple.Elements)
                                {
                                    ee.SubCubeBehavior = afi.SubCubeBehavior;
                                    tempFilterAxis.AddElement(ee);
                                }
                            }
                        }
                        else
                        {
                            tempFilterAxis.AddFreeTextTuple(afi.Tuple);
                        }
                    }
                }

                foreach (Hierarchy tempHier in tempFilterAxis.Hierarchies)
                {
                    bool subCubeThis = false;

                    // The checks run in order and stop at the first one that decides for a
                    // subcube.
                    subCubeThis = tempHier.HasElementWithAlwaysSubCube;

                    if (subCubeThis == false)
                    {
                        subCubeThis = ExistOnOtherAxis(tempHier);
                    }

                    if (subCubeThis == false)
                    {
                        subCubeThis = HasHierarchyBothFreeTextFilterAndRegularFilter(tempHier);
                    }

                    // Handling forced subcube by SubCubeExpression
                    if (subCubeThis == false)
                    {
                        subCubeThis = tempHier.Elements.Any(x => x.ForceSubCubeExpression);
                    }

                    // A hierarchy whose elements are all always-where stays in the slicer even if
                    // a check above chose a subcube.
                    if (subCubeThis && tempHier.HasOnlyElementsWithAlwaysWhere)
                    {
                        subCubeThis = false;
                    }

                    if (subCubeThis)
                    {
                        // Subcube fragments are nested in list order by CreateSubCubeExpression.
                        string subCube = "SELECT " + tempHier.Expression + " ON 0 FROM ";
                        subCubes.Add(subCube);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tempHier.Expression))
                        {
                            sbWhere.Append(tempHier.Expression + ",");
                        }
                    }
                }

                // Without subcubes, the FROM target is the forced subcube when enabled, else the
                // bracketed cube name.
                if (subCubes.Count == 0)
                {
                    if (this.ForcedSubCubeProperties != null && this.ForcedSubCubeProperties.Enabled)
                    {
                        string forcedSubCubeExpression = CreateForcedSubCubeExpression();
                        sbFrom.Append(forcedSubCubeExpression);
                    }
                    else
                    {
                        sbFrom.Append(" [" + CubeName + "]" + NEW_LINE);
                    }
                }
                else
                {
                    string subCubeExpression = CreateSubCubeExpression(subCubes, tempFilterAxis);
                    sbFrom.Append(subCubeExpression);
                }

                // Balances parentheses by at most one: a missing closing one is appended, or the
                // last surplus closing one is removed. Example: three ( and two ) get one )
                // appended.
                int fromLeftParns = sbFrom.ToString().Count(x => x == '(');
                int fromRightParns = sbFrom.ToString().Count(x => x == ')');

                if (fromRightParns < fromLeftParns)
                {
                    sbFrom.Append(")");
                }
                else if (fromLeftParns < fromRightParns)
                {
                    int lastRightPran = sbFrom.ToString().LastIndexOf(')');
                    if (lastRightPran >= 0)
                    {
                        sbFrom.Remove(lastRightPran, 1);
                    }
                }
                sbExpression.Append(sbFrom.ToString());

                // The trailing comma of the slicer is dropped and each },{ boundary is broken onto
                // its own line, so {A},{B}, becomes WHERE ( {A}, {B} ) spread over several lines.
                if (sbWhere.Length > 0)
                {
                    sbWhere.Remove(sbWhere.Length - 1, 1);
                    sbExpression.Append("WHERE (" + NEW_LINE);
                    sbExpression.Append("  " + sbWhere.Replace("},{", "},\n  {").ToString() + NEW_LINE);
                    sbExpression.Append(")");
                }

                return sbExpression.ToString();
            }
            catch (Exception exp)
            {
                log.LogError("An error occured while creating the MDX FROM clause: " + exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds the forced subcube from this state's cube name, forced subcube settings, value
        /// filter and applied filter items. Its MDX is returned in parentheses between -- lines,
        /// which MDX treats as line comments.
        /// </summary>
        private string CreateForcedSubCubeExpression()
        {
            ForcedSubCube cube = new ForcedSubCube();

            cube.CubeName = CubeName;
            cube.Hierarchy = ForcedSubCubeProperties.Hierarchy;
            cube.SetExpressionWithValueFilters = ForcedSubCubeProperties.SetExpressionWithValueFilter;
            cube.SetExpressionWithoutValueFilters = ForcedSubCubeProperties.SetExpressionWithoutValueFilter;

            cube.SingleAppliedValueFilterItem = SingleAppliedValueFilterItem;

            foreach (AppliedFilterItem afi in this.AppliedFilterItems)
            {
                cube.AppliedFilterItems.Add(afi);
            }

            foreach (AppliedCustomFilterItem afi in this.AppliedCustomFilterItems)
            {
                cube.AppliedCustomFilterItems.Add(afi);
            }

            return $"{Environment.NewLine}{Environment.NewLine}-- FORCED SUBCUBE{Environment.NewLine}----------------------------{Environment.NewLine}({cube.Mdx}){Environment.NewLine}----------------------------{Environment.NewLine}{Environment.NewLine}";
        }

        /// <summary>
        /// Adds every element of a clone of DesigntimeFilterAxis to the working filter axis.
        /// </summary>
        private void AddDesigntimeFilters(Axis tempFilterAxis)
        {
            foreach (Hierarchy tempHier in DesigntimeFilterAxis.Clone().Hierarchies)
            {
                foreach (QueryDefinitionBaseElement tempElement in tempHier.Elements)
                {
                    tempFilterAxis.AddElement(tempElement);
                }
            }
        }

        /// <summary>
        /// True when the hierarchy has a free text member and at least one element; exceptions are
        /// logged and rethrown.
        /// </summary>
        private bool HasHierarchyBothFreeTextFilterAndRegularFilter(Hierarchy hier)
        {
            try
            {
                return (hier.HasFreeTextFilterMember && hier.Elements.Count() > 0);
            }
            catch (Exception exp)
            {
                log.LogError("An error occured in 'HasHierarchyBothFreeTextFilterAndRegularFilter': " + exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Nests the subcube fragments, each SELECT ... ON 0 FROM being followed by the next. The
        /// innermost ends at the forced subcube, or at the cube name with an optional WHERE, and
        /// indentation deepens with nesting. Example in outline for A and B: ( SELECT A ON 0 FROM (
        /// SELECT B ON 0 FROM [Cube] ) ).
        /// </summary>
        private string CreateSubCubeExpression(List<string> SubCubeExpressions, Axis tempFilterAxis)
        {
            try
            {
                StringBuilder sbExpression = new StringBuilder();
                sbExpression.Append(" (" + NEW_LINE + "  ");

                for (int i = 0; i < SubCubeExpressions.Count; i++)
                {
                    sbExpression.Append(SubCubeExpressions[i]);
                    if (i == SubCubeExpressions.Count - 1)
                    {
                        if (this.ForcedSubCubeProperties != null && this.ForcedSubCubeProperties.Enabled)
                        {
                            string forcedSubCubeExpression = CreateForcedSubCubeExpression();
                            sbExpression.Append(forcedSubCubeExpression);
                        }
                        else
                        {
                            sbExpression.Append(" [" + CubeName + "]");

                            // The innermost WHERE collects, from every filter hierarchy, the
                            // elements flagged for the subcube WHERE or carrying AlwaysWhere
                            // behavior.
                            string subCubeWhere = string.Empty;
                            foreach (Hierarchy tempHier in tempFilterAxis.Hierarchies)
                            {
                                foreach (QueryDefinitionBaseElement qde in tempHier.Elements)
                                {
                                    if (qde.IsIncludedInSubCubeWhere)
                                    {
                                        subCubeWhere = subCubeWhere + qde.Expression + ",";
                                    }
                                    else if (qde.SubCubeBehavior == SubCubeBehavior.AlwaysWhere)
                                    {
                                        subCubeWhere = subCubeWhere + qde.Expression + ",";
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(subCubeWhere))
                            {
                                subCubeWhere = subCubeWhere.Trim(',');
                                sbExpression.Append(" WHERE (" + subCubeWhere + ")");
                            }
                        }
                    }
                    else
                    {
                        sbExpression.Append("(" + NEW_LINE + new string(' ', (i + 3) * 2));
                    }
                }

                // One closing parenthesis per fragment, matching the opening one before the list
                // plus one per inner nesting. A fragment containing filter( that is not the last
                // gets a second one.
                for (int i = 0; i < SubCubeExpressions.Count; i++)
                {
                    int depth = SubCubeExpressions.Count - i;
                    if (SubCubeExpressions[i].ToLower().Contains("filter(") && i < SubCubeExpressions.Count - 1)
                    {
                        sbExpression.Append(new string(' ', depth) + "))" + NEW_LINE);
                    }
                    else
                    {
                        sbExpression.Append(new string(' ', (depth)) + ")" + NEW_LINE);
                    }
                }

                return sbExpression.ToString();
            }
            catch (Exception exp)
            {
                log.LogError("An error occured in 'CreateSubCubeExpression': " + exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds KQL from Expression. Each parameter takes the first matching custom filter's
        /// Value01, else the first matching filter item's tuple unique name, else its default. Then
        /// come the fixed system tokens, database name, custom filter values and global variables.
        /// Context associations and system variables named like parameters are not consulted, and
        /// custom filters come before filter items, the reverse of BuildSql.
        /// </summary>
        private string BuildKql()
        {
            StringBuilder sbExpression = new StringBuilder();

            // Copy expression.
            sbExpression.AppendLine(Expression);

            // Register all parameters.
            string finalParamValue = string.Empty;
            foreach (Parameter param in Parameters)
            {
                bool paramAdded = false;
                finalParamValue = string.Empty;

                FilterParameterAssociation filtparm = FilterParameterAssociations.Where(h => h.ParameterID == param.UniqueName).FirstOrDefault();
                if (filtparm != null)
                {
                    if (string.IsNullOrEmpty(finalParamValue))
                    {
                        var cfic = AppliedCustomFilterItems.Where(h => h.FilterID == filtparm.FilterID);
                        if (cfic != null && cfic.Count() > 0)
                        {
                            finalParamValue = cfic.First().Value01;
                            paramAdded = true;
                        }
                    }
                    if (string.IsNullOrEmpty(finalParamValue))
                    {
                        var fic = AppliedFilterItems.Where(h => h.FilterID == filtparm.FilterID);
                        if (fic != null && fic.Count() > 0)
                        {
                            // Only the first matching item counts, as a single value.
                            finalParamValue = fic.First().Tuple.UniqueName;
                            paramAdded = true;
                        }
                    }
                }

                if (!paramAdded)
                {
                    if (InPreviewMode && !string.IsNullOrWhiteSpace(param.DesigntimeDefaultValue))
                    {
                        finalParamValue += param.DesigntimeDefaultValue + ",";
                        paramAdded = true;
                    }
                    else if (!string.IsNullOrEmpty(param.DefaultValue))
                    {
                        finalParamValue += param.DefaultValue + ",";
                        paramAdded = true;
                    }
                }
                finalParamValue = finalParamValue.Trim(',');

                // Parameters left unfilled keep their token in the KQL text.
                if (paramAdded)
                {
                    // Handle the parameter in the KQL-Expression:
                    sbExpression = sbExpression.Replace(param.UniqueName, finalParamValue);
                }
            }

            // Look for standard parameters:
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<SELF>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<SELF_FRIENDLY>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<CUBE_ROLE>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<CONNECTION_STRING_CUSTOM_DATA>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<FRAMEWORK_ROLES>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<Today>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_UNIQUE_NAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORG_UNIQUE_NAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORG_UNIQUE_NAMES>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<Today>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORDER_BY>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ORDER_TYPE>>");

            // Same DataBaseName sentinel rule as in BuildSql.
            if (sbExpression.ToString().Contains("<<USE_CONNECTION_DATABASE>>"))
            {
                sbExpression = sbExpression.Replace("<<USE_CONNECTION_DATABASE>>", DataBaseName);
            }

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EXECUTING_ACTOR_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EXECUTING_ACTOR_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EXECUTING_ACTOR_KEY>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_EXECUTING_ON_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_EXECUTING_ON_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<ACTOR_EXECUTING_ON_KEY>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<TASK_TAGS>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_X_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_X_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_Y_CAPTION>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_FILTER_Y_UNIQUENAME>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_ORIGIN_FORMATTEDVALUE>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<COORDINATE_ORIGIN_VALUE>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EMAIL_PARAM_1>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EMAIL_PARAM_2>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<EMAIL_PARAM_3>>");

            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<STORES_BEING_FOLLOWED>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<DEVICE_TYPE>>");
            sbExpression = InjectSystemAndDateParameter(sbExpression, "<<SCANNED_BARCODE>>");
            sbExpression = InjectCustomFilterValues(sbExpression);
            string globvartrans = sbExpression.ToString();
            TranslateGlobalVariables(ref globvartrans);
            return globvartrans;
        }
    }
}
