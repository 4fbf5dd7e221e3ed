/*
 * Holds a map presenter's stored settings and keeps listeners informed of edits anywhere inside
 * them. Nested objects, once hooked by their getter or setter, have their own change events
 * re-raised under the presenter property that holds them; these are the layer collection, the
 * default layer, the marker brush and the excluded-rows section. Marker size, colour and shape
 * each pair a flag with a fixed value and a column name. The designer-only QueryResult, together
 * with IncludedTooltipTuples, feeds ExtendedSummaryColumns, a list rebuilt on each read, and a
 * change to either raises a change of it. Copy round-trips through XML with a new ID, so members
 * marked XmlIgnore are not carried over.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A map: the layers drawn on it, where it starts (InitialPreset, or the stored preset named
    /// by InitialPresetID when UsePreset is set) and the markers with their tooltip columns.
    /// </summary>
    public class MapPresenter : BaseChartPresenter
    {
        /// <summary>
        /// Created on first read of Layers and hooked there to both of its change events.
        /// </summary>
        private ObservableCollectionEx<MapPresenterLayer> _layers;
        private MapPresenterLayer _defaultMapPresenterLayer;
        private MapPresenterInitialPreset _initialPreset;
        private string _initialPresetID = string.Empty;
        private bool _usePreset;
        /// <summary>
        /// The default icon set is FontAwesome; the fixed icon text starts empty.
        /// </summary>
        private MapIconTypes _mapIcon = MapIconTypes.FontAwesome;
        private string _markerShapeFixedIcon = string.Empty;
        /// <summary>
        /// Column names picked for the tooltip; created on first read of IncludedTooltipTuples.
        /// </summary>
        private ObservableCollection<string> _includedTooltipTuples;
        /// <summary>
        /// Never serialized; the designer sets it to list the available query columns.
        /// </summary>
        private QueryResult _queryResult;
        private bool _markerSizeDynamic;
        /// <summary>
        /// Fixed marker size used while MarkerSizeDynamic is false; defaults to Ten.
        /// </summary>
        private MapPresenterMarkerSizes _markerSizeFixedSize = MapPresenterMarkerSizes.Ten;
        private string _markerSizeDynamicColumn = string.Empty;
        private bool _markerColorDynamic;
        /// <summary>
        /// Brush for the fixed marker colour; created on first read of MarkerColor.
        /// </summary>
        private PellalixSimpleGradientBrush _markerColor;
        private string _markerColorDynamicColumn = string.Empty;
        private bool _markerShapeDynamic;
        private bool _markerShapeFixed;
        private string _markerShapeDynamicColumn = string.Empty;
        /// <summary>
        /// Created on first read of ExcludedRows with a row source whose rows are identified by
        /// index.
        /// </summary>
        private ResultSection _excludedRowsSection;

        /// <summary>
        /// Presets caption, type, stretch alignment and copy type; the nested collections, brush
        /// and section are created on first read rather than here.
        /// </summary>
        public MapPresenter()
        {
            Caption = "Map";
            PresenterType = PresenterType.Map;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.MapPresenter;
        }

        /// <summary>
        /// Copies of stored map layers; they are refreshed from the stored layers when the report
        /// is loaded.
        /// </summary>
        [XmlArray("Layers")]
        public ObservableCollectionEx<MapPresenterLayer> Layers
        {
            get
            {
                // Built on first read, so Layers never returns null; adding or removing layers and
                // the collection's own PropertyChanged both surface as a Layers change.
                if (_layers == null)
                {
                    _layers = new ObservableCollectionEx<MapPresenterLayer>();
                    _layers.CollectionChanged += _layers_CollectionChanged;
                    _layers.PropertyChanged += _layers_PropertyChanged;
                }
                return _layers;
            }
            set
            {
                if (_layers != value)
                {
                    // The new collection is hooked to the same two handlers before Layers is
                    // raised.
                    _layers = value;
                    _layers.CollectionChanged += _layers_CollectionChanged;
                    _layers.PropertyChanged += _layers_PropertyChanged;
                    RaisePropertyChanged("Layers");
                }
            }
        }

        /// <summary>
        /// Re-raised under Layers so that a single listener on the presenter covers the collection.
        /// </summary>
        private void _layers_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Layers");
        }

        private void _layers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Layers");
        }

        [XmlElement("DefaultMapPresenterLayer")]
        public MapPresenterLayer DefaultMapPresenterLayer
        {
            get { return _defaultMapPresenterLayer; }
            set
            {
                if (_defaultMapPresenterLayer != value)
                {
                    _defaultMapPresenterLayer = value;
                    // A null default layer is stored without a subscription.
                    if (_defaultMapPresenterLayer != null)
                    {
                        _defaultMapPresenterLayer.PropertyChanged += _defaultMapPresenterLayer_PropertyChanged;
                    }
                    RaisePropertyChanged("DefaultMapPresenterLayer");
                }
            }
        }

        /// <summary>
        /// Edits inside the default layer surface as a DefaultMapPresenterLayer change.
        /// </summary>
        private void _defaultMapPresenterLayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("DefaultMapPresenterLayer");
        }

        [XmlElement("InitialPreset")]
        public MapPresenterInitialPreset InitialPreset
        {
            get { return _initialPreset; }
            set
            {
                if (_initialPreset != value)
                {
                    _initialPreset = value;
                    RaisePropertyChanged("InitialPreset");
                }
            }
        }

        [XmlAttribute("InitialPresetID")]
        public string InitialPresetID
        {
            get { return _initialPresetID; }
            set
            {
                // Holds the ID of a stored preset as text; it is kept even while UsePreset is
                // false.
                if (_initialPresetID != value)
                {
                    _initialPresetID = value;
                    RaisePropertyChanged("InitialPresetID");
                }
            }
        }

        [XmlAttribute("UsePreset")]
        public bool UsePreset
        {
            get { return _usePreset; }
            set
            {
                // Only the flag is stored; InitialPreset and InitialPresetID both keep their
                // values whichever way it is set.
                if (_usePreset != value)
                {
                    _usePreset = value;
                    RaisePropertyChanged("UsePreset");
                }
            }
        }

        [XmlAttribute("MapIcon")]
        public MapIconTypes MapIcon
        {
            get { return _mapIcon; }
            set
            {
                if (_mapIcon != value)
                {
                    _mapIcon = value;
                    RaisePropertyChanged("MapIcon");
                }
            }
        }

        [XmlAttribute("MarkerShapeFixedIcon")]
        public string MarkerShapeFixedIcon
        {
            get { return _markerShapeFixedIcon; }
            set
            {
                // Icon text used when MarkerShapeFixed is set; it is stored as given without
                // checks.
                if (_markerShapeFixedIcon != value)
                {
                    _markerShapeFixedIcon = value;
                    RaisePropertyChanged("MarkerShapeFixedIcon");
                }
            }
        }

        /// <summary>
        /// Whether the marker size comes from MarkerSizeDynamicColumn instead of MarkerSizeFixedSize.
        /// </summary>
        [XmlAttribute("MarkerSizeDynamic")]
        public bool MarkerSizeDynamic
        {
            get { return _markerSizeDynamic; }
            set
            {
                // Only the flag is stored; MarkerSizeFixedSize and MarkerSizeDynamicColumn both
                // keep their values whichever way it is set.
                if (_markerSizeDynamic != value)
                {
                    _markerSizeDynamic = value;
                    RaisePropertyChanged("MarkerSizeDynamic");
                }
            }
        }

        [XmlAttribute("MarkerSizeFixedSize")]
        public MapPresenterMarkerSizes MarkerSizeFixedSize
        {
            get { return _markerSizeFixedSize; }
            set
            {
                if (_markerSizeFixedSize != value)
                {
                    _markerSizeFixedSize = value;
                    RaisePropertyChanged("MarkerSizeFixedSize");
                }
            }
        }

        /// <summary>
        /// The unique name of the query column that gives the marker size.
        /// </summary>
        [XmlAttribute("MarkerSizeDynamicColumn")]
        public string MarkerSizeDynamicColumn
        {
            get { return _markerSizeDynamicColumn; }
            set
            {
                // Not checked against the query columns here; a name with no matching column is
                // stored as given.
                if (_markerSizeDynamicColumn != value)
                {
                    _markerSizeDynamicColumn = value;
                    RaisePropertyChanged("MarkerSizeDynamicColumn");
                }
            }
        }

        /// <summary>
        /// Whether the marker colour comes from MarkerColorDynamicColumn instead of MarkerColor.
        /// </summary>
        [XmlAttribute("MarkerColorDynamic")]
        public bool MarkerColorDynamic
        {
            get { return _markerColorDynamic; }
            set
            {
                // Switching this flag leaves MarkerColor and MarkerColorDynamicColumn as they are,
                // so switching back restores the earlier choice.
                if (_markerColorDynamic != value)
                {
                    _markerColorDynamic = value;
                    RaisePropertyChanged("MarkerColorDynamic");
                }
            }
        }

        [XmlElement("MarkerColor")]
        public PellalixSimpleGradientBrush MarkerColor
        {
            get
            {
                if (_markerColor == null)
                {
                    // Built on first read, so that the designer's colour picker has a brush to edit.
                    _markerColor = new PellalixSimpleGradientBrush();
                    _markerColor.PropertyChanged += _markerColor_PropertyChanged;
                }
                return _markerColor;
            }
            set
            {
                if (_markerColor != value)
                {
                    _markerColor = value;
                    // A null brush is stored, but the getter replaces it with a new hooked brush
                    // on the next read, so readers never see null.
                    if (_markerColor != null)
                    {
                        _markerColor.PropertyChanged += _markerColor_PropertyChanged;
                    }
                    RaisePropertyChanged("MarkerColor");
                }
            }
        }

        /// <summary>
        /// Edits inside the brush surface as a MarkerColor change.
        /// </summary>
        private void _markerColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MarkerColor");
        }

        /// <summary>
        /// The unique name of the query column that gives the marker colour.
        /// </summary>
        [XmlAttribute("MarkerColorDynamicColumn")]
        public string MarkerColorDynamicColumn
        {
            get { return _markerColorDynamicColumn; }
            set
            {
                if (_markerColorDynamicColumn != value)
                {
                    _markerColorDynamicColumn = value;
                    RaisePropertyChanged("MarkerColorDynamicColumn");
                }
            }
        }

        /// <summary>
        /// Whether the marker shape comes from MarkerShapeDynamicColumn.
        /// </summary>
        [XmlAttribute("MarkerShapeDynamic")]
        public bool MarkerShapeDynamic
        {
            get { return _markerShapeDynamic; }
            set
            {
                if (_markerShapeDynamic != value)
                {
                    _markerShapeDynamic = value;
                    RaisePropertyChanged("MarkerShapeDynamic");
                }
            }
        }

        /// <summary>
        /// Whether the marker shows MarkerShapeFixedIcon.
        /// </summary>
        [XmlAttribute("MarkerShapeFixed")]
        public bool MarkerShapeFixed
        {
            get { return _markerShapeFixed; }
            set
            {
                // MarkerShapeFixed and MarkerShapeDynamic are separate flags; no setter here
                // clears one when the other is set.
                if (_markerShapeFixed != value)
                {
                    _markerShapeFixed = value;
                    RaisePropertyChanged("MarkerShapeFixed");
                }
            }
        }

        /// <summary>
        /// The unique name of the query column that gives the marker shape.
        /// </summary>
        [XmlAttribute("MarkerShapeDynamicColumn")]
        public string MarkerShapeDynamicColumn
        {
            get { return _markerShapeDynamicColumn; }
            set
            {
                if (_markerShapeDynamicColumn != value)
                {
                    _markerShapeDynamicColumn = value;
                    RaisePropertyChanged("MarkerShapeDynamicColumn");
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
                    // The default section takes its rows from the row source and picks them by
                    // index.
                    _excludedRowsSection = new ResultSection() { Source = SectionSource.Row, SectionIdentificationMode = SectionIdentificationMode.Indexes };
                }
                return _excludedRowsSection;
            }
            set
            {
                if (_excludedRowsSection != value)
                {
                    _excludedRowsSection = value;
                    // The new section is hooked before its source is checked, so its later edits
                    // re-raise ExcludedRows.
                    _excludedRowsSection.PropertyChanged += _excludedRowsSection_PropertyChanged;
                    // The source is forced to Row, as on the table and chart presenters.
                    if (_excludedRowsSection.Source != SectionSource.Row)
                    {
                        // Only the source is forced; the section's identification mode is kept as
                        // assigned and is not reset to Indexes.
                        _excludedRowsSection.Source = SectionSource.Row;
                    }
                    RaisePropertyChanged("ExcludedRows");
                }
            }
        }

        /// <summary>
        /// Edits inside an assigned section surface as an ExcludedRows change.
        /// </summary>
        private void _excludedRowsSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExcludedRows");
        }

        /// <summary>
        /// The unique names of the query columns shown in a marker's tooltip.
        /// </summary>
        [XmlArray("IncludedTooltipTuples")]
        public ObservableCollection<string> IncludedTooltipTuples
        {
            get
            {
                if (_includedTooltipTuples == null)
                {
                    _includedTooltipTuples = new ObservableCollection<string>();
                    // Hooked here so that adding or removing a column name refreshes both
                    // IncludedTooltipTuples and the derived ExtendedSummaryColumns.
                    _includedTooltipTuples.CollectionChanged += _includedTooltipTuples_CollectionChanged;
                }
                return _includedTooltipTuples;
            }
            set
            {
                // The new collection is hooked before the two changes are raised.
                if (_includedTooltipTuples != value)
                {
                    _includedTooltipTuples = value;
                    _includedTooltipTuples.CollectionChanged += _includedTooltipTuples_CollectionChanged;
                    RaisePropertyChanged("IncludedTooltipTuples");
                    // Raised as well because ExtendedSummaryColumns reads this collection for its
                    // Included flags.
                    RaisePropertyChanged("ExtendedSummaryColumns");
                }
            }
        }

        /// <summary>
        /// Any collection change, including a clear, raises both names.
        /// </summary>
        private void _includedTooltipTuples_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IncludedTooltipTuples");
            RaisePropertyChanged("ExtendedSummaryColumns");
        }

        /// <summary>
        /// Used by the designer only, to offer the query columns for the tooltip.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryResult QueryResult
        {
            get { return _queryResult; }
            set
            {
                if (_queryResult != value)
                {
                    _queryResult = value;
                    RaisePropertyChanged("QueryResult");
                    // ExtendedSummaryColumns lists the columns of QueryResult, so it changes
                    // whenever QueryResult does.
                    RaisePropertyChanged("ExtendedSummaryColumns");
                }
            }
        }

        /// <summary>
        /// Every column of QueryResult, marked Included when it is in IncludedTooltipTuples. Built
        /// anew on every read; empty without a query result.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<ExtendedSummaryColumn> ExtendedSummaryColumns
        {
            get
            {
                // A new collection on each read: toggling Included on a returned item does not
                // change IncludedTooltipTuples, because nothing links these items back to it.
                var columns = new ObservableCollectionEx<ExtendedSummaryColumn>();
                // Without a query result the list is empty, even when IncludedTooltipTuples holds
                // names.
                if (QueryResult == null) return columns;

                foreach (QueryColumn column in QueryResult.Columns)
                {
                    // Contains compares names exactly and case-sensitively, and reading
                    // IncludedTooltipTuples creates it if needed. Example: columns A, B and C with
                    // IncludedTooltipTuples holding B and D give A false, B true and C false; D
                    // has no column, so it does not appear.
                    columns.Add(new ExtendedSummaryColumn() { Column = column.UniqueName, Included = IncludedTooltipTuples.Contains(column.UniqueName) });
                }
                return columns;
            }
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<MapPresenter>(StringFunctions.Serialize<MapPresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            // QueryResult is XmlIgnore, so the copy has none, and its ExtendedSummaryColumns stays
            // empty until one is set.
            return copy;
        }
    }
}
