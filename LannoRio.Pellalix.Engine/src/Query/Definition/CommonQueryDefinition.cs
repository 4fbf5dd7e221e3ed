/*
 * Holds the connection, parameters, custom filter defaults and execution settings common to query
 * definitions, and reports changes through RaisePropertyChanged. Most setters compare against the
 * stored value first, so reassigning an equal value raises nothing. The parameter and custom
 * filter default collections are created on first read and wired so that a collection change, or a
 * property change not listed in GlobalConstants.PropertyIgnore, is reported as a change of the
 * collection property itself. ApplyConfigs checks the runtime type and walks the members of a
 * QueryDefinition or DaxQueryDefinition, handing each the settings engine.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Olap;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
// ReSharper disable PossibleUnintendedReferenceComparison


namespace LannoRio.Pellalix.Engine.Query.Definition
{
    ///<summary>Common query definition properties and methods</summary>
    [XmlInclude(typeof (Parameter))]
    [XmlInclude(typeof (CustomFilterDefault))]
    public class CommonQueryDefinition : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        #region Fields and members
        /// <summary>
        /// Live connection object; while it is null, ConnectionID falls back to _connectionID,
        /// which is what XML deserialization fills through the ConnectionID setter.
        /// </summary>
        protected QueryConnection _connection;
        private string _connectionID = string.Empty;
        private bool _isEditable = true;

        private ObservableCollectionEx<Parameter> _parameters;
        private ObservableCollectionEx<CustomFilterDefault> _customFilterDefaults;

        [XmlIgnore, JsonIgnore, BsonIgnore]
        public int UpdateOrder
        {
            get { return 50; }
        }

        [XmlIgnore, JsonIgnore, BsonIgnore]
        public PellalixEntityType EntityType
        {
            get { return PellalixEntityType.Query; }
        }

        /// <summary>
        /// Excluded from XML only; unlike its neighbours it carries no JsonIgnore or BsonIgnore, so
        /// JSON and BSON serialization still include it.
        /// </summary>
        [XmlIgnore]
        public bool IsMDXQuery { get; set; }

        [XmlIgnore, JsonIgnore, BsonIgnore]
        public QueryConnection Connection
        {
            get { return _connection; }
            set
            {
                // A change is taken when no connection is held yet, or when a non-null value has a
                // different ID. Assigning null while a connection is held does nothing. Assigning
                // null while none is held clears _connectionID: with _connection null and
                // _connectionID "A", setting null leaves ConnectionID empty.
                if (_connection == null || (value != null && _connection.ID != value.ID))
                {
                    _connection = value;
                    _connectionID = value == null ? string.Empty : value.ID;
                    RaisePropertyChanged("Connection");
                    // A new connection resets the cache category to null through its setter, and
                    // CacheCategory is then announced explicitly so listeners hear of it even if
                    // it was already null.
                    CacheCategory = null;
                    RaisePropertyChanged("CacheCategory");
                }
            }
        }

        [XmlElement("ConnectionID")]
        public string ConnectionID
        {
            // A held connection wins. If ConnectionID is assigned "B" while a connection with ID
            // "A" is held, this still returns "A", because the setter updates only _connectionID.
            get { return _connection == null ? _connectionID : Connection.ID; }
            set
            {
                if (_connectionID != value)
                {
                    _connectionID = value;
                    RaisePropertyChanged("ConnectionID");
                    // Listeners of CacheCategory are notified on every connection ID change,
                    // although its value is left as is.
                    RaisePropertyChanged("CacheCategory");
                }
            }
        }
        [XmlIgnore, JsonIgnore, BsonIgnore]
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                if (_isEditable != value)
                {
                    _isEditable = value;
                    RaisePropertyChanged("IsEditable");
                }
            }
        }

        [XmlArray("Parameters")]
        public ObservableCollectionEx<Parameter> Parameters
        {
            get
            {
                // Created on first read with both handlers attached, so callers get an empty
                // collection rather than null.
                if (_parameters == null)
                {
                    _parameters = new ObservableCollectionEx<Parameter>();
                    _parameters.CollectionChanged += _parameters_CollectionChanged;
                    _parameters.PropertyChanged += ParameterDef_PropertyChanged;
                }
                return _parameters;
            }
            set
            {
                if (_parameters != value)
                {
                    // The same two handlers are attached to the assigned collection, so edits to
                    // it are reported as Parameters changes, just as for the lazily created one.
                    _parameters = value;
                    _parameters.CollectionChanged += _parameters_CollectionChanged;
                    _parameters.PropertyChanged += ParameterDef_PropertyChanged;
                    RaisePropertyChanged("Parameters");
                }
            }
        }



        [XmlArray("CustomFilterDefaults")]
        public ObservableCollectionEx<CustomFilterDefault> CustomFilterDefaults
        {
            get
            {
                if (_customFilterDefaults == null)
                {
                    _customFilterDefaults = new ObservableCollectionEx<CustomFilterDefault>();
                    _customFilterDefaults.CollectionChanged += _customFilterDefaults_CollectionChanged;
                    _customFilterDefaults.PropertyChanged += CustomFilterDefault_PropertyChanged;
                }
                return _customFilterDefaults;
            }
            set
            {
                if (_customFilterDefaults != value)
                {
                    _customFilterDefaults = value;
                    _customFilterDefaults.CollectionChanged += _customFilterDefaults_CollectionChanged;
                    _customFilterDefaults.PropertyChanged += CustomFilterDefault_PropertyChanged;

                    RaisePropertyChanged("CustomFilterDefaults");
                }
            }
        }

        /// <summary>
        /// Reports tied to this query; kept out of XML and, like Parameters, created empty on first
        /// read.
        /// </summary>
        private ObservableCollection<Report> _reports;

        [XmlIgnore]
        public ObservableCollection<Report> Reports
        {
            get
            {
                if (_reports == null)
                {
                    _reports = new ObservableCollection<Report>();
                }
                return _reports;
            }
            set
            {
                // Unlike the other setters, this raises Reports even when the same collection is
                // assigned again.
                _reports = value;
                RaisePropertyChanged("Reports");
            }
        }

        private string cacheCategory = string.Empty;
        [XmlAttribute("CacheCategory")]
        public virtual string CacheCategory
        {
            get { return cacheCategory; }
            set
            {
                if (cacheCategory != value)
                {
                    cacheCategory = value;
                    RaisePropertyChanged("CacheCategory");
                }
            }
        }

        /// <summary>
        /// Nullable, so "no timeout" (null) is distinct from any number and is the starting state.
        /// </summary>
        private int? executionTimeout;
        [XmlElement("ExecutionTimeout")]
        public int? ExecutionTimeout
        {
            get
            {
                return executionTimeout;
            }
            set
            {
                if (executionTimeout != value)
                {
                    executionTimeout = value;
                    RaisePropertyChanged("ExecutionTimeout");
                }
            }
        }

        private bool disableClientSideSort;
        [XmlElement("DisableClientSideSort")]
        public bool DisableClientSideSort
        {
            get
            {
                return disableClientSideSort;
            }
            set
            {
                if (disableClientSideSort != value)
                {
                    disableClientSideSort = value;
                    RaisePropertyChanged("DisableClientSideSort");
                }
            }
        }

        private bool requestFollowers;
        [XmlElement("RequestFollowers")]
        public bool RequestFollowers
        {
            get
            {
                return requestFollowers;
            }
            set
            {
                if (requestFollowers != value)
                {
                    requestFollowers = value;
                    RaisePropertyChanged("RequestFollowers");
                }
            }
        }

        /// <summary>
        /// Three states: null until assigned, then true or false. Because != on bool? treats null
        /// and false as different, moving from null to false raises a change.
        /// </summary>
        private bool? allowColdConnection = null;
        [XmlElement("AllowColdConnection")]
        public bool? AllowColdConnection
        {
            get
            {
                return allowColdConnection;
            }
            set
            {
                if (allowColdConnection != value)
                {
                    allowColdConnection = value;
                    RaisePropertyChanged("AllowColdConnection");
                }
            }
        }



        #endregion




        #region Methods
        public CommonQueryDefinition()
        {
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the connection and the parameter, filter
        /// default and report collections with this instance, so editing them through either copy
        /// affects both.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone() as CommonQueryDefinition;
        }

        /// <summary>
        /// Marks the definition as unsaved with a placeholder name and caption; these members come
        /// from the base class.
        /// </summary>
        public virtual void InitializeNewQuery()
        {
            Caption = "<<New Query>>";
            Name = "<<New Query>>";
            IsNew = true;
        }

        /// <summary>
        /// Base default for a virtual member: every definition passes validation unless a derived
        /// type overrides this.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Returns null for any name, including names present in Parameters.
        /// </summary>
        public virtual Parameter GetParameter(string paramName)
        {
            return null;
        }

        public void ApplyConfigs(SettingsEngine settingsEngine)
        {
            // Dispatch on runtime type. A QueryDefinition pushes settings to its calculated and
            // measure members, then records that they were applied and how many settings the
            // engine held. A DaxQueryDefinition pushes them to all members and to each value of
            // every column axis, but records neither. Any other type is left untouched.
            if (this is QueryDefinition)
            {
                foreach (CalculatedMember calculatedMember in (this as QueryDefinition).CalculatedMembers)
                {
                    calculatedMember.ApplyConfigs(settingsEngine);
                }

                foreach (QueryDefinitionBaseElement measureMember in (this as QueryDefinition).MeasureMembers)
                {
                    measureMember.ApplyConfigs(settingsEngine);
                }

                SettingsEngineHasBeenApplied = true;
                NumberOfSettingsInSettingsEngine = settingsEngine.NumberOfSettings;
            }
            else if (this is DaxQueryDefinition)
            {
                foreach (LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionQueryMemberBase queryMember in ((DaxQueryDefinition)this).AllMembers)
                {
                    queryMember.ApplyConfigs(settingsEngine);
                }

                foreach (LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionAxis axis in ((DaxQueryDefinition)this).ColumnAxes)
                {
                    // Values sit one level below each column axis, hence the nested loop.
                    foreach (LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionValue value in axis.Values)
                    {
                        value.ApplyConfigs(settingsEngine);
                    }
                }
            }
        }
        #endregion

        #region PropertyChangedEvents
        protected virtual void ParameterDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names listed in GlobalConstants.PropertyIgnore are dropped, so those edits
            // don't mark Parameters as changed.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("Parameters");
            }
        }

        private void _parameters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Parameters");
        }

        protected virtual void CustomFilterDefault_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("CustomFilterDefaults");
            }
        }

        private void _customFilterDefaults_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only a single added item is subscribed here; NewItems is null for removals and
            // resets, and ?. turns that into a skipped check. Adding two items in one event
            // subscribes neither.
            if (e.NewItems?.Count == 1)
            {
                CustomFilterDefault customFilterDefault = e.NewItems[0] as CustomFilterDefault;
                if (customFilterDefault != null)
                {
                    customFilterDefault.PropertyChanged += CustomFilterDefault_PropertyChanged;
                }
            }
            // Every collection change, including a removal, is reported as a change of
            // CustomFilterDefaults.
            RaisePropertyChanged("CustomFilterDefaults");
        }


        #endregion

    }
}
