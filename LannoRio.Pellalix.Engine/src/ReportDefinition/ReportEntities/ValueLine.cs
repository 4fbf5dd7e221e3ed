/*
 * A small bindable pair of strings; both start empty, and each setter raises PropertyChanged under
 * its own name only when the text actually changes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// One line of values of a column or row of a multi-report link: a name and a label.
    /// </summary>
    public class ValueLine : INotifyPropertyChanged
    {
        private string _name = string.Empty;
        private string _label = string.Empty;

        public ValueLine()
        {
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            // String != compares contents, so assigning equal text raises nothing, while assigning
            // null over the empty start value does raise Name.
            set { if (_name != value) { _name = value; RaisePropertyChanged("Name"); } }
        }

        [XmlAttribute("Label")]
        public string Label
        {
            get { return _label; }
            set { if (_label != value) { _label = value; RaisePropertyChanged("Label"); } }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
