/*
 * Groups calculated members into a named, numbered folder and keeps them in step with the owning
 * query's CalculatedMembers list. When Query is set and IsReorganizingOrCopying is false, adding a
 * member to Items also adds it to the query and stamps it with the folder's number and name, and
 * removing one takes it out of the query and clears that stamp. Renaming or renumbering the folder
 * pushes the new value to every member already in Items. Number 0 marks the date-picker folder,
 * and the icon key turns green for that folder or for one holding special members. Copy clones the
 * folder with copies of its members while query synchronisation is suppressed, then lowers the
 * flag again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Olap;
using System.Collections.Specialized;

namespace LannoRio.Pellalix.Engine.Query.Definition {
    /// <summary>
    /// Defines a calculated member folder that contains calculated members in the Engine Query projections.
    /// </summary>
    public class CalcMemberFolder : BaseElement, INotifyPropertyChanged, ICopyableObject {

        public CalcMemberFolder() {
            // Starts with the blue icon; SetIconBasedOnContents, run after each Items change, may
            // switch it to green.
            CopyType = CopyableObjectType.CalcMemberFolder;
            ImageKey = "FolderBlue";
        }

        /// <summary>
        /// Only ever moves the icon to green; nothing here restores blue.
        /// </summary>
        public void SetIconBasedOnContents() {
            if (IsSpecialMemberFolder || IsDatePickerMemberFolder) {
                ImageKey = "FolderGreen";
            }
        }

        string _name = string.Empty;
        [System.Xml.Serialization.XmlAttribute("Name")]
        public override string Name {
            get {
                // The default name is generated once and stored, so a later change of
                // CalcMemberFolderNo does not alter it; for example, number 3 gives "Calculated
                // Members Folder 3".
                if (string.IsNullOrEmpty(_name)) {
                    _name = "Calculated Members Folder " + CalcMemberFolderNo.ToString();
                }
                return _name;
            }
            set {
                // An unchanged name skips propagation and the event; otherwise every non-null
                // member is renamed before listeners are notified.
                if (_name != value) {
                    _name = value;
                    foreach (var member in this.Items) {
                        if (member != null) {
                            member.ResetCalcMemberFolderName(_name);
                        }
                    }
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Defaults to 1; 0 makes this the date-picker folder, while members removed from a folder
        /// get -1 from the collection handler.
        /// </summary>
        int _calcMemberFolderNo = 1;
        [System.Xml.Serialization.XmlAttribute("CalcMemberFolderNo")]
        public int CalcMemberFolderNo {
            get { return _calcMemberFolderNo; }
            set {
                if (_calcMemberFolderNo != value) {
                    _calcMemberFolderNo = value;
                    foreach (var member in this.Items) {
                        if (member != null) {
                            member.ResetCalcMemberFolderNo(_calcMemberFolderNo);
                        }
                    }
                    this.RaisePropertyChanged("CalcMemberFolderNo");
                }
            }
        }

        /// <summary>
        /// Not serialized; while null, the collection handler neither adds members to nor removes
        /// them from any query.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryDefinition Query { get; set; }

        ObservableCollection<CalculatedMember> _calcMembers;
        [System.Xml.Serialization.XmlArray("Items")]
        public ObservableCollection<CalculatedMember> Items {
            get {
                if (_calcMembers == null) {
                    // Created lazily on first read, with the sync handler attached before anyone
                    // can add to it.
                    _calcMembers = new ObservableCollection<CalculatedMember>();
                    _calcMembers.CollectionChanged +=
                        new NotifyCollectionChangedEventHandler(_calcMembers_CollectionChanged);
                }
                return _calcMembers;
            }
            set {
                // Members already in an assigned collection raise no Add, so they are not pushed
                // into Query; assigning null stores null and then throws NullReferenceException
                // when subscribing.
                _calcMembers = value;
                _calcMembers.CollectionChanged +=
                    new NotifyCollectionChangedEventHandler(_calcMembers_CollectionChanged);
                this.RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// Whether the folder is in expanded mode (children are visible).
        /// </summary>
        bool _isExpanded;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsExpanded {
            get {
                return _isExpanded;
            }
            set {
                // Raises the change event on every set, even when the value is unchanged.
                _isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Indicate whether the members are being reorganzing within this folder or not.
        /// Set true while dragging and drop the members, otherwise false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsReorganizingOrCopying { get; set; }

        /// <summary>
        /// Indicates whether the Folder is visible in preview.
        /// </summary>
        bool _isVisibleInPreview = true;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsVisibleInPreview {
            get {
                return _isVisibleInPreview;
            }
            set {
                if (_isVisibleInPreview != value) {
                    _isVisibleInPreview = value;
                    this.RaisePropertyChanged("IsVisibleInPreview");
                }
            }
        }

        CopyableObjectType _copyType;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType {
            get { return _copyType; }
            set { _copyType = value; }
        }

        /// <summary>
        /// returns true if this object is the DatePicker folder
        /// </summary>
        /// <value>The is date picker member folder.</value>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsDatePickerMemberFolder { get { return this.CalcMemberFolderNo == 0; } }

        /// <summary>
        /// returns true if this object is a visible AS calc members folder
        /// </summary>
        /// <value>The is special calc member folder.</value>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsSpecialMemberFolder {
            get {
                // An empty folder returns false; Any stops at the first member flagged special.
                if (Items.Count > 0) {
                    return Items.Any(x => x.IsSpecialCalculatedMember);
                }
                return false;
            }
        }

        #region Private methods

        void _calcMembers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // While the flag is set, members move within Items without touching the query or their
            // folder stamp.
            if (!this.IsReorganizingOrCopying) {
                switch (e.Action) {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var item in e.NewItems) {
                            if (item is CalculatedMember) {
                                // Members already in the query keep their existing folder number
                                // and name; only newly added ones are stamped. Items that are not
                                // CalculatedMember are ignored.
                                if (this.Query != null && !this.Query.CalculatedMembers.Contains((item as CalculatedMember))) {
                                    this.Query.CalculatedMembers.Add(item as CalculatedMember);
                                    (item as CalculatedMember).CalcMemberFolderNo = this.CalcMemberFolderNo;
                                    (item as CalculatedMember).CalcMemberFolderName = this.Name;
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // ObservableCollection raises Remove for a single item, so only
                        // OldItems[0] is read.
                        CalculatedMember oldMember = e.OldItems[0] as CalculatedMember;
                        if (oldMember != null) {
                            if (this.Query != null && this.Query.CalculatedMembers.Contains(oldMember)) {
                                this.Query.CalculatedMembers.Remove(oldMember);
                                // Clears the member's folder stamp to -1 and an empty name.
                                oldMember.CalcMemberFolderNo = -1;
                                oldMember.CalcMemberFolderName = string.Empty;
                            }
                        }
                        break;
                    // Replace, Move and Reset are not synchronised with the query.
                    default:
                        break;
                }
            }
            // Runs even while reorganising, so listeners and the icon follow every change.
            this.RaisePropertyChanged("Items");
            this.SetIconBasedOnContents();
        }

        #endregion Private methods

        #region ICopyableObject members

        /// <summary>
        /// MemberwiseClone shares Query and the member collection with the original, so the flag is
        /// raised before Items is replaced; the copied members then land in the clone without being
        /// added to the shared query. The flag stays true when Clone returns; Copy lowers it.
        /// </summary>
        public override object Clone() {
            CalcMemberFolder cmf =
                this.MemberwiseClone() as CalcMemberFolder;
            if (cmf != null) {
                cmf.IsReorganizingOrCopying = true;
                cmf.Items = new ObservableCollection<CalculatedMember>();
                foreach (var cm in this.Items) {
                    cmf.Items.Add(cm.Copy() as CalculatedMember);
                }
            }
            return cmf;
        }

        /// <summary>
        /// Delegates to Clone and lowers the flag in finally, so the returned folder synchronises
        /// later additions with Query normally.
        /// </summary>
        public object Copy() {
            CalcMemberFolder lcmf = null;
            try {
                lcmf = this.Clone() as CalcMemberFolder;
                return lcmf;
            } finally {
                lcmf.IsReorganizingOrCopying = false;
            }
        }

        #endregion ICopyableObject members
    }
}
