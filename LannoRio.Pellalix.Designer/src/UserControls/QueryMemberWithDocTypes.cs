/*
 * Holds one editable row that pairs a query definition and one of its members with a document
 * type, and reports each change to bound listeners through INotifyPropertyChanged. Every setter
 * returns without doing anything when the new value equals the current one, so assigning the same
 * value raises no event. Dirty is not stored but derived from DocTypeId and OriginalDocTypeId, so
 * the setters of both also announce Dirty.
 */
using System.ComponentModel;

using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public class QueryMemberWithDocTypes : INotifyPropertyChanged
    {
        private string queryDefinitionId;
        private string queryDefinitionName;
        private string memberName;
        /// <summary>
        /// A new row reports None until a source type is assigned.
        /// </summary>
        private ElementSourceType sourceType = ElementSourceType.None;
        private string docTypeId;
        /// <summary>
        /// Baseline for Dirty; the row counts as unchanged while docTypeId equals it.
        /// </summary>
        private string originalDocTypeId;
        /// <summary>
        /// Only stored and announced here; the class does not override GetHashCode.
        /// </summary>
        private int hashCode;

        public string QueryDefinitionId
        {
            get { return queryDefinitionId; }
            set
            {
                if (queryDefinitionId != value)
                {
                    queryDefinitionId = value;
                    RaisePropertyChanged("QueryDefinitionId");
                }
            }
        }

        public string QueryDefinitionName
        {
            get { return queryDefinitionName; }
            set
            {
                if (queryDefinitionName != value)
                {
                    queryDefinitionName = value;
                    RaisePropertyChanged("QueryDefinitionName");
                }
            }
        }

        public string MemberName
        {
            get { return memberName; }
            set
            {
                if (memberName != value)
                {
                    memberName = value;
                    RaisePropertyChanged("MemberName");
                }
            }
        }

        public ElementSourceType SourceType
        {
            get { return sourceType; }
            set
            {
                if (sourceType != value)
                {
                    sourceType = value;
                    RaisePropertyChanged("SourceType");
                }
            }
        }

        public string DocTypeId
        {
            get { return docTypeId; }
            set
            {
                // String != compares contents, so assigning an equal but separate string instance
                // raises nothing.
                if (docTypeId != value)
                {
                    docTypeId = value;
                    RaisePropertyChanged("DocTypeId");
                    // Dirty has no setter, so listeners learn of its possible change only from
                    // this call and the one in OriginalDocTypeId.
                    RaisePropertyChanged("Dirty");
                }
            }
        }

        public string OriginalDocTypeId
        {
            get { return originalDocTypeId; }
            set
            {
                if (originalDocTypeId != value)
                {
                    originalDocTypeId = value;
                    RaisePropertyChanged("OriginalDocTypeId");
                    RaisePropertyChanged("Dirty");
                }
            }
        }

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

        public bool Dirty
        {
            get
            {
                // Null counts as a value: both null gives false, while null against "X" gives
                // true. With original "X", setting "Y" gives true, and setting "X" again gives
                // false.
                return DocTypeId != OriginalDocTypeId;
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and this check keeps the call from throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
