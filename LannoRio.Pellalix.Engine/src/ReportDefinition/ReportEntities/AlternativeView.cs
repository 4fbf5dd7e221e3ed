using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Another report a user can switch to in place of this one. Only ReportID is saved; the
    /// loader attaches the report.
    /// </summary>
    public class AlternativeView : INotifyPropertyChanged
    {
        private string _reportID = String.Empty;
        private string _caption = String.Empty;
        private Report _report;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public AlternativeView()
        {
        }

        [XmlAttribute("ReportID")]
        public string ReportID
        {
            get { return _reportID; }
            set { if (_reportID != value) { _reportID = value; RaisePropertyChanged("ReportID"); } }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; RaisePropertyChanged("Caption"); } }
        }

        [XmlIgnore]
        public Report Report
        {
            get { return _report; }
            set { if (_report != value) { _report = value; RaisePropertyChanged("Report"); } }
        }

        /// <summary>
        /// Shallow copy: the attached report is shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone() as AlternativeView;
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
