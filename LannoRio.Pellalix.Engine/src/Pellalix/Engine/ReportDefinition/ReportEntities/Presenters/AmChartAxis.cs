/*
 * Describes one chart axis for a report presenter: its type, caption and label settings, display
 * switches, how many last members to show, and its value range. The public properties are mapped
 * to XML by XmlSerializer attributes so the axis can be saved and loaded with a report definition.
 * Each setter raises PropertyChanged only on a real change, so an editor bound to the object stays
 * in step. Clone gives a separate copy for editing that starts without the source's listeners.
 */
using System.ComponentModel;

namespace Pellalix.Engine.ReportDefinition.ReportEntities.Presenters {
    public class AmChartAxis:INotifyPropertyChanged {

        /// <summary>
        /// Fields without an initializer start at the type default, so these switches begin false,
        /// the enums at their zero value and the range limits null; initialized fields further down
        /// carry other starting values.
        /// </summary>
        private AxisType axisType;
        private FontSizeType captionFontSize;
        private FontSizeType labelFontSize;
        private bool showGuidelines;
        private bool showAxisTooltips;
        private bool autoZoom;
        private bool forceAxisToStartAtZero;
        private double? minValue;
        private double? maxValue;

        /// <summary>
        /// Serialized as an attribute named after the property; renaming an attribute would make
        /// values in saved XML be ignored on load, leaving the defaults in place.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("AxisType")]
        public AxisType AxisType {
            get { return axisType; }
            set {
                if (axisType != value) {
                    axisType = value;
                    this.RaisePropertyChanged("AxisType");
                }
            }
        }

        /// <summary>
        /// XmlSerializer builds the object with the parameterless constructor before reading
        /// attributes, so this initializer is the value used when a saved axis has no Visible
        /// attribute.
        /// </summary>
        private bool visible = true;

        [System.Xml.Serialization.XmlAttribute("Visible")]
        public bool Visible {
            get { return visible; }
            set {
                if (visible != value) {
                    visible = value;
                    RaisePropertyChanged("Visible");
                }
            }
        }

        private bool showCaption= true;
        [System.Xml.Serialization.XmlAttribute("ShowCaption")]
        public bool ShowCaption {
            get { return showCaption; }
            set {
                if (showCaption != value) {
                    showCaption = value;
                    RaisePropertyChanged("ShowCaption");
                }
            }
        }

