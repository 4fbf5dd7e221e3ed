using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A named start view of a map: the map provider, the centre and the zoom level. The presets
    /// are rows of MapPresenterInitialPresets; a map presenter names one by InitialPresetID.
    /// </summary>
    public class MapPresenterInitialPreset
    {
        public MapPresenterInitialPreset()
        {
        }

        [XmlAttribute("ID")]
        public string ID { get; set; }

        [XmlAttribute("Caption")]
        public string Caption { get; set; }

        [XmlAttribute("Provider")]
        public MapPresenterMapProviders Provider { get; set; } = MapPresenterMapProviders.OpenStreetMaps;

        [XmlElement("InitialCenter")]
        public MapPresenterPoint InitialCenter { get; set; }

        [XmlAttribute("InitialZoom")]
        public int InitialZoom { get; set; }
    }
}
