/*
 * Holds the settings of a chart presenter and raises a change notification whenever a setting
 * really changes. These settings are the title, chart type, legend, zoom, angles, axes, series and
 * excluded rows or columns. Stored series are matched to the columns of an attached,
 * non-serialized QueryResult according to SectionIdentificationMode: by column index, by the
 * unique name of a column's last member, or by the column's unique name. PotentialSeries returns
 * the stored series followed by new, not-included series for unmatched columns. Changing the mode
 * first drops stored series that came from a query under another mode.
 */
#region

using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Engine.ReportDefinition.ReportEntities.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

#endregion

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    #region

    #endregion

    /// <summary>
    /// XmlInclude lets XmlSerializer handle the series, axis and gradient-brush types when they
    /// appear in this presenter's serialized graph.
    /// </summary>
    [XmlInclude(typeof (AmChartSeries))]
    [XmlInclude(typeof (AmChartAxis))]
    [XmlInclude(typeof (PellalixSimpleGradientBrush))]
    public class AmChartPresenter : BaseChartPresenter
    {
        private bool _showTitle = true;
        /// <summary>
        /// Starts empty; the Title getter fills it from Caption on first read, after which it no
        /// longer follows Caption.
        /// </summary>
        private string _title = string.Empty;
        private string _titleFontColor = string.Empty;
        private string _titleFontSize = string.Empty;

        private PellalixOverallAmChartType _overallAmChartType;

        private LegendType legendType;
        private HighlightType highlightType;
        private ZoomType zoomType;
        private bool disableAnimation;
        private bool responsive;
        /// <summary>
        /// Defaults are 0 and 360; the angle and hole-size setters store any int without range
        /// checks.
        /// </summary>
        private int startAngle = 0;
        private int endAngle = 360;
        private int donutHoleSize = 0;
        /// <summary>
        /// Used in this class only to match series to columns and to build SupportMembers; it is
        /// excluded from XML, JSON and BSON serialization.
        /// </summary>
        private QueryResult queryResult = null;
        /// <summary>
        /// Backing store for Series; the getter creates it lazily and subscribes to its events at
        /// that moment.
        /// </summary>
        private ObservableCollectionEx<AmChartSeries> _series = null;
        private bool oneSeriesForAllColumns = false;
        private AmChartSeries defaultSeries = null;
        private string _stackedChart = string.Empty;
        /// <summary>
        /// Decides how series and columns are matched; the default, Tuples, compares a section's
        /// query with a column's UniqueName.
        /// </summary>
        private SectionIdentificationMode sectionIdentificationMode = SectionIdentificationMode.Tuples;
        /// <summary>
        /// X and Y axes are created with defaults on first read; the second value axis stays null
        /// until assigned or until UseY2Axis is set to true.
        /// </summary>
        private AmChartAxis _chartAxisX = null;
        private AmChartAxis _chartAxisY = null;
        private AmChartAxis _chartAxisY2 = null;
        /// <summary>
        /// Stored as a plain flag; the exclusion-section properties neither read nor change it.
        /// </summary>
        private bool excludedRowsUsed = false;
        private ResultSection _excludedRowsSection = null;
        private ResultSection _excludedColumnsSection = null;

        public AmChartPresenter()
        {
            // Both constructors run the same initialization, so every presenter starts with the
            // "AmChart" caption, stretch alignment and the AmChart presenter and copy types.
            Initialize();
        }

        public AmChartPresenter(string systemPalette)
        {
            Initialize();
            // Only a non-blank palette name switches ChartPalette to the system palette; a null,
            // empty or whitespace name keeps the palette the base class set.
            if (!string.IsNullOrWhiteSpace(systemPalette))
            {
                ChartPalette = PellalixChartPalette.SystemPalette;
                SystemPalette = systemPalette;
            }
        }

        private void Initialize()
        {
            // Because Title falls back to Caption, a new presenter whose Title is never set
            // reports "AmChart" as its title.
            Caption = "AmChart";
            PresenterType = PresenterType.AmChart;

            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.AmChartPresenter;
        }

        [XmlAttribute("ShowTitle")]
        public bool ShowTitle
        {
            get
            {
                // A Caption of exactly "/" forces the stored flag to false on every read, so while
                // Caption stays "/" even an explicit ShowTitle = true is overwritten; after
                // Caption changes, the flag stays false until set again.
                if (Caption == "/")
                {
                    _showTitle = false;
                }
                return _showTitle;
            }
            set
            {
                // Like the other setters here, PropertyChanged is raised only when the value
                // really differs, so re-assigning the same value is silent.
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
                // Example: with Caption "Sales" and no title, the first read stores and returns
                // "Sales"; if Caption later becomes "Revenue", Title still returns "Sales". With
                // Caption "/", an empty title stays empty.
                if (String.IsNullOrEmpty(_title) && Caption != "/")
                {
                    // The getter writes the field without raising PropertyChanged.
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
            get
            {
                return _titleFontColor;
            }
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
            get
            {
                return _titleFontSize;
            }
            set
            {
                if (_titleFontSize != value)
                {
                    _titleFontSize = value;
                    RaisePropertyChanged("TitleFontSize");
                }
            }
        }

        [XmlAttribute("OverallAmChartType")]
        public PellalixOverallAmChartType OverallAmChartType
        {
            get { return _overallAmChartType; }
            set
            {
                if (_overallAmChartType != value)
                {
                    _overallAmChartType = value;
                    RaisePropertyChanged("OverallAmChartType");
                }
            }
        }

        [XmlAttribute("LegendType")]
        public LegendType LegendType
        {
            get { return legendType; }
            set
            {
                if (legendType != value)
                {
                    legendType = value;
                    RaisePropertyChanged("LegendType");
                }
            }
        }

        [XmlAttribute("HighlightType")]
        public HighlightType HighlightType
        {
            get { return highlightType; }
            set
            {
                if (highlightType != value)
                {
                    highlightType = value;
                    RaisePropertyChanged("HighlightType");
                }
            }
        }

        [XmlAttribute("ZoomType")]
        public ZoomType ZoomType
        {
            get { return zoomType; }
            set
            {
                if (zoomType != value)
                {
                    zoomType = value;
                    RaisePropertyChanged("ZoomType");
                }
            }
        }

        [XmlAttribute("DisableAnimation")]
        public bool DisableAnimation
        {
            get { return disableAnimation; }
            set
            {
                if (disableAnimation != value)
                {
                    disableAnimation = value;
                    RaisePropertyChanged("DisableAnimation");
                }
            }
        }

        [XmlAttribute("Responsive")]
        public bool Responsive
        {
            get { return responsive; }
            set
            {
                if (responsive != value)
                {
                    responsive = value;
                    RaisePropertyChanged("Responsive");
                }
            }
        }

        [XmlAttribute("StartAngle")]
        public int StartAngle
        {
            get { return startAngle; }
            set
            {
                if (startAngle != value)
                {
                    startAngle = value;
                    RaisePropertyChanged("StartAngle");
                }
            }
        }

        [XmlAttribute("EndAngle")]
        public int EndAngle
        {
            get { return endAngle; }
            set
            {
                if (endAngle != value)
                {
                    endAngle = value;
                    RaisePropertyChanged("EndAngle");
                }
            }
        }

        [XmlAttribute("DonutHoleSize")]
        public int DonutHoleSize
        {
            get { return donutHoleSize; }
            set
            {
                if (donutHoleSize != value)
                {
                    donutHoleSize = value;
                    RaisePropertyChanged("DonutHoleSize");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryResult QueryResult
        {
            get { return queryResult; }
            set
            {
                // Setting the result also announces PotentialSeries and SupportMembers, since both
                // are recomputed from it on every read.
                if (queryResult != value)
                {
                    queryResult = value;
                    RaisePropertyChanged("QueryResult");
                    RaisePropertyChanged("PotentialSeries");
                    RaisePropertyChanged("SupportMembers");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<AmChartSeries> PotentialSeries
        {
            // Recomputed on every read, so each read returns a new collection and re-applies the
            // flag changes that the merge makes to the stored series.
            get
            {
                return MergeSeriesWithQueryResult();
            }
        }

        /// <summary>
        /// Works in two passes. First, each stored series is kept unless a query result exists and
        /// the series came from a query under another mode; kept series are marked included and
        /// flagged by whether a matching column was found. Second, a new excluded series is
        /// appended for each query column that no entry claims yet. Without a QueryResult all
        /// stored series are returned, all flagged NotFromQueryResult.
        /// </summary>
        private ObservableCollectionEx<AmChartSeries> MergeSeriesWithQueryResult()
        {
            ObservableCollectionEx<AmChartSeries> response = new ObservableCollectionEx<AmChartSeries>();

            // The stored series objects themselves go into the response, so the flag assignments
            // below also change the entries of Series.
            foreach (AmChartSeries serie in Series)
            {
                QueryColumn qc = null;
                // Matching needs both a result and a section; a series without a section is kept
                // but ends up with NotFromQueryResult set to true.
                if (queryResult != null && serie.Section != null)
                {
                    // NotFromQueryResult here is the value left by the previous merge or by
                    // deserialization, read before it is recomputed below; a series already
                    // flagged as not from the query result is kept even when its mode differs.
                    if (!serie.NotFromQueryResult && serie.Section.SectionIdentificationMode != SectionIdentificationMode)
                    {
                        // not a cross column that was defined previously, skip it
                        continue;
                    }

                    // Indexes mode parses the query as a column position. Members mode compares it
                    // with the UniqueName of each column's last member and takes the first hit.
                    // Tuples mode compares it with the column's own UniqueName and expects at most
                    // one such column.
                    if (serie.Section.SectionIdentificationMode == SectionIdentificationMode.Indexes)
                    {
                        int index;
                        // Example: query "2" against three columns selects Columns[2]; against two
                        // columns, or with a non-numeric query such as "x", qc stays null.
                        if (
                            int.TryParse(serie.Section.SectionIdentificationQuery,
                                         out index))
                        {
                            if (queryResult.Columns.Count() > index)
                            {
                                qc = queryResult.Columns[index];
                            }
                        }
                    } 
                    else if (serie.Section.SectionIdentificationMode == SectionIdentificationMode.Members)
                    {
                        // Last() requires each column to have at least one member.
                        qc =
                            queryResult.Columns.FirstOrDefault(
                                x => x.Members.Last().UniqueName == serie.Section.SectionIdentificationQuery);
                    }
                    else
                    {
                        // handle tuples
                        qc =
                            queryResult.Columns.SingleOrDefault(
                                x => x.UniqueName == serie.Section.SectionIdentificationQuery);
                    }
                }
                // Every stored series that survives the filter is marked included, whether or not
                // its column was found.
                serie.Included = true;
                // A series whose column is missing from this result stays in the list but is
                // flagged, so callers can tell it apart from matched ones.
                serie.NotFromQueryResult = qc == null;
                response.Add(serie);
            }
            if (queryResult != null)
            {
                // The second pass always uses the presenter's current mode, so every generated
                // series carries that mode in its section.
                if (SectionIdentificationMode ==
                    SectionIdentificationMode.Members)
                {
                    foreach (QueryColumn qc in queryResult.Columns)
                    {
                        var qm = qc.Members.Last().Caption;
                        var qmName = qc.Members.Last().UniqueName;
                        var hierarchy = qc.Members.Last().Hierarchy;
                        // A column is skipped when a listed series already has a section with this
                        // member's unique name under the current mode.
                        if (!response.Any(x => x.Section != null && x.Section.SectionIdentificationQuery == qmName && x.Section.SectionIdentificationMode == SectionIdentificationMode))
                        {
                            // New candidates start excluded, inherit the presenter's overall chart
                            // type and then take that type's default series type.
                            AmChartSeries s = new AmChartSeries();
                            s.QueryColumnCaption = qm;
                            s.Section = new ResultSection()
                            {
                                SectionIdentificationQuery = qmName,
                                SectionIdentificationMode = SectionIdentificationMode,
                                Hierarchy = hierarchy
                            };
                            s.Included = false;
                            s.NotFromQueryResult = false;
                            s.OverallAmChartType = OverallAmChartType;
                            s.SetDefaultAmChartTypeBasedOnOverallAmChartType();
                            response.Add(s);
                        }
                    }
                }
                else if (SectionIdentificationMode ==
                    SectionIdentificationMode.Indexes)
                {
                    // i is the column position in the string form Indexes-mode sections use; it
                    // advances for every column, including ones already covered.
                    int i = 0;
                    foreach (QueryColumn qc in QueryResult.Columns)
                    {
                        var qm = qc.Caption;
                        // Example: with stored series for "0" and "2" and four columns, candidates
                        // are added only for positions "1" and "3".
                        if (!response.Any(x => x.Section != null && x.Section.SectionIdentificationQuery == i.ToString() && x.Section.SectionIdentificationMode == SectionIdentificationMode))
                        {
                            AmChartSeries s = new AmChartSeries();
                            s.QueryColumnCaption = qm;
                            var si = i.ToString();
                            s.Section = new ResultSection()
                            {
                                SectionIdentificationQuery = si,
                                SectionIdentificationMode = SectionIdentificationMode
                            };
                            s.Included = false;
                            s.NotFromQueryResult = false;
                            s.OverallAmChartType = OverallAmChartType;
                            s.SetDefaultAmChartTypeBasedOnOverallAmChartType();
                            response.Add(s);
                        }
                        i++;
                    }
                }
                else
                {
                    // This branch matches by UniqueName alone, without comparing the section's
                    // mode as the other two branches do. Because Where is evaluated lazily, a
                    // series added for one column is already in the response when later columns
                    // are tested, so a repeated UniqueName yields one candidate.
                    foreach (
                        QueryColumn qc in
                            QueryResult.Columns.Where(
                                x => !response.Any(y => y.Section != null && y.Section.SectionIdentificationQuery == x.UniqueName)))
                    {
                        var qm = qc.Caption;
                        AmChartSeries s = new AmChartSeries();
                        s.QueryColumnCaption = qm;
                        var si = qc.UniqueName;
                        s.Section = new ResultSection()
                        {
                            SectionIdentificationQuery = si,
                            SectionIdentificationMode = SectionIdentificationMode
                        };
                        s.Included = false;
                        s.NotFromQueryResult = false;
                        s.OverallAmChartType = OverallAmChartType;
                        s.SetDefaultAmChartTypeBasedOnOverallAmChartType();
                        response.Add(s);
                    }
                }
            }

            return response;
        }

        [XmlArray("Series")]
        public ObservableCollectionEx<AmChartSeries> Series
        {
            // The lazily created collection is subscribed to both its collection and property
            // events, so adding, removing or editing entries surfaces as Series and
            // PotentialSeries notifications on the presenter.
            get { 
                if (_series == null)
                {
                    _series = new ObservableCollectionEx<AmChartSeries>();
                    _series.CollectionChanged += _series_CollectionChanged;
                    ((INotifyPropertyChanged)_series).PropertyChanged += _series_PropertyChanged;
                }
                return _series;
            }
            set
            {
                // A newly assigned collection is subscribed the same way; value must be non-null
                // because its events are hooked immediately.
                if (_series != value)
                {
                    _series = value;
                    _series.CollectionChanged += _series_CollectionChanged;
                    ((INotifyPropertyChanged)_series).PropertyChanged += _series_PropertyChanged;
                    RaisePropertyChanged("Series");
                }
            }
        }

        private void _series_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes reported as QueryResult or PotentialColumns are not forwarded; every other
            // property change on the collection re-raises Series and PotentialSeries.
            if (
                e.PropertyName != "QueryResult" &&
                e.PropertyName != "PotentialColumns" )
            {
                RaisePropertyChanged("Series");
                RaisePropertyChanged("PotentialSeries");
            }
        }

        /// <summary>
        /// Any add, remove, replace or reset re-raises both notifications, since PotentialSeries is
        /// derived from Series.
        /// </summary>
        private void _series_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Series");
            RaisePropertyChanged("PotentialSeries");
        }

        [XmlAttribute("OneSeriesForAllColumns")]
        public bool OneSeriesForAllColumns
        {
            get { return oneSeriesForAllColumns; }
            set
            {
                if (oneSeriesForAllColumns != value)
                {
                    oneSeriesForAllColumns = value;
                    RaisePropertyChanged("OneSeriesForAllColumns");
                }
            }
        }

        [XmlElement("DefaultSeries")]
        public AmChartSeries DefaultSeries
        {
            // DefaultSeries is stored apart from Series and takes no part in the merge that builds
            // PotentialSeries.
            get { return defaultSeries; }
            set
            {
                if (defaultSeries != value)
                {
                    defaultSeries = value;
                    RaisePropertyChanged("DefaultSeries");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<AmChartSeriesSupportMember> SupportMembers
        {
            get
            {
                // Ordered by the owning column, then by property name; with no QueryResult the
                // list is empty.
                return
                    DetectSupportMembers()
                        .OrderBy(x => x.Supports)
                        .ThenBy(x => x.SupportType)
                        .ToList();
            }
        }

        private List<AmChartSeriesSupportMember> DetectSupportMembers()
        {
            List<AmChartSeriesSupportMember> response = new List<AmChartSeriesSupportMember>();
            if (QueryResult != null)
            {
                // Rows without row properties, and properties without an owner column, are
                // ignored.
                foreach (var row in QueryResult.Rows.Where(x => x.RowProperties != null))
                {
                    foreach (
                        var rp in row.RowProperties.Where(x => x.OwnerColumn != null)
                        )
                    {
                        // Each pair of property name and owner column appears once. Example: if
                        // rows 1 and 2 both carry a property "Low" owned by column C, one member
                        // is added; a "High" property on C adds a second.
                        if (!response.Any(x => x.SupportType == rp.Name && x.Supports == rp.OwnerColumn))
                        {
                            response.Add(new AmChartSeriesSupportMember()
                            {
                                SupportType = rp.Name,
                                Supports = rp.OwnerColumn
                            });
                        }
                    }
                }
            }

            return response;
        }

        [XmlElement("ChartAxisX")]
        public AmChartAxis ChartAxisX
        {
            get
            {
                // The first read installs a category axis captioned "Axis X" with grid lines and
                // caption hidden; the getter attaches no handler, so only an axis passed to the
                // setter has its changes forwarded.
                if (_chartAxisX == null)
                {
                    _chartAxisX =
                        new AmChartAxis
                        {
                            AxisType = AxisType.CategoryAxis,
                            Caption = "Axis X",
                            ShowGridLines = false,
                            ShowCaption = false
                        };
                }
                return _chartAxisX;
            }
            set
            {
                if (_chartAxisX != value)
                {
                    _chartAxisX = value;
                    // From here on the assigned axis's property changes are forwarded; value must
                    // be non-null because the handler is attached immediately.
                    _chartAxisX.PropertyChanged += _chartAxisX_PropertyChanged;
                    RaisePropertyChanged("ChartAxisX");
                }
            }
        }

        [XmlElement("ChartAxisY")]
        public AmChartAxis ChartAxisY
        {
            get
            {
                if (_chartAxisY == null)
                {
                    // The default Y axis is the first value axis captioned "Axis Y"; as with X, it
                    // is created without a change handler.
                    _chartAxisY =
                        new AmChartAxis
                        {
                            AxisType = AxisType.ValueAxis1,
                            Caption = "Axis Y"
                        };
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
        public AmChartAxis ChartAxisY2
        {
            get { return _chartAxisY2; }
            set
            {
                if (_chartAxisY2 != value)
                {
                    _chartAxisY2 = value;
                    // Unlike the X and Y setters, null is accepted here, which is how UseY2Axis
                    // removes the second axis.
                    if (_chartAxisY2 != null)
                    {
                        _chartAxisY2.PropertyChanged += _chartAxisY2_PropertyChanged;
                    }
                    RaisePropertyChanged("ChartAxisY2");
                    // ChartAxisY2Caption is derived from this axis, so it is re-announced whenever
                    // the axis object is replaced.
                    RaisePropertyChanged("ChartAxisY2Caption");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string ChartAxisY2Caption
        {
            get
            {
                // Returns an empty string, not null, when no second axis exists.
                if (ChartAxisY2 == null)
                    return string.Empty;
                return ChartAxisY2.Caption;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool UseY2Axis
        {
            get
            {
                // True exactly when a second axis object is present.
                if (ChartAxisY2 != null)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Turning the axis off blanks its caption before dropping it, so any holder of the
                // old axis object sees an empty caption.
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
                    // Turning it on always installs a fresh axis with the default caption,
                    // replacing an existing second axis and its settings even if one was already
                    // present.
                    ChartAxisY2 = new AmChartAxis
                    {
                        AxisType = AxisType.ValueAxis2,
                        Caption = "Axis Y2"
                    };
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

        [XmlElement("SectionIdentificationMode")]
        public SectionIdentificationMode SectionIdentificationMode
        {
            get { return sectionIdentificationMode; }
            set
            {
                if (sectionIdentificationMode != value)
                {
                    sectionIdentificationMode = value;
                    // Series belonging to the old mode are removed before the notifications go
                    // out, so listeners reading PotentialSeries already see the pruned list.
                    UpdateSeries();
                    RaisePropertyChanged("SectionIdentificationMode");
                    RaisePropertyChanged("PotentialSeries");
                    RaisePropertyChanged("SupportMembers");
                }
            }
        }

        /// <summary>
        /// Removes stored series that came from a query result and carry a section whose mode
        /// differs from the current one; series flagged NotFromQueryResult or without a section are
        /// kept.
        /// </summary>
        private void UpdateSeries()
        {
            List<AmChartSeries> toRemove = new List<AmChartSeries>();
            foreach (AmChartSeries serie in Series)
            {
                if (!serie.NotFromQueryResult && serie.Section != null && serie.Section.SectionIdentificationMode != SectionIdentificationMode)
                {
                    toRemove.Add(serie);
                }
            }
            // Removal happens after the scan because changing the collection while enumerating it
            // throws; each Remove raises Series and PotentialSeries through the collection
            // handler.
            foreach (AmChartSeries serie in toRemove)
            {
                Series.Remove(serie);
            }
        }

       
        [XmlElement("ExcludedRowsUsed")]
        public bool ExcludedRowsUsed
        {
            get { return excludedRowsUsed; }
            set
            {
                if (excludedRowsUsed != value)
                {
                    excludedRowsUsed = value;
                    RaisePropertyChanged("ExcludedRowsUsed");
                }
            }
        }

        [XmlElement("ExcludedRows")]
        public ResultSection ExcludedRows
        {
            get
            {
                // The default excluded-rows section identifies rows by index and is created
                // without a change handler attached.
                if (_excludedRowsSection == null)
                {
                    _excludedRowsSection = new ResultSection()
                    {
                        Source = SectionSource.Row,
                        SectionIdentificationMode = SectionIdentificationMode.Indexes
                    };
                }
                return _excludedRowsSection;
            }
            set
            {
                if (_excludedRowsSection != value)
                {
                    _excludedRowsSection = value;
                    // The handler is attached before Source is corrected, so an assigned section
                    // with any other source is turned into a row section; value must be non-null.
                    _excludedRowsSection.PropertyChanged += _excludedRowsSection_PropertyChanged;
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
                    _excludedColumnsSection = new ResultSection()
                    {
                        Source = SectionSource.Column,
                        SectionIdentificationMode = SectionIdentificationMode.Indexes
                    };
                }
                return _excludedColumnsSection;
            }
            set
            {
                if (_excludedColumnsSection != value)
                {
                    _excludedColumnsSection = value;
                    // Mirrors ExcludedRows: any Source other than Column is overwritten after the
                    // handler is attached.
                    _excludedColumnsSection.PropertyChanged += _excludedColumnsSection_PropertyChanged;
                    if (_excludedColumnsSection.Source != SectionSource.Column)
                    {
                        _excludedColumnsSection.Source = SectionSource.Column;
                    }
                    RaisePropertyChanged("ExcludedColumns");
                }
            }
        }

        void _excludedColumnsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any inner change is reported as a change of the whole ExcludedColumns property.
            RaisePropertyChanged("ExcludedColumns");
        }

        void _excludedRowsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExcludedRows");
        }

        public override object Clone()
        {
            AmChartPresenter response = base.Clone() as AmChartPresenter;
            // If the base clone is not an AmChartPresenter, the cast yields null and null is
            // returned without further copying.
            if (response == null)
                return response;

            // Reading these getters creates the default axes, so both checks are always true. The
            // second value axis is cloned only when present.
            if (ChartAxisX != null)
            {
                response.ChartAxisX = ChartAxisX.Clone() as AmChartAxis;
            }
            if (ChartAxisY != null)
            {
                response.ChartAxisY = ChartAxisY.Clone() as AmChartAxis;
            }
            if (ChartAxisY2 != null)
            {
                response.ChartAxisY2 = ChartAxisY2.Clone() as AmChartAxis;
            }

            // clone series
            response.Series = new ObservableCollectionEx<AmChartSeries>();
            // The clone gets a fresh collection, subscribed through the setter, filled with each
            // series's Clone() result rather than sharing the original collection.
            foreach (AmChartSeries serie in Series)
            {
                response.Series.Add(serie.Clone() as AmChartSeries);
            }

            // clone click actions
            response.ClickActions = new ObservableCollectionEx<ReportClickAction>();
            // Click actions get the same treatment: a new collection of per-item clones.
            foreach (ReportClickAction rca in ClickActions)
            {
                response.ClickActions.Add(rca.Clone() as ReportClickAction);
            }

            return response;
        }

        public override object Copy()
        {
            // Copy round-trips the presenter through StringFunctions serialization, so the copy
            // holds only what that serialization keeps.
            AmChartPresenter response = 
                StringFunctions.Deserialize<AmChartPresenter>(StringFunctions.Serialize<AmChartPresenter>(this, null),null);
            // A new GUID string as ID distinguishes the copy from its source.
            response.ID = Guid.NewGuid().ToString();
            return response;
        }

        public override void PreparePresenterForClient(
            Func<object, object, object, object, string> colorFunction, 
            object colorArg1, 
            object colorArg2, 
            Func<object, object, string> marginFunction, 
            Func<object, string> sizeFunction, 
            Func<object, object, string> translationFunction, 
            object translationArg)
        {
            base.PreparePresenterForClient(colorFunction, colorArg1, colorArg2, marginFunction, sizeFunction, translationFunction, translationArg);
            // Reading Title may first copy Caption into it; a null or empty title is set to
            // string.Empty instead of being passed to the translation function.
            if (!String.IsNullOrEmpty(Title))
            {
                Title = translationFunction(Title, translationArg);
            }
            else
            {
                Title = string.Empty;
            }
            // The X and Y getters create default axes, so these checks always pass and the default
            // captions "Axis X" and "Axis Y" are translated too; the second axis is handled only
            // when present.
            if (ChartAxisX != null)
            {
                if (!String.IsNullOrEmpty(ChartAxisX.Caption))
                {
                    ChartAxisX.Caption = translationFunction(ChartAxisX.Caption, translationArg);
                }
                else
                {
                    ChartAxisX.Caption = string.Empty;
                }
            }
            if (ChartAxisY != null)
            {
                if (!String.IsNullOrEmpty(ChartAxisY.Caption))
                {
                    ChartAxisY.Caption = translationFunction(ChartAxisY.Caption, translationArg);
                }
                else
                {
                    ChartAxisY.Caption = string.Empty;
                }
            }
            if (ChartAxisY2 != null)
            {
                if (!String.IsNullOrEmpty(ChartAxisY2.Caption))
                {
                    ChartAxisY2.Caption = translationFunction(ChartAxisY2.Caption, translationArg);
                }
                else
                {
                    ChartAxisY2.Caption = string.Empty;
                }
            }
            // The Series getter never returns null. Captions are changed in place, so calling this
            // method twice passes already-translated text to the translation function again.
            if (Series != null)
            {
                foreach (AmChartSeries serie in Series)
                {
                    if (!String.IsNullOrEmpty(serie.Caption))
                    {
                        serie.Caption = translationFunction(serie.Caption, translationArg);
                    }
                    else
                    {
                        serie.Caption = string.Empty;
                    }
                }
            }
        }

        private void _chartAxisY_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Axis changes are re-raised under the axis's own property name; for example, a
            // Caption change on the Y axis is reported as "Caption" on the presenter.
            RaisePropertyChanged(e.PropertyName);
        }

        void _chartAxisY2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            // For the second axis, a Caption change also refreshes the derived ChartAxisY2Caption.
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
