using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A map position in degrees latitude and longitude.
    /// </summary>
    public class MapPresenterPoint
    {
        public MapPresenterPoint()
        {
        }

        [XmlAttribute("Lat")]
        public double Lat { get; set; }

        [XmlAttribute("Lng")]
        public double Lng { get; set; }
    }
}
