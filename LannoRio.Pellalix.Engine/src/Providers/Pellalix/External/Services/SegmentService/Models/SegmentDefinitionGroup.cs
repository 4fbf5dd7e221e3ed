/*
 * Holds one group of segment definitions as a model that Newtonsoft.Json maps to and from JSON and
 * that reports edits to listeners. Each property maps to a JSON key of the same name, and its
 * NullValueHandling decides whether a null is written as an explicit null or left out. Most
 * setters store the value and raise PropertyChanged only when it differs from the stored one. The
 * SegmentDefinitions list and IsPublic are assigned without any event.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class SegmentDefinitionGroup : INotifyPropertyChanged
    {
        private string _segmentDefinitionGroupId;
        private string _segmentDefinitionParentGroupId;
        private string _segmentDefinitionGroupName;
        private string _segmentDefinitionGroupDescription;
        /// <summary>
        /// Starts as an empty list, so a new group serializes with an empty array and callers can
        /// add items without a null check. If null is assigned, Ignore drops the key instead.
        /// </summary>
        private List<SegmentDefinition> _segmentDefinitions = new List<SegmentDefinition>();
        private string _segmentDefinitionGroupOwner;
        private string _segmentDefinitionGroupOwnerStore;
        private string _updatedBy;
        private DateTime? _updatedDate;
        /// <summary>
        /// Defaults to false rather than null, so a new group writes IsPublic: false. Only an
        /// explicit null makes Ignore omit the key.
        /// </summary>
        private bool? _isPublic = false;

        /// <summary>
        /// Include means a null id is written as "SegmentDefinitionGroupId": null instead of being
        /// omitted. The parent id and name below behave the same.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentDefinitionGroupId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentDefinitionGroupId
        {
            get { return _segmentDefinitionGroupId; }
            // String != compares by value, so assigning "a" twice raises PropertyChanged only
            // once.
            set { if (_segmentDefinitionGroupId != value) { _segmentDefinitionGroupId = value; RaisePropertyChanged("SegmentDefinitionGroupId"); } }
        }

        [JsonProperty(PropertyName = "SegmentDefinitionParentGroupId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentDefinitionParentGroupId
        {
            get { return _segmentDefinitionParentGroupId; }
            set { if (_segmentDefinitionParentGroupId != value) { _segmentDefinitionParentGroupId = value; RaisePropertyChanged("SegmentDefinitionParentGroupId"); } }
        }

        [JsonProperty(PropertyName = "SegmentDefinitionGroupName", NullValueHandling = NullValueHandling.Include)]
        public string SegmentDefinitionGroupName
        {
            get { return _segmentDefinitionGroupName; }
            set { if (_segmentDefinitionGroupName != value) { _segmentDefinitionGroupName = value; RaisePropertyChanged("SegmentDefinitionGroupName"); } }
        }

        /// <summary>
        /// From here on nulls use Ignore, so an unset description, owner, owner store, updater or
        /// date is left out of the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentDefinitionGroupDescription", NullValueHandling = NullValueHandling.Ignore)]
        public string SegmentDefinitionGroupDescription
        {
            get { return _segmentDefinitionGroupDescription; }
            set { if (_segmentDefinitionGroupDescription != value) { _segmentDefinitionGroupDescription = value; RaisePropertyChanged("SegmentDefinitionGroupDescription"); } }
        }

        [JsonProperty(PropertyName = "SegmentDefinitions", NullValueHandling = NullValueHandling.Ignore)]
        public List<SegmentDefinition> SegmentDefinitions
        {
            get { return _segmentDefinitions; }
            // Replaces the list reference without raising PropertyChanged. Adding or removing
            // items raises nothing from this class either.
            set { _segmentDefinitions = value; }
        }

        [JsonProperty(PropertyName = "SegmentDefinitionGroupOwner", NullValueHandling = NullValueHandling.Ignore)]
        public string SegmentDefinitionGroupOwner
        {
            get { return _segmentDefinitionGroupOwner; }
            set { if (_segmentDefinitionGroupOwner != value) { _segmentDefinitionGroupOwner = value; RaisePropertyChanged("SegmentDefinitionGroupOwner"); } }
        }

        [JsonProperty(PropertyName = "SegmentDefinitionGroupOwnerStore", NullValueHandling = NullValueHandling.Ignore)]
        public string SegmentDefinitionGroupOwnerStore
        {
            get { return _segmentDefinitionGroupOwnerStore; }
            set { if (_segmentDefinitionGroupOwnerStore != value) { _segmentDefinitionGroupOwnerStore = value; RaisePropertyChanged("SegmentDefinitionGroupOwnerStore"); } }
        }

        [JsonProperty(PropertyName = "UpdatedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string UpdatedBy
        {
            get { return _updatedBy; }
            set { if (_updatedBy != value) { _updatedBy = value; RaisePropertyChanged("UpdatedBy"); } }
        }

        [JsonProperty(PropertyName = "UpdatedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? UpdatedDate
        {
            get { return _updatedDate; }
            // The nullable comparison is lifted: going from null to a date, or from a date to
            // null, counts as a change, while null to null does not.
            set { if (_updatedDate != value) { _updatedDate = value; RaisePropertyChanged("UpdatedDate"); } }
        }

        [JsonProperty(PropertyName = "IsPublic", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsPublic
        {
            get { return _isPublic; }
            // Stored without an equality check or event, so listeners are not told when visibility
            // changes.
            set { _isPublic = value; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // When no handler is subscribed, setters only store the value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
