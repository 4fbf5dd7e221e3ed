/*
 * Describes one member picked by a filter through its caption and unique name, along with the
 * hierarchy, dimension, level and cube it comes from. Each setter stores the value and raises
 * PropertyChanged only when it differs from the current one. Caption and UniqueName are always
 * written to JSON, as null if unset. The other four are omitted while null.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class FiltersetItem : INotifyPropertyChanged
    {
        private string caption;
        private string uniqueName;
        private string hierarchy;
        private string dimension;
        private string level;
        private string cube;

        #region Pellalix specific properties

        /// <summary>
        /// Include means a missing caption appears as "Caption": null, so the key is always present
        /// in the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "Caption", NullValueHandling = NullValueHandling.Include)]
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                if (caption != value)
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// UniqueName also includes nulls, so the key is always written even when no value is set.
        /// </summary>
        [JsonProperty(PropertyName = "UniqueName", NullValueHandling = NullValueHandling.Include)]
        public string UniqueName
        {
            get
            {
                return uniqueName;
            }
            set
            {
                if (uniqueName != value)
                {
                    uniqueName = value;
                    RaisePropertyChanged("UniqueName");
                }
            }
        }

        /// <summary>
        /// Hierarchy, Dimension, Level and Cube use Ignore. Each key is absent from the JSON while
        /// null, and a JSON null does not overwrite a value already set.
        /// </summary>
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

        #endregion

        /// <summary>
        /// Calls subscribers synchronously with this instance as sender. It is skipped when nothing
        /// is subscribed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
