/*
 * Holds the settings of one chart axis and of its grid lines as objects that XmlSerializer can
 * read and write through the attributes on each property. Each property has a private backing
 * field, and its setter compares the new value with the stored one and raises PropertyChanged with
 * the property's own name. Three nested objects (the major and minor grid lines and the crosshair)
 * and a result section are kept by reference, and the axis subscribes to each one's
 * PropertyChanged. The axis then re-raises a nested edit under its own property name, so a single
 * subscriber on the axis sees changes made at either level. Clone copies the axis and gives the
 * copy fresh nested objects and no subscribers, so edits to the copy do not reach the source or
 * its listeners.
 */
using Pellalix.Common;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Settings for one chart axis: caption, annotation labels, scale limits and units, grid lines,
    /// crosshair, initial member range and a point section. Values are kept as text and not parsed
    /// here. Setters raise PropertyChanged only when the value differs.
    /// </summary>
    public class ChartAxis : INotifyPropertyChanged
    {
        /// <summary>
        /// Field initializers run before this body, so _crosshair already holds a new
        /// ChartCrosshair when the handler is attached. The crosshair is the only nested object
        /// wired here. The grid lines and the point section get their handlers on first read or on
        /// assignment.
        /// </summary>
        public ChartAxis()
        {
            _crosshair.PropertyChanged += _crosshair_PropertyChanged;
        }


        private bool _showCaption = true;
        [XmlAttribute("ShowCaption")]
        public bool ShowCaption
        {
            get { return _showCaption; }
            set
            {
                // Equal values return early, so re-assigning the current value raises nothing.
                // Example: ShowCaption is true by default, so setting it to true is silent, while
                // setting it to false raises a single "ShowCaption".
                if (_showCaption != value)
                {
                    _showCaption = value;
                    RaisePropertyChanged("ShowCaption");
                }
            }
        }
        private string _caption = string.Empty;
        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                // String != compares text, not references, so assigning equal text held in another
                // string instance raises no event. Null differs from the empty default, so it is
                // stored as given and raises the event, and later reads return null.
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                    RaisePropertyChanged("DesignerCaption");
                }
            }
        }

        private string _captionFontSize = string.Empty;
        [XmlAttribute("CaptionFontSize")]
        public string CaptionFontSize
        {
            get { return _captionFontSize; }
            set
            {
                if (_captionFontSize != value)
                {
                    _captionFontSize = value;
                    RaisePropertyChanged("CaptionFontSize");
                }
            }
        }

        private string _foreground = "";
        [XmlAttribute("Foreground")]
        public string Foreground
        {
            get { return _foreground; }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    RaisePropertyChanged("Foreground");
                }
            }
        }

        private bool _showAnno = true;
        [XmlAttribute("ShowAnno")]
        public bool ShowAnno
        {
            get { return _showAnno; }
            set
            {
                if (_showAnno != value)
                {
                    _showAnno = value;
                    RaisePropertyChanged("ShowAnno");
                }
            }
        }

        private string _annoFormat = string.Empty;
        [XmlAttribute("AnnoFormat")]
        public string AnnoFormat
        {
            get { return _annoFormat; }
            set
            {
                if (_annoFormat != value)
                {
                    _annoFormat = value;
                    RaisePropertyChanged("AnnoFormat");
                }
            }
        }

        /// <summary>
        /// Angle, limits and units default to the text "Auto". Any other text is stored as given.
        /// </summary>
        private string _annoAngle = "Auto";
        [XmlAttribute("AnnoAngle")]
        public string AnnoAngle
        {
            get { return _annoAngle; }
            set
            {
                if (_annoAngle != value)
                {
                    _annoAngle = value;
                    RaisePropertyChanged("AnnoAngle");
                }
            }
        }

        private string _annoFontSize = string.Empty;
        [XmlAttribute("AnnoFontSize")]
        public string AnnoFontSize
        {
            get { return _annoFontSize; }
            set
            {
                if (_annoFontSize != value)
                {
                    _annoFontSize = value;
                    RaisePropertyChanged("AnnoFontSize");
                }
            }
        }

        private string _annoFontColor = "";
        [XmlAttribute("AnnoFontColor")]
        public string AnnoFontColor
        {
            get { return _annoFontColor; }
            set
            {
                if (_annoFontColor != value)
                {
                    _annoFontColor = value;
                    RaisePropertyChanged("AnnoFontColor");
                }
            }
        }

        /// <summary>
        /// MinValue and MaxValue are independent strings; nothing here checks that the minimum lies
        /// below the maximum.
        /// </summary>
        private string _minValue = "Auto";
        [XmlAttribute("MinValue")]
        public string MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    RaisePropertyChanged("MinValue");
                }
            }
        }

        private string _maxValue = "Auto";
        [XmlAttribute("MaxValue")]
        public string MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    RaisePropertyChanged("MaxValue");
                }
            }
        }

        private string _majorUnits = "Auto";
        [XmlAttribute("MajorUnits")]
        public string MajorUnits
        {
            get { return _majorUnits; }
            set
            {
                if (_majorUnits != value)
                {
                    _majorUnits = value;
                    RaisePropertyChanged("MajorUnits");
                }
            }
        }

        private string _minorUnits = "Auto";
        [XmlAttribute("MinorUnits")]
        public string MinorUnits
        {
            get { return _minorUnits; }
            set
            {
                if (_minorUnits != value)
                {
                    _minorUnits = value;
                    RaisePropertyChanged("MinorUnits");
                }
            }
        }

        /// <summary>
        /// Step and Scale start as empty text, not as "Auto" like the limits and units above, so
        /// code that reads them sees the empty string until they are set.
        /// </summary>
        private string _step = string.Empty;
        [XmlAttribute("Step")]
        public string Step
        {
            get { return _step; }
            set
            {
                if (_step != value)
                {
                    _step = value;
                    RaisePropertyChanged("Step");
                }
            }
        }

        /// <summary>
        /// The axis is shown by default. This flag is stored on its own and is independent of
        /// ShowCaption and ShowAnno.
        /// </summary>
        private bool _hidden = false;
        [XmlAttribute("Hidden")]
        public bool Hidden
        {
            get { return _hidden; }
            set
            {
                if (_hidden != value)
                {
                    _hidden = value;
                    RaisePropertyChanged("Hidden");
                }
            }
        }

        private string _scale = string.Empty;
        [XmlAttribute("Scale")]
        public string Scale
        {
            get { return _scale; }
            set
            {
                if (_scale != value)
                {
                    _scale = value;
                    RaisePropertyChanged("Scale");
                }
            }
        }

        /// <summary>
        /// By default major grid lines are shown and minor ones are not. The ChartGridLines objects
        /// still exist either way, because their getters create them on demand.
        /// </summary>
        private bool _showMajorGridLines = true;
        [XmlAttribute("ShowMajorGridLines")]
        public bool ShowMajorGridLines
        {
            get { return _showMajorGridLines; }
            set
            {
                if (_showMajorGridLines != value)
                {
                    _showMajorGridLines = value;
                    RaisePropertyChanged("ShowMajorGridLines");
                }
            }
        }

        /// <summary>
        /// Starts as null. The MajorGridLines getter is the only place that creates a default
        /// instance.
        /// </summary>
        ChartGridLines _majorGridLines;
        [XmlElement("MajorGridLines")]
        public ChartGridLines MajorGridLines
        {
            get
            {
                // The getter never returns null. The first read creates a default instance and
                // attaches the forwarding handler, so serialising an axis always writes a
                // MajorGridLines element.
                if (_majorGridLines == null)
                {
                    _majorGridLines = new ChartGridLines();
                    _majorGridLines.PropertyChanged += _majorGridLines_PropertyChanged;
                }
                return _majorGridLines;
            }
            set
            {
                // ChartGridLines does not overload !=, so this is a reference check. Assigning the
                // instance already held does nothing, which also keeps the handler from being
                // attached to it twice.
                if (_majorGridLines != value)
                {
                    _majorGridLines = value;
                    // The value must not be null, since the handler is attached without a check.
                    // Grid lines read from XML are assigned here and get the forwarding handler.
                    _majorGridLines.PropertyChanged += _majorGridLines_PropertyChanged;
                    // The event is raised after the handler is attached, so a listener that reacts
                    // by editing the new grid lines already has that edit forwarded.
                    RaisePropertyChanged("MajorGridLines");
                }
            }
        }

        /// <summary>
        /// The sender and the inner property name are dropped. Example: setting
        /// MajorGridLines.Thickness makes the grid lines raise "Thickness", and this handler turns
        /// it into "MajorGridLines" on the axis, so a listener cannot tell which grid line setting
        /// changed.
        /// </summary>
        private void _majorGridLines_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside the grid lines is reported as a change of MajorGridLines itself,
            // so one listener on the axis sees nested edits.
            RaisePropertyChanged("MajorGridLines");
        }

        private bool _showMinorGridLines = false;
        [XmlAttribute("ShowMinorGridLines")]
        public bool ShowMinorGridLines
        {
            get { return _showMinorGridLines; }
            set
            {
                if (_showMinorGridLines != value)
                {
                    _showMinorGridLines = value;
                    RaisePropertyChanged("ShowMinorGridLines");
                }
            }
        }

        /// <summary>
        /// Starts as null like the major grid lines and is filled in by its getter on first read.
        /// </summary>
        ChartGridLines _minorGridLines;
        [XmlElement("MinorGridLines")]
        public ChartGridLines MinorGridLines
        {
            get
            {
                // Lazily created like MajorGridLines, so it is never null on read.
                if (_minorGridLines == null)
                {
                    _minorGridLines = new ChartGridLines();
                    _minorGridLines.PropertyChanged += _minorGridLines_PropertyChanged;
                }
                return _minorGridLines;
            }
            set
            {
                if (_minorGridLines != value)
                {
                    _minorGridLines = value;
                    // As with MajorGridLines, a null value is not accepted here.
                    _minorGridLines.PropertyChanged += _minorGridLines_PropertyChanged;
                    RaisePropertyChanged("MinorGridLines");
                }
            }
        }

        /// <summary>
        /// Mirrors the major grid lines handler: any edit to the minor grid lines reaches axis
        /// listeners as "MinorGridLines".
        /// </summary>
        private void _minorGridLines_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MinorGridLines");
        }

        private bool _narrowRange = false;
        [XmlAttribute("NarrowRange")]
        public bool NarrowRange
        {
            get { return _narrowRange; }
            set
            {
                if (_narrowRange != value)
                {
                    _narrowRange = value;
                    RaisePropertyChanged("NarrowRange");
                }
            }
        }

        /// <summary>
        /// The flag and the InitialLastXMembers text are stored separately. Setting one neither
        /// clears nor checks the other, and the text stays as given whatever the flag holds.
        /// </summary>
        private bool _useInitialLastXMembers = true;
        [XmlAttribute("UseInitialLastXMembers")]
        public bool UseInitialLastXMembers
        {
            get { return _useInitialLastXMembers; }
            set
            {
                if (_useInitialLastXMembers != value)
                {
                    _useInitialLastXMembers = value;
                    RaisePropertyChanged("UseInitialLastXMembers");
                }
            }
        }

        /// <summary>
        /// The event and the XML attribute both use the property name InitialLastXMembers, not the
        /// field name.
        /// </summary>
        private string _initialLastXLastMembers = string.Empty;
        [XmlAttribute("InitialLastXMembers")]
        public string InitialLastXMembers
        {
            get { return _initialLastXLastMembers; }
            set
            {
                if (_initialLastXLastMembers != value)
                {
                    _initialLastXLastMembers = value;
                    RaisePropertyChanged("InitialLastXMembers");
                }
            }
        }

        /// <summary>
        /// InitialFirstMember and InitialLastMember are free text with no check between them, so
        /// either may be empty while the other is set.
        /// </summary>
        private string _initialFirstMember = string.Empty;
        [XmlAttribute("InitialFirstMember")]
        public string InitialFirstMember
        {
            get { return _initialFirstMember; }
            set
            {
                if (_initialFirstMember != value)
                {
                    _initialFirstMember = value;
                    RaisePropertyChanged("InitialFirstMember");
                }
            }
        }

        private string _initialLastMember = string.Empty;
        [XmlAttribute("InitialLastMember")]
        public string InitialLastMember
        {
            get { return _initialLastMember; }
            set
            {
                if (_initialLastMember != value)
                {
                    _initialLastMember = value;
                    RaisePropertyChanged("InitialLastMember");
                }
            }
        }

        /// <summary>
        /// Hiding the crosshair changes only this flag. The Crosshair object and its settings are
        /// kept and are still serialised.
        /// </summary>
        private bool _showCrosshair = false;
        [XmlAttribute("ShowCrosshair")]
        public bool ShowCrosshair
        {
            get { return _showCrosshair; }
            set
            {
                if (_showCrosshair != value)
                {
                    _showCrosshair = value;
                    RaisePropertyChanged("ShowCrosshair");
                }
            }
        }

        /// <summary>
        /// Created with the axis, so reading Crosshair never yields null.
        /// </summary>
        private ChartCrosshair _crosshair = new ChartCrosshair();
        [XmlElement("Crosshair")]
        public ChartCrosshair Crosshair
        {
            // Reads return the instance created with the axis, or the last one assigned through
            // the setter.
            get { return _crosshair; }
            set
            {
                // The value must not be null. Changes inside an assigned crosshair are reported as
                // a change of Crosshair.
                if (_crosshair != value)
                {
                    _crosshair = value;
                    _crosshair.PropertyChanged += _crosshair_PropertyChanged;
                    RaisePropertyChanged("Crosshair");
                }
            }
        }

        /// <summary>
        /// Attached in the constructor for the initial crosshair and in the setter for each
        /// assigned one, so edits to either kind surface as "Crosshair".
        /// </summary>
        private void _crosshair_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Crosshair");
        }

        /// <summary>
        /// Starts as null. As with the grid lines, the getter supplies a default on first read.
        /// </summary>
        LannoRio.Pellalix.Engine.ReportDefinition.ResultSections.ResultSection _pointSection;
        [XmlElement("PointSection")]
        public LannoRio.Pellalix.Engine.ReportDefinition.ResultSections.ResultSection PointSection
        {
            get
            {
                // Never null on read. Reading it on an axis that had none creates and keeps an
                // empty section.
                if (_pointSection == null)
                {
                    // ResultSections is resolved through the enclosing ReportDefinition namespace,
                    // so this is the same type as the fully qualified one in the declaration.
                    _pointSection = new ResultSections.ResultSection();
                    _pointSection.PropertyChanged += _pointSection_PropertyChanged;
                }
                return _pointSection;
            }
            set
            {
                if (_pointSection != value)
                {
                    _pointSection = value;
                    // Attached without a null check, so the value must not be null.
                    _pointSection.PropertyChanged += _pointSection_PropertyChanged;
                    RaisePropertyChanged("PointSection");
                }
            }
        }

        private void _pointSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every edit inside the point section, whatever property changed, reaches axis
            // listeners as the single name "PointSection".
            RaisePropertyChanged("PointSection");
        }

        /// <summary>
        /// Stored as given, with the same compare-then-raise rule as the other text settings.
        /// </summary>
        private string _captionLevels = string.Empty;
        [XmlAttribute("CaptionLevels")]
        public string CaptionLevels
        {
            get { return _captionLevels; }
            set
            {
                if (_captionLevels != value)
                {
                    _captionLevels = value;
                    RaisePropertyChanged("CaptionLevels");
                }
            }
        }

        /// <summary>
        /// Runtime only: excluded from XML, JSON and BSON storage. It raises no change event, so
        /// bindings are not told when it is set.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string HeadingText { get; set; }

        /// <summary>
        /// Callers pass property names as literal strings. They must match the property names
        /// exactly, or bindings miss the change.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            // When nothing is subscribed the field is null and no event arguments are created.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// A field-like event. MemberwiseClone copies its delegate, which is why both Clone methods
        /// set it to null on the copy.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;






        /// <summary>
        /// Gives the copy its own PointSection, MajorGridLines, MinorGridLines and Crosshair, and assigning them through the
        /// setters attaches the copy's forwarding handlers. Reading them through the getters first
        /// creates them on this axis if they were unset, so cloning can change the source.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field, including the event delegate, HeadingText and
            // the references to the nested objects. At this point the copy shares its grid lines,
            // crosshair and section with the source, and it shares the source's subscribers.
            ChartAxis a = this.MemberwiseClone() as ChartAxis;
            if (a == null) return a;
            // Cleared before the nested objects are replaced. Otherwise the setter calls below
            // would raise events on the source's subscribers, and they would keep receiving every
            // later change made to the copy.
            a.PropertyChanged = null;

            // The copy still points at the source's section, so the setter's reference check sees
            // a new instance and attaches the copy's own handler. The source's nested objects keep
            // their handlers, which are bound to the source axis.
            a.PointSection = this.PointSection.Clone() as ResultSections.ResultSection;
            a.MajorGridLines = this.MajorGridLines.Clone() as ChartGridLines;
            a.MinorGridLines = this.MinorGridLines.Clone() as ChartGridLines;
            // The crosshair setter has no lazy path, so the clone from the source's Crosshair
            // (never null while only the setter replaces it) is wired to the copy here. Example:
            // after B = A.Clone(), setting B.Crosshair properties raises "Crosshair" on B only,
            // and A's listeners hear nothing.
            a.Crosshair = this.Crosshair.Clone() as ChartCrosshair;
            // HeadingText is not serialised, but the memberwise copy carries its runtime value
            // into the clone.
            return a;
        }


    }




 
    /// <summary>
    /// Line settings used for the major and minor grid lines of an axis. All three values are free
    /// text.
    /// </summary>
    public class ChartGridLines : INotifyPropertyChanged
    {
        /// <summary>
        /// Thickness, Stroke and Fill all start as empty text and are never parsed here, so any
        /// text, including null, is accepted and stored.
        /// </summary>
        private string _thickness = string.Empty;
        [XmlAttribute("Thickness")]
        public string Thickness
        {
            get { return _thickness; }
            set
            {
                if (_thickness != value)
                {
                    _thickness = value;
                    RaisePropertyChanged("Thickness");
                }
            }
        }

        private string _stroke = string.Empty;
        [XmlAttribute("Stroke")]
        public string Stroke
        {
            get { return _stroke; }
            set
            {
                if (_stroke != value)
                {
                    _stroke = value;
                    RaisePropertyChanged("Stroke");
                }
            }
        }

        private string _fill = string.Empty;
        [XmlAttribute("Fill")]
        public string Fill
        {
            get { return _fill; }
            set
            {
                if (_fill != value)
                {
                    _fill = value;
                    RaisePropertyChanged("Fill");
                }
            }
        }
        /// <summary>
        /// Same pattern as on the axis. The name passed must match the property exactly, because
        /// the owning axis forwards every name under its own property name.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// On a grid lines object held by an axis, this event carries the axis's forwarding
        /// handler, so clearing it on a copy cuts that link.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setting is an immutable string, so a memberwise copy is enough for the values.
        /// </summary>
        public object Clone()
        {
            // Shallow copy of the three strings and the event delegate. No nested objects need
            // copying.
            ChartGridLines g = this.MemberwiseClone() as ChartGridLines;
            // Without this, the copy would share the delegate that points at the source axis's
            // handler, and editing the copy's Thickness would raise "MajorGridLines" or
            // "MinorGridLines" on the source axis. The axis Clone then attaches the copy axis's
            // handler through its setter.
            g.PropertyChanged = null;
            return g;
        }
    }
}
