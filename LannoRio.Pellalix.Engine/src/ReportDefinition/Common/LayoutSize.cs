using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Common
{
    /// <summary>
    /// A width or height in the report layout: a size and how it is measured (star, pixel, auto
    /// ...). A new size is one star.
    /// </summary>
    public class LayoutSize : INotifyPropertyChanged
    {
        private ReportGridLengthType _type = ReportGridLengthType.Star;
        private double _size = 1;

        public LayoutSize()
        {
        }

        [XmlAttribute("Type")]
        public ReportGridLengthType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        [XmlAttribute("Size")]
        public double Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    RaisePropertyChanged("Size");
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
