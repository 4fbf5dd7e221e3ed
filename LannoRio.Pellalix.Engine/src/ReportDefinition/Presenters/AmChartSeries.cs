/*
 * Describes one series of an amCharts chart in a report: its chart type, how its caption is
 * chosen, bullets, labels, tooltip, stacking, line smoothing and the list of extended summary
 * column names it carries. Apart from Included and NotFromQueryResult, each setter stores a value
 * only when it differs and then raises PropertyChanged for the property and for every derived
 * property that reads it. This lets bound views refresh ResultingCaption, IsStackable,
 * PotentialColumns or AmChartTypesForOverallAmChartType. QueryResult is never serialized and must
 * be set before PotentialColumns or SetDefaultExtendedSummaryColumns can produce anything; both
 * compare its column unique names with Columns. Clone and Copy return a series with a Section from
 * Section.Clone and its own Columns and ExtendedProperties, but the same QueryResult reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.Result;
using System.Collections.ObjectModel;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using Pellalix.Common.Collections;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class AmChartSeries: BaseChartSeries, INotifyPropertyChanged, ICopyableObject
    {
        /// <summary>
        /// This is important to make sure we are creating a copy of reference types 
        /// when [Override Base Results] is used.
        /// </summary>
        public AmChartSeries() : base() { CopyType = CopyableObjectType.AmChartSeries; }

        /// <summary>
        /// Holds runtime state only: the setter stores the value without raising PropertyChanged,
        /// so bindings do not see a change unless something else notifies them.
        /// </summary>
        private bool included = false;
        /// <summary>
        /// This property is not saved into xml and will not be part of the collection after serialization and deserialization
        /// Especially important in Desktop.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool Included
        {
            get { return included; }
            set
            {
                if (included != value)
                {
                    included = value;
                }
            }
        }

        /// <summary>
        /// SetDefaultExtendedSummaryColumns treats series whose flag is false as taken from the
        /// query result, and skips the columns those series already use as their query. Like
        /// Included, its setter raises no notification.
        /// </summary>
        private bool notFromQueryResult = false;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool NotFromQueryResult
        {
            get { return notFromQueryResult; }
            set
            {
                if (notFromQueryResult != value)
                {
                    notFromQueryResult = value;
                }
            }
        }

        /// <summary>
        /// With UseCaptionFromDataColumn true (the default) this returns QueryColumnCaption,
        /// otherwise the base Caption; e.g. QueryColumnCaption "Sales", Caption "Revenue" and the
        /// flag false give "Revenue".
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string ResultingCaption { get { return UseCaptionFromDataColumn ? QueryColumnCaption : Caption; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string Tooltip
        {
            get
            {
                // With no Section the tooltip is a fixed message; otherwise it joins the section's
                // query and mode, so query Q and mode M give "Criteria = Q and MatchType = M.".
                if (Section == null) return "This Series has no Criteria or MatchType.";
                return "Criteria = " + Section.SectionIdentificationQuery + " and MatchType = " + Section.SectionIdentificationMode + ".";
            }
        }

        private string queryColumnCaption = string.Empty;
        /// <summary>
        /// judt saving that we used Criteria: XXXX to match
        /// </summary>
        [XmlAttribute("QueryColumnCaption")]
        public string QueryColumnCaption
        {
            get { return queryColumnCaption; }
            set
            {
                if (queryColumnCaption != value)
                {
                    queryColumnCaption = value;
                    // ResultingCaption reads this value when UseCaptionFromDataColumn is true, so
                    // it is announced together with the property itself.
                    RaisePropertyChanged("QueryColumnCaption");
                    RaisePropertyChanged("ResultingCaption");
                    RaisePropertyChanged("Tooltip");
                }
            }
        }

        /// <summary>
        /// The default Column is the same type that SetDefaultAmChartTypeBasedOnOverallAmChartType
        /// picks for an XY chart.
        /// </summary>
        private PellalixAmChartType _amChartType = PellalixAmChartType.Column;
        [XmlAttribute("AmChartType")]
        public PellalixAmChartType AmChartType
        {
            get { return _amChartType; }
            set
            {
                if (_amChartType != value)
                {
                    _amChartType = value;
                    RaisePropertyChanged("AmChartType");
                    // IsStackable is computed from AmChartType, so it must be announced here or a
                    // bound control would keep showing the old stackability.
                    RaisePropertyChanged("IsStackable");
                }
            }
        }

        /// <summary>
        /// True only for Area, Bar, Column and Line; every other type, such as Pie, TreeMap or
        /// Funnel, reports false.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsStackable { get { return (AmChartType == PellalixAmChartType.Area
                                                || AmChartType == PellalixAmChartType.Bar
                                                || AmChartType == PellalixAmChartType.Column
                                                || AmChartType == PellalixAmChartType.Line); } }

        /// <summary>
        /// No initializer, so a new series starts at the enum's zero value until this is set.
        /// </summary>
        private PellalixOverallAmChartType overallAmChartType;
        [XmlAttribute("OverallAmChartType")]
        public PellalixOverallAmChartType OverallAmChartType
        {
            get { return overallAmChartType; }
            set
            {
                if (overallAmChartType != value)
                {
                    overallAmChartType = value;
                    RaisePropertyChanged("OverallAmChartType");
                    // AmChartTypesForOverallAmChartType is derived from this value, so any list
                    // offering chart type choices has to refresh.
                    RaisePropertyChanged("AmChartTypesForOverallAmChartType");
                }
            }
        }

        /// <summary>
        /// Set OverallAmChartType before calling this. An overall type outside the four handled
        /// cases leaves AmChartType as it was. Assigning through the property also raises the
        /// AmChartType and IsStackable notifications whenever the type actually changes.
        /// </summary>
        public void SetDefaultAmChartTypeBasedOnOverallAmChartType()
        {
            switch (OverallAmChartType)
            {
                case PellalixOverallAmChartType.XYChart:
                    AmChartType = PellalixAmChartType.Column;
                    break;
                case PellalixOverallAmChartType.PieChart:
                    AmChartType = PellalixAmChartType.Pie;
                    break;
                case PellalixOverallAmChartType.TreeMapChart:
                    AmChartType = PellalixAmChartType.TreeMap;
                    break;
                case PellalixOverallAmChartType.SlicedChart:
                    AmChartType = PellalixAmChartType.Funnel;
                    break;
            }
        }

        /// <summary>
        /// This has no XmlAttribute, so XmlSerializer writes it as a child element; the same holds
        /// for ShowPointBullets, Stacked and SmoothLine.
        /// </summary>
        private bool useCaptionFromDataColumn = true;
        public bool UseCaptionFromDataColumn
        {
            get { return useCaptionFromDataColumn; }
            set
            {
                if (useCaptionFromDataColumn != value)
                {
                    useCaptionFromDataColumn = value;
                    RaisePropertyChanged("UseCaptionFromDataColumn");
                    RaisePropertyChanged("ResultingCaption");
                }
            }
        }

        private bool showPointBullets = true;
        /// <summary>
        /// Shows the shapes representing the data points on the Chart
        /// </summary>
        public bool ShowPointBullets
        {
            get { return showPointBullets; }
            set
            {
                if (showPointBullets != value)
                {
                    showPointBullets = value;
                    RaisePropertyChanged("ShowPointBullets");
                }
            }
        }

        /// <summary>
        /// Stored independently of IsStackable: the setter accepts true for any chart type.
        /// </summary>
        private bool stacked = false;
        public bool Stacked
        {
            get { return stacked; }
            set
            {
                if (stacked != value)
                {
                    stacked = value;
                    RaisePropertyChanged("Stacked");
                }
            }
        }

        /// <summary>
        /// Void is the default shape; ShowPointBullets is a separate flag that this setter leaves
        /// unchanged.
        /// </summary>
        private PointBulletShapeType pointBulletShape = PointBulletShapeType.Void;
        [XmlAttribute("PointBulletShape")]
        public PointBulletShapeType PointBulletShape
        {
            get { return pointBulletShape; }
            set
            {
                if (pointBulletShape != value)
                {
                    pointBulletShape = value;
                    RaisePropertyChanged("PointBulletShape");
                }
            }
        }

        private PointBulletSizeType pointBulletSize = PointBulletSizeType.Normal;
        [XmlAttribute("PointBulletSize")]
        public PointBulletSizeType PointBulletSize
        {
            get { return pointBulletSize; }
            set
            {
                if (pointBulletSize != value)
                {
                    pointBulletSize = value;
                    RaisePropertyChanged("PointBulletSize");
                }
            }
        }

        private LabelBulletType labelBulletType = LabelBulletType.None;
        [XmlAttribute("LabelBulletType")]
        public LabelBulletType LabelBulletType
        {
            get { return labelBulletType; }
            set
            {
                if (labelBulletType != value)
                {
                    labelBulletType = value;
                    RaisePropertyChanged("LabelBulletType");
                }
            }
        }

        private LabelBulletPositionType labelBulletPosition = LabelBulletPositionType.Auto;
        [XmlAttribute("LabelBulletPosition")]
        public LabelBulletPositionType LabelBulletPosition
        {
            get { return labelBulletPosition; }
            set
            {
                if (labelBulletPosition != value)
                {
                    labelBulletPosition = value;
                    RaisePropertyChanged("LabelBulletPosition");
                }
            }
        }

        private PieLabelStyleType pieLabelStyle = PieLabelStyleType.Normal;
        [XmlAttribute("PieLabelStyle")]
        public PieLabelStyleType PieLabelStyle
        {
            get { return pieLabelStyle; }
            set
            {
                if (pieLabelStyle != value)
                {
                    pieLabelStyle = value;
                    RaisePropertyChanged("PieLabelStyle");
                }
            }
        }

        private TooltipType tooltipType = TooltipType.ValueAndCategory;
        [XmlAttribute("TooltipType")]
        public TooltipType TooltipType
        {
            get { return tooltipType; }
            set
            {
                if (tooltipType != value)
                {
                    tooltipType = value;
                    RaisePropertyChanged("TooltipType");
                }
            }
        }

        private bool smoothLine = true;
        public bool SmoothLine
        {
            get { return smoothLine; }
            set
            {
                if (smoothLine != value)
                {
                    smoothLine = value;
                    RaisePropertyChanged("SmoothLine");
                }
            }
        }

        /// <summary>
        /// Not serialized, so after a report is loaded it stays null until set again; until then
        /// PotentialColumns is empty and SetDefaultExtendedSummaryColumns adds nothing.
        /// </summary>
        private QueryResult queryResult;

        /// <summary>
        /// this Columns is used in the UI ONLY, firstly to display all STANDARD columns found as a result of table-order-print QueryResult.
        /// and secondly to incorporate extended summary columns in the UI, so the user can manage which ones to add. Both at Series level AND at Config level
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryResult QueryResult
        {
            get { return queryResult; }
            set
            {
                if (queryResult != value)
                {
                    queryResult = value;
                    RaisePropertyChanged("QueryResult");
                    // PotentialColumns is rebuilt from this result on every read, so announcing it
                    // makes bound lists rebuild against the new columns.
                    RaisePropertyChanged("PotentialColumns");
                }
            }
        }

        /// <summary>
        /// It returns Potential Summary columns and also extended columns already contained in the Series
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<ExtendedSummaryColumn> PotentialColumns
        {
            // Builds a new collection on each access rather than caching one. Reading it twice
            // gives two distinct collections, and changes to the returned items never reach
            // Columns.
            get
            {
                return MergeColumnsWithSeries();
            }
        }

        /// <summary>
        /// Produces one entry per query column, in QueryResult order, and sets Included when that
        /// unique name is in Columns. For example, query columns A, B and C with Columns holding B
        /// give entries A, B and C, with only B included. Names in Columns that the query lacks
        /// produce no entry. SingleOrDefault throws if Columns holds the same name twice, so
        /// Columns must keep each name at most once.
        /// </summary>
        private ObservableCollectionEx<ExtendedSummaryColumn> MergeColumnsWithSeries()
        {
            var potentialColumns = new ObservableCollectionEx<ExtendedSummaryColumn>();
            if (QueryResult == null) return potentialColumns;

            foreach (QueryColumn column in QueryResult.Columns)
            {
                var extendedSummaryColumn = new ExtendedSummaryColumn();
                extendedSummaryColumn.Column = column.UniqueName;
                if (!string.IsNullOrWhiteSpace(this.Columns.SingleOrDefault(x => x == column.UniqueName)))
                {
                    extendedSummaryColumn.Included = true;
                }

                potentialColumns.Add(extendedSummaryColumn);
            }

            return potentialColumns;
        }

        /// <summary>
        /// Created lazily by the getter, so callers never get null, and the lazily created instance
        /// gets its handlers exactly once.
        /// </summary>
        private ObservableCollection<string> columns;

        /// <summary>
        /// we need this in order to add Extended Summary Columns to an AmChartSeries.
        /// </summary>
        [XmlArray("Columns")]
        public ObservableCollection<string> Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = new ObservableCollection<string>();
                    // Both events re-raise Columns and PotentialColumns, so adding or removing a
                    // name updates the merged column list in the UI.
                    columns.CollectionChanged += columns_CollectionChanged;
                    ((INotifyPropertyChanged)columns).PropertyChanged += columns_PropertyChanged;
                }
                return columns;
            }
            set
            {
                if (columns != value)
                {
                    columns = value;
                    // A replacement collection gets the same two handlers, so later edits to it
                    // keep notifying.
                    columns.CollectionChanged += columns_CollectionChanged;
                    ((INotifyPropertyChanged)columns).PropertyChanged += columns_PropertyChanged;
                    RaisePropertyChanged("Columns");
                    RaisePropertyChanged("PotentialColumns");
                }
            }
        }

        /// <summary>
        /// ObservableCollection raises PropertyChanged for Count and Item[] on each add or remove.
        /// Together with the CollectionChanged handler, a single edit therefore raises these
        /// notifications several times.
        /// </summary>
        void columns_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Columns");
            RaisePropertyChanged("PotentialColumns");
        }

        void columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Columns");
            RaisePropertyChanged("PotentialColumns");
        }

        /// <summary>
        /// Two series match when both have a Section and the sections agree on both query and
        /// identification mode. A series without a Section matches nothing, not even another series
        /// without one.
        /// </summary>
        public bool Matches(AmChartSeries amChartSeries)
        {
            return (
                Section != null && 
                amChartSeries.Section != null &&
                Section.SectionIdentificationQuery == amChartSeries.Section.SectionIdentificationQuery &&
                Section.SectionIdentificationMode == amChartSeries.Section.SectionIdentificationMode
                );
        }

        /// <summary>
        /// Created lazily like Columns; CollectionChanged and the collection's PropertyChanged both
        /// re-raise ExtendedProperties so that bindings see every edit.
        /// </summary>
        private ObservableCollectionEx<ExtendedProperty> _extendedProperties;
        [XmlArray("ExtendedProperties")]
        public ObservableCollectionEx<ExtendedProperty> ExtendedProperties
        {
            get
            {
                if (_extendedProperties == null)
                {
                    _extendedProperties = new ObservableCollectionEx<ExtendedProperty>();
                    _extendedProperties.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ExtendedProperties_CollectionChanged);
                    _extendedProperties.PropertyChanged += new PropertyChangedEventHandler(ExtendedProperties_PropertyChanged);
                }
                return _extendedProperties;
            }
            set
            {
                if (_extendedProperties != value)
                {
                    _extendedProperties = value;
                    _extendedProperties.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ExtendedProperties_CollectionChanged);
                    _extendedProperties.PropertyChanged += new PropertyChangedEventHandler(ExtendedProperties_PropertyChanged);
                    RaisePropertyChanged("ExtendedProperties");
                }
            }
        }

        void ExtendedProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExtendedProperties");
        }

        void ExtendedProperties_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ExtendedProperties");
        }

        /// <summary>
        /// Recomputed by reflection on every read; the OverallAmChartType setter announces it so
        /// that choice lists refresh.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<PellalixAmChartType> AmChartTypesForOverallAmChartType { get { return GetAmChartTypesBasedOnOverallAmChartType(this.OverallAmChartType); } }

        /// <summary>
        /// Returns the PellalixAmChartType members whose DescriptionAttribute text equals the name
        /// of the given overall type, in Enum.GetValues order, which is by underlying value. For
        /// PieChart, a member described as "PieChart" is returned and one described as "XYChart" is
        /// not. An overall type that no member names gives an empty list.
        /// </summary>
        public static List<PellalixAmChartType> GetAmChartTypesBasedOnOverallAmChartType(PellalixOverallAmChartType pellalixOverallAmChartType)
        {
            List<PellalixAmChartType> amChartTypes = new List<PellalixAmChartType>();

            Type enumType = typeof(PellalixAmChartType);
            foreach (var enumValue in Enum.GetValues(enumType))
            {
                // Every PellalixAmChartType member must carry a DescriptionAttribute naming its
                // overall chart type; a member without one throws on the [0] index.
                if (((DescriptionAttribute)enumType.GetMember(enumValue.ToString())
                    .FirstOrDefault(m => m.DeclaringType == enumType)
                    .GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description == pellalixOverallAmChartType.ToString())
                {
                    amChartTypes.Add((PellalixAmChartType)enumValue);
                }
            }
            return amChartTypes;
        }
        /// <summary>
        /// Needs QueryResult to be set, otherwise nothing is added. For example, query columns A, B
        /// and C, a query-result series querying A, and Columns already holding C leave Columns as
        /// C, B. Each added name raises Columns and PotentialColumns notifications.
        /// </summary>
        public void SetDefaultExtendedSummaryColumns(AmChartPresenter amChartPresenter)
        {
            if (QueryResult != null)
            {
                foreach (QueryColumn column in QueryResult.Columns)
                {
                    // A column is added only when it is not already the query of a series taken
                    // from the query result and is not yet in Columns, which keeps Columns free of
                    // duplicates.
                    if (!amChartPresenter.Series.Any(x => x.NotFromQueryResult == false && x.Section.SectionIdentificationQuery == column.UniqueName) 
                        && !Columns.Contains(column.UniqueName))
                    { 
                        Columns.Add(column.UniqueName);
                    }
                }
            }
        }

        /// <summary>
        /// Clear raises a reset CollectionChanged, which re-raises Columns and PotentialColumns.
        /// Afterwards MergeColumnsWithSeries marks no entry as Included.
        /// </summary>
        public void ClearExtendedSummaryColumns()
        {
            Columns.Clear();
        }

        #region ICopyableObject

        /// <summary>
        /// Returns null when Clone yields none; otherwise it returns the clone with its Section
        /// replaced by a further Section.Clone of this series' Section, and a null Section stays
        /// null.
        /// </summary>
        public object Copy()
        {
            AmChartSeries copy = this.Clone() as AmChartSeries;
            if (copy == null) return null;

            copy.Section = this.Section?.Clone() as ResultSection;
            return copy;
        }

        #endregion



        #region Clone

        public object Clone()
        {
            // MemberwiseClone shares QueryResult with the original; the section is cloned and
            // the Columns and ExtendedProperties lists are copied below.
            AmChartSeries clone = this.MemberwiseClone() as AmChartSeries;
            if (clone == null) return clone;
            clone.ClearPropertyChangedSubscribers();

            clone.Section = this.Section?.Clone() as ResultSection;
            // Nulling both fields before reading through the getters makes the clone create its
            // own collections, with handlers bound to the clone. Without this, the clone would add
            // into and notify through the original's lists.
            clone.columns = null;
            clone._extendedProperties = null;
            foreach (var c in this.Columns) clone.Columns.Add(c);
            // Each ExtendedProperty is recreated with the same Name and Value, so edits to the
            // clone's entries leave the original's entries untouched.
            foreach (var p in this.ExtendedProperties) clone.ExtendedProperties.Add(new ExtendedProperty { Name = p.Name, Value = p.Value });

            return clone;
        }

        #endregion
    }
}
