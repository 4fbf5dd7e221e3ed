/*
 * Holds one filter set as exchanged in JSON through Newtonsoft attributes: its identity,
 * description, owner, group link and public flag, plus two lists of filter items and the nested
 * FiltersetGroup object. Each property reads and writes a private backing field. Most setters
 * raise PropertyChanged only when the new value differs from the stored one. IsPublic and
 * UpdateHeaderOnly assign without raising anything. FiltersetGroup's Filtersets list can hold this
 * same object while this object's FiltersetGroup points back at that group; such a graph is
 * cyclic, and Json.NET's default reference loop handling throws on it when serializing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class Filterset : INotifyPropertyChanged
    {
        private string _filtersetId;
        private string _filtersetName;
        /// <summary>
        /// Starts as an empty string rather than null, so a new instance writes
        /// "FiltersetDescription": "". Because the property includes nulls, a JSON null read into
        /// it replaces the empty string with null.
        /// </summary>
        private string _filtersetDescription = string.Empty;
        private string _filtersetGroupId;
        private string _filtersetOwner;
        private string _filtersetOwnerStore;
        /// <summary>
        /// Starts as false rather than null. The property includes nulls, so a JSON null still
        /// overwrites it with null, and a null value is written out as JSON null instead of being
        /// dropped.
        /// </summary>
        private bool? _isPublic = false;
        private string _updatedBy;
        private DateTime? _updatedDate;
        private List<FiltersetFilterItem> _filtersetFilterItems;
        private List<FiltersetCustomFilterItem> _filtersetCustomFilterItems;
        private FiltersetGroup _filtersetGroup;
        /// <summary>
        /// Defaults to true. It is a non-nullable bool and is never null, so the Ignore setting on
        /// its property never drops it from the output.
        /// </summary>
        private bool _updateHeaderOnly = true;

        // Pellalix specific properties
        [JsonProperty(PropertyName = "FiltersetId", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetId
        {
            get
            {
                return _filtersetId;
            }
            set
            {
                // The != check uses string value equality. Assigning "X" twice raises
                // PropertyChanged once, and assigning the value already held raises nothing.
                if (_filtersetId != value)
                {
                    _filtersetId = value;
                    RaisePropertyChanged("FiltersetId");
                }
            }
        }

        /// <summary>
        /// Unlike FiltersetId, which uses Ignore, this name uses Include, so a null name is written
        /// as "FiltersetName": null rather than left out of the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "FiltersetName", NullValueHandling = NullValueHandling.Include)]
        public string FiltersetName
        {
            get
            {
                return _filtersetName;
            }
            set
            {
                if (_filtersetName != value)
                {
                    _filtersetName = value;
                    RaisePropertyChanged("FiltersetName");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetDescription", NullValueHandling = NullValueHandling.Include)]
        public string FiltersetDescription
        {
            get
            {
                return _filtersetDescription;
            }
            set
            {
                if (_filtersetDescription != value)
                {
                    _filtersetDescription = value;
                    RaisePropertyChanged("FiltersetDescription");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetGroupId", NullValueHandling = NullValueHandling.Ignore)]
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

        [JsonProperty(PropertyName = "FiltersetOwner", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetOwner
        {
            get
            {
                return _filtersetOwner;
            }
            set
            {
                if (_filtersetOwner != value)
                {
                    _filtersetOwner = value;
                    RaisePropertyChanged("FiltersetOwner");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetOwnerStore", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetOwnerStore
        {
            get
            {
                return _filtersetOwnerStore;
            }
            set
            {
                if (_filtersetOwnerStore != value)
                {
                    _filtersetOwnerStore = value;
                    RaisePropertyChanged("FiltersetOwnerStore");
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
                // Assigns with no comparison and no RaisePropertyChanged call, so subscribers are
                // never told that IsPublic changed.
                _isPublic = value;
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
                // The nullable comparison is lifted. Null to null counts as equal and raises
                // nothing. Null to a date, or a date to null, counts as a change and raises the
                // event.
                if (_updatedDate != value)
                {
                    _updatedDate = value;
                    RaisePropertyChanged("UpdatedDate");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetFilterItems", NullValueHandling = NullValueHandling.Ignore)]
        public List<FiltersetFilterItem> FiltersetFilterItems
        {
            get
            {
                return _filtersetFilterItems;
            }
            set
            {
                // Lists compare by reference. Assigning a new list with identical items raises the
                // event, while adding to or removing from the list already held raises nothing
                // here.
                if (_filtersetFilterItems != value)
                {
                    _filtersetFilterItems = value;
                    RaisePropertyChanged("FiltersetFilterItems");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetCustomFilterItems", NullValueHandling = NullValueHandling.Ignore)]
        public List<FiltersetCustomFilterItem> FiltersetCustomFilterItems
        {
            get
            {
                return _filtersetCustomFilterItems;
            }
            set
            {
                if (_filtersetCustomFilterItems != value)
                {
                    _filtersetCustomFilterItems = value;
                    RaisePropertyChanged("FiltersetCustomFilterItems");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetGroup", NullValueHandling = NullValueHandling.Ignore)]
        public FiltersetGroup FiltersetGroup
        {
            get
            {
                return _filtersetGroup;
            }
            set
            {
                // The FiltersetGroup class defines no equality operator, so this compares
                // references. Edits made inside the held group raise events on the group, not on
                // this filter set.
                if (_filtersetGroup != value)
                {
                    _filtersetGroup = value;
                    RaisePropertyChanged("FiltersetGroup");
                }
            }
        }

        [JsonProperty(PropertyName = "UpdateHeaderOnly", NullValueHandling = NullValueHandling.Ignore)]
        public bool UpdateHeaderOnly
        {
            get
            {
                return _updateHeaderOnly;
            }
            set
            {
                // Like IsPublic, this assigns without raising PropertyChanged.
                _updateHeaderOnly = value;
            }
        }

        /// <summary>
        /// Calls every subscribed handler synchronously, with this instance as sender and the given
        /// name; it does nothing when there are no subscribers. Names are passed as string
        /// literals, so renaming a property means updating its literal too, or listeners matching
        /// on the name will miss the change.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
