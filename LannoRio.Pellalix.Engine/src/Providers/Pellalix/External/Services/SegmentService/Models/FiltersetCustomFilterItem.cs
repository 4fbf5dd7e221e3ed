/*
 * Holds one custom filter entry inside a filter set: the ids linking it to its filter and set, a
 * caption, two free-form string values, an item caption and creation details. Every setter
 * compares before assigning and raises PropertyChanged only on a real change. Json.NET drives the
 * JSON shape through the attributes. CreatedDate is left out of both JSON and MongoDB BSON
 * mapping.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class FiltersetCustomFilterItem : INotifyPropertyChanged
    {
        private string _filterId;
        private string _filtersetId;
        private string _filterCaption;
        private string _value01;
        private string _value02;
        private string _itemCaption;
        /// <summary>
        /// A non-nullable DateTime, so it starts at DateTime.MinValue until it is set.
        /// </summary>
        private DateTime _createdDate;
        private string _createdBy;

        /// <summary>
        /// This attribute sets no NullValueHandling, so null handling for FilterId follows whatever
        /// serializer settings are in use. Newtonsoft's default is to write the null.
        /// </summary>
        [JsonProperty(PropertyName = "FilterId")]
        public string FilterId
        {
            get
            {
                return _filterId;
            }
            set
            {
                if (_filterId != value)
                {
                    _filterId = value;
                    RaisePropertyChanged("FilterId");
                }
            }
        }

        [JsonProperty(PropertyName = "FiltersetId", NullValueHandling = NullValueHandling.Ignore)]
        public string FiltersetId
        {
            get
            {
                return _filtersetId;
            }
            set
            {
                if (_filtersetId != value)
                {
                    _filtersetId = value;
                    RaisePropertyChanged("FiltersetId");
                }
            }
        }

        [JsonProperty(PropertyName = "FilterCaption", NullValueHandling = NullValueHandling.Ignore)]
        public string FilterCaption
        {
            get
            {
                return _filterCaption;
            }
            set
            {
                if (_filterCaption != value)
                {
                    _filterCaption = value;
                    RaisePropertyChanged("FilterCaption");
                }
            }
        }

        /// <summary>
        /// Value01 and Value02 are kept as plain strings, with no parsing or checks here. A null
        /// value is omitted from the JSON output.
        /// </summary>
        [JsonProperty(PropertyName = "Value01", NullValueHandling = NullValueHandling.Ignore)]
        public string Value01
        {
            get
            {
                return _value01;
            }
            set
            {
                if (_value01 != value)
                {
                    _value01 = value;
                    RaisePropertyChanged("Value01");
                }
            }
        }

        [JsonProperty(PropertyName = "Value02", NullValueHandling = NullValueHandling.Ignore)]
        public string Value02
        {
            get
            {
                return _value02;
            }
            set
            {
                if (_value02 != value)
                {
                    _value02 = value;
                    RaisePropertyChanged("Value02");
                }
            }
        }

        [JsonProperty(PropertyName = "ItemCaption", NullValueHandling = NullValueHandling.Ignore)]
        public string ItemCaption
        {
            get
            {
                return _itemCaption;
            }
            set
            {
                if (_itemCaption != value)
                {
                    _itemCaption = value;
                    RaisePropertyChanged("ItemCaption");
                }
            }
        }

        /// <summary>
        /// The two ignore attributes keep CreatedDate out of both the MongoDB class map and
        /// Json.NET. After a round trip through either, the new instance holds DateTime.MinValue.
        /// </summary>
        [BsonIgnore]
        [JsonIgnore]
        public DateTime CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                // DateTime equality compares ticks. Two values with the same ticks but a different
                // Kind count as equal and raise nothing.
                if (_createdDate != value)
                {
                    _createdDate = value;
                    RaisePropertyChanged("CreatedDate");
                }
            }
        }

        [JsonProperty(PropertyName = "CreatedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
                if (_createdBy != value)
                {
                    _createdBy = value;
                    RaisePropertyChanged("CreatedBy");
                }
            }
        }

        /// <summary>
        /// Invokes handlers synchronously with this instance as sender. With no subscribers it is a
        /// no-op.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
