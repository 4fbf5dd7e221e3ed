/*
 * Holds which context filter a hierarchy click feeds: the filter's ID, caption and hidden flag,
 * the hierarchy's unique name, whether it comes from rows or columns, and whether to send the
 * value regardless. All values are strings, flags or an enum written as XML attributes, and each
 * setter raises PropertyChanged only on a real change.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Sends the member of a row or column hierarchy that a user clicks on as a value of a
    /// context filter.
    /// </summary>
    public class HierarchyContextFilterLink : INotifyPropertyChanged
    {
        /// <summary>
        /// Strings start empty, not null, so a new link writes empty attributes rather than leaving
        /// them out.
        /// </summary>
        private string _contextFilterID = String.Empty;
        private string _hierarchyUniqueName = String.Empty;
        private string _contextFilterCaption = String.Empty;
        private bool _contextFilterHidden;
        private bool _alwaysThrow;
        /// <summary>
        /// Row is the default, so a link saved without a HierarchySource attribute reads back as a
        /// row hierarchy.
        /// </summary>
        private HierarchySource _hierarchySource = HierarchySource.Row;

        public HierarchyContextFilterLink()
        {
        }

        [XmlAttribute("ContextFilterID")]
        public string ContextFilterID
        {
            get { return _contextFilterID; }
            set { if (_contextFilterID != value) { _contextFilterID = value; RaisePropertyChanged("ContextFilterID"); } }
        }

        [XmlAttribute("HierarchyUniqueName")]
        public string HierarchyUniqueName
        {
            get { return _hierarchyUniqueName; }
            set { if (_hierarchyUniqueName != value) { _hierarchyUniqueName = value; RaisePropertyChanged("HierarchyUniqueName"); } }
        }

        [XmlAttribute("ContextFilterCaption")]
        public string ContextFilterCaption
        {
            get { return _contextFilterCaption; }
            set { if (_contextFilterCaption != value) { _contextFilterCaption = value; RaisePropertyChanged("ContextFilterCaption"); } }
        }

        /// <summary>
        /// Saved with the link, unlike ContextFilterAssociation.Hidden, which is copied in at load
        /// time and not saved.
        /// </summary>
        [XmlAttribute("ContextFilterHidden")]
        public bool ContextFilterHidden
        {
            get { return _contextFilterHidden; }
            set { if (_contextFilterHidden != value) { _contextFilterHidden = value; RaisePropertyChanged("ContextFilterHidden"); } }
        }

        /// <summary>
        /// Send the value even when the receiving report does not ask for the context filter.
        /// </summary>
        [XmlAttribute("AlwaysThrow")]
        public bool AlwaysThrow
        {
            get { return _alwaysThrow; }
            set { if (_alwaysThrow != value) { _alwaysThrow = value; RaisePropertyChanged("AlwaysThrow"); } }
        }

        [XmlAttribute("HierarchySource")]
        public HierarchySource HierarchySource
        {
            get { return _hierarchySource; }
            set { if (_hierarchySource != value) { _hierarchySource = value; RaisePropertyChanged("HierarchySource"); } }
        }

        public object Clone()
        {
            // Every field is a string, bool or enum, so the memberwise copy holds its own values.
            // The PropertyChanged delegate is copied too, so the copy starts with the same
            // subscribers.
            return MemberwiseClone() as HierarchyContextFilterLink;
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
