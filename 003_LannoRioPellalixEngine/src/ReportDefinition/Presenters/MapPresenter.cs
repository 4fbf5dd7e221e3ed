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
using LannoRio.Pellalix.Engine.Result;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A map: the layers drawn on it, where it starts (InitialPreset, or the stored preset named
    /// by InitialPresetID when UsePreset is set) and the markers with their tooltip columns.
    /// </summary>
    public class MapPresenter : BaseChartPresenter
    {
        private ObservableCollectionEx<MapPresenterLayer> _layers;
        private MapPresenterLayer _defaultMapPresenterLayer;
        private MapPresenterInitialPreset _initialPreset;
        private string _initialPresetID = string.Empty;
        private bool _usePreset;
        private MapIconTypes _mapIcon = MapIconTypes.FontAwesome;
        private string _markerShapeFixedIcon = string.Empty;
        private ObservableCollection<string> _includedTooltipTuples;
        private QueryResult _queryResult;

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
                    _layers = value;
                    _layers.CollectionChanged += _layers_CollectionChanged;
                    _layers.PropertyChanged += _layers_PropertyChanged;
                    RaisePropertyChanged("Layers");
                }
            }
        }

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
                    if (_defaultMapPresenterLayer != null)
                    {
                        _defaultMapPresenterLayer.PropertyChanged += _defaultMapPresenterLayer_PropertyChanged;
                    }
                    RaisePropertyChanged("DefaultMapPresenterLayer");
                }
            }
        }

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
                if (_markerShapeFixedIcon != value)
                {
                    _markerShapeFixedIcon = value;
                    RaisePropertyChanged("MarkerShapeFixedIcon");
                }
            }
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
                    _includedTooltipTuples.CollectionChanged += _includedTooltipTuples_CollectionChanged;
                }
                return _includedTooltipTuples;
            }
            set
            {
                if (_includedTooltipTuples != value)
                {
                    _includedTooltipTuples = value;
                    _includedTooltipTuples.CollectionChanged += _includedTooltipTuples_CollectionChanged;
                    RaisePropertyChanged("IncludedTooltipTuples");
                    RaisePropertyChanged("ExtendedSummaryColumns");
                }
            }
        }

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
                var columns = new ObservableCollectionEx<ExtendedSummaryColumn>();
                if (QueryResult == null) return columns;

                foreach (QueryColumn column in QueryResult.Columns)
                {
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
            return copy;
        }
    }
}
