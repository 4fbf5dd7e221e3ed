/*
 * Holds five optional screen limits for a region and reports through IsInUse whether any of them
 * is set. Each setter raises its own name and then IsInUse, because IsInUse is computed from all
 * five and has no setter of its own to raise it.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Screen limits for showing a region: width and height bounds and an orientation. A null
    /// limit does not apply.
    /// </summary>
    public class RegionVisibilityRules : INotifyPropertyChanged
    {
        /// <summary>
        /// All five start null, so a new instance has IsInUse false.
        /// </summary>
        private int? _fromWidth;
        private int? _toWidth;
        private int? _fromHeight;
        private int? _toHeight;
        private ReportOrientation? _orientation;

        public RegionVisibilityRules()
        {
        }

        [XmlElement("FromWidth")]
        public int? FromWidth
        {
            get { return _fromWidth; }
            // For example, setting FromWidth from null to 800 raises FromWidth and then IsInUse,
            // which now reads true; setting 800 again raises nothing.
            set { if (_fromWidth != value) { _fromWidth = value; RaisePropertyChanged("FromWidth"); RaisePropertyChanged("IsInUse"); } }
        }

        [XmlElement("ToWidth")]
        public int? ToWidth
        {
            get { return _toWidth; }
            set { if (_toWidth != value) { _toWidth = value; RaisePropertyChanged("ToWidth"); RaisePropertyChanged("IsInUse"); } }
        }

        [XmlElement("FromHeight")]
        public int? FromHeight
        {
            get { return _fromHeight; }
            set { if (_fromHeight != value) { _fromHeight = value; RaisePropertyChanged("FromHeight"); RaisePropertyChanged("IsInUse"); } }
        }

        [XmlElement("ToHeight")]
        public int? ToHeight
        {
            get { return _toHeight; }
            set { if (_toHeight != value) { _toHeight = value; RaisePropertyChanged("ToHeight"); RaisePropertyChanged("IsInUse"); } }
        }

        [XmlElement("Orientation")]
        public ReportOrientation? Orientation
        {
            get { return _orientation; }
            set { if (_orientation != value) { _orientation = value; RaisePropertyChanged("Orientation"); RaisePropertyChanged("IsInUse"); } }
        }

        /// <summary>
        /// True when at least one limit is set.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsInUse
        {
            get
            {
                // Only presence counts: a limit of 0 still makes this true.
                return FromWidth.HasValue || ToWidth.HasValue || FromHeight.HasValue || ToHeight.HasValue || Orientation.HasValue;
            }
        }

        /// <summary>
        /// Subscribers run synchronously inside the setter that called this, after the field
        /// already holds the new value.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
