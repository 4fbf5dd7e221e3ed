/*
 * Holds one stored map layer as a change-notifying element with six string properties, each
 * starting empty, plus two fixed values kept out of XML, JSON and BSON output. Each setter stores
 * the value and raises a property-changed notification only when the new string differs from the
 * old, so assigning the same text twice notifies once. GeoJson is written as an XML element and
 * the other five as attributes. UpdateOrder and EntityType are constants that ignore instance
 * state.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    using global::Pellalix.Common;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// A map layer kept in MapPresenterLayers: the GeoJson shapes and how they map onto the members
    /// of a hierarchy. Map presenters hold copies, which are refreshed from the stored layer when a
    /// report is loaded.
    /// </summary>
    public class MapPresenterLayer : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public MapPresenterLayer()
        {
        }

        /// <summary>
        /// Every backing field starts as an empty string, not null, so a new layer reads as empty
        /// text until set; assigning null afterwards counts as a change and notifies.
        /// </summary>
        private string _geoJson = string.Empty;
        private string _mappingId = string.Empty;
        private string _mappingName = string.Empty;
        private string _dimension = string.Empty;
        private string _hierarchy = string.Empty;
        private string _uniqueNameTemplate = string.Empty;

        #region XmlIgnore
        /// <summary>
        /// Excluded from XML, JSON and BSON output: the value is fixed at 100 for every layer, so
        /// there is nothing to store and nothing to restore on load.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 100; } }

        /// <summary>
        /// Constant for every instance and likewise kept out of all three serializations.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.MapPresenterLayer; } }
        #endregion
        #region Xml
        /// <summary>
        /// An element rather than an attribute, so the shape text is stored as the element's
        /// content.
        /// </summary>
        [XmlElement("GeoJson")]
        public string GeoJson
        {
            get
            {
                return _geoJson;
            }

            set
            {
                // The guard skips the notification when the value is unchanged; string != compares
                // by content, so a different string instance with the same text raises nothing.
                if (_geoJson != value)
                {
                    _geoJson = value;
                    RaisePropertyChanged("GeoJson");
                }
            }
        }

        [XmlAttribute(AttributeName = "MappingId")]
        public string MappingId
        {
            get
            {
                return _mappingId;
            }

            set
            {
                if (_mappingId != value)
                {
                    _mappingId = value;
                    RaisePropertyChanged("MappingId");
                }
            }
        }

        [XmlAttribute(AttributeName = "MappingName")]
        public string MappingName
        {
            get
            {
                return _mappingName;
            }

            set
            {
                if (_mappingName != value)
                {
                    _mappingName = value;
                    RaisePropertyChanged("MappingName");
                }
            }
        }

        [XmlAttribute(AttributeName = "Dimension")]
        public string Dimension
        {
            get
            {
                return _dimension;
            }

            set
            {
                if (_dimension != value)
                {
                    _dimension = value;
                    RaisePropertyChanged("Dimension");
                }
            }
        }

        [XmlAttribute(AttributeName = "Hierarchy")]
        public string Hierarchy
        {
            get
            {
                return _hierarchy;
            }

            set
            {
                if (_hierarchy != value)
                {
                    _hierarchy = value;
                    RaisePropertyChanged("Hierarchy");
                }
            }
        }

        [XmlAttribute(AttributeName = "UniqueNameTemplate")]
        public string UniqueNameTemplate
        {
            get
            {
                return _uniqueNameTemplate;
            }

            set
            {
                if (_uniqueNameTemplate != value)
                {
                    _uniqueNameTemplate = value;
                    RaisePropertyChanged("UniqueNameTemplate");
                }
            }
        }
        #endregion

        /// <summary>
        /// Always true: any values pass.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
    }
}
