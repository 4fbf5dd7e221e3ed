/*
 * Holds the outcome of one query. It keeps the query text (SQL, MDX or DAX), start and end marks
 * and durations for execution, parsing, proxy, connection and DAX resolution, status and error
 * text, and the result grid. The grid is made of row and column hierarchies, rows, columns and a
 * flat Cells list, where each cell is addressed by X (a column Index) and Y (a row Index).
 * CellsArray is a cached 2-D view built from Cells; the methods that reshape the grid set the
 * cache to null so it is rebuilt on the next read. The section lookups turn a ResultSection's
 * identification query into concrete hierarchies, rows or columns, and exclusion checks, slicing
 * and cloning build on them. Row Index values and cell Y values must move together, so
 * drill-merge, undrill and sort shift both.
 */
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Logging;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.ReportDefinition;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Result
{
    /// <summary>
    /// Carries both XmlSerializer and Json.NET attributes. XmlIgnore only affects XML, so members
    /// marked XmlIgnore and not JsonIgnore are still picked up by Json.NET's default handling of
    /// public properties.
    /// </summary>
    [Serializable]
    public class QueryResult
    {
        /// <summary>
        /// Starts as an empty string rather than null, so Report returns a string until it is set.
        /// </summary>
        private string _report = string.Empty;
        /// <summary>
        /// DateTime.MinValue stands for "not set" in this and the other DateTime fields of the
        /// class.
        /// </summary>
        private DateTime _lastDataUpdate = DateTime.MinValue;
        private DateTime _lastSchemaUpdate = DateTime.MinValue;

        /// <summary>
        /// Each setter of the matching DateTime property stores value.Ticks here alongside the
        /// DateTime itself.
        /// </summary>
        private long queryStartTicks = 0;
        private long queryEndTicks = 0;
        private long parsingStartTicks = 0;
        private long parsingEndTicks = 0;
        private long connectionStartOpeningTicks = 0;
        private long connectionOpenedTicks = 0;
        private long connectionClosedTicks = 0;
        private long daxResolveStartTicks = 0;
        private long daxResolveEndTicks = 0;

        private string _sql;
        private string _mdx;
        private string _dax;

        /// <summary>
        /// Nullable so that "never measured" differs from zero inside the class; the public getters
        /// fold null to 0 with ??, so callers see 0 in both cases.
        /// </summary>
        private long? executionDuration = null;
        /// <summary>
        /// The StopWatched longs are plain values set by callers and are not derived from the
        /// nullable durations or from the start and end marks.
        /// </summary>
        private long executionDurationStopWatched = 0;

        private DateTime _executionStarted = DateTime.MinValue;
        private DateTime _executionEnded = DateTime.MinValue;
        
        private long? parsingDuration = null;
        private long parsingDurationStopWatched = 0;

        private DateTime _parsingStarted = DateTime.MinValue;
        private DateTime _parsingEnded = DateTime.MinValue;

        private long? proxyDuration = null;
        private long? insertActivityLogDuration = null;
        private long? executionAgainstSourceDuration = null; // fetching the result
        private long? addToCacheDuration = null;

        
        /// <summary>
        /// The proxy marks have no tick copies, unlike the execution, parsing, connection and DAX
        /// marks.
        /// </summary>
        private DateTime _proxyStarted = DateTime.MinValue;
        private DateTime proxyEnded = DateTime.MinValue;
        
        
        private long? connectionOpeningDuration = null;
        private long? connectionClosingDuration = null;
        private long connectionOpeningDurationStopWatched = 0;

        private long? connectionDuration = null;
        private long connectionDurationStopWatched = 0;

        /// <summary>
        /// DaxResolveDuration returns this value, so setting DaxResolveDurationStopWatched is the
        /// only way to give that property a value.
        /// </summary>
        private long _daxResolveDurationStopWatched = 0;
        private long? daxResolveDuration = null;
        
        private DateTime connectionStartOpen = DateTime.MinValue;
        private DateTime connectionOpened = DateTime.MinValue;
        private DateTime connectionClosed = DateTime.MinValue;

        private DateTime _daxResolveStarted = DateTime.MinValue;
        private DateTime _daxResolveEnded = DateTime.MinValue;

    

        
        /// <summary>
        /// Stored as given; 0 until a caller sets it.
        /// </summary>
        private int requestedTimeoutLimit = 0;

        [XmlElement("Report")]
        [JsonProperty(PropertyName = "Report")]
        public string Report 
        {
            get
            {
                return _report;
            }
            set 
            {
                // The inequality test only skips assigning the same value; no notification or
                // other side effect follows a change. The same holds for SQL, MDX, DAX,
                // ExecutionStatus and CellErrors.
                if (_report != value)
                {
                    _report = value;
                    
                }
            }
        }

        public string QueryType { get; set; }

        public string Query { get; set; }

        /// <summary>
        /// True only when MDX is non-null and non-empty; SQL and DAX play no part. The two
        /// Build*ListFromQueryResult helpers use it to decide whether to add a header entry.
        /// </summary>
        [XmlIgnore]
        public bool IsMDXQueryResult
        {
            get
            {
                if (!String.IsNullOrEmpty(MDX))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// DefaultValueHandling.Ignore drops the property from JSON when it holds the string
        /// default, null. MDX and DAX behave the same way.
        /// </summary>
        [XmlElement("SQL")]
        [JsonProperty(PropertyName = "SQL", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SQL
        {
            get
            {
                return _sql;
            }
            set
            {
                if (_sql != value)
                {
                    _sql = value;
                }
            }
        }

        [XmlElement("MDX")]
        [JsonProperty(PropertyName = "MDX", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string MDX
        {
            get
            {
                return _mdx;
            }
            set
            {
                if (_mdx != value)
                {
                    _mdx = value;
                }
            }
        }

        [XmlElement("DAX")]
        [JsonProperty(PropertyName = "DAX", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DAX
        {
            get
            {
                return _dax;
            }
            set
            {
                if (_dax != value)
                {
                    _dax = value;
                }
            }
        }

        /// <summary>
        /// Written as an XML attribute; it stays DateTime.MinValue when never set.
        /// </summary>
        [XmlAttribute]
        [JsonProperty(PropertyName = "LastDataUpdate")]
        public DateTime LastDataUpdate { get { return _lastDataUpdate; } set { _lastDataUpdate = value; } }

        [XmlAttribute]
        [JsonProperty(PropertyName = "LastSchemaUpdate")]
        public DateTime LastSchemaUpdate { get { return _lastSchemaUpdate; } set { _lastSchemaUpdate = value; } }

        /// <summary>
        /// The setter also records the ticks. Clone copies this value through the setter, so the
        /// copy's tick field is filled in as well.
        /// </summary>
        [XmlIgnore]
        public DateTime ExecutionStarted
        {
            get
            {
                return _executionStarted;
            }
            set
            {
                queryStartTicks = value.Ticks;
                _executionStarted = value;
            }
        }

        [XmlIgnore]
        public DateTime ExecutionEnded
        {
            get
            {
                return _executionEnded;
            }
            set
            {
                queryEndTicks = value.Ticks;
                _executionEnded = value;
            }
        }

        /// <summary>
        /// This is not computed from ExecutionStarted and ExecutionEnded; it returns whatever a
        /// caller stored, or 0 if nothing was stored.
        /// </summary>
        [XmlIgnore]
        public long ExecutionDuration { get { return executionDuration ?? 0; } set { executionDuration = value; } }

        [XmlIgnore]
        public long ExecutionDurationStopWatched { get { return executionDurationStopWatched; } set { executionDurationStopWatched = value; } }

        [XmlIgnore]
        public DateTime ParsingStarted
        {
            get
            {
                return _parsingStarted;
            }
            set
            {
                parsingStartTicks = value.Ticks;
                _parsingStarted = value;
            }
        }

        [XmlIgnore]
        public DateTime ParsingEnded
        {
            get
            {
                return _parsingEnded;
            }
            set
            {
                parsingEndTicks = value.Ticks;
                _parsingEnded = value;
            }
        }

        [XmlIgnore]
        public long ParsingDuration { get { return parsingDuration ?? 0; } set { parsingDuration = value; } }

        [XmlIgnore]
        public long ParsingDurationStopWatched { get { return parsingDurationStopWatched; } set { parsingDurationStopWatched = value; } }

        [XmlIgnore]
        public DateTime ProxyStarted
        {
            get
            {
                return _proxyStarted;
            }
            set
            {
                _proxyStarted = value;
            }
        }

        [XmlIgnore]
        public DateTime ProxyEnded
        {
            get
            {
                return proxyEnded;
            }
            set
            {
                proxyEnded = value;
            }
        }

        [XmlIgnore]
        public long ProxyDuration { get { return proxyDuration ?? 0; } set { proxyDuration = value; } }

        /// <summary>
        /// These three durations have no XmlIgnore, so unlike the other durations they are written
        /// to XML as elements.
        /// </summary>
        public long InsertActivityLogDuration { get { return insertActivityLogDuration ?? 0; } set { insertActivityLogDuration = value; } }
        public long ExecutionAgainstSourceDuration { get { return executionAgainstSourceDuration ?? 0; } set { executionAgainstSourceDuration = value; } }
        public long AddToCacheDuration { get { return addToCacheDuration ?? 0; } set { addToCacheDuration = value; } }


        


        /// <summary>
        /// Like the other connection and DAX marks, this setter stores the ticks before the
        /// DateTime.
        /// </summary>
        [XmlIgnore]
        public DateTime ConnectionStartOpen
        {
            get
            {
                return connectionStartOpen;
            }
            set
            {
                
                
                connectionStartOpeningTicks = value.Ticks;

                connectionStartOpen = value;
            }
        }

        [XmlIgnore]
        public DateTime ConnectionOpened
        {
            get
            {
                return connectionOpened;
            }
            set
            {
                connectionOpenedTicks = value.Ticks;
                connectionOpened = value;
            }
        }

        [XmlIgnore]
        public DateTime ConnectionClosed
        {
            get
            {
                return connectionClosed;
            }
            set
            {
                connectionClosedTicks = value.Ticks;
                connectionClosed = value;
            }
        }

        [XmlIgnore]
        public long ConnectionOpeningDuration { get { return connectionOpeningDuration ?? 0; } set { connectionOpeningDuration = value; } }

        [XmlIgnore]
        public long ConnectionClosingDuration { get { return connectionClosingDuration ?? 0; } set { connectionClosingDuration = value; } }

        [XmlIgnore]
        public long ConnectionOpeningDurationStopWatched { get { return connectionOpeningDurationStopWatched; } set { connectionOpeningDurationStopWatched = value; } }

        [XmlIgnore]
        public long ConnectionDuration { get { return connectionDuration ?? 0; } set { connectionDuration = value; } }

        [XmlIgnore]
        public long ConnectionDurationStopWatched { get { return connectionDurationStopWatched; } set { connectionDurationStopWatched = value; } }

        [XmlIgnore]
        public DateTime DaxResolveStarted
        {
            get
            {
                return _daxResolveStarted;
            }
            set
            {
                daxResolveStartTicks = value.Ticks;
                _daxResolveStarted = value;

            }
        }

        [XmlIgnore]
        public DateTime DaxResolveEnded
        {
            get
            {
                return _daxResolveEnded;
            }
            set
            {
                daxResolveEndTicks = value.Ticks;
                _daxResolveEnded = value;
            }
        }

        [XmlIgnore]
        public long DaxResolveDurationStopWatched { get { return _daxResolveDurationStopWatched; } set { _daxResolveDurationStopWatched = value; } }

        /// <summary>
        /// Read-only mirror of DaxResolveDurationStopWatched; no separate field backs it.
        /// </summary>
        [XmlIgnore]
        public long DaxResolveDuration { get { return this.DaxResolveDurationStopWatched; } }

        [XmlIgnore]
        public int RequestedTimeoutLimit { get { return requestedTimeoutLimit; } set { requestedTimeoutLimit = value; } }

        /// <summary>
        /// The XML element is named MdxErrorMessage but the JSON property is named ErrorMessage, so
        /// the two formats differ here.
        /// </summary>
        [XmlElement("MdxErrorMessage")]
        [JsonProperty(PropertyName = "ErrorMessage")]
        public string MdxErrorMessage { get; set; }

        [XmlElement("ParsingErrorMessage")]
        [JsonProperty(PropertyName = "ParsingErrorMessage")]
        public string ParsingErrorMessage { get; set; }



        /// <summary>
        /// Written as an XML attribute using the enum's name.
        /// </summary>
        [XmlAttribute("ExecutionStatus")]
        [JsonProperty(PropertyName = "ExecutionStatus")]
        public ExecutionStatus ExecutionStatus
        {
            get
            {
                return _executionStatus;
            }
            set
            {
                if (_executionStatus != value)
                {
                    _executionStatus = value;
                }
            }
        }

        [XmlAttribute("CellErrors")]
        [JsonProperty(PropertyName = "CellErrors")]
        public int CellErrors
        {
            get
            {
                return _cellErrors;
            }
            set
            {
                if (_cellErrors != value)
                {
                    _cellErrors = value;
                }
            }
        }

        private int _cellErrors = 0;

        private ExecutionStatus _executionStatus;

        /// <summary>
        /// The getter never returns null: it replaces a null backing list with an empty one on the
        /// first read. A null passed to the setter therefore becomes an empty list on the next
        /// read. ColumnHierarchies, Columns, Rows and Cells follow the same rule.
        /// </summary>
        [XmlArray("RowHierarchies")]
        [JsonProperty(PropertyName = "RowHierarchies")]
        public List<QueryHierarchy> RowHierarchies
        {
            get
            {
                if (_rowHierarchies == null)
                    _rowHierarchies = new List<QueryHierarchy>();
                return _rowHierarchies;
            }
            set
            {
                _rowHierarchies = value;
            }
        }

        private List<QueryHierarchy> _rowHierarchies;

        [XmlArray("ColumnHierarchies")]
        [JsonProperty(PropertyName = "ColumnHierarchies")]
        public List<QueryHierarchy> ColumnHierarchies
        {
            get
            {
                if (_columnHierarchies == null)
                    _columnHierarchies = new List<QueryHierarchy>();
                return _columnHierarchies;
            }
            set
            {
                _columnHierarchies = value;
            }
        }

        private List<QueryHierarchy> _columnHierarchies;

        [XmlArray("Columns")]
        [JsonProperty(PropertyName = "Columns")]
        public List<QueryColumn> Columns
        {
            get
            {
                if (_columns == null)
                    _columns = new List<QueryColumn>();
                return _columns;
            }
            set
            {
                _columns = value;
            }
        }

        private List<QueryColumn> _columns;

        [XmlArray("Rows")]
        [JsonProperty(PropertyName = "Rows")]
        public List<QueryRow> Rows
        {
            get
            {
                if (_rows == null)
                    _rows = new List<QueryRow>();
                return _rows;
            }
            set
            {
                _rows = value;
            }
        }

        private List<QueryRow> _rows;

        /// <summary>
        /// This is the flat list that every cell lookup, slice, sort and drill operation reads and
        /// edits. Each cell's Y must equal the Index of its row and its X the Index of its column.
        /// </summary>
        [XmlArray("Cells")]
        [JsonProperty(PropertyName = "Cells")]
        public List<QueryCell> Cells
        {
            get
            {
                if (_cells == null)
                    _cells = new List<QueryCell>();
                return _cells;
            }
            set
            {
                _cells = value;
            }
        }

        private List<QueryCell> _cells;

        /// <summary>
        /// Cache behind CellsArray. Setting it to null forces a rebuild from Cells on the next
        /// read.
        /// </summary>
        private QueryCell[,] _cellsArray;

        /// <summary>
        /// XmlIgnore keeps this 2-D array out of XML, which XmlSerializer does not support, so
        /// XmlArray has no effect here; JSON still includes it. The getter builds an array sized
        /// Rows.Count by Columns.Count, indexed [Y, X], and leaves null any slot that has no cell.
        /// The cache is not rebuilt when Rows, Columns or Cells are edited directly; only the
        /// methods here that set _cellsArray to null refresh it. The setter replaces the cache as
        /// given.
        /// </summary>
        [XmlArray("CellsArray")]
        [XmlIgnore]
        [JsonProperty(PropertyName = "CellsArray")]
        public QueryCell[,] CellsArray
        {
            get
            {
                if (_cellsArray == null)
                {
                    _cellsArray = new QueryCell[Rows.Count, Columns.Count];
                    
                    foreach (QueryCell qc in Cells)
                    {
                        // Cells whose Y or X reaches past the grid are left out instead of
                        // throwing. For example, with 2 rows and 3 columns, a cell at X=3, Y=0 is
                        // skipped.
                        if (_cellsArray.GetLength(0) > qc.Y && _cellsArray.GetLength(1) > qc.X)
                            _cellsArray[qc.Y, qc.X] = qc;
                    }
                }
                return _cellsArray;
            }
            set
            {
                _cellsArray = value;
            }
        }

        private bool _hasRowProperties = false;

        [XmlAttribute("HasRowProperties")]
        [JsonProperty(PropertyName = "HasRowProperties")]
        public bool HasRowProperties
        {
            get
            {
                return _hasRowProperties;
            }
            set
            {
                _hasRowProperties = value;
            }
        }

        [XmlIgnore]
        public string ConnectionString { get; set; }

        [XmlIgnore]
        public string User { get; set; }

        public string OrgUniqueName { get; set; }

        public string OrgName { get; set; }

        /// <summary>
        /// Null when the result did not come from a cache date being recorded.
        /// </summary>
        public DateTime? CacheDate { get; set; }

        public bool WasReadFromCache { get; set; }
        public bool ColdConnectionUsed { get; set; }

        public bool Timeout { get; set; }

        public bool ExecutedThroughProxy { get; set; }

        /// <summary>
        /// Builds a key-to-caption map of the columns. Unless noEmptyItem is set, it starts with an
        /// empty-key, empty-caption entry. For MDX results, unless noRowHeader is set, a "Row
        /// header" entry follows. The columns come after, keyed by UniqueName or, when indexBased,
        /// by a running number that the empty item does not consume. For example, an MDX result
        /// with columns A and B and indexBased gives "0" → Row header, "1" → A, "2" → B. A null
        /// queryResult yields only the optional empty item.
        /// </summary>
        public static Dictionary<string, string> BuildColumnListFromQueryResult(QueryResult queryResult, bool noRowHeader = false, bool noEmptyItem = false, bool indexBased = false)
        {
            int i = 0;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (!noEmptyItem)
                dict.Add("", "");
            if (queryResult != null)
            {
                if (queryResult.IsMDXQueryResult && !noRowHeader)
                {
                    if (indexBased)
                        dict.Add((i++).ToString(), "Row header");
                    else
                        dict.Add("RowHeader", "Row header");
                }
                foreach (QueryColumn col in queryResult.Columns)
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key, so a later
                    // column with the same UniqueName is dropped and the first caption is kept. A
                    // null UniqueName throws ArgumentNullException, which derives from
                    // ArgumentException and is caught the same way. Number keys cannot collide,
                    // because i is incremented before Add runs.
                    try
                    {
                        if (indexBased)
                            dict.Add((i++).ToString(), col.Caption);
                        else
                            dict.Add(col.UniqueName, col.Caption);
                    }
                    catch (ArgumentException)
                    {
                        //expected behaviour, duplicate unique names
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Row counterpart of BuildColumnListFromQueryResult. It adds a "Column header" entry for
        /// MDX results unless noColumnHeader is set, then one entry per row keyed by UniqueName or
        /// by running number. Duplicate keys are handled the same way.
        /// </summary>
        public static Dictionary<string, string> BuildRowListFromQueryResult(QueryResult queryResult, bool noColumnHeader = false, bool noEmptyItem = false, bool indexBased = false)
        {
            int i = 0;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (!noEmptyItem)
                dict.Add("", "");
            if (queryResult != null)
            {
                if (queryResult.IsMDXQueryResult && !noColumnHeader)
                {
                    if (indexBased)
                        dict.Add((i++).ToString(), "Column header");
                    else
                        dict.Add("ColumnHeader", "Column header");
                }
                foreach (QueryRow row in queryResult.Rows)
                {
                    try
                    {
                        if (indexBased)
                            dict.Add((i++).ToString(), row.Caption);
                        else
                            dict.Add(row.UniqueName, row.Caption);
                    }
                    catch (ArgumentException)
                    {
                        //expected behaviour, duplicate unique names
                    }
                }
            }
            return dict;
        }


        /// <summary>
        /// Excluded from XML, JSON and MongoDB BSON serialization alike.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string AffinityCookie { get; set; }

        /// <summary>
        /// Only TablePresenter and ChartPresenter carry ExcludedColumns; for any other presenter, a
        /// null presenter or a null column the answer is false. Membership is tested with
        /// List.Contains against the columns that the section selects from this result's Columns.
        /// </summary>
        public bool ColumnExcluded(QueryColumn col, BasePresenter presenterDef)
        {
            if (presenterDef == null)
                return false;

            ResultSection excludedColumns = null;
            if (presenterDef is TablePresenter)
            {
                excludedColumns = (presenterDef as TablePresenter).ExcludedColumns;
            }
            else if (presenterDef is ChartPresenter)
            {
                excludedColumns = (presenterDef as ChartPresenter).ExcludedColumns;
            }

            // GetColumnsFromSection returns every column when the identification query is empty,
            // so without this guard an empty section would exclude the whole result.
            if (excludedColumns == null || String.IsNullOrEmpty(excludedColumns.SectionIdentificationQuery))
                return false;
            if (col == null)
                return false;

            if (GetColumnsFromSection(excludedColumns).Contains(col))
                return true;
            return false;


        }

        /// <summary>
        /// Row counterpart of ColumnExcluded, using ExcludedRows. It has the same empty-query
        /// guard, because GetRowsFromSection also returns all rows for an empty query.
        /// </summary>
        public bool RowExcluded(QueryRow row, BasePresenter presenterDef)
        {
            if (presenterDef == null)
                return false;
            ResultSection excludedRows = null;
            if (presenterDef is TablePresenter)
            {
                excludedRows = (presenterDef as TablePresenter).ExcludedRows;
            }
            else if (presenterDef is ChartPresenter)
            {
                excludedRows = (presenterDef as ChartPresenter).ExcludedRows;
            }


            if (excludedRows == null || String.IsNullOrEmpty(excludedRows.SectionIdentificationQuery))
                return false;
            if (row == null)
                return false;

            if (GetRowsFromSection(excludedRows).Contains(row))
                return true;
            return false;


        }

        /// <summary>
        /// Reorders the Rows list by each row's Index value. Cells are not touched, because they
        /// point at rows through Y, which equals Index.
        /// </summary>
        public void SortRowsByIndex(QueryResultSortOrder sortOrder)
        {
            Rows.Sort(new QueryRowIndexComparer(sortOrder));
        }

        /// <summary>
        /// Chooses numeric ordering only when every caption parses as a double in the current
        /// culture; one non-numeric caption switches to culture-aware string ordering. For example,
        /// "10", "9", "100" ascending gives 9, 10, 100, while "10", "9", "x" gives "10", "9", "x".
        /// Row Index values are not changed, so only the list order moves. List.Sort is not stable,
        /// so rows with equal captions may swap.
        /// </summary>
        public void SortRowsByCaption(QueryResultSortOrder sortOrder)
        {
            bool allValuesOfColumnAreNumeric = true;
            foreach (QueryRow queryRow in Rows)
            {
                double val;
                if (!double.TryParse(queryRow.Caption, out val))
                {
                    allValuesOfColumnAreNumeric = false;
                    break;
                }

            }

            if (allValuesOfColumnAreNumeric)
                Rows.Sort(new QueryRowCaptionAsNumericComparer(sortOrder));
            else
                Rows.Sort(new QueryRowCaptionComparer(sortOrder));
        }

        /// <summary>
        /// Delegates to the private Sort, which rewrites row Index and cell Y values and then
        /// reorders Rows.
        /// </summary>
        public void SortRowsByColumn(QueryResultSortOrder sortOrder, QueryColumn qCol)
        {
            Sort(sortOrder, qCol);
        }

        /// <summary>
        /// Linear scan of Cells; returns null when no cell matches and the first match if several
        /// do. Note the argument order: the row index is matched to Y and the column index to X.
        /// </summary>
        public QueryCell GetQueryCell(int RowIndex, int ColumnIndex)
        {
            return Cells.Where(p => p.X == ColumnIndex && p.Y == RowIndex).FirstOrDefault();
        }

        /// <summary>
        /// Splices a drill-down result under the row whose UniqueName matches ParentUniqueName,
        /// compared case-insensitively, and does nothing if there is no such row. DrillDownResult
        /// must not be null, its cells' Y must count from 0 over its own rows, and its X values
        /// must follow this result's column layout because they are copied unchanged. The splice
        /// assumes each row's Index equals its position in Rows. For example, with the parent at
        /// Index 2 of 5 rows and 3 drill rows: rows 3 and 4 become 6 and 7, the new rows take 3 to
        /// 5, and the drill cells' Y values 0 to 2 become 3 to 5.
        /// </summary>
        public void MergeDrillDownResult(string ParentUniqueName, QueryResult DrillDownResult)
        {
           QueryRow parentRow = Rows.Where(p => p.UniqueName.ToLower() == ParentUniqueName.ToLower()).FirstOrDefault();
            if (parentRow == null)
                return;

            int pushByVal = DrillDownResult.Rows.Count;

            // Later rows first make room by raising their Index by the number of drill rows,
            // before the new rows take the freed numbers.
            foreach (QueryRow row in Rows.Where(p => p.Index > parentRow.Index))
            {
                row.Index = row.Index + pushByVal;
            }

            int i = parentRow.Index + 1;
            foreach (QueryRow row in DrillDownResult.Rows)
            {
                QueryRow newRow = row.Clone();
                newRow.Index = i;
                // Insert needs a position no greater than Count, so a parent in the last slot
                // falls through to Add.
                if (i < Rows.Count)
                    Rows.Insert(i, newRow);
                else
                    Rows.Add(newRow);
                i++;
            }

            // Existing cells below the parent move down by the same amount as their rows. Only
            // after that are the drill cells, which land in the freed Y range, added.
            foreach (QueryCell cell in Cells.Where(p => p.Y > parentRow.Index))
            {
                cell.Y = cell.Y + pushByVal;
            }

            int j = parentRow.Index + 1;
            // The grid changes shape, so the cached 2-D view is dropped and rebuilt on the next
            // CellsArray read.
            _cellsArray = null;
            foreach (QueryCell cell in DrillDownResult.Cells)
            {
                QueryCell newCell = cell.Clone();
                newCell.Y = newCell.Y + j;
                Cells.Add(newCell);
                
            }
        }

        /// <summary>
        /// Collapses the expanded children of the row whose UniqueName matches ParentUniqueName,
        /// compared case-insensitively, and returns early if there is none. Starting just after the
        /// parent, it removes rows while the last member's LevelDepth is greater than the parent's
        /// and stops at the first row at the same or a shallower depth. For example, if the parent
        /// is at depth 1 and the next rows have depths 2, 3, 2, 1, the first three are removed.
        /// Their cells are then deleted, and later rows and cells shift up.
        /// </summary>
        public void RemoveUnDrills(string ParentUniqueName)
        {
           QueryRow parentRow = Rows.Where(p => p.UniqueName.ToLower() == ParentUniqueName.ToLower()).FirstOrDefault();
            if (parentRow == null)
                return;

            ParentUniqueName = ParentUniqueName.TrimStart('(');
            ParentUniqueName = ParentUniqueName.TrimEnd(')');

            // The walk uses list positions while the shifts below use Index values, so the two
            // must agree before this is called. Every row must have at least one member for the
            // depth reads to work.
            int parRowIndex = Rows.IndexOf(parentRow);
            int parLevelDepth = parentRow.Members[parentRow.Members.Count - 1].LevelDepth;

            List<QueryRow> rowItemsToDelete = new List<QueryRow>();
            for (int i = parRowIndex + 1; i < Rows.Count; i++)
            {
                if (Rows[i].Members[Rows[i].Members.Count - 1].LevelDepth <= parLevelDepth)
                    break;
                rowItemsToDelete.Add(Rows[i]);
            }

            int countRows = rowItemsToDelete.Count();
            // With no children there is nothing to remove, and cells and the cache stay as they
            // are.
            if (countRows == 0)
                return;

            // The removed rows are consecutive, so the smallest and largest of their Index values
            // bound exactly the Y range of cells to delete.
            int lowestYIndexToRemove = int.MaxValue;
            int highestYIndexToRemove = int.MinValue;

            foreach (QueryRow qryRow in rowItemsToDelete)
            {
                if (qryRow.Index > highestYIndexToRemove)
                    highestYIndexToRemove = qryRow.Index;

                if (qryRow.Index < lowestYIndexToRemove)
                    lowestYIndexToRemove = qryRow.Index;
            }

            // Rows are removed by reference, so the walk order does not change which rows go.
            for (int i = countRows - 1; i >= 0; i--)
            {
                QueryRow r = rowItemsToDelete.ElementAt(i);
                Rows.Remove(r);
            }

            int numberOfRowsToBePushedUp = countRows;
            // The parent and any earlier rows keep their Index; later rows move up by the number
            // removed.
            foreach (QueryRow qryRow in Rows.Where(p => p.Index > parentRow.Index))
            {
                qryRow.Index = qryRow.Index - numberOfRowsToBePushedUp;
            }



            // A deferred query that is evaluated again on each Count and ElementAt. Walking from
            // the last match backwards keeps j valid after each removal; a forward walk would skip
            // matches.
            var cellsToRemove = Cells.Where(p => p.Y >= lowestYIndexToRemove && p.Y <= highestYIndexToRemove);

            for (int j = cellsToRemove.Count() - 1; j >= 0; j--)
            {
                QueryCell z = cellsToRemove.ElementAt(j);
                Cells.Remove(z);
            }

            // Cells below the removed block move up by the same count as their rows, keeping Y
            // equal to the row Index.
            foreach (QueryCell cell in Cells.Where(p => p.Y > highestYIndexToRemove))
            {
                cell.Y = cell.Y - numberOfRowsToBePushedUp;
            }
            _cellsArray = null;
        }

        /// <summary>
        /// Passing a null presenter makes ColumnExcluded and RowExcluded return false, so nothing
        /// is excluded.
        /// </summary>
        public QueryResult Clone()
        {
            return this.Clone(null);
        }

        /// <summary>
        /// Presenter def needed so the excluded columns/rows can be eliminated from the result
        /// </summary>
        /// <param name="presenterDef"></param>
        /// <returns></returns>
        public QueryResult Clone(BasePresenter presenterDef)
        {
            // Only these scalar properties carry over. Report, SQL, DAX, Query, QueryType,
            // durations, cache, connection and flag properties keep their defaults in the copy.
            QueryResult newQr = new QueryResult();
            newQr.ExecutionEnded = this.ExecutionEnded;
            newQr.ExecutionStarted = this.ExecutionStarted;
            newQr.MdxErrorMessage = this.MdxErrorMessage;
            newQr.CellErrors = this.CellErrors;
            newQr.ExecutionStatus = this.ExecutionStatus;
            newQr.MDX = this.MDX;
            newQr.ParsingStarted = this.ParsingStarted;
            newQr.ParsingEnded = this.ParsingEnded;

            // Holds the original Index values of the dropped columns and rows; the cell filter and
            // the coordinate remap below both use them.
            List<int> excludedColIndexes = new List<int>();
            List<int> excludedRowIndexes = new List<int>();

            // Hierarchies are cloned in full, whatever is excluded.
            foreach (QueryHierarchy col in ColumnHierarchies)
            {
                newQr.ColumnHierarchies.Add(col.Clone());
            }

            foreach (QueryHierarchy row in RowHierarchies)
            {
                newQr.RowHierarchies.Add(row.Clone());
            }

            foreach (QueryColumn col in Columns)
            {
                if (!ColumnExcluded(col, presenterDef))
                    newQr.Columns.Add(col.Clone());
                else
                    excludedColIndexes.Add(col.Index);
            }

            foreach (QueryRow row in Rows)
            {
                if (!RowExcluded(row, presenterDef))
                    newQr.Rows.Add(row.Clone());
                else
                    excludedRowIndexes.Add(row.Index);                
            }
            
            // Surviving rows and columns are renumbered from 0 in list order. Cells are remapped
            // arithmetically below, and the two agree when the original Index values matched list
            // positions.
            int i = 0;
            foreach (QueryRow row in newQr.Rows)
            {
                row.Index = i;
                i++;
            }

            i = 0;
            foreach (QueryColumn col in newQr.Columns)
            {
                col.Index = i;
                i++;
            }

            // A cell is dropped if its row or its column was excluded.
            foreach (QueryCell cell in Cells)
            {
                if (excludedRowIndexes.Contains(cell.Y) || excludedColIndexes.Contains(cell.X))
                    continue;

                cell.Clone();
                newQr.Cells.Add(cell.Clone());
            }

            // Each coordinate falls by the number of excluded indexes below it. For example, with
            // columns 1 and 3 excluded, a cell at X=4 moves to X=2; with row 0 excluded, Y=2
            // becomes 1. Only the cloned cells in newQr are changed, and this result's cells stay
            // as they were.
            foreach (QueryCell cell in newQr.Cells)
            {
                int rowOffset = excludedColIndexes.Where(p => p < cell.X).Count();
                cell.X = (cell.X - rowOffset);

                int colOffset = excludedRowIndexes.Where(p => p < cell.Y).Count();
                cell.Y = (cell.Y - colOffset);
            }



            return newQr;
        }

        /// <summary>
        /// Collects the distinct UniqueName values of the member at HierarchyIndex across all rows.
        /// Every row must have a member at that position.
        /// </summary>
        public List<string> GetUniqueParents(int HierarchyIndex)
        {
            return (from r in this.Rows select r.Members[HierarchyIndex].UniqueName).Distinct().ToListEx();
        }

        /// <summary>
        /// Rows whose member at HierarchyIndex has the given UniqueName, compared
        /// case-insensitively.
        /// </summary>
        public List<QueryRow> GetRows(int HierarchyIndex, string UniqueName)
        {
            return (from p in this.Rows where p.Members[HierarchyIndex].UniqueName.ToLower() == UniqueName.ToLower() select p).ToListEx();
        }

        /// <summary>
        /// Turns each row into a DynamicQueryRow keyed "r0", "r1", … for member captions and "c0",
        /// "c1", … for formatted cell values, with null where no cell exists. For example, a row
        /// with 2 members over 3 columns gets r0, r1, c0, c1, c2. Cells are read through CellsArray
        /// by row Index, so each Index must be below Rows.Count.
        /// </summary>
        public ObservableCollection<DynamicQueryRow> ToDynamicObjects()
        {
            ObservableCollection<DynamicQueryRow> rows = new ObservableCollection<DynamicQueryRow>();

            int j = 0;
            foreach (QueryRow row in Rows)
            {
                DynamicQueryRow r = new DynamicQueryRow();
                foreach (QueryMember item in row.Members)
                {
                    r["r" + j.ToString()] = item.Caption;
                    j++;
                }
                // j is reused as the key counter, so it is reset before the column keys and again
                // after each row.
                j = 0;
                for (int i = 0; i < Columns.Count; i++)
                {
                    r["c" + j.ToString()] = this.CellsArray[row.Index, i] == null ? null : this.CellsArray[row.Index, i].FormattedValue;
                    j++;
                }
                rows.Add(r);
                j = 0;
            }

            return rows;
        }

        /// <summary>
        /// Builds the same [Y, X] grid as CellsArray, but as a new, uncached array on every call.
        /// Cells outside the grid are skipped; the +1 test is the same as Y &lt; rows and X &lt;
        /// cols.
        /// </summary>
        public QueryCell[,] GetFlatCells()
        {
            int rows = this.Rows.Count;
            int cols = this.Columns.Count;
            QueryCell[,] outputDouble = new QueryCell[rows, cols];
            foreach (QueryCell cell in this.Cells)
            {
                if (cell.Y + 1 <= rows && cell.X + 1 <= cols)
                    outputDouble[cell.Y, cell.X] = cell;
            }
            return outputDouble;
        }

        /// <summary>
        /// Copies presentation settings from the query definition onto matching columns; other
        /// definition types leave the columns unchanged. For a QueryDefinition, a ColumnType of
        /// "None" or "Undefined" clears VisualizationType. Description is always copied. Caption is
        /// overwritten on the column and on its last member, except for calculated members. For a
        /// DaxQueryDefinition only "None" clears VisualizationType, and only the visualization type
        /// and DocTypeId are set.
        /// </summary>
        public void AssignValuesFromQueryDefinition(CommonQueryDefinition queryDefinition)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                if (queryDefinition is QueryDefinition)
                {
                    QueryDefinitionBaseElement el = QueryDefinition.GetMemberFromQueryColumn(Columns[i], queryDefinition as QueryDefinition);
                    if (el != null)
                    {
                       Columns[i].VisualizationType = el.ColumnType == "None" || el.ColumnType == "Undefined" ? null : el.ColumnType;
                        Columns[i].DocTypeId = el.HasDocType ? el.DocTypeId : null;
                        Columns[i].Description = el.Description;
                        if (!(el is CalculatedMember))
                        {
                            Columns[i].Caption = el.Caption;
                            if ((Columns[i].Members != null) && (Columns[i].Members.Count > 0))
                                Columns[i].Members.Last().Caption = el.Caption;
                        }
                    }
                }
                else if (queryDefinition is DaxQueryDefinition)
                {
                    DaxDefinitionValue el = DaxQueryDefinition.GetDaxDefinitionValueFromQueryColumn(Columns[i], queryDefinition as DaxQueryDefinition);
                    if (el != null)
                    {
                        Columns[i].VisualizationType = el.ColumnType == "None" ? null : el.ColumnType;
                        Columns[i].DocTypeId = el.HasDocType ? el.DocTypeId : null;
                    }
                }
            }
        }

        /// <summary>
        /// An Axis of "columns", "0" or "x" (case-insensitive for the words) looks among the column
        /// hierarchies; any other value, including "rows" or "1", looks among the row hierarchies.
        /// The hierarchy matches when a selected one has the same UniqueName, compared
        /// case-insensitively.
        /// </summary>
        public bool IsInSection(QueryHierarchy qHier, ResultSection section, String Axis)
        {
            List<QueryHierarchy> hiers = null;
            bool res = false;
            if (Axis.ToLower() == "columns" || Axis == "0" || Axis.ToLower() == "x")
            {
                hiers = GetColumnHierarchiesFromSection(section);
            }
            else
            {
                hiers = GetRowHierarchiesFromSection(section);
            }

            if (hiers != null)
            {
                var found = hiers.Where(p => p.UniqueName.ToLower() == qHier.UniqueName.ToLower());
                if ((found != null) && (found.Count() > 0))
                    res = true;
                else
                    res = false;
            }
            else
                res = false;

            return res;

        }

        /// <summary>
        /// A column counts only when both its Index and its UniqueName (case-insensitive) match a
        /// selected column. An empty identification query selects every column, and a null section
        /// selects none.
        /// </summary>
        public bool IsInSection(QueryColumn qCol, ResultSection section)
        {
            bool res = false;
            var cols = GetColumnsFromSection(section);
            if (cols.Count > 0)
            {
                for (int i = 0; i < cols.Count; i++)
                {
                    if (cols[i].Index == qCol.Index && cols[i].UniqueName.ToLower() == qCol.UniqueName.ToLower())
                    {
                        res = true;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Rows are matched by UniqueName only, compared case-insensitively, unlike the column
        /// overload, which also compares Index.
        /// </summary>
        public bool IsInSection(QueryRow qRow, ResultSection section)
        {
            bool res = false;

            var first = (from r in GetRowsFromSection(section) where r.UniqueName.ToLower() == qRow.UniqueName.ToLower() select r).FirstOrDefault();
            if (first != null)
                res = true;
            return res;
        }

        /// <summary>
        /// Without cloning, the slice holds the same row, column or cell objects as this result, so
        /// edits through either one show in both.
        /// </summary>
        public QueryResult Slice(ResultSlice slice)
        {
            return Slice(slice, false);
        }

        /// <summary>
        /// The returned result holds only the collection named by SliceType, and none of this
        /// result's other properties. Column and row slices need a section whose mode is not None,
        /// or they come back empty. Cell slices ignore the mode and go through GetCellsFromSection.
        /// A null slice returns null.
        /// </summary>
        public QueryResult Slice(ResultSlice slice, bool Clone)
        {
            if (slice == null)
                return null;

            QueryResult rowsRes = new QueryResult();

            if (slice.SliceType == SliceType.ColumnMembers)
            {
                if (slice.ColumnSection != null && slice.ColumnSection.SectionIdentificationMode != SectionIdentificationMode.None)
                {
                    foreach (QueryColumn col in GetColumnsFromSection(slice.ColumnSection))
                    {
                        if (Clone)
                            rowsRes.Columns.Add(col.Clone());
                        else
                            rowsRes.Columns.Add(col);
                    }
                }
            }
            else if (slice.SliceType == SliceType.RowMembers)
            {
                if (slice.RowSection != null && slice.RowSection.SectionIdentificationMode != SectionIdentificationMode.None)
                {
                    foreach (QueryRow row in GetRowsFromSection(slice.RowSection))
                    {
                        if (Clone)
                            rowsRes.Rows.Add(row.Clone());
                        else
                            rowsRes.Rows.Add(row);
                    }
                }
            }
            else if (slice.SliceType == SliceType.Cells)
            {
                foreach (QueryCell cell in GetCellsFromSection(slice))
                {
                    if (Clone)
                        rowsRes.Cells.Add(cell.Clone());
                    else
                        rowsRes.Cells.Add(cell);
                }
            }
            return rowsRes;

        }

        public List<QueryCell> GetCellsFromSection(ResultSlice slice)
        {
            return GetCellsFromSection(slice, null, null);
        }

        /// <summary>
        /// Explicit columns or rows lists take precedence over the slice's sections. When a list is
        /// null, a null section means all items, and otherwise the section picks them. Cells are
        /// gathered row by row in the order of the given lists by matching Y to row Index and X to
        /// column Index, and pairs with no cell are skipped. Each pair does a linear scan of Cells,
        /// so the cost grows with rows × columns × cells.
        /// </summary>
        public List<QueryCell> GetCellsFromSection(ResultSlice slice, List<QueryColumn> columns, List<QueryRow> rows)
        {
            if (slice == null)
                return null;

            List<QueryCell> queryCells = new List<QueryCell>();

            if (rows == null)
            {
                if (slice.RowSection == null)
                {
                    rows = new List<QueryRow>();
                    foreach (QueryRow row in Rows)
                    {
                        rows.Add(row);
                    }
                }
                else
                {
                    rows = GetRowsFromSection(slice.RowSection);
                }
            }

            if (columns == null)
            {
                if (slice.ColumnSection == null)
                {
                    columns = new List<QueryColumn>();
                    foreach (QueryColumn col in Columns)
                    {
                        columns.Add(col);
                    }
                }
                else
                {
                    columns = GetColumnsFromSection(slice.ColumnSection);
                }
            }

            foreach (QueryRow row in rows)
            {
                foreach (QueryColumn col in columns)
                {
                    QueryCell cellToAdd = Cells.Where(p => p.Y == row.Index && p.X == col.Index).FirstOrDefault();
                    if (cellToAdd != null)
                        queryCells.Add(cellToAdd);
                }
            }


            return queryCells;

        }

        /// <summary>
        /// Returns the member at the section's hierarchy position in the first row or column the
        /// section selects, or null if it selects nothing. Any Source other than Row is treated as
        /// columns. An unknown hierarchy resolves to 0, so the first hierarchy's member comes back.
        /// </summary>
        public QueryMember GetMemberFromSection(ResultSection section)
        {
            if (section == null)
                return null;

            if (section.Source == SectionSource.Row)
            {
                List<QueryRow> rows = new List<QueryRow>();
                rows = GetRowsFromSection(section);
                int hierIndex = EstablishHierarchyIndex(section.Hierarchy, RowHierarchies);
                if (rows != null && rows.Count > 0)
                {
                    return rows[0].Members[hierIndex];
                }
                return null;
            }
            else
            {
                List<QueryColumn> columns = new List<QueryColumn>();
                columns = GetColumnsFromSection(section);
                int hierIndex = EstablishHierarchyIndex(section.Hierarchy, ColumnHierarchies);
                if (columns != null && columns.Count > 0)
                {
                    return columns[0].Members[hierIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Maps each hierarchy's UniqueName to its axis. Dictionary.Add throws ArgumentException if
        /// a name appears twice, including once on each axis.
        /// </summary>
        public Dictionary<string, HierarchySource> GetHierarchyUniqueNames()
        {
            Dictionary<string, HierarchySource> res = new Dictionary<string, HierarchySource>();
            foreach (QueryHierarchy ch in this.ColumnHierarchies)
            {
                res.Add(ch.UniqueName, HierarchySource.Column);
            }
            foreach (QueryHierarchy ch in this.RowHierarchies)
            {
                res.Add(ch.UniqueName, HierarchySource.Row);
            }
            return res;
        }

        /// <summary>
        /// For each link that names a row hierarchy (case-insensitive), adds a filter built from
        /// the member of that hierarchy in the cell's row. Links naming column or unknown
        /// hierarchies, or cells whose Y is past the last row, add nothing. The row is looked up by
        /// list position qCell.Y, which assumes Index matches position.
        /// </summary>
        public List<AppliedFilterItem> GenerateContextFilterItems(List<HierarchyContextFilterLink> filterLinks, QueryCell qCell)
        {
            List<AppliedFilterItem> res = new List<AppliedFilterItem>();
            foreach (HierarchyContextFilterLink fl in filterLinks)
            {
                QueryHierarchy qHier = RowHierarchies.Where(p => p.UniqueName.ToLower() == fl.HierarchyUniqueName.ToLower()).FirstOrDefault();
                if (qHier != null && (this.Rows.Count > qCell.Y))
                {
                    QueryMember qMember = this.Rows[qCell.Y].Members[qHier.Index];
                    AppliedFilterItem newAFI = new AppliedFilterItem(fl.ContextFilterID, qMember.Dimension, qMember.Hierarchy, qMember.UniqueName);

                    res.Add(newAFI);
                }
            }
            return res;
        }

        /// <summary>
        /// In Indexes mode, the query is a comma list such as "H0,H2": 'H' is stripped from both
        /// ends, surrounding whitespace is allowed by Int32.TryParse, and unparsable parts are
        /// skipped. A parsed number past the end of RowHierarchies makes the list indexer throw
        /// ArgumentOutOfRangeException. In every other mode, each part is matched against hierarchy
        /// UniqueName case-insensitively. A null section gives an empty list.
        /// </summary>
        public List<QueryHierarchy> GetRowHierarchiesFromSection(ResultSection section)
        {
            List<QueryHierarchy> qHiers = new List<QueryHierarchy>();
            if (section == null)
                return qHiers;

            if (section.SectionIdentificationMode == SectionIdentificationMode.Indexes)
            {
                foreach (string index in section.SectionIdentificationQuery.Split(','))
                {
                    int parsedInt = -1;
                    if (Int32.TryParse(index.Trim('H'), out parsedInt))
                    {
                        qHiers.Add(this.RowHierarchies[parsedInt]);
                    }
                }
            }
            else
            {
                foreach (string name in section.SectionIdentificationQuery.Split(','))
                {
                    var qHier = RowHierarchies.Where(p => p.UniqueName.ToLower() == name.ToLower());
                    if (qHier != null)
                        qHiers.AddRange(qHier);
                }
            }


            return qHiers;
        }

        /// <summary>
        /// Column counterpart of GetRowHierarchiesFromSection, with the same parsing and matching
        /// rules over ColumnHierarchies.
        /// </summary>
        public List<QueryHierarchy> GetColumnHierarchiesFromSection(ResultSection section)
        {
            List<QueryHierarchy> qHiers = new List<QueryHierarchy>();
            if (section == null)
                return qHiers;

            if (section.SectionIdentificationMode == SectionIdentificationMode.Indexes)
            {
                foreach (string index in section.SectionIdentificationQuery.Split(','))
                {
                    int parsedInt = -1;
                    if (Int32.TryParse(index.Trim('H'), out parsedInt))
                    {
                        qHiers.Add(this.ColumnHierarchies[parsedInt]);
                    }
                }
            }
            else
            {
                foreach (string name in section.SectionIdentificationQuery.Split(','))
                {
                    var qHier = ColumnHierarchies.Where(p => p.UniqueName.ToLower() == name.ToLower());
                    if (qHier != null)
                        qHiers.AddRange(qHier);
                }
            }


            return qHiers;
        }

        /// <summary>
        /// A null section or an empty Rows gives a new empty list. An empty identification query
        /// returns the live Rows list itself, so a caller that adds to or removes from the result
        /// changes this result's rows. Modes the switch does not list, such as None, give an empty
        /// list.
        /// </summary>
        public List<QueryRow> GetRowsFromSection(ResultSection section)
        {
            List<QueryRow> rows = new List<QueryRow>();
            if (section == null)
                return rows;

            if (Rows.Count == 0)
                return rows;

            if (String.IsNullOrEmpty(section.SectionIdentificationQuery))
            {
                return Rows;
            }

            switch (section.SectionIdentificationMode)
            {
                case SectionIdentificationMode.Indexes:
                    // Numbers are list positions, not Index values. Unparsable numbers and numbers
                    // past the end are skipped, and repeats add the row again.
                    foreach (string row in section.SectionIdentificationQuery.Split(','))
                    {
                        int parsedInt = -1;
                        if (Int32.TryParse(row, out parsedInt))
                        {
                            if (Rows.Count > parsedInt)
                                rows.Add(Rows[parsedInt]);
                        }
                    }
                    break;
                case SectionIdentificationMode.Tuples:
                    // Line breaks are removed first, then the text is split on "),(" and each part
                    // gets its outer parentheses back. For example, "([A].[x]),([A].[y])" splits
                    // into "([A].[x]" and "[A].[y])", which become "([A].[x])" and "([A].[y])" and
                    // are compared to row UniqueName case-insensitively.
                    string[] rep = {"),("};
                    foreach (string row in section.SectionIdentificationQuery.Replace(Environment.NewLine,"").Split(rep, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string tuple = row;
                        if (!tuple.StartsWith("("))
                            tuple = "(" + tuple;
                        if (!tuple.EndsWith(")"))
                            tuple = tuple + ")";

                        var qRows = Rows.Where(p => p.UniqueName.ToLower() == tuple.ToLower());
                        if (qRows != null)
                            rows.AddRange(qRows);
                    }
                    break;
                case SectionIdentificationMode.Members:
                    string[] conds = section.SectionIdentificationQuery.Split(',');
                    // The section's hierarchy is resolved to a position, and each comma-separated
                    // name is compared with the row member at that position, case-insensitively.
                    // The bound test stops a named or numeric hierarchy past the end from indexing
                    // out of range.
                    int hierIndex = EstablishHierarchyIndex(section.Hierarchy, RowHierarchies);
                    if (hierIndex < RowHierarchies.Count)
                    {
                        foreach (string s in conds)
                        {
                            var qRows = Rows.Where(p => p.Members[hierIndex].UniqueName.ToLower() == s.ToLower());
                            if (qRows != null)
                                rows.AddRange(qRows);
                        }
                    }
                    break;
                case SectionIdentificationMode.Levels:
                    string[] levelNames = section.SectionIdentificationQuery.Split(',');
                    int hierIndex2 = EstablishHierarchyIndex(section.Hierarchy, RowHierarchies);
                    if (hierIndex2 < RowHierarchies.Count)
                    {
                        foreach (string s in levelNames)
                        {
                            // Resolves the {b} and {t} tokens to real level names before comparing
                            // them with the member's LevelName.
                            string levelName = EstablishRowsLevelName(s, hierIndex2);
                            var qRows = Rows.Where(p => p.Members[hierIndex2].LevelName.ToLower() == levelName.ToLower());
                            if (qRows != null)
                                rows.AddRange(qRows);
                        }
                    }
                    break;
            }
            return rows;
        }

        /// <summary>
        /// "{b}" gives the level name of the first row whose member sits at the greatest
        /// LevelDepth, and "{t}" the name at the smallest depth; tokens are case-insensitive and
        /// any other text is returned unchanged. For example, with depths 0, 1, 2, "{b}" gives a
        /// depth-2 level name. It is only reached after GetRowsFromSection has returned on an empty
        /// Rows, so Max and Min always have input.
        /// </summary>
        private string EstablishRowsLevelName(string IDQuery, int HierIndex)
        {
            string levelName = string.Empty;
            switch (IDQuery.ToLower())
            {
                case "{b}":
                    int lowestLevel = Rows.Max(p => p.Members[HierIndex].LevelDepth);
                    var b = Rows.Where(r => r.Members[HierIndex].LevelDepth == lowestLevel).Select(r => r.Members[HierIndex].LevelName).First();
                    if (b != null)
                        levelName = b;
                    break;
                case "{t}":
                    int lowestLevel2 = Rows.Min(p => p.Members[HierIndex].LevelDepth);
                    var c = Rows.Where(r => r.Members[HierIndex].LevelDepth == lowestLevel2).Select(r => r.Members[HierIndex].LevelName).First();
                    if (c != null)
                        levelName = c;
                    break;
                default:
                    levelName = IDQuery;
                    break;
            }
            return levelName;
        }

        /// <summary>
        /// Mirrors GetRowsFromSection over Columns, with three differences: there is no early
        /// return for an empty Columns, Tuples mode does not remove line breaks, and Levels mode
        /// compares level names as written, without resolving {b} or {t}. An empty query returns
        /// the live Columns list.
        /// </summary>
        public List<QueryColumn> GetColumnsFromSection(ResultSection section)
        {
            List<QueryColumn> cols = new List<QueryColumn>();
            if (section == null)
                return cols;

            if (String.IsNullOrEmpty(section.SectionIdentificationQuery))
            {
                return Columns;
            }

            switch (section.SectionIdentificationMode)
            {
                case SectionIdentificationMode.Indexes:
                    foreach (string col in section.SectionIdentificationQuery.Split(','))
                    {
                        int parsedInt = -1;
                        if (Int32.TryParse(col, out parsedInt))
                        {
                            if (parsedInt < Columns.Count())
                                cols.Add(Columns[parsedInt]);
                        }
                    }
                    break;
                case SectionIdentificationMode.Tuples:
                    string[] rep = {"),("};
                    foreach (string tuple in section.SectionIdentificationQuery.Split(rep, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string newTuple = tuple;
                        if (!newTuple.StartsWith("("))
                            newTuple = "(" + newTuple;
                        if (!newTuple.EndsWith(")"))
                            newTuple = newTuple + ")";

                        var qCols = Columns.Where(p => p.UniqueName.ToLower() == newTuple.ToLower());
                        if (qCols != null)
                            cols.AddRange(qCols);
                    }
                    break;
                case SectionIdentificationMode.Members:
                    string[] conds = section.SectionIdentificationQuery.Split(',');
                    int hierIndex = EstablishHierarchyIndex(section.Hierarchy, ColumnHierarchies);
                    if (hierIndex < ColumnHierarchies.Count)
                    {
                        foreach (string s in conds)
                        {
                            var qCols = Columns.Where(p => p.Members[hierIndex].UniqueName.ToLower() == s.ToLower());
                            if (qCols != null)
                                cols.AddRange(qCols);
                        }
                    }
                    break;
                case SectionIdentificationMode.Levels:
                    string[] levelNames = section.SectionIdentificationQuery.Split(',');
                    int hierIndex2 = EstablishHierarchyIndex(section.Hierarchy, ColumnHierarchies);
                    if (hierIndex2 < ColumnHierarchies.Count)
                    {
                        foreach (string s in levelNames)
                        {
                            var qCols = Columns.Where(p => p.Members[hierIndex2].LevelName.ToLower() == s.ToLower());
                            if (qCols != null)
                                cols.AddRange(qCols);
                        }
                    }
                    break;

            }
            return cols;
        }

        /// <summary>
        /// A numeric HierID is returned as it stands, with no range check; callers guard it with a
        /// test against Count. Otherwise the name is matched case-insensitively first against
        /// hierarchy names with their square brackets trimmed, then against the full names. If
        /// nothing matches, the result is 0. For example, with "[Product]" and "[Date]", both
        /// "date" and "[Date]" give 1, while "Region" gives 0.
        /// </summary>
        public int EstablishHierarchyIndex(String HierID, List<QueryHierarchy> hierarchies)
        {
            int parseInt = -1;
            if (int.TryParse(HierID, out parseInt))
                return parseInt;
            QueryHierarchy h = hierarchies.Where(p => p.UniqueName.TrimStart('[').TrimEnd(']').ToLower() == HierID.ToLower()).FirstOrDefault();
            if (h != null)
                return hierarchies.IndexOf(h);

            h = hierarchies.Where(p => p.UniqueName.ToLower() == HierID.ToLower()).FirstOrDefault();
            if (h != null)
                return hierarchies.IndexOf(h);

            return 0;
        }

        /// <summary>
        /// One entry per row during a column sort. It pairs the row's Index before sorting with its
        /// position after sorting and the key being compared. NewRowIndex stays -1 until the sorted
        /// order is known.
        /// </summary>
        public class SortHelper
        {
            public SortHelper()
            {
                this.NewRowIndex = -1;
            }
            public int OldRowIndex { get; set; }
            public int NewRowIndex { get; set; }
            public object Value { get; set; }
        }

        internal class SortHelperStringComparer : IComparer<SortHelper>
        {
            private QueryResultSortOrder _sortOrder = QueryResultSortOrder.ASC;

            public SortHelperStringComparer(QueryResultSortOrder sortOrder)
            {
                this._sortOrder = sortOrder;
            }

            public int Compare(SortHelper sortHelper1, SortHelper sortHelper2)
            {
                // When either argument is null, the comparer reports 1.
                int res = 1;
                if (sortHelper1 != null && sortHelper2 != null)
                {
                    // A null Value compares as an empty string. The comparison is
                    // string.CompareTo, which is culture-aware, and DESC simply swaps the
                    // operands.
                    string val1 = sortHelper1.Value == null ? "" : sortHelper1.Value.ToString();
                    string val2 = sortHelper2.Value == null ? "" : sortHelper2.Value.ToString();

                    if (_sortOrder == QueryResultSortOrder.DESC)
                        res = val2.CompareTo(val1);
                    else
                        res = val1.CompareTo(val2);
                }
                return res;
            }
        }

        internal class SortHelperNumericComparer : IComparer<SortHelper>
        {
            private QueryResultSortOrder _sortOrder = QueryResultSortOrder.ASC;

            public SortHelperNumericComparer(QueryResultSortOrder sortOrder)
            {
                this._sortOrder = sortOrder;
            }

            public int Compare(SortHelper sortHelper1, SortHelper sortHelper2)
            {
                int res = 1;
                if (sortHelper1 != null && sortHelper2 != null)
                {
                    string val1 = sortHelper1.Value == null ? "" : sortHelper1.Value.ToString();
                    string val2 = sortHelper2.Value == null ? "" : sortHelper2.Value.ToString();
                    double a = 0;
                    double b = 0;
                    // Text that does not parse leaves the double at 0, so for example "abc" sorts
                    // as if it were 0.
                    double.TryParse(val1, out a);
                    double.TryParse(val2, out b);
                    if (_sortOrder == QueryResultSortOrder.DESC)
                        res = b.CompareTo(a);
                    else
                        res = a.CompareTo(b);
                }
                return res;
            }
        }

        internal class SortHelperDateComparer : IComparer<SortHelper>
        {
            private QueryResultSortOrder _sortOrder = QueryResultSortOrder.ASC;

            public SortHelperDateComparer(QueryResultSortOrder sortOrder)
            {
                this._sortOrder = sortOrder;
            }

            public int Compare(SortHelper sortHelper1, SortHelper sortHelper2)
            {
                int res = 1;
                if (sortHelper1 != null && sortHelper2 != null)
                {
                    string val1 = sortHelper1.Value == null ? "" : sortHelper1.Value.ToString();
                    string val2 = sortHelper2.Value == null ? "" : sortHelper2.Value.ToString();
                    DateTime a = DateTime.MinValue;
                    DateTime b = DateTime.MinValue;
                    // Text that does not parse leaves DateTime.MinValue, which sorts first in
                    // ascending order.
                    DateTime.TryParse(val1, out a);
                    DateTime.TryParse(val2, out b);
                    if (_sortOrder == QueryResultSortOrder.DESC)
                        res = b.CompareTo(a);
                    else
                        res = a.CompareTo(b);
                }
                return res;
            }
        }

        internal class QueryRowIndexComparer : IComparer<QueryRow>
        {
            private QueryResultSortOrder _sortOrder = QueryResultSortOrder.ASC;

            public QueryRowIndexComparer(QueryResultSortOrder sortOrder)
            {
                this._sortOrder = sortOrder;
            }

            /// <summary>
            /// Orders rows by their Index value; DESC swaps the operands.
            /// </summary>
            public int Compare(QueryRow queryRow1, QueryRow queryRow2)
            {
                int res = 1;
                if (queryRow1 != null && queryRow2 != null)
                {
                    if (_sortOrder == QueryResultSortOrder.DESC)
                        res = queryRow2.Index.CompareTo(queryRow1.Index);
                    else
                        res = queryRow1.Index.CompareTo(queryRow2.Index);
                }
                return res;
            }
        }


        internal class QueryRowCaptionComparer : IComparer<QueryRow>
        {
            private QueryResultSortOrder _sortOrder = QueryResultSortOrder.ASC;

            public QueryRowCaptionComparer(QueryResultSortOrder sortOrder)
            {
                this._sortOrder = sortOrder;
            }

            /// <summary>
            /// Culture-aware string comparison of captions; DESC swaps the operands.
            /// </summary>
            public int Compare(QueryRow queryRow1, QueryRow queryRow2)
            {
                int res = 1;
                if (queryRow1 != null && queryRow2 != null)
                {
                    if (_sortOrder == QueryResultSortOrder.DESC)
                        res = (queryRow2.Caption).CompareTo(queryRow1.Caption);
                    else
                        res = (queryRow1.Caption).CompareTo(queryRow2.Caption);
                }
                return res;
            }
        }

        internal class QueryRowCaptionAsNumericComparer : IComparer<QueryRow>
        {
            private QueryResultSortOrder _sortOrder = QueryResultSortOrder.ASC;

            public QueryRowCaptionAsNumericComparer(QueryResultSortOrder sortOrder)
            {
                this._sortOrder = sortOrder;
            }

            /// <summary>
            /// A caption that does not parse counts as 0. SortRowsByCaption only picks this
            /// comparer when every caption parses.
            /// </summary>
            public int Compare(QueryRow queryRow1, QueryRow queryRow2)
            {
                int res = 1;
                if (queryRow1 != null && queryRow2 != null)
                {
                    double number1 = 0;
                    double.TryParse(queryRow1.Caption, out number1);
                    double number2 = 0;
                    double.TryParse(queryRow2.Caption, out number2);
                    if (_sortOrder == QueryResultSortOrder.DESC)
                        res = number2.CompareTo(number1);
                    else
                        res = number1.CompareTo(number2);
                }
                return res;
            }
        }




        /// <summary>
        /// Reorders the rows by the cells in column qCol. Every row must have a cell in that
        /// column, because GetQueryCell's result is dereferenced at once. The steps run in a fixed
        /// order: pick the key type, sort the helpers, assign the new positions as row Index
        /// values, remap cell Y, drop the cache, and finally reorder Rows by Index. A null column
        /// leaves everything unchanged.
        /// </summary>
        private void Sort(QueryResultSortOrder sortOrder, QueryColumn qCol)
        {
            if (qCol == null)
                return;

            List<SortHelper> helpers = new List<SortHelper>();
            foreach (QueryRow qrow in Rows)
            {
                SortHelper helper = new SortHelper();
                helper.OldRowIndex = qrow.Index;
                helper.Value = GetQueryCell(qrow.Index, qCol.Index).FormattedValue;
                helpers.Add(helper);
            }

            bool onlyNumbers = true;
            bool onlyDateTime = true;

            // The column is numeric unless some cell has no raw Value but shows non-empty text;
            // blank cells do not spoil it, and a column with no cells counts as numeric.
            var qCells = Cells.Where(p => p.X == qCol.Index);

            foreach (QueryCell qCell in qCells)
            {
                if (qCell.Value == null && !string.IsNullOrEmpty(qCell.FormattedValue))
                {
                    onlyNumbers = false;
                    break;
                }
            }
            // The date check only runs for non-numeric columns, and passes only if no cell has a
            // raw Value and every formatted text parses as a DateTime.
            if (!onlyNumbers)
            {
                foreach (QueryCell qCell in qCells)
                {
                    DateTime temp;
                    if (qCell.Value != null)
                    {
                        onlyDateTime = false;
                        break;
                    }
                    else if (qCell.Value == null && !DateTime.TryParse(qCell.FormattedValue, out temp))
                    {
                        onlyDateTime = false;
                        break;
                    }
                }
            }
            if (onlyNumbers)
            {
                // Numbers sort by the cells' values: formatted text such as "$1,200.50" or "12 %"
                // does not parse as a number.
                helpers.ForEach(h => h.Value = GetQueryCell(h.OldRowIndex, qCol.Index).Value);
                // The numeric comparer turns Value back into text and parses it again in the
                // current culture, so a Value of 1200.5 compares as 1200.5.
                helpers.Sort(new SortHelperNumericComparer(sortOrder));
            }
            else if (onlyDateTime)
                helpers.Sort(new SortHelperDateComparer(sortOrder));
            else
                helpers.Sort(new SortHelperStringComparer(sortOrder));

            // A helper's position after sorting becomes its row's new Index. List.Sort is not
            // stable, so rows with equal keys may trade places.
            for (int i = 0; i < helpers.Count; i++)
            {
                helpers[i].NewRowIndex = i;
            }

            // j stands for an old Index value and is also used as the list position. This relies
            // on Rows[j].Index being j before the sort.
            int j = 0;
            while (j < Rows.Count)
            {
                SortHelper sh = helpers.Where(p => p.OldRowIndex == j).FirstOrDefault();
                if (sh != null)
                {
                    Rows[j].Index = sh.NewRowIndex;
                }
                j++;
            }


            // Each cell's Y follows its row from the old Index to the new one, using a linear
            // search of the helpers for each cell.
            foreach (QueryCell qc in Cells)
            {
                SortHelper sh = helpers.Where(p => p.OldRowIndex == qc.Y).FirstOrDefault();
                if (sh != null)
                {
                    qc.Y = sh.NewRowIndex;
                }
            }
            // For example, sorting values 5, 1, 3 in ascending order gives old rows 0, 1, 2 the
            // new indexes 2, 0, 1. Cells move with their rows, the cache is dropped, and the list
            // is then reordered to match.
            _cellsArray = null;
            this.SortRowsByIndex(QueryResultSortOrder.ASC);
            return;
        }
    }
}
