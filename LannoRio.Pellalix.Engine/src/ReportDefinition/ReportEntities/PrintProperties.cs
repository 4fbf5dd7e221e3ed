/*
 * Holds a report's print settings and raises a change notification for each property that changes.
 * Paper width, paper height and the scale percentage in PrintSpace are kept in step. Setting a
 * width or height runs CalculateScaleFromSizes, which works out the scale and the other side.
 * Setting the scale or the orientation runs CalculateSizesFromScale, which rebuilds both sides
 * from the default page size. A width and height of zero together stand for the default page at
 * 100%, so PrintSpace itself is not written to XML.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Implements INotifyPropertyChanged directly, so every setter notifies through the local
    /// RaisePropertyChanged.
    /// </summary>
    public class PrintProperties : INotifyPropertyChanged
    {
        public PrintProperties()
        {
        }

        /// <summary>
        /// Page size at 100% scale in portrait; landscape swaps these two values.
        /// </summary>
        private const double defaultPaperWidth = 595;
        private const double defaultPaperHeight = 842;
        private bool _isPrintable;
        [XmlAttribute("IsPrintable")]
        public bool IsPrintable
        {
            get { return _isPrintable; }
            set { if (_isPrintable != value) { _isPrintable = value; RaisePropertyChanged("IsPrintable"); } }
        }
        private PageOrientation _pageOrientation = PageOrientation.Portrait;
        [XmlAttribute("PageOrientation")]
        public PageOrientation PageOrientation
        {
            get { return _pageOrientation; }
            set { if (_pageOrientation != value) { _pageOrientation = value; CalculateSizesFromScale(); RaisePropertyChanged("PageOrientation"); } }
        }
        /// <summary>
        /// Zero means no size has been set, and both calculations treat it as the default page.
        /// </summary>
        private double _printPaperWidth = 0;
        [XmlAttribute("PrintPaperWidth")]
        public double PrintPaperWidth
        {
            get { return _printPaperWidth; }
            // The scale is recalculated even when the value is unchanged, so assigning a width
            // again still brings height and PrintSpace into line with it.
            set { if (_printPaperWidth != value) { _printPaperWidth = value; RaisePropertyChanged("PrintPaperWidth"); } CalculateScaleFromSizes(false); }
        }
        private double _printPaperHeight = 0;
        [XmlAttribute("PrintPaperHeight")]
        public double PrintPaperHeight
        {
            get { return _printPaperHeight; }
            // Same as the width setter, but the height drives the calculation and the width is
            // derived from it.
            set { if (_printPaperHeight != value) { _printPaperHeight = value; RaisePropertyChanged("PrintPaperHeight"); } CalculateScaleFromSizes(true); }
        }
        private double _printSpace = 100;
        [XmlIgnore]
        public double PrintSpace
        {
            get { return _printSpace; }
            // Sizes are recalculated before PrintSpace is announced, so listeners see the new
            // paper sizes by the time they read the new scale.
            set { if (_printSpace != value) { _printSpace = value; CalculateSizesFromScale(); RaisePropertyChanged("PrintSpace"); } }
        }

        private string _printMargin = string.Empty;
        [XmlAttribute("PrintMargin")]
        public string PrintMargin
        {
            get { return _printMargin; }
            set { if (_printMargin != value) { _printMargin = value; RaisePropertyChanged("PrintMargin");  } }
        }

        
        private double _printHeaderHeight = 40;
        [XmlAttribute("PrintHeaderHeight")]
        public double PrintHeaderHeight
        {
            get { return _printHeaderHeight; }
            set { if (_printHeaderHeight != value) {  _printHeaderHeight = value; RaisePropertyChanged("PrintHeaderHeight");  } }
        }
        private double _printFooterHeight = 30;
        [XmlAttribute("PrintFooterHeight")]
        public double PrintFooterHeight
        {
            get { return _printFooterHeight; }
            set { if (_printFooterHeight != value) {  _printFooterHeight = value; RaisePropertyChanged("PrintFooterHeight"); } }
        }
        private bool _printHeaderSeperatorLine = true;
        [XmlAttribute("PrintHeaderSeperatorLine")]
        public bool PrintHeaderSeperatorLine
        {
            get { return _printHeaderSeperatorLine; }
            set { if (_printHeaderSeperatorLine != value) {  _printHeaderSeperatorLine = value; RaisePropertyChanged("PrintHeaderSeperatorLine"); } }
        }
        private bool _printFooterSeperatorLine = true;
        [XmlAttribute("PrintFooterSeperatorLine")]
        public bool PrintFooterSeperatorLine
        {
            get { return _printFooterSeperatorLine; }
            set { if (_printFooterSeperatorLine != value) {  _printFooterSeperatorLine = value; RaisePropertyChanged("PrintFooterSeperatorLine"); } }
        }
        private bool _printPageNumbers = true;
        [XmlAttribute("PrintPageNumbers")]
        public bool PrintPageNumbers
        {
            get { return _printPageNumbers; }
            set { if (_printPageNumbers != value) {  _printPageNumbers = value; RaisePropertyChanged("PrintPageNumbers"); } }
        }
        private bool _printDate = true;
        [XmlAttribute("PrintDate")]
        public bool PrintDate
        {
            get { return _printDate; }
            set { if (_printDate != value) { _printDate = value; RaisePropertyChanged("PrintDate"); } }
        }
        private bool _printFilters = true;
        [XmlAttribute("PrintFilters")]
        public bool PrintFilters
        {
            get { return _printFilters; }
            set { if (_printFilters != value) { _printFilters = value; RaisePropertyChanged("PrintFilters"); } }
        }
        /// <summary>
        /// Unlike the other date and page-number flags, this one starts as false.
        /// </summary>
        private bool _printDateInHeader = false;

        [XmlAttribute("PrintDateInHeader")]
        public bool PrintDateInHeader
        {
            get { return _printDateInHeader; }
            set { if (_printDateInHeader != value) { _printDateInHeader = value; RaisePropertyChanged("PrintDateInHeader"); } }
        }

        private ReportGraphic _printLogo;
        [XmlElement("PrintLogo")]
        public ReportGraphic PrintLogo
        {
            get { return _printLogo; }
            set 
            {
                // The old logo is unsubscribed before the swap, so changes on a discarded logo no
                // longer raise events here.
                if (_printLogo != value)
                {
                    if (_printLogo != null)
                    {
                        _printLogo.PropertyChanged -= _printLogo_PropertyChanged;
                    }
                    _printLogo = value;
                    if (_printLogo != null)
                    {
                        _printLogo.PropertyChanged += _printLogo_PropertyChanged;
                    }
                    RaisePropertyChanged("PrintLogo");
                    // UsePrintLogo has no backing field, so its change is raised here whenever the
                    // logo reference changes.
                    RaisePropertyChanged("UsePrintLogo");
                }
            }
        }

        /// <summary>
        /// Any property change inside the logo is reported as a change of PrintLogo, so bindings on
        /// this object refresh.
        /// </summary>
        void _printLogo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PrintLogo"));
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool UsePrintLogo
        {
            // True exactly when a logo is set; the empty setter lets two-way bindings assign to it
            // without effect.
            get { if (PrintLogo != null) { return true; } else { return false; } }
            set { }
        }

        /// <summary>
        /// Works out PrintSpace as the new side's length over the matching default, then scales the
        /// other default side to match, with sides swapped in landscape. Example, portrait with
        /// height set to 1263: (1 + 421/842) * 100 = 150, and the width becomes Math.Round(892.5),
        /// which is 892 under the default round-half-to-even.
        /// </summary>
        private void CalculateScaleFromSizes(bool fromHeight)
        {
            // No sizes set means the default page, so the scale resets to 100 without raising an
            // event.
            if (PrintPaperWidth == 0 && PrintPaperHeight == 0)
            {
                _printSpace = 100;
                return;
            }

            //Skip Re-Calc if current value matches the default (100% Scale), Avoid Edge Cases
            if (((PrintPaperWidth == defaultPaperWidth && PrintPaperHeight == defaultPaperHeight) && PageOrientation == PageOrientation.Portrait) ||
                ((PrintPaperWidth == defaultPaperHeight && PrintPaperHeight == defaultPaperWidth)) && PageOrientation == PageOrientation.Landscape)
            {
                // An exact default page for the current orientation is taken as 100% without
                // recalculating the other side.
                _printSpace = 100;
                return;
            }

            double value = 100;
            if (PageOrientation == PageOrientation.Portrait)
            {
                //Do Calc. of Space From Height Change First
                if (fromHeight)
                {
                    value = ((1 + (_printPaperHeight - defaultPaperHeight) / defaultPaperHeight) * 100);
                    // Fields are written directly, not through the setters, so this does not call
                    // back into CalculateScaleFromSizes.
                    _printPaperWidth = System.Math.Round(defaultPaperWidth * (value / 100));
                    RaisePropertyChanged("PrintPaperWidth");
                }
                else
                {
                    value = ((1 + (_printPaperWidth - defaultPaperWidth) / defaultPaperWidth) * 100);
                    _printPaperHeight = System.Math.Round(defaultPaperHeight * (value / 100));
                    RaisePropertyChanged("PrintPaperHeight");
                }
            }
            else
            {
                // In Landscape the default width and height are swapped.
                if (fromHeight)
                {
                    // In landscape the height is measured against the default width and the width
                    // against the default height.
                    value = ((1 + (_printPaperHeight - defaultPaperWidth) / defaultPaperWidth) * 100);
                    _printPaperWidth = System.Math.Round(defaultPaperHeight * (value / 100));
                    RaisePropertyChanged("PrintPaperWidth");
                }
                else
                {
                    value = ((1 + (_printPaperWidth - defaultPaperHeight) / defaultPaperHeight) * 100);
                    _printPaperHeight = System.Math.Round(defaultPaperWidth * (value / 100));
                    RaisePropertyChanged("PrintPaperHeight");
                }
            }
            // The scale is rounded to a whole percentage.
            _printSpace = System.Math.Round(value);
            RaisePropertyChanged("PrintSpace");
        }
        /// <summary>
        /// Rebuilds both sides as the orientation's default sides multiplied by PrintSpace / 100.
        /// Example: landscape at 50% gives a height of Math.Round(297.5) = 298 and a width of 421.
        /// </summary>
        private void CalculateSizesFromScale()
        {
            //Adjust For Default Width/Height In the CTOR, Setup a default first
            if (PrintSpace == 100 && (_printPaperWidth == 0 && _printPaperWidth == 0))
            {
                // Keeps the zero-size default state when the scale is 100, so nothing is written
                // in place of the zeros.
                return;
            }

            //Zero Value, In Case Serialized Out, this saves having to serialize (reducing XML clutter)
            if (PrintPaperWidth == 0)
            {
                if (PageOrientation == PageOrientation.Portrait)
                {
                    _printPaperWidth = defaultPaperWidth;
                }
                else
                {
                    _printPaperWidth = defaultPaperHeight;
                }
            }
            //Zero Value, In Case Serialized Out, this saves having to serialize (reducing XML clutter)
            if (PrintPaperHeight == 0)
            {
                if (PageOrientation == PageOrientation.Portrait)
                {
                    _printPaperHeight = defaultPaperHeight;
                }
                else
                {
                    _printPaperHeight = defaultPaperWidth;
                }
            }

            // This multiplier overwrites both sides, whatever the zero checks above stored.
            double multiplier = (PrintSpace / 100);
            if (PageOrientation == PageOrientation.Portrait)
            {
                _printPaperHeight = System.Math.Round(defaultPaperHeight * multiplier);
                _printPaperWidth = System.Math.Round(defaultPaperWidth * multiplier);
            }
            else
            {
                _printPaperHeight = System.Math.Round(defaultPaperWidth * multiplier);
                _printPaperWidth = System.Math.Round(defaultPaperHeight * multiplier);
            }
            // Both sides are announced even when their values did not change.
            RaisePropertyChanged("PrintPaperHeight");
            RaisePropertyChanged("PrintPaperWidth");
        }


        protected void RaisePropertyChanged(string propertyName)
        {
            // Checked first because the event is null when nobody has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region ICloneable Members

        /// <summary>
        /// A shallow copy: the clone shares the same PrintLogo object and copies the
        /// PropertyChanged subscribers. Changes inside that logo are still reported only by the
        /// original, because its handler is bound to the original instance.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone() as PrintProperties;
        }

        #endregion
    }
}
