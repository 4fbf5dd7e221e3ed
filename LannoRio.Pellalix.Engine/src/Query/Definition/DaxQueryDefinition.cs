/*
 * Keeps the editable definition of a DAX query and turns every edit into change notifications. The
 * definition is a set of observable collections (members, variables, tables, measures, row and
 * column axes, rows, columns, values and filters) plus scalar options. Each collection is created
 * lazily by its getter, which subscribes to the collection's events; those handlers re-raise
 * PropertyChanged for the property and, for the query-shaping parts, also raise
 * QueryDefinitionChanged through RaiseQueryChanged. InitializeNewQuery prepares a new definition
 * with default axes and design-time date names read from system parameters. The remaining helpers
 * add or remove elements by structure area, derive periodic CALCULATE measures together with a
 * shared parameter per period type, convert between measure, value, variable and table shapes, and
 * map the hierarchies used on the axes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// Builds on CommonQueryDefinition and uses its Parameters, CustomFilterDefaults, ConnectionID,
    /// CacheCategory, GetParameter and RaisePropertyChanged members directly, so changes to those
    /// base members affect the notifications and lookups here.
    /// </summary>
    public class DaxQueryDefinition : CommonQueryDefinition
    {
        #region State
        /// <summary>
        /// A single static logger shared by every instance, created from the common logger factory
        /// under a fixed category name; VerifyModelName and GetDaxDefinitionValueFromQueryColumn
        /// write to it.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger("DaxQueryDefinition");

        /// <summary>
        /// Starts as true for a new instance; the property setter raises QueryDefinitionChanged
        /// when it flips.
        /// </summary>
        private bool useTodayForDesigntimeDate = true;
        /// <summary>
        /// Evaluated once per instance at construction, so a fresh definition holds the date and
        /// time exactly one day before it was built, not midnight of the previous day.
        /// </summary>
        private DateTime designtimeDate = DateTime.Now.AddDays(-1);
        /// <summary>
        /// The collection fields stay null until their property getter first runs; read them
        /// through the properties, because the getters are what create the collections and attach
        /// the change handlers.
        /// </summary>
        private ObservableCollectionEx<DaxDefinitionQueryMemberBase> queryMembers;
        private ObservableCollectionEx<DaxDefinitionQueryMemberBase> specialMembers;
        private ObservableCollectionEx<DaxDefinitionQueryVariable> variables;
        private ObservableCollectionEx<DaxDefinitionQueryTable> queryTables;
        private ObservableCollectionEx<DaxDefinitionQueryMeasure> queryMeasures;
        private ObservableCollectionEx<DaxDefinitionAxis> rowAxes;
        private ObservableCollectionEx<DaxDefinitionAxis> columnAxes;
        private ObservableCollectionEx<DaxDefinitionColumn> columns;
        private ObservableCollectionEx<DaxDefinitionColumn> rows;
        private ObservableCollectionEx<DaxDefinitionValue> values;
        private bool showTotalRow;
        private bool showTotalRowBottom;
        private bool showUnknown;
        /// <summary>
        /// Zero when not set, because int fields start at zero; MaxRowCount's description states
        /// what zero means.
        /// </summary>
        private int _maxRowCount ;
        private ObservableCollectionEx<DaxDefinitionFilter> filters;
        private ObservableCollectionEx<DaxDefinitionFilter> designTimeFilters;
        private bool consumeDatePicker;
        /// <summary>
        /// Starts as true, so a new definition includes the total row unless it is turned off.
        /// </summary>
        private bool includeTotalRow = true;
        /// <summary>
        /// Starts empty; the TotalRowUniqueName getter replaces an empty or null value with its
        /// default the first time it is read.
        /// </summary>
        private string totalRowUniqueName = string.Empty;
        private string designTimeDaxTableName;
        private string designTimeDaxColumnName;
        private string totalRowCaption;
        private bool moveTotalRowToBottom;
        private bool includeRowsWithoutCaption;
        private string orderBy = string.Empty;
        private string orderDirection = string.Empty;
        /// <summary>
        /// Starts as true, which matches the default stated in the HierarchicalSorting description.
        /// </summary>
        private bool hierarchicalSorting = true;
        /// <summary>
        /// Stays empty until it is set or until VerifyModelName adopts the model name of the first
        /// accepted element; CacheCategory derives its value from it.
        /// </summary>
        private string modelName = string.Empty;
        #endregion
        #region Events
        #region Event: QueryDefinitionChanged
        /// <summary>
        /// Raised by RaiseQueryChanged, with this instance as sender and empty arguments, after
        /// changes to query-shaping state. Changes to Variables, QueryTables, QueryMeasures,
        /// Columns, Rows, Values, the three obsolete flags and ModelName raise only
        /// PropertyChanged, not this event.
        /// </summary>
        public event EventHandler QueryDefinitionChanged;
        #endregion
        #endregion
        /// <summary>
        /// Call this on a newly created definition. It runs the base initialization, makes sure one
        /// default axis exists on each side, and reads the design-time date table and column names
        /// from the provider's system parameters.
        /// </summary>
        public void InitializeNewQuery(global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider provider)
        {
            // The base initialization runs first, so its state is in place before the axes and
            // names below are added.
            base.InitializeNewQuery();

            // Create default axes
            if (this.RowAxes.Count() == 0)
            {
                // IsDefault marks this axis as the one that ResolveTableNameForRowProps reads when
                // it fills table names for special measures.
                this.RowAxes.Add(new DaxDefinitionAxis { AxisType = ValidAxisType.Rows, Name = "Default", IsDefault = true });
            }
            if (this.ColumnAxes.Count() == 0)
            {
                this.ColumnAxes.Add(new DaxDefinitionAxis { AxisType = ValidAxisType.Columns, Name = "Default", IsDefault = true });
            }

            // Designtime Date Column Name
            ObservableCollectionEx<SysParam> collection = provider.GetSystemParameters(SysParam.SysParamType.All, "DaxDateTableColumnName");
            // The value is taken only when exactly one parameter comes back. A null result, no
            // match, or several matches leave DesignTimeDaxColumnName as it was.
            if (collection != null && collection.Count == 1)
            {
                this.DesignTimeDaxColumnName = collection[0].ParameterValue;
            }

            // Designtime Date Table Name
            collection = provider.GetSystemParameters(SysParam.SysParamType.All, "DaxDateTableName");
            // The same single-result rule applies here: the table name changes only when exactly
            // one DaxDateTableName parameter is returned.
            if (collection != null && collection.Count == 1)
            {
                this.DesignTimeDaxTableName = collection[0].ParameterValue;
            }
        }

        #region State

        #region Property: QueryMembers
        /// <summary>
        /// Created on first read. Any change to this collection is reported as a change of both
        /// QueryMembers and the derived AllMembers, and it also raises QueryDefinitionChanged.
        /// </summary>
        [XmlArray("QueryMembers")]
        public ObservableCollectionEx<DaxDefinitionQueryMemberBase> QueryMembers
        {
            get
            {
                if (this.queryMembers == null)
                {
                    this.queryMembers = new ObservableCollectionEx<DaxDefinitionQueryMemberBase>();
                    // The handlers are attached only here, at the moment the getter creates the
                    // collection.
                    this.queryMembers.PropertyChanged += new PropertyChangedEventHandler(this.QueryMembers_PropertyChanged);
                    this.queryMembers.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.QueryMembers_CollectionChanged);
                }
                return this.queryMembers;
            }
            set
            {
                // Compares references, so assigning the same instance again does nothing. A
                // different instance raises QueryMembers, AllMembers and QueryDefinitionChanged.
                if (this.queryMembers != value)
                {
                    this.queryMembers = value;
                    this.RaisePropertyChanged("QueryMembers");
                    this.RaisePropertyChanged("AllMembers");
                    this.RaiseQueryChanged();
                }
            }
        }
        /// <summary>
        /// Runs on adds, removes and replacements. AllMembers is rebuilt from this collection on
        /// every read, so it is announced as changed as well.
        /// </summary>
        private void QueryMembers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("QueryMembers");
            this.RaisePropertyChanged("AllMembers");
            this.RaiseQueryChanged();
        }

        /// <summary>
        /// Forwards the collection's own PropertyChanged notifications in the same way as
        /// structural changes.
        /// </summary>
        private void QueryMembers_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("QueryMembers");
            this.RaisePropertyChanged("AllMembers");
            this.RaiseQueryChanged();
        }
        #endregion

        #region Property: SpecialMembers
        /// <summary>
        /// Follows the same lazy-creation pattern as QueryMembers. These members come after the
        /// query members in AllMembers, and their measures may get a table name filled in there.
        /// </summary>
        [XmlArray("SpecialMembers")]
        public ObservableCollectionEx<DaxDefinitionQueryMemberBase> SpecialMembers
        {
            get
            {
                if (this.specialMembers == null)
                {
                    this.specialMembers = new ObservableCollectionEx<DaxDefinitionQueryMemberBase>();
                    this.specialMembers.PropertyChanged += new PropertyChangedEventHandler(this.SpecialMembers_PropertyChanged);
                    this.specialMembers.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.SpecialMembers_CollectionChanged);
                }
                return this.specialMembers;
            }
            set
            {
                // Compares references, so a different instance raises SpecialMembers, AllMembers
                // and QueryDefinitionChanged, and the same instance raises nothing.
                if (this.specialMembers != value)
                {
                    this.specialMembers = value;
                    this.RaisePropertyChanged("SpecialMembers");
                    this.RaisePropertyChanged("AllMembers");
                    this.RaiseQueryChanged();
                }
            }
        }
        /// <summary>
        /// Any structural change in the special members also changes AllMembers, so both names are
        /// raised along with the query change.
        /// </summary>
        private void SpecialMembers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("SpecialMembers");
            this.RaisePropertyChanged("AllMembers");
            this.RaiseQueryChanged();
        }

        private void SpecialMembers_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("SpecialMembers");
            this.RaisePropertyChanged("AllMembers");
            this.RaiseQueryChanged();
        }
        #endregion

        #region Property:  AllMembers
        /// <summary>
        /// Not serialized. Each read builds a new collection, so adding to or removing from the
        /// result does not change this definition; only the member objects inside it are shared.
        /// </summary>
        [XmlIgnore()]
        public ObservableCollectionEx<DaxDefinitionQueryMemberBase> AllMembers
        {
            get
            {
                // Order is fixed: every QueryMembers entry first, in its own order, then every
                // SpecialMembers entry.
                var ret = new ObservableCollectionEx<DaxDefinitionQueryMemberBase>();
                foreach (var m in this.QueryMembers)
                {
                    ret.Add(m);
                }
                if (this.SpecialMembers.Count > 0)
                {
                    // The table name is resolved only when special members exist, so nothing is
                    // looked up for a definition that has none.
                    var tableName = this.ResolveTableNameForRowProps();
                    foreach (var m in this.SpecialMembers)
                    {
                        // Reading AllMembers writes into the shared measure objects. A special
                        // measure with a null or empty TableName gets the default row axis table,
                        // for example "Date", and keeps it after this read.
                        if (m is DaxDefinitionQueryMeasure && string.IsNullOrEmpty(((DaxDefinitionQueryMeasure)m).TableName))
                        {
                            ((DaxDefinitionQueryMeasure)m).TableName = tableName;
                        }
                        ret.Add(m);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the TableName of the first element on the first row axis flagged IsDefault. If
        /// no such axis exists, or its element list is empty or starts with null, it returns an
        /// empty string. Example: a default row axis whose first element lies in table Date gives
        /// "Date".
        /// </summary>
        private string ResolveTableNameForRowProps()
        {
            var table = string.Empty;

            var rowAxis = this.RowAxes.Where(p => p.IsDefault == true).FirstOrDefault();
            if (rowAxis != null && rowAxis.Elements.Count > 0 && rowAxis.Elements[0] != null)
            {
                table = rowAxis.Elements[0].TableName;
            }
            return table;
        }

        #endregion

        #region Property: Variables
        /// <summary>
        /// Changes to Variables raise only the Variables PropertyChanged, not
        /// QueryDefinitionChanged. IsElementInUseInQuery searches the variables' Content.
        /// </summary>
        [XmlArray("Variables")]
        public ObservableCollectionEx<DaxDefinitionQueryVariable> Variables
        {
            get
            {
                if (this.variables == null)
                {
                    this.variables = new ObservableCollectionEx<DaxDefinitionQueryVariable>();
                    this.variables.PropertyChanged += new PropertyChangedEventHandler(this.Variables_PropertyChanged);
                    this.variables.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Variables_CollectionChanged);
                }
                return this.variables;
            }
            set
            {
                // Compares references, so only a different instance is stored and announced.
                if (this.variables != value)
                {
                    this.variables = value;
                    this.RaisePropertyChanged("Variables");
                }
            }
        }
        private void Variables_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Variables");
        }

        private void Variables_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("Variables");
        }
        #endregion

        #region Property: QueryTables
        /// <summary>
        /// Changes to QueryTables raise only PropertyChanged. RemoveFromTables matches tables by
        /// TableName, ignoring case.
        /// </summary>
        [XmlArray("QueryTables")]
        public ObservableCollectionEx<DaxDefinitionQueryTable> QueryTables
        {
            get
            {
                if (this.queryTables == null)
                {
                    this.queryTables = new ObservableCollectionEx<DaxDefinitionQueryTable>();
                    this.queryTables.PropertyChanged += new PropertyChangedEventHandler(this.QueryTables_PropertyChanged);
                    this.queryTables.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.QueryTables_CollectionChanged);
                }
                return this.queryTables;
            }
            set
            {
                if (this.queryTables != value)
                {
                    this.queryTables = value;
                    this.RaisePropertyChanged("QueryTables");
                }
            }
        }
        private void QueryTables_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("QueryTables");
        }

        private void QueryTables_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("QueryTables");
        }
        #endregion

        #region Property: QueryMeasures
        /// <summary>
        /// AddPeriodicQueryMeasure and AddNewElement with the Measures area append here. Changes
        /// raise only the QueryMeasures PropertyChanged.
        /// </summary>
        [XmlArray("QueryMeasures")]
        public ObservableCollectionEx<DaxDefinitionQueryMeasure> QueryMeasures
        {
            get
            {
                if (this.queryMeasures == null)
                {
                    this.queryMeasures = new ObservableCollectionEx<DaxDefinitionQueryMeasure>();
                    this.queryMeasures.PropertyChanged += new PropertyChangedEventHandler(this.QueryMeasures_PropertyChanged);
                    this.queryMeasures.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.QueryMeasures_CollectionChanged);
                }
                return this.queryMeasures;
            }
            set
            {
                if (this.queryMeasures != value)
                {
                    this.queryMeasures = value;
                    this.RaisePropertyChanged("QueryMeasures");
                }
            }
        }
        private void QueryMeasures_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("QueryMeasures");
        }

        private void QueryMeasures_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("QueryMeasures");
        }
        #endregion

        #region Property: RowAxes
        /// <summary>
        /// Changes to the axis list raise both RowAxes and QueryDefinitionChanged.
        /// GetUniqueHierarchies walks these axes before the column axes, and
        /// ResolveTableNameForRowProps reads the axis flagged IsDefault.
        /// </summary>
        [XmlArray("RowAxes")]
        public ObservableCollectionEx<DaxDefinitionAxis> RowAxes
        {
            get
            {
                if (this.rowAxes == null)
                {
                    this.rowAxes = new ObservableCollectionEx<DaxDefinitionAxis>();
                    this.rowAxes.PropertyChanged += new PropertyChangedEventHandler(this.RowAxes_PropertyChanged);
                    this.rowAxes.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.RowAxes_CollectionChanged);
                }
                return this.rowAxes;
            }
            set
            {
                if (this.rowAxes != value)
                {
                    this.rowAxes = value;
                    this.RaisePropertyChanged("RowAxes");
                    this.RaiseQueryChanged();
                }
            }
        }
        /// <summary>
        /// Forwards the collection's own PropertyChanged as a query change too, matching the
        /// structural handler below.
        /// </summary>
        private void RowAxes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("RowAxes");
            this.RaiseQueryChanged();
        }

        private void RowAxes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("RowAxes");
            this.RaiseQueryChanged();
        }
        #endregion

        #region Property: ColumnAxes
        /// <summary>
        /// Mirrors RowAxes for the column side. Changes raise ColumnAxes and
        /// QueryDefinitionChanged, and GetUniqueHierarchies reads these axes after the row axes.
        /// </summary>
        [XmlArray("ColumnAxes")]
        public ObservableCollectionEx<DaxDefinitionAxis> ColumnAxes
        {
            get
            {
                if (this.columnAxes == null)
                {
                    this.columnAxes = new ObservableCollectionEx<DaxDefinitionAxis>();
                    this.columnAxes.PropertyChanged += new PropertyChangedEventHandler(this.ColumnAxes_PropertyChanged);
                    this.columnAxes.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ColumnAxes_CollectionChanged);
                }
                return this.columnAxes;
            }
            set
            {
                if (this.columnAxes != value)
                {
                    this.columnAxes = value;
                    this.RaisePropertyChanged("ColumnAxes");
                    this.RaiseQueryChanged();
                }
            }
        }
        private void ColumnAxes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("ColumnAxes");
            this.RaiseQueryChanged();
        }

        private void ColumnAxes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("ColumnAxes");
            this.RaiseQueryChanged();
        }
        #endregion

        #region Property: Columns
        /// <summary>
        /// Holds the same element type as Rows, so the structure area passed to AddNewElement or
        /// RemoveElement is what decides the target collection. Changes raise only PropertyChanged.
        /// </summary>
        [XmlArray("Columns")]
        public ObservableCollectionEx<DaxDefinitionColumn> Columns
        {
            get
            {
                if (this.columns == null)
                {
                    this.columns = new ObservableCollectionEx<DaxDefinitionColumn>();
                    this.columns.PropertyChanged += new PropertyChangedEventHandler(this.Columns_PropertyChanged);
                    this.columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Columns_CollectionChanged);
                }
                return this.columns;
            }
            set
            {
                if (this.columns != value)
                {
                    this.columns = value;
                    this.RaisePropertyChanged("Columns");
                }
            }
        }
        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Columns");
        }

        private void Columns_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("Columns");
        }
        #endregion

        #region Property: Rows
        /// <summary>
        /// Rows and Columns are kept separately even though their element type is the same;
        /// RemoveFromRows matches entries by ColumnName, ignoring case.
        /// </summary>
        [XmlArray("Rows")]
        public ObservableCollectionEx<DaxDefinitionColumn> Rows
        {
            get
            {
                if (this.rows == null)
                {
                    this.rows = new ObservableCollectionEx<DaxDefinitionColumn>();
                    this.rows.PropertyChanged += new PropertyChangedEventHandler(this.Rows_PropertyChanged);
                    this.rows.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Rows_CollectionChanged);
                }
                return this.rows;
            }
            set
            {
                if (this.rows != value)
                {
                    this.rows = value;
                    this.RaisePropertyChanged("Rows");
                }
            }
        }
        private void Rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Rows");
        }

        private void Rows_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("Rows");
        }
        #endregion

        #region Property: Values
        /// <summary>
        /// Values are searched by UniqueName in GetDaxDefinitionValueFromQueryColumn and by exact
        /// ColumnName in IsElementInUseInQuery. Changes raise only PropertyChanged.
        /// </summary>
        [XmlArray("Values")]
        public ObservableCollectionEx<DaxDefinitionValue> Values
        {
            get
            {
                if (this.values == null)
                {
                    this.values = new ObservableCollectionEx<DaxDefinitionValue>();
                    this.values.PropertyChanged += new PropertyChangedEventHandler(this.Values_PropertyChanged);
                    this.values.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Values_CollectionChanged);
                }
                return this.values;
            }
            set
            {
                if (this.values != value)
                {
                    this.values = value;
                    this.RaisePropertyChanged("Values");
                }
            }
        }
        private void Values_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Values");
        }

        private void Values_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("Values");
        }
        #endregion

        #region Property: ShowTotalRow
        /// <summary>
        /// Raises only PropertyChanged when the value changes; it does not raise
        /// QueryDefinitionChanged.
        /// </summary>
        [Obsolete]
        public bool ShowTotalRow
        {
            get { return this.showTotalRow; }
            set
            {
                if (this.showTotalRow != value)
                {
                    this.showTotalRow = value;
                    this.RaisePropertyChanged("ShowTotalRow");
                }
            }
        }
        #endregion

        #region Property: ShowTotalRowBottom
        [Obsolete]
        public bool ShowTotalRowBottom
        {
            get { return this.showTotalRowBottom; }
            set
            {
                if (this.showTotalRowBottom != value)
                {
                    this.showTotalRowBottom = value;
                    this.RaisePropertyChanged("ShowTotalRowBottom");
                }
            }
        }
        #endregion

        #region Property: ShowUnknown
        [Obsolete]
        public bool ShowUnknown
        {
            get { return this.showUnknown; }
            set
            {
                if (this.showUnknown != value)
                {
                    this.showUnknown = value;
                    this.RaisePropertyChanged("ShowUnknown");
                }
            }
        }
        #endregion

        #region Property: MaxRowCount
		/// <summary>
		/// Unlike the obsolete flags above, a change here raises QueryDefinitionChanged as well as
		/// PropertyChanged.
		/// </summary>
		[XmlElement(ElementName = "MaxRowCount")]
        [System.ComponentModel.Category("Result Limitiations")]
		[System.ComponentModel.Description("Integer used to limit the number of rows returned by the query. If set to 0 (default), no limitations are enforced.")]
		public int MaxRowCount
        {
            get { return this._maxRowCount; }
            set
            {
                if (this._maxRowCount != value)
                {
                    this._maxRowCount = value;
                    this.RaisePropertyChanged("MaxRowCount");
                    this.RaiseQueryChanged();
                }
            }
        }
       #endregion

        #region Property: Filters
        /// <summary>
        /// Changes raise Filters and QueryDefinitionChanged. RemoveFromFilters matches entries by
        /// DaxName, ignoring case.
        /// </summary>
        [XmlArray("Filters")]
        public ObservableCollectionEx<DaxDefinitionFilter> Filters
        {
            get
            {
                if (this.filters == null)
                {
                    this.filters = new ObservableCollectionEx<DaxDefinitionFilter>();
                    this.filters.PropertyChanged += new PropertyChangedEventHandler(this.Filters_PropertyChanged);
                    this.filters.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Filters_CollectionChanged);
                }
                return this.filters;
            }
            set
            {
                if (this.filters != value)
                {
                    this.filters = value;
                    this.RaisePropertyChanged("Filters");
                    this.RaiseQueryChanged();
                }
            }
        }
        private void Filters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Filters");
            this.RaiseQueryChanged();
        }

        private void Filters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("Filters");
            this.RaiseQueryChanged();
        }
        #endregion

        #region Property: DesignTimeFilters
        /// <summary>
        /// Kept apart from Filters but notified the same way: every change raises its
        /// PropertyChanged and QueryDefinitionChanged.
        /// </summary>
        [XmlArray("DesignTimeFilters")]
        public ObservableCollectionEx<DaxDefinitionFilter> DesignTimeFilters
        {
            get
            {
                if (this.designTimeFilters == null)
                {
                    this.designTimeFilters = new ObservableCollectionEx<DaxDefinitionFilter>();
                    this.designTimeFilters.PropertyChanged += new PropertyChangedEventHandler(this.DesignTimeFilters_PropertyChanged);
                    this.designTimeFilters.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.DesignTimeFilters_CollectionChanged);
                }
                return this.designTimeFilters;
            }
            set
            {
                if (this.designTimeFilters != value)
                {
                    this.designTimeFilters = value;
                    this.RaisePropertyChanged("DesignTimeFilters");
                    this.RaiseQueryChanged();
                }

            }
        }
        private void DesignTimeFilters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("DesignTimeFilters");
            this.RaiseQueryChanged();
        }

        private void DesignTimeFilters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("DesignTimeFilters");
            this.RaiseQueryChanged();
        }
        #endregion

        #region Property: CacheCategory
        /// <summary>
        /// Uses the first value available from three sources. A non-empty base value is returned
        /// first; without one, a missing connection or model gives a fixed placeholder; otherwise
        /// the category is the connection ID and model name joined by an underscore. Example:
        /// ConnectionID "C1" and ModelName "Sales" give "C1_Sales".
        /// </summary>
        [XmlAttribute("CacheCategory")]
        public override string CacheCategory
        {
            get
            {
                // Return the category as set in the file.
                if (!string.IsNullOrEmpty(base.CacheCategory))
                {
                    return base.CacheCategory;
                }
                // Return 'unknown' if we don't know the connection or model
                if (string.IsNullOrWhiteSpace(this.ConnectionID) || string.IsNullOrWhiteSpace(this.ModelName))
                {
                    // Returned when either ConnectionID or ModelName is null, empty or whitespace.
                    return "<Unknown>";
                }
                // Build a category with connectionid and model name
                return this.ConnectionID + "_" + this.ModelName;
            }
            set
            {
                // Storing a non-empty value here makes the getter return it ahead of the derived
                // category; storing null or empty makes the getter derive the value again.
                base.CacheCategory = value;
            }
        }

        #endregion

        #region Property: ConsumeDatePicker
        /// <summary>
        /// A change raises both ConsumeDatePicker and QueryDefinitionChanged.
        /// </summary>
        public bool ConsumeDatePicker
        {
            get { return this.consumeDatePicker; }
            set
            {
                if (this.consumeDatePicker != value)
                {
                    this.consumeDatePicker = value;
                    this.RaisePropertyChanged("ConsumeDatePicker");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: UseTodayForDesigntimeDate
        /// <summary>
        /// A change raises QueryDefinitionChanged as well, like the other design-time date
        /// settings.
        /// </summary>
        public bool UseTodayForDesigntimeDate
        {
            get { return this.useTodayForDesigntimeDate; }
            set
            {
                if (this.useTodayForDesigntimeDate != value)
                {
                    this.useTodayForDesigntimeDate = value;
                    this.RaisePropertyChanged("UseTodayForDesigntimeDate");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: DesigntimeDate
        /// <summary>
        /// Starts one day before construction time, as set on the field; a change raises
        /// QueryDefinitionChanged.
        /// </summary>
        public DateTime DesigntimeDate
        {
            get { return this.designtimeDate; }
            set
            {
                if (this.designtimeDate != value)
                {
                    this.designtimeDate = value;
                    this.RaisePropertyChanged("DesigntimeDate");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: DesignTimeDaxTableName
        /// <summary>
        /// InitializeNewQuery fills this from the DaxDateTableName system parameter when exactly
        /// one such parameter exists.
        /// </summary>
        public string DesignTimeDaxTableName
        {
            get { return this.designTimeDaxTableName; }
            set
            {
                if (this.designTimeDaxTableName != value)
                {
                    this.designTimeDaxTableName = value;
                    this.RaisePropertyChanged("DesignTimeDaxTableName");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: DesignTimeDaxColumnName
        /// <summary>
        /// InitializeNewQuery fills this from the DaxDateTableColumnName system parameter under the
        /// same single-result rule.
        /// </summary>
        public string DesignTimeDaxColumnName
        {
            get { return this.designTimeDaxColumnName; }
            set
            {
                if (this.designTimeDaxColumnName != value)
                {
                    this.designTimeDaxColumnName = value;
                    this.RaisePropertyChanged("DesignTimeDaxColumnName");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion
        #region Property: IncludeTotalRow
        /// <summary>
        /// Starts as true; a change raises QueryDefinitionChanged.
        /// </summary>
        public bool IncludeTotalRow
        {
            get { return this.includeTotalRow; }
            set
            {
                if (this.includeTotalRow != value)
                {
                    this.includeTotalRow = value;
                    this.RaisePropertyChanged("IncludeTotalRow");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: TotalRowUniqueName
        /// <summary>
        /// The getter never returns an empty value. A null or empty field is replaced by
        /// "[ALL_MEMBER]" and stored, with no change notification for that replacement.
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
                // Compares with the stored field. After the default has been filled in, setting
                // "[ALL_MEMBER]" again raises nothing, while setting empty raises a change and the
                // next read brings back the default.
                if (this.totalRowUniqueName != value)
                {
                    this.totalRowUniqueName = value;
                    this.RaisePropertyChanged("TotalRowUniqueName");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: TotalRowCaption
        /// <summary>
        /// May stay null; a change raises QueryDefinitionChanged.
        /// </summary>
        public string TotalRowCaption
        {
            get { return this.totalRowCaption; }
            set
            {
                if (this.totalRowCaption != value)
                {
                    this.totalRowCaption = value;
                    this.RaisePropertyChanged("TotalRowCaption");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: MoveTotalRowToBottom
        /// <summary>
        /// A change raises both MoveTotalRowToBottom and QueryDefinitionChanged.
        /// </summary>
        public bool MoveTotalRowToBottom
        {
            get { return this.moveTotalRowToBottom; }
            set
            {
                if (this.moveTotalRowToBottom != value)
                {
                    this.moveTotalRowToBottom = value;
                    this.RaisePropertyChanged("MoveTotalRowToBottom");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: IncludeRowsWithoutCaption
        /// <summary>
        /// A change raises both IncludeRowsWithoutCaption and QueryDefinitionChanged.
        /// </summary>
        public bool IncludeRowsWithoutCaption
        {
            get { return this.includeRowsWithoutCaption; }
            set
            {
                if (this.includeRowsWithoutCaption != value)
                {
                    this.includeRowsWithoutCaption = value;
                    this.RaisePropertyChanged("IncludeRowsWithoutCaption");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: OrderBy
        /// <summary>
        /// A free-form string that starts empty. The comparison is ordinal, so a change in letter
        /// case alone counts as a change and raises QueryDefinitionChanged.
        /// </summary>
        public string OrderBy
        {
            get { return this.orderBy; }
            set
            {
                if (this.orderBy != value)
                {
                    this.orderBy = value;
                    this.RaisePropertyChanged("OrderBy");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: OrderDirection
        /// <summary>
        /// A free-form string that starts empty; like OrderBy, any ordinal difference raises
        /// QueryDefinitionChanged.
        /// </summary>
        public string OrderDirection
        {
            get { return this.orderDirection; }
            set
            {
                if (this.orderDirection != value)
                {
                    this.orderDirection = value;
                    this.RaisePropertyChanged("OrderDirection");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: HierarchicalSorting
        /// <summary>
        /// A change raises QueryDefinitionChanged as well as PropertyChanged.
        /// </summary>
        [Category("Hierarchy and ordering")]

        [Description("Boolean flag to determine whether to sort this query hierarchically or not. Default is True")]

        public bool HierarchicalSorting
        {
            get { return this.hierarchicalSorting; }
            set
            {
                if (this.hierarchicalSorting != value)
                {
                    this.hierarchicalSorting = value;
                    this.RaisePropertyChanged("HierarchicalSorting");
                    this.RaiseQueryChanged();
                }
            }
        }
        #endregion

        #region Property: ModelName
        /// <summary>
        /// Also raises CacheCategory, because that property derives from the model name when no
        /// explicit category is stored. It does not raise QueryDefinitionChanged.
        /// </summary>
        public string ModelName
        {
            get { return this.modelName; }
            set
            {
                if (this.modelName != value)
                {
                    this.modelName = value;
                    this.RaisePropertyChanged("ModelName");
                    this.RaisePropertyChanged("CacheCategory");
                }
            }
        }
        #endregion


        #endregion

        #region Helpers: RaiseQueryChanged
        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise it notifies subscribers
        /// synchronously on the calling thread.
        /// </summary>
        private void RaiseQueryChanged()
        {
            if (QueryDefinitionChanged != null)
            {
                QueryDefinitionChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Helpers: VerifyModelName
        /// <summary>
        /// Decides whether a dropped element may join this query based on its model. Null gives
        /// false. Non-null objects of other types give true without any check. DAX elements need a
        /// non-blank model name and caption, and a model name that matches this query's, ignoring
        /// case. When the query has no model yet, it adopts the element's.
        /// </summary>
        public bool VerifyModelName(object element)
        {
            if (element == null)
            {
                return false;
            }

            // Objects that are neither DaxDefinitionBaseElement nor DaxDefinitionLevel are
            // accepted unchecked and never set ModelName.
            if (!(element is DaxDefinitionBaseElement || element is DaxDefinitionLevel))
            {
                return true;
            }

            string tempcubeName = null;
            string tempCaption = null;

            // The level check runs after the base-element check, so if an object were both, the
            // level's values would be the ones compared.
            if (element is DaxDefinitionBaseElement)
            {
                tempcubeName = (element as DaxDefinitionBaseElement).ModelName;
                tempCaption = (element as DaxDefinitionBaseElement).Caption;
            }

            if (element is DaxDefinitionLevel)
            {
                tempcubeName = (element as DaxDefinitionLevel).ModelName;
                tempCaption = (element as DaxDefinitionLevel).Caption;
            }

            // A blank model name or a blank caption rejects the element without logging anything.
            if (string.IsNullOrWhiteSpace(tempcubeName) || string.IsNullOrWhiteSpace(tempCaption))
            {
                return false;
            }


            // The comparison lowercases both names. Query "Sales" with element "SALES" is
            // accepted; query "Sales" with element "Finance" logs two errors and returns false.
            if (!string.IsNullOrEmpty(this.ModelName) && !string.IsNullOrEmpty(tempcubeName) && tempcubeName.ToLower() != this.ModelName.ToLower())
            {
                log.LogError("ModelName differs on the query and the dropped member. Cannot add member: " + tempCaption);
                var message = "CubeName (" + ModelName + ") differs on the query and the dropped member (" + tempcubeName + "). Cannot add member: " + tempCaption;
                log.LogError(message);
                return false;
            }

            // The first accepted element sets the query's model through the ModelName setter,
            // which also raises CacheCategory; later elements must then match that model.
            if (string.IsNullOrEmpty(this.ModelName))
            {
                this.ModelName = tempcubeName;
            }
            return true;
        }
        #endregion

        #region Helpers: AddNewElement
        /// <summary>
        /// Puts an element into the collection chosen by area. An element of the wrong type for
        /// that area, or an area not handled by the switch, is ignored silently. Nothing here
        /// checks for duplicates, so adding the same element twice stores it twice.
        /// </summary>
        public void AddNewElement(object element, DaxQueryStructureArea area)
        {
            switch (area)
            {
                // Parameters and CustomFilterDefaults live in the base class; adding to them goes
                // through the base class's own handling.
                case DaxQueryStructureArea.Parameters:
                    Parameter p = element as Parameter;
                    if (p != null)
                    {
                        this.Parameters.Add(p);
                    }
                    break;
                case DaxQueryStructureArea.CustomFilters:
                    CustomFilterDefault c = element as CustomFilterDefault;
                    if (c != null)
                    {
                        this.CustomFilterDefaults.Add(c);
                    }
                    break;
                case DaxQueryStructureArea.Filters:
                    DaxDefinitionFilter f = element as DaxDefinitionFilter;
                    if (f != null)
                    {
                        this.Filters.Add(f);
                    }
                    break;
                case DaxQueryStructureArea.Variables:
                    DaxDefinitionQueryVariable v = element as DaxDefinitionQueryVariable;
                    if (v != null)
                    {
                        this.Variables.Add(v);
                    }
                    break;
                case DaxQueryStructureArea.Measures:
                    DaxDefinitionQueryMeasure m = element as DaxDefinitionQueryMeasure;
                    if (m != null)
                    {
                        this.QueryMeasures.Add(m);
                    }
                    break;
                case DaxQueryStructureArea.Tables:
                    DaxDefinitionQueryTable t = element as DaxDefinitionQueryTable;
                    if (t != null)
                    {
                        this.QueryTables.Add(t);
                    }
                    break;
                // Columns and Rows take the same element type, so only the area decides which
                // collection gets the element.
                case DaxQueryStructureArea.Columns:
                    DaxDefinitionColumn col = element as DaxDefinitionColumn;
                    if (col != null)
                    {
                        this.Columns.Add(col);
                    }
                    break;
                case DaxQueryStructureArea.Rows:
                    DaxDefinitionColumn row = element as DaxDefinitionColumn;
                    if (row != null)
                    {
                        this.Rows.Add(row);
                    }
                    break;
                case DaxQueryStructureArea.Values:
                    DaxDefinitionValue val = element as DaxDefinitionValue;
                    if (val != null)
                    {
                        this.Values.Add(val);
                    }
                    break;
            }
        }
        #endregion

        #region Helpers: AddPeriod
        /// <summary>
        /// Creates a CALCULATE measure for a period type from an existing query measure, registers
        /// the shared parameter for that type, and appends the measure to QueryMeasures. Example:
        /// ColumnName "Sales" with YearToDate gives column "Sales YTD" and content "CALCULATE
        /// (&lt;DaxName&gt;, __DP_YTD)".
        /// </summary>
        public DaxDefinitionQueryMeasure AddPeriodicQueryMeasure(DaxDefinitionQueryMeasure fromMember, PeriodicMemberType type)
        {
            var measureTypeDescription = this.GetPeriodicMemberTypeConstant(type);
            var member = new DaxDefinitionQueryMeasure();
            member.TableName = fromMember.TableName;
            // Square brackets are handled by EnsureNoSquareBrackets before the space and period
            // code are appended, so the new column name is the plain name plus the code.
            member.ColumnName = DaxHelperFunctions.EnsureNoSquareBrackets(fromMember.ColumnName) + " " + measureTypeDescription;
            // The filter argument is the identifier __DP_ followed by the same code that ends the
            // column name, for example __DP_PP for PreviousPeriod.
            member.Content = $"CALCULATE ({fromMember.DaxName}, __DP_{measureTypeDescription})";
            // Carries over the source's OriginMeasureName, so a chain of derived measures keeps
            // pointing at the same origin.
            member.OriginMeasureName = fromMember.OriginMeasureName;
            this.InternalAddPeriodicMeasure(member, type);
            return member;
        }

        /// <summary>
        /// Same construction as the overload above, but the source is a value. Its origin is
        /// reached through OriginQueryMeasure, which DaxDefinitionValueFromQueryMeasure sets.
        /// </summary>
        public DaxDefinitionQueryMeasure AddPeriodicQueryMeasure(DaxDefinitionValue fromValue, PeriodicMemberType type)
        {
            var measureTypeDescription = this.GetPeriodicMemberTypeConstant(type);
            var member = new DaxDefinitionQueryMeasure();
            member.TableName = fromValue.TableName;
            member.ColumnName = DaxHelperFunctions.EnsureNoSquareBrackets(fromValue.ColumnName) + " " + measureTypeDescription;
            member.Content = $"CALCULATE ({fromValue.DaxName}, __DP_{measureTypeDescription})";
            // Null when the value has no OriginQueryMeasure, for example a value made by
            // DaxDefinitionValueFromMeasure, which leaves it unset.
            member.OriginMeasureName = fromValue.OriginQueryMeasure?.OriginMeasureName;
            this.InternalAddPeriodicMeasure(member, type);
            return member;
        }

        /// <summary>
        /// Same construction, starting from a model measure. The measure's Name supplies both the
        /// base of the new column name and the OriginMeasureName.
        /// </summary>
        public DaxDefinitionQueryMeasure AddPeriodicQueryMeasure(DaxDefinitionMeasure fromMeasure, PeriodicMemberType type)
        {
            var measureTypeDescription = this.GetPeriodicMemberTypeConstant(type);
            var member = new DaxDefinitionQueryMeasure();
            member.TableName = fromMeasure.TableName;
            member.ColumnName = DaxHelperFunctions.EnsureNoSquareBrackets(fromMeasure.Name) + " " + measureTypeDescription;
            member.Content = $"CALCULATE ({fromMeasure.DaxName}, __DP_{measureTypeDescription})";
            member.OriginMeasureName = fromMeasure.Name;
            this.InternalAddPeriodicMeasure(member, type);
            return member;
        }


        #endregion

        #region Helpers: DaxDefinitionQueryTableFromTable
        /// <summary>
        /// Copies only Description; every other property of the new query table keeps its own
        /// default.
        /// </summary>
        public static DaxDefinitionQueryTable DaxDefinitionQueryTableFromTable(DaxDefinitionTable daxDefinitionTable)
        {
            DaxDefinitionQueryTable member = new DaxDefinitionQueryTable()
            {
                Description = daxDefinitionTable.Description
            };
            return member;
        }
        #endregion

        #region Helpers: DaxDefinitionQueryValueFromQueryMeasure
        /// <summary>
        /// Wraps a query measure as a value. Caption reuses ColumnName, TableCaption is empty, and
        /// the value links back through OriginQueryMeasure with Origin set to QueryMeasure, which
        /// the value overload of AddPeriodicQueryMeasure relies on.
        /// </summary>
        public static DaxDefinitionValue DaxDefinitionValueFromQueryMeasure(DaxDefinitionQueryMeasure daxDefinitionQueryMeasure)
        {
            DaxDefinitionValue value = new DaxDefinitionValue()
            {
                Caption = daxDefinitionQueryMeasure.ColumnName,
                ColumnName = daxDefinitionQueryMeasure.ColumnName,
                DataTypeName = daxDefinitionQueryMeasure.DataTypeName,
                DaxName = daxDefinitionQueryMeasure.DaxName,
                Description = daxDefinitionQueryMeasure.Description,
                FormatString = daxDefinitionQueryMeasure.FormatString,
                TableName = daxDefinitionQueryMeasure.TableName,
                IgnoreNonBlankCheck = daxDefinitionQueryMeasure.IgnoreNonBlankCheck,
                TableCaption = string.Empty,
                OriginQueryMeasure = daxDefinitionQueryMeasure,
                Origin = OriginType.QueryMeasure,
                ColumnType = daxDefinitionQueryMeasure.ColumnType,
                DocTypeId = daxDefinitionQueryMeasure.DocTypeId
            };
            return value;
        }
        #endregion
        #region Helpers: DaxDefinitionQueryValueFromMeasure
        /// <summary>
        /// Wraps a model measure as a value with Origin set to Measure. The measure's Name becomes
        /// ColumnName, and OriginQueryMeasure is left unset.
        /// </summary>
        public static DaxDefinitionValue DaxDefinitionValueFromMeasure(DaxDefinitionMeasure measure)
        {
            DaxDefinitionValue value = new DaxDefinitionValue()
            {
                Caption = measure.Caption,
                ColumnName = measure.Name,
                DataTypeName = measure.DataTypeName,
                DaxName = measure.DaxName,
                Description = measure.Description,
                FormatString = measure.FormatString,
                TableName = measure.TableName,
                TableCaption = measure.TableCaption,
                Origin = OriginType.Measure,
            };
            return value;
        }
        #endregion
        #region Helpers: DaxDefinitionVariableFromMeasure
        /// <summary>
        /// Copies name, data type and description only, so the new variable gets no Content from
        /// the measure.
        /// </summary>
        public static DaxDefinitionQueryVariable DaxDefinitionVariableFromMeasure(DaxDefinitionMeasure daxDefinitionMeasure)
        {
            DaxDefinitionQueryVariable v = new DaxDefinitionQueryVariable()
            {
                VariableName = daxDefinitionMeasure.Name,
                DataTypeName = daxDefinitionMeasure.DataTypeName,
                Description = daxDefinitionMeasure.Description
            };
            return v;
        }
        #endregion 
        #region Helpers: DaxDefinitionVariableFromColumn
        /// <summary>
        /// Unlike the measure version, this sets the variable's Content to the column's DaxName.
        /// </summary>
        public static DaxDefinitionQueryVariable DaxDefinitionVariableFromColumn(DaxDefinitionColumn daxDefinitionColumn)
        {
            DaxDefinitionQueryVariable v = new DaxDefinitionQueryVariable()
            {
                VariableName = daxDefinitionColumn.Name,
                DataTypeName = daxDefinitionColumn.DataTypeName,
                Content = daxDefinitionColumn.DaxName,
                Description = daxDefinitionColumn.Description
            };
            return v;
        }
        #endregion 
        #region Helpers: DaxDefinitionQueryMeasureFromMeasure
        /// <summary>
        /// Copies table, name, data type, description and format; DaxName, Content and
        /// OriginMeasureName are not set here.
        /// </summary>
        public static DaxDefinitionQueryMeasure DaxDefinitionQueryMeasureFromMeasure(DaxDefinitionMeasure daxDefinitionMeasure)
        {
            DaxDefinitionQueryMeasure q = new DaxDefinitionQueryMeasure()
            {
                TableName = daxDefinitionMeasure.TableName,
                ColumnName = daxDefinitionMeasure.Name,
                DataTypeName = daxDefinitionMeasure.DataTypeName,
                Description = daxDefinitionMeasure.Description,
                FormatString = daxDefinitionMeasure.FormatString
            };
            return q;
        }
        #endregion
        #region Helpers: DaxDefinitionQueryMeasureFromValue
        /// <summary>
        /// The reverse of DaxDefinitionValueFromQueryMeasure, limited to the table, column, data
        /// type, description and format fields.
        /// </summary>
        public static DaxDefinitionQueryMeasure DaxDefinitionQueryMeasureFromValue(DaxDefinitionValue daxDefinitionValue)
        {
            DaxDefinitionQueryMeasure q = new DaxDefinitionQueryMeasure()
            {
                TableName = daxDefinitionValue.TableName,
                ColumnName = daxDefinitionValue.ColumnName,
                DataTypeName = daxDefinitionValue.DataTypeName,
                Description = daxDefinitionValue.Description,
                FormatString = daxDefinitionValue.FormatString
            };
            return q;
        }
        #endregion

        #region Helpers: RemoveElement
        /// <summary>
        /// Removes by matching key rather than by reference: unique name and source type for
        /// parameters and custom filters, DaxName for filters, VariableName for variables,
        /// ColumnName for measures, columns, rows and values, and TableName for tables. Wrong types
        /// and unhandled areas are ignored.
        /// </summary>
        public void RemoveElement(object element, DaxQueryStructureArea area)
        {
            switch (area)
            {
                case DaxQueryStructureArea.Parameters:
                    Parameter p = element as Parameter;
                    if (p != null)
                    {
                        this.RemoveFromParameters(p);
                    }
                    break;
                case DaxQueryStructureArea.CustomFilters:
                    CustomFilterDefault c = element as CustomFilterDefault;
                    if (c != null)
                    {
                        this.RemoveFromCustomFilters(c);
                    }
                    break;
                case DaxQueryStructureArea.Filters:
                    DaxDefinitionFilter f = element as DaxDefinitionFilter;
                    if (f != null)
                    {
                        this.RemoveFromFilters(f);
                    }
                    break;
                case DaxQueryStructureArea.Variables:
                    DaxDefinitionQueryVariable v = element as DaxDefinitionQueryVariable;
                    if (v != null)
                    {
                        this.RemoveFromVariables(v);
                    }
                    break;
                case DaxQueryStructureArea.Measures:
                    DaxDefinitionQueryMeasure m = element as DaxDefinitionQueryMeasure;
                    if (m != null)
                    {
                        this.RemoveFromMeasures(m);
                    }
                    break;
                case DaxQueryStructureArea.Tables:
                    DaxDefinitionQueryTable t = element as DaxDefinitionQueryTable;
                    if (t != null)
                    {
                        this.RemoveFromTables(t);
                    }
                    break;
                case DaxQueryStructureArea.Columns:
                    DaxDefinitionColumn col = element as DaxDefinitionColumn;
                    if (col != null)
                    {
                        this.RemoveFromColumns(col);
                    }
                    break;
                case DaxQueryStructureArea.Rows:
                    DaxDefinitionColumn row = element as DaxDefinitionColumn;
                    if (row != null)
                    {
                        this.RemoveFromRows(row);
                    }
                    break;
                case DaxQueryStructureArea.Values:

                    DaxDefinitionValue val = element as DaxDefinitionValue;
                    if (val != null)
                    {
                        this.RemoveFromValues(val);
                    }
                    break;
            }
        }
        #endregion

        #region Helpers: IsElementInUseInQuery
        /// <summary>
        /// Returns true when any value has exactly the same ColumnName as the given query measure,
        /// with case counted.
        /// </summary>
        public bool IsElementInUseInQuery(DaxDefinitionQueryMeasure queryMeasure)
        {

            if (this.Values.Where(m => m.ColumnName == queryMeasure.ColumnName).FirstOrDefault() != null)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns true as soon as the element's Name occurs as a substring in the Content of a
        /// variable, then a query measure, then a query table. The search counts case, and Content
        /// must be non-null on every entry it reaches.
        /// </summary>
        public bool IsElementInUseInQuery(QueryDefinitionBaseElement element)
        {
            if (this.Variables.Where(m => m.Content.Contains(element.Name)).FirstOrDefault() != null)
            {
                return true;
            }
            if (this.QueryMeasures.Where(m => m.Content.Contains(element.Name)).FirstOrDefault() != null)
            {
                return true;
            }
            if (this.QueryTables.Where(m => m.Content.Contains(element.Name)).FirstOrDefault() != null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Helpers: RemoveElementFromParameters
        /// <summary>
        /// Removes only the first parameter whose UniqueName matches, ignoring case, and whose
        /// SourceType is equal; UniqueName must be non-null on both sides because ToLower is called
        /// on it.
        /// </summary>
        private void RemoveFromParameters(QueryDefinitionBaseElement element)
        {
            Parameter e = this.Parameters.Where(m => m.UniqueName.ToLower() == element.UniqueName.ToLower() && m.SourceType == element.SourceType).FirstOrDefault();
            if (e != null)
            {
                this.Parameters.Remove(e);
                this.RaisePropertyChanged("Parameters");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromCustomFilters
        /// <summary>
        /// Uses the same matching rule as parameters, applied to the base CustomFilterDefaults;
        /// only the first match is removed.
        /// </summary>
        private void RemoveFromCustomFilters(QueryDefinitionBaseElement element)
        {
            CustomFilterDefault e = this.CustomFilterDefaults.Where(m => m.UniqueName.ToLower() == element.UniqueName.ToLower() && m.SourceType == element.SourceType).FirstOrDefault();
            if (e != null)
            {
                this.CustomFilterDefaults.Remove(e);
                this.RaisePropertyChanged("CustomFilterDefaults");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromFilters
        /// <summary>
        /// Removes the first filter whose DaxName matches, ignoring case. The removal also raises
        /// Filters and QueryDefinitionChanged through the collection handler.
        /// </summary>
        public void RemoveFromFilters(DaxDefinitionFilter element)
        {
            var item = this.Filters.Where(m => m.DaxName.ToLower() == element.DaxName.ToLower()).FirstOrDefault();
            if (item != null)
            {
                this.Filters.Remove(item);
                this.RaisePropertyChanged("FilterAxis");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromVariables
        /// <summary>
        /// Removes the first variable whose VariableName matches, ignoring case; both names must be
        /// non-null.
        /// </summary>
        public void RemoveFromVariables(DaxDefinitionQueryVariable element)
        {
            var item = this.Variables.Where(m => m.VariableName.ToLower() == element.VariableName.ToLower()).FirstOrDefault();
            if (item != null)
            {
                this.Variables.Remove(item);
                this.RaisePropertyChanged("Variables");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromMeasures
        /// <summary>
        /// Removes the first query measure whose ColumnName matches, ignoring case; the collection
        /// handler raises QueryMeasures.
        /// </summary>
        public void RemoveFromMeasures(DaxDefinitionQueryMeasure element)
        {
            var v = this.QueryMeasures.Where(m => m.ColumnName.ToLower() == element.ColumnName.ToLower()).FirstOrDefault();
            if (v != null)
            {
                this.QueryMeasures.Remove(v);
                this.RaisePropertyChanged("Measures");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromTables
        /// <summary>
        /// Removes the first query table whose TableName matches, ignoring case; TableName must be
        /// non-null on both sides.
        /// </summary>
        public void RemoveFromTables(DaxDefinitionQueryTable element)
        {
            var v = this.QueryTables.Where(m => m.TableName.ToLower() == element.TableName.ToLower()).FirstOrDefault();
            if (v != null)
            {
                this.QueryTables.Remove(v);
                this.RaisePropertyChanged("Tables");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromColumns
        /// <summary>
        /// Removes the first column whose ColumnName matches, ignoring case; other entries with the
        /// same name stay.
        /// </summary>
        public void RemoveFromColumns(DaxDefinitionColumn element)
        {
            var col = this.Columns.Where(m => m.ColumnName.ToLower() == element.ColumnName.ToLower()).FirstOrDefault();
            if (col != null)
            {
                this.Columns.Remove(col);
                this.RaisePropertyChanged("Columns");
            }
        }
        #endregion
        #region Helpers: RemoveElementFromRows
        /// <summary>
        /// Removes the first row whose ColumnName matches, ignoring case; the Columns collection is
        /// not touched.
        /// </summary>
        public void RemoveFromRows(DaxDefinitionColumn element)
        {
            var row = this.Rows.Where(m => m.ColumnName.ToLower() == element.ColumnName.ToLower()).FirstOrDefault();
            if (row != null)
            {
                this.Rows.Remove(row);
                this.RaisePropertyChanged("Rows");
            }
        }
        #endregion
        #region Helpers: RemoveFromValues
        /// <summary>
        /// Removes the first value whose ColumnName matches, ignoring case, so a value can be
        /// removed by passing an equal-named copy.
        /// </summary>
        public void RemoveFromValues(DaxDefinitionValue element)
        {
            var val = this.Values.Where(m => m.ColumnName.ToLower() == element.ColumnName.ToLower()).FirstOrDefault();
            if (val != null)
            {
                this.Values.Remove(val);
                this.RaisePropertyChanged("Values");
            }
        }
        #endregion

        #region Overrides: ParameterDef_PropertyChanged
        /// <summary>
        /// Returns early when the sender is not a parameter collection; otherwise it raises the
        /// Parameters property change.
        /// </summary>
        protected override void ParameterDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var list = sender as ObservableCollectionEx<Parameter>;
            if (list == null)
            {
                return;
            }
            if (e.PropertyName.ToLower() == "uniquename")
            {
                foreach (var f in list)
                {
                }
            }
            this.RaisePropertyChanged("Parameters");
        }
        #endregion

        #region static: GetDaxDefinitionValueFromQueryColumn
        /// <summary>
        /// Finds the value belonging to a result column by comparing the UniqueName of each value,
        /// in Values order, with the UniqueName of each member of the column. The first match is
        /// returned; null is returned when there is no match or when the definition or its Values
        /// is null.
        /// </summary>
        internal static DaxDefinitionValue GetDaxDefinitionValueFromQueryColumn(QueryColumn queryColumn, DaxQueryDefinition daxQueryDefinition)
        {
            if (daxQueryDefinition == null || daxQueryDefinition.Values == null)
            {
                return null;
            }
            for (int i = 0; i < daxQueryDefinition.Values.Count; i++)
            {
                var definitionHierarchyUniqueName = daxQueryDefinition.Values[i].UniqueName;
                for (int cmI = 0; cmI < queryColumn.Members.Count; cmI++)
                {
                    if (queryColumn.Members[cmI].UniqueName == definitionHierarchyUniqueName)
                    {
                        // The debug check keeps the log message from being built when debug
                        // logging is off.
                        if (log.IsEnabled(LogLevel.Debug))
                        {
                            log.LogDebug("GetDaxDefinitionValueFromQueryColumn found DaxDefinitionValue " + daxQueryDefinition.Values[i].UniqueName);
                        }
                        return daxQueryDefinition.Values[i];
                    }
                }
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("GetDaxDefinitionValueFromQueryColumn did NOT find DaxDefinitionValue for QueryColumn "+ queryColumn.UniqueName);
            }
            return null;
        }
        #endregion

        #region Helpers: GetPeriodicMemberTypeConstant, InternalAddPeriodicMeasure
        /// <summary>
        /// Maps each period type to the short code used in measure names, parameter names and the
        /// __DP_ identifier; any type not listed gives "UNKNOWN".
        /// </summary>
        private string GetPeriodicMemberTypeConstant(PeriodicMemberType type)
        {
            switch (type)
            {
                case PeriodicMemberType.CurrentPeriod:
                    return "CP";
                case PeriodicMemberType.PreviousPeriod:
                    return "PP";
                case PeriodicMemberType.YearToDate:
                    return "YTD";
                case PeriodicMemberType.YearToDateLY:
                    return "YTDLY";
                case PeriodicMemberType.PeriodToDate:
                    return "PTD";
                case PeriodicMemberType.PeriodToDateLY:
                    return "PTDLY";
                case PeriodicMemberType.FirstDateInRange:
                    return "RANGESTART";
                case PeriodicMemberType.LastDateInRange:
                    return "RANGEEND";
                case PeriodicMemberType.FirstDateInRangeLY:
                    return "RANGESTARTLY";
                case PeriodicMemberType.LastDateInRangeLY:
                    return "RANGEENDLY";
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Makes sure a parameter exists for the period type and then appends the measure to
        /// QueryMeasures; a null measure does nothing at all.
        /// </summary>
        private void InternalAddPeriodicMeasure(DaxDefinitionQueryMeasure member, PeriodicMemberType type)
        {
            if (member != null)
            {
                // Add the parameters
                string teamplateName = "<<DP_" + GetPeriodicMemberTypeConstant(type) + "_MEMBER>>";
                // A new parameter named "<<DP_" plus the code plus "_MEMBER>>", for example
                // "<<DP_YTD_MEMBER>>", is created only when GetParameter returns null for that
                // name, so measures of the same period type share one parameter.
                var p = GetParameter(teamplateName);
                if (p == null)
                {

                    p = new Parameter();
                    p.Name = teamplateName;
                    p.DefaultValue = "noe!";
                    p.DesigntimeDefaultValue = "også noe";
                    this.Parameters.Add(p);
                }
                // Append the new member to the measures
                this.QueryMeasures.Add(member);
            }
        }


        #endregion


        #region Helpers: GetUniqueHierarchies
        /// <summary>
        /// Maps each distinct "[Table].[Column]" key on any row or column axis to whether it was
        /// first seen on rows or on columns, together with one AxisInfo built from that first axis.
        /// Row axes are read first, so an element on both sides is recorded as Row.
        /// </summary>
        public Dictionary<string, Tuple<HierarchySource, ObservableCollectionEx<ReportDefinition.ReportEntities.AxisInfo>>> GetUniqueHierarchies()
        {

            var result = new Dictionary<string, Tuple<HierarchySource, ObservableCollectionEx<ReportDefinition.ReportEntities.AxisInfo>>>();
            foreach (var axis in RowAxes)
            {
                foreach (var item in axis.Elements)
                {
                    AddItem(result, axis, item, HierarchySource.Row);
                }
            }
            foreach (var axis in ColumnAxes)
            {
                foreach (var item in axis.Elements)
                {
                    AddItem(result, axis, item, HierarchySource.Column);
                }
            }


            return result;
        }

        /// <summary>
        /// Adds one entry per key. The AxisInfo list for an entry holds exactly one item, taken
        /// from the axis where the key first appeared; later occurrences are built and then
        /// dropped.
        /// </summary>
        private static void AddItem(Dictionary<string, Tuple<HierarchySource, ObservableCollectionEx<ReportDefinition.ReportEntities.AxisInfo>>> result, DaxDefinitionAxis definitionAxis, DaxDefinitionColumn column, HierarchySource hierarchySource)
        {
            // The key joins the table and column names after InternalEnsureBrackets, for example
            // "[Date].[Year]" for column Year in table Date.
            string hierarchyKey = DaxHelperFunctions.InternalEnsureBrackets(column.TableName) + "."+ DaxHelperFunctions.InternalEnsureBrackets(column.ColumnName);

            var axis = new ReportDefinition.ReportEntities.AxisInfo();

            axis.AxisCaption = definitionAxis.Caption;
            axis.AxisIsDefault = definitionAxis.IsDefault;

            var axisInfo = new ObservableCollectionEx<ReportDefinition.ReportEntities.AxisInfo>();
            axisInfo.Add(axis);

            // The first occurrence wins: an existing key is never overwritten or extended.
            if (!result.ContainsKey(hierarchyKey))
            {
                result.Add(hierarchyKey, new Tuple<HierarchySource, ObservableCollectionEx<ReportDefinition.ReportEntities.AxisInfo>>(hierarchySource, axisInfo));

            }
        }
        #endregion
    }
}
