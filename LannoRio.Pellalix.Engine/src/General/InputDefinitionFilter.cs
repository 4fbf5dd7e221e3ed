/*
 * Holds an input filter's id, name, caption and description as properties that report their own
 * changes. Each setter compares the new string by value with the stored one and raises
 * PropertyChanged with the property's name only when they differ. Only FilterId is written by the
 * XML, Json.NET and MongoDB BSON serializers. The other three properties are ignored by all three,
 * so after a round trip they are null unless set again.
 */
using System.ComponentModel;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

using System.Xml.Serialization;


namespace LannoRio.Pellalix.Engine.General
{
    public class InputDefinitionFilter : INotifyPropertyChanged
    {
        private string filterId;
        private string filterName;
        private string filterCaption;
        private string filterDescription;

        public string FilterId
        {
            get { return filterId; }
            set
            {
                // The comparison is by value, so assigning "a" over "a", or null over null, raises
                // no event.
                if (filterId != value)
                {
                    filterId = value;
                    RaisePropertyChanged("FilterId");
                }
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the backing delegate of PropertyChanged,
        /// so the clone starts with the same subscribers as the source.
        /// </summary>
        public object Clone()
        {
            // This is a shallow copy:
            return MemberwiseClone() as InputDefinitionFilter;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string FilterName
        {
            get { return filterName; }
            set {
                if (filterName != value)
                {
                    filterName = value;
                    RaisePropertyChanged("FilterName");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string FilterCaption
        {
            get { return filterCaption; }
            set
            {
                if (filterCaption != value)
                {
                    filterCaption = value;
                    RaisePropertyChanged("FilterCaption");
                }
            }
        }
        
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string FilterDescription
        {
            get { return filterDescription; }
            set
            {
                if (filterDescription != value)
                {
                    filterDescription = value;
                    RaisePropertyChanged("FilterDescription");
                }
            }
        }
        /// <summary>
        /// This method is public, so outside code can raise a notification for any property name;
        /// when nothing is subscribed the call does nothing.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
