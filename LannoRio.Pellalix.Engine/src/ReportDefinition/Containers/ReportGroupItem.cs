namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// An item of a report group with its position in the group; positions move in steps of 15
    /// and -1 means fixed.
    /// </summary>
    public class ReportGroupItem : INotifyPropertyChanged
    {
        private int _groupPosition;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public ReportGroupItem()
        {
        }

        [XmlAttribute("GroupPosition")]
        public int GroupPosition
        {
            get { return _groupPosition; }
            set { if (_groupPosition != value) { _groupPosition = value; RaisePropertyChanged("GroupPosition"); } }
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
