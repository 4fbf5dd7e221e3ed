/*
 * Holds one group of segment snapshots as a model that Newtonsoft.Json maps to and from JSON and
 * that reports edits to listeners. Each property maps to a JSON key of the same name, and its
 * NullValueHandling chooses between writing an explicit null and omitting the key. Most setters
 * raise PropertyChanged only when the new value differs from the stored one. The SegmentSnapshots
 * list and IsPublic are assigned silently.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class SegmentSnapshotGroup : INotifyPropertyChanged
    {
        private string _segmentSnapshotGroupId;
        private string _segmentSnapshotParentGroupId;
        private string _segmentSnapshotGroupName;
        private string _segmentSnapshotGroupDescription;
        /// <summary>
        /// Starts as an empty list, so a new group serializes with an empty array and items can be
        /// added without a null check.
        /// </summary>
        private List<SegmentSnapshot> _segmentSnapshots = new List<SegmentSnapshot>();
        private string _segmentSnapshotGroupOwner;
        private string _segmentSnapshotGroupOwnerStore;
        private string _updatedBy;
        private DateTime? _updatedDate;
        /// <summary>
        /// Defaults to false, so a new group writes IsPublic: false rather than null.
        /// </summary>
        private bool? _isPublic = false;

        /// <summary>
        /// Include writes a null id as "SegmentSnapshotGroupId": null instead of omitting it. The
        /// parent id and name below do the same.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentSnapshotGroupId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentSnapshotGroupId
        {
            get { return _segmentSnapshotGroupId; }
            // String != compares by value, so setting an equal string raises no event.
            set { if (_segmentSnapshotGroupId != value) { _segmentSnapshotGroupId = value; RaisePropertyChanged("SegmentSnapshotGroupId"); } }
        }

        [JsonProperty(PropertyName = "SegmentSnapshotParentGroupId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentSnapshotParentGroupId
        {
            get { return _segmentSnapshotParentGroupId; }
            set { if (_segmentSnapshotParentGroupId != value) { _segmentSnapshotParentGroupId = value; RaisePropertyChanged("SegmentSnapshotParentGroupId"); } }
        }

        [JsonProperty(PropertyName = "SegmentSnapshotGroupName", NullValueHandling = NullValueHandling.Include)]
        public string SegmentSnapshotGroupName
        {
            get { return _segmentSnapshotGroupName; }
            set { if (_segmentSnapshotGroupName != value) { _segmentSnapshotGroupName = value; RaisePropertyChanged("SegmentSnapshotGroupName"); } }
        }

        /// <summary>
        /// Description, owner, owner store, updater and date use Ignore, so a null value leaves the
        /// key out of the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentSnapshotGroupDescription", NullValueHandling = NullValueHandling.Ignore)]
        public string SegmentSnapshotGroupDescription
        {
            get { return _segmentSnapshotGroupDescription; }
            set { if (_segmentSnapshotGroupDescription != value) { _segmentSnapshotGroupDescription = value; RaisePropertyChanged("SegmentSnapshotGroupDescription"); } }
        }

        [JsonProperty(PropertyName = "SegmentSnapshots", NullValueHandling = NullValueHandling.Ignore)]
        public List<SegmentSnapshot> SegmentSnapshots
        {
            get { return _segmentSnapshots; }
            // Swaps the list reference without raising PropertyChanged. Changes to the list's
            // contents raise nothing here either.
            set { _segmentSnapshots = value; }
        }

        [JsonProperty(PropertyName = "SegmentSnapshotGroupOwner", NullValueHandling = NullValueHandling.Ignore)]
        public string SegmentSnapshotGroupOwner
        {
            get { return _segmentSnapshotGroupOwner; }
            set { if (_segmentSnapshotGroupOwner != value) { _segmentSnapshotGroupOwner = value; RaisePropertyChanged("SegmentSnapshotGroupOwner"); } }
        }

        [JsonProperty(PropertyName = "SegmentSnapshotGroupOwnerStore", NullValueHandling = NullValueHandling.Ignore)]
        public string SegmentSnapshotGroupOwnerStore
        {
            get { return _segmentSnapshotGroupOwnerStore; }
            set { if (_segmentSnapshotGroupOwnerStore != value) { _segmentSnapshotGroupOwnerStore = value; RaisePropertyChanged("SegmentSnapshotGroupOwnerStore"); } }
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
            // The lifted nullable comparison treats null to a date, or a date to null, as a
            // change, and null to null as no change.
            set { if (_updatedDate != value) { _updatedDate = value; RaisePropertyChanged("UpdatedDate"); } }
        }

        /// <summary>
        /// Unlike the other optional fields, this one uses Include, so setting it to null writes
        /// "IsPublic": null instead of dropping the key.
        /// </summary>
        [JsonProperty(PropertyName = "IsPublic", NullValueHandling = NullValueHandling.Include)]
        public bool? IsPublic
        {
            get { return _isPublic; }
            // Assigned without an equality check or event, so listeners never hear about
            // visibility changes.
            set { _isPublic = value; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // When nothing has subscribed, setters only store the value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
