using Pellalix.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Date picker settings of a report: the date formats a user may pick and the one shown
    /// first.
    /// </summary>
    public class DatePickerProperties : INotifyPropertyChanged
    {
        private DateFormat _initialFormat = DateFormat.NotApplicable;
        private List<DateFormat> _validDateFormats = new List<DateFormat>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public DatePickerProperties()
        {
        }

        [XmlAttribute("InitialFormat")]
        public DateFormat InitialFormat
        {
            get { return _initialFormat; }
            set { if (_initialFormat != value) { _initialFormat = value; RaisePropertyChanged("InitialFormat"); } }
        }

        /// <summary>
        /// Adding or removing items raises nothing; only assigning another list does.
        /// </summary>
        [XmlArray("ValidDateFormats")]
        public List<DateFormat> ValidDateFormats
        {
            get { return _validDateFormats; }
            set { if (_validDateFormats != value) { _validDateFormats = value; RaisePropertyChanged("ValidDateFormats"); } }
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
