/*
 * Holds one segment category for JSON exchange: its name and id, where it sits by dimension,
 * hierarchy, level and cube, two set-expression strings, an optional key count and a connection
 * id. Every setter compares first and raises PropertyChanged only on a real change.
 * SegmentCategoryName and SegmentCategoryId are always written, as null if unset. The remaining
 * properties are omitted from JSON while null.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class SegmentCategory : INotifyPropertyChanged
    {
        private string segmentCategoryName;
        private string segmentCategoryId;
        private string dimension;
        private string hierarchy;
        private string level;
        /// <summary>
        /// Both set expressions are kept as opaque strings, one for use without a value filter and
        /// one for use with it. Nothing here builds, parses or checks them.
        /// </summary>
        private string setExpressionWithoutValueFilter;
        private string setExpressionWithValueFilter;
        private string cube;
        /// <summary>
        /// A nullable int, so null means no count has been given. Null is omitted from JSON, while
        /// 0 is a real value and is written as 0.
        /// </summary>
        private int? numberOfKeys;
        private string connectionId;

        /// <summary>
        /// Include writes "SegmentCategoryName": null when unset, so the key is always present.
        /// SegmentCategoryId behaves the same way.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentCategoryName", NullValueHandling = NullValueHandling.Include)]
        public string SegmentCategoryName
        {
            get
            {
                return segmentCategoryName;
            }
            set
            {
                if (segmentCategoryName != value)
                {
                    segmentCategoryName = value;
                    RaisePropertyChanged("SegmentCategoryName");
                }
            }
        }

        [JsonProperty(PropertyName = "SegmentCategoryId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentCategoryId
        {
            get
            {
                return segmentCategoryId;
            }
            set
            {
                if (segmentCategoryId != value)
                {
                    segmentCategoryId = value;
                    RaisePropertyChanged("SegmentCategoryId");
                }
            }
        }

        /// <summary>
        /// Dimension, Hierarchy and Level use Ignore. Each is dropped from the JSON while null, and
        /// a JSON null leaves any value already held in place.
        /// </summary>
        [JsonProperty(PropertyName = "Dimension", NullValueHandling = NullValueHandling.Ignore)]
        public string Dimension
        {
            get
            {
                return dimension;
            }
            set
            {
                if (dimension != value)
                {
                    dimension = value;
                    RaisePropertyChanged("Dimension");
                }
            }
        }

        [JsonProperty(PropertyName = "Hierarchy", NullValueHandling = NullValueHandling.Ignore)]
        public string Hierarchy
        {
            get
            {
                return hierarchy;
            }
            set
            {
                if (hierarchy != value)
                {
                    hierarchy = value;
                    RaisePropertyChanged("Hierarchy");
                }
            }
        }

        [JsonProperty(PropertyName = "Level", NullValueHandling = NullValueHandling.Ignore)]
        public string Level
        {
            get
            {
                return level;
            }
            set
            {
                if (level != value)
                {
                    level = value;
                    RaisePropertyChanged("Level");
                }
            }
        }

        [JsonProperty(PropertyName = "SetExpressionWithoutValueFilter", NullValueHandling = NullValueHandling.Ignore)]
        public string SetExpressionWithoutValueFilter
        {
            get
            {
                return setExpressionWithoutValueFilter;
            }
            set
            {
                if (setExpressionWithoutValueFilter != value)
                {
                    setExpressionWithoutValueFilter = value;
                    RaisePropertyChanged("SetExpressionWithoutValueFilter");
                }
            }
        }

        [JsonProperty(PropertyName = "SetExpressionWithValueFilter", NullValueHandling = NullValueHandling.Ignore)]
        public string SetExpressionWithValueFilter
        {
            get
            {
                return setExpressionWithValueFilter;
            }
            set
            {
                // String equality compares by value. Reassigning the same expression text raises
                // nothing, while any change in its characters, even in case, raises the event.
                if (setExpressionWithValueFilter != value)
                {
                    setExpressionWithValueFilter = value;
                    RaisePropertyChanged("SetExpressionWithValueFilter");
                }
            }
        }

        [JsonProperty(PropertyName = "Cube", NullValueHandling = NullValueHandling.Ignore)]
        public string Cube
        {
            get
            {
                return cube;
            }
            set
            {
                if (cube != value)
                {
                    cube = value;
                    RaisePropertyChanged("Cube");
                }
            }
        }

        [JsonProperty(PropertyName = "NumberOfKeys", NullValueHandling = NullValueHandling.Ignore)]
        public int? NumberOfKeys
        {
            get
            {
                return numberOfKeys;
            }
            set
            {
                // Lifted comparison. Null to 5 raises the event, 5 to 5 raises nothing, and 5 to
                // null raises it again.
                if (numberOfKeys != value)
                {
                    numberOfKeys = value;
                    RaisePropertyChanged("NumberOfKeys");
                }
            }
        }

        [JsonProperty(PropertyName = "ConnectionId", NullValueHandling = NullValueHandling.Ignore)]
        public string ConnectionId
        {
            get
            {
                return connectionId;
            }
            set
            {
                // The connection id is only stored here. Nothing in this class opens or checks a
                // connection.
                if (connectionId != value)
                {
                    connectionId = value;
                    RaisePropertyChanged("ConnectionId");
                }
            }
        }

        /// <summary>
        /// Invokes handlers synchronously with the given name. When there are no subscribers it
        /// does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
