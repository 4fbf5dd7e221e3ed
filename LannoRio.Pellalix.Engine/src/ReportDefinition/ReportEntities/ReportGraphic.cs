/*
 * Holds the settings of one graphic in a report definition: where its image comes from (a source
 * type plus a source string), its size, stretch, tiling, alignment and color, and any image bytes
 * already loaded. Every setter raises PropertyChanged so bound views update. Source type drives
 * the derived values: changing it clears Source, and a Source change also announces the
 * FontAwesome-derived properties, Img and ImgName. Layout settings are written as XML attributes,
 * while the image objects and bytes are excluded from XML, JSON and BSON. Changes inside the
 * extended-properties collection are forwarded as a change of ExtendedProperties.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    public class ReportGraphic : INotifyPropertyChanged
    {

        /// <summary>
        /// The four string constants are stream identifiers. StreamID starts as Thumbnail, but its
        /// setter accepts any string, not only these.
        /// </summary>
        public const string Thumbnail = "thumbnail";
        public const string Small = "small";
        public const string Medium = "medium";
        public const string Large = "large";

        /// <summary>
        /// A new graphic starts as a Database source with an empty Source string.
        /// </summary>
        private GraphicSourceType _sourceType = GraphicSourceType.Database;
        private string _source = string.Empty;

        /// <summary>
        /// This field has no initializer, so OperationsPictureQuality starts at the ImageSize
        /// enum's default value.
        /// </summary>
        private ImageSize operationsPictureQuality;

        private string streamID = Thumbnail;
        private string _imgName = string.Empty;

        private string _width = string.Empty;
        private string _height = string.Empty;
        private Stretch _stretch = Stretch.Uniform;
        private string _alignmentX = string.Empty;
        private string _alignmentY = string.Empty;
        /// <summary>
        /// The default color string is in #AARRGGBB form, which makes it fully opaque black.
        /// </summary>
        private string _color = "#FF000000";

        /// <summary>
        /// Three separate image holders. Only Img raises change notifications; EmbeddedImage and
        /// EmbeddedImageData are plain stores.
        /// </summary>
        private System.Drawing.Image _embeddedImage;
        private byte[] _embeddedImageData;
        private byte[] _img;
        private bool _avoidCache;
        private bool _tile;

        private global::Pellalix.Common.Collections.ObservableCollectionEx<ExtendedProperty> _extendedProperties;


        public ReportGraphic()
        {
        }

        [System.Xml.Serialization.XmlAttribute("SourceType")]
        public GraphicSourceType SourceType
        {
            get { return _sourceType; }
            set
            {
                // _sourceType is assigned before Source is cleared. Clearing Source raises the
                // FontAwesome notifications, and their getters must already see the new type. For
                // example, switching from FontAwesome to Database with Source "x" sets Source to
                // "", and FontawesomeUnicodeString then reads back as empty.
                if (_sourceType != value)
                {
                    _sourceType = value;
                    Source = String.Empty;
                    RaisePropertyChanged("SourceType");
                    RaisePropertyChanged("IsOperations");
                }
            }
        }

        /// <summary>
        /// IsOperations has no backing field, so the SourceType setter is the only place that
        /// announces its change.
        /// </summary>
        public bool IsOperations
        {
            get { return SourceType == GraphicSourceType.Operations; }
        }

        [System.Xml.Serialization.XmlAttribute("Source")]
        public string Source
        {
            get { return _source; }
            set
            {
                // Img and ImgName have their own fields but are still announced here, so listeners
                // bound to them re-read after the source changes.
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged("Source");
                    RaisePropertyChanged("FontawesomeUnicodeString");
                    RaisePropertyChanged("FontawesomeFontFamily");
                    RaisePropertyChanged("Img");
                    RaisePropertyChanged("ImgName");
                }
            }
        }

        public string StreamID
        {
            get { return streamID; }
            set
            {
                if (streamID != value)
                {
                    streamID = value;
                    RaisePropertyChanged("StreamID");
                }
            }
        }

        public string FontawesomeUnicodeString
        {
            get
            {
                // A value comes back only for a FontAwesome source, with Source passed as the
                // name; every other source type yields an empty string.
                if (SourceType == GraphicSourceType.FontAwesome)
                    return global::Pellalix.Common.Utilities.FontawesomeHelper.NameToUnicodeString(Source);
                return String.Empty;
            }
        }

        public string FontawesomeFontFamily
        {
            get
            {
                if (SourceType == GraphicSourceType.FontAwesome)
                    return global::Pellalix.Common.Utilities.FontawesomeHelper.NameToFontFamily(Source);
                return String.Empty;
            }
        }

        /// <summary>
        /// ImgName is marked XmlIgnore, so it is not saved in the XML definition and must be set
        /// again after loading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ImgName
        {
            get { return _imgName; }
            set
            {
                if (_imgName != value)
                {
                    _imgName = value;
                    RaisePropertyChanged("ImgName");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("Width")]
        public string Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged("Width");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("Height")]
        public string Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("Stretch")]
        public Stretch Stretch
        {
            get { return _stretch; }
            set
            {
                if (_stretch != value)
                {
                    _stretch = value;
                    RaisePropertyChanged("Stretch");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("OperationsPictureQuality")]
        public ImageSize OperationsPictureQuality
        {
            get { return operationsPictureQuality; }
            set
            {
                if (operationsPictureQuality != value)
                {
                    operationsPictureQuality = value;
                    RaisePropertyChanged("OperationsPictureQuality");
                }
            }
        }

        /// <summary>
        /// This setter has no equality check and raises no notification, so bindings are not told
        /// when the image is replaced.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public System.Drawing.Image EmbeddedImage
        {
            get { return _embeddedImage; }
            set
            {
                _embeddedImage = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public byte[] EmbeddedImageData
        {
            get
            {
                // This returns the stored array, or null when nothing has been set.
                if (_embeddedImageData != null)
                    return _embeddedImageData;
                return null;
            }
            set
            {
                _embeddedImageData = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public byte[] Img
        {
            get { return _img; }
            set
            {
                // Arrays are compared by reference. A new array holding the same bytes still
                // counts as a change and raises Img.
                if (_img != value)
                {
                    _img = value;
                    RaisePropertyChanged("Img");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("AvoidCache")]
        public bool AvoidCache
        {
            get { return _avoidCache; }
            set
            {
                if (_avoidCache != value)
                {
                    _avoidCache = value;
                    RaisePropertyChanged("AvoidCache");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("Tile")]
        public bool Tile
        {
            get { return _tile; }
            set
            {
                if (_tile != value)
                {
                    _tile = value;
                    RaisePropertyChanged("Tile");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("AlignmentX")]
        public string AlignmentX
        {
            get { return _alignmentX; }
            set
            {
                // Unlike most setters here, AlignmentX raises its notification on every
                // assignment, even when the value is unchanged.
                _alignmentX = value;
                RaisePropertyChanged("AlignmentX");
            }
        }

        [System.Xml.Serialization.XmlAttribute("AlignmentY")]
        public string AlignmentY
        {
            get { return _alignmentY; }
            set
            {
                _alignmentY = value;
                RaisePropertyChanged("AlignmentY");
            }
        }

        [System.Xml.Serialization.XmlAttribute("Color")]
        public string Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    RaisePropertyChanged("Color");
                }
            }
        }

        [System.Xml.Serialization.XmlArray("ExtendedProperties")]
        public global::Pellalix.Common.Collections.ObservableCollectionEx<ExtendedProperty> ExtendedProperties
        {
            get
            {
                // The collection is created lazily on first read, with both forwarding handlers
                // attached, so this getter never returns null.
                if (_extendedProperties == null)
                {
                    _extendedProperties = new global::Pellalix.Common.Collections.ObservableCollectionEx<ExtendedProperty>();
                    _extendedProperties.CollectionChanged += ExtendedProperties_CollectionChanged;
                    _extendedProperties.PropertyChanged += ExtendedProperties_PropertyChanged;
                }
                return _extendedProperties;
            }
            set
            {
                // A newly assigned collection gets the same two forwarding handlers as the lazily
                // created one, so item and list changes on it are also reported.
                if (_extendedProperties != value)
                {
                    _extendedProperties = value;
                    _extendedProperties.CollectionChanged += ExtendedProperties_CollectionChanged;
                    _extendedProperties.PropertyChanged += ExtendedProperties_PropertyChanged;
                    RaisePropertyChanged("ExtendedProperties");
                }
            }
        }

        /// <summary>
        /// A change inside any item is collapsed into a single ExtendedProperties notification,
        /// which is the same name the collection-change handler uses.
        /// </summary>
        private void ExtendedProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            RaisePropertyChanged("ExtendedProperties");
        }

        /// <summary>
        /// Adding, removing or replacing items is reported under the same property name as edits to
        /// an item.
        /// </summary>
        private void ExtendedProperties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ExtendedProperties");
        }


        /// <summary>
        /// MemberwiseClone is shallow. The copy shares the image arrays, the Image object, the
        /// extended-properties collection and the PropertyChanged delegate, so the original's
        /// subscribers also receive the copy's events.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// This writes _img directly, skipping the Img setter's equality check, so the Img
        /// notification is always raised. "PrintLogo" sits in the shared PropertyIgnore collection
        /// only while that notification runs. If a handler throws, the Remove call is not reached.
        /// </summary>
        public void RefreshImage(byte[] img)
        {
            global::Pellalix.Common.GlobalConstants.PropertyIgnore.Add("PrintLogo");
            _img = img;
            RaisePropertyChanged("Img");
            global::Pellalix.Common.GlobalConstants.PropertyIgnore.Remove("PrintLogo");
        }

        /// <summary>
        /// This does nothing when there are no subscribers. The name string is passed as given, so
        /// it must match the property name exactly for listeners to react.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
