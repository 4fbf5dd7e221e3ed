using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Links a filter to a report or a report container by FilterID, with the settings that
    /// hold for that use. The filter itself is not written to XML; the loaders attach it.
    /// XmlInclude lets the parameter keep its database or Application Insights type.
    /// </summary>
    [XmlInclude(typeof(DatabaseParameter))]
    [XmlInclude(typeof(AppInsightsParameter))]
    public class FilterAssociation : INotifyPropertyChanged
    {
        private Filter _filter;
        private string _filterID = String.Empty;
        private string _name = String.Empty;
        private string _caption = String.Empty;
        private FilterType _filterType;
        private Parameter _parameterAssociation;
        private bool _allowMultiple;
        private bool _autoApply;
        private bool _startWithoutMe;
        private bool _isFromFilterCategory;
        private bool _isGloballyRequired;
        private bool _isSystemFilter;
        private string _dependentFilterID = String.Empty;
        private int _globalOrderNo;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public FilterAssociation()
        {
        }

        /// <summary>
        /// Takes ID, name, caption, type and sort order from the filter.
        /// </summary>
        public FilterAssociation(Filter filter)
        {
            _filter = filter;
            _filterID = filter.ID;
            _name = filter.Name;
            _caption = filter.Caption;
            _filterType = filter.FilterType;
            _globalOrderNo = filter.SortOrder;
        }

        [XmlIgnore]
        public Filter Filter
        {
            get { return _filter; }
            set { if (_filter != value) { _filter = value; RaisePropertyChanged("Filter"); RaisePropertyChanged("FilterGroup"); } }
        }

        [XmlAttribute("FilterID")]
        public string FilterID
        {
            get { return _filterID; }
            set { if (_filterID != value) { _filterID = value; RaisePropertyChanged("FilterID"); } }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChanged("Name"); } }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; RaisePropertyChanged("Caption"); } }
        }

        [XmlAttribute("FilterType")]
        public FilterType FilterType
        {
            get { return _filterType; }
            set { if (_filterType != value) { _filterType = value; RaisePropertyChanged("FilterType"); } }
        }

        /// <summary>
        /// The query parameter the filter feeds; SQL and Application Insights reports need one.
        /// </summary>
        [XmlElement("ParameterAssociation")]
        public Parameter ParameterAssociation
        {
            get { return _parameterAssociation; }
            set { if (_parameterAssociation != value) { _parameterAssociation = value; RaisePropertyChanged("ParameterAssociation"); } }
        }

        [XmlAttribute("AllowMultiple")]
        public bool AllowMultiple
        {
            get { return _allowMultiple; }
            set { if (_allowMultiple != value) { _allowMultiple = value; RaisePropertyChanged("AllowMultiple"); } }
        }

        [XmlAttribute("AutoApply")]
        public bool AutoApply
        {
            get { return _autoApply; }
            set { if (_autoApply != value) { _autoApply = value; RaisePropertyChanged("AutoApply"); } }
        }

        [XmlAttribute("StartWithoutMe")]
        public bool StartWithoutMe
        {
            get { return _startWithoutMe; }
            set { if (_startWithoutMe != value) { _startWithoutMe = value; RaisePropertyChanged("StartWithoutMe"); } }
        }

        /// <summary>
        /// Set for associations that come with a filter category; these are not saved as filter
        /// links.
        /// </summary>
        [XmlAttribute("IsFromFilterCategory")]
        public bool IsFromFilterCategory
        {
            get { return _isFromFilterCategory; }
            set { if (_isFromFilterCategory != value) { _isFromFilterCategory = value; RaisePropertyChanged("IsFromFilterCategory"); } }
        }

        [XmlAttribute("IsGloballyRequired")]
        public bool IsGloballyRequired
        {
            get { return _isGloballyRequired; }
            set { if (_isGloballyRequired != value) { _isGloballyRequired = value; RaisePropertyChanged("IsGloballyRequired"); } }
        }

        [XmlAttribute("IsSystemFilter")]
        public bool IsSystemFilter
        {
            get { return _isSystemFilter; }
            set { if (_isSystemFilter != value) { _isSystemFilter = value; RaisePropertyChanged("IsSystemFilter"); } }
        }

        /// <summary>
        /// Comma-separated IDs of the filters this one depends on.
        /// </summary>
        [XmlAttribute("DependentFilterID")]
        public string DependentFilterID
        {
            get { return _dependentFilterID; }
            set { if (_dependentFilterID != value) { _dependentFilterID = value; RaisePropertyChanged("DependentFilterID"); } }
        }

        [XmlAttribute("GlobalOrderNo")]
        public int GlobalOrderNo
        {
            get { return _globalOrderNo; }
            set { if (_globalOrderNo != value) { _globalOrderNo = value; RaisePropertyChanged("GlobalOrderNo"); } }
        }

        /// <summary>
        /// The group of the attached filter, or null.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public FilterGroup FilterGroup
        {
            get { return _filter != null ? _filter.FilterGroup : null; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Report Report { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ReportContainer ReportContainer { get; set; }

        /// <summary>
        /// Shallow copy: the filter and the parameter are shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone() as FilterAssociation;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
