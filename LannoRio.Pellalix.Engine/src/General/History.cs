/*
 * Holds one revision record whose six properties raise PropertyChanged only when assigned a value
 * different from the stored one, so bound listeners refresh on real changes. Each setter stores
 * the value before raising, so handlers read the new value.
 */
using System;
using System.ComponentModel;



namespace LannoRio.Pellalix.Engine.General
{
    public class History : INotifyPropertyChanged

    {
        private DateTime revisionDate;
        public DateTime RevisionDate
        {
            get { return revisionDate; }
            // The name passed must match the property name exactly, since listeners identify the
            // changed property by this string.
            set { if (value != revisionDate) { revisionDate = value; RaisePropertyChanged("RevisionDate"); } }
        }

        private string revisionBy;
        public string RevisionBy
        {
            get { return revisionBy; }
            // String != compares contents, so assigning an equal string, or null over null, raises
            // nothing.
            set { if (value != revisionBy) { revisionBy = value; RaisePropertyChanged("RevisionBy"); } }
        }

        private bool isPublishRevision;
        public bool IsPublishRevision
        {
            get { return isPublishRevision; }
            set { if (value != isPublishRevision) { isPublishRevision = value; RaisePropertyChanged("IsPublishRevision"); } }
        }

        private string id;
        public string Id
        {
            get { return id; }
            set { if (value != id) { id = value; RaisePropertyChanged("Id"); } }
        }

        private string details;
        public string Details
        {
            get { return details; }
            set { if (value != details) { details = value; RaisePropertyChanged("Details"); } }
        }

        private bool deleteCandidate;
        public bool DeleteCandidate
        {
            get { return deleteCandidate; }
            set { if (value != deleteCandidate) { deleteCandidate = value; RaisePropertyChanged("DeleteCandidate"); } }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers can also signal a change themselves; when no handler is subscribed,
        /// nothing happens.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
