/*
 * Models one rectangular region of a report layout, placed on a row/column grid with spans and
 * assigned to a numbered layer, holding a single presenter that draws its content. Attributes
 * choose how each member is stored as XML, JSON or BSON, and editor-only state is left out of all
 * three. Every setter reports changes through PropertyChanged, and events from the presenter, the
 * visibility rules and the extended-property list are passed on through the same event so one
 * subscriber sees the whole region. Clone rebuilds the region from its own serialized form, and
 * Copy does the same but gives the result a new ID.
 */
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using MongoDB.Bson.Serialization.Attributes;


namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// The XmlInclude attributes list presenter subclasses so XmlSerializer can write and read them
    /// through the BasePresenter-typed Presenter element.
    /// </summary>
    [XmlInclude(typeof(BasePresenter))]
    [XmlInclude(typeof(SimpleValuePresenter))]
    [XmlInclude(typeof(TablePresenter))]
    [XmlInclude(typeof(StatusPresenter))]
    [XmlInclude(typeof(ChartPresenter))]
    [XmlInclude(typeof(ImagePresenter))]
    [XmlInclude(typeof(TextPresenter))]
    [XmlInclude(typeof(TrendPresenter))]
    [XmlInclude(typeof(BorderPresenter))]
    [XmlInclude(typeof(TemplatePresenter))]
    [XmlInclude(typeof(FunnelPresenter))]
    [XmlInclude(typeof(GaugePresenter))]
    [XmlInclude(typeof(SelectedFilterPresenter))]
    [XmlInclude(typeof(TasksPresenter))]
    [XmlInclude(typeof(PluginPresenter))]
    [XmlInclude(typeof(PieDonutPresenter))]
    [XmlInclude(typeof(ImageSliderPresenter))]
    [XmlInclude(typeof(InputPresenter))]
    [XmlInclude(typeof(TilePresenter))]
    [XmlInclude(typeof(MapPresenter))]
    [XmlInclude(typeof(OperationsPresenter))]
    [XmlInclude(typeof(RadialProgressPresenter))]
    [XmlInclude(typeof(LinearProgressPresenter))]
    public class ReportRegion : INotifyPropertyChanged, ICopyableObject
    {
        /// <summary>
        /// Backing store for CopyType; it is set once in the constructor and is not written by any
        /// serializer.
        /// </summary>
        private CopyableObjectType _copyType;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by RaisePropertyChanged; it is null until a listener subscribes, and the region's
        /// own constructor adds the first one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;

        #endregion

        #region properties
        /// <summary>
        /// Empty until it is assigned or first read; the getter then fills it.
        /// </summary>
        string _id = String.Empty;
        [XmlAttribute("ID")]
        [System.ComponentModel.Category("Identification")]
        public string ID
        {
            // Read lazily: the first read of an empty ID creates a GUID and keeps it, so later
            // reads return the same value. Assigning null or empty makes the next read create a
            // new GUID.
            get
            {
                if (String.IsNullOrEmpty(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                // Notifies only on a real change, so writing the same ID, as a deserializer may
                // do, raises nothing.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        string _caption = String.Empty;
        [XmlAttribute("Caption")]
        [System.ComponentModel.Category("Identification")]
        public string Caption
        {
            get
            {
                // Null or empty is turned into "Area" on read and stored, so the getter never
                // returns an empty caption.
                if (String.IsNullOrEmpty(_caption))
                {
                    _caption = "Area";
                }
                return _caption;
            }
            
            // Unlike most setters here there is no equality check, so every assignment raises
            // Caption, even an unchanged value.
            set
            {
                _caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// Runtime-only marker for the copy mechanism, ignored by the XML, JSON and BSON
        /// serializers.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType
        {
            get { return _copyType; }
            set { _copyType = value; }
        }

        /// <summary>
        /// Layer index of the region. Changing it through the setter also makes
        /// ReportRegion_PropertyChanged copy the matching layer's caption into LayerCaption.
        /// </summary>
        int _layerNo;
        [XmlAttribute("LayerNo")]
        public int LayerNo
        {
            get
            {
                return _layerNo;
            }
            set
            {
                if (_layerNo != value)
                {
                    _layerNo = value;
                    RaisePropertyChanged("LayerNo");
                }
            }
        }

        string _layerCaption;
        [XmlAttribute("LayerCaption")]
        public string LayerCaption
        {
            get
            {
                // The default is built from LayerNo at the first read and then kept. For example,
                // LayerNo 3 gives "Layer 3", and a later LayerNo change does not rebuild it unless
                // a matching entry in Layers supplies a caption.
                if (String.IsNullOrEmpty(_layerCaption))
                {
                    _layerCaption = "Layer " + LayerNo.ToString();
                }
                return _layerCaption;
            }
            set
            {
                if (_layerCaption != value)
                {
                    _layerCaption = value;
                    RaisePropertyChanged("LayerCaption");
                }
            }
        }

        /// <summary>
        /// Zero-based grid column; the setter never stores a negative value.
        /// </summary>
        int _column;
        [XmlAttribute("Column")]
        public int Column
        {
            get
            {
                return _column;
            }

            set
            {
                // The equality check runs before clamping, so setting -5 on a column that is
                // already 0 passes the check, is clamped to 0 and still raises Column.
                if (_column != value)
                {
                    if (value < 0)
                    {
                        value = 0;
                    }
                    _column = value;
                    RaisePropertyChanged("Column");
                }
            }
        }

        /// <summary>
        /// Columns covered by the region; it starts at 1 and is never stored below 1.
        /// </summary>
        int _columnSpan = 1;
        [XmlAttribute("ColumnSpan")]
        public int ColumnSpan
        {
            get
            {
                return _columnSpan;
            }

            set
            {
                // Values below 1 are raised to 1. For example, 0 or -2 both store 1, and as with
                // Column the change event fires whenever the unclamped value differed.
                if (_columnSpan != value)
                {
                    if (value < 1)
                    {
                        value = 1;
                    }
                    _columnSpan = value;
                    RaisePropertyChanged("ColumnSpan");
                }
            }
        }

        /// <summary>
        /// Zero-based grid row, clamped to 0 in the same way as Column.
        /// </summary>
        int _row;
        [XmlAttribute("Row")]
        public int Row
        {
            get
            {
                return _row;
            }

            set
            {
                if (_row != value)
                {
                    if (value < 0)
                    {
                        value = 0;
                    }
                    _row = value;
                    RaisePropertyChanged("Row");
                }
            }
        }

        /// <summary>
        /// Rows covered by the region; it starts at 1 and has the same floor of 1 as ColumnSpan.
        /// </summary>
        int _rowSpan = 1;
        [XmlAttribute("RowSpan")]
        public int RowSpan
        {
            get
            {
                return _rowSpan;
            }

            set
            {
                if (_rowSpan != value)
                {
                    if (value < 1)
                    {
                        value = 1;
                    }
                    _rowSpan = value;
                    RaisePropertyChanged("RowSpan");
                }
            }
        }

        /// <summary>
        /// Rule set that feeds VisibilityRulesIsInUse; the constructor assigns one, so it is not
        /// null after construction.
        /// </summary>
        RegionVisibilityRules _visibilityRules;
        [XmlElement("VisibilityRules")]
        public RegionVisibilityRules VisibilityRules
        {
            get { return _visibilityRules; }
            set
            {
                if (_visibilityRules != value)
                {
                    _visibilityRules = value;
                    RaisePropertyChanged("VisibilityRules");

                    // Each assigned rule set gets the forwarding handler, so edits inside the
                    // rules show up as a VisibilityRulesIsInUse change on the region.
                    _visibilityRules.PropertyChanged += VisibilityRules_PropertyChanged; ;
                }
            }
        }

        /// <summary>
        /// Any property change in the rule set may change the combined in-use flag, so that derived
        /// property is re-announced whatever changed.
        /// </summary>
        private void VisibilityRules_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("VisibilityRulesIsInUse");
        }

        /// <summary>
        /// Defaults to true; false counts as a visibility rule being in use.
        /// </summary>
        bool _printInclude = true;
        [XmlAttribute("PrintInclude")]
        public bool PrintInclude
        {
            get { return _printInclude; }
            set
            {
                if (_printInclude != value)
                {
                    _printInclude = value;
                    RaisePropertyChanged("PrintInclude");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        ResultSlice _valueSection;
        [XmlElement("ValueSection")]
        public ResultSlice ValueSection
        {
            get
            {
                // Created on first read when nothing is assigned, so callers never get null from
                // this getter.
                if (_valueSection == null)
                {
                    _valueSection = new ResultSlice();
                }

                return _valueSection;
            }
            set
            {
                if (_valueSection != value)
                {
                    _valueSection = value;
                    RaisePropertyChanged("ValueSection");
                }
            }
        }

        /// <summary>
        /// Visibility switch used in place of AdvancedDataRule when the presenter belongs to a tile
        /// template; see VisibilityRulesIsInUse.
        /// </summary>
        bool useVisibilityColumn;
        [XmlAttribute("UseVisibilityColumn")]
        public bool UseVisibilityColumn
        {
            get { return useVisibilityColumn; }
            set
            {
                if (useVisibilityColumn != value)
                {
                    useVisibilityColumn = value;
                    RaisePropertyChanged("UseVisibilityColumn");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        /// <summary>
        /// Name of the column that drives visibility; it starts empty, not null.
        /// </summary>
        string visibilityColumn = "";
        [XmlElement("VisibilityColumn")]
        public string VisibilityColumn
        {
            get { return visibilityColumn; }
            set
            {
                if (visibilityColumn != value)
                {
                    visibilityColumn = value;
                    RaisePropertyChanged("VisibilityColumn");
                }
            }
        }

        /// <summary>
        /// This and the next two properties hold comparison settings that are stored and announced
        /// on change but not read elsewhere in this class.
        /// </summary>
        ComparerType comparerTiles;
        [XmlElement("ComparerTiles")]
        public ComparerType ComparerTiles
        {
            get { return comparerTiles; }
            set
            {
                if (comparerTiles != value)
                {
                    comparerTiles = value;
                    RaisePropertyChanged("ComparerTiles");
                }
            }
        }

        string _comparer;
        [XmlElement("Comparer")]
        public string Comparer
        {
            get { return _comparer; }
            set
            {
                if (_comparer != value)
                {
                    _comparer = value;
                    RaisePropertyChanged("Comparer");
                }
            }
        }

        double _compareValue;
        [XmlElement("CompareValue")]
        public double CompareValue
        {
            get { return _compareValue; }
            set
            {
                if (_compareValue != value)
                {
                    _compareValue = value;
                    RaisePropertyChanged("CompareValue");
                }
            }
        }

        /// <summary>
        /// Record-count condition; setting it also re-announces VisibilityRulesIsInUse because it
        /// is part of that flag.
        /// </summary>
        bool onlyVisibleWhanAtLeastOneRecordFound;
        [XmlAttribute("OnlyVisibleWhanAtLeastOneRecordFound")]
        public bool OnlyVisibleWhanAtLeastOneRecordFound
        {
            get { return onlyVisibleWhanAtLeastOneRecordFound; }
            set
            {
                if (onlyVisibleWhanAtLeastOneRecordFound != value)
                {
                    onlyVisibleWhanAtLeastOneRecordFound = value;
                    RaisePropertyChanged("OnlyVisibleWhanAtLeastOneRecordFound");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        /// <summary>
        /// Opposite record-count condition; it also feeds VisibilityRulesIsInUse.
        /// </summary>
        bool onlyVisibleWhenNoRecords;
        [XmlAttribute("OnlyVisibleWhenNoRecords")]
        public bool OnlyVisibleWhenNoRecords
        {
            get { return onlyVisibleWhenNoRecords; }
            set
            {
                if (onlyVisibleWhenNoRecords != value)
                {
                    onlyVisibleWhenNoRecords = value;
                    RaisePropertyChanged("OnlyVisibleWhenNoRecords");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        /// <summary>
        /// Condition tied to query execution; it also feeds VisibilityRulesIsInUse.
        /// </summary>
        bool onlyVisibleBeforeReportQueryExecuted;
        [XmlAttribute("OnlyVisibleBeforeReportQueryExecuted")]
        public bool OnlyVisibleBeforeReportQueryExecuted
        {
            get { return onlyVisibleBeforeReportQueryExecuted; }
            set
            {
                if (onlyVisibleBeforeReportQueryExecuted != value)
                {
                    onlyVisibleBeforeReportQueryExecuted = value;
                    RaisePropertyChanged("OnlyVisibleBeforeReportQueryExecuted");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        /// <summary>
        /// Data rule flag that VisibilityRulesIsInUse reads only when the presenter is absent or
        /// not part of a tile template.
        /// </summary>
        bool advancedDataRule;
        [XmlAttribute("AdvancedDataRule")]
        public bool AdvancedDataRule
        {
            get { return advancedDataRule; }
            set
            {
                if (advancedDataRule != value)
                {
                    advancedDataRule = value;
                    RaisePropertyChanged("AdvancedDataRule");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        /// <summary>
        /// Computed on each read and never stored. Each setter whose value is part of the
        /// expression raises this name as well, so bound views refresh it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool VisibilityRulesIsInUse
        {
            get
            {
                // Picks which data-rule flag counts. With a tile-template presenter,
                // UseVisibilityColumn true and AdvancedDataRule false give true; with no presenter
                // the same values give false.
                var dataRuleInUse = Presenter != null && Presenter.BelongsToTileTemplate ? UseVisibilityColumn : AdvancedDataRule;

                // True when any rule applies: active rule set, the chosen data rule, print
                // exclusion, any of the three "only visible" conditions, or hiding on web, mobile
                // or tablet. With every default in place (all device flags and PrintInclude true,
                // the rest false), it depends only on VisibilityRules.IsInUse.
                return    VisibilityRules.IsInUse || dataRuleInUse
                        || !PrintInclude 
                        || OnlyVisibleBeforeReportQueryExecuted
                        || OnlyVisibleWhanAtLeastOneRecordFound 
                        || OnlyVisibleWhenNoRecords 
                        || !VisibleOnWeb 
                        || !VisibleOnMobile 
                        || !VisibleOnTablet;
            }
        }

        /// <summary>
        /// Per-device visibility flags all default to true, and clearing any one of them counts as
        /// a rule in use.
        /// </summary>
        bool visibleOnWeb = true;
        [XmlAttribute("VisibleOnWeb")]
        public bool VisibleOnWeb
        {
            get { return visibleOnWeb; }
            set
            {
                if (visibleOnWeb != value)
                {
                    visibleOnWeb = value;
                    RaisePropertyChanged("VisibleOnWeb");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        bool visibleOnTablet = true;
        [XmlAttribute("VisibleOnTablet")]
        public bool VisibleOnTablet
        {
            get { return visibleOnTablet; }
            set
            {
                if (visibleOnTablet != value)
                {
                    visibleOnTablet = value;
                    RaisePropertyChanged("VisibleOnTablet");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        bool visibleOnMobile = true;
        [XmlAttribute("VisibleOnMobile")]
        public bool VisibleOnMobile
        {
            get { return visibleOnMobile; }
            set
            {
                if (visibleOnMobile != value)
                {
                    visibleOnMobile = value;
                    RaisePropertyChanged("VisibleOnMobile");
                    RaisePropertyChanged("VisibilityRulesIsInUse");
                }
            }
        }

        /// <summary>
        /// Constant true and not serialized.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool ShowSupportImage { get { return true; } }

        /// <summary>
        /// Editor selection state; not persisted and raised only on a real change.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        private bool _isSelected;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            // Raises IsExpanded on every assignment, even when the value is unchanged.
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        private bool _isExpanded;

        /// <summary>
        /// Assigned from outside and not serialized. ReportRegion_PropertyChanged uses it to look
        /// up a caption for the current LayerNo and skips the lookup while it is null.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollection<Layer> Layers { get; set; }

        /// <summary>
        /// The single presenter of the region; Items and PresenterItems expose it as a one-element
        /// collection.
        /// </summary>
        BasePresenter _presenter;

        /// <summary>
        /// TypeNameHandling.Objects makes Json.NET write the concrete type, so a derived presenter
        /// comes back as the same subclass.
        /// </summary>
        [XmlElement("Presenter")]
        [JsonProperty(TypeNameHandling = TypeNameHandling.Objects)]
        public BasePresenter Presenter
        {
            get
            {
                return _presenter;
            }
            // The order matters: detach the handler from the old presenter, attach it to the new
            // one, empty the Items cache, link the presenter back to this region, then notify.
            // Detaching first stops a replaced presenter from still forwarding events into this
            // region.
            set
            {
                if (_presenter != value)
                {
                    if (_presenter != null)
                    {
                        _presenter.PropertyChanged -= _presenter_PropertyChanged;
                    }

                    _presenter = value;
                    if (_presenter != null)
                    {
                        // The branch only picks the cast used to reach PropertyChanged; every
                        // branch attaches the same forwarding handler once.
                        if (_presenter is TextPresenter)
                        {
                            ((TextPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is ImagePresenter)
                        {
                            ((ImagePresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is SimpleValuePresenter)
                        {
                            ((SimpleValuePresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is TrendPresenter)
                        {
                            ((TrendPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is StatusPresenter)
                        {
                            ((StatusPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is TablePresenter)
                        {
                            ((TablePresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is ChartPresenter)
                        {
                            ((ChartPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is EntityViewPresenter)
                        {
                            ((EntityViewPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is FunnelPresenter)
                        {
                            ((FunnelPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is GaugePresenter)
                        {
                            ((GaugePresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is SelectedFilterPresenter)
                        {
                            ((SelectedFilterPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is PieDonutPresenter)
                        {
                            ((PieDonutPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        } 
                        else if (_presenter is ImageSliderPresenter)
                        {
                            ((ImageSliderPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else if (_presenter is InputPresenter)
                        {
                            ((InputPresenter)_presenter).PropertyChanged += _presenter_PropertyChanged;
                        }
                        else
                        {
                            _presenter.PropertyChanged += _presenter_PropertyChanged;
                        }

                    }

                    // The cached list still holds the previous presenter, so it is emptied; with a
                    // presenter it is refilled on the next read of Items, without one Items returns
                    // null.
                    if (_items != null)
                    {
                        _items.Clear();
                    }

                    // ParentID is taken from ID, so reading it here creates the GUID if the region
                    // has none yet.
                    if (_presenter != null)
                    {
                        _presenter.ParentID = ID;
                        _presenter.ParentReportRegion = this;
                    }

                    // Items is announced too, because the cached collection was emptied and will
                    // hold the new presenter on its next read.
                    RaisePropertyChanged("Presenter");
                    RaisePropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Relays presenter changes as if they were the region's own properties, so listeners on
        /// the region see them under the same name. The names in the list are not forwarded, except
        /// "Layers", which is re-raised under the dotted name "Presenter.Layers".
        /// </summary>
        private void _presenter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Img" ||
                e.PropertyName == "ImgName" ||
                e.PropertyName == "Layers" ||
                e.PropertyName == "SelectedColumn" ||
                e.PropertyName == "AvailableLayers" ||
                e.PropertyName == "PotentialColumns" ||
                e.PropertyName == "IsTemplateOutdated" ||
                e.PropertyName == "QueryResult" ||
                e.PropertyName == "Templates" ||
                e.PropertyName == "PotentialLayers" ||
                e.PropertyName == "PotentialSeries" ||
                e.PropertyName == "AllMasterTileTemplates" ||
                e.PropertyName == "SupportMembers" ||
                e.PropertyName == "MasterTileTemplateCaption" ||
                e.PropertyName == "MasterTileTemplateIsNonExisting" ||
                e.PropertyName == "MasterTileTemplateLastAvailableVersionDate" ||
                e.PropertyName == "PotentialColumnsForLayers" ||
                e.PropertyName == "TableColumnDefinitionsForAxis" ||
                e.PropertyName == "PotentialColumnsForHeatmaps" ||
                e.PropertyName == "PotentialDisabledWhenAxes")
            {
                if (e.PropertyName == "Layers")
                {
                    RaisePropertyChanged("Presenter.Layers");
                }
            }
            else
            {
                // Every other name passes through unchanged. For example, a presenter change of
                // "Title" raises "Title" on the region.
                RaisePropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Lazily built cache behind Items; the Presenter setter empties it on each presenter
        /// change.
        /// </summary>
        ObservableCollectionEx<BasePresenter> _items;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<BasePresenter> Items
        {
            get
            {
                // Without a presenter the getter returns null rather than an empty collection, so
                // callers must check for null.
                if (Presenter != null)
                {
                    if (_items == null)
                    {

                        _items = new ObservableCollectionEx<BasePresenter>();
                    }

                    // Refills only when empty, so the collection holds at most the one presenter.
                    // After the Presenter setter empties it, the next read adds the new presenter.
                    if (_items.Count < 1)
                    {
                        _items.Add(Presenter);
                    }

                    return _items;
                }
                
                return null;
            }
        }

        /// <summary>
        /// Another name for Items with the same null-when-empty behaviour.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<BasePresenter> PresenterItems
        {
            get
            {
                return Items;
            }
        }

        /// <summary>
        /// Created on first read, like the setter path, with both change handlers attached.
        /// </summary>
        ObservableCollectionEx<ExtendedProperty> _extendedProperties;
        [XmlArray("ExtendedProperties")]
        public ObservableCollectionEx<ExtendedProperty> ExtendedProperties
        {
            get
            {
                if (_extendedProperties == null)
                {
                    _extendedProperties = new ObservableCollectionEx<ExtendedProperty>();
                    _extendedProperties.CollectionChanged += _extendedProperties_CollectionChanged;
                    _extendedProperties.PropertyChanged += _extendedProperties_PropertyChanged;
                }

                return _extendedProperties;

            }
            // An assigned collection gets the same two handlers as one created by the getter, so
            // changes are forwarded either way.
            set
            {
                if (_extendedProperties != value)
                {
                    _extendedProperties = value;
                    _extendedProperties.CollectionChanged += _extendedProperties_CollectionChanged;
                    _extendedProperties.PropertyChanged += _extendedProperties_PropertyChanged;
                    RaisePropertyChanged("ExtendedProperties");
                }
            }
        }

        /// <summary>
        /// Changes reported through the collection's own PropertyChanged are re-raised as an
        /// ExtendedProperties change on the region.
        /// </summary>
        private void _extendedProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExtendedProperties");
        }

        /// <summary>
        /// Adding, removing or replacing entries is reported the same way, so one subscription to
        /// ExtendedProperties covers both kinds of change.
        /// </summary>
        private void _extendedProperties_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ExtendedProperties");
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets the object state the class relies on before its own change handler is attached.
        /// </summary>
        public ReportRegion()
        {
            CopyType = CopyableObjectType.ReportRegion;
            // Assigned through the setter so the rules' change handler is attached. No listener
            // exists yet, so the raised event goes nowhere.
            VisibilityRules = new RegionVisibilityRules();

            // The region listens to its own event so a LayerNo change can sync LayerCaption from
            // Layers.
            PropertyChanged += ReportRegion_PropertyChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reacts only to LayerNo. Each layer whose number matches overwrites LayerCaption in turn,
        /// so with several matches the last one wins, and with none the caption is left as it was.
        /// </summary>
        private void ReportRegion_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LayerNo")
            {
                if (Layers != null)
                {
                    foreach (var l in Layers)
                    {
                        if (l.LayerNo == LayerNo)
                        {
                            LayerCaption = l.Caption;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the row directly, skipping the clamp to 0 and the change notification of the Row
        /// setter.
        /// </summary>
        public void SetRow(int row)
        {
            _row = row;
        }

        /// <summary>
        /// Writes the column directly, without clamping or raising Column.
        /// </summary>
        public void SetColumn(int col)
        {
            _column = col;
        }

        /// <summary>
        /// Writes the layer number without raising LayerNo, so ReportRegion_PropertyChanged does
        /// not run and LayerCaption is not synced.
        /// </summary>
        public void ResetLayerNo(int layerNo)
        {
            _layerNo = layerNo;
        }

        /// <summary>
        /// Sets the caption without raising LayerCaption. Null or empty still turns into "Layer n"
        /// on the next read.
        /// </summary>
        public void ResetLayerCaption(string caption)
        {
            _layerCaption = caption;
        }


        #region ICloneable Members

        /// <summary>
        /// Builds a separate region by serializing this one to a string and reading it back, then
        /// patches the presenter values copied below. The result keeps the same ID; use Copy for a
        /// new one.
        /// </summary>
        public object Clone()
        {
            var region = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<ReportRegion>(global::Pellalix.Common.Utilities.StringFunctions.Serialize<ReportRegion>(this, null), null);

            // Runs only when both the source and the rebuilt region have a presenter; otherwise
            // the deserialized region is returned as it is.
            if (region.Presenter != null && Presenter != null)
            {
                region.Presenter.BelongsToTileTemplate = Presenter.BelongsToTileTemplate;
                region.Presenter.ReportDefinitionReference = Presenter.ReportDefinitionReference;
                region.Presenter.CopyType = region.Presenter.CopyType;
                // Points the copied presenter at the new region so it does not refer back to the
                // source.
                region.Presenter.ParentReportRegion = region;

                // For input presenters, InputDefinition is assigned from the source presenter
                // after the round trip.
                if (Presenter is InputPresenter)
                {
                    ((InputPresenter)region.Presenter).InputDefinition = ((InputPresenter)Presenter).InputDefinition;
                }
            }

            return region;
        }

        /// <summary>
        /// Clone plus a new identity, for making a second region next to the original.
        /// </summary>
        public object Copy()
        {
            ReportRegion Region = Clone() as ReportRegion;
            // When Clone does not give a ReportRegion, the null result is returned without
            // assigning an ID.
            if (Region == null)
            {
                return Region;
            }
            // A fresh GUID replaces the cloned ID so the copy can coexist with its source. The
            // presenter's ParentID is not changed by this assignment.
            Region.ID = Guid.NewGuid().ToString();
            return Region;
        }

        #endregion

        /// <summary>
        /// Hands the settings engine to the presenter; without a presenter nothing happens.
        /// </summary>
        public void ApplyConfigs(SettingsEngine settingsEngine)
        {
            if (Presenter != null)
            {
                Presenter.ApplyConfigs(settingsEngine);
            }
        }

        #endregion

        /// <summary>
        /// Protected so subclasses can raise notifications. With no subscribers the call does
        /// nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
