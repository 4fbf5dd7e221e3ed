using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// What every presenter of a report region has: identity, caption, type, alignment, colours
    /// and click actions, plus the run-time links to its region and report, which are not
    /// serialized.
    /// </summary>
    public class BasePresenter : INotifyPropertyChanged, ICopyableObject
    {
        private string _id = string.Empty;
        private string _caption = string.Empty;
        private PresenterType _presenterType;
        private string _horizontalAlignment = string.Empty;
        private string _verticalAlignment = string.Empty;
        private string _foreground = string.Empty;
        private string _background = string.Empty;
        private ObservableCollectionEx<ReportClickAction> _clickActions;
        private ObservableCollectionEx<DynamicProperty> _dynamicProperties;
        private CopyableObjectType _copyType;

        public BasePresenter()
        {
        }

        [XmlAttribute("ID")]
        public string ID
        {
            get
            {
                // Like a region ID: an empty ID is replaced by a new GUID on first read.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        [XmlAttribute("PresenterType")]
        public PresenterType PresenterType
        {
            get { return _presenterType; }
            set
            {
                if (_presenterType != value)
                {
                    _presenterType = value;
                    RaisePropertyChanged("PresenterType");
                }
            }
        }

        /// <summary>
        /// Kept as the name of an alignment, for example "Stretch".
        /// </summary>
        [XmlAttribute("HorizontalAlignment")]
        public string HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                if (_horizontalAlignment != value)
                {
                    _horizontalAlignment = value;
                    RaisePropertyChanged("HorizontalAlignment");
                }
            }
        }

        [XmlAttribute("VerticalAlignment")]
        public string VerticalAlignment
        {
            get { return _verticalAlignment; }
            set
            {
                if (_verticalAlignment != value)
                {
                    _verticalAlignment = value;
                    RaisePropertyChanged("VerticalAlignment");
                }
            }
        }

        [XmlAttribute("Foreground")]
        public string Foreground
        {
            get { return _foreground; }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    RaisePropertyChanged("Foreground");
                }
            }
        }

        [XmlAttribute("Background")]
        public string Background
        {
            get { return _background; }
            set
            {
                if (_background != value)
                {
                    _background = value;
                    RaisePropertyChanged("Background");
                }
            }
        }

        [XmlArray("ClickActions")]
        public ObservableCollectionEx<ReportClickAction> ClickActions
        {
            get
            {
                // Created on first read, so callers never see null.
                if (_clickActions == null)
                {
                    _clickActions = new ObservableCollectionEx<ReportClickAction>();
                    _clickActions.CollectionChanged += _clickActions_CollectionChanged;
                    _clickActions.PropertyChanged += _clickActions_PropertyChanged;
                }
                return _clickActions;
            }
            set
            {
                if (_clickActions != value)
                {
                    // Assigning null throws, since the handlers are attached straight away.
                    _clickActions = value;
                    _clickActions.CollectionChanged += _clickActions_CollectionChanged;
                    _clickActions.PropertyChanged += _clickActions_PropertyChanged;
                    RaisePropertyChanged("ClickActions");
                }
            }
        }

        private void _clickActions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ClickActions");
        }

        private void _clickActions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ClickActions");
        }

        [XmlArray("DynamicProperties")]
        public ObservableCollectionEx<DynamicProperty> DynamicProperties
        {
            get
            {
                // Created on first read, like ClickActions.
                if (_dynamicProperties == null)
                {
                    _dynamicProperties = new ObservableCollectionEx<DynamicProperty>();
                    _dynamicProperties.CollectionChanged += _dynamicProperties_CollectionChanged;
                    _dynamicProperties.PropertyChanged += _dynamicProperties_PropertyChanged;
                }
                return _dynamicProperties;
            }
            set
            {
                if (_dynamicProperties != value)
                {
                    _dynamicProperties = value;
                    _dynamicProperties.CollectionChanged += _dynamicProperties_CollectionChanged;
                    _dynamicProperties.PropertyChanged += _dynamicProperties_PropertyChanged;
                    RaisePropertyChanged("DynamicProperties");
                }
            }
        }

        private void _dynamicProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("DynamicProperties");
        }

        private void _dynamicProperties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("DynamicProperties");
        }

        /// <summary>
        /// Not serialized; each presenter sets it in its constructor.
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
        /// The ID of the region holding this presenter; set by ReportRegion.Presenter.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string ParentID { get; set; }

        /// <summary>
        /// The region holding this presenter; set by ReportRegion.Presenter.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ReportRegion ParentReportRegion { get; set; }

        /// <summary>
        /// The report this presenter belongs to, set at run time.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Report ReportDefinitionReference { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool BelongsToTileTemplate { get; set; }

        /// <summary>
        /// Memberwise copy with its own collections of cloned click actions and dynamic properties.
        /// Other reference members are shared until a subclass replaces them.
        /// </summary>
        public virtual object Clone()
        {
            var copy = this.MemberwiseClone() as BasePresenter;
            if (copy == null)
            {
                return copy;
            }

            // Assigned through the setter so the copy's handlers are attached to the new list.
            copy.ClickActions = new ObservableCollectionEx<ReportClickAction>();
            foreach (var action in ClickActions)
            {
                copy.ClickActions.Add(action.Clone() as ReportClickAction);
            }
            copy.DynamicProperties = new ObservableCollectionEx<DynamicProperty>();
            foreach (var property in DynamicProperties)
            {
                copy.DynamicProperties.Add(new DynamicProperty { Name = property.Name, Caption = property.Caption, Value = property.Value });
            }
            return copy;
        }

        /// <summary>
        /// A clone with a new ID, so the copy can sit next to the source. Presenters holding more
        /// than values override this with a serialization round trip.
        /// </summary>
        public virtual object Copy()
        {
            var copy = Clone() as BasePresenter;
            if (copy == null)
            {
                return copy;
            }
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }

        /// <summary>
        /// The base presenter has no settings of its own; a presenter that has them overrides this.
        /// </summary>
        public virtual void ApplyConfigs(SettingsEngine settingsEngine)
        {
        }

        /// <summary>
        /// Converts the presenter's own colours for the client; an empty colour stays empty and
        /// never reaches colorFunction.
        /// </summary>
        public virtual void PreparePresenterForClient(Func<object, object, object, object, string> colorFunction, object colorArg1, object colorArg2, Func<object, object, string> marginFunction, Func<object, string> sizeFunction, Func<object, object, string> translationFunction, object translationArg)
        {
            Foreground = !string.IsNullOrEmpty(Foreground) ? colorFunction(Foreground, colorArg1, colorArg2, null) : string.Empty;
            Background = !string.IsNullOrEmpty(Background) ? colorFunction(Background, colorArg1, colorArg2, null) : string.Empty;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
