/*
 * Marks that a report accepts free-text filters. It carries no data, so Clone yields a new
 * instance whose only copied field is the PropertyChanged handler list; no member here calls
 * RaisePropertyChanged.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// A free-text filter that a report accepts.
    /// </summary>
    public class FreeTextFilterAssociation : INotifyPropertyChanged
    {
        public FreeTextFilterAssociation()
        {
        }

        public object Clone()
        {
            return MemberwiseClone() as FreeTextFilterAssociation;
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
