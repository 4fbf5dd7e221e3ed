namespace LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities
{
    using System.ComponentModel;
    /// <summary>
    /// A category of filters that a report takes its filter associations from.
    /// </summary>
    public class FilterCategory : INotifyPropertyChanged
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public FilterCategory()
        {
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
