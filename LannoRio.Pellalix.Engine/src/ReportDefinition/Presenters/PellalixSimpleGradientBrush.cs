using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A two-colour brush: start and end colour as colour text. An entry of a custom palette, or
    /// the fill of a status, trend or border presenter.
    /// </summary>
    public class PellalixSimpleGradientBrush : INotifyPropertyChanged
    {
        private string _startColor = string.Empty;
        private string _endColor = string.Empty;

        public PellalixSimpleGradientBrush()
        {
        }

        [XmlAttribute("StartColor")]
        public string StartColor
        {
            get { return _startColor; }
            set
            {
                if (_startColor != value)
                {
                    _startColor = value;
                    RaisePropertyChanged("StartColor");
                }
            }
        }

        [XmlAttribute("EndColor")]
        public string EndColor
        {
            get { return _endColor; }
            set
            {
                if (_endColor != value)
                {
                    _endColor = value;
                    RaisePropertyChanged("EndColor");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both colours are strings, so a memberwise copy is a full copy.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as PellalixSimpleGradientBrush;
        }
    }
}
