/*
 * Links a filter, by its id and caption, to a filter set and to one nested FiltersetItem that
 * describes the member being filtered. Each setter raises PropertyChanged only when the value
 * changes. Null properties are left out of the JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class FiltersetFilterItem : INotifyPropertyChanged
    {
        private string _filterId;
        private string _filtersetId;
        private string _filterCaption;
        /// <summary>
        /// Holds a single nested FiltersetItem by reference. It is null until assigned and is
        /// omitted from JSON while null.
        /// </summary>
        private FiltersetItem _filtersetItem;

        // Pellalix specific properties
        [JsonProperty(PropertyName = "FilterId", NullValueHandling = NullValueHandling.Ignore)]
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

        [JsonProperty(PropertyName = "FiltersetItem", NullValueHandling = NullValueHandling.Ignore)]
        public FiltersetItem FiltersetItem
        {
            get
            {
                return _filtersetItem;
            }
            set
            {
                // Compares references only. Replacing the item with a different instance raises
                // the event, while edits made inside the current item raise events on that item
                // instead.
                if (_filtersetItem != value)
                {
                    _filtersetItem = value;
                    RaisePropertyChanged("FiltersetItem");
                }
            }
        }

        /// <summary>
        /// Raises the event synchronously for the given name and skips the call when no handler is
        /// attached.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
