/*
 * Holds the serializable settings of a table presenter: lists of column and row header column
 * definitions, two result sections for excluded rows and columns, and flat colour, font, layout
 * and behaviour values. Every setter stores a value only when it differs from the current one,
 * then calls RaisePropertyChanged with the property's name. The two lists, and any excluded
 * section assigned through its setter, relay their own change events under the owning property's
 * name, so one listener on the presenter also sees edits made inside them. Clone builds on
 * base.Clone() and gives the copy fresh lists and sections filled with per-item clones. Copy
 * round-trips the object through its XML mapping and assigns a new ID. ApplyConfigs reads stored
 * table settings against the values of a newly constructed presenter.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using ObjectType = LannoRio.Pellalix.Engine.General.ObjectType;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A table of the query result: column and row header definitions, excluded rows and columns,
    /// and the grid's colours, fonts and behaviour.
    /// </summary>
    public class TablePresenter : BasePresenter
    {
        /// <summary>
        /// Null until the getter or setter supplies a list; read it through the property so the
        /// lazy creation and the event wiring both happen.
        /// </summary>
        private ObservableCollectionEx<TableColumnDefinition> _tableColumnDefinitions;
        private ObservableCollectionEx<TableRowHeaderColumnDefinition> _tableRowHeaderColumnDefinitions;
        /// <summary>
        /// Null until first read or assignment; the getters build default sections that pick rows
        /// or columns by index.
        /// </summary>
        private ResultSection _excludedRowsSection;
        private ResultSection _excludedColumnsSection;
        /// <summary>
        /// Colours are kept as plain strings with no parsing or validation here, and each starts
        /// empty; for the colours that ApplyConfigs reads, that empty value is the baseline it
        /// compares against.
        /// </summary>
        private string _alternatingRowBackground = string.Empty;
        private string _borderBrush = string.Empty;
        private string _bottomRightCellBackground = string.Empty;
        private string _cellForeground = string.Empty;
        private string _columnHeaderBackground = string.Empty;
        private string _columnHeaderSelectedBackground = string.Empty;
        private string _cursorBackground = string.Empty;
        private string _gridLinesBrush = string.Empty;
        private string _headerForeground = string.Empty;
        private string _headerGridLinesBrush = string.Empty;
        private string _rowBackground = string.Empty;
        private string _rowHeaderBackground = string.Empty;
        private string _rowHeaderSelectedBackground = string.Empty;
        private string _rowHoverBackground = string.Empty;
        private string _selectionBackground = string.Empty;
        private string _selectionForeground = string.Empty;
        private string _topLeftCellBackground = string.Empty;
        /// <summary>
        /// These initial values double as ApplyConfigs' baseline, because it builds a new
        /// TablePresenter to read them: headers, sorting, drilldown and the click-action icon start
        /// on, and the other flags in this group start off.
        /// </summary>
        private bool _showColumnHeaders = true;
        private bool _showRowHeaders = true;
        private bool _showRowCounter;
        private bool _sortEnabled = true;
        private bool _drilldownEnabled = true;
        private bool _preventIndent;
        private bool _autoHeightRows;
        private bool _clickActionIconEnabled = true;
        private bool _enableClickActionAnywhereOnRow;
        private bool _disableRowSpan;
        private bool _enableRowGrouping;
        private bool _enableColumnMenus;
        private bool _enableColumnFilters;
        private string _fontFamily = string.Empty;
        /// <summary>
        /// Three independent sizes, each starting at 11, which is also the baseline value in
        /// ApplyConfigs.
        /// </summary>
        private int _fontSize = 11;
        private int _rowHeaderFontSize = 11;
        private int _columnHeaderFontSize = 11;
        private int _fixedRowHeight;
        /// <summary>
        /// The only string setting that starts non-empty: "1", kept as text.
        /// </summary>
        private string _borderThickness = "1";
        private string _cellPadding = string.Empty;
        private string _printWidth = string.Empty;
        /// <summary>
        /// Enum starting values are all grid lines and row selection; like the other initial values
        /// they form the ApplyConfigs baseline.
        /// </summary>
        private PellalixGridLinesVisibility _gridLinesVisibility = PellalixGridLinesVisibility.All;
        private PellalixGridSelectionMode _selectionMode = PellalixGridSelectionMode.Row;
        private bool _selectRowOnStartup;
        private bool _selectRowOnUpdate;
        private string _columns = string.Empty;
        private string _columnsHtml = string.Empty;
        /// <summary>
        /// Nullable, so null is a value of its own, and the field starts null.
        /// </summary>
        private int? _numberOfVisibleColumnHeaderLevels;
        private AlternativeAxesMode _alternativeAxesMode = AlternativeAxesMode.PopUp;

        /// <summary>
        /// Parameterless, which XmlSerializer requires to create the instance Copy deserializes
        /// into.
        /// </summary>
        public TablePresenter()
        {
            // These base-class values are assigned on every construction, including the throwaway
            // instance in ApplyConfigs and the instance created during deserialization in Copy,
            // before the stored members are filled in.
            Caption = "Table";
            PresenterType = PresenterType.Table;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.TablePresenter;
        }

        [XmlArray("TableColumnDefinitions")]
        public ObservableCollectionEx<TableColumnDefinition> TableColumnDefinitions
        {
            get
            {
                // Lazy creation means a read never returns null, and the handlers are attached at
                // the moment the list is built; later reads reuse the same list.
                if (_tableColumnDefinitions == null)
                {
                    _tableColumnDefinitions = new ObservableCollectionEx<TableColumnDefinition>();
                    _tableColumnDefinitions.CollectionChanged += _tableColumnDefinitions_CollectionChanged;
                    _tableColumnDefinitions.PropertyChanged += _tableColumnDefinitions_PropertyChanged;
                }
                return _tableColumnDefinitions;
            }
            set
            {
                // Compares by reference: assigning the list already held does nothing, while any
                // other list, even one with the same items, replaces it and raises the change.
                if (_tableColumnDefinitions != value)
                {
                    _tableColumnDefinitions = value;
                    // The assigned list must not be null, because it is dereferenced to attach the
                    // handlers. Handlers are attached to each newly assigned list, so a list set
                    // here, as Clone does, relays its events just like a lazily built one.
                    _tableColumnDefinitions.CollectionChanged += _tableColumnDefinitions_CollectionChanged;
                    _tableColumnDefinitions.PropertyChanged += _tableColumnDefinitions_PropertyChanged;
                    RaisePropertyChanged("TableColumnDefinitions");
                }
            }
        }

        /// <summary>
        /// Relays any PropertyChanged from the list, whatever property it names, as a change of
        /// TableColumnDefinitions; the sender and the event details are dropped.
        /// </summary>
        private void _tableColumnDefinitions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("TableColumnDefinitions");
        }

        /// <summary>
        /// Adds, removes, moves, replaces and resets of the list arrive here and are raised under
        /// the same property name, so a listener on the presenter sees edits to the list's
        /// contents.
        /// </summary>
        private void _tableColumnDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("TableColumnDefinitions");
        }

        [XmlArray("TableRowHeaderColumnDefinitions")]
        public ObservableCollectionEx<TableRowHeaderColumnDefinition> TableRowHeaderColumnDefinitions
        {
            get
            {
                // Same lazy pattern as TableColumnDefinitions, with its own pair of handlers that
                // raise TableRowHeaderColumnDefinitions.
                if (_tableRowHeaderColumnDefinitions == null)
                {
                    _tableRowHeaderColumnDefinitions = new ObservableCollectionEx<TableRowHeaderColumnDefinition>();
                    _tableRowHeaderColumnDefinitions.CollectionChanged += _tableRowHeaderColumnDefinitions_CollectionChanged;
                    _tableRowHeaderColumnDefinitions.PropertyChanged += _tableRowHeaderColumnDefinitions_PropertyChanged;
                }
                return _tableRowHeaderColumnDefinitions;
            }
            set
            {
                // Reference check as for the column list; the old list is replaced as a whole.
                if (_tableRowHeaderColumnDefinitions != value)
                {
                    _tableRowHeaderColumnDefinitions = value;
                    // As with the column list, the value must be non-null because it is
                    // dereferenced here to attach the handlers.
                    _tableRowHeaderColumnDefinitions.CollectionChanged += _tableRowHeaderColumnDefinitions_CollectionChanged;
                    _tableRowHeaderColumnDefinitions.PropertyChanged += _tableRowHeaderColumnDefinitions_PropertyChanged;
                    RaisePropertyChanged("TableRowHeaderColumnDefinitions");
                }
            }
        }

        /// <summary>
        /// Forwards PropertyChanged from the row header list under the presenter's own property
        /// name.
        /// </summary>
        private void _tableRowHeaderColumnDefinitions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("TableRowHeaderColumnDefinitions");
        }

        /// <summary>
        /// Additions, removals and resets of the row header list surface as
        /// TableRowHeaderColumnDefinitions.
        /// </summary>
        private void _tableRowHeaderColumnDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("TableRowHeaderColumnDefinitions");
        }

        [XmlElement("ExcludedRows")]
        public ResultSection ExcludedRows
        {
            get
            {
                // Built on first read with Source Row and SectionIdentificationMode Indexes, so an
                // untouched presenter identifies excluded rows by index. No handler is attached on
                // this path; relaying comes from the setter's subscription.
                if (_excludedRowsSection == null)
                {
                    _excludedRowsSection = new ResultSection() {Source = SectionSource.Row, SectionIdentificationMode = SectionIdentificationMode.Indexes};

                }
                return _excludedRowsSection;
            }
            set
            {
                // Reference comparison: reassigning the same section object does nothing and does
                // not subscribe again.
                if (_excludedRowsSection != value)
                {
                    _excludedRowsSection = value;
                    // The value must be non-null; from here on, changes it reports are raised as
                    // ExcludedRows.
                    _excludedRowsSection.PropertyChanged += _excludedRowsSection_PropertyChanged;
                    // Whatever source the assigned section carries, the row exclusion keeps Source
                    // Row; for example, a section assigned with Source Column is switched to Row.
                    // SectionIdentificationMode is left as given, so an assigned section can use a
                    // mode other than Indexes.
                    if (_excludedRowsSection.Source != SectionSource.Row)
                    {
                        _excludedRowsSection.Source = SectionSource.Row;
                    }
                    RaisePropertyChanged("ExcludedRows");
                }
            }
        }

        [XmlElement("ExcludedColumns")]
        public ResultSection ExcludedColumns
        {
            get
            {
                if (_excludedColumnsSection == null)
                {
                    // Mirror of ExcludedRows with SectionSource.Column: the first read yields an
                    // index-based column section.
                    _excludedColumnsSection = new ResultSection() { Source = SectionSource.Column, SectionIdentificationMode = SectionIdentificationMode.Indexes};

                }
                return _excludedColumnsSection;
            }
            set
            {
                // Reference comparison, as for ExcludedRows.
                if (_excludedColumnsSection != value)
                {
                    _excludedColumnsSection = value;
                    _excludedColumnsSection.PropertyChanged += _excludedColumnsSection_PropertyChanged;
                    if (_excludedColumnsSection.Source != SectionSource.Column)
                    {
                        // Coerces any assigned section to Column, so a section set here by Clone
                        // or any other caller is a column section whatever source it held.
                        _excludedColumnsSection.Source = SectionSource.Column;
                    }
                    RaisePropertyChanged("ExcludedColumns");
                }
            }
        }

        /// <summary>
        /// Any property change that the assigned column section reports is raised as
        /// ExcludedColumns.
        /// </summary>
        private void _excludedColumnsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExcludedColumns");
        }

        /// <summary>
        /// Any property change that the assigned row section reports is raised as ExcludedRows.
        /// </summary>
        private void _excludedRowsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExcludedRows");
        }

        /// <summary>
        /// Each colour property follows one pattern: it stores the value and raises PropertyChanged
        /// with its name only when the string differs by ordinal comparison. Null is accepted and
        /// stored in place of the empty start value, and the getter then returns null.
        /// </summary>
        [XmlAttribute("AlternatingRowBackground")]
        public string AlternatingRowBackground
        {
            get { return _alternatingRowBackground; }
            set
            {
                if (_alternatingRowBackground != value)
                {
                    _alternatingRowBackground = value;
                    RaisePropertyChanged("AlternatingRowBackground");
                }
            }
        }

        [XmlAttribute("BorderBrush")]
        public string BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                if (_borderBrush != value)
                {
                    _borderBrush = value;
                    RaisePropertyChanged("BorderBrush");
                }
            }
        }

        /// <summary>
        /// BottomRightCellBackground, TopLeftCellBackground, ColumnHeaderSelectedBackground,
        /// CursorBackground, HeaderGridLinesBrush, RowHeaderSelectedBackground, RowHoverBackground
        /// and SelectionForeground are not read in ApplyConfigs, so they hold only what is assigned
        /// or deserialized.
        /// </summary>
        [XmlAttribute("BottomRightCellBackground")]
        public string BottomRightCellBackground
        {
            get { return _bottomRightCellBackground; }
            set
            {
                if (_bottomRightCellBackground != value)
                {
                    _bottomRightCellBackground = value;
                    RaisePropertyChanged("BottomRightCellBackground");
                }
            }
        }

        [XmlAttribute("CellForeground")]
        public string CellForeground
        {
            get { return _cellForeground; }
            set
            {
                if (_cellForeground != value)
                {
                    _cellForeground = value;
                    RaisePropertyChanged("CellForeground");
                }
            }
        }

        [XmlAttribute("ColumnHeaderBackground")]
        public string ColumnHeaderBackground
        {
            get { return _columnHeaderBackground; }
            set
            {
                if (_columnHeaderBackground != value)
                {
                    _columnHeaderBackground = value;
                    RaisePropertyChanged("ColumnHeaderBackground");
                }
            }
        }

        [XmlAttribute("ColumnHeaderSelectedBackground")]
        public string ColumnHeaderSelectedBackground
        {
            get { return _columnHeaderSelectedBackground; }
            set
            {
                if (_columnHeaderSelectedBackground != value)
                {
                    _columnHeaderSelectedBackground = value;
                    RaisePropertyChanged("ColumnHeaderSelectedBackground");
                }
            }
        }

        [XmlAttribute("CursorBackground")]
        public string CursorBackground
        {
            get { return _cursorBackground; }
            set
            {
                if (_cursorBackground != value)
                {
                    _cursorBackground = value;
                    RaisePropertyChanged("CursorBackground");
                }
            }
        }

        [XmlAttribute("GridLinesBrush")]
        public string GridLinesBrush
        {
            get { return _gridLinesBrush; }
            set
            {
                if (_gridLinesBrush != value)
                {
                    _gridLinesBrush = value;
                    RaisePropertyChanged("GridLinesBrush");
                }
            }
        }

        [XmlAttribute("HeaderForeground")]
        public string HeaderForeground
        {
            get { return _headerForeground; }
            set
            {
                if (_headerForeground != value)
                {
                    _headerForeground = value;
                    RaisePropertyChanged("HeaderForeground");
                }
            }
        }

        [XmlAttribute("HeaderGridLinesBrush")]
        public string HeaderGridLinesBrush
        {
            get { return _headerGridLinesBrush; }
            set
            {
                if (_headerGridLinesBrush != value)
                {
                    _headerGridLinesBrush = value;
                    RaisePropertyChanged("HeaderGridLinesBrush");
                }
            }
        }

        [XmlAttribute("RowBackground")]
        public string RowBackground
        {
            get { return _rowBackground; }
            set
            {
                if (_rowBackground != value)
                {
                    _rowBackground = value;
                    RaisePropertyChanged("RowBackground");
                }
            }
        }

        [XmlAttribute("RowHeaderBackground")]
        public string RowHeaderBackground
        {
            get { return _rowHeaderBackground; }
            set
            {
                if (_rowHeaderBackground != value)
                {
                    _rowHeaderBackground = value;
                    RaisePropertyChanged("RowHeaderBackground");
                }
            }
        }

        [XmlAttribute("RowHeaderSelectedBackground")]
        public string RowHeaderSelectedBackground
        {
            get { return _rowHeaderSelectedBackground; }
            set
            {
                if (_rowHeaderSelectedBackground != value)
                {
                    _rowHeaderSelectedBackground = value;
                    RaisePropertyChanged("RowHeaderSelectedBackground");
                }
            }
        }

        [XmlAttribute("RowHoverBackground")]
        public string RowHoverBackground
        {
            get { return _rowHoverBackground; }
            set
            {
                if (_rowHoverBackground != value)
                {
                    _rowHoverBackground = value;
                    RaisePropertyChanged("RowHoverBackground");
                }
            }
        }

        [XmlAttribute("SelectionBackground")]
        public string SelectionBackground
        {
            get { return _selectionBackground; }
            set
            {
                if (_selectionBackground != value)
                {
                    _selectionBackground = value;
                    RaisePropertyChanged("SelectionBackground");
                }
            }
        }

        [XmlAttribute("SelectionForeground")]
        public string SelectionForeground
        {
            get { return _selectionForeground; }
            set
            {
                if (_selectionForeground != value)
                {
                    _selectionForeground = value;
                    RaisePropertyChanged("SelectionForeground");
                }
            }
        }

        [XmlAttribute("TopLeftCellBackground")]
        public string TopLeftCellBackground
        {
            get { return _topLeftCellBackground; }
            set
            {
                if (_topLeftCellBackground != value)
                {
                    _topLeftCellBackground = value;
                    RaisePropertyChanged("TopLeftCellBackground");
                }
            }
        }

        /// <summary>
        /// Starts true; the bool setters raise only on a real flip, so assigning the current value
        /// raises nothing.
        /// </summary>
        [XmlAttribute("ShowColumnHeaders")]
        public bool ShowColumnHeaders
        {
            get { return _showColumnHeaders; }
            set
            {
                if (_showColumnHeaders != value)
                {
                    _showColumnHeaders = value;
                    RaisePropertyChanged("ShowColumnHeaders");
                }
            }
        }

        [XmlAttribute("ShowRowHeaders")]
        public bool ShowRowHeaders
        {
            get { return _showRowHeaders; }
            set
            {
                if (_showRowHeaders != value)
                {
                    _showRowHeaders = value;
                    RaisePropertyChanged("ShowRowHeaders");
                }
            }
        }

        [XmlAttribute("ShowRowCounter")]
        public bool ShowRowCounter
        {
            get { return _showRowCounter; }
            set
            {
                if (_showRowCounter != value)
                {
                    _showRowCounter = value;
                    RaisePropertyChanged("ShowRowCounter");
                }
            }
        }

        [XmlAttribute("SortEnabled")]
        public bool SortEnabled
        {
            get { return _sortEnabled; }
            set
            {
                if (_sortEnabled != value)
                {
                    _sortEnabled = value;
                    RaisePropertyChanged("SortEnabled");
                }
            }
        }

        [XmlAttribute("DrilldownEnabled")]
        public bool DrilldownEnabled
        {
            get { return _drilldownEnabled; }
            set
            {
                if (_drilldownEnabled != value)
                {
                    _drilldownEnabled = value;
                    RaisePropertyChanged("DrilldownEnabled");
                }
            }
        }

        [XmlAttribute("PreventIndent")]
        public bool PreventIndent
        {
            get { return _preventIndent; }
            set
            {
                if (_preventIndent != value)
                {
                    _preventIndent = value;
                    RaisePropertyChanged("PreventIndent");
                }
            }
        }

        [XmlAttribute("AutoHeightRows")]
        public bool AutoHeightRows
        {
            get { return _autoHeightRows; }
            set
            {
                if (_autoHeightRows != value)
                {
                    _autoHeightRows = value;
                    RaisePropertyChanged("AutoHeightRows");
                }
            }
        }

        [XmlAttribute("ClickActionIconEnabled")]
        public bool ClickActionIconEnabled
        {
            get { return _clickActionIconEnabled; }
            set
            {
                if (_clickActionIconEnabled != value)
                {
                    _clickActionIconEnabled = value;
                    RaisePropertyChanged("ClickActionIconEnabled");
                }
            }
        }

        [XmlAttribute("EnableClickActionAnywhereOnRow")]
        public bool EnableClickActionAnywhereOnRow
        {
            get { return _enableClickActionAnywhereOnRow; }
            set
            {
                if (_enableClickActionAnywhereOnRow != value)
                {
                    _enableClickActionAnywhereOnRow = value;
                    RaisePropertyChanged("EnableClickActionAnywhereOnRow");
                }
            }
        }

        [XmlAttribute("DisableRowSpan")]
        public bool DisableRowSpan
        {
            get { return _disableRowSpan; }
            set
            {
                if (_disableRowSpan != value)
                {
                    _disableRowSpan = value;
                    RaisePropertyChanged("DisableRowSpan");
                }
            }
        }

        [XmlAttribute("EnableRowGrouping")]
        public bool EnableRowGrouping
        {
            get { return _enableRowGrouping; }
            set
            {
                if (_enableRowGrouping != value)
                {
                    _enableRowGrouping = value;
                    RaisePropertyChanged("EnableRowGrouping");
                }
            }
        }

        [XmlAttribute("EnableColumnMenus")]
        public bool EnableColumnMenus
        {
            get { return _enableColumnMenus; }
            set
            {
                if (_enableColumnMenus != value)
                {
                    _enableColumnMenus = value;
                    RaisePropertyChanged("EnableColumnMenus");
                }
            }
        }

        [XmlAttribute("EnableColumnFilters")]
        public bool EnableColumnFilters
        {
            get { return _enableColumnFilters; }
            set
            {
                if (_enableColumnFilters != value)
                {
                    _enableColumnFilters = value;
                    RaisePropertyChanged("EnableColumnFilters");
                }
            }
        }

        /// <summary>
        /// Starts empty and, unlike the font sizes, is not read in ApplyConfigs.
        /// </summary>
        [XmlAttribute("FontFamily")]
        public string FontFamily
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

        /// <summary>
        /// No range check: zero, negative or very large sizes are stored as given and raise a
        /// change like any other value.
        /// </summary>
        [XmlAttribute("FontSize")]
        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    RaisePropertyChanged("FontSize");
                }
            }
        }

        [XmlAttribute("RowHeaderFontSize")]
        public int RowHeaderFontSize
        {
            get { return _rowHeaderFontSize; }
            set
            {
                if (_rowHeaderFontSize != value)
                {
                    _rowHeaderFontSize = value;
                    RaisePropertyChanged("RowHeaderFontSize");
                }
            }
        }

        [XmlAttribute("ColumnHeaderFontSize")]
        public int ColumnHeaderFontSize
        {
            get { return _columnHeaderFontSize; }
            set
            {
                if (_columnHeaderFontSize != value)
                {
                    _columnHeaderFontSize = value;
                    RaisePropertyChanged("ColumnHeaderFontSize");
                }
            }
        }

        /// <summary>
        /// Starts at 0 and is stored without validation, like the font sizes.
        /// </summary>
        [XmlAttribute("FixedRowHeight")]
        public int FixedRowHeight
        {
            get { return _fixedRowHeight; }
            set
            {
                if (_fixedRowHeight != value)
                {
                    _fixedRowHeight = value;
                    RaisePropertyChanged("FixedRowHeight");
                }
            }
        }

        /// <summary>
        /// Thickness, padding and print width are free text rather than numbers; any string is
        /// stored unchecked.
        /// </summary>
        [XmlAttribute("BorderThickness")]
        public string BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                if (_borderThickness != value)
                {
                    _borderThickness = value;
                    RaisePropertyChanged("BorderThickness");
                }
            }
        }

        [XmlAttribute("CellPadding")]
        public string CellPadding
        {
            get { return _cellPadding; }
            set
            {
                if (_cellPadding != value)
                {
                    _cellPadding = value;
                    RaisePropertyChanged("CellPadding");
                }
            }
        }

        [XmlAttribute("PrintWidth")]
        public string PrintWidth
        {
            get { return _printWidth; }
            set
            {
                if (_printWidth != value)
                {
                    _printWidth = value;
                    RaisePropertyChanged("PrintWidth");
                }
            }
        }

        /// <summary>
        /// Enum setters compare underlying values, so a number cast into the enum that matches no
        /// named member is still stored and raised.
        /// </summary>
        [XmlAttribute("GridLinesVisibility")]
        public PellalixGridLinesVisibility GridLinesVisibility
        {
            get { return _gridLinesVisibility; }
            set
            {
                if (_gridLinesVisibility != value)
                {
                    _gridLinesVisibility = value;
                    RaisePropertyChanged("GridLinesVisibility");
                }
            }
        }

        [XmlAttribute("SelectionMode")]
        public PellalixGridSelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                if (_selectionMode != value)
                {
                    _selectionMode = value;
                    RaisePropertyChanged("SelectionMode");
                }
            }
        }

        /// <summary>
        /// Neither start-up nor update row selection is read in ApplyConfigs; both start false.
        /// </summary>
        [XmlAttribute("SelectRowOnStartup")]
        public bool SelectRowOnStartup
        {
            get { return _selectRowOnStartup; }
            set
            {
                if (_selectRowOnStartup != value)
                {
                    _selectRowOnStartup = value;
                    RaisePropertyChanged("SelectRowOnStartup");
                }
            }
        }

        [XmlAttribute("SelectRowOnUpdate")]
        public bool SelectRowOnUpdate
        {
            get { return _selectRowOnUpdate; }
            set
            {
                if (_selectRowOnUpdate != value)
                {
                    _selectRowOnUpdate = value;
                    RaisePropertyChanged("SelectRowOnUpdate");
                }
            }
        }

        /// <summary>
        /// The expand columns, as text.
        /// </summary>
        [XmlAttribute("Columns")]
        public string Columns
        {
            // Stored and raised like the other strings; nothing in this class reads it or relates
            // it to ColumnsHtml.
            get { return _columns; }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    RaisePropertyChanged("Columns");
                }
            }
        }

        /// <summary>
        /// The query based columns, as HTML; when not empty they overwrite the expand columns.
        /// </summary>
        [XmlAttribute("ColumnsHtml")]
        public string ColumnsHtml
        {
            // This class keeps both values side by side; neither setter clears or changes the
            // other.
            get { return _columnsHtml; }
            set
            {
                if (_columnsHtml != value)
                {
                    _columnsHtml = value;
                    RaisePropertyChanged("ColumnsHtml");
                }
            }
        }

        /// <summary>
        /// An element rather than an attribute, because XmlSerializer cannot map a nullable value
        /// type to an XML attribute.
        /// </summary>
        [XmlElement("NumberOfVisibleColumnHeaderLevels")]
        public int? NumberOfVisibleColumnHeaderLevels
        {
            get { return _numberOfVisibleColumnHeaderLevels; }
            set
            {
                // Lifted comparison: null against 3, or 0 against null, counts as a change and
                // raises it; null against null does not.
                if (_numberOfVisibleColumnHeaderLevels != value)
                {
                    _numberOfVisibleColumnHeaderLevels = value;
                    RaisePropertyChanged("NumberOfVisibleColumnHeaderLevels");
                }
            }
        }

        /// <summary>
        /// Starts at PopUp, the baseline ApplyConfigs compares against.
        /// </summary>
        [XmlAttribute("AlternativeAxesMode")]
        public AlternativeAxesMode AlternativeAxesMode
        {
            get { return _alternativeAxesMode; }
            set
            {
                if (_alternativeAxesMode != value)
                {
                    _alternativeAxesMode = value;
                    RaisePropertyChanged("AlternativeAxesMode");
                }
            }
        }

        /// <summary>
        /// Copies through base.Clone(), then gives the copy its own column and row header
        /// definitions and excluded sections.
        /// </summary>
        public override object Clone()
        {
            // If base.Clone() yields something other than a TablePresenter, the cast gives null,
            // which is returned at once without touching the nested members.
            var copy = base.Clone() as TablePresenter;
            if (copy == null)
            {
                return copy;
            }

            // The new list goes through the setter first, which attaches the copy's handlers, so
            // each Add below also raises TableColumnDefinitions on the copy.
            copy.TableColumnDefinitions = new ObservableCollectionEx<TableColumnDefinition>();
            // Reading the source's property creates an empty list on the source if it had none, so
            // cloning an untouched presenter gives both objects an empty list. Each item's own
            // Clone is cast back to TableColumnDefinition; a clone of any other type would be
            // added as null.
            foreach (var columnDefinition in TableColumnDefinitions)
            {
                copy.TableColumnDefinitions.Add(columnDefinition.Clone() as TableColumnDefinition);
            }
            // Same steps for the row header definitions: a fresh list assigned through the setter,
            // then one clone per source item, in source order.
            copy.TableRowHeaderColumnDefinitions = new ObservableCollectionEx<TableRowHeaderColumnDefinition>();
            foreach (var rowHeaderColumnDefinition in TableRowHeaderColumnDefinitions)
            {
                copy.TableRowHeaderColumnDefinitions.Add(rowHeaderColumnDefinition.Clone() as TableRowHeaderColumnDefinition);
            }
            // Reading ExcludedRows on the source builds the default index-based section if none
            // exists yet; the clone is then assigned through the setter, which subscribes the copy
            // to it and forces Source to Row.
            copy.ExcludedRows = ExcludedRows.Clone() as ResultSection;
            // Likewise for columns: the setter subscribes the copy and forces Source to Column on
            // the cloned section.
            copy.ExcludedColumns = ExcludedColumns.Clone() as ResultSection;
            // The copy now owns its own lists and sections, each wired to the copy's handlers
            // rather than the source's.
            return copy;
        }

        /// <summary>
        /// Applies the table settings (ObjectType TablePresenter, keyed by the presenter's ID) under
        /// the names the designer's table settings use; a value still at a new table's default takes
        /// the configured one.
        /// </summary>
        public override void ApplyConfigs(SettingsEngine settingsEngine)
        {
            // A fresh presenter supplies the baseline: its field initializers and constructor
            // give, for example, FontSize 11, BorderThickness "1", ShowColumnHeaders true and
            // empty colours.
            TablePresenter defaults = new TablePresenter();
            // Each call passes the current value, the baseline, the object type, this presenter's
            // ID and a key, then assigns the result through the setter, so only settings that
            // actually change raise PropertyChanged.
            AlternatingRowBackground = settingsEngine.Get(AlternatingRowBackground, defaults.AlternatingRowBackground, ObjectType.TablePresenter, ID, "AlternatingRowBackground");
            BorderBrush = settingsEngine.Get(BorderBrush, defaults.BorderBrush, ObjectType.TablePresenter, ID, "BorderBrush");
            CellForeground = settingsEngine.Get(CellForeground, defaults.CellForeground, ObjectType.TablePresenter, ID, "CellForeground");
            ColumnHeaderBackground = settingsEngine.Get(ColumnHeaderBackground, defaults.ColumnHeaderBackground, ObjectType.TablePresenter, ID, "ColumnHeaderBackground");
            GridLinesBrush = settingsEngine.Get(GridLinesBrush, defaults.GridLinesBrush, ObjectType.TablePresenter, ID, "GridLinesBrush");
            HeaderForeground = settingsEngine.Get(HeaderForeground, defaults.HeaderForeground, ObjectType.TablePresenter, ID, "HeaderForeground");
            RowBackground = settingsEngine.Get(RowBackground, defaults.RowBackground, ObjectType.TablePresenter, ID, "RowBackground");
            RowHeaderBackground = settingsEngine.Get(RowHeaderBackground, defaults.RowHeaderBackground, ObjectType.TablePresenter, ID, "RowHeaderBackground");
            SelectionBackground = settingsEngine.Get(SelectionBackground, defaults.SelectionBackground, ObjectType.TablePresenter, ID, "SelectionBackground");
            BorderThickness = settingsEngine.Get(BorderThickness, defaults.BorderThickness, ObjectType.TablePresenter, ID, "BorderThickness");
            CellPadding = settingsEngine.Get(CellPadding, defaults.CellPadding, ObjectType.TablePresenter, ID, "CellPadding");
            PrintWidth = settingsEngine.Get(PrintWidth, defaults.PrintWidth, ObjectType.TablePresenter, ID, "PrintWidth");
            // The properties are read independently of one another, so the order of these lines
            // only affects the order of the change notifications.
            ShowColumnHeaders = settingsEngine.Get(ShowColumnHeaders, defaults.ShowColumnHeaders, ObjectType.TablePresenter, ID, "ShowColumnHeaders");
            ShowRowHeaders = settingsEngine.Get(ShowRowHeaders, defaults.ShowRowHeaders, ObjectType.TablePresenter, ID, "ShowRowHeaders");
            ShowRowCounter = settingsEngine.Get(ShowRowCounter, defaults.ShowRowCounter, ObjectType.TablePresenter, ID, "ShowRowCounter");
            SortEnabled = settingsEngine.Get(SortEnabled, defaults.SortEnabled, ObjectType.TablePresenter, ID, "SortEnabled");
            DrilldownEnabled = settingsEngine.Get(DrilldownEnabled, defaults.DrilldownEnabled, ObjectType.TablePresenter, ID, "DrilldownEnabled");
            PreventIndent = settingsEngine.Get(PreventIndent, defaults.PreventIndent, ObjectType.TablePresenter, ID, "PreventIndent");
            AutoHeightRows = settingsEngine.Get(AutoHeightRows, defaults.AutoHeightRows, ObjectType.TablePresenter, ID, "AutoHeightRows");
            ClickActionIconEnabled = settingsEngine.Get(ClickActionIconEnabled, defaults.ClickActionIconEnabled, ObjectType.TablePresenter, ID, "ClickActionIconEnabled");
            DisableRowSpan = settingsEngine.Get(DisableRowSpan, defaults.DisableRowSpan, ObjectType.TablePresenter, ID, "DisableRowSpan");
            EnableRowGrouping = settingsEngine.Get(EnableRowGrouping, defaults.EnableRowGrouping, ObjectType.TablePresenter, ID, "EnableRowGrouping");
            EnableColumnMenus = settingsEngine.Get(EnableColumnMenus, defaults.EnableColumnMenus, ObjectType.TablePresenter, ID, "EnableColumnMenus");
            EnableColumnFilters = settingsEngine.Get(EnableColumnFilters, defaults.EnableColumnFilters, ObjectType.TablePresenter, ID, "EnableColumnFilters");
            // Font sizes come back as ints; 11 is the baseline for all three.
            FontSize = settingsEngine.Get(FontSize, defaults.FontSize, ObjectType.TablePresenter, ID, "FontSize");
            RowHeaderFontSize = settingsEngine.Get(RowHeaderFontSize, defaults.RowHeaderFontSize, ObjectType.TablePresenter, ID, "RowHeaderFontSize");
            ColumnHeaderFontSize = settingsEngine.Get(ColumnHeaderFontSize, defaults.ColumnHeaderFontSize, ObjectType.TablePresenter, ID, "ColumnHeaderFontSize");
            FixedRowHeight = settingsEngine.Get(FixedRowHeight, defaults.FixedRowHeight, ObjectType.TablePresenter, ID, "FixedRowHeight");
            // Passed as int?, so the baseline here is null, the value a new presenter holds.
            NumberOfVisibleColumnHeaderLevels = settingsEngine.Get(NumberOfVisibleColumnHeaderLevels, defaults.NumberOfVisibleColumnHeaderLevels, ObjectType.TablePresenter, ID, "NumberOfVisibleColumnHeaderLevels");
            GridLinesVisibility = settingsEngine.Get(GridLinesVisibility, defaults.GridLinesVisibility, ObjectType.TablePresenter, ID, "GridLinesVisibility");
            SelectionMode = settingsEngine.Get(SelectionMode, defaults.SelectionMode, ObjectType.TablePresenter, ID, "SelectionMode");
            AlternativeAxesMode = settingsEngine.Get(AlternativeAxesMode, defaults.AlternativeAxesMode, ObjectType.TablePresenter, ID, "AlternativeAxesMode");
            // Read under the key EnableClickActionAnywhereOnRowControl, not under the property's
            // own name.
            EnableClickActionAnywhereOnRow = settingsEngine.Get(EnableClickActionAnywhereOnRow, defaults.EnableClickActionAnywhereOnRow, ObjectType.TablePresenter, ID, "EnableClickActionAnywhereOnRowControl");
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<TablePresenter>(StringFunctions.Serialize<TablePresenter>(this, null), null);
            // A new GUID string, so the copy and the source do not share an ID even though every
            // other serialized value matches.
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
