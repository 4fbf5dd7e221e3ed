/*
 * Holds the settings a table presenter uses for its row header column and reports every change
 * through PropertyChanged, so whatever is bound to it can follow edits. Each setter stores a value
 * and raises the event only when the new value differs from the old one. Nested section, border
 * and size objects are subscribed to when assigned, and their inner changes are raised again under
 * the owning property's name. DesignerCaption is derived from Caption and MatchSection, so changes
 * to either also raise it. Clone gives a shallow copy with a separate match section, while Copy
 * builds a new instance from serialized text.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// How a table presenter shows the row header column that MatchSection identifies: caption,
    /// alignment, colours and sizes.
    /// </summary>
    public class TableRowHeaderColumnDefinition : INotifyPropertyChanged, ICopyableObject
    {
        /// <summary>
        /// String settings start as empty strings, not null, so a new definition reads "" until a
        /// value is set or loaded.
        /// </summary>
        private string _caption = string.Empty;
        private string _description = string.Empty;
        private string _horizontalAlignment = string.Empty;
        private string _foregroundColor = string.Empty;
        /// <summary>
        /// Zero until set; nothing here checks its range.
        /// </summary>
        private double _scale;
        /// <summary>
        /// Nullable widths stay null until set; null and a number compare as different, so moving
        /// between them raises the change event, while null to null raises nothing.
        /// </summary>
        private double? _minWidth;
        private double? _maxWidth;
        private double? _minWidthForApp;
        private double? _maxWidthForApp;
        private string _printWidth = string.Empty;
        private string _excelWidth = string.Empty;
        private bool _wrapText;
        /// <summary>
        /// Visibility flags start true, so the column shows on web, tablet and mobile unless turned
        /// off, and a definition loaded without these attributes keeps that default.
        /// </summary>
        private bool _visibleOnWeb = true;
        private bool _visibleOnTablet = true;
        private bool _visibleOnMobile = true;
        private bool _excludeFromExcelExport;
        /// <summary>
        /// Filled on the first read of MatchSection whenever it is null.
        /// </summary>
        private ResultSection _matchSection;
        /// <summary>
        /// Unlike the match section and SizeDefinition, the border and the app size are not created
        /// on demand and may be null.
        /// </summary>
        private LayoutBorder _layoutBorder;
        private LayoutSize _sizeDefinition;
        private LayoutSize _sizeDefinitionApp;

        public TableRowHeaderColumnDefinition()
        {
            // Every new instance gets its type tag here, including those built while Copy
            // deserializes.
            CopyType = CopyableObjectType.TableRowHeaderColumnDefinition;
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                    // DesignerCaption is built from Caption, so listeners are told it changed too.
                    RaisePropertyChanged("DesignerCaption");
                }
            }
        }

        /// <summary>
        /// The caption with the identification of the matched section in front, for the designer.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string DesignerCaption
        {
            get
            {
                // The query decides the format: with a query, mode and query come first; without
                // one, the caption is shown alone. For example, a mode whose ToString() is M,
                // query "Total" and caption "Sum" give "M - Total  Sum", with two spaces before
                // the caption; with an empty caption the result is "M - Total". Reading
                // MatchSection here creates an empty section if none exists.
                if (MatchSection != null && !string.IsNullOrEmpty(MatchSection.SectionIdentificationQuery))
                {
                    if (string.IsNullOrEmpty(Caption))
                    {
                        return MatchSection.SectionIdentificationMode.ToString() + " - " + MatchSection.SectionIdentificationQuery;
                    }
                    return MatchSection.SectionIdentificationMode.ToString() + " - " + MatchSection.SectionIdentificationQuery + "  " + Caption;
                }
                return Caption;
            }
        }

        [XmlAttribute("Description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        [XmlElement("MatchSection")]
        public ResultSection MatchSection
        {
            get
            {
                // A missing section is created and subscribed on read, so callers such as
                // DesignerCaption and Clone never get null; setting null lasts only until the next
                // read.
                if (_matchSection == null)
                {
                    _matchSection = new ResultSection();
                    _matchSection.PropertyChanged += _matchSection_PropertyChanged;
                }
                return _matchSection;
            }
            set
            {
                if (_matchSection != value)
                {
                    _matchSection = value;
                    if (_matchSection != null)
                    {
                        // Subscribing lets edits inside the section, such as a new query, surface
                        // as MatchSection and DesignerCaption changes on this definition.
                        _matchSection.PropertyChanged += _matchSection_PropertyChanged;
                    }
                    RaisePropertyChanged("MatchSection");
                    RaisePropertyChanged("DesignerCaption");
                }
            }
        }

        /// <summary>
        /// Forwards every change of the match section under both names, whatever property of the
        /// section changed, since DesignerCaption depends on the section.
        /// </summary>
        private void _matchSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MatchSection");
            RaisePropertyChanged("DesignerCaption");
        }

        [XmlAttribute("HorizontalAlignment")]
        public string HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                if (_horizontalAlignment != value)
                {
                    _horizontalAlignment = value;
                    RaisePropertyChanged("HorizontalAlignment");
                }
            }
        }

        [XmlAttribute("ForegroundColor")]
        public string ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    RaisePropertyChanged("ForegroundColor");
                }
            }
        }

        [XmlElement("LayoutBorder")]
        public LayoutBorder LayoutBorder
        {
            get { return _layoutBorder; }
            set
            {
                // A newly assigned border is subscribed, so changes inside it are raised again as
                // LayoutBorder; a null border is stored without a subscription.
                if (_layoutBorder != value)
                {
                    _layoutBorder = value;
                    if (_layoutBorder != null)
                    {
                        _layoutBorder.PropertyChanged += _layoutBorder_PropertyChanged;
                    }
                    RaisePropertyChanged("LayoutBorder");
                }
            }
        }

        private void _layoutBorder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("LayoutBorder");
        }

        [XmlElement("SizeDefinition")]
        public LayoutSize SizeDefinition
        {
            get
            {
                // Created on first read like MatchSection, so callers never see SizeDefinition as
                // null.
                if (_sizeDefinition == null)
                {
                    _sizeDefinition = new LayoutSize();
                    _sizeDefinition.PropertyChanged += _sizeDefinition_PropertyChanged;
                }
                return _sizeDefinition;
            }
            set
            {
                if (_sizeDefinition != value)
                {
                    _sizeDefinition = value;
                    if (_sizeDefinition != null)
                    {
                        _sizeDefinition.PropertyChanged += _sizeDefinition_PropertyChanged;
                    }
                    RaisePropertyChanged("SizeDefinition");
                }
            }
        }

        private void _sizeDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("SizeDefinition");
        }

        /// <summary>
        /// The width in the app; null when the app uses SizeDefinition.
        /// </summary>
        [XmlElement("SizeDefinitionApp")]
        public LayoutSize SizeDefinitionApp
        {
            get { return _sizeDefinitionApp; }
            set
            {
                // Left null unless assigned; a null value is stored without subscribing, and only
                // a non-null one forwards its inner changes as SizeDefinitionApp.
                if (_sizeDefinitionApp != value)
                {
                    _sizeDefinitionApp = value;
                    if (_sizeDefinitionApp != null)
                    {
                        _sizeDefinitionApp.PropertyChanged += _sizeDefinitionApp_PropertyChanged;
                    }
                    RaisePropertyChanged("SizeDefinitionApp");
                }
            }
        }

        private void _sizeDefinitionApp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("SizeDefinitionApp");
        }

        [XmlAttribute("Scale")]
        public double Scale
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

        [XmlElement("MinWidth")]
        public double? MinWidth
        {
            get { return _minWidth; }
            set
            {
                if (_minWidth != value)
                {
                    _minWidth = value;
                    RaisePropertyChanged("MinWidth");
                }
            }
        }

        [XmlElement("MaxWidth")]
        public double? MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                if (_maxWidth != value)
                {
                    _maxWidth = value;
                    RaisePropertyChanged("MaxWidth");
                }
            }
        }

        [XmlElement("MinWidthForApp")]
        public double? MinWidthForApp
        {
            get { return _minWidthForApp; }
            set
            {
                if (_minWidthForApp != value)
                {
                    _minWidthForApp = value;
                    RaisePropertyChanged("MinWidthForApp");
                }
            }
        }

        [XmlElement("MaxWidthForApp")]
        public double? MaxWidthForApp
        {
            get { return _maxWidthForApp; }
            set
            {
                if (_maxWidthForApp != value)
                {
                    _maxWidthForApp = value;
                    RaisePropertyChanged("MaxWidthForApp");
                }
            }
        }

        /// <summary>
        /// PrintWidth and ExcelWidth are kept as text, not numbers, and are stored as given without
        /// parsing.
        /// </summary>
        [XmlAttribute("PrintWidth")]
        public string PrintWidth
        {
            get { return _printWidth; }
            set
            {
                if (_printWidth != value)
                {
                    _printWidth = value;
                    RaisePropertyChanged("PrintWidth");
                }
            }
        }

        [XmlAttribute("ExcelWidth")]
        public string ExcelWidth
        {
            get { return _excelWidth; }
            set
            {
                if (_excelWidth != value)
                {
                    _excelWidth = value;
                    RaisePropertyChanged("ExcelWidth");
                }
            }
        }

        [XmlAttribute("WrapText")]
        public bool WrapText
        {
            get { return _wrapText; }
            set
            {
                if (_wrapText != value)
                {
                    _wrapText = value;
                    RaisePropertyChanged("WrapText");
                }
            }
        }

        [XmlAttribute("VisibleOnWeb")]
        public bool VisibleOnWeb
        {
            get { return _visibleOnWeb; }
            set
            {
                if (_visibleOnWeb != value)
                {
                    _visibleOnWeb = value;
                    RaisePropertyChanged("VisibleOnWeb");
                }
            }
        }

        [XmlAttribute("VisibleOnTablet")]
        public bool VisibleOnTablet
        {
            get { return _visibleOnTablet; }
            set
            {
                if (_visibleOnTablet != value)
                {
                    _visibleOnTablet = value;
                    RaisePropertyChanged("VisibleOnTablet");
                }
            }
        }

        [XmlAttribute("VisibleOnMobile")]
        public bool VisibleOnMobile
        {
            get { return _visibleOnMobile; }
            set
            {
                if (_visibleOnMobile != value)
                {
                    _visibleOnMobile = value;
                    RaisePropertyChanged("VisibleOnMobile");
                }
            }
        }

        [XmlAttribute("ExcludeFromExcelExport")]
        public bool ExcludeFromExcelExport
        {
            get { return _excludeFromExcelExport; }
            set
            {
                if (_excludeFromExcelExport != value)
                {
                    _excludeFromExcelExport = value;
                    RaisePropertyChanged("ExcludeFromExcelExport");
                }
            }
        }

        /// <summary>
        /// Ignored by the XML, JSON and BSON serializers, so its value comes from the constructor
        /// or a direct assignment, never from stored data.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType { get; set; }

        /// <summary>
        /// Memberwise copy with its own match section; border and sizes are shared with this
        /// definition, Copy gives a full copy.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field, so the clone points to the same border and size
            // objects and, until it is replaced below, the same match section.
            var ret = MemberwiseClone() as TableRowHeaderColumnDefinition;
            if (ret == null)
            {
                return ret;
            }

            // Reading MatchSection creates one on the source if it is missing; assigning through
            // the setter gives the clone its own section and subscribes the clone to it.
            ret.MatchSection = MatchSection.Clone() as ResultSection;
            return ret;
        }

        /// <summary>
        /// Deep copy through a serialization round trip.
        /// </summary>
        public object Copy()
        {
            // The result is a new object built from the serialized text, so its nested section,
            // border and sizes are new objects and not shared with this one as they are after
            // Clone; CopyType comes from the constructor, not the text.
            return StringFunctions.Deserialize<TableRowHeaderColumnDefinition>(StringFunctions.Serialize<TableRowHeaderColumnDefinition>(this, null), null);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Does nothing when nobody has subscribed; otherwise the event is raised with this
            // instance as sender.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
