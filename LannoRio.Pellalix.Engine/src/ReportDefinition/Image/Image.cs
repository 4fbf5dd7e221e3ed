/*
 * Holds an image as raw bytes together with a MIME type and an include-in-app flag, all of which
 * are serialized to XML. UpdateOrder and EntityType return fixed values and are kept out of XML,
 * JSON and BSON. Setters raise a notification only when the stored value changes. Clone makes a
 * shallow copy, and Validate accepts every instance.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Image
{
    using global::Pellalix.Common;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class Image : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public Image()
        {
        }

        private byte[] _img;
        private bool _includeInApp = false;
        /// <summary>
        /// A new image has PNG as its MIME type and the include-in-app flag off until other values
        /// are assigned.
        /// </summary>
        private string _mimeType = "image/png";

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 100; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.Image; } }

        [XmlElement("Img")]
        public byte[] Img
        {
            get
            {
                return _img;
            }
            set
            {
                // For a byte array, != compares references, so assigning a different array with
                // identical bytes still raises a notification, while changing the current array in
                // place raises none.
                if (_img != value)
                {
                    _img = value;
                    RaisePropertyChanged("Img");
                }
            }
        }

        [XmlAttribute(AttributeName = "IncludeInApp")]
        public bool IncludeInApp
        {
            get
            {
                return _includeInApp;
            }
            set
            {
                if (_includeInApp != value)
                {
                    _includeInApp = value;
                    RaisePropertyChanged("IncludeInApp");
                }
            }
        }

        [XmlAttribute(AttributeName = "MimeType")]
        public string MimeType
        {
            get
            {
                return _mimeType;
            }
            set
            {
                if (_mimeType != value)
                {
                    _mimeType = value;
                    RaisePropertyChanged("MimeType");
                }
            }
        }

        public bool Validate()
        {
            return true;
        }

        public object Clone()
        {
            // The copy shares the same byte array, so editing its contents in place affects both
            // images.
            return MemberwiseClone();
        }

        public void InitializeNewImage()
        {
            IsNew = true;
        }
    }
}
