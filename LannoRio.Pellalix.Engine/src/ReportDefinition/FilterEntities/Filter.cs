/*
 * Holds one filter's stored settings: its type, the query that supplies its values, active flag,
 * sort order, cache policy, group, customer, full-text flag and the custom and dynamic properties.
 * Each settable property except Reports stores a new value only when it differs from the current
 * one and then raises a change under its own name, so listeners hear only real changes. The link
 * lists and the computed flags are kept out of XML, JSON and BSON. IsSystemFilter is read from the
 * same field as FilterType, so both always agree.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities
{
    using global::Pellalix.Common;
    using global::Pellalix.Common.Collections;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using LannoRio.Pellalix.Engine.Query.Definition;
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml.Serialization;
    /// <summary>
    /// XmlInclude lets XmlSerializer accept these query definition types where their base type is
    /// declared.
    /// </summary>
    [XmlInclude(typeof(DatabaseQueryDefinition))]
    [XmlInclude(typeof(QueryDefinition))]
    [XmlInclude(typeof(DaxQueryDefinition))]
    [XmlInclude(typeof(AppInsightsQueryDefinition))]
    public class Filter : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        /// <summary>
        /// A filter whose values come from its query.
        /// </summary>
        public Filter()
        {
        }

        /// <summary>
        /// With true, a generated system filter (FilterType System), as report containers use for
        /// system filters they do not store.
        /// </summary>
        public Filter(bool isSystemFilter)
        {
            // Field initializers run before this body, so with false the type stays Standard and
            // the result matches new Filter().
            if (isSystemFilter)
            {
                _filterType = FilterType.System;
            }
        }

        /// <summary>
        /// Backs both FilterType and IsSystemFilter, which is why IsSystemFilter has no field of
        /// its own.
        /// </summary>
        private FilterType _filterType = FilterType.Standard;
        private CommonQueryDefinition _query;
        /// <summary>
        /// A filter starts active; when the Active attribute is missing from the XML, XmlSerializer
        /// leaves this initial true in place.
        /// </summary>
        private bool _active = true;
        private short _sortOrder;
        /// <summary>
        /// Without an initializer this starts at the enum's zero value.
        /// </summary>
        private QueryResultCacheType _cachePolicy;
        private FilterGroup _filterGroup;
        private string _customerID;
        private bool _switchToFullText;
        private CustomFilterProperties _customFilterProperties;
        private ObservableCollectionEx<DynamicProperty> _dynamicProperties;
        private ObservableCollection<Report> _reports;

        #region XmlIgnore
        /// <summary>
        /// A constant with no setter; FilterGroup returns 300 from its own UpdateOrder.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 500; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.Filter; } }

        /// <summary>
        /// The reports that use the filter, filled by the loader.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollection<Report> Reports
        {
            get
            {
                // Created on first read, so callers can add to the list without a null check
                // unless it was set to null.
                if (_reports == null)
                {
                    _reports = new ObservableCollection<Report>();
                }
                return _reports;
            }
            // Unlike the other setters, this raises a change even when the same collection is
            // assigned again.
            set
            {
                _reports = value;
                RaisePropertyChanged("Reports");
            }
        }

        /// <summary>
        /// Reports to link to the filter on the next save.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<Report> AddedReports { get; set; } = new List<Report>();

        /// <summary>
        /// Reports to unlink from the filter on the next save.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<Report> RemovedReports { get; set; } = new List<Report>();

        /// <summary>
        /// True for a generated system filter, one of FilterType System.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsSystemFilter { get { return _filterType == FilterType.System; } }
        #endregion
        #region Xml
        /// <summary>
        /// Changing this also flips IsSystemFilter, e.g. setting Standard on a filter built with
        /// true makes IsSystemFilter false.
        /// </summary>
        [XmlAttribute(AttributeName = "FilterType")]
        public FilterType FilterType
        {
            get
            {
                return _filterType;
            }

            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                    RaisePropertyChanged("FilterType");
                }
            }
        }

        /// <summary>
        /// The query that gives the filter its values: MDX, SQL, DAX or Application Insights.
        /// </summary>
        [XmlElement("Query")]
        public CommonQueryDefinition Query
        {
            get
            {
                return _query;
            }

            set
            {
                // No change is raised when the same value is assigned again, so a caller that
                // changes the query's contents must raise its own notice.
                if (_query != value)
                {
                    _query = value;
                    RaisePropertyChanged("Query");
                }
            }
        }

        [XmlAttribute(AttributeName = "Active")]
        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                if (_active != value)
                {
                    _active = value;
                    RaisePropertyChanged("Active");
                }
            }
        }

        /// <summary>
        /// Stored as a short, so values must lie between -32768 and 32767.
        /// </summary>
        [XmlAttribute(AttributeName = "SortOrder")]
        public short SortOrder
        {
            get
            {
                return _sortOrder;
            }

            set
            {
                if (_sortOrder != value)
                {
                    _sortOrder = value;
                    RaisePropertyChanged("SortOrder");
                }
            }
        }

        [XmlAttribute(AttributeName = "CachePolicy")]
        public QueryResultCacheType CachePolicy
        {
            get
            {
                return _cachePolicy;
            }

            set
            {
                if (_cachePolicy != value)
                {
                    _cachePolicy = value;
                    RaisePropertyChanged("CachePolicy");
                }
            }
        }

        [XmlElement("FilterGroup")]
        public FilterGroup FilterGroup
        {
            get
            {
                return _filterGroup;
            }

            set
            {
                if (_filterGroup != value)
                {
                    _filterGroup = value;
                    RaisePropertyChanged("FilterGroup");
                }
            }
        }

        [XmlAttribute(AttributeName = "CustomerID")]
        public string CustomerID
        {
            get
            {
                return _customerID;
            }

            set
            {
                // String inequality compares the characters, so assigning an equal string held in
                // another instance raises nothing.
                if (_customerID != value)
                {
                    _customerID = value;
                    RaisePropertyChanged("CustomerID");
                }
            }
        }

        /// <summary>
        /// Marks a filter that searches by full text; the provider finds these filters by this
        /// attribute of the stored XML.
        /// </summary>
        [XmlAttribute(AttributeName = "SwitchToFullText")]
        public bool SwitchToFullText
        {
            get
            {
                return _switchToFullText;
            }

            set
            {
                if (_switchToFullText != value)
                {
                    _switchToFullText = value;
                    RaisePropertyChanged("SwitchToFullText");
                }
            }
        }

        /// <summary>
        /// Created on first read, so a filter stored without it still answers.
        /// </summary>
        [XmlElement("CustomFilterProperties")]
        public CustomFilterProperties CustomFilterProperties
        {
            get
            {
                // Setting null does not stick for readers, because the next read creates a fresh
                // empty object in its place.
                if (_customFilterProperties == null)
                {
                    _customFilterProperties = new CustomFilterProperties();
                }
                return _customFilterProperties;
            }

            set
            {
                if (_customFilterProperties != value)
                {
                    _customFilterProperties = value;
                    RaisePropertyChanged("CustomFilterProperties");
                }
            }
        }

        /// <summary>
        /// Created on first read; a change of an item is raised as a change of DynamicProperties.
        /// </summary>
        [XmlArray("DynamicProperties")]
        public ObservableCollectionEx<DynamicProperty> DynamicProperties
        {
            get
            {
                // Both handlers are attached only here, once, when the getter creates the
                // collection.
                if (_dynamicProperties == null)
                {
                    _dynamicProperties = new ObservableCollectionEx<DynamicProperty>();
                    // Adding, removing or replacing an item is reported as a change of
                    // DynamicProperties.
                    _dynamicProperties.CollectionChanged += _dynamicProperties_CollectionChanged;
                    // A property change on the collection is also reported as a change of
                    // DynamicProperties.
                    _dynamicProperties.PropertyChanged += _dynamicProperties_PropertyChanged;
                }
                return _dynamicProperties;
            }

            set
            {
                // An equal reference leaves the collection and its handlers as they are and raises
                // nothing.
                if (_dynamicProperties != value)
                {
                    _dynamicProperties = value;
                    RaisePropertyChanged("DynamicProperties");
                }
            }
        }

        /// <summary>
        /// Both handlers raise the same name, so a listener can watch DynamicProperties alone and
        /// ignore what kind of change happened.
        /// </summary>
        private void _dynamicProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("DynamicProperties");
        }

        private void _dynamicProperties_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("DynamicProperties");
        }
        #endregion

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
    }
}
