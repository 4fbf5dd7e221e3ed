using LannoRio.Pellalix.Engine.General;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// A layout of presenters that tile presenters in reports show as their master template.
    /// </summary>
    public class TileTemplate : PresenterContainer, IPellalixBaseElement, INotifyPropertyChanged
    {
        public TileTemplate()
        {
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 550; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.TileTemplate; } }

        /// <summary>
        /// The reports using the template, report ID to report name, filled by the loader.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Dictionary<string, string> UsedIn { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
    }
}
