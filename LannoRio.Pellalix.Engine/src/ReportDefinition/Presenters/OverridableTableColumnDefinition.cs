/*
 * Holds optional per-column overrides that notify listeners when they change. The strings,
 * nullable flags, nullable size and the two sizes start as null and the two enums start at Unset,
 * so a fresh instance overrides nothing. Every setter compares with the stored value and, only on
 * a difference, stores it and raises PropertyChanged with the property's name. The two LayoutSize
 * values are nested objects whose own change events are forwarded under the parent property's
 * name, so a listener on this object also hears edits made inside them.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Values that override those of a table column definition. A null value, or Unset for the
    /// enums, means the column's own value applies.
    /// </summary>
    public class OverridableTableColumnDefinition : INotifyPropertyChanged
    {
        /// <summary>
        /// No initializer, so the value starts as null, the state meaning no override; an empty
        /// string would be a set value.
        /// </summary>
        private string _horizontalAlignment;
        private string _headerHorizontalAlignment;
        /// <summary>
        /// Both enums start at Unset, the enum state meaning no override; the other overrides use
        /// null instead.
        /// </summary>
        private ColumnDisplayType _displayType = ColumnDisplayType.Unset;
        private ColumnSeperator _columnSeperator = ColumnSeperator.Unset;
        /// <summary>
        /// Nullable value types give each numeric and flag override a third state: null leaves the
        /// column's value, while false or 0 is an explicit override.
        /// </summary>
        private int? _columnSeperatorSize;
        private string _columnSeperatorColor;
        private bool? _ignoreExcelFormatting;
        private bool? _excludeFromExcelExport;
        private bool? _wrapText;
        private bool? _visibleOnWeb;
        private bool? _visibleOnTablet;
        private bool? _visibleOnMobile;
        private LayoutSize _sizeDefinition;
        private LayoutSize _sizeDefinitionApp;

        public OverridableTableColumnDefinition()
        {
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

        /// <summary>
        /// Setting DisplayType back to Unset counts as a change and notifies, returning the column
        /// to its own display type.
        /// </summary>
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

        [XmlAttribute("ColumnSeperator")]
        public ColumnSeperator ColumnSeperator
        {
            get { return _columnSeperator; }
            set
            {
                if (_columnSeperator != value)
                {
                    _columnSeperator = value;
                    RaisePropertyChanged("ColumnSeperator");
                }
            }
        }

        /// <summary>
        /// Nullable values are written as XML elements, since XmlSerializer cannot map a
        /// Nullable&lt;T&gt; to an attribute; switching this to XmlAttribute would make the
        /// serializer fail to build.
        /// </summary>
        [XmlElement("ColumnSeperatorSize")]
        public int? ColumnSeperatorSize
        {
            get { return _columnSeperatorSize; }
            set
            {
                // Lifted comparison on int?: null to 0 or 0 to null is a change and notifies, null
                // to null is not.
                if (_columnSeperatorSize != value)
                {
                    _columnSeperatorSize = value;
                    RaisePropertyChanged("ColumnSeperatorSize");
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

        [XmlElement("IgnoreExcelFormatting")]
        public bool? IgnoreExcelFormatting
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

        [XmlElement("ExcludeFromExcelExport")]
        public bool? ExcludeFromExcelExport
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

        [XmlElement("WrapText")]
        public bool? WrapText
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

        [XmlElement("VisibleOnWeb")]
        public bool? VisibleOnWeb
        {
            get { return _visibleOnWeb; }
            set
            {
                // The three visibility flags are independent: null on one device leaves the
                // column's own visibility there while the others may override.
                if (_visibleOnWeb != value)
                {
                    _visibleOnWeb = value;
                    RaisePropertyChanged("VisibleOnWeb");
                }
            }
        }

        [XmlElement("VisibleOnTablet")]
        public bool? VisibleOnTablet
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

        [XmlElement("VisibleOnMobile")]
        public bool? VisibleOnMobile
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

        [XmlElement("SizeDefinition")]
        public LayoutSize SizeDefinition
        {
            get { return _sizeDefinition; }
            set
            {
                if (_sizeDefinition != value)
                {
                    _sizeDefinition = value;
                    // A null size is stored without subscribing, so clearing the override still
                    // notifies but leaves nothing to forward from.
                    if (_sizeDefinition != null)
                    {
                        // Subscribing here lets edits inside the size object reach listeners of
                        // this definition as a SizeDefinition change.
                        _sizeDefinition.PropertyChanged += _sizeDefinition_PropertyChanged;
                    }
                    RaisePropertyChanged("SizeDefinition");
                }
            }
        }

        /// <summary>
        /// Discards the nested property name and reports the whole SizeDefinition as changed, so
        /// listeners re-read the full size rather than one field of it.
        /// </summary>
        private void _sizeDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("SizeDefinition");
        }

        [XmlElement("SizeDefinitionApp")]
        public LayoutSize SizeDefinitionApp
        {
            get { return _sizeDefinitionApp; }
            set
            {
                if (_sizeDefinitionApp != value)
                {
                    _sizeDefinitionApp = value;
                    if (_sizeDefinitionApp != null)
                    {
                        // Same forwarding as for SizeDefinition, reported under SizeDefinitionApp
                        // so listeners can tell the two sizes apart.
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

        /// <summary>
        /// With no handler attached this does nothing, so setters run without listeners, e.g. while
        /// XmlSerializer fills a new instance.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
