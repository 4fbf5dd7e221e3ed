/*
 * Holds an axis caption and whether it is the default axis, and raises PropertyChanged with the
 * property's name when a setter receives a different value.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// The axis a hierarchy of a query is placed on, as returned by GetUniqueHierarchies.
    /// </summary>
    public class AxisInfo : INotifyPropertyChanged
    {
        private string _axisCaption;
        /// <summary>
        /// False by default; the caption starts null.
        /// </summary>
        private bool _axisIsDefault;

        public AxisInfo()
        {
        }

        public string AxisCaption
        {
            get { return _axisCaption; }
            set
            {
                // An equal value is ignored, so listeners hear only real changes.
                if (_axisCaption != value)
                {
                    _axisCaption = value;
                    RaisePropertyChanged("AxisCaption");
                }
            }
        }

        public bool AxisIsDefault
        {
            get { return _axisIsDefault; }
            set
            {
                if (_axisIsDefault != value)
                {
                    _axisIsDefault = value;
                    RaisePropertyChanged("AxisIsDefault");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no handler attached the event field is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
