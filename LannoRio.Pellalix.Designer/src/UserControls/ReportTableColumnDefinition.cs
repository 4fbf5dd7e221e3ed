/*
 * Bindable row linking a report, by id and name, to a table column definition name, with a
 * ToDelete flag for marking the row. Every setter compares against the stored value and raises
 * PropertyChanged with the property's name only on a real change, so assigning the same value
 * again causes no UI refresh.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public class ReportTableColumnDefinition : INotifyPropertyChanged
    {
        private string reportId;
        private string reportName;
        private string tableColumnDefinitionName;
        /// <summary>
        /// A stored value set by callers; the class does not derive it and does not override
        /// object.GetHashCode.
        /// </summary>
        private int hashCode;
        private bool toDelete;

        public string ReportId
        {
            get { return reportId; }
            set
            {
                if (reportId != value)
                {
                    reportId = value;
                    this.RaisePropertyChanged("ReportId");
                }
            }
        }
        public string ReportName { get { return reportName; } set { if (reportName != value) { reportName = value; RaisePropertyChanged("ReportName"); } } }
        public string TableColumnDefinitionName { get { return tableColumnDefinitionName; } set { if (tableColumnDefinitionName != value) { tableColumnDefinitionName = value; RaisePropertyChanged("TableColumnDefinitionName"); } } }

        public int HashCode
        {
            get { return hashCode; }
            set
            {
                if (hashCode != value)
                {
                    hashCode = value;
                    RaisePropertyChanged("HashCode");
                }
            }
        }
        /// <summary>
        /// A flag only: setting it raises a notification and leaves the other fields untouched.
        /// </summary>
        public bool ToDelete
        {
            get { return toDelete; }
            set
            {
                if (toDelete != value)
                {
                    toDelete = value;
                    RaisePropertyChanged("ToDelete");
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached, because of the null-conditional invoke.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
