/*
 * Holds the display settings for one badge as a data object that XmlSerializer reads and writes,
 * using attributes for Name and Tooltip and child elements for the rest. Every setter compares the
 * new value with the stored one and raises PropertyChanged only on a real change, so bound views
 * refresh without redundant events.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    public class PresenterBadge : INotifyPropertyChanged
    {
        /// <summary>
        /// Left at false by default, so a new badge is disabled until IsEnabled is set.
        /// </summary>
        private bool _isEnabled;
        private string _tooltip = string.Empty;
        private BadgeType _badgeType = BadgeType.BestPractice_TaskCounter;
        private BadgeSize _badgeSize = BadgeSize.Medium;
        /// <summary>
        /// Margin is kept as raw text and is not parsed or checked here.
        /// </summary>
        private string _margin = "";
        private BadgeHorizontalAlignment _horizontalAlignment = BadgeHorizontalAlignment.Left;
        private BadgeVerticalAlignment _verticalAlignment = BadgeVerticalAlignment.Top;

        public PresenterBadge()
        {            
        }        

        /// <summary>
        /// Name has no field of its own; it is the enum member name of BadgeType, so
        /// BestPractice_TaskCounter gives "BestPractice_TaskCounter".
        /// </summary>
        [XmlAttribute("Name")]
        public string Name 
        {
            get
            {
                return this.BadgeType.ToString();
            }
        }

        [XmlAttribute("Tooltip")]
        public string Tooltip
        {
            get
            {
                return this._tooltip;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // event.
                if (this._tooltip != value)
                {
                    this._tooltip = value;
                    this.RaisePropertyChanged("Tooltip");
                }
            }
        }

        [XmlElement("BadgeType")]
        public BadgeType BadgeType
        {
            get
            {
                return this._badgeType;
            }
            set
            {
                if (this._badgeType != value)
                {
                    this._badgeType = value;
                    this.RaisePropertyChanged("BadgeType");
                    // Name is derived from BadgeType, so listeners bound to Name get told it
                    // changed too; without this they would keep showing the old name.
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        [XmlElement("BadgeSize")]
        public BadgeSize BadgeSize
        {
            get
            {
                return this._badgeSize;
            }
            set
            {
                if (this._badgeSize != value)
                {
                    this._badgeSize = value;
                    this.RaisePropertyChanged("BadgeSize");
                }
            }
        }

        [XmlElement("Margin")]
        public string Margin
        {
            get
            {
                return this._margin;
            }
            set
            {
                if (this._margin != value)
                {
                    this._margin = value;
                    this.RaisePropertyChanged("Margin");
                }
            }
        }    

        [XmlElement("HorizontalAlignment")]
        public BadgeHorizontalAlignment HorizontalAlignment
        {
            get
            {
                return this._horizontalAlignment;
            }
            set
            {
                if (this._horizontalAlignment != value)
                {
                    this._horizontalAlignment = value;
                    this.RaisePropertyChanged("HorizontalAlignment");
                }
            }
        }

        [XmlElement("VerticalAlignment")]
        public BadgeVerticalAlignment VerticalAlignment
        {
            get
            {
                return this._verticalAlignment;
            }
            set
            {
                if (this._verticalAlignment != value)
                {
                    this._verticalAlignment = value;
                    this.RaisePropertyChanged("VerticalAlignment");
                }
            }
        }

        [XmlElement("IsEnabled")]
        public bool IsEnabled 
        {
            get
            {                
                return this._isEnabled;
            }
            set
            {
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }
                
        /// <summary>
        /// Protected so derived types can notify for properties they add, passing the property name
        /// exactly as bindings expect it.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                // The badge itself is the sender, so handlers can read the new value straight from
                // it.
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
