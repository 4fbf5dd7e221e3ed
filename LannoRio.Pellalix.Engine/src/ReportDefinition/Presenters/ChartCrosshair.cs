/*
 * Holds three colour strings for a crosshair and its tooltip. Each starts empty and reports its
 * own name through PropertyChanged when it changes. Clone gives a copy that starts with no
 * listeners.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Colours of an axis crosshair and of its tooltip, as colour text.
    /// </summary>
    public class ChartCrosshair : INotifyPropertyChanged
    {
        private string _color = string.Empty;
        private string _tooltipBackgroundColor = string.Empty;
        private string _tooltipFontColor = string.Empty;

        public ChartCrosshair()
        {
        }

        [XmlAttribute("Color")]
        public string Color
        {
            get { return _color; }
            set
            {
                // Assigning the value already held raises nothing, so listeners hear only real
                // changes; null and empty count as different values here.
                if (_color != value)
                {
                    _color = value;
                    RaisePropertyChanged("Color");
                }
            }
        }

        [XmlAttribute("TooltipBackgroundColor")]
        public string TooltipBackgroundColor
        {
            get { return _tooltipBackgroundColor; }
            set
            {
                if (_tooltipBackgroundColor != value)
                {
                    _tooltipBackgroundColor = value;
                    RaisePropertyChanged("TooltipBackgroundColor");
                }
            }
        }

        [XmlAttribute("TooltipFontColor")]
        public string TooltipFontColor
        {
            get { return _tooltipFontColor; }
            set
            {
                if (_tooltipFontColor != value)
                {
                    _tooltipFontColor = value;
                    RaisePropertyChanged("TooltipFontColor");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public object Clone()
        {
            ChartCrosshair c = this.MemberwiseClone() as ChartCrosshair;
            // MemberwiseClone copies the event's delegate too, so without this the source's
            // listeners would be told of the copy's changes. The string fields need no deeper
            // copy, as strings cannot be altered in place.
            c.PropertyChanged = null;
            return c;
        }
    }
}
