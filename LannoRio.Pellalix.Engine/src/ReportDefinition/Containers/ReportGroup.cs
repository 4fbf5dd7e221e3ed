/*
 * Holds one tab group of a report container: its name, its report links and three colours, each
 * raising PropertyChanged only when a setter stores a different value. The links list is created
 * on first read and wired so that any add, remove or reset is raised as ReportLinks on the group.
 * Any list PropertyChanged whose name is not in GlobalConstants.PropertyIgnore is raised the same
 * way. ReportContainer.AllReportLinks reads each group's ReportLinks in turn.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    using global::Pellalix.Common;
    using global::Pellalix.Common.Collections;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Reports of a report container shown together as tabs, with the colors of the tabs and
    /// the group.
    /// </summary>
    public class ReportGroup : INotifyPropertyChanged
    {
        private ObservableCollectionEx<ReportLink> _reportLinks = null;
        /// <summary>
        /// The name and colours start empty, not null, and stay empty when the XML lacks the
        /// attribute.
        /// </summary>
        private string _name = String.Empty;
        private string _borderColor = String.Empty;
        private string _tabBackgroundColor = String.Empty;
        private string _reportGroupBackgroundColor = String.Empty;

        public ReportGroup()
        {
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChanged("Name"); } }
        }

        [XmlArray("ReportLinks")]
        public ObservableCollectionEx<ReportLink> ReportLinks
        {
            get
            {
                if (_reportLinks == null)
                {
                    // Created and wired here once; this is the only place the handlers are
                    // attached.
                    _reportLinks = new ObservableCollectionEx<ReportLink>();
                    _reportLinks.CollectionChanged += _reportLinks_CollectionChanged;
                    _reportLinks.PropertyChanged += ReportLinks_PropertyChanged;
                }
                return _reportLinks;
            }
            set
            {
                if (_reportLinks != value)
                {
                    // A list set here gets no handlers, so changes inside it raise nothing on the
                    // group.
                    _reportLinks = value;
                    RaisePropertyChanged("ReportLinks");
                }
            }
        }

        [XmlAttribute("BorderColor")]
        public string BorderColor
        {
            get { return _borderColor; }
            set { if (_borderColor != value) { _borderColor = value; RaisePropertyChanged("BorderColor"); } }
        }

        [XmlAttribute("TabBackgroundColor")]
        public string TabBackgroundColor
        {
            get { return _tabBackgroundColor; }
            set { if (_tabBackgroundColor != value) { _tabBackgroundColor = value; RaisePropertyChanged("TabBackgroundColor"); } }
        }

        [XmlAttribute("ReportGroupBackgroundColor")]
        public string ReportGroupBackgroundColor
        {
            get { return _reportGroupBackgroundColor; }
            set { if (_reportGroupBackgroundColor != value) { _reportGroupBackgroundColor = value; RaisePropertyChanged("ReportGroupBackgroundColor"); } }
        }

        private void _reportLinks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every collection change, whatever its kind, becomes a single ReportLinks
            // notification.
            RaisePropertyChanged("ReportLinks");
        }

        private void ReportLinks_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignored names are skipped, and other names from the list are reported as ReportLinks
            // rather than under their own name.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("ReportLinks");
            }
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