        /// <summary>
        /// Starts as empty text rather than null, so readers of Caption get a string before one is
        /// set; a null can still be assigned later.
        /// </summary>
        private string caption = string.Empty;
        [System.Xml.Serialization.XmlAttribute("Caption")]
        public string Caption {
            get { return caption; }
            set {
                if (caption != value) {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("CaptionFontSize")]
        public FontSizeType CaptionFontSize {
            get { return captionFontSize; }
            set {
                if (captionFontSize != value) {
                    captionFontSize = value;
                    RaisePropertyChanged("CaptionFontSize");
                }
            }
        }

        private bool showLabel = true;

        [System.Xml.Serialization.XmlAttribute("ShowLabel")]
        public bool ShowLabel {
            get { return showLabel; }
            set {
                if (showLabel != value) {
                    showLabel = value;
                    RaisePropertyChanged("ShowLabel");
                }
            }
        }

        /// <summary>
        /// Starts empty; this class does not interpret or check the format text.
        /// </summary>
        private string labelFormat = string.Empty;
        [System.Xml.Serialization.XmlAttribute("LabelFormat")]
        public string LabelFormat {
            get { return labelFormat; }
            set {
                if (labelFormat != value) {
                    labelFormat = value;
                    RaisePropertyChanged("LabelFormat");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("LabelFontSize")]
        public FontSizeType LabelFontSize {
            get { return labelFontSize; }
            set {
                if (labelFontSize != value) {
                    labelFontSize = value;
                    RaisePropertyChanged("LabelFontSize");
                }
            }
        }

        
        [System.Xml.Serialization.XmlAttribute("ShowGuidelines")]
        public bool ShowGuidelines {
            get { return showGuidelines; }
            set {
                if (showGuidelines != value) {
                    showGuidelines = value;
                    RaisePropertyChanged("ShowGuidelines");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("ShowAxisTooltips")]
        public bool ShowAxisTooltips {
            get { return showAxisTooltips; }
            set {
                if (showAxisTooltips != value) {
                    showAxisTooltips = value;
                    RaisePropertyChanged("ShowAxisTooltips");
                }
            }
        }


        /// <summary>
        /// Unlike ShowGuidelines, which starts false, grid lines start shown.
        /// </summary>
        private bool showGridLines = true;
        [System.Xml.Serialization.XmlAttribute("ShowGridLines")]
        public bool ShowGridLines {
            get { return showGridLines; }
            set {
                if (showGridLines != value) {
                    showGridLines = value;
                    RaisePropertyChanged("ShowGridLines");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("AutoZoom")]
        public bool AutoZoom {
            get { return autoZoom; }
            set {
                if (autoZoom != value) {
                    autoZoom = value;
                    RaisePropertyChanged("AutoZoom");
                }
            }
        }

        /// <summary>
        /// Defaults to 20 when not set or absent from the XML; the setter accepts any int,
        /// including zero or negatives.
        /// </summary>
        private int showLastMembers = 20;
        [System.Xml.Serialization.XmlAttribute("ShowLastMembers")]
        public int ShowLastMembers {
            get { return showLastMembers; }
            set {
                if (showLastMembers != value) {
                    showLastMembers = value;
                    RaisePropertyChanged("ShowLastMembers");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("ForceAxisToStartAtZero")]
        public bool ForceAxisToStartAtZero {
            get { return forceAxisToStartAtZero; }
            set {
                if (forceAxisToStartAtZero != value) {
                    forceAxisToStartAtZero = value;
                    RaisePropertyChanged("ForceAxisToStartAtZero");
                }
            }
        }

        /// <summary>
        /// Nothing in this class links MinValueAuto to MinValue; both are stored and serialized
        /// separately, and setting one leaves the other unchanged.
        /// </summary>
        private bool minValueAuto = true;
        [System.Xml.Serialization.XmlAttribute("MinValueAuto")]
        public bool MinValueAuto {
            get { return minValueAuto; }
            set {
                if (minValueAuto != value) {
                    minValueAuto = value;
                    RaisePropertyChanged("MinValueAuto");
                }
            }
        }

        /// <summary>
        /// Mapped as an element rather than an attribute because XmlSerializer cannot write a
        /// nullable double as an attribute.
        /// </summary>
        [System.Xml.Serialization.XmlElement("MinValue")]
        public double? MinValue {
            get { return minValue; }
            set {
                // Nullable comparison: null against 2.5 differs and two nulls are equal, so
                // clearing an already-null value raises nothing.
                if (minValue != value) {
                    minValue = value;
                    RaisePropertyChanged("MinValue");
                }
            }
        }

        private bool maxValueAuto = true;
        [System.Xml.Serialization.XmlAttribute("MaxValueAuto")]
        public bool MaxValueAuto {
            get { return maxValueAuto; }
            set {
                if (maxValueAuto != value) {
                    maxValueAuto = value;
                    RaisePropertyChanged("MaxValueAuto");
                }
            }
        }

        /// <summary>
        /// Same element mapping as MinValue, for the same nullable reason.
        /// </summary>
        [System.Xml.Serialization.XmlElement("MaxValue")]
        public double? MaxValue {
            get { return maxValue; }
            set {
                if (maxValue != value) {
                    maxValue = value;
                    RaisePropertyChanged("MaxValue");
                }
            }
        }


        /// <summary>
        /// Shared by every setter; when no handler is attached the event field is null and nothing
        /// is raised.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is a shallow copy. Value-type and string fields are copied; the copied
        /// PropertyChanged subscribers are cleared, so the clone does not notify the source's.
        /// </summary>
        public object Clone() {
            // The cast succeeds because MemberwiseClone keeps the runtime type, and an instance of
            // a derived class still casts to this base.
            AmChartAxis c = this.MemberwiseClone() as AmChartAxis;
            c.PropertyChanged = null;
            return c;

        }
    }


}
