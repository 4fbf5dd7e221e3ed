/*
 * Bindable row pairing a member of a query definition with its column type, and tracking whether
 * that type differs from the one first loaded. Each setter raises PropertyChanged only when the
 * value really changes. ColumnType and OriginalColumnType also raise "Dirty", because Dirty has no
 * backing field and is computed from those two, so views bound to it refresh on their own.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public class QueryMemberWithColumnTypes : INotifyPropertyChanged
    {
        private string queryDefinitionId;
        private string queryDefinitionName;
        private string memberName;
        private string columnType;
        /// <summary>
        /// Baseline that ColumnType is compared against to work out Dirty.
        /// </summary>
        private string originalColumnType;
        /// <summary>
        /// A plain stored value, not computed from the other fields, and it does not override
        /// object.GetHashCode.
        /// </summary>
        private int hashCode;
        /// <summary>
        /// Starts as None until a source type is assigned.
        /// </summary>
        private Engine.Query.Definition.ElementSourceType sourceType = Engine.Query.Definition.ElementSourceType.None;

        public string QueryDefinitionId
        {
            get { return queryDefinitionId; }
            set
            {
                if (queryDefinitionId != value)
                {
                    queryDefinitionId = value;
                    this.RaisePropertyChanged("QueryDefinitionId");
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
                    this.RaisePropertyChanged("QueryDefinitionName");
                }
            }
        }
        public string MemberName { get { return memberName; } set { if (memberName != value) { memberName = value; RaisePropertyChanged("MemberName"); } } }
        public Engine.Query.Definition.ElementSourceType SourceType
        {
            get { return sourceType; }
            set { if (sourceType != value) { sourceType = value; RaisePropertyChanged("SourceType"); } } }
        public string ColumnType
        {
            get { return columnType; } set { if (columnType != value) { columnType = value; RaisePropertyChanged("ColumnType"); RaisePropertyChanged("Dirty"); } } }
        public string OriginalColumnType { get { return originalColumnType; } set { if (originalColumnType != value) { originalColumnType = value; RaisePropertyChanged("OriginalColumnType"); RaisePropertyChanged("Dirty"); } } }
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
        /// Case-sensitive string comparison, for example: original "Text" with current "Number"
        /// gives true, and setting the current value back to "Text" gives false; two nulls count as
        /// equal, so the row is not dirty.
        /// </summary>
        public bool Dirty
        {
            get { return this.ColumnType != this.OriginalColumnType; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising a no-op while nothing is subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
