using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Links a context filter to a report by ContextFilterID. XmlInclude lets the parameter keep
    /// its database or Application Insights type.
    /// </summary>
    [XmlInclude(typeof(DatabaseParameter))]
    [XmlInclude(typeof(AppInsightsParameter))]
    public class ContextFilterAssociation : INotifyPropertyChanged
    {
        private string _contextFilterID = String.Empty;
        private string _caption = String.Empty;
        private Parameter _parameterAssociation;
        private bool _hidden;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public ContextFilterAssociation()
        {
        }

        [XmlAttribute("ContextFilterID")]
        public string ContextFilterID
        {
            get { return _contextFilterID; }
            set { if (_contextFilterID != value) { _contextFilterID = value; RaisePropertyChanged("ContextFilterID"); } }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; RaisePropertyChanged("Caption"); } }
        }

        /// <summary>
        /// The query parameter the context filter feeds; SQL and Application Insights reports
        /// need one.
        /// </summary>
        [XmlElement("ParameterAssociation")]
        public Parameter ParameterAssociation
        {
            get { return _parameterAssociation; }
            set { if (_parameterAssociation != value) { _parameterAssociation = value; RaisePropertyChanged("ParameterAssociation"); } }
        }

        /// <summary>
        /// Copied from the context filter when the report is loaded, so it is not saved.
        /// </summary>
        [XmlIgnore]
        public bool Hidden
        {
            get { return _hidden; }
            set { if (_hidden != value) { _hidden = value; RaisePropertyChanged("Hidden"); } }
        }

        /// <summary>
        /// Shallow copy: the parameter is shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone() as ContextFilterAssociation;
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
