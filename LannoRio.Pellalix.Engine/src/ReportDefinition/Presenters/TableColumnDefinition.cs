/*
 * Holds the display settings for one column of a table presenter and reports every change through
 * PropertyChanged. Each setter compares the new value with the stored one and raises the event
 * only on a real change, so assigning the same value is silent. Nested objects (match section,
 * sizes, border, brushes, graphics, overridable part and click actions) are subscribed to when
 * assigned or lazily created. A change inside one of them is then raised again on this object
 * under the owning property's name, so one listener here sees edits at any depth. Clone and Copy
 * produce copies of different depth for copy and paste.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// How a table presenter shows the result column that MatchSection identifies: caption,
    /// format, display type, sizes, status and trend settings, input settings and click actions.
    /// </summary>
    public class TableColumnDefinition : INotifyPropertyChanged, ICopyableObject
    {
        /// <summary>
        /// Text fields start as empty strings rather than null, so a new definition returns "" from
        /// these getters until something assigns another value.
        /// </summary>
        private string _caption = string.Empty;
        private string _description = string.Empty;
        private string _formatString = string.Empty;
        /// <summary>
        /// Enum fields with an explicit initializer start at the named member; the input enums
        /// further down have none and start at the member with value 0.
        /// </summary>
        private ColumnDisplayType _displayType = ColumnDisplayType.Default;
        private string _horizontalAlignment = string.Empty;
        private string _headerHorizontalAlignment = string.Empty;
        /// <summary>
        /// Scale and EnableScale are stored independently; the setters do not clear or check one
        /// when the other changes.
        /// </summary>
        private double _scale;
        private bool _enableScale;
        /// <summary>
        /// Nullable widths keep "no bound set" (null) apart from a bound of 0, and because they are
        /// XmlElement rather than XmlAttribute, XmlSerializer can write them as nil or leave them
        /// out.
        /// </summary>
        private double? _minWidth;
        private double? _maxWidth;
        private double? _minWidthForApp;
        private double? _maxWidthForApp;
        /// <summary>
        /// Print and Excel widths are kept as free text, not numbers; no parsing or range check
        /// happens here.
        /// </summary>
        private string _printWidth = string.Empty;
        private string _excelWidth = string.Empty;
        private string _columnGroup = string.Empty;
        /// <summary>
        /// Separator style, color and size are three separate values; nothing here makes color or
        /// size depend on the style.
        /// </summary>
        private ColumnSeperator _columnSeperator = ColumnSeperator.None;
        private string _columnSeperatorColor = string.Empty;
        private int _columnSeperatorSize;
        private bool _wrapText;
        private bool _pinned;
        private PinnedMode _pinnedMode = PinnedMode.None;
        /// <summary>
        /// All three visibility flags start true, so a new column shows on every device until one
        /// is switched off.
        /// </summary>
        private bool _visibleOnWeb = true;
        private bool _visibleOnTablet = true;
        private bool _visibleOnMobile = true;
        private bool _excludeFromExcelExport;
        private bool _ignoreExcelFormatting;
        private bool _isButton;
        private string _inputDefinitionId = string.Empty;
        private string _inputID = string.Empty;
        /// <summary>
        /// InputTypeID and InputDatatype have no initializer and therefore start at the enum member
        /// whose value is 0.
        /// </summary>
        private InputType _inputTypeID;
        private InputDatatype _inputDatatype;
        private string _inputMask = string.Empty;
        /// <summary>
        /// Min and Max each have their own enable flag. The setters never link a value to its flag,
        /// so a bound can be stored while its flag is false, and nothing checks that Min is below
        /// Max.
        /// </summary>
        private double _min;
        private bool _minEnabled;
        private double _max;
        private bool _maxEnabled;
        /// <summary>
        /// A new column starts with two decimals; the setter accepts any int, including zero or
        /// negative values, without a range check.
        /// </summary>
        private int _numberOfDecimals = 2;
        /// <summary>
        /// Both yellow values start at 0 and are set independently; no code here checks that the
        /// low value is at or below the high one.
        /// </summary>
        private double _yellowLowValue;
        private double _yellowHighValue;
        private bool _useStatusImages;
        private bool _useTrendImages;
        private string _lowDescription = string.Empty;
        private string _mediumDescription = string.Empty;
        private string _highDescription = string.Empty;
        /// <summary>
        /// Created on first read by the MatchSection getter, so reading the property never yields
        /// null; DesignerCaption reads it as well.
        /// </summary>
        private ResultSection _matchSection;
        private LayoutBorder _layoutBorder;
        /// <summary>
        /// SizeDefinition is created on first read; SizeDefinitionApp is never created here and
        /// stays null until assigned.
        /// </summary>
        private LayoutSize _sizeDefinition;
        private LayoutSize _sizeDefinitionApp;
        /// <summary>
        /// The three brushes have no lazy creation and stay null until a value is assigned.
        /// </summary>
        private PellalixSimpleGradientBrush _lowBrush;
        private PellalixSimpleGradientBrush _mediumBrush;
        private PellalixSimpleGradientBrush _highBrush;
        /// <summary>
        /// All four graphics are created on first read, just like MatchSection.
        /// </summary>
        private ReportGraphic _lowGraphic;
        private ReportGraphic _mediumGraphic;
        private ReportGraphic _highGraphic;
        private ReportGraphic _trendGraphic;
        /// <summary>
        /// Not created lazily; it stays null until assigned.
        /// </summary>
        private OverridableTableColumnDefinition _overridableTableColumnDefinition;
        /// <summary>
        /// Created on first read by the ClickActions getter, with both collection and property
        /// change events hooked at that point.
        /// </summary>
        private ObservableCollectionEx<ReportClickAction> _clickActions;

        public TableColumnDefinition()
        {
            // Setting CopyType here means any instance built through this constructor carries the
            // table column tag, including one XmlSerializer creates during load. MemberwiseClone
            // in Clone copies the field as it is.
            CopyType = CopyableObjectType.TableColumnDefinition;
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                // For strings, != compares contents, so assigning an equal string held in a
                // different instance does not raise anything.
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                    // DesignerCaption is computed from Caption, so a caption change must also
                    // notify listeners bound to DesignerCaption, or they would show stale text.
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
                // Reading MatchSection here goes through its getter and so creates and subscribes
                // a section if none exists yet. Only a non-empty SectionIdentificationQuery puts
                // the mode and query in front.
                if (MatchSection != null && !string.IsNullOrEmpty(MatchSection.SectionIdentificationQuery))
                {
                    if (string.IsNullOrEmpty(Caption))
                    {
                        // With no caption, only the mode and query are joined: mode Name and query
                        // Total give "Name - Total".
                        return MatchSection.SectionIdentificationMode.ToString() + " - " + MatchSection.SectionIdentificationQuery;
                    }
                    // Two spaces sit between the query and the caption: mode Name, query Total and
                    // caption Sum give "Name - Total  Sum".
                    return MatchSection.SectionIdentificationMode.ToString() + " - " + MatchSection.SectionIdentificationQuery + "  " + Caption;
                }
                // With no identification query the caption is returned as it is, even when it is
                // empty.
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

        [XmlAttribute("FormatString")]
        public string FormatString
        {
            get { return _formatString; }
            set
            {
                if (_formatString != value)
                {
                    _formatString = value;
                    RaisePropertyChanged("FormatString");
                }
            }
        }

        [XmlElement("MatchSection")]
        public ResultSection MatchSection
        {
            get
            {
                // Lazy creation means an untouched definition still has a section that it listens
                // to. Because XmlSerializer reads the getter, such a definition is written with an
                // empty MatchSection element.
                if (_matchSection == null)
                {
                    _matchSection = new ResultSection();
                    _matchSection.PropertyChanged += _matchSection_PropertyChanged;
                }
                return _matchSection;
            }
            set
            {
                // The section is changed only when a different object is assigned; assigning the
                // current section again subscribes nothing and raises nothing.
                if (_matchSection != value)
                {
                    _matchSection = value;
                    // Null can be stored, but the next read of MatchSection replaces it with a
                    // fresh, subscribed section.
                    if (_matchSection != null)
                    {
                        _matchSection.PropertyChanged += _matchSection_PropertyChanged;
                    }
                    RaisePropertyChanged("MatchSection");
                    // The identification mode and query live on the section, so replacing the
                    // section can change DesignerCaption.
                    RaisePropertyChanged("DesignerCaption");
                }
            }
        }

        /// <summary>
        /// Any property change inside the section, whatever its name, is raised here as a change of
        /// the whole MatchSection. DesignerCaption is raised with it because the mode or query may
        /// be what changed.
        /// </summary>
        private void _matchSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MatchSection");
            RaisePropertyChanged("DesignerCaption");
        }

        [XmlAttribute("DisplayType")]
        public ColumnDisplayType DisplayType
        {
            get { return _displayType; }
            set
            {
                if (_displayType != value)
                {
                    _displayType = value;
                    RaisePropertyChanged("DisplayType");
                }
            }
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

        [XmlAttribute("HeaderHorizontalAlignment")]
        public string HeaderHorizontalAlignment
        {
            get { return _headerHorizontalAlignment; }
            set
            {
                if (_headerHorizontalAlignment != value)
                {
                    _headerHorizontalAlignment = value;
                    RaisePropertyChanged("HeaderHorizontalAlignment");
                }
            }
        }

        [XmlElement("LayoutBorder")]
        public LayoutBorder LayoutBorder
        {
            // Unlike MatchSection, the border is not created on read, so callers must allow for
            // null.
            get { return _layoutBorder; }
            set
            {
                // Compares references, so only assigning a different border object (or null)
                // raises LayoutBorder.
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
            // Inner border edits reach listeners only as a LayoutBorder change, without the name
            // of the inner property.
            RaisePropertyChanged("LayoutBorder");
        }

        [XmlElement("SizeDefinition")]
        public LayoutSize SizeDefinition
        {
            get
            {
                // Created on first read, so SizeDefinition is never null to callers and always
                // takes part in serialization.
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
                        // Only a non-null size is subscribed; a null assignment is stored and then
                        // replaced on the next read.
                        _sizeDefinition.PropertyChanged += _sizeDefinition_PropertyChanged;
                    }
                    RaisePropertyChanged("SizeDefinition");
                }
            }
        }

        private void _sizeDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any inner size change is reported under the single name SizeDefinition.
            RaisePropertyChanged("SizeDefinition");
        }

        /// <summary>
        /// The width in the app; null when the app uses SizeDefinition.
        /// </summary>
        [XmlElement("SizeDefinitionApp")]
        public LayoutSize SizeDefinitionApp
        {
            // No lazy creation here, so null stays null when read, unlike SizeDefinition.
            get { return _sizeDefinitionApp; }
            set
            {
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
            // Inner changes to the app size are raised under SizeDefinitionApp so they are told
            // apart from SizeDefinition changes.
            RaisePropertyChanged("SizeDefinitionApp");
        }

        [XmlAttribute("Scale")]
        public double Scale
        {
            get { return _scale; }
            set
            {
                // Doubles are compared exactly; since NaN != NaN is true, assigning NaN raises
                // Scale on every set, even when NaN is already stored.
                if (_scale != value)
                {
                    _scale = value;
                    RaisePropertyChanged("Scale");
                }
            }
        }

        [XmlAttribute("EnableScale")]
        public bool EnableScale
        {
            get { return _enableScale; }
            set
            {
                if (_enableScale != value)
                {
                    _enableScale = value;
                    RaisePropertyChanged("EnableScale");
                }
            }
        }

        [XmlElement("MinWidth")]
        public double? MinWidth
        {
            get { return _minWidth; }
            set
            {
                // Lifted comparison on double?: null to 5 and 5 to null both count as changes, and
                // null to null does not.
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
                // The app bounds are separate from MinWidth and MaxWidth; setting one pair never
                // touches the other.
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

        [XmlAttribute("PrintWidth")]
        public string PrintWidth
        {
            get { return _printWidth; }
            set
            {
                // Compared as text, so "100" and "100.0" count as different values and both raise
                // a change.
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

        [XmlAttribute("ColumnGroup")]
        public string ColumnGroup
        {
            get { return _columnGroup; }
            set
            {
                // The group is a plain string; columns relate only by storing the same text, and
                // no check is made here.
                if (_columnGroup != value)
                {
                    _columnGroup = value;
                    RaisePropertyChanged("ColumnGroup");
                }
            }
        }

        [XmlAttribute("ColumnSeperator")]
        public ColumnSeperator ColumnSeperator
        {
            get { return _columnSeperator; }
            set
            {
                // Enum comparison by value; assigning the current member raises nothing.
                if (_columnSeperator != value)
                {
                    _columnSeperator = value;
                    RaisePropertyChanged("ColumnSeperator");
                }
            }
        }

        [XmlAttribute("ColumnSeperatorColor")]
        public string ColumnSeperatorColor
        {
            get { return _columnSeperatorColor; }
            set
            {
                if (_columnSeperatorColor != value)
                {
                    _columnSeperatorColor = value;
                    RaisePropertyChanged("ColumnSeperatorColor");
                }
            }
        }

        [XmlAttribute("ColumnSeperatorSize")]
        public int ColumnSeperatorSize
        {
            get { return _columnSeperatorSize; }
            set
            {
                // Any int is accepted, including zero and negatives, with no clamping.
                if (_columnSeperatorSize != value)
                {
                    _columnSeperatorSize = value;
                    RaisePropertyChanged("ColumnSeperatorSize");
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

        [XmlAttribute("Pinned")]
        public bool Pinned
        {
            get { return _pinned; }
            set
            {
                // Pinned and PinnedMode are separate; setting Pinned does not change PinnedMode,
                // and the reverse holds too.
                if (_pinned != value)
                {
                    _pinned = value;
                    RaisePropertyChanged("Pinned");
                }
            }
        }

        [XmlAttribute("PinnedMode")]
        public PinnedMode PinnedMode
        {
            get { return _pinnedMode; }
            set
            {
                if (_pinnedMode != value)
                {
                    _pinnedMode = value;
                    RaisePropertyChanged("PinnedMode");
                }
            }
        }

        [XmlAttribute("VisibleOnWeb")]
        public bool VisibleOnWeb
        {
            get { return _visibleOnWeb; }
            set
            {
                // Each device flag is set independently; turning all three off is allowed and not
                // checked here.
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
                // The two Excel flags are unrelated in this code; either can be set whatever the
                // value of the other.
                if (_excludeFromExcelExport != value)
                {
                    _excludeFromExcelExport = value;
                    RaisePropertyChanged("ExcludeFromExcelExport");
                }
            }
        }

        [XmlAttribute("IgnoreExcelFormatting")]
        public bool IgnoreExcelFormatting
        {
            get { return _ignoreExcelFormatting; }
            set
            {
                if (_ignoreExcelFormatting != value)
                {
                    _ignoreExcelFormatting = value;
                    RaisePropertyChanged("IgnoreExcelFormatting");
                }
            }
        }

        [XmlAttribute("IsButton")]
        public bool IsButton
        {
            get { return _isButton; }
            set
            {
                // IsButton is stored on its own and does not add or remove entries in
                // ClickActions.
                if (_isButton != value)
                {
                    _isButton = value;
                    RaisePropertyChanged("IsButton");
                }
            }
        }

        [XmlAttribute("InputDefinitionId")]
        public string InputDefinitionId
        {
            get { return _inputDefinitionId; }
            set
            {
                // Only the identifier is persisted; the InputDefinition object it names is ignored
                // by all three serializers.
                if (_inputDefinitionId != value)
                {
                    _inputDefinitionId = value;
                    RaisePropertyChanged("InputDefinitionId");
                }
            }
        }

        [XmlAttribute("InputID")]
        public string InputID
        {
            get { return _inputID; }
            set
            {
                // InputID is stored apart from InputDefinitionId; no code here keeps the two in
                // step.
                if (_inputID != value)
                {
                    _inputID = value;
                    RaisePropertyChanged("InputID");
                }
            }
        }

        [XmlAttribute("InputTypeID")]
        public InputType InputTypeID
        {
            get { return _inputTypeID; }
            set
            {
                // Enum comparison by value; the default member is the one with value 0.
                if (_inputTypeID != value)
                {
                    _inputTypeID = value;
                    RaisePropertyChanged("InputTypeID");
                }
            }
        }

        [XmlAttribute("InputDatatype")]
        public InputDatatype InputDatatype
        {
            get { return _inputDatatype; }
            set
            {
                if (_inputDatatype != value)
                {
                    _inputDatatype = value;
                    RaisePropertyChanged("InputDatatype");
                }
            }
        }

        [XmlAttribute("InputMask")]
        public string InputMask
        {
            get { return _inputMask; }
            set
            {
                // The mask is free text; nothing here checks it against InputDatatype.
                if (_inputMask != value)
                {
                    _inputMask = value;
                    RaisePropertyChanged("InputMask");
                }
            }
        }

        [XmlAttribute("Min")]
        public double Min
        {
            get { return _min; }
            set
            {
                // Exact double comparison, as with Scale; Min is kept even while MinEnabled is
                // false.
                if (_min != value)
                {
                    _min = value;
                    RaisePropertyChanged("Min");
                }
            }
        }

        [XmlAttribute("MinEnabled")]
        public bool MinEnabled
        {
            get { return _minEnabled; }
            set
            {
                if (_minEnabled != value)
                {
                    _minEnabled = value;
                    RaisePropertyChanged("MinEnabled");
                }
            }
        }

        [XmlAttribute("Max")]
        public double Max
        {
            get { return _max; }
            set
            {
                // Max is not compared with Min on assignment, so a Max below Min is stored as
                // given.
                if (_max != value)
                {
                    _max = value;
                    RaisePropertyChanged("Max");
                }
            }
        }

        [XmlAttribute("MaxEnabled")]
        public bool MaxEnabled
        {
            get { return _maxEnabled; }
            set
            {
                if (_maxEnabled != value)
                {
                    // Flips only the flag; the stored Max value is kept while the flag is off.
                    _maxEnabled = value;
                    RaisePropertyChanged("MaxEnabled");
                }
            }
        }

        [XmlAttribute("NumberOfDecimals")]
        public int NumberOfDecimals
        {
            get { return _numberOfDecimals; }
            set
            {
                if (_numberOfDecimals != value)
                {
                    // Stored as given, with no upper or lower bound.
                    _numberOfDecimals = value;
                    RaisePropertyChanged("NumberOfDecimals");
                }
            }
        }

        /// <summary>
        /// The input definition named by InputDefinitionId, filled in when the report is loaded.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public InputDefinition InputDefinition { get; set; }

        /// <summary>
        /// The low yellow value is stored as given; the setter does not look at YellowHighValue.
        /// </summary>
        [XmlAttribute("YellowLowValue")]
        public double YellowLowValue
        {
            get { return _yellowLowValue; }
            set
            {
                if (_yellowLowValue != value)
                {
                    _yellowLowValue = value;
                    RaisePropertyChanged("YellowLowValue");
                }
            }
        }

        [XmlAttribute("YellowHighValue")]
        public double YellowHighValue
        {
            get { return _yellowHighValue; }
            set
            {
                if (_yellowHighValue != value)
                {
                    // The high yellow value is stored as given; the setter does not look at
                    // YellowLowValue.
                    _yellowHighValue = value;
                    RaisePropertyChanged("YellowHighValue");
                }
            }
        }

        [XmlAttribute("UseStatusImages")]
        public bool UseStatusImages
        {
            get { return _useStatusImages; }
            set
            {
                if (_useStatusImages != value)
                {
                    // The status and trend flags are independent of each other and of the
                    // graphics, which exist whether or not a flag is set.
                    _useStatusImages = value;
                    RaisePropertyChanged("UseStatusImages");
                }
            }
        }

        [XmlAttribute("UseTrendImages")]
        public bool UseTrendImages
        {
            get { return _useTrendImages; }
            set
            {
                if (_useTrendImages != value)
                {
                    _useTrendImages = value;
                    RaisePropertyChanged("UseTrendImages");
                }
            }
        }

        [XmlAttribute("LowDescription")]
        public string LowDescription
        {
            get { return _lowDescription; }
            set
            {
                if (_lowDescription != value)
                {
                    // The three descriptions are plain text, one for each of the low, medium and
                    // high levels, each with its own change notification.
                    _lowDescription = value;
                    RaisePropertyChanged("LowDescription");
                }
            }
        }

        [XmlAttribute("MediumDescription")]
        public string MediumDescription
        {
            get { return _mediumDescription; }
            set
            {
                if (_mediumDescription != value)
                {
                    _mediumDescription = value;
                    RaisePropertyChanged("MediumDescription");
                }
            }
        }

        [XmlAttribute("HighDescription")]
        public string HighDescription
        {
            get { return _highDescription; }
            set
            {
                if (_highDescription != value)
                {
                    _highDescription = value;
                    RaisePropertyChanged("HighDescription");
                }
            }
        }

        [XmlElement("LowBrush")]
        public PellalixSimpleGradientBrush LowBrush
        {
            // Not created on read; the brush stays null until assigned, unlike the graphics below.
            get { return _lowBrush; }
            set
            {
                if (_lowBrush != value)
                {
                    _lowBrush = value;
                    if (_lowBrush != null)
                    {
                        // Subscribing means that editing the brush's own properties raises
                        // LowBrush on this definition.
                        _lowBrush.PropertyChanged += _lowBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("LowBrush");
                }
            }
        }

        private void _lowBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every inner brush change is raised under the single name LowBrush.
            RaisePropertyChanged("LowBrush");
        }

        [XmlElement("MediumBrush")]
        public PellalixSimpleGradientBrush MediumBrush
        {
            get { return _mediumBrush; }
            set
            {
                if (_mediumBrush != value)
                {
                    _mediumBrush = value;
                    if (_mediumBrush != null)
                    {
                        // Only a non-null brush is subscribed, so assigning null just stores it
                        // and raises MediumBrush.
                        _mediumBrush.PropertyChanged += _mediumBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("MediumBrush");
                }
            }
        }

        private void _mediumBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MediumBrush");
        }

        [XmlElement("HighBrush")]
        public PellalixSimpleGradientBrush HighBrush
        {
            get { return _highBrush; }
            set
            {
                if (_highBrush != value)
                {
                    _highBrush = value;
                    if (_highBrush != null)
                    {
                        // As with the other brushes, inner edits are raised under HighBrush.
                        _highBrush.PropertyChanged += _highBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("HighBrush");
                }
            }
        }

        private void _highBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HighBrush");
        }

        [XmlElement("LowGraphic")]
        public ReportGraphic LowGraphic
        {
            get
            {
                // Created on first read, so a status graphic is always there even when
                // UseStatusImages is false.
                if (_lowGraphic == null)
                {
                    _lowGraphic = new ReportGraphic();
                    _lowGraphic.PropertyChanged += _lowGraphic_PropertyChanged;
                }
                return _lowGraphic;
            }
            set
            {
                if (_lowGraphic != value)
                {
                    _lowGraphic = value;
                    if (_lowGraphic != null)
                    {
                        // A non-null assigned graphic is subscribed; a null one is replaced with a
                        // fresh graphic on the next read.
                        _lowGraphic.PropertyChanged += _lowGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("LowGraphic");
                }
            }
        }

        private void _lowGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("LowGraphic");
        }

        [XmlElement("MediumGraphic")]
        public ReportGraphic MediumGraphic
        {
            get
            {
                if (_mediumGraphic == null)
                {
                    // Same lazy pattern as LowGraphic, with inner changes raised under
                    // MediumGraphic.
                    _mediumGraphic = new ReportGraphic();
                    _mediumGraphic.PropertyChanged += _mediumGraphic_PropertyChanged;
                }
                return _mediumGraphic;
            }
            set
            {
                if (_mediumGraphic != value)
                {
                    _mediumGraphic = value;
                    if (_mediumGraphic != null)
                    {
                        _mediumGraphic.PropertyChanged += _mediumGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("MediumGraphic");
                }
            }
        }

        private void _mediumGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MediumGraphic");
        }

        [XmlElement("HighGraphic")]
        public ReportGraphic HighGraphic
        {
            get
            {
                if (_highGraphic == null)
                {
                    // Same lazy pattern as LowGraphic, with inner changes raised under
                    // HighGraphic.
                    _highGraphic = new ReportGraphic();
                    _highGraphic.PropertyChanged += _highGraphic_PropertyChanged;
                }
                return _highGraphic;
            }
            set
            {
                if (_highGraphic != value)
                {
                    _highGraphic = value;
                    if (_highGraphic != null)
                    {
                        _highGraphic.PropertyChanged += _highGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("HighGraphic");
                }
            }
        }

        private void _highGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HighGraphic");
        }

        [XmlElement("TrendGraphic")]
        public ReportGraphic TrendGraphic
        {
            get
            {
                if (_trendGraphic == null)
                {
                    // The trend graphic is created on first read, whatever the value of
                    // UseTrendImages.
                    _trendGraphic = new ReportGraphic();
                    _trendGraphic.PropertyChanged += _trendGraphic_PropertyChanged;
                }
                return _trendGraphic;
            }
            set
            {
                if (_trendGraphic != value)
                {
                    _trendGraphic = value;
                    if (_trendGraphic != null)
                    {
                        _trendGraphic.PropertyChanged += _trendGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("TrendGraphic");
                }
            }
        }

        private void _trendGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("TrendGraphic");
        }

        [XmlElement("OverridableTableColumnDefinition")]
        public OverridableTableColumnDefinition OverridableTableColumnDefinition
        {
            // Not created on read; null here means no overridable part has been assigned.
            get { return _overridableTableColumnDefinition; }
            set
            {
                if (_overridableTableColumnDefinition != value)
                {
                    _overridableTableColumnDefinition = value;
                    if (_overridableTableColumnDefinition != null)
                    {
                        // Only a non-null object is subscribed; its inner changes surface as
                        // OverridableTableColumnDefinition.
                        _overridableTableColumnDefinition.PropertyChanged += _overridableTableColumnDefinition_PropertyChanged;
                    }
                    RaisePropertyChanged("OverridableTableColumnDefinition");
                }
            }
        }

        private void _overridableTableColumnDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("OverridableTableColumnDefinition");
        }

        [XmlArray("ClickActions")]
        public ObservableCollectionEx<ReportClickAction> ClickActions
        {
            get
            {
                if (_clickActions == null)
                {
                    // Created on first read, so callers can add actions without a null check.
                    _clickActions = new ObservableCollectionEx<ReportClickAction>();
                    _clickActions.CollectionChanged += _clickActions_CollectionChanged;
                    // Both events are hooked: CollectionChanged covers adds, removals and
                    // replacements, and PropertyChanged covers the collection's own property
                    // notifications. Each of them is raised here as ClickActions.
                    _clickActions.PropertyChanged += _clickActions_PropertyChanged;
                }
                return _clickActions;
            }
            set
            {
                if (_clickActions != value)
                {
                    _clickActions = value;
                    // The assigned collection is subscribed straight away; unlike the other
                    // setters there is no null branch, so a collection is expected here.
                    _clickActions.CollectionChanged += _clickActions_CollectionChanged;
                    _clickActions.PropertyChanged += _clickActions_PropertyChanged;
                    RaisePropertyChanged("ClickActions");
                }
            }
        }

        private void _clickActions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The collection's property notifications are collapsed into one ClickActions change.
            RaisePropertyChanged("ClickActions");
        }

        private void _clickActions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding, removing or reordering actions is reported as a ClickActions change, with no
            // detail about which items changed.
            RaisePropertyChanged("ClickActions");
        }

        /// <summary>
        /// Runtime tag set by the constructor; it is left out of all three serialized forms.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType { get; set; }

        /// <summary>
        /// Memberwise copy with its own match section and click actions. Sizes, border, brushes,
        /// graphics and the overridable part are shared with this definition; Copy gives a full
        /// copy.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field as it is, so at this point the copy still refers
            // to the original's nested objects.
            var ret = MemberwiseClone() as TableColumnDefinition;
            if (ret == null)
            {
                return ret;
            }

            // Reading MatchSection creates a section if none existed, so the clone always gets
            // one. Assigning through the setter subscribes the copy's own handler to the new
            // section.
            ret.MatchSection = MatchSection.Clone() as ResultSection;
            // A fresh collection replaces the shared reference, so adding or removing actions on
            // the copy leaves the original's list alone.
            ret.ClickActions = new ObservableCollectionEx<ReportClickAction>();
            // Reading ClickActions on the original creates an empty list if it had none, in which
            // case the copy gets an empty list too.
            foreach (var action in ClickActions)
            {
                // Each action is cloned on its own, so editing an action on the copy does not
                // change the original's action.
                ret.ClickActions.Add(action.Clone() as ReportClickAction);
            }
            return ret;
        }

        /// <summary>
        /// Deep copy through a serialization round trip. The input definition is not serialized,
        /// so the copy is given the same one.
        /// </summary>
        public object Copy()
        {
            // Serializing to a string and back gives the copy new nested objects built from their
            // persisted values. This costs a full write and parse, whereas Clone only copies
            // fields.
            var copy = StringFunctions.Deserialize<TableColumnDefinition>(StringFunctions.Serialize<TableColumnDefinition>(this, null), null);
            // The runtime input definition is passed over by reference, so the copy and the
            // original share the same InputDefinition object.
            copy.InputDefinition = InputDefinition;
            return copy;
        }

        /// <summary>
        /// Every setter and forwarding handler goes through here; it is protected so derived types
        /// can raise names of their own.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            // The event field is null when no one has subscribed, so it is checked before being
            // invoked.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The single change event for this definition, carrying both its own property names and
        /// the forwarded names of its nested objects.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
