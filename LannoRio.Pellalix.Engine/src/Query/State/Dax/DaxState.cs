/*
 * Holds the editable layout of one DAX query and turns it into DAX query text. The layout covers
 * row, column and value members, filters, parameters, date picker settings and drill-down state. A
 * state is usually built from a DaxQueryDefinition, whose selected row and column axes fill Rows,
 * Columns and Values; callers then add filters, drilled rows, system variables and custom filter
 * items before calling ToDax or DrillDown. Text generation joins BuildDEFINE, BuildEVALUATE and
 * BuildORDERBY, which pick their shape from QueryType and IsCrossJoining and refer to shared
 * variable names such as __DS0Core, __DS0PrimaryWindowed and the generated filter variable names,
 * so those builders must stay in step. The joined text then goes through literal token replacement
 * for system variables, parameters and custom filter values.
 */
using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Implements ICloneable through Clone, which builds a new instance with the default
    /// constructor and copies only the axis members, filters, variables, values and drill-down
    /// state into it.
    /// </summary>
    public class DaxState : ICloneable
    {
        #region [ private variables ]

        /// <summary>
        /// Last generated DAX text. ToDax returns it unchanged when it is non-empty, the state is
        /// not dirty and no rebuild is forced; ToDaxDrillDown always overwrites it.
        /// </summary>
        private string dax = string.Empty;

        /// <summary>
        /// Backing lists for members and filters. Each is created on the first read of its public
        /// property, except that SetAxesContent replaces the column, value and row lists outright.
        /// </summary>
        private List<DaxDefinitionQueryVariable> variables;
        private List<DaxDefinitionQueryMeasure> queryMeasures;
        private List<DaxDefinitionQueryColumn> queryColumns;
        private List<DaxDefinitionQueryTable> queryTables;
        private List<DaxDefinitionColumn> columns;
        private List<DaxDefinitionColumn> rows;
        private List<DaxDefinitionValue> values;
        private List<DaxDefinitionFilter> filters;
        private List<Parameter> parameters;
        private List<FilterParameterAssociation> filterParameterAssociations;
        private List<AppliedCustomFilterItem> appliedCustomFilterItems;
        /// <summary>
        /// Applied date picker item. When it is null, BuildVariables writes fallback date variables
        /// from the design-time date instead of this item's expressions.
        /// </summary>
        private DatePickerAppliedFilterItem dpAfi;

        /// <summary>
        /// Defaults to true; the definition constructor and SetSelectedAxes can overwrite it.
        /// </summary>
        private bool includeTotalRow = true;
        private string totalRowCaption = string.Empty;
        private string totalRowUniqueName = string.Empty;

        /// <summary>
        /// Drilled rows in the order they were drilled; Clone replays them in this order.
        /// </summary>
        private List<DaxDefinitionDrilledRow> drilledRows = new List<DaxDefinitionDrilledRow>();

        #endregion [ privates ]

        #region [ constructors ]

        /// <summary>
        /// Starts with an empty definition and does not call SetAxesContent, so every member list
        /// starts empty and SpecialQueryMeasures stays unset; Clone uses this constructor and then
        /// adds members itself.
        /// </summary>
        public DaxState()
        {
            this.queryDef = new Definition.DaxQueryDefinition();

        }

        /// <summary>
        /// Copies the definition's total-row, ordering and design-time date settings and fills the
        /// axes from its default axes. It then turns the definition's member filters and parameters
        /// into state filters and parameters.
        /// </summary>
        public DaxState(DaxQueryDefinition queryDef)
        {
            this.queryDef = queryDef;

            IncludeTotalRow = queryDef.IncludeTotalRow;
            TotalRowCaption = queryDef.TotalRowCaption;
            TotalRowUniqueName = queryDef.TotalRowUniqueName;
            MoveTotalRowToBottom = queryDef.MoveTotalRowToBottom;
            IncludeRowsWithoutCaption = queryDef.IncludeRowsWithoutCaption;

            // Must be assigned before SetAxesContent, because AddValuesFromSpecialMembers iterates
            // this list whenever a column axis exists.
            this.SpecialQueryMeasures = queryDef.SpecialMembers.ToList();

            // This constructor turns on the date picker variable block; an instance from the
            // default constructor keeps the false default until a caller sets it.
            IncludeDatePickerVariables = true;
            this.OrderByDaxName = queryDef.OrderBy;
            this.OrderByDirection = queryDef.OrderDirection;

            //DatePicker Time
            DesignTimeDaxTableName = queryDef.DesignTimeDaxTableName;
            DesignTimeDaxColumnName = queryDef.DesignTimeDaxColumnName;
            // Storing the definition's date here lets the DesignTimeDate getter return it
            // directly; when it is null, the getter reads the same definition value again.
            this.DesignTimeDate = (DateTime?)queryDef.DesigntimeDate;

            // Resolves CurrentColumnAxis and CurrentRowAxis from the definition (default axis,
            // else the first) and clones their elements into Columns and Rows.
            SetAxesContent();

            // The defaults are copied into a new list only when the definition has at least one.
            // Otherwise CustomFilterDefaults stays null, which InjectCustomFilterValues checks
            // for.
            if (this.queryDef.CustomFilterDefaults != null && this.queryDef.CustomFilterDefaults.Count > 0)
            {
                this.CustomFilterDefaults = new List<CustomFilterDefault>();
                foreach (var cfd in this.queryDef.CustomFilterDefaults)
                {
                    this.CustomFilterDefaults.Add(cfd);
                }
            }

            // Each value of a definition filter becomes its own state filter carrying the
            // definition's FilterId. Because they share that id, GroupedFilters later merges them
            // into one DAX filter variable.
            foreach (var filter in this.queryDef.Filters)
            {
                List<string> namePath = DaxHelperFunctions.CreateDaxNamePath(filter.TableName, filter.ColumnName);
                foreach (string filtVal in filter.FilterValueCollection)
                {
                    // Definition filters whose UseMembers is false add nothing here.
                    if (filter.UseMembers)
                    {
                        List<string> ValuesPath = new List<string>() { filtVal };
                        // The value path always has exactly one entry, so AddFilter returns null
                        // and adds nothing unless namePath also has exactly one entry.
                        AddFilter(namePath, ValuesPath, filter.FilterId);
                    }
                }
            }

            // AddParameter removes any parameter with the same UniqueName first, so when names
            // repeat the later definition parameter is the one kept.
            foreach (var parameter in this.queryDef.Parameters)
            {
                AddParameter(parameter);
            }
        }

        #endregion //[ constructors ]

        /// <summary>
        /// Set by ToDaxDrillDown and not cleared by any method here. While true,
        /// BuildNonBlanksTable filters the core table without subtotal-flag checks and
        /// BuildORDERBY_Simple leaves out subtotal flags and per-level sort columns.
        /// </summary>
        public bool DrillDownRowsOnly { get; set; }

        #region [ public prop ]

        /// <summary>
        /// Source definition. CurrentRowAxis, CurrentColumnAxis, SetSelectedAxes and BuildVariables
        /// read its axes and members, so it must not be null when those run.
        /// </summary>
        public DaxQueryDefinition queryDef
        {
            get; set;
        }

        /// <summary>
        /// Like the other list properties below, it creates its list on first read so callers can
        /// add to it without a null check.
        /// </summary>
        public List<DaxDefinitionQueryVariable> QueryVariables
        {
            get
            {
                if (this.variables == null)
                {
                    this.variables = new List<DaxDefinitionQueryVariable>();
                }
                return this.variables;
            }
        }

        public List<DaxDefinitionQueryMeasure> QueryMeasures
        {
            get
            {
                if (this.queryMeasures == null)
                {
                    this.queryMeasures = new List<DaxDefinitionQueryMeasure>();
                }
                return this.queryMeasures;
            }
        }

        public List<DaxDefinitionQueryColumn> QueryColumns
        {
            get
            {
                if (this.queryColumns == null)
                {
                    this.queryColumns = new List<DaxDefinitionQueryColumn>();
                }
                return this.queryColumns;
            }
        }

        public List<DaxDefinitionQueryTable> QueryTables
        {
            get
            {
                if (this.queryTables == null)
                {
                    this.queryTables = new List<DaxDefinitionQueryTable>();
                }
                return this.queryTables;
            }
        }

        public List<DaxDefinitionColumn> Columns
        {
            get
            {
                if (this.columns == null)
                {
                    this.columns = new List<DaxDefinitionColumn>();
                }
                return this.columns;
            }
        }

        /// <summary>
        /// Returns a new filtered list on every read, so adding to the result does not change
        /// Columns.
        /// </summary>
        public List<DaxDefinitionColumn> ActiveColumns
        {
            get
            {
                return this.Columns.Where(p => p.Included).ToList();
            }
        }

        public List<DaxDefinitionColumn> Rows
        {
            get
            {
                if (this.rows == null)
                {
                    this.rows = new List<DaxDefinitionColumn>();
                }
                return this.rows;
            }
        }

        /// <summary>
        /// Included rows only. AddDrillDownRow switches rows to Included, which is how drilling
        /// widens the row set that the builders and RowRollupMembers use.
        /// </summary>
        public List<DaxDefinitionColumn> ActiveRows
        {
            get
            {
                return this.Rows.Where(p => p.Included).ToList();
            }
        }

        /// <summary>
        /// Values carry no Included flag, so the builders write every value into the query.
        /// </summary>
        public List<DaxDefinitionValue> Values
        {
            get
            {
                if (this.values == null)
                {
                    this.values = new List<DaxDefinitionValue>();
                }
                return this.values;
            }
        }

        /// <summary>
        /// Client and definition filters. GroupedFilters turns them into DAX filter variables on
        /// its first read.
        /// </summary>
        public List<DaxDefinitionFilter> Filters
        {
            get
            {
                if (this.filters == null)
                {
                    this.filters = new List<DaxDefinitionFilter>();
                }
                return this.filters;
            }
        }

        /// <summary>
        /// Each parameter's UniqueName is the literal text that HandleParameters searches for in
        /// the generated query.
        /// </summary>
        public List<Parameter> Parameters
        {
            get
            {
                if (this.parameters == null)
                {
                    this.parameters = new List<Parameter>();
                }
                return this.parameters;
            }
        }

        /// <summary>
        /// Links a parameter's UniqueName (ParameterID) to a custom filter's FilterID.
        /// HandleParameters follows the link to take the parameter's value from the applied custom
        /// filter item.
        /// </summary>
        public List<FilterParameterAssociation> FilterParameterAssociations
        {
            get
            {
                if (this.filterParameterAssociations == null)
                {
                    this.filterParameterAssociations = new List<FilterParameterAssociation>();
                }
                return this.filterParameterAssociations;
            }
        }

        /// <summary>
        /// Applied custom filter values. They feed both HandleParameters and the FilterID VALUE01
        /// and VALUE02 tokens that InjectCustomFilterValues replaces.
        /// </summary>
        public List<AppliedCustomFilterItem> AppliedCustomFilterItems
        {
            get
            {
                if (this.appliedCustomFilterItems == null)
                {
                    this.appliedCustomFilterItems = new List<AppliedCustomFilterItem>();
                }
                return this.appliedCustomFilterItems;
            }
        }

        /// <summary>
        /// Setting this has three effects: BuildVariables uses the item's own filter expressions,
        /// the core SUMMARIZECOLUMNS gains __pellalixDatepicker unless ConsumeDatePicker is set,
        /// and SetDatePickerMacros registers the item's member texts as system variables.
        /// </summary>
        public DatePickerAppliedFilterItem DPAfi
        {
            get
            {
                return this.dpAfi;
            }
            set
            {
                this.dpAfi = value;
            }
        }

        /// <summary>
        /// Returns the stored name passed through EnsureSingleQuotes, or an empty string when none
        /// is set. BuildVariables writes it directly before DesignTimeDaxColumnName.
        /// </summary>
        public string DesignTimeDaxTableName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._designTimeDaxTableName))
                {
                    return DaxHelperFunctions.EnsureSingleQuotes(this._designTimeDaxTableName);
                }
                return "";
            }
            set
            {
                this._designTimeDaxTableName = value;
            }
        }
        private string _designTimeDaxTableName = "";

        /// <summary>
        /// Returns the stored name passed through EnsureSquareBrackets, or an empty string when
        /// none is set. BuildVariables substitutes a fixed column name when this is empty.
        /// </summary>
        public string DesignTimeDaxColumnName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._designTimeDaxColumnName))
                {
                    return DaxHelperFunctions.EnsureSquareBrackets(this._designTimeDaxColumnName);
                }
                return "";
            }
            set
            {
                this._designTimeDaxColumnName = value;
            }
        }
        private string _designTimeDaxColumnName = "";

        /// <summary>
        /// A locally set date takes precedence; otherwise the definition's date is read on each
        /// call. A null result makes BuildVariables use DateTime.Now.
        /// </summary>
        public DateTime? DesignTimeDate
        {
            get
            {
                if (!this._designTimeDate.HasValue)
                {
                    return this.queryDef?.DesigntimeDate;
                }
                else
                {
                    return this._designTimeDate;
                }
            }
            set
            {
                this._designTimeDate = value;
            }
        }
        private DateTime? _designTimeDate;

        private Dictionary<string, string> systemVariables;
        /// <summary>
        /// Maps literal tokens such as &lt;&lt;DP_CP_MEMBER&gt;&gt; to their replacement text;
        /// InjectSystemParameters replaces only tokens present here as keys.
        /// </summary>
        public Dictionary<string, string> SystemVariables
        {
            get
            {
                if (this.systemVariables == null)
                {
                    this.systemVariables = new Dictionary<string, string>();
                }
                return this.systemVariables;
            }
        }

        private List<DaxDefinitionFilter> drillDownFilters;
        /// <summary>
        /// Filters created by AddDrillDownRow from each drilled row's name and value paths;
        /// GroupedDrillDownFilters regroups them on every read.
        /// </summary>
        public List<DaxDefinitionFilter> DrillDownFilters
        {
            get
            {
                if (this.drillDownFilters == null)
                {
                    this.drillDownFilters = new List<DaxDefinitionFilter>();
                }
                return this.drillDownFilters;
            }
        }

        private List<RollupMember> rowRollupMembers;
        /// <summary>
        /// Rebuilds the list on every read from the included rows in Rows order. Each read
        /// therefore returns new RollupMember objects, and Index runs from 0 to n-1 without gaps
        /// even when excluded rows sit between included ones.
        /// </summary>
        public List<RollupMember> RowRollupMembers
        {
            get
            {
                this.rowRollupMembers = new List<RollupMember>();

                int index = 0;
                if (this.Rows != null && this.Rows.Count > 0 )
                {
                    foreach(var row in this.Rows)
                    {
                        if (row.Included)
                        {
                            // ExcludeBlanks is set on every row member whenever
                            // IncludeRowsWithoutCaption is false, and HasNonBlankRowsCriteria
                            // depends on it. The column members below leave it at the RollupMember
                            // default.
                            this.rowRollupMembers.Add(
                                new RollupMember()
                                {
                                    Location = RollupLocation.Rows,
                                    RollupTargetColumn = row.DaxName,
                                    Index = index,
                                    RollupColumnDefinition = row,
                                    NumOfRollupsActive = index,
                                    FilterName = row.FilterName,
                                    ExcludeBlanks = !this.IncludeRowsWithoutCaption
                                }
                            );
                            index++;
                        }
                    }
                }

                // Every member but the last gets NumOfRollupsActive = count - i, while the last
                // keeps its own index. With three included rows the values are 3, 2 and 2; with
                // one row the single member keeps 0.
                for (int i = 0; i < this.rowRollupMembers.Count - 1; i++)
                {
                    this.rowRollupMembers[i].NumOfRollupsActive = this.rowRollupMembers.Count - i;
                }
                                
                return this.rowRollupMembers;
            }
        }

        private List<RollupMember> columnRollupMembers;
        /// <summary>
        /// Built like RowRollupMembers but from ActiveColumns and without ExcludeBlanks. A non-zero
        /// count makes Build_DS0Core add the IsGrandTotalColumnTotal subtotal group.
        /// </summary>
        public List<RollupMember> ColumnRollupMembers
        {
            get
            {
                this.columnRollupMembers = new List<RollupMember>();

                int index = 0;
                if (this.ActiveColumns != null && this.ActiveColumns.Count > 0 )
                {
                    foreach (var col in this.ActiveColumns)
                    {
                        if (col.Included)
                        {
                            this.columnRollupMembers.Add(
                                new RollupMember()
                                {
                                    Location = RollupLocation.Columns,
                                    RollupTargetColumn = col.DaxName,
                                    Index = index,
                                    RollupColumnDefinition = col,
                                    NumOfRollupsActive = index,
                                    FilterName = col.FilterName
                                }
                            );
                            index++;
                        }
                    }
                }

                for (int i = 0; i < this.columnRollupMembers.Count - 1; i++)
                {
                    this.columnRollupMembers[i].NumOfRollupsActive = this.columnRollupMembers.Count - i;
                }
                                
                return this.columnRollupMembers;
            }
        }

        /// <summary>
        /// Row members come first, then column members. Both halves are rebuilt by this read and
        /// each starts its Index at 0, so Index values repeat across the two halves.
        /// </summary>
        public List<RollupMember> AllRollupMembers
        {
            get
            {
                return this.RowRollupMembers.Concat(this.ColumnRollupMembers).ToList();
            }
        }

        /// <summary>
        /// Private view of drilledRows; that list is created with the instance and never replaced.
        /// </summary>
        private List<DaxDefinitionDrilledRow> DrilledRows
        {
            get
            {
                return this.drilledRows;
            }
        }

        /// <summary>
        /// Classifies the layout by whether included rows, values and included columns are present.
        /// BuildDEFINE picks its statement shape from the result.
        /// </summary>
        public InternalDaxQueryType QueryType
        {
            get 
            {
                if (this.ActiveRows.Count == 0 & this.Values.Count == 0 & this.ActiveColumns.Count == 0)
                {
                    return InternalDaxQueryType.NoRows_NoValues_NoColumns;
                }
                else if (this.ActiveRows.Count > 0 & this.Values.Count == 0 & this.ActiveColumns.Count == 0)
                {
                    return InternalDaxQueryType.Rows_NoValues_NoColumns;
                }
                else if (this.ActiveRows.Count > 0 & this.Values.Count == 0 & this.ActiveColumns.Count > 0)
                {
                    return InternalDaxQueryType.Rows_NoValues_Columns;
                }
                else if (this.ActiveRows.Count == 0 & this.Values.Count > 0 & this.ActiveColumns.Count == 0)
                {
                    return InternalDaxQueryType.NoRows_Values_NoColumns;
                }
                else if (this.ActiveRows.Count == 0 & this.Values.Count == 0 & this.ActiveColumns.Count > 0)
                {
                    return InternalDaxQueryType.NoRows_NoValues_Columns;
                }
                else if (this.ActiveRows.Count > 0 & this.Values.Count > 0 & this.ActiveColumns.Count == 0)
                {
                    return InternalDaxQueryType.Rows_Values_NoColumns;
                }
                else if (this.ActiveRows.Count > 0 & this.Values.Count > 0 & this.ActiveColumns.Count > 0)
                {
                    return InternalDaxQueryType.Rows_Values_Columns;
                }
                else
                {
                    // Reached only for values plus included columns with no included rows, which
                    // is reported as the empty type.
                    return InternalDaxQueryType.NoRows_NoValues_NoColumns;
                }
            }
        }

        /// <summary>
        /// When true, Build_DS0Core filters by __DP_CP instead of __pellalixDatepicker, and
        /// HandleParameters prefers each parameter's design-time default value.
        /// </summary>
        public bool InPreviewMode
        {
            get;
            set;
        }

        public bool IncludeTotalRow
        {
            get
            {
                return this.includeTotalRow;
            }
            set
            {
                this.includeTotalRow = value;
            }
        }

        /// <summary>
        /// An empty or null caption is replaced by "[[All]]" on read and stored back, so reading
        /// never yields an empty caption.
        /// </summary>
        public string TotalRowCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.totalRowCaption))
                {
                    this.totalRowCaption = "[[All]]";
                }
                return this.totalRowCaption;
            }
            set
            {
                this.totalRowCaption = value;
            }
        }

        /// <summary>
        /// Follows the same rule as TotalRowCaption, with "[ALL_MEMBER]" as the stored default.
        /// </summary>
        public string TotalRowUniqueName
        {
            get
            {
                if (string.IsNullOrEmpty(this.totalRowUniqueName))
                {
                    this.totalRowUniqueName = "[ALL_MEMBER]";
                }
                return this.totalRowUniqueName;
            }
            set
            {
                this.totalRowUniqueName = value;
            }
        }

        public bool MoveTotalRowToBottom
        {
            get
            {
                return this.moveTotalRowToBottom;
            }
            set
            {
                this.moveTotalRowToBottom = value;
            }
        }

        /// <summary>
        /// When false, every row rollup member gets ExcludeBlanks. BuildDEFINE then adds the
        /// __DS0NoBlanks table and BuildEVALUATE returns it instead of the core table.
        /// </summary>
        public bool IncludeRowsWithoutCaption
        {
            get
            {
                return this.includeRowsWithoutCaption;
            }
            set
            {
                this.includeRowsWithoutCaption = value;
            }
        }

        public bool HierarchicalSorting
        {
            get
            {
                return this.hierarchicalSorting;
            }
            set
            {
                this.hierarchicalSorting = value;
            }
        }

        /// <summary>
        /// True only when at least one included row exists and IncludeRowsWithoutCaption is false,
        /// because ExcludeBlanks is set from that flag on every row member. Each call rebuilds
        /// RowRollupMembers twice.
        /// </summary>
        public bool HasNonBlankRowsCriteria
        {
            get
            {
                bool retVal = false;
                if (this.RowRollupMembers.Count > 0)
                {
                    retVal = this.RowRollupMembers.Where(p => p.ExcludeBlanks).Count() > 0;
                }

                return retVal;
            }
        }

        private bool moveTotalRowToBottom = false;
        private bool includeRowsWithoutCaption = false;
        private bool hierarchicalSorting = false;
        private bool consumeDatePicker;
        private bool includeDatePickerVariables;

        /// <summary>
        /// When true, BuildVariables does not declare __pellalixDatepicker, and neither it nor
        /// __DP_CP filters the core and top-N tables. The other __DP_* variables can still be
        /// written.
        /// </summary>
        public bool ConsumeDatePicker
        {
            get
            {
                return this.consumeDatePicker;
            }
            set
            {
                this.consumeDatePicker = value;
            }
        }

        /// <summary>
        /// Controls only the ten __DP_* variables taken from DPAfi. The design-time fallback block
        /// is written whenever DPAfi is null, whatever this flag says.
        /// </summary>
        public bool IncludeDatePickerVariables
        {
            get
            {
                return this.includeDatePickerVariables;
            }
            set
            {
                this.includeDatePickerVariables = value;
            }
        }

        public ObservableCollection<GlobalVariable> GlobalVariables
        {
            get;set;
        }

        /// <summary>
        /// Null unless the definition constructor found defaults or a caller assigns a list.
        /// </summary>
        public List<CustomFilterDefault> CustomFilterDefaults { get; set; }

        /// <summary>
        /// Starts true and is set by the member add methods. ToDax treats it as a reason to
        /// regenerate its cached text.
        /// </summary>
        private bool queryIsDirty = true;

        #endregion [ public prop ]


        #region [ public methods ]


        private List<DaxDefinitionValue> valuesIncludedInFinalResult;
        /// <summary>
        /// Built once on first read from the values that are neither cell nor row properties. The
        /// same list is returned afterwards, even if Values changes later.
        /// </summary>
        public List<DaxDefinitionValue> ValuesIncludedInFinalResult
        {
            get
            {
                if (this.valuesIncludedInFinalResult == null)
                {
                    this.valuesIncludedInFinalResult = new List<DaxDefinitionValue>();
                    foreach (DaxDefinitionValue value in this.Values)
                    {
                        if (!value.IsCellProperty && !value.IsRowProperty)
                        {
                            this.valuesIncludedInFinalResult.Add(value);
                        }
                    }
                }
                return this.valuesIncludedInFinalResult;
            }
        }

        /// <summary>
        /// Stores the given instance itself, so later edits to that object show up in the query.
        /// </summary>
        public DaxDefinitionValue AddValue(DaxDefinitionValue val)
        {
            this.Values.Add(val);
            this.queryIsDirty = true;
            return val;
        }

        /// <summary>
        /// Copies the measure's names, caption, data type, description, format and table into a new
        /// value marked OriginType.Measure.
        /// </summary>
        public DaxDefinitionValue AddValue(DaxDefinitionMeasure measure)
        {
            DaxDefinitionValue val = new DaxDefinitionValue();
            val.Caption = measure.Caption;
            val.ColumnName = measure.Name;
            val.DataTypeName = measure.DataTypeName;
            val.DaxName = measure.DaxName;
            val.Description = measure.Description;
            val.FormatString = measure.FormatString;
            val.TableName = measure.TableName;
            val.Origin = OriginType.Measure;
            this.Values.Add(val);
            this.queryIsDirty = true;
            return val;
        }

        /// <summary>
        /// Uses the query measure's ColumnName as the caption and leaves the data type empty. The
        /// link kept in OriginQueryMeasure lets Build_DS0Core read its IgnoreNonBlankCheck flag.
        /// </summary>
        public DaxDefinitionValue AddValue(DaxDefinitionQueryMeasure measure)
        {
            DaxDefinitionValue val = new DaxDefinitionValue();
            val.Caption = measure.ColumnName;
            val.ColumnName = measure.ColumnName;
            val.DataTypeName = "";
            val.DaxName = measure.DaxName;
            val.Description = measure.Description;
            val.FormatString = measure.FormatString;
            val.TableName = measure.TableName;
            val.Origin = OriginType.QueryMeasure;
            val.OriginQueryMeasure = measure;
            this.Values.Add(val);
            this.queryIsDirty = true;
            return val;
        }

        public void AddVariable(DaxDefinitionQueryVariable var)
        {
            this.QueryVariables.Add(var);
            this.queryIsDirty = true;
        }


        /// <summary>
        /// Null measures are ignored. Added measures are written as MEASURE definitions by
        /// BuildQueryMeasures; unlike the value and column add methods, this does not mark the
        /// state dirty.
        /// </summary>
        public void AddQueryMeasure(DaxDefinitionQueryMeasure measure)
        {
            if (measure != null)
            {
                this.QueryMeasures.Add(measure);
            }
        }

        /// <summary>
        /// Null tables are ignored; BuildQueryTables writes each added table as a TABLE definition.
        /// </summary>
        public void AddQueryTable(DaxDefinitionQueryTable table)
        {
            if (table != null)
            {
                this.QueryTables.Add(table);
            }
        }

        /// <summary>
        /// Stores a clone but returns the argument, so changes to the returned object do not reach
        /// the stored column. Edit the entry in Columns instead.
        /// </summary>
        public DaxDefinitionColumn AddColumn(DaxDefinitionColumn col)
        {
            this.Columns.Add(col.Clone() as DaxDefinitionColumn);
            this.queryIsDirty = true;
            return col;
        }

        /// <summary>
        /// Registers the query column in QueryColumns and adds a plain column built from it with an
        /// empty hierarchy name. Unlike the clone-based overload, the stored and returned column
        /// are the same instance.
        /// </summary>
        public DaxDefinitionColumn AddColumn(DaxDefinitionQueryColumn qcol)
        {
            this.QueryColumns.Add(qcol);

            DaxDefinitionColumn col = new DaxDefinitionColumn();
            col.Caption = qcol.ColumnName;
            col.ColumnName = qcol.ColumnName;

            //using the query column's DaxName here causes issues in single column queries during drilldown
            //resulting in the following error.
            //depending on the names of custom table/measures referenced in a dax query from source SCD
            //An error occurred while executing MDX. Exception: The query was cancelled because of an error in MDX script: The 'ID_<combined_expression_includes_column_reference' measure has either no column or value references, or unresolvable references.
            col.DaxName = qcol.ColumnName;

            col.Description = qcol.Description;
            col.HierarchyName = "";
            col.TableName = qcol.TableName;
            this.Columns.Add(col);
            this.queryIsDirty = true;

            return col;
        }

        /// <summary>
        /// Registers the measure in QueryMeasures, so BuildQueryMeasures emits its MEASURE
        /// definition. It then adds a column named after the measure's ColumnName, named the same
        /// way as in the query-column overload.
        /// </summary>
        public DaxDefinitionColumn AddColumn(DaxDefinitionQueryMeasure qMeasure)
        {
            this.QueryMeasures.Add(qMeasure);

            DaxDefinitionColumn col = new DaxDefinitionColumn();
            col.Caption = qMeasure.ColumnName;
            col.ColumnName = qMeasure.ColumnName;
            col.DaxName = qMeasure.ColumnName;
            col.Description = qMeasure.Description;
            col.HierarchyName = "";
            col.TableName = qMeasure.TableName;
            this.Columns.Add(col);
            this.queryIsDirty = true;

            return col;
        }

        /// <summary>
        /// Stores a clone and returns the argument; AddDrillDownRow later changes Included on the
        /// stored clones, not on the caller's object.
        /// </summary>
        public DaxDefinitionColumn AddRow(DaxDefinitionColumn row)
        {
            this.Rows.Add(row.Clone() as DaxDefinitionColumn);
            this.queryIsDirty = true;
            return row;
        }

        public DaxDefinitionFilter AddFilter(DaxDefinitionFilter filter)
        {
            this.Filters.Add(filter);
            return filter;
        }

        /// <summary>
        /// Picks the filter form by what the item carries: a DaxTuple first, then a name path with
        /// its value path, else a single DaxName with the Caption as the value.
        /// </summary>
        public DaxDefinitionFilter AddFilter(AppliedFilterItem afi)
        {
            DaxDefinitionFilter vRet = null;
            if (afi.DaxTuple != null)
            {
                vRet = this.AddFilter(afi.DaxTuple, afi.FilterID);
                
            }
            else if (afi.DaxNamePath != null)
            {
                vRet = this.AddFilter(afi.DaxNamePath, afi.DaxValuePath, afi.FilterID);
            }
            else
            {
                vRet = this.AddFilter(afi.DaxName, afi.Caption, afi.FilterID);
            }
            // The origin text becomes part of the generated filter variable name in GroupedFilters
            // when this is the first filter of its id.
            vRet.FilterOriginType = "client";
            return vRet;
        }

        /// <summary>
        /// The filter's DAX name and value are formed by the DaxDefinitionFilter constructor from
        /// the two strings as given.
        /// </summary>
        public DaxDefinitionFilter AddFilter(string DaxName, string Value, string filterId)
        {
            DaxDefinitionFilter result = new DaxDefinitionFilter(DaxName, Value);
            result.FilterId = filterId;
            this.Filters.Add(result);
            return result;
        }

        /// <summary>
        /// Only the value is passed through EnsureDoubleQuotes; table and column names are stored
        /// as passed.
        /// </summary>
        public DaxDefinitionFilter AddFilter(string tableName, string columnName, string value, string filterId)
        {
            DaxDefinitionFilter filter = new DaxDefinitionFilter();
            filter.FilterId = filterId;
            filter.TableName = tableName;
            filter.ColumnName = columnName;
            filter.FilterValue = DaxHelperFunctions.EnsureDoubleQuotes(value);
            this.Filters.Add(filter);
            return filter;
        }

        /// <summary>
        /// Returns null and adds nothing when either path is empty or their lengths differ, because
        /// each name in the path needs the value at the same position.
        /// </summary>
        public DaxDefinitionFilter AddFilter(List<string> DaxNamesPath, List<string> ValuesPath, string filterId)
        {
            if (DaxNamesPath.Count > 0 && ValuesPath.Count > 0 && DaxNamesPath.Count == ValuesPath.Count)
            {
                DaxDefinitionFilter result = new DaxDefinitionFilter(DaxNamesPath, ValuesPath);
                result.FilterId = filterId;
                this.Filters.Add(result);
                return result;
            }
            else
                return null;
        }

        /// <summary>
        /// The id goes both to the constructor and to FilterId afterwards, so FilterId ends up as
        /// the given id.
        /// </summary>
        public DaxDefinitionFilter AddFilter(List<string> daxTuple, string filterId)
        {
            DaxDefinitionFilter result = new DaxDefinitionFilter(daxTuple, filterId);
            result.FilterId = filterId;
            this.Filters.Add(result);
            return result;
        }

        /// <summary>
        /// Any earlier parameter with the same UniqueName is removed first, so adding through here
        /// keeps at most one parameter per name.
        /// </summary>
        public Parameter AddParameter(Parameter param)
        {
            RemoveParameter(param);
            this.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Matches on UniqueName rather than identity and removes only the first match. It returns
        /// the argument, not the removed item.
        /// </summary>
        public Parameter RemoveParameter(Parameter param)
        {
            Parameter match = this.Parameters.Where(p => p.UniqueName == param.UniqueName).FirstOrDefault();
            if (match != null)
                this.Parameters.Remove(match);

            return param;
        }

        /// <summary>
        /// Overwrites an existing key instead of throwing, which SetDatePickerMacros relies on when
        /// ToDax runs more than once.
        /// </summary>
        public void AddSystemVariable(string VariableName, string VariableValue)
        { 
            if (this.SystemVariables.ContainsKey(VariableName))
            {
                this.SystemVariables.Remove(VariableName);
            }
            this.SystemVariables.Add(VariableName, VariableValue);
        }

        /// <summary>
        /// Missing keys are ignored.
        /// </summary>
        public void RemoveSystemVariable(string VariableName)
        {
            if (this.SystemVariables.ContainsKey(VariableName))
            {
                this.SystemVariables.Remove(VariableName);
            }
        }

        /// <summary>
        /// Set by DrillDown to the row most recently drilled on.
        /// </summary>
        public DaxDefinitionDrilledRow RowToDrillOn { get; set; }

        /// <summary>
        /// Records a drilled row and widens Rows in the same way DrillDown does. It does not build
        /// DAX or set RowToDrillOn.
        /// </summary>
        public void AddPreviouslyDrilledRows(DaxDefinitionDrilledRow row)
        {
            this.AddDrillDownRow(row);
        }

        /// <summary>
        /// Records the row, then builds and returns drill-down DAX through ToDaxDrillDown, which
        /// also replaces the cached text.
        /// </summary>
        public string DrillDown(DaxDefinitionDrilledRow row)
        {
            //BY DRILLING DOWN THIS IS CURRENTLY THE ONLY ROW EVER EXPANDED IN A SINGLE QUERY EVALUATION
            //THAT IS IMPORTANT TO KNOW FOR UNDERSTANDING HOW THE MEMBER NAMES and QUERY NAMES ARE DERIVED.
            this.RowToDrillOn = row;

            this.AddDrillDownRow(row);

            return this.ToDaxDrillDown(row);
        }

        /// <summary>
        /// Makes the drilled level, every level above it and the next level Included, and adds a
        /// drill-down filter. It also names the next level's FilterName after that filter's
        /// variable, so Build_DS0Core wraps it in NONVISUAL. Example: with rows A, B, C and a path
        /// ending in A, rows A and B become Included and B gets the variable name of the group
        /// holding the new filter.
        /// </summary>
        private void AddDrillDownRow(DaxDefinitionDrilledRow row)
        {

            this.queryIsDirty = true;
            this.DrilledRows.Add(row);

            //after drill-down we have to set Included = TRUE for the row after the drill-down row
            int rowAfterIndex = this.Rows.FindIndex(p => p.DaxName == row.DaxNamePath[row.DaxNamePath.Count - 1]);
            // When the last path name matches no row, or matches the last row, only the drilled
            // row is recorded, because there is no next level to open.
            if (rowAfterIndex >= 0 && (this.Rows.Count - 1) > rowAfterIndex)
            {
                DaxDefinitionColumn rowAfter = this.Rows[rowAfterIndex + 1];
                rowAfter.Included = true;
                // Walks back from the drilled level to the first row, so every level above stays
                // Included even if it was excluded before.
                for (int i = rowAfterIndex; i >= 0; i--)
                {
                    this.Rows[i].Included = true;
                }

                if (rowAfter != null)
                {
                    // Built from the drilled row's whole name and value paths.
                    DaxDefinitionFilter filter = new DaxDefinitionFilter(row.DaxNamePath, row.ValuePath);
                    this.DrillDownFilters.Add(filter);

                    // GroupedDrillDownFilters is rebuilt on this read and groups by DaxName. A
                    // filter whose names match an earlier drill joins that group, so rowAfter gets
                    // the shared name, for example __pellalixFilter_DrillDown_1 for the first
                    // group.
                    GroupedFilter gfilter = this.GroupedDrillDownFilters.Where(p => p.DaxNamesAsString == filter.DaxName).FirstOrDefault();
                    if (gfilter != null)
                    {
                        rowAfter.FilterName = gfilter.FilterVariableName;
                    }
                }
            }
        }

        #endregion //[ public methods ]

        #region [ BUILD DAX ]

        /// <summary>
        /// Returns the cached text unless it is empty, the state is dirty or forceGenerateNew is
        /// set. A rebuild refreshes the date picker system variables, joins the DEFINE, EVALUATE
        /// and ORDER BY parts, then replaces tokens.
        /// </summary>
        public string ToDax(bool forceGenerateNew = false, DaxDefinitionDrilledRow drilledRow = null)
        {
            if (string.IsNullOrEmpty(dax) || this.queryIsDirty || forceGenerateNew)
            {
                // Runs before any text is built, so the DP member system variables are current
                // when InjectSystemParameters replaces them.
                this.SetDatePickerMacros();

                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(this.BuildDEFINE(null));
                sbQuery.AppendLine(this.BuildEVALUATE(null));
                sbQuery.AppendLine(this.BuildORDERBY(null));
                // System tokens are replaced before parameters, so a system token inside a
                // parameter value stays literal. Custom filter tokens inside parameter values are
                // still replaced by the last step.
                this.InjectSystemParameters(ref sbQuery);
                this.HandleParameters(ref sbQuery);
                this.InjectCustomFilterValues(ref sbQuery);

                this.dax = sbQuery.ToString();
            }

            return this.dax;
        }

        /// <summary>
        /// Always rebuilds. Passing the drilled row lets BuildDEFINE use the drilled-rows core or
        /// the drill-down result table, and lets the cross-join ORDER BY drop the subtotal flag
        /// sort.
        /// </summary>
        public string ToDaxDrillDown(DaxDefinitionDrilledRow drilledRow)
        {
            // Must be set before building, because BuildNonBlanksTable and BuildORDERBY_Simple
            // read it during this call. It stays set for later ToDax calls on this instance.
            this.DrillDownRowsOnly = true;
            this.SetDatePickerMacros();
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendLine(this.BuildDEFINE(drilledRow));
            sbQuery.AppendLine(this.BuildEVALUATE(drilledRow));
            sbQuery.AppendLine(this.BuildORDERBY(drilledRow));
            // Parameters are replaced before system tokens here, the reverse of ToDax, so system
            // tokens inside parameter values do get replaced on this path.
            this.HandleParameters(ref sbQuery);
            this.InjectSystemParameters(ref sbQuery);
            this.InjectCustomFilterValues(ref sbQuery);
            this.dax = sbQuery.ToString();
            return this.dax;
        }

        /// <summary>
        /// A selected row axis overrides ordering and total-row options only where the axis sets
        /// them; current values are kept otherwise. SetAxesContent then rebuilds Columns, Values
        /// and Rows, discarding members added since and the Included changes made by drilling.
        /// </summary>
        public void SetSelectedAxes(string rowAxisId = "", string columnAxisId = "")
        {
            if (!string.IsNullOrEmpty(rowAxisId))
            {
                // An unknown id leaves currentRowAxis null, so the CurrentRowAxis getter falls
                // back to the default or first axis when SetAxesContent reads it.
                this.currentRowAxis = this.queryDef.RowAxes.Where(p => p.Name == rowAxisId).FirstOrDefault();
                if (this.currentRowAxis != null && !string.IsNullOrEmpty(this.currentRowAxis.OrderBy))
                {
                    this.OrderByDaxName = this.currentRowAxis.OrderBy;
                }
                if (this.currentRowAxis != null && !string.IsNullOrEmpty(this.currentRowAxis.OrderDirection))
                {
                    this.OrderByDirection = this.currentRowAxis.OrderDirection;
                }
                if (this.currentRowAxis != null && this.currentRowAxis.IncludeTotalRow.HasValue)
                {
                    this.IncludeTotalRow = this.currentRowAxis.IncludeTotalRow.GetValueOrDefault(true);
                }
                if (this.currentRowAxis != null && !string.IsNullOrEmpty(this.currentRowAxis.TotalRowUniqueName))
                {
                    this.TotalRowUniqueName = this.currentRowAxis.TotalRowUniqueName;
                }
                if (this.currentRowAxis != null && !string.IsNullOrEmpty(this.currentRowAxis.TotalRowCaption))
                {
                    this.TotalRowCaption = this.currentRowAxis.TotalRowCaption;
                }
                if (this.currentRowAxis != null && this.currentRowAxis.MoveTotalRowToBottom.HasValue)
                {
                    this.MoveTotalRowToBottom = this.currentRowAxis.MoveTotalRowToBottom.GetValueOrDefault(false);
                }
                if (this.currentRowAxis != null && this.currentRowAxis.HierarchicalSorting.HasValue)
                {
                    this.HierarchicalSorting = this.currentRowAxis.HierarchicalSorting.GetValueOrDefault(false);
                }
                if (this.currentRowAxis != null && this.currentRowAxis.IncludeRowsWithoutCaption.HasValue)
                {
                    this.IncludeRowsWithoutCaption = this.currentRowAxis.IncludeRowsWithoutCaption.GetValueOrDefault(false);
                }
            }
            if (!string.IsNullOrEmpty(columnAxisId))
            {
                // Only the column axis itself changes; no column-axis options are copied into the
                // state.
                this.currentColumnAxis = this.queryDef.ColumnAxes.Where(p => p.Name == columnAxisId).FirstOrDefault();
            }
            this.SetAxesContent();
        }

        /// <summary>
        /// Columns and rows are cloned by AddColumn and AddRow, while filters, variables, values
        /// and drill-down filters are shared by reference. Parameters, system variables, custom
        /// filter data, order and date picker settings keep the defaults of a new instance.
        /// </summary>
        public object Clone()
        {
            DaxState state = new DaxState();
            foreach (DaxDefinitionColumn row in this.Rows)
            {
                state.AddRow(row);
            }

            foreach (DaxDefinitionColumn col in this.Columns)
            {
                state.AddColumn(col);
            }

            foreach (DaxDefinitionFilter filter in this.Filters)
            {
                state.AddFilter(filter);
            }

            foreach (DaxDefinitionQueryVariable var in this.QueryVariables)
            {
                state.AddVariable(var);
            }

            foreach (DaxDefinitionValue val in this.Values)
            {
                state.AddValue(val);
            }

            foreach (DaxDefinitionDrilledRow drillInfo in this.DrilledRows)
            {
                // Replaying through DrillDown reapplies each drill's Included changes and
                // regenerates drill-down text on the clone. This also sets the clone's
                // RowToDrillOn and DrillDownRowsOnly.
                state.DrillDown(drillInfo);
            }

            foreach (DaxDefinitionFilter df in this.DrillDownFilters)
            {
                // The source's drill-down filters are appended after those the replay has already
                // added.
                state.DrillDownFilters.Add(df);
            }

            return state;
        }

        #endregion //[ BUILD DAX ]


        #region [ private prop ]

        private DaxDefinitionAxis currentRowAxis;
        /// <summary>
        /// Resolved lazily to the definition's default row axis, else its first row axis, else
        /// null; SetSelectedAxes can replace it by name.
        /// </summary>
        public DaxDefinitionAxis CurrentRowAxis
        {
            get
            {
                if (this.currentRowAxis == null)
                {

                    this.currentRowAxis = this.queryDef.RowAxes.Where(p => p.IsDefault).FirstOrDefault();
                    if (this.currentRowAxis == null && this.queryDef.RowAxes.Count > 0)
                    {
                        this.currentRowAxis = this.queryDef.RowAxes[0];
                    }
                }
                return this.currentRowAxis;
            }
        }

        private DaxDefinitionAxis currentColumnAxis;
        /// <summary>
        /// Resolved like CurrentRowAxis, for column axes. SetAxesContent adds no columns or values
        /// when it is null.
        /// </summary>
        public DaxDefinitionAxis CurrentColumnAxis
        {
            get
            {
                if (this.currentColumnAxis == null)
                {
                    this.currentColumnAxis = this.queryDef.ColumnAxes.Where(p => p.IsDefault).FirstOrDefault();
                    if (this.currentColumnAxis == null && this.queryDef.ColumnAxes.Count > 0)
                    {
                        this.currentColumnAxis = this.queryDef.ColumnAxes[0];
                    }
                }
                return this.currentColumnAxis;
            }
        }

        private List<GroupedFilter> groupedFilters;
        /// <summary>
        /// Built once on first read, grouping Filters by FilterId into one DAX filter variable per
        /// id, and reused afterwards. Filters added after that first read do not appear in it.
        /// </summary>
        private List<GroupedFilter> GroupedFilters
        {
            get
            {
                if (this.groupedFilters == null)
                {
                    this.groupedFilters = new List<GroupedFilter>();
                    foreach (DaxDefinitionFilter filter in this.Filters)
                    {
                        GroupedFilter gfilter = this.groupedFilters.Where(p => p.FilterId == filter.FilterId).FirstOrDefault();
                        if (gfilter == null)
                        {
                            gfilter = new GroupedFilter();
                            gfilter.FilterId = filter.FilterId;
                            gfilter.TableName = filter.TableName;
                            // The name joins __pellalixFilter_, the group number, SafeFilterId,
                            // FilterOriginType and the table name passed through
                            // EnsureNoSingleQuotes with underscores, then passes it through
                            // EnsureNoSpaces. The running number keeps names distinct: the third
                            // group always starts with __pellalixFilter_3_.
                            gfilter.FilterVariableName = DaxHelperFunctions.EnsureNoSpaces($"__pellalixFilter_{this.groupedFilters.Count + 1}_{filter.SafeFilterId}_{filter.FilterOriginType}_{DaxHelperFunctions.EnsureNoSingleQuotes(filter.TableName)}");
                            this.groupedFilters.Add(gfilter);
                        }
                        // Within a group, filters with the same DaxName share one tuple and add
                        // their values to it, so two values on one column become two value rows of
                        // one tuple.
                        gfilter.AddFilterTuple(filter.DaxName, filter.FilterValue);
                    }
                }
                return this.groupedFilters;
            }
        }

        private List<GroupedFilter> groupedDrillDownFilters;
        /// <summary>
        /// Unlike GroupedFilters, this is rebuilt on every read, grouping by DaxName and numbering
        /// groups in DrillDownFilters order. That keeps the names AddDrillDownRow stores in
        /// FilterName equal to those BuildVariables declares later.
        /// </summary>
        private List<GroupedFilter> GroupedDrillDownFilters
        {
            get
            {
                this.groupedDrillDownFilters = new List<GroupedFilter>();
                foreach (DaxDefinitionFilter filter in this.DrillDownFilters)
                {
                    GroupedFilter gfilter = this.groupedDrillDownFilters.Where(p => p.DaxNamesAsString == filter.DaxName).FirstOrDefault();
                    if (gfilter == null)
                    {
                        gfilter = new GroupedFilter();
                        gfilter.FilterId = filter.FilterId;
                        gfilter.TableName = filter.TableName;
                        gfilter.FilterVariableName = "__pellalixFilter_DrillDown_" + (this.groupedDrillDownFilters.Count + 1).ToString();
                        this.groupedDrillDownFilters.Add(gfilter);
                    }
                    gfilter.AddFilterTuple(filter.DaxName, filter.FilterValue);
                }
                return this.groupedDrillDownFilters;
            }
        }

        /// <summary>
        /// One DAX filter variable. Each of its tuples holds a column list with the value rows for
        /// it, and FilterVariableName is the name the query builders reference.
        /// </summary>
        private class GroupedFilter
        {
            private List<string> daxNamePath;

            public GroupedFilter()
            {
                this.Values = new List<string>();
                this.FilterTuples = new List<FilterTuple>();
            }

            public string FilterId { get; set; }

            public string DaxName { get; set; }

            public List<string> DaxNamePath
            {
                get
                {
                    if (this.daxNamePath == null)
                    {
                        this.daxNamePath = new List<string>();
                    }
                    return this.daxNamePath;
                }
                set
                {
                    this.daxNamePath = value;
                }
            }

            public string TableName { get; set; }

            public string FilterVariableName { get; set; }

            public List<FilterTuple> FilterTuples { get; }

            /// <summary>
            /// Distinct column names across all tuples, in first-seen order; BuildMultiTupledFilter
            /// summarizes the filter table by these columns.
            /// </summary>
            public List<string> UniqueDaxNames
            {
                get
                {
                    List<string> res = new List<string>();
                    foreach (FilterTuple value in this.FilterTuples)
                    {
                        foreach (string dax in value.DaxNames)
                        {
                            if (!res.Contains(dax))
                            {
                                res.Add(dax);
                            }
                        }
                    }
                    return res;
                }
            }

            public List<string> Values { get; set; }

            public bool ForDrillDown { get; set; }

            public string ValueAsString
            {
                get
                {
                    string result = "";
                    foreach (string value in this.Values)
                    {
                        result = result + value + ",";
                    }
                    result = result.TrimEnd(',');
                    return result;
                }
            }

            /// <summary>
            /// Comma-joined name lists of the tuples, compared against DaxDefinitionFilter.DaxName
            /// when drill-down groups are matched.
            /// </summary>
            public string DaxNamesAsString
            {
                get
                {
                    string result = "";
                    foreach (FilterTuple value in this.FilterTuples)
                    {
                        result = result + value.DaxNamesAsString + ",";
                    }
                    result = result.TrimEnd(',');
                    return result;
                }
            }

            /// <summary>
            /// Finds the tuple whose joined names equal daxNames, creating it from the comma-split
            /// names if missing. It then adds the values string unless that string is already
            /// present.
            /// </summary>
            public void AddFilterTuple(string daxNames, string values)
            {
                FilterTuple filterTuple = this.FilterTuples.Where(p => p.DaxNamesAsString == daxNames).FirstOrDefault();
                if (filterTuple == null)
                {
                    filterTuple = new FilterTuple();
                    filterTuple.AddDaxNames(daxNames);
                    this.FilterTuples.Add(filterTuple);
                }
                filterTuple.AddValues(values);
            }
        }

        /// <summary>
        /// One column list with its value rows; each entry of Values is one row of values for those
        /// columns.
        /// </summary>
        private class FilterTuple
        {
            public FilterTuple()
            {
                this.DaxNames = new List<string>();
                this.Values = new List<string>();
            }

            public string DaxNamesAsString
            {
                get
                {
                    string result = "";
                    foreach (string value in this.DaxNames)
                    {
                        result = result + value + ",";
                    }
                    result = result.TrimEnd(',');
                    return result;
                }
            }

            /// <summary>
            /// Wraps each value in parentheses and joins them with commas: values v1 and v2 give
            /// (v1),(v2). BuildVariables places this inside braces as a table constructor for
            /// TREATAS.
            /// </summary>
            public string ValuesAsString
            {
                get
                {
                    string result = "";
                    foreach (string value in this.Values)
                    {
                        result = result + "(" + value + "),";
                    }
                    result = result.TrimEnd(',');
                    return result;
                }
            }


            public List<string> DaxNames { get; set; }

            public List<string> Values { get; set; }

            /// <summary>
            /// Ignores an exact duplicate, so a repeated filter value does not produce a repeated
            /// row.
            /// </summary>
            public void AddValues(string values)
            {
                if (!this.Values.Contains(values))
                {
                    this.Values.Add(values);
                }
            }

            /// <summary>
            /// Splits on commas and skips names already present, keeping the order of first
            /// appearance.
            /// </summary>
            public void AddDaxNames(string names)
            {
                foreach (string value in names.Split(','))
                {
                    if (!this.DaxNames.Contains(value))
                    {
                        this.DaxNames.Add(value);
                    }
                }
            }


        }

        private List<GroupedDrilledRow> groupedDrilledRows;
        private List<GroupedDrilledRow> GroupedDrilledRows
        {
            get
            {
                if (this.groupedDrilledRows == null)
                {
                    this.groupedDrilledRows = new List<GroupedDrilledRow>();

                    foreach(DaxDefinitionDrilledRow drilledRow in this.DrilledRows)
                    {
                        GroupedDrilledRow grd = this.groupedDrilledRows.Where(p => p.DaxNames == drilledRow.DaxNamesAsString).FirstOrDefault();
                        if (grd == null)
                        {
                            grd = new GroupedDrilledRow();
                            grd.FilterVariableName = "_pellalixFilterDrillDown_" + (this.groupedDrilledRows.Count + 1).ToString();
                            this.groupedDrilledRows.Add(grd);
                        }

                        grd.DrilledRows.Add(drilledRow);
                    }
                }
                return this.groupedDrilledRows;
            }
        }

        private class GroupedDrilledRow
        {

            public GroupedDrilledRow()
            {
                this.DrilledRows = new List<DaxDefinitionDrilledRow>();
            }


            public string FilterVariableName { get; set; }

            public List<DaxDefinitionDrilledRow> DrilledRows { get; set; }

            public string DaxNames
            {
                get
                {
                    string result = "";
                    if (this.DrilledRows.Count > 0)
                    {
                        result = this.DrilledRows[0].DaxNamesAsString;
                    }
                    return result;
                }
            }

             public string Values
            {
                get
                {
                    string result = "";
                    if (this.DrilledRows.Count > 0)
                    {
                        foreach (DaxDefinitionDrilledRow row in this.DrilledRows)
                        {
                            result = result + "(" + row.ValuePathAsString + "),";
                        }
                        result = result.TrimEnd(',');
                    }
                    return result;
                }
            }
        }


        #endregion [ private prop ]


        #region [ private methods ]

        /// <summary>
        /// Indicates whether both row and column members are active
        /// </summary>
        public bool IsCrossJoining
        {
            get
            {
                if (this.ActiveColumns.Count > 0 && this.ActiveRows.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gives __DS0BodyLimited when both rows and columns are included, else __DS0Core.
        /// BuildEVALUATE, BuildNonBlanksTable and the list-only builders use it as the table to
        /// return or filter.
        /// </summary>
        private string CORE_TABLE_NAME
        {
            get
            {
                if (this.IsCrossJoining)
                {
                    return "__DS0BodyLimited";
                }
                else
                {
                    return "__DS0Core";
                }
            }
        }

        /// <summary>
        /// Set from the definition's special members by the definition constructor;
        /// AddValuesFromSpecialMembers turns them into values.
        /// </summary>
        private List<DaxDefinitionQueryMemberBase> SpecialQueryMeasures
        {
            get;set;
        }

        private string orderByDaxName = string.Empty;
        /// <summary>
        /// DAX expression used for sorting. When non-empty, the per-level tables gain a
        /// SortBy_DM{index}_0 column computed from it, and the ORDER BY clauses reference those
        /// columns and the expression.
        /// </summary>
        public string OrderByDaxName
        {
            get
            {
                return this.orderByDaxName;
            }
            set
            {
                this.orderByDaxName = value;
            }
        }

        private string orderByDirection = string.Empty;
        /// <summary>
        /// Written verbatim after sort terms in ORDER BY, so it must be a DAX sort direction or
        /// empty.
        /// </summary>
        public string OrderByDirection
        {
            get
            {
                return this.orderByDirection;
            }
            set
            {
                this.orderByDirection = value;
            }
        }

        /// <summary>
        /// Each special member is cast to a query measure and added as a value through the
        /// query-measure overload.
        /// </summary>
        public void AddValuesFromSpecialMembers()
        {
            foreach (DaxDefinitionQueryMemberBase member in this.SpecialQueryMeasures)
            {
                DaxDefinitionQueryMeasure queryMeasure = member as DaxDefinitionQueryMeasure;
                this.AddValue(queryMeasure);
            }
        }

        /// <summary>
        /// Replaces the three backing lists, dropping their content, then fills columns and values
        /// from the column axis and rows from the row axis. Special-member values are added only
        /// when a column axis exists.
        /// </summary>
        private void SetAxesContent()
        {
            this.columns = new List<DaxDefinitionColumn>();
            this.values = new List<DaxDefinitionValue>();
            this.rows = new List<DaxDefinitionColumn>();
            if (this.CurrentColumnAxis != null)
            {
                List<DaxDefinitionColumn> columns = this.CurrentColumnAxis.Elements.ToList();
                foreach (DaxDefinitionColumn col in columns)
                {

                    this.AddColumn(col);
                }

                List<DaxDefinitionValue> values = this.CurrentColumnAxis.Values.ToList();
                foreach (DaxDefinitionValue val in values)
                {
                    // Resets the axis value's resolved index before it is added. AddValue keeps
                    // this same instance, so the reset is also visible on the definition's axis
                    // object.
                    val.ResolvedColumnIndex = -1;
                    this.AddValue(val);
                }
                this.AddValuesFromSpecialMembers();
            }
            if (this.CurrentRowAxis != null)
            {
                List<DaxDefinitionColumn> rows = this.CurrentRowAxis.Elements.ToList();
                foreach (DaxDefinitionColumn col in rows)
                {
                    this.AddRow(col);
                }
            }
        }

        /// <summary>
        /// Writes the DEFINE block whose variables the EVALUATE and ORDER BY parts reference. The
        /// shape depends on QueryType, and a non-null drilledRow switches to the drilled form of
        /// the core table.
        /// </summary>
        private string BuildDEFINE(DaxDefinitionDrilledRow drilledRow = null)
        {
            StringBuilder sbStatement = new StringBuilder();

            // Columns only: a single table constructor over the column expressions, with no
            // filters or variables.
            if (this.QueryType == InternalDaxQueryType.NoRows_NoValues_Columns)
            {
                sbStatement.AppendLine($"DEFINE{Constants.NEWLINE}");

                sbStatement.AppendLine(this.BuildColumnListOnly());
                return sbStatement.ToString();
            }

            // Rows only: the core table without per-level sort tables, plus __DS0NoBlanks when
            // blank rows must be removed.
            if (this.QueryType == InternalDaxQueryType.Rows_NoValues_NoColumns)
            {
                sbStatement.AppendLine($"DEFINE{Constants.NEWLINE}");

                sbStatement.AppendLine(this.BuildVariables());
                sbStatement.AppendLine(this.BuildQueryTables());
                sbStatement.AppendLine(this.BuildQueryMeasures());

                if (drilledRow != null)
                {
                    sbStatement.AppendLine(this.Build_DS0Core_DrilledRowsOnly());
                }
                else
                {
                    sbStatement.AppendLine(this.Build_DS0Core());
                }

                if (HasNonBlankRowsCriteria)
                {
                    sbStatement.AppendLine(this.BuildNonBlanksTable());
                }

                return sbStatement.ToString();
            }

            // Values only: a one-row table constructor of the value expressions, after the
            // variables, query tables and measures.
            if (this.QueryType == InternalDaxQueryType.NoRows_Values_NoColumns)
            {
                sbStatement.AppendLine($"DEFINE{Constants.NEWLINE}");

                sbStatement.AppendLine(this.BuildVariables());
                sbStatement.AppendLine(this.BuildQueryTables());
                sbStatement.AppendLine(this.BuildQueryMeasures());
                sbStatement.AppendLine(this.BuildValueListOnly());
                return sbStatement.ToString();
            }

            if (this.QueryType == InternalDaxQueryType.Rows_Values_NoColumns)
            {
                sbStatement.AppendLine($"DEFINE{Constants.NEWLINE}");

                sbStatement.AppendLine(this.BuildVariables());
                sbStatement.AppendLine(this.BuildQueryTables());
                sbStatement.AppendLine(this.BuildQueryMeasures());

                if (drilledRow != null)
                {
                    sbStatement.AppendLine(this.Build_DS0Core_DrilledRowsOnly());
                }
                else
                {
                    sbStatement.AppendLine(this.Build_DS0Core());
                    if (this.RowRollupMembers.Count > 0)
                    {
                        // Starts at 1 because BuildORDERBY_Simple sorts each level but the last by
                        // SortBy_DM{i+1}_0, so only the tables for levels 1 to n-1 are needed.
                        for (int i = 1; i < this.RowRollupMembers.Count; i++)
                        {
                            RollupMember member = this.RowRollupMembers[i];
                            sbStatement.AppendLine(this.Build_DS0CoreTableByDM_RowsOnly(member));
                        }
                        // Joins the per-level tables onto __DS0Core and aliases the result as
                        // __DS0PrimaryWindowed, the table that __DS0NoBlanks filters outside
                        // drill-down.
                        sbStatement.AppendLine(this.Build_DS0PrimaryWithSortColumns_RowsOnly());
                        sbStatement.AppendLine(this.Build_DS0PrimaryWindowed());
                    }
                }

                if (HasNonBlankRowsCriteria)
                {
                    sbStatement.AppendLine(this.BuildNonBlanksTable());
                }

                return sbStatement.ToString();
            }

            // Rows with columns take the full pipeline. Each variable reads the ones written above
            // it, so the order of these appends must not change.
            if (this.QueryType == InternalDaxQueryType.Rows_Values_Columns || this.QueryType == InternalDaxQueryType.Rows_NoValues_Columns)
            {
                sbStatement.AppendLine($"DEFINE{Constants.NEWLINE}");

                sbStatement.AppendLine(this.BuildVariables());
                sbStatement.AppendLine(this.BuildQueryTables());
                sbStatement.AppendLine(this.BuildQueryMeasures());
                sbStatement.AppendLine(this.Build_DS0Core());
                sbStatement.AppendLine(this.Build_DS0CoreOnlyOutputTotals());
                // One per-level table for every row member from index 0;
                // Build_DS0PrimaryWithSortColumns joins them in index order.
                foreach (RollupMember ruMember in this.RowRollupMembers)
                {
                    sbStatement.AppendLine(this.Build_DS0CoreTableByDM(ruMember));
                }
                sbStatement.AppendLine(this.Build_DS0PrimaryWithSortColumns());
                sbStatement.AppendLine(this.Build_DS0PrimaryWindowed());
                sbStatement.AppendLine(this.Build_DS0SecondaryBase());
                sbStatement.AppendLine(this.Build_DS0Secondary());
                sbStatement.AppendLine(this.Build_DS0BodyLimited());

                // Adds the filtered drill-down table that BuildEVALUATE returns when drilling in
                // the cross-join layout.
                if (drilledRow != null)
                {
                    sbStatement.AppendLine(this.Build_DS0DrillDownResultOnly(drilledRow));
                }

                if (HasNonBlankRowsCriteria)
                {
                    sbStatement.AppendLine(this.BuildNonBlanksTable());
                }

                return sbStatement.ToString();
            }

            return "Unknown QueryType";
        }

        /// <summary>
        /// Core table for a drill-down in the rows-only layouts. It is a plain SUMMARIZECOLUMNS
        /// over the included rows with drill-down filters, ordinary filters and the values, and has
        /// no subtotals.
        /// </summary>
        private string Build_DS0Core_DrilledRowsOnly()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0Core =");

            sb.AppendLine($"SUMMARIZECOLUMNS (");

            foreach (DaxDefinitionColumn rollupMember in this.ActiveRows)
            {
                sb.AppendLine($"{rollupMember.DaxName},");
            }

            foreach (GroupedFilter filter in this.GroupedDrillDownFilters)
            {
                sb.AppendLine($"{filter.FilterVariableName},");
            }

            if (this.DPAfi != null && !this.ConsumeDatePicker)
            {
                sb.AppendLine($"__pellalixDatepicker,");
            }

            foreach (GroupedFilter filter in this.GroupedFilters)
            {
                sb.AppendLine($"{filter.FilterVariableName},");
            }

            foreach (DaxDefinitionValue val in this.Values)
            {
                sb.AppendLine($"{"\""}{val.ColumnName}{"\""},{val.DaxName},");
            }

            // Drops the final comma and newline. The list always ends with a comma entry here,
            // because BuildDEFINE calls this only in layouts where included rows exist.
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine(")");


            return sb.ToString();
        }

        /// <summary>
        /// Core SUMMARIZECOLUMNS. Each row member becomes a ROLLUPADDISSUBTOTAL pair with its
        /// subtotal flag column, and all column members share one subtotal group flagged
        /// IsGrandTotalColumnTotal. Filter, top-N and date picker tables then restrict the result,
        /// followed by the value columns.
        /// </summary>
        private string Build_DS0Core()
        {
            StringBuilder sb = new StringBuilder();

            bool addBlanksResult = true;
           
            sb.AppendLine($"VAR __DS0Core =");

            if (addBlanksResult)
            {
                sb.AppendLine($"SUMMARIZECOLUMNS(");
                sb.AppendLine($"ROLLUPADDISSUBTOTAL(");

                foreach (RollupMember row in this.RowRollupMembers)
                {
                    if (string.IsNullOrEmpty(row.FilterName))
                    {
                        sb.AppendLine($"{row.RollupTargetColumn}, {"\""}{row.RollupColumnName}{"\""},");
                    }
                    else
                    {
                        // For a row with a drill-down filter name, the filters of earlier rows and
                        // its own are added as NONVISUAL, so they restrict group-by columns but
                        // not measure values. Example: with rows A, B, C where B has filter F and
                        // C has G, B gets NONVISUAL(F) and C gets NONVISUAL(F) and NONVISUAL(G).
                        var excluded = this.RowRollupMembers.Where(p => p.Index < row.Index).ToList();

                        sb.AppendLine($"{row.RollupTargetColumn}, {"\""}{row.RollupColumnName}{"\""},");
                        foreach (RollupMember member in excluded)
                        {
                            if (!string.IsNullOrEmpty(member.FilterName))
                            {
                                sb.AppendLine($"NONVISUAL({member.FilterName}),");
                            }
                        }
                        sb.AppendLine($"NONVISUAL({row.FilterName}),");
                    }
                }
                // Removes the trailing comma from the last row pair or NONVISUAL line before
                // closing ROLLUPADDISSUBTOTAL. It relies on at least one row member, which every
                // layout calling this has.
                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);



                sb.AppendLine($"{Constants.NEWLINE}),");

                // Column members are grouped, so a single IsGrandTotalColumnTotal flag marks rows
                // totalled across all columns; the per-level and output-totals tables filter on
                // that flag.
                if (this.ColumnRollupMembers.Count > 0)
                {
                    sb.AppendLine($"ROLLUPADDISSUBTOTAL(");
                    sb.AppendLine($"ROLLUPGROUP(");
                    foreach (RollupMember col in this.ColumnRollupMembers)
                    {
                        sb.Append($"{col.RollupTargetColumn},");
                    }
                    sb.Remove(sb.Length - 1, 1);
                    sb.AppendLine($"), \"IsGrandTotalColumnTotal\"");
                    sb.AppendLine($"),");
                }

                foreach (GroupedFilter filter in this.GroupedFilters)
                {
                    sb.AppendLine($"{filter.FilterVariableName},");
                }

                // The TOPN result table from BuildTopNFilter acts as a filter here. CurrentRowAxis
                // must not be null at this point.
                if (this.CurrentRowAxis.TopNFilterColumn != null)
                {
                    sb.AppendLine($"__TOPNFilter_Result,");
                }

                // In preview, __DP_CP filters the rows; otherwise __pellalixDatepicker is used,
                // and only when a picker item is set.
                if (!this.ConsumeDatePicker)
                {
                    if (this.InPreviewMode)
                    {
                        sb.AppendLine($"__DP_CP,");
                    }
                    else
                    {
                        if (this.DPAfi != null)
                        {
                            sb.AppendLine($"__pellalixDatepicker,");
                        }
                    }
                }

                foreach (DaxDefinitionValue val in this.Values)
                {
                    // Measures flagged IgnoreNonBlankCheck are wrapped in IGNORE, so
                    // SUMMARIZECOLUMNS leaves them out when dropping rows whose values are all
                    // blank.
                    var ignoreDax = val.OriginQueryMeasure?.IgnoreNonBlankCheck ?? false ? $"IGNORE({val.DaxName})" : val.DaxName;

                    sb.AppendLine($"{"\""}{val.ColumnName}{"\""},{ignoreDax},");
                }
                // Strips the trailing comma of whichever line came last, whether a value or a
                // filter entry.
                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
                sb.AppendLine($"{Constants.NEWLINE})");


            }

            return sb.ToString();
        }

        /// <summary>
        /// Copy of __DS0Core without the rows where column members are totalled, so each remaining
        /// row belongs to one real column combination. It projects row flags, row and column
        /// members, and values.
        /// </summary>
        private string Build_DS0CoreOnlyOutputTotals()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0CoreOnlyOutputTotals =");
            sb.AppendLine($"SELECTCOLUMNS(");
            // Needs the IsGrandTotalColumnTotal flag, which exists only when column members were
            // added; BuildDEFINE calls this only in layouts with included columns.
            sb.AppendLine($"KEEPFILTERS(FILTER(KEEPFILTERS(__DS0Core), [IsGrandTotalColumnTotal] = FALSE)),");
            foreach (RollupMember ruMember in this.RowRollupMembers)
            {
                sb.AppendLine($"{"\""}{ruMember.RollupColumnName}{"\""},[{ruMember.RollupColumnName}],");
                sb.AppendLine($"{"\""}{ruMember.RollupTargetColumn}{"\""},{ruMember.RollupTargetColumn},");
            }
            foreach (RollupMember colMember in this.ColumnRollupMembers)
            {
                sb.AppendLine($"{"\""}{ colMember.RollupTargetColumn}{"\""},{ colMember.RollupTargetColumn},");
            }
            foreach (DaxDefinitionValue val in this.Values)
            {
                sb.AppendLine($"{"\""}{val.ColumnName}{"\""},[{val.ColumnName}],");
            }
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine(")");
            return sb.ToString();
        }

        /// <summary>
        /// Per-level sort table for the cross-join layout. It keeps __DS0Core rows in which every
        /// deeper level is subtotalled and all columns are totalled, and projects the levels down
        /// to this one plus an optional sort value.
        /// </summary>
        private string Build_DS0CoreTableByDM(RollupMember rollupMember)
        {
            StringBuilder sb = new StringBuilder();


            List<RollupMember> remainingRoots = this.RowRollupMembers.Where(p => p.Index >= rollupMember.Index).ToList();
            List<RollupMember> processedRoots = this.RowRollupMembers.Where(p => p.Index < rollupMember.Index).ToList();


            sb.AppendLine($"VAR __DS0CoreTableByDM{rollupMember.Index} =");
            sb.AppendLine($"SELECTCOLUMNS(");
            sb.AppendLine($"KEEPFILTERS(");
            sb.AppendLine($"FILTER(");
            sb.AppendLine($"KEEPFILTERS(__DS0Core),");

            List<int> alreadyAdded = new List<int>();
            string remainingFilterSubRoutine = "";
            // With more than two remaining levels, the flags of all deeper levels are chained with
            // AND. For levels 0 to 3 and this level 0 the result is AND(AND(AND ([R1] = TRUE, [R2]
            // = TRUE),[R3] = TRUE),[IsGrandTotalColumnTotal] = TRUE), where Rn is the flag column
            // of level n.
            if (remainingRoots.Count > 2)
            {
               
                for (int i = 1; i < remainingRoots.Count; i++)
                {
                    if (!alreadyAdded.Contains(i))
                    {
                        if (i == 1)
                        {
                            remainingFilterSubRoutine += $"AND ([{remainingRoots[i].RollupColumnName}] = TRUE, [{remainingRoots[i + 1].RollupColumnName}] = TRUE)";
                            alreadyAdded.Add(i);
                            alreadyAdded.Add(i + 1);
                        }
                        else
                        {
                            remainingFilterSubRoutine = $"AND({remainingFilterSubRoutine},[{remainingRoots[i].RollupColumnName}] = TRUE)";
                            alreadyAdded.Add(i);
                        }
                    }

                }

                remainingFilterSubRoutine = "AND(" + remainingFilterSubRoutine + ",[IsGrandTotalColumnTotal] = TRUE)";
            }
            else if (remainingRoots.Count == 2)
            {
                // Exactly one deeper level: its flag plus the column total flag.
                remainingFilterSubRoutine = "AND([" + remainingRoots[1].RollupColumnName + "] = TRUE, [IsGrandTotalColumnTotal] = TRUE)";
            }
            else
            {
                // Last level: there are no deeper flags, so only rows totalled over the columns
                // are kept.
                remainingFilterSubRoutine = "[IsGrandTotalColumnTotal] = TRUE";
            }
            sb.AppendLine(remainingFilterSubRoutine);
            sb.AppendLine($")");
            sb.AppendLine($"),");

            // Level 0 projects the IsGrandTotalRowTotal column and the first level's member.
            // Deeper levels instead project every level above them with its flag, then their own.
            if (processedRoots.Count == 0)
            {
                sb.AppendLine($"{"\""}IsGrandTotalRowTotal{"\""}, [IsGrandTotalRowTotal],");
                sb.AppendLine($"{"\""}{this.RowRollupMembers[0].RollupTargetColumn}{"\""}, {this.RowRollupMembers[0].RollupTargetColumn},");
            }

            if (processedRoots.Count > 0)
            {
                foreach (RollupMember processedRoot in processedRoots)
                {
                    sb.AppendLine($"{"\""}{processedRoot.RollupColumnName}{"\""}, [{processedRoot.RollupColumnName}],");
                    sb.AppendLine($"{"\""}{processedRoot.RollupTargetColumn}{"\""}, {processedRoot.RollupTargetColumn},");
                }
                sb.AppendLine($"{"\""}{rollupMember.RollupColumnName}{"\""}, [{rollupMember.RollupColumnName}],");
                sb.AppendLine($"{"\""}{ rollupMember.RollupTargetColumn}{"\""}, {rollupMember.RollupTargetColumn},");
            }

            // With an order expression, the sort column closes the list without a trailing comma;
            // otherwise the comma after the last projection is removed instead.
            if (!string.IsNullOrEmpty(this.OrderByDaxName))
            {
                sb.AppendLine($"{"\""}SortBy_DM{rollupMember.Index}_0{"\""}, {this.OrderByDaxName}");
            }
            else
            {
                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            }


            sb.AppendLine($")");

            return sb.ToString();
        }

        /// <summary>
        /// Per-level sort table for the rows-only layout. It keeps __DS0Core rows where this
        /// level's own subtotal flag and the flags of all deeper levels are TRUE; BuildDEFINE calls
        /// it for level 1 onward.
        /// </summary>
        private string Build_DS0CoreTableByDM_RowsOnly(RollupMember rollupMember)
        {
            StringBuilder sb = new StringBuilder();


            List<RollupMember> remainingRoots = this.RowRollupMembers.Where(p => p.Index >= rollupMember.Index).ToList();
            List<RollupMember> processedRoots = this.RowRollupMembers.Where(p => p.Index < rollupMember.Index).ToList();


            sb.AppendLine($"VAR __DS0CoreTableByDM{rollupMember.Index} =");
            sb.AppendLine($"SELECTCOLUMNS(");
            sb.AppendLine($"KEEPFILTERS(");
            sb.AppendLine($"FILTER(");
            sb.AppendLine($"KEEPFILTERS(__DS0Core),");

            List<int> alreadyAdded = new List<int>();
            string remainingFilterSubRoutine = "";
            // Unlike the cross-join version, the loop starts at index 0, so the level's own flag
            // is included. For levels 1 to 3 and this level 1 it yields AND(AND ([R1] = TRUE, [R2]
            // = TRUE),[R3] = TRUE), with no column total check.
            if (remainingRoots.Count > 2)
            {

                for (int i = 0; i < remainingRoots.Count; i++)
                {
                    if (!alreadyAdded.Contains(i))
                    {
                        if (i == 0)
                        {
                            remainingFilterSubRoutine += $"AND ([{remainingRoots[i].RollupColumnName}] = TRUE, [{remainingRoots[i + 1].RollupColumnName}] = TRUE)";
                            alreadyAdded.Add(i);
                            alreadyAdded.Add(i + 1);
                        }
                        else
                        {
                            remainingFilterSubRoutine = $"AND({remainingFilterSubRoutine},[{remainingRoots[i].RollupColumnName}] = TRUE)";
                            alreadyAdded.Add(i);
                        }
                    }
                }
            }
            else if (remainingRoots.Count == 2)
            {
                // Two remaining levels: the deeper level's flag and this level's own flag.
                remainingFilterSubRoutine = $"AND([{remainingRoots[1].RollupColumnName}] = TRUE, [{rollupMember.RollupColumnName}] = TRUE)";
            }
            else
            {
                // Last level: only its own subtotal flag is checked.
                remainingFilterSubRoutine = "[" + rollupMember.RollupColumnName + "] = TRUE";
            }
            sb.AppendLine(remainingFilterSubRoutine);
            sb.AppendLine($")");
            sb.AppendLine($"),");

            if (processedRoots.Count == 0)
            {
                sb.AppendLine($"{"\""}IsGrandTotalRowTotal{"\""}, [IsGrandTotalRowTotal],");
                sb.AppendLine($"{"\""}{this.RowRollupMembers[0].RollupTargetColumn}{"\""}, {this.RowRollupMembers[0].RollupTargetColumn},");
            }

            // Only the levels above are projected, not this one, so NATURALLEFTOUTERJOIN matches
            // these rows to __DS0Core on the levels above and their flags.
            if (processedRoots.Count > 0)
            {
                foreach (RollupMember processedRoot in processedRoots)
                {
                    sb.AppendLine($"{"\""}{processedRoot.RollupColumnName}{"\""}, [{processedRoot.RollupColumnName}],");
                    sb.AppendLine($"{"\""}{processedRoot.RollupTargetColumn}{"\""}, {processedRoot.RollupTargetColumn},");
                }
            }

            if (!string.IsNullOrEmpty(this.OrderByDaxName))
            {
                sb.AppendLine($"{"\""}SortBy_DM{rollupMember.Index}_0{"\""}, {this.OrderByDaxName}");
            }
            else
            {
                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            }


            sb.AppendLine($")");

            return sb.ToString();
        }

        /// <summary>
        /// Chains NATURALLEFTOUTERJOIN of __DS0Core with the per-level tables for levels 1 and up,
        /// each join wrapping the previous one, and names the result __DS0PrimaryWithSortColumns.
        /// </summary>
        private string Build_DS0PrimaryWithSortColumns_RowsOnly()
        {
            StringBuilder sb = new StringBuilder();

            List<RollupMember> remainingRoots = this.RowRollupMembers.Where(p => p.Index > 0).ToList();

            // With a single row level no sort tables exist, so the variable is a plain alias of
            // __DS0Core.
            if (remainingRoots.Count == 0)
            {
                return $"VAR __DS0PrimaryWithSortColumns = __DS0Core";
            }

            sb.AppendLine($"NATURALLEFTOUTERJOIN(");
            sb.AppendLine($"__DS0Core,");
            //Build this clause
            RollupMember rt = remainingRoots[0];
            sb.AppendLine($"__DS0CoreTableByDM{rt.Index}");
            sb.AppendLine($"),");

            string tempInnerJoin = sb.ToString();

            // Example for levels 0 to 2: NATURALLEFTOUTERJOIN(NATURALLEFTOUTERJOIN(__DS0Core,
            // __DS0CoreTableByDM1), __DS0CoreTableByDM2).
            for (int i = 1; i < remainingRoots.Count; i++)
            {
                sb.Clear();
                sb.AppendLine($"NATURALLEFTOUTERJOIN(");
                sb.Append(tempInnerJoin);
                sb.AppendLine($"__DS0CoreTableByDM{remainingRoots[i].Index}");
                sb.AppendLine($"),");

                tempInnerJoin = sb.ToString();
            }
            sb.Clear();
            sb.AppendLine($"VAR __DS0PrimaryWithSortColumns =");
            sb.Append(tempInnerJoin);
            // Removes the comma after the outermost join's closing parenthesis.
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine($"");

            return sb.ToString();
        }

        /// <summary>
        /// Cross-join version. It starts from a SUMMARIZE of __DS0Core by every row member and its
        /// flag, so each row combination appears once before the per-level tables from level 0
        /// onward are joined on.
        /// </summary>
        private string Build_DS0PrimaryWithSortColumns()
        {
            StringBuilder sb = new StringBuilder();
            // Requires at least one row member; BuildDEFINE calls this only when included rows
            // exist.
            RollupMember rt = this.RowRollupMembers[0];
            sb.AppendLine($"NATURALLEFTOUTERJOIN(");
            sb.AppendLine($"SUMMARIZE(");
            sb.AppendLine($"__DS0Core,");
            foreach (RollupMember rtMember in this.RowRollupMembers)
            {
                sb.AppendLine($"{ rtMember.RollupTargetColumn},");
                sb.AppendLine($"[{rtMember.RollupColumnName}],");
            }
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine($"),");
            sb.AppendLine($"__DS0CoreTableByDM{rt.Index}");
            sb.AppendLine($"),");

            string tempInnerJoin = sb.ToString();
            // Each further level's table wraps the join built so far, in index order.
            for (int i = 1; i < this.RowRollupMembers.Count; i++)
            {
                sb.Clear();
                sb.AppendLine($"NATURALLEFTOUTERJOIN(");
                sb.Append(tempInnerJoin);
                sb.AppendLine($"__DS0CoreTableByDM{this.RowRollupMembers[i].Index}");
                sb.AppendLine($"),");

                tempInnerJoin = sb.ToString();
            }
            sb.Clear();
            sb.AppendLine($"VAR __DS0PrimaryWithSortColumns =");
            sb.Append(tempInnerJoin);
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine($"");


            return sb.ToString();
        }

        /// <summary>
        /// Plain alias of __DS0PrimaryWithSortColumns under the name that Build_DS0BodyLimited and
        /// BuildNonBlanksTable read.
        /// </summary>
        private string Build_DS0PrimaryWindowed()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0PrimaryWindowed = __DS0PrimaryWithSortColumns");

            return sb.ToString();
        }

        /// <summary>
        /// Distinct column-member combinations taken from the rows that are not column totals.
        /// </summary>
        private string Build_DS0SecondaryBase()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0SecondaryBase =");
            sb.AppendLine($"SUMMARIZE(");
            sb.AppendLine($"__DS0CoreOnlyOutputTotals,");
            foreach (RollupMember rm in this.ColumnRollupMembers)
            {
                sb.AppendLine($"{rm.RollupTargetColumn},");
            }
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine($")");

            return sb.ToString();
        }

        /// <summary>
        /// Keeps at most 102 column combinations from __DS0SecondaryBase. The 1 written after each
        /// column member orders it ascending in TOPN.
        /// </summary>
        private string Build_DS0Secondary()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0Secondary =");
            sb.AppendLine($"TOPN(");
            sb.AppendLine($"102,");
            sb.AppendLine($"__DS0SecondaryBase,");
            foreach (RollupMember rm in this.ColumnRollupMembers)
            {
                sb.AppendLine($"{rm.RollupTargetColumn},");
                sb.AppendLine($"1,");
            }
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);

            sb.AppendLine($")");

            return sb.ToString();
        }

        /// <summary>
        /// Body of the cross-join result. It joins the row-side primary table with the output
        /// totals, in which SUBSTITUTEWITHINDEX replaces the column members by a ColumnIndex taken
        /// from __DS0Secondary ordered ascending.
        /// </summary>
        private string Build_DS0BodyLimited()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0BodyLimited =");
            sb.AppendLine($"NATURALLEFTOUTERJOIN(");
            sb.AppendLine($"__DS0PrimaryWindowed,");
            sb.AppendLine($"SUBSTITUTEWITHINDEX(");
            sb.AppendLine($"__DS0CoreOnlyOutputTotals,");
            sb.AppendLine($"{"\""}ColumnIndex{"\""},");
            sb.AppendLine($"__DS0Secondary,");
            foreach (RollupMember rm in this.ColumnRollupMembers)
            {
                sb.AppendLine($"{rm.RollupTargetColumn},");
                sb.AppendLine($"ASC,");
            }
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);

            sb.AppendLine($")");
            sb.AppendLine($")");


            return sb.ToString();
        }

        /// <summary>
        /// Keeps the body rows that match every name and value of the drilled path and are not
        /// subtotal rows of the last level. Example: path A, B with values x, y gives A = "x"
        /// &amp;&amp; B = "y" &amp;&amp; [last-level flag] = FALSE.
        /// </summary>
        private string Build_DS0DrillDownResultOnly(DaxDefinitionDrilledRow drilledRow)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR __DS0DrillDownResultOnly =");
            sb.AppendLine($"FILTER(");
            sb.AppendLine($"__DS0BodyLimited,");
            for (int i = 0; i < drilledRow.DaxNamePath.Count; i++)
            {
                sb.AppendLine($"{drilledRow.DaxNamePath[i]} = {"\""}{drilledRow.ValuePath[i]}{"\""} &&");
            }

            // Cuts the final separator; the next line writes && again in front of the last-level
            // flag condition, so every condition stays joined.
            sb.Remove(sb.Length - 4, 4);
            sb.AppendLine($"&& [{this.RowRollupMembers[this.RowRollupMembers.Count - 1].RollupColumnName}] = FALSE");

            sb.AppendLine($")");

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the included column expressions in braces as a one-row table constructor. At least
        /// one included column must exist, which the columns-only layout guarantees.
        /// </summary>
        private string BuildColumnListOnly()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"VAR {this.CORE_TABLE_NAME} =");
            sb.Append($"{{");
            foreach (DaxDefinitionColumn val in this.ActiveColumns)
            {
                sb.Append($"{val.DaxName},");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append($"}}");
            return sb.ToString();
        }

        /// <summary>
        /// Works like BuildColumnListOnly, over the value expressions; the doubled braces in the
        /// interpolated strings emit single braces.
        /// </summary>
        private string BuildValueListOnly()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"VAR {this.CORE_TABLE_NAME} = ");
            sb.Append($"{{");
            foreach (DaxDefinitionValue val in this.Values)
            {
                sb.Append($"{val.DaxName},");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append($"}}");
            return sb.ToString();
        }

        /// <summary>
        /// Writes, in order, the VAR and definition lines the core tables depend on: date picker
        /// periods, grouped and drill-down filter variables, the top-N tables, then the
        /// definition's own variables, measures and tables.
        /// </summary>
        private string BuildVariables()
        {
            StringBuilder sb = new StringBuilder();

            if (this.DPAfi != null)
            {
                if (this.IncludeDatePickerVariables)
                {
                    // The date table comes from the first element of TupleCP, passed through
                    // EnsureNoSquareBrackets and wrapped in single quotes.
                    string tableName = this.DPAfi.TupleCP.Elements[0].Dimension;

                    sb.AppendLine($"VAR __DP_CP = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionCP})");
                    sb.AppendLine($"VAR __DP_PP = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionPP})");
                    sb.AppendLine($"VAR __DP_YTD = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionYTD})");
                    sb.AppendLine($"VAR __DP_YTDLY = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionYTDLY})");
                    sb.AppendLine($"VAR __DP_PTD = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionPTD})");
                    sb.AppendLine($"VAR __DP_PTDLY = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionPTDLY})");
                    sb.AppendLine($"VAR __DP_SHIFTNEXT = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionSHIFTNEXT})");
                    sb.AppendLine($"VAR __DP_SHIFTPREV = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionSHIFTPREV})");
                    sb.AppendLine($"VAR __DP_SHIFTNEXTLY = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionSHIFTNEXTLY})");
                    sb.AppendLine($"VAR __DP_SHIFTPREVLY = CALCULATETABLE('{DaxHelperFunctions.EnsureNoSquareBrackets(tableName)}', {this.DPAfi.DaxFilterExpressionSHIFTPREVLY})");
                }
                
                // __pellalixDatepicker repeats DaxFilterExpressionCP so the core and top-N tables
                // can pass it as a filter argument. It is omitted when ConsumeDatePicker is true.
                if (!this.ConsumeDatePicker)
                {
                    sb.AppendLine($"");
                    sb.AppendLine($"VAR {"__pellalixDatepicker"} = {this.DPAfi.DaxFilterExpressionCP}");
                }
                
            }
            else
            {
                // Falls back to fixed table and column names when no design-time names are set.
                // The getters pass stored names through EnsureSingleQuotes and
                // EnsureSquareBrackets before they are written as table text followed by column
                // text.
                string tableName = !string.IsNullOrEmpty(this.DesignTimeDaxTableName) ? this.DesignTimeDaxTableName : "'Time Pellalix'";

                string column = !string.IsNullOrEmpty(this.DesignTimeDaxColumnName) ? this.DesignTimeDaxColumnName : "[Date Short]";

                // With no design-time date, the current machine time is used, so the generated
                // text changes from day to day.
                DateTime dfDate = (this.DesignTimeDate == null ? DateTime.Now : this.DesignTimeDate.Value);

                
                DateTime CP_Start = dfDate;


                // Each of the six fallback variables is a DATESBETWEEN over the date column.
                // __DP_CP covers just the day and __DP_PP the same day a year earlier; __DP_YTD
                // and __DP_PTD run from the first day of the year or month to the day; __DP_YTDLY
                // and __DP_PTDLY cover the same spans one year earlier.
                DateTime PP_Start = CP_Start.AddYears(-1);

                // AddYears keeps the month and day where the target year allows; the leap day maps
                // to the last day of February in the earlier year.
                DateTime YTD_Start = new DateTime(CP_Start.Year, 1, 1);
                DateTime YTDLY_Start = YTD_Start.AddYears(-1);

                DateTime PTD_Start = new DateTime(CP_Start.Year, CP_Start.Month, 1);
                DateTime PTDLY_Start = PTD_Start.AddYears(-1);
                

                // Current Period
                sb.AppendLine(
                    $"VAR __DP_CP = " +
                        $"CALCULATETABLE" +
                        $"(" +
                            $"{tableName}, " +
                            $"DATESBETWEEN( " +
                                $"{tableName}{column}, " +
                                $"DATE ({CP_Start.Year}, {CP_Start.Month}, {CP_Start.Day}), " +
                                $"DATE ({CP_Start.Year}, {CP_Start.Month}, {CP_Start.Day}) " +
                            $")" +
                        $")"
                       );

                // PP
                sb.AppendLine(
                    $"VAR __DP_PP = " +
                        $"CALCULATETABLE" +
                        $"(" +
                            $"{tableName}, " +
                            $"DATESBETWEEN( " +
                                $"{tableName}{column}, " +
                                $"DATE ({PP_Start.Year}, {PP_Start.Month}, {PP_Start.Day}), " +
                                $"DATE ({PP_Start.Year}, {PP_Start.Month}, {PP_Start.Day}) " +
                            $")" +
                        $")"
                       );

                // YTD
                sb.AppendLine(
                    $"VAR __DP_YTD = " +
                        $"CALCULATETABLE" +
                        $"(" +
                            $"{tableName}, " +
                            $"DATESBETWEEN( " +
                                $"{tableName}{column}, " +
                                $"DATE ({YTD_Start.Year}, {YTD_Start.Month}, {YTD_Start.Day}), " +
                                $"DATE ({CP_Start.Year}, {CP_Start.Month}, {CP_Start.Day}) " +
                            $")" +
                        $")"
                       );

                // YTDLY
                sb.AppendLine(
                    $"VAR __DP_YTDLY = " +
                        $"CALCULATETABLE" +
                        $"(" +
                            $"{tableName}, " +
                            $"DATESBETWEEN( " +
                                $"{tableName}{column}, " +
                                $"DATE ({YTDLY_Start.Year}, {YTDLY_Start.Month}, {YTDLY_Start.Day}), " +
                                $"DATE ({PP_Start.Year}, {PP_Start.Month}, {PP_Start.Day}) " +
                            $")" +
                        $")"
                       );

                // PTD
                sb.AppendLine(
                    $"VAR __DP_PTD = " +
                        $"CALCULATETABLE" +
                        $"(" +
                            $"{tableName}, " +
                            $"DATESBETWEEN( " +
                               $"{tableName}{column}, " +
                                $"DATE ({PTD_Start.Year}, {PTD_Start.Month}, {PTD_Start.Day}), " +
                                $"DATE ({CP_Start.Year}, {CP_Start.Month}, {CP_Start.Day}) " +
                            $")" +
                        $")"
                       );

                // PTDLY
                sb.AppendLine(
                    $"VAR __DP_PTDLY = " +
                        $"CALCULATETABLE" +
                        $"(" +
                            $"{tableName}, " +
                            $"DATESBETWEEN( " +
                                $"{tableName}{column}, " +
                                $"DATE ({PTDLY_Start.Year}, {PTDLY_Start.Month}, {PTDLY_Start.Day}), " +
                                $"DATE ({PP_Start.Year}, {PP_Start.Month}, {PP_Start.Day}) " +
                            $")" +
                        $")"
                       );
                sb.AppendLine("");
            }

            // A filter group with one tuple becomes a TREATAS of a table constructor of its values
            // onto the tuple's columns. Groups with several tuples need the OR logic of
            // BuildMultiTupledFilter.
            if (this.GroupedFilters.Count > 0)
            {
                sb.AppendLine("");
                foreach (GroupedFilter filter in this.GroupedFilters)
                {
                    if (filter.FilterTuples.Count == 1)
                    {
                        sb.AppendLine($"VAR {filter.FilterVariableName} = ");
                        sb.AppendLine($"TREATAS({{{filter.FilterTuples[0].ValuesAsString}}},");
                        sb.AppendLine($"{filter.FilterTuples[0].DaxNamesAsString})");
                        sb.AppendLine("");
                    }
                    else
                    {
                        sb.AppendLine(this.BuildMultiTupledFilter(filter));
                    }
                }
            }

            // Drill-down filter groups follow the same rule. Reading GroupedDrillDownFilters again
            // here regenerates the names AddDrillDownRow assigned, as long as DrillDownFilters
            // keeps its order.
            if (this.GroupedDrillDownFilters.Count > 0)
            {
                sb.AppendLine("");
                foreach (GroupedFilter filter in this.GroupedDrillDownFilters)
                {
                    if (filter.FilterTuples.Count == 1)
                    {
                        sb.AppendLine($"VAR {filter.FilterVariableName} = ");
                        sb.AppendLine($"TREATAS({{{filter.FilterTuples[0].ValuesAsString}}},");
                        sb.AppendLine($"{filter.FilterTuples[0].DaxNamesAsString})");
                        sb.AppendLine("");
                    }
                    else
                    {
                        sb.AppendLine(this.BuildMultiTupledFilter(filter));
                    }
                }
            }

            // Written after the filter variables because __TOPNFilter_Raw references them;
            // CurrentRowAxis must not be null here.
            if (this.CurrentRowAxis.TopNFilterColumn != null)
            {
                sb.AppendLine(this.BuildTopNFilter(this.CurrentRowAxis.TopNFilterColumn));
            }

            // Definition members are written in their own order as VAR, MEASURE or TABLE
            // definitions; members of other types are skipped.
            foreach (DaxDefinitionQueryMemberBase member in this.queryDef.AllMembers)
            {
                if (member is DaxDefinitionQueryVariable)
                {
                    DaxDefinitionQueryVariable var = member as DaxDefinitionQueryVariable;
                    sb.AppendLine($"VAR {var.VariableName} =");
                    sb.AppendLine($"{var.Content}");
                }
                else if (member is DaxDefinitionQueryMeasure)
                {
                    DaxDefinitionQueryMeasure measure = member as DaxDefinitionQueryMeasure;
                    sb.AppendLine($"MEASURE {measure.DaxName} =");
                    sb.AppendLine($"{measure.Content}");
                }
                else if (member is DaxDefinitionQueryTable)
                {
                    DaxDefinitionQueryTable table = member as DaxDefinitionQueryTable;
                    sb.AppendLine($"TABLE {table.TableName} =");
                    sb.AppendLine($"{table.Content}");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Ranks the top-N column's members by a measure, under the same filters and date picker as
        /// the core table. It keeps the first N as __TOPNFilter_Result, which Build_DS0Core then
        /// uses as a filter.
        /// </summary>
        private string BuildTopNFilter(DaxDefinitionColumn topNFilterColumn)
        {
            StringBuilder sb = new StringBuilder();

            // This is TOPN's order argument: 0 sorts descending, so TOP keeps the highest values,
            // while any other filter type passes 1 and keeps the lowest.
            string OrderType = topNFilterColumn.TopNFilter.FilterType == TopNFilterType.TOP ? "0" : "1";

            sb.AppendLine($"VAR __TOPNFilter_Raw = ");
            sb.AppendLine($"SUMMARIZECOLUMNS(");
            sb.AppendLine($"{topNFilterColumn.DaxName},");

            foreach (GroupedFilter filter in this.GroupedFilters)
            {
                sb.AppendLine($"{filter.FilterVariableName},");
            }

            if (this.DPAfi != null && !this.ConsumeDatePicker)
            {
                sb.AppendLine($"__pellalixDatepicker,");
            }

            string basedOnValue = topNFilterColumn?.TopNFilter.BasedOnValue;
            // With UseLastSortedBy and a non-empty order expression, the current sort expression
            // replaces the configured BasedOnValue.
            if ((topNFilterColumn?.TopNFilter?.UseLastSortedBy ?? false) && !string.IsNullOrEmpty(this.OrderByDaxName))
            {
                basedOnValue = this.OrderByDaxName;
            }

            sb.AppendLine($"{"\""}TOP_N_MEASURE{"\""}, {basedOnValue}");
            sb.AppendLine($")");
            sb.AppendLine($"VAR __TOPNFilter_Result = ");
            sb.AppendLine($"TOPN({topNFilterColumn?.TopNFilter.TopN}, __TOPNFilter_Raw, [TOP_N_MEASURE], {OrderType})");
            return sb.ToString();
        }

        /// <summary>
        /// Writes a MEASURE definition for each entry in QueryMeasures, including those added by
        /// the query-measure AddColumn overload.
        /// </summary>
        private string BuildQueryMeasures()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DaxDefinitionQueryMeasure measure in this.QueryMeasures)
            {
                sb.AppendLine($"MEASURE {measure.DaxName} =");
                sb.AppendLine($"{measure.Content}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes a TABLE definition for each entry in QueryTables.
        /// </summary>
        private string BuildQueryTables()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DaxDefinitionQueryTable table in this.QueryTables)
            {
                sb.AppendLine($"TABLE {table.TableName} =");
                sb.AppendLine($"{table.Content}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Filter variable for a group with several column sets. It summarizes the group's table by
        /// all its columns, then keeps the rows whose columns match any tuple's value list.
        /// </summary>
        private string BuildMultiTupledFilter(GroupedFilter groupedFilter)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"VAR {groupedFilter.FilterVariableName} = ");
            sb.AppendLine($"FILTER(");
            sb.AppendLine($"KEEPFILTERS(");
            sb.AppendLine($"SUMMARIZE(");
            // The table name is wrapped in single quotes here; GroupedFilter.TableName is copied
            // from the group's first filter.
            sb.AppendLine($"VALUES('{groupedFilter.TableName}'),");

            foreach (string name in groupedFilter.UniqueDaxNames)
            {
                sb.AppendLine($"{name},");
            }
            sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            sb.AppendLine($")");
            sb.AppendLine($"),");

            // Two tuples give OR(t1, t2), and each further tuple wraps the text so far in another
            // OR, so three tuples give OR(OR(t1, t2), t3). Each t is written as (names) in
            // {values}.
            StringBuilder initialCombination = new StringBuilder();
            if (groupedFilter.FilterTuples.Count == 1)
            {
                sb.AppendLine($"({groupedFilter.FilterTuples[0].DaxNamesAsString}) in {{{groupedFilter.FilterTuples[0].ValuesAsString}}}");
            }
            else if (groupedFilter.FilterTuples.Count >= 2)
            {
                initialCombination.AppendLine($"OR (");
                initialCombination.AppendLine($"({groupedFilter.FilterTuples[0].DaxNamesAsString}) in {{{groupedFilter.FilterTuples[0].ValuesAsString}}},");
                initialCombination.AppendLine($"({groupedFilter.FilterTuples[1].DaxNamesAsString}) in {{{groupedFilter.FilterTuples[1].ValuesAsString}}}");
                initialCombination.AppendLine($")");
            }

            StringBuilder finalCombination = new StringBuilder();

            if (groupedFilter.FilterTuples.Count > 2)
            {
                string temp = initialCombination.ToString();

                for (int i = 2; i < groupedFilter.FilterTuples.Count; i++)
                {
                    finalCombination.Clear();
                    finalCombination.AppendLine($"OR (");
                    finalCombination.AppendLine($"{temp},");
                    finalCombination.AppendLine($"({groupedFilter.FilterTuples[i].DaxNamesAsString}) in {{{groupedFilter.FilterTuples[i].ValuesAsString}}}");
                    finalCombination.AppendLine($")");
                    temp = finalCombination.ToString();
                }

                sb.Append(finalCombination);
            }
            else
            {
                sb.Append(initialCombination);
            }
            sb.AppendLine($")");
            return sb.ToString();

        }

        /// <summary>
        /// In the cross-join layout, it first returns __DS0Secondary ordered by column members as
        /// its own result, then the body. BuildORDERBY's clause follows the second EVALUATE.
        /// </summary>
        private string BuildEVALUATE(DaxDefinitionDrilledRow drilledRow = null)
        {
            StringBuilder sb = new StringBuilder();

            if (this.IsCrossJoining)
            {
                sb.AppendLine("EVALUATE");
                sb.AppendLine($"__DS0Secondary{Constants.NEWLINE}");
                sb.AppendLine($"ORDER BY");
                foreach (RollupMember member in this.ColumnRollupMembers)
                {
                    sb.AppendLine($"{member.RollupTargetColumn} ASC,");
                }

                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
                sb.AppendLine(Constants.NEWLINE);
            }

            // A drill-down returns the filtered drill table when cross-joining; otherwise it makes
            // the same no-blanks-or-core choice as a normal query.
            if (drilledRow != null)
            {
                if (IsCrossJoining)
                {
                    sb.AppendLine("EVALUATE __DS0DrillDownResultOnly");
                }
                else if (this.HasNonBlankRowsCriteria)
                {
                    sb.AppendLine("EVALUATE __DS0NoBlanks");
                }
                else
                {
                    sb.AppendLine($"EVALUATE {this.CORE_TABLE_NAME}");
                }
            }
            else if (this.HasNonBlankRowsCriteria)
            {
                sb.AppendLine("EVALUATE __DS0NoBlanks");
            }
            else
            {
                sb.AppendLine($"EVALUATE {this.CORE_TABLE_NAME}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes rows whose row member is blank unless they are subtotal rows, so totals survive
        /// while uncaptioned detail rows are dropped. In drill-down, the flag check is left out.
        /// </summary>
        private string BuildNonBlanksTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"VAR __DS0NoBlanks =");
            // Cross-joining filters __DS0BodyLimited. Otherwise drill-down filters __DS0Core, and
            // normal queries filter __DS0PrimaryWindowed.
            if (this.IsCrossJoining)
            {
                sb.AppendLine($"FILTER( {CORE_TABLE_NAME},");
            }
            else
            {
                if (this.DrillDownRowsOnly)
                    sb.AppendLine($"FILTER({this.CORE_TABLE_NAME},");
                else
                    sb.AppendLine($"FILTER( __DS0PrimaryWindowed,");
            }
            foreach (RollupMember ruMember in this.RowRollupMembers)
            {
                sb.AppendLine($"NOT (");
                sb.AppendLine($"{ruMember.RollupTargetColumn} = BLANK()");

                if (!this.DrillDownRowsOnly)
                {
                    sb.AppendLine($"&& [{ruMember.RollupColumnName}] == False");
                }

                sb.AppendLine($")");
                sb.AppendLine($"&&");
            }
            // Cuts the final four characters to drop the trailing && line before closing FILTER.
            // This relies on at least one row member, which every layout adding this table has.
            sb.Remove(sb.Length - 4, 4);

            sb.AppendLine($")");
            return sb.ToString();
        }

        /// <summary>
        /// The cross-join form differs because its result carries the ColumnIndex column and
        /// per-level sort tables for every level.
        /// </summary>
        private string BuildORDERBY(DaxDefinitionDrilledRow drilledRow = null)
        {
            if (this.IsCrossJoining)
            {
                return BuildORDERBY_CrossJoin(drilledRow);
            }
            else
            {
                return BuildORDERBY_Simple(drilledRow);
            }
        }

        /// <summary>
        /// For each row level, the subtotal flag is sorted descending (skipped for drill-down) so
        /// rows flagged TRUE come before rows flagged FALSE. That is followed by either the level's
        /// sort column with OrderByDirection or the member itself; the order expression and
        /// ColumnIndex come last.
        /// </summary>
        private string BuildORDERBY_CrossJoin(DaxDefinitionDrilledRow drilledRow = null)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Rows.Count > 0)
            {
                //ORDER BY Column [GRT] DESC, Row Level: [Store].[Grouping Code 1] ASC, [Group Hierarchy].[Org Unit].[Level 1] ASC, [Year] ASC, [Month (Short)], Measure: [Sales - GP]
                sb.AppendLine($"ORDER BY");

                foreach (RollupMember ruMember in this.RowRollupMembers)
                {

                    if (drilledRow == null)
                    {
                        sb.AppendLine($"[{ruMember.RollupColumnName}] DESC,");
                    }

                    if (!string.IsNullOrEmpty(this.OrderByDaxName))
                    {
                        sb.AppendLine($"[SortBy_DM{ruMember.Index}_0] {this.OrderByDirection},");
                    }

                    if (string.IsNullOrEmpty(this.OrderByDaxName))
                    {
                        sb.AppendLine($"{ruMember.RollupTargetColumn},");
                    }

                }

                if (!string.IsNullOrEmpty(this.OrderByDaxName))
                {
                    sb.AppendLine($"{this.OrderByDaxName} {this.OrderByDirection},");
                }

                if (this.IsCrossJoining)
                {
                    sb.AppendLine("[ColumnIndex],");
                }
                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            }


            return sb.ToString();
        }

        /// <summary>
        /// Every level but the last sorts by its flag descending, the next level's sort column and
        /// then the member. The last level sorts by its flag, the order expression and the member.
        /// Levels A and B with order M DESC give [A flag] DESC, [SortBy_DM1_0] DESC, A, [B flag]
        /// DESC, M DESC, B.
        /// </summary>
        private string BuildORDERBY_Simple(DaxDefinitionDrilledRow drilledRow = null)
        {
            StringBuilder sb = new StringBuilder();

            bool orderSpecified = !string.IsNullOrEmpty(this.OrderByDaxName);

            if (this.Rows.Count > 0)
            {
                //ORDER BY Column [GRT] DESC, Row Level: [Store].[Grouping Code 1] ASC, [Group Hierarchy].[Org Unit].[Level 1] ASC, [Year] ASC, [Month (Short)], Measure: [Sales - GP]
                sb.AppendLine($"ORDER BY");

                // Index is never negative, so this selects every row member.
                List<RollupMember> remainingRoots = this.RowRollupMembers.Where(p => p.Index >= 0).ToList();

                foreach (RollupMember ruMember in remainingRoots)
                {
                    if (ruMember.Index != remainingRoots[remainingRoots.Count - 1].Index)
                    {
                        if (!DrillDownRowsOnly)
                        {
                            sb.AppendLine($"[{ruMember.RollupColumnName}] DESC,");
                        }

                        // Level i is sorted by level i+1's sort column, matching the tables
                        // BuildDEFINE builds for levels 1 and up. In drill-down those tables are
                        // not built, so the column is left out.
                        if (orderSpecified && !DrillDownRowsOnly)
                        {
                            sb.AppendLine($"[SortBy_DM{ruMember.Index + 1}_0] {this.OrderByDirection},");
                        }

                        sb.AppendLine($"{ruMember.RollupTargetColumn},");
                    }
                    else
                    {
                        if (!DrillDownRowsOnly)
                        {
                            sb.AppendLine($"[{ruMember.RollupColumnName}] DESC,");
                        }

                        if (orderSpecified)
                        {
                            sb.AppendLine($"{this.OrderByDaxName} {this.OrderByDirection},");
                        }

                        sb.AppendLine($"{ruMember.RollupTargetColumn},");

                    }
                }
                sb.Remove(sb.Length - (1 + Environment.NewLine.Length), 1 + Environment.NewLine.Length);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces each parameter's UniqueName text throughout the query with the first value
        /// found. The order is: the applied custom filter item linked through
        /// FilterParameterAssociations, then a non-blank design-time default in preview, then a
        /// non-empty default. If none is found, the name stays in the text.
        /// </summary>
        private void HandleParameters(ref StringBuilder sbQuery)
        {
            string paramvalue = string.Empty;
            foreach (Parameter param in this.Parameters)
            {
                bool paramFound = false;
                paramvalue = string.Empty;

                // Only the first association for the parameter and the first applied item for that
                // filter are used, and Value01 is the value taken.
                FilterParameterAssociation filterParamAss = this.FilterParameterAssociations.Where(h => h.ParameterID == param.UniqueName).FirstOrDefault();

                if (filterParamAss != null)
                {
                    AppliedCustomFilterItem cfi = this.AppliedCustomFilterItems.Where(p => p.FilterID == filterParamAss.FilterID).FirstOrDefault();
                    if (cfi != null)
                    {
                        paramvalue = cfi.Value01;
                        paramFound = true;
                    }

                }

                if (!paramFound)
                {
                    // In preview with a blank design-time default, control falls through to the
                    // ordinary default.
                    if (InPreviewMode && !string.IsNullOrWhiteSpace(param.DesigntimeDefaultValue))
                    {
                        paramvalue = param.DesigntimeDefaultValue;
                        paramFound = true;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(param.DefaultValue))
                        {
                            paramvalue = param.DefaultValue;
                            paramFound = true;
                        }
                    }
                }

                if (paramFound)
                {
                    // StringBuilder.Replace changes the builder in place and returns it, so the
                    // assignment keeps the same instance.
                    sbQuery = sbQuery.Replace(param.UniqueName, paramvalue);
                }
            }
        }

        /// <summary>
        /// Replaces each listed token with its SystemVariables value; tokens without an entry stay
        /// in the text. Each token starts with &lt;&lt; and ends with &gt;&gt; with no &gt;&gt;
        /// inside, so none contains another, and call order matters only when a replacement value
        /// itself contains a later token.
        /// </summary>
        private void InjectSystemParameters(ref StringBuilder sbQuery)
        {
            this.InjectSystemAndDateParameter(sbQuery, "<<SELF>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<SELF_FRIENDLY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<CUBE_ROLE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<CONNECTION_STRING_CUSTOM_DATA>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<FRAMEWORK_ROLES>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<USER_LANGUAGE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ACTOR_UNIQUE_NAME>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ORG_UNIQUE_NAME>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ORG_UNIQUE_NAMES>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<Today>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ORDER_BY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ORDER_TYPE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<COORDINATE_FILTER_X_UNIQUENAME>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<COORDINATE_FILTER_Y_UNIQUENAME>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<COORDINATE_FILTER_X_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<COORDINATE_FILTER_Y_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<COORDINATE_ORIGIN_VALUE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<COORDINATE_ORIGIN_FORMATTEDVALUE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<EXECUTING_ACTOR_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<EXECUTING_ACTOR_UNIQUENAME>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<EXECUTING_ACTOR_KEY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ACTOR_EXECUTING_ON_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ACTOR_EXECUTING_ON_UNIQUENAME>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<ACTOR_EXECUTING_ON_KEY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<TASK_TAGS>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<EMAIL_PARAM_1>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<EMAIL_PARAM_2>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<EMAIL_PARAM_3>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<STORES_BEING_FOLLOWED>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DEVICE_TYPE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<SCANNED_BARCODE>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_DIMHIER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_DIMHIER_PP>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SELECTED_MEMBER_DAY_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SELECTED_MEMBER_DAY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SELECTED_MEMBER_WEEKDAY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_LAST_SELECTED_MEMBER_DAY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_TODAY_DAY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_TODAY_WEEKDAY>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_CP_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_CP_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_CP_MEMBER_START>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_CP_MEMBER_END>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_CP_SET>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PP_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PP_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PP_MEMBER_START>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PP_MEMBER_END>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PP_SET>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTD_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTD_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTD_MEMBER_START>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTD_MEMBER_END>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTD_SET>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTDLY_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTDLY_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTDLY_MEMBER_START>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTDLY_MEMBER_END>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_YTDLY_SET>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTD_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTD_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTD_MEMBER_START>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTD_MEMBER_END>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTD_SET>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTDLY_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTDLY_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTDLY_MEMBER_START>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTDLY_MEMBER_END>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_PTDLY_SET>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_NEXT_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_NEXT_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_NEXT_LY_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_NEXT_LY_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_PREV_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_PREV_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_PREV_LY_MEMBER_CAPTION>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SHIFT_PREV_LY_MEMBER>>");

            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SQL_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SQL_MEMBER_ESCAPED>>");

            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SQL_SELECTED_MEMBER>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_SQL_SELECTED_MEMBER_ESCAPED>>");
            this.InjectSystemAndDateParameter(sbQuery, "<<DP_USED_DATE_LEVEL>>");
        }

        /// <summary>
        /// Registers the ten DP member texts of DPAfi as system variables so InjectSystemParameters
        /// can replace their tokens. With no picker item, those keys keep any earlier values.
        /// </summary>
        private void SetDatePickerMacros()
        {
            if (this.DPAfi != null)
            {
                this.AddSystemVariable("<<DP_CP_MEMBER>>", this.DPAfi.CP_Member_Dax);
                this.AddSystemVariable("<<DP_PP_MEMBER>>", this.DPAfi.PP_Member_Dax);
                this.AddSystemVariable("<<DP_YTD_MEMBER>>", this.DPAfi.YTD_Member_Dax);
                this.AddSystemVariable("<<DP_YTDLY_MEMBER>>", this.DPAfi.YTDLY_Member_Dax);
                this.AddSystemVariable("<<DP_PTD_MEMBER>>", this.DPAfi.PTD_Member_Dax);
                this.AddSystemVariable("<<DP_PTDLY_MEMBER>>", this.DPAfi.PTDLY_Member_Dax);
                this.AddSystemVariable("<<DP_SHIFT_NEXT_MEMBER>>", this.DPAfi.SHIFT_NEXT_Member_Dax);
                this.AddSystemVariable("<<DP_SHIFT_NEXT_LY_MEMBER>>", this.DPAfi.SHIFT_NEXT_LY_Member_Dax);
                this.AddSystemVariable("<<DP_SHIFT_PREV_MEMBER>>", this.DPAfi.SHIFT_PREV_Member_Dax);
                this.AddSystemVariable("<<DP_SHIFT_PREV_LY_MEMBER>>", this.DPAfi.SHIFT_PREV_LY_Member_Dax);
            }
        }

        /// <summary>
        /// Replaces the key with its SystemVariables value when present, else with defaultValue
        /// when one is given. All calls here omit defaultValue, so tokens with no system variable
        /// are left untouched.
        /// </summary>
        private StringBuilder InjectSystemAndDateParameter(StringBuilder sbSource, string key, string defaultValue = null)
        {
            if (this.SystemVariables.ContainsKey(key) || defaultValue != null)
            {
                sbSource = this.SystemVariables.ContainsKey(key) ? sbSource.Replace(key, this.SystemVariables[key]) : sbSource.Replace(key, defaultValue);
            }
            return sbSource;
        }

        /// <summary>
        /// Works in three passes. Named custom filter tokens are rewritten to FilterID tokens,
        /// applied items fill those tokens, and defaults fill whatever remains, so an applied value
        /// wins over a default. Example: for a filter named X with id F1,
        /// &lt;&lt;CUSTOM_FILTER_VALUE01: X&gt;&gt; becomes &lt;&lt;F1_VALUE01&gt;&gt; and then the
        /// applied Value01.
        /// </summary>
        private void InjectCustomFilterValues(ref StringBuilder sbSource)
        {
            if (this.CustomFilterDefaults != null)
            {
                foreach (CustomFilterDefault cfd in this.CustomFilterDefaults)
                {
                    sbSource = sbSource.Replace("<<CUSTOM_FILTER_VALUE01: " + cfd.FilterName + ">>", "<<" + cfd.FilterID + "_VALUE01>>");
                    sbSource = sbSource.Replace("<<CUSTOM_FILTER_VALUE02: " + cfd.FilterName + ">>", "<<" + cfd.FilterID + "_VALUE02>>");
                }
            }

            foreach (AppliedCustomFilterItem cfi in this.AppliedCustomFilterItems)
            {
                // A null applied value becomes an empty string, which still consumes the token so
                // the default pass cannot fill it.
                sbSource = sbSource.Replace("<<" + cfi.FilterID + "_VALUE01>>", cfi.Value01 ?? "");
                sbSource = sbSource.Replace("<<" + cfi.FilterID + "_VALUE02>>", cfi.Value02 ?? "");
            }
            if (this.CustomFilterDefaults != null)
            {
                foreach (CustomFilterDefault cfd in this.CustomFilterDefaults)
                {
                    // A null default leaves its token in the text.
                    if (cfd.DefaultValue1 != null)
                    {
                        sbSource = sbSource.Replace("<<" + cfd.FilterID + "_VALUE01>>", cfd.DefaultValue1);
                    }
                    if (cfd.DefaultValue2 != null)
                    {
                        sbSource = sbSource.Replace("<<" + cfd.FilterID + "_VALUE02>>", cfd.DefaultValue2);
                    }
                }
            }
        }

        #endregion


    }
}
