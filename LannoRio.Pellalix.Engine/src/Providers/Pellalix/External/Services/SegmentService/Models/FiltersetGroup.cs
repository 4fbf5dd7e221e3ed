/*
 * Holds a group of filter sets for JSON exchange: its id, an optional parent group id, name,
 * description, owner, audit fields, public flag and the list of member filter sets. String and
 * date setters raise PropertyChanged only on change. Filtersets and IsPublic assign without
 * notification. Grouping comes from FiltersetParentGroupId, which refers to other groups by id,
 * and from the Filtersets list, which holds the Filterset objects themselves.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class FiltersetGroup : INotifyPropertyChanged
    {
        private string _filtersetGroupId;
        /// <summary>
        /// Refers to another group by id only. Nothing here checks that the id exists or differs
        /// from this group's own id.
        /// </summary>
        private string _filtersetParentGroupId;
        private string _filtersetGroupName;
        private string _filtersetGroupDescription;
        private string _filtersetGroupOwner;
        private string _filtersetGroupOwnerStore;
        private string _updatedBy;
        private DateTime? _updatedDate;
        /// <summary>
        /// Starts as false. The property includes nulls, so JSON can still set it to null and a
        /// null is written as JSON null.
        /// </summary>
        private bool? _isPublic = false;
        /// <summary>
        /// Starts as an empty list, so Filtersets is not null until someone assigns null. Under
        /// Json.NET's default object creation handling, deserializing populates this existing list
        /// rather than replacing it.
        /// </summary>
        private List<Filterset> _filtersets = new List<Filterset>();

        /// <summary>
        /// The id, parent id and name use Include, so each is written as JSON null when unset. The
        /// description and later fields use Ignore and are omitted instead.
        /// </summary>
        [JsonProperty(PropertyName = "FiltersetGroupId", NullValueHandling = NullValueHandling.Include)]
        public string FiltersetGroupId
        {
            get
            {
                return _filtersetGroupId;
            }
            set
            {
                if (_filtersetGroupId != value)
                {
                    _filtersetGroupId = value;
                    RaisePropertyChanged("FiltersetGroupId");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetParentGroupId", NullValueHandling = NullValueHandling.Include)]
        public string FiltersetParentGroupId
        {
            get
            {
                return _filtersetParentGroupId;
            }
            set
            {
                if (_filtersetParentGroupId != value)
                {
                    _filtersetParentGroupId = value;
                    RaisePropertyChanged("FiltersetParentGroupId");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetGroupName", NullValueHandling = NullValueHandling.Include)]
        public string FiltersetGroupName
        {
            get
            {
                return _filtersetGroupName;
            }
            set
            {
                if (_filtersetGroupName != value)
                {
                    _filtersetGroupName = value;
                    RaisePropertyChanged("FiltersetGroupName");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetGroupDescription", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetGroupDescription
        {
            get
            {
                return _filtersetGroupDescription;
            }
            set
            {
                if (_filtersetGroupDescription != value)
                {
                    _filtersetGroupDescription = value;
                    RaisePropertyChanged("FiltersetGroupDescription");
                }
            }
        }

        [JsonProperty(PropertyName = "Filtersets", NullValueHandling = NullValueHandling.Ignore)]
        public List<Filterset> Filtersets
        {
            get
            {
                return _filtersets;
            }
            set
            {
                // Assigns without comparing and without raising PropertyChanged, so swapping in a
                // different list goes unreported to listeners.
                _filtersets = value;
            }
        }

        [JsonProperty(PropertyName = "FiltersetGroupOwner", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetGroupOwner
        {
            get
            {
                return _filtersetGroupOwner;
            }
            set
            {
                if (_filtersetGroupOwner != value)
                {
                    _filtersetGroupOwner = value;
                    RaisePropertyChanged("FiltersetGroupOwner");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetGroupOwnerStore", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetGroupOwnerStore
        {
            get
            {
                return _filtersetGroupOwnerStore;
            }
            set
            {
                if (_filtersetGroupOwnerStore != value)
                {
                    _filtersetGroupOwnerStore = value;
                    RaisePropertyChanged("FiltersetGroupOwnerStore");
                }
            }
        }

        [JsonProperty(PropertyName = "UpdatedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string UpdatedBy
        {
            get
            {
                return _updatedBy;
            }
            set
            {
                if (_updatedBy != value)
                {
                    _updatedBy = value;
                    RaisePropertyChanged("UpdatedBy");
                }
            }
        }

        [JsonProperty(PropertyName = "UpdatedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? UpdatedDate
        {
            get
            {
                return _updatedDate;
            }
            set
            {
                // Lifted nullable comparison. Null to null raises nothing, while any move between
                // null and a date raises the event.
                if (_updatedDate != value)
                {
                    _updatedDate = value;
                    RaisePropertyChanged("UpdatedDate");
                }
            }
        }

        [JsonProperty(PropertyName = "IsPublic", NullValueHandling = NullValueHandling.Include)]
        public bool? IsPublic
        {
            get
            {
                return _isPublic;
            }
            set
            {
                // Like Filtersets, this raises no change notification.
                _isPublic = value;
            }
        }

        /// <summary>
        /// Synchronously notifies every subscriber of the named property. It does nothing when the
        /// event has no handlers.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
