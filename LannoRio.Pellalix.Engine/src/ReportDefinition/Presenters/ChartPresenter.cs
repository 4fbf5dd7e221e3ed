/*
 * Holds the settings of one chart in a report definition: title, chart type, axes, data series,
 * plot bands, excluded row and column sections and a drill-down refresh flag. Most setters compare
 * old and new values and raise a change notification only on a real change. Collections and child
 * objects get handlers that re-raise their changes as notifications of this presenter, including
 * the derived SeriesTypeSectionMismatch flag. Several members are created with defaults the first
 * time they are read. Clone builds per-item copies of axes, series and click actions, Copy
 * rebuilds the presenter from its serialized text, and PreparePresenterForClient rewrites colours
 * and captions in place through functions the caller supplies.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using System;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// XmlInclude lets XmlSerializer recognise these types when it writes or reads a presenter
    /// whose members hold them.
    /// </summary>
    [XmlInclude(typeof (ChartSeries))]
    [XmlInclude(typeof (ChartAxis))]
    [XmlInclude(typeof (PellalixSimpleGradientBrush))]
    public class ChartPresenter : BaseChartPresenter
    {
        /// <summary>
        /// Stays null until the Series getter first runs; that getter creates the collection and
        /// attaches both notification handlers.
        /// </summary>
        private ObservableCollectionEx<ChartSeries> _series;
        private ObservableCollectionEx<ChartPlotbands> _plotbands;

        /// <summary>
        /// Starts true; the ShowTitle getter turns it to false whenever Caption is "/".
        /// </summary>
        private bool _showTitle = true;
        /// <summary>
        /// Empty means "use Caption"; the Title getter fills it from Caption on first read.
        /// </summary>
        private string _title = string.Empty;
        private string _titleFontColor = string.Empty;
        private string _titleFontSize = string.Empty;
        private PellalixChartType _chartType = PellalixChartType.Column;
        private ChartAxis _chartAxisX;
        private ChartAxis _chartAxisY;
        /// <summary>
        /// Null means the chart has no secondary Y axis, and UseY2Axis is derived from this alone.
        /// </summary>
        private ChartAxis _chartAxisY2;
        private string _stackedChart = string.Empty;
        /// <summary>
        /// Both excluded sections are created on first read with Indexes identification and their
        /// matching Source.
        /// </summary>
        private ResultSection _excludedRowsSection;
        private ResultSection _excludedColumnsSection;
        private bool _refreshOnDrillDown;


        /// <summary>
        /// Sets the presenter's defaults: caption "Chart", chart type, stretch alignment, and the
        /// copy type used to identify what kind of object is being copied.
        /// </summary>
        public ChartPresenter()
        {
            Caption = "Chart";
            PresenterType = PresenterType.Chart;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.ChartPresenter;
        }

        [XmlAttribute("ShowTitle")]
        public bool ShowTitle
        {
            get
            {
                // A caption of "/" hides the title. The field itself is overwritten, so ShowTitle
                // stays false after Caption changes until it is set again, and no notification is
                // raised for this change.
                if (Caption == "/")
                {
                    _showTitle = false;
                }
                return _showTitle;
            }
            set
            {
                // The comparison keeps repeated assignments of the same value from raising
                // notifications.
                if (_showTitle != value)
                {
                    _showTitle = value;
                    RaisePropertyChanged("ShowTitle");
                }
            }
        }

        [XmlAttribute("Title")]
        public string Title
        {
            get
            {
                // For example, with an empty title and Caption "Sales", this returns "Sales" and
                // stores it in the field. With Caption "/", the field stays empty and an empty
                // title is returned.
                if (string.IsNullOrEmpty(_title) && Caption != "/")
                {
                    _title = Caption;
                }
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        [XmlAttribute("TitleFontColor")]
        public string TitleFontColor
        {
            get { return _titleFontColor; }
            set
            {
                if (_titleFontColor != value)
                {
                    _titleFontColor = value;
                    RaisePropertyChanged("TitleFontColor");
                }
            }
        }

        [XmlAttribute("TitleFontSize")]
        public string TitleFontSize
        {
            get { return _titleFontSize; }
            set
            {
                if (_titleFontSize != value)
                {
                    _titleFontSize = value;
                    RaisePropertyChanged("TitleFontSize");
                }
            }
        }

        [XmlAttribute("ChartType")]
        public PellalixChartType ChartType
        {
            get { return _chartType; }
            set
            {
                if (_chartType != value)
                {
                    _chartType = value;
                    RaisePropertyChanged("ChartType");
                }
            }
        }

        /// <summary>
        /// The serializer reads and writes the items of this collection under a "Series" element.
        /// </summary>
        [XmlArray("Series")]
        public ObservableCollectionEx<ChartSeries> Series
        {
            get
            {
                if (_series == null)
                {
                    // The collection is created here so callers and the serializer can add items
                    // at once without a null check.
                    _series = new ObservableCollectionEx<ChartSeries>();
                    _series.CollectionChanged += _series_CollectionChanged;
                    // Both the collection's own PropertyChanged event and its CollectionChanged
                    // event feed the same two notifications, because SeriesTypeSectionMismatch
                    // depends on the series.
                    _series.PropertyChanged+=ChartPresenter_PropertyChanged;
                }
                return _series;
            }
            set
            {
                if (_series != value)
                {
                    // An assigned collection gets the same two handlers as a lazily created one,
                    // so replacing it keeps notifications working.
                    _series = value;
                    _series.CollectionChanged += _series_CollectionChanged;
                    _series.PropertyChanged += ChartPresenter_PropertyChanged;
                    RaisePropertyChanged("Series");
                }
            }
        }

        /// <summary>
        /// Raises "Series" and "SeriesTypeSectionMismatch" together, because any change to the
        /// series can change the mismatch result.
        /// </summary>
        private void ChartPresenter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Series");
            RaisePropertyChanged("SeriesTypeSectionMismatch");
        }

        private void _series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Series");
            RaisePropertyChanged("SeriesTypeSectionMismatch");
        }

        /// <summary>
        /// Tells whether a series section, a series colour section or a plot band section is built
        /// from the opposite axis to SeriesType. It is computed on each read and is excluded from
        /// XML, JSON and BSON output.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool SeriesTypeSectionMismatch
        {
            get
            {
                foreach (var chartSerie in Series)
                {
                    // && binds tighter than ||, so each half pairs one source with one series
                    // type. For example, a section sourced from columns while SeriesType is Row
                    // returns true at once.
                    if (chartSerie.Section.Source == SectionSource.Column && SeriesType == PellalixChartSeriesType.Row || chartSerie.Section.Source == SectionSource.Row && SeriesType == PellalixChartSeriesType.Column)
                    {
                        return true;
                    }
                    // The colour section of a series is checked by the same rule as its data
                    // section.
                    if (chartSerie.SerieColorSection.Source == SectionSource.Column && SeriesType == PellalixChartSeriesType.Row || chartSerie.SerieColorSection.Source == SectionSource.Row && SeriesType == PellalixChartSeriesType.Column)
                    {
                        return true;
                    }
                }
                // Reading Plotbands creates an empty collection if none exists yet, so this loop
                // always has a collection to walk.
                foreach (ChartPlotbands chartPlotband in Plotbands)
                {
                    if (chartPlotband.Section.Source == SectionSource.Column && SeriesType == PellalixChartSeriesType.Row || chartPlotband.Section.Source == SectionSource.Row && SeriesType == PellalixChartSeriesType.Column)
                    {
                        return true;
                    }
                }

                // When there are no series and no plot bands, or every section agrees with
                // SeriesType, there is no mismatch.
                return false;
            }
        }

        /// <summary>
        /// Built and wired like Series, with handlers that re-raise "Plotbands" and
        /// "SeriesTypeSectionMismatch".
        /// </summary>
        [XmlArray("Plotbands")]
        public ObservableCollectionEx<ChartPlotbands> Plotbands
        {
            get
            {
                if (_plotbands == null)
                {
                    _plotbands = new ObservableCollectionEx<ChartPlotbands>();
                    _plotbands.CollectionChanged += _plotbands_CollectionChanged;
                    _plotbands.PropertyChanged += ChartPresenter_PlotbandsPropertyChanged;
                }
                return _plotbands;
            }
            set
            {
                if (_plotbands != value)
                {
                    _plotbands = value;
                    _plotbands.CollectionChanged += _plotbands_CollectionChanged;
                    _plotbands.PropertyChanged += ChartPresenter_PlotbandsPropertyChanged;
                    RaisePropertyChanged("Plotbands");
                }
            }
        }

        /// <summary>
        /// Plot band sections count toward the mismatch flag, so that flag is raised here too.
        /// </summary>
        private void ChartPresenter_PlotbandsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Plotbands");
            RaisePropertyChanged("SeriesTypeSectionMismatch");
        }

        private void _plotbands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Plotbands");
            RaisePropertyChanged("SeriesTypeSectionMismatch");
        }

        [XmlElement("ChartAxisX")]
        public ChartAxis ChartAxisX
        {
            get
            {
                if (_chartAxisX == null)
                {
                    // A default X axis captioned "Axis X" is created on first read, so this getter
                    // does not return null.
                    _chartAxisX = new ChartAxis() {Caption = "Axis X", HeadingText = "Axis X"};
                }
                return _chartAxisX;
            }
            set
            {
                if (_chartAxisX != value)
                {
                    _chartAxisX = value;
                    _chartAxisX.PropertyChanged += _chartAxisX_PropertyChanged;
                    RaisePropertyChanged("ChartAxisX");
                }
            }
        }

        [XmlElement("ChartAxisY")]
        public ChartAxis ChartAxisY
        {
            get
            {
                if (_chartAxisY == null)
                {
                    // The default Y axis also sets AnnoFormat to "auto", which the default X axis
                    // leaves unset.
                    _chartAxisY = new ChartAxis() {Caption = "Axis Y", HeadingText = "Axis Y", AnnoFormat = "auto"};
                }
                return _chartAxisY;
            }
            set
            {
                if (_chartAxisY != value)
                {
                    _chartAxisY = value;
                    _chartAxisY.PropertyChanged += _chartAxisY_PropertyChanged;
                    RaisePropertyChanged("ChartAxisY");
                }
            }
        }

        [XmlElement("ChartAxisY2")]
        public ChartAxis ChartAxisY2
        {
            get
            {
                // Unlike X and Y, no default is created, so null is a valid result that callers
                // must handle.
                return _chartAxisY2;
            }
            set
            {
                if (_chartAxisY2 != value)
                {
                    _chartAxisY2 = value;
                    // Null is accepted here; UseY2Axis assigns null to remove the secondary axis.
                    if (_chartAxisY2 != null)
                    {
                        _chartAxisY2.PropertyChanged += _chartAxisY2_PropertyChanged;
                    }
                    RaisePropertyChanged("ChartAxisY2");
                    // ChartAxisY2Caption is derived from this axis, so its binding is refreshed as
                    // well.
                    RaisePropertyChanged("ChartAxisY2Caption");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string ChartAxisY2Caption
        {
            // Returns an empty string instead of failing when there is no secondary axis.
            get
            {
                if (ChartAxisY2 == null)
                {
                    return string.Empty;
                }
                return ChartAxisY2.Caption;
            }
        }

        /// <summary>
        /// Not serialized; whether a secondary axis is used is persisted only through the presence
        /// of the ChartAxisY2 element.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool UseY2Axis
        {
            get
            {
                if (ChartAxisY2 != null)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Turning the axis off first clears its caption, which reaches this presenter
                // through the Y2 handler, and then removes the axis.
                if (!value)
                {
                    if (ChartAxisY2 != null)
                    {
                        ChartAxisY2.Caption = string.Empty;
                    }
                    ChartAxisY2 = null;
                }
                else
                {
                    // Turning the axis on always assigns a fresh axis with defaults, which
                    // replaces any secondary axis already present.
                    ChartAxisY2 = new ChartAxis(){Caption = "Axis Y2", HeadingText = "Axis Y2", AnnoFormat = "auto"};
                }
                // Raised on every assignment, even when the value did not change.
                RaisePropertyChanged("UseY2Axis");
            }
        }

        [XmlAttribute("StackedChart")]
        public string StackedChart
        {
            get { return _stackedChart; }
            set
            {
                if (_stackedChart != value)
                {
                    _stackedChart = value;
                    RaisePropertyChanged("StackedChart");
                }
            }
        }

        [XmlElement("ExcludedRows")]
        public ResultSection ExcludedRows
        {
            get
            {
                if (_excludedRowsSection == null)
                {
                    // By default the rows to exclude are identified by index.
                    _excludedRowsSection = new ResultSection() {Source = SectionSource.Row, SectionIdentificationMode = SectionIdentificationMode.Indexes};

                }
                return _excludedRowsSection;
            }
            set
            {
                if (_excludedRowsSection != value)
                {
                    _excludedRowsSection = value;
                    _excludedRowsSection.PropertyChanged += _excludedRowsSection_PropertyChanged;
                    // Whatever section is assigned, its Source is forced to Row, so this property
                    // always describes rows. ExcludedColumns keeps the same rule for columns.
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
                    _excludedColumnsSection = new ResultSection() { Source = SectionSource.Column, SectionIdentificationMode = SectionIdentificationMode.Indexes};

                }
                return _excludedColumnsSection;
            }
            set
            {
                if (_excludedColumnsSection != value)
                {
                    _excludedColumnsSection = value;
                    _excludedColumnsSection.PropertyChanged += _excludedColumnsSection_PropertyChanged;
                    if (_excludedColumnsSection.Source != SectionSource.Column)
                    {
                        _excludedColumnsSection.Source = SectionSource.Column;
                    }
                    RaisePropertyChanged("ExcludedColumns");
                }
            }
        }

        /// <summary>
        /// Any change inside the section is reported as a change of the whole ExcludedColumns
        /// property.
        /// </summary>
        private void _excludedColumnsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExcludedColumns");
        }

        private void _excludedRowsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExcludedRows");
        }

        /// <summary>
        /// Stored as an XML attribute; this class only stores the flag and does not read it.
        /// </summary>
        [XmlAttribute("RefreshOnDrillDown")]
        public bool RefreshOnDrillDown
        {
            get { return _refreshOnDrillDown; }
            set
            {
                if (_refreshOnDrillDown != value)
                {
                    _refreshOnDrillDown = value;
                    RaisePropertyChanged("RefreshOnDrillDown");
                }
            }
        }

        /// <summary>
        /// Copies through base.Clone(), then replaces the X and Y axes, the series and the click
        /// actions with per-item clones, so editing the copy leaves those parts of this presenter
        /// alone. ChartAxisY2 is cloned when present. Plotbands and the excluded sections are not
        /// re-cloned here, so they stay as base.Clone() left them.
        /// </summary>
        public override object Clone()
        {
            var my = base.Clone() as ChartPresenter;
            // If base.Clone produced something other than a ChartPresenter, the null from the cast
            // is returned as is.
            if (my == null)
            {
                return my;
            }

            if (ChartAxisX != null)
            {
                // Assigning through the setter also attaches this presenter's axis handler to the
                // cloned axis on the copy.
                my.ChartAxisX = ChartAxisX.Clone() as ChartAxis;
            }
            if (ChartAxisY != null)
            {
                my.ChartAxisY = ChartAxisY.Clone() as ChartAxis;
            }
            if (ChartAxisY2 != null)
            {
                my.ChartAxisY2 = ChartAxisY2.Clone() as ChartAxis;
            }

            // The copy gets its own collection, wired through the setter, so adding or removing
            // series on one presenter does not affect the other.
            my.Series = new ObservableCollectionEx<ChartSeries>();
            foreach (var chartSeries in Series)
            {
                my.Series.Add(chartSeries.Clone() as ChartSeries);
            }

            // ClickActions is rebuilt with cloned items for the same reason as Series.
            my.ClickActions = new ObservableCollectionEx<ReportClickAction>();
            foreach (var action in ClickActions)
            {
                my.ClickActions.Add(action.Clone() as ReportClickAction);
            }

            return my;
        }

        public override object Copy()
        {
            // The copy is built from the serialized text of this presenter, so it carries what
            // that serialization writes and nothing else.
            var newPresenter = StringFunctions.Deserialize<ChartPresenter>(StringFunctions.Serialize(this)) 
                ;
            // The copy gets a new GUID string as its ID so it is not mistaken for its source.
            newPresenter.ID = Guid.NewGuid().ToString();
            return newPresenter;
        }
        
        /// <summary>
        /// Runs the base preparation first, then rewrites this instance in place. Each non-empty
        /// colour goes through colorFunction with null as its last argument, each non-empty caption
        /// goes through translationFunction, and empty values become string.Empty without calling
        /// either function.
        /// </summary>
        public override void PreparePresenterForClient(Func<object, object, object,object, string> colorFunction, object colorArg1, object colorArg2,Func<object, object, string> marginFunction, Func<object, string> sizeFunction, Func<object, object, string> translationFunction, object translationArg)
        {
            base.PreparePresenterForClient(colorFunction, colorArg1, colorArg2, marginFunction, sizeFunction, translationFunction, translationArg);
            // Reading Title may first fill it from Caption, so a caption used as the title is
            // translated too.
            Title = !string.IsNullOrEmpty(Title)?translationFunction(Title, translationArg):string.Empty;
            if (ChartAxisX != null)
            {
                ChartAxisX.Foreground = !string.IsNullOrEmpty(ChartAxisX.Foreground)?colorFunction(ChartAxisX.Foreground, colorArg1, colorArg2, null):string.Empty;
                ChartAxisX.AnnoFontColor = !string.IsNullOrEmpty(ChartAxisX.AnnoFontColor)?colorFunction(ChartAxisX.AnnoFontColor, colorArg1, colorArg2, null):string.Empty;
                // MajorGridLines, MinorGridLines and Crosshair are dereferenced without a check,
                // so each axis needs them set.
                ChartAxisX.MajorGridLines.Stroke = !string.IsNullOrEmpty(ChartAxisX.MajorGridLines.Stroke)?colorFunction(ChartAxisX.MajorGridLines.Stroke, colorArg1, colorArg2, null):string.Empty;
                ChartAxisX.MinorGridLines.Stroke = !string.IsNullOrEmpty(ChartAxisX.MinorGridLines.Stroke)?colorFunction(ChartAxisX.MinorGridLines.Stroke, colorArg1, colorArg2, null):string.Empty;
                ChartAxisX.Crosshair.Color = !string.IsNullOrEmpty(ChartAxisX.Crosshair.Color)?colorFunction(ChartAxisX.Crosshair.Color, colorArg1, colorArg2, null):string.Empty;
                ChartAxisX.Crosshair.TooltipBackgroundColor = !string.IsNullOrEmpty(ChartAxisX.Crosshair.TooltipBackgroundColor)?colorFunction(ChartAxisX.Crosshair.TooltipBackgroundColor, colorArg1, colorArg2, null):string.Empty;
                ChartAxisX.Crosshair.TooltipFontColor = !string.IsNullOrEmpty(ChartAxisX.Crosshair.TooltipFontColor)?colorFunction(ChartAxisX.Crosshair.TooltipFontColor, colorArg1, colorArg2, null):string.Empty;
                ChartAxisX.Caption = !string.IsNullOrEmpty(ChartAxisX.Caption)?translationFunction(ChartAxisX.Caption, translationArg):string.Empty;
            }
            if (ChartAxisY != null)
            {
                ChartAxisY.Foreground = !string.IsNullOrEmpty(ChartAxisY.Foreground)?colorFunction(ChartAxisY.Foreground, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.AnnoFontColor = !string.IsNullOrEmpty(ChartAxisY.AnnoFontColor)?colorFunction(ChartAxisY.AnnoFontColor, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.MajorGridLines.Stroke = !string.IsNullOrEmpty(ChartAxisY.MajorGridLines.Stroke)?colorFunction(ChartAxisY.MajorGridLines.Stroke, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.MinorGridLines.Stroke = !string.IsNullOrEmpty(ChartAxisY.MinorGridLines.Stroke)?colorFunction(ChartAxisY.MinorGridLines.Stroke, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.Crosshair.Color = !string.IsNullOrEmpty(ChartAxisY.Crosshair.Color)?colorFunction(ChartAxisY.Crosshair.Color, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.Crosshair.TooltipBackgroundColor = !string.IsNullOrEmpty(ChartAxisY.Crosshair.TooltipBackgroundColor)?colorFunction(ChartAxisY.Crosshair.TooltipBackgroundColor, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.Crosshair.TooltipFontColor = !string.IsNullOrEmpty(ChartAxisY.Crosshair.TooltipFontColor)?colorFunction(ChartAxisY.Crosshair.TooltipFontColor, colorArg1, colorArg2, null):string.Empty;
                ChartAxisY.Caption = !string.IsNullOrEmpty(ChartAxisY.Caption)?translationFunction(ChartAxisY.Caption, translationArg):string.Empty;
            }
            // Y2 is processed only when present, since its getter can return null.
            if (ChartAxisY2 != null)
            {
                ChartAxisY2.Foreground = !string.IsNullOrEmpty(ChartAxisY2.Foreground) ? colorFunction(ChartAxisY2.Foreground, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.AnnoFontColor = !string.IsNullOrEmpty(ChartAxisY2.AnnoFontColor) ? colorFunction(ChartAxisY2.AnnoFontColor, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.MajorGridLines.Stroke = !string.IsNullOrEmpty(ChartAxisY2.MajorGridLines.Stroke) ? colorFunction(ChartAxisY2.MajorGridLines.Stroke, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.MinorGridLines.Stroke = !string.IsNullOrEmpty(ChartAxisY2.MinorGridLines.Stroke) ? colorFunction(ChartAxisY2.MinorGridLines.Stroke, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.Crosshair.Color = !string.IsNullOrEmpty(ChartAxisY2.Crosshair.Color) ? colorFunction(ChartAxisY2.Crosshair.Color, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.Crosshair.TooltipBackgroundColor = !string.IsNullOrEmpty(ChartAxisY2.Crosshair.TooltipBackgroundColor) ? colorFunction(ChartAxisY2.Crosshair.TooltipBackgroundColor, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.Crosshair.TooltipFontColor = !string.IsNullOrEmpty(ChartAxisY2.Crosshair.TooltipFontColor) ? colorFunction(ChartAxisY2.Crosshair.TooltipFontColor, colorArg1, colorArg2, null) : string.Empty;
                ChartAxisY2.Caption = !string.IsNullOrEmpty(ChartAxisY2.Caption) ? translationFunction(ChartAxisY2.Caption, translationArg) : string.Empty;
            }
            
            // Reading Series creates an empty collection if none exists, and then the loop does
            // nothing.
            if (Series != null)
            {
                foreach (ChartSeries chartSerie in Series)
                {
                    chartSerie.LineColor = !string.IsNullOrEmpty(chartSerie.LineColor)?colorFunction(chartSerie.LineColor, colorArg1, colorArg2, null):string.Empty;
                    chartSerie.SymbolLineColor = !string.IsNullOrEmpty(chartSerie.SymbolLineColor)?colorFunction(chartSerie.SymbolLineColor, colorArg1, colorArg2, null):string.Empty;
                    chartSerie.SymbolFillColor = !string.IsNullOrEmpty(chartSerie.SymbolFillColor)?colorFunction(chartSerie.SymbolFillColor, colorArg1, colorArg2, null):string.Empty;
                    // Only LineColor, SymbolLineColor, SymbolFillColor and Caption are rewritten
                    // for each series.
                    chartSerie.Caption = !string.IsNullOrEmpty(chartSerie.Caption)?translationFunction(chartSerie.Caption, translationArg):string.Empty;
                }
            }
            if (Plotbands != null)
            {
                foreach (ChartPlotbands chartPlotband in Plotbands)
                {
                    // Only the Color of each plot band is rewritten.
                    chartPlotband.Color = !string.IsNullOrEmpty(chartPlotband.Color)?colorFunction(chartPlotband.Color, colorArg1, colorArg2, null):string.Empty;
                }
            }
        }

        private void _chartAxisY_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The axis's property name is forwarded unchanged, so listeners see names like
            // "Caption" as if this presenter raised them.
            RaisePropertyChanged(e.PropertyName);
        }

        private void _chartAxisY2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            // A caption change on the Y2 axis also refreshes the derived ChartAxisY2Caption.
            if (e.PropertyName == "Caption")
            {
                RaisePropertyChanged("ChartAxisY2Caption");
            }
        }

        private void _chartAxisX_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }

    
}
