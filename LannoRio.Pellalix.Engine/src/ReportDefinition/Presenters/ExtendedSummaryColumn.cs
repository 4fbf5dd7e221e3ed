/*
 * Pairs one query column name with an Included flag and raises PropertyChanged when either value
 * actually changes, so a designer list can bind to each entry.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A query column offered as an extra summary (tooltip) column, and whether it is included.
    /// </summary>
    public class ExtendedSummaryColumn : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string rather than null; the setter compares by string value, so
        /// setting equal text raises nothing.
        /// </summary>
        private string _column = string.Empty;
        private bool _included;

        public ExtendedSummaryColumn()
        {
        }

        /// <summary>
        /// The unique name of the query column.
        /// </summary>
        [XmlAttribute("Column")]
        public string Column
        {
            get { return _column; }
            set
            {
                if (_column != value)
                {
                    _column = value;
                    RaisePropertyChanged("Column");
                }
            }
        }

        [XmlAttribute("Included")]
        public bool Included
        {
            get { return _included; }
            set
            {
                if (_included != value)
                {
                    _included = value;
                    RaisePropertyChanged("Included");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
