/*
 * Stores the two colour strings of a layout cell and raises PropertyChanged with the property's
 * name only when a setter stores a different string, so assigning the current value again is
 * silent; LayoutBorderComparer compares borders by exactly these two strings.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Common
{
    /// <summary>
    /// Background and border colour of a layout cell, kept as colour text (a colour value or a
    /// system colour name).
    /// </summary>
    public class LayoutBorder : INotifyPropertyChanged
    {
        /// <summary>
        /// Both colours start empty, not null, and stay empty when the XML has no such attribute,
        /// since the serializer sets only the attributes it reads.
        /// </summary>
        private string _backgroundColor = string.Empty;
        private string _borderColor = string.Empty;

        public LayoutBorder()
        {
        }

        [XmlAttribute("BackgroundColor")]
        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                // This is an ordinal string comparison, so a change of letter case alone counts as
                // a change and notifies.
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        [XmlAttribute("BorderColor")]
        public string BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    RaisePropertyChanged("BorderColor");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
