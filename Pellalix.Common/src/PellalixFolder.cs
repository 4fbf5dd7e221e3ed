/*
 * Models one node of a folder tree whose members are notifying properties, meant for data binding
 * and XML serialization. Nearly every setter routes through RaisePropertyChanged, which raises
 * PropertyChanged and sets IsDirty unless the name is in GlobalConstants.PropertyIgnore or is
 * "Folders". Children holds leaf elements and Folders holds subfolders. Both are lazily created
 * and hooked, so changes inside them bubble up as property changes on this folder. Recursive
 * members (AllFolders, HasChildrenOfType, HasChildrenWithStatus, FullPathCaption, FolderFilter)
 * walk the tree through Folders and ParentFolder. Status and IsChecked drive each other for
 * comparing two databases, and XmlSerializer skips both collections because they are marked
 * XmlIgnore.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using System.ComponentModel;

using System.Xml.Serialization;

using Pellalix.Common;
using Pellalix.Common.Collections;

using System.Linq;

#endregion

namespace Pellalix.Common
{
    public class PellalixFolder : IDirty, INotifyPropertyChanged, IPellalixBaseElement
    {
        #region IDirty Members

        [XmlAttribute]
        public virtual string ID
        {
            // A missing ID is filled with a new GUID on first read, written straight to the field
            // so no PropertyChanged fires. A deserialized ID attribute therefore wins if it is set
            // before the first read. Setting null or empty makes the next read generate a fresh
            // GUID.
            get
            {
                if (string.IsNullOrEmpty(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }

                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        [XmlAttribute]
        public virtual string CustomerID
        {
            get
            {
                return _customerId;
            }
            set
            {
                if (_customerId != value)
                {
                    _customerId = value;
                    RaisePropertyChanged("CustomerID");
                }
            }
        }

        [XmlAttribute]
        public virtual string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                // Name is raised as well because its getter returns Caption, so bindings on Name
                // refresh too.
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                    RaisePropertyChanged("Name");
                }
            }
        }

        public virtual string Name
        {
            get
            {
                return Caption;
            }
            set
            {

            }
        }

        [XmlIgnore]
        public bool IsSystemElement { get; set; }

        /// <summary>
        /// IsNullable = true makes XmlSerializer write a null value as an element marked nil rather
        /// than leaving the element out.
        /// </summary>
        [XmlElement(ElementName = "SystemElementNoOverride", IsNullable = true)]
        public bool? SystemElementNoOverride
        {
            get
            {
                return _systemElementNoOverride;
            }
            set
            {
                if (_systemElementNoOverride != value)
                {
                    _systemElementNoOverride = value;
                    RaisePropertyChanged("SystemElementNoOverride");
                }
            }
        }
        private bool? _systemElementNoOverride;

        [XmlIgnore]
        public bool Hidden
        {
            get
            {
                return hidden;
            }
            set
            {
                if(hidden != value)
                {
                    hidden = value;
                    RaisePropertyChanged("Hidden");
                }
            }
        }
        bool hidden = false;

        [XmlIgnore]
        public string FullPathCaption
        {
            // Builds the path by recursing up ParentFolder to the root, joined with backslashes.
            // For example, root "Reports" with child "Sales" gives "Reports\Sales".
            get
            {
                if (ParentFolder == null)
                {
                    return Caption;
                }
                else
                {
                    return ParentFolder.FullPathCaption + "\\" + Caption;
                }
            }
        }

        #endregion

        private string _id = string.Empty;
        private string _customerId = string.Empty;
        private string _caption = string.Empty;

        #region IPellalixBaseElement members

        [XmlAttribute]
        public virtual string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // DescriptionIsUrl is computed from Description, so it is raised here to keep
                // bindings on it current.
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                    RaisePropertyChanged("DescriptionIsUrl");
                }
            }
        }
        private string _description = string.Empty;

        public string Folder { get; set; }

        [XmlIgnore]
        public virtual PellalixFolder ParentFolder
        {
            get
            {
                return _parentFolder;
            }
            set
            {
                if (_parentFolder != value)
                {
                    _parentFolder = value;
                    RaisePropertyChanged("ParentFolder");
                }
            }
        }
        /// <summary>
        /// The parent folder of this Pellalix Top Level Object
        /// </summary>
        PellalixFolder _parentFolder = null;

        [XmlAttribute]
        public virtual PellalixEntityType DefaultFolder
        {
            get
            {
                return _defaultFolder;
            }
            set
            {
                if (_defaultFolder != value)
                {
                    _defaultFolder = value;
                    RaisePropertyChanged("DefaultFolder");
                }
            }
        }
        private PellalixEntityType _defaultFolder;

        [XmlElement("SortOrder")]
        public virtual short? SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                // Both nullable shorts are widened to int? before comparing. Null equals null, but
                // null and 0 count as different, so going from null to 0 still raises the event.
                if ((((_sortOrder == null) ? (int?)null : (int)_sortOrder) != ((value == null) ? (int?)null : (int)value)))
                {
                    _sortOrder = value;
                    RaisePropertyChanged("SortOrder");
                }
            }
        }
        private short? _sortOrder;

        [XmlAttribute("ImportOrder")]
        public int ImportOrder
        {
            get
            {
                return _importOrder;
            }
            set
            {
                if (_importOrder != value)
                {
                    _importOrder = value;
                    RaisePropertyChanged("ImportOrder");
                }
            }
        }
        int _importOrder = 0;

        /// <summary>
        /// True whenever no ParentFolder is set, including a folder that is not yet attached to any
        /// tree.
        /// </summary>
        [XmlIgnore]
        public bool IsRootFolder
        {
            get
            {
                if (ParentFolder == null)
                {
                    return true;
                }
                return false;
            }
        }

        [XmlIgnore]
        public bool IsNew { get; set; }

        bool _isDirty = false;

        [XmlIgnore]
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            // IsDirty is itself reported through RaisePropertyChanged, so whether raising
            // "IsDirty" marks the folder dirty again depends on GlobalConstants.PropertyIgnore.
            set
            {
                //-- Added filter to prevent redundant PropertyChanged triggers
                if (_isDirty != value)
                {
                    _isDirty = value;
                    RaisePropertyChanged("IsDirty");
                }
            }
        }

        [XmlIgnore]
        public bool IsDeleted { get; set; }

        [XmlIgnore]
        public bool IsReadonly
        {
            get
            {
                return _isReadonly;
            }
            // Unlike most setters here, this raises IsReadonly even when the value is unchanged.
            set
            {
                _isReadonly = value;
                RaisePropertyChanged("IsReadonly");
            }
        }
        bool _isReadonly = true;

        bool _isExpanded = false;

        [XmlIgnore]
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            // Expanding walks up ParentFolder and expands every ancestor in turn, stopping at the
            // root. Collapsing does not touch the parents.
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");

                if (_isExpanded && ParentFolder != null)//--If any child needs to be expanded
                {
                    ParentFolder.IsExpanded = true;//--Expand all the parents.
                }
            }
        }

        bool _isSelected = false;

        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        bool _isChecked = false;

        [XmlIgnore]
        public bool IsChecked
        {
            // When Status is neither Equal nor None, a checked item in Children latches _isChecked
            // to true without raising PropertyChanged. Later reads then stay true even after the
            // child is unchecked. Subfolders in Folders are not examined.
            get
            {
                // Check the children to see if any are checked.
                if ((Status != PellalixBaseElementStatus.Equal) && (Status != PellalixBaseElementStatus.None))
                {
                    foreach (IPellalixBaseElement elem in Children)
                    {
                        if (elem.IsChecked)
                        {
                            _isChecked = true;
                            break;
                        }
                    }
                }
                return _isChecked;
            }
            // Checking an Equal folder moves it to WriteAnyway, and unchecking a WriteAnyway
            // folder moves it back to Equal. Other statuses are left alone, which keeps this in
            // step with the Status setter without looping.
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;

                    if (_isChecked)
                    {
                        if (Status == PellalixBaseElementStatus.Equal)
                        {
                            Status = PellalixBaseElementStatus.WriteAnyway;
                        }
                    }
                    else
                    {
                        if (Status == PellalixBaseElementStatus.WriteAnyway)
                        {
                            Status = PellalixBaseElementStatus.Equal;
                        }
                    }
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        bool _showCheckbox = false;

        [XmlIgnore]
        public bool ShowCheckbox
        {
            get
            {
                return _showCheckbox;
            }
            set
            {
                if (_showCheckbox != value)
                {
                    _showCheckbox = value;
                    RaisePropertyChanged("ShowCheckbox");
                }
            }
        }

        [XmlIgnore]
        public bool NoLocalUpdate
        {
            get
            {
                return _noLocalUpdate;
            }
            set
            {
                if (_noLocalUpdate != value)
                {
                    _noLocalUpdate = value;
                    RaisePropertyChanged("NoLocalUpdate");
                }
            }
        }
        bool _noLocalUpdate = false;

        /// <summary>
        /// Only Validate writes this message, and only on failure; a later successful Validate does
        /// not clear it.
        /// </summary>
        [XmlIgnore]
        public string ValidationMessage //--Validation message displays in red in the grid
        {
            get;
            set;
        }

        [XmlIgnore]
        public string DB1LastDate
        {
            get
            {
                return _db1LastDate;
            }
            set
            {
                _db1LastDate = value;
                RaisePropertyChanged("DB1LastDate");
            }
        }
        string _db1LastDate = string.Empty;

        [XmlIgnore]
        public string DB2LastDate
        {
            get
            {
                return _db2LastDate;
            }
            set
            {
                _db2LastDate = value;
                RaisePropertyChanged("DB2LastDate");
            }
        }
        string _db2LastDate = string.Empty;

        [XmlIgnore]
        public string DB1UpdatedBy
        {
            get
            {
                return _db1UpdatedBy;
            }
            set
            {
                _db1UpdatedBy = value;
                RaisePropertyChanged("DB1UpdatedBy");
            }
        }
        string _db1UpdatedBy = string.Empty;

        [XmlIgnore]
        public string DB2UpdatedBy
        {
            get
            {
                return _db2UpdatedBy;
            }
            set
            {
                _db2UpdatedBy = value;
                RaisePropertyChanged("DB2UpdatedBy");
            }
        }
        string _db2UpdatedBy = string.Empty;

        /// <summary>
        /// Person who last saved this change
        /// </summary>
        [XmlAttribute("LastSavedBy")]
        public string LastSavedBy
        {
            get
            {
                return _lastSavedBy;
            }
            set
            {
                if (_lastSavedBy != value)
                {
                    _lastSavedBy = value;
                    RaisePropertyChanged("LastSavedBy");
                }
            }
        }
        string _lastSavedBy;

        /// <summary>
        /// Date this was last saved
        /// </summary>
        [XmlAttribute("LastSaved")]
        public string LastSaved
        {
            get
            {
                return _lastSaved;
            }
            set
            {
                if (_lastSaved != value)
                {
                    _lastSaved = value;
                    RaisePropertyChanged("LastSaved");
                }
            }
        }
        string _lastSaved;

        [XmlIgnore]
        public ObservableCollectionEx<IPellalixBaseElement> Children
        {
            // The collection is created on first access and hooked for both item changes and its
            // own property changes, so any access, even a read, prepares notifications.
            get
            {
                if (_children == null)
                {
                    _children = new ObservableCollectionEx<IPellalixBaseElement>();
                    _children.CollectionChanged += children_CollectionChanged;
                    ((INotifyPropertyChanged)_children).PropertyChanged += new PropertyChangedEventHandler(ChildrenChanged);
                }
                return _children;
            }
            set
            {
                // Handlers are detached from the old collection before the swap, so it stops
                // raising events on this folder. The new value must not be null, because the
                // handlers are attached to it unconditionally.
                if (_children != value)
                {
                    if (_children != null)
                    {
                        _children.CollectionChanged -= children_CollectionChanged;
                        ((INotifyPropertyChanged)_children).PropertyChanged -= new PropertyChangedEventHandler(ChildrenChanged);
                    }
                    _children = value;
                    _children.CollectionChanged += children_CollectionChanged;
                    ((INotifyPropertyChanged)_children).PropertyChanged += new PropertyChangedEventHandler(ChildrenChanged);
                    RaisePropertyChanged("Children");
                }
            }
        }
        ObservableCollectionEx<IPellalixBaseElement> _children;

        [XmlIgnore]
        public ObservableCollectionEx<PellalixFolder> Folders
        {
            // Works the same way as Children: lazy creation plus hooks for item changes and the
            // collection's own property changes.
            get
            {
                if (_folders == null)
                {
                    _folders = new ObservableCollectionEx<PellalixFolder>();
                    _folders.CollectionChanged += folders_CollectionChanged;
                    ((INotifyPropertyChanged)_folders).PropertyChanged += FoldersChanged;
                }
                return _folders;
            }
            set
            {
                if (_folders != value)
                {
                    if (_folders != null)
                    {
                        _folders.CollectionChanged -= folders_CollectionChanged;
                        ((INotifyPropertyChanged)_folders).PropertyChanged -= FoldersChanged;
                    }
                    _folders = value;
                    _folders.CollectionChanged += folders_CollectionChanged;
                    ((INotifyPropertyChanged)_folders).PropertyChanged += FoldersChanged;
                    RaisePropertyChanged("Folders");
                }
            }
        }
        ObservableCollectionEx<PellalixFolder> _folders;

        [XmlIgnore]
        public ObservableCollectionEx<IPellalixBaseElement> AllMembers
        {
            // Returns a new snapshot collection on each read, with subfolders first and then
            // children. Adding to it does not change this folder.
            get
            {
                ObservableCollectionEx<IPellalixBaseElement> all = new ObservableCollectionEx<IPellalixBaseElement>();

                foreach (PellalixFolder folder in Folders)
                {
                    all.Add(folder);
                }

                foreach (IPellalixBaseElement elem in Children)
                {
                    all.Add(elem);
                }
                return all;
            }
        }

        [XmlIgnore]
        public ObservableCollectionEx<IPellalixBaseElement> FilteredAllMembers
        {
            // A FolderFilter of 0 (the enum default) lets everything through. A subfolder also
            // passes when the filter is Folder or its subtree holds an element of that type. Leaf
            // children pass only on an exact EntityType match.
            get
            {
                ObservableCollectionEx<IPellalixBaseElement> all = new ObservableCollectionEx<IPellalixBaseElement>();

                foreach (PellalixFolder folder in Folders)
                {
                    if ((FolderFilter == 0) || (FolderFilter == PellalixEntityType.Folder) || (folder.HasChildrenOfType(FolderFilter)))
                    {
                        all.Add(folder);
                    }
                }

                foreach (IPellalixBaseElement elem in Children)
                {
                    if ((FolderFilter == 0) || (elem.EntityType == FolderFilter))
                    {
                        all.Add(elem);
                    }
                }

                return all;
            }
        }

        [XmlIgnore]
        public PellalixEntityType EntityType
        {
            get
            {
                return PellalixEntityType.Folder;
            }
        }

        [XmlIgnore]
        public string Message { get; set; }

        [XmlIgnore]
        public bool DescriptionIsUrl
        {
            get
            {
                return Uri.IsWellFormedUriString(this.Description, UriKind.Absolute);
            }
        }

        [XmlIgnore]
        public int UpdateOrder
        {
            // A constant 10 for every folder.
            get
            {
                return 10; //-- Folders are updated before everything else, so that all child items should have a folder.
            }
        }

        #endregion 

        #region Pellalix Folder Specific

        public PellalixEntityType FolderFilter
        {
            get
            {
                return _folderFilter;
            }
            // The filter is pushed down recursively to every subfolder present now. Folders added
            // later keep their own value, and no PropertyChanged is raised.
            set
            {
                _folderFilter = value;

                foreach (PellalixFolder folder in Folders)
                {
                    folder.FolderFilter = value;
                }
            }
        }
        private PellalixEntityType _folderFilter;

        [XmlIgnore]
        public PellalixBaseElementStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Setting NewestDB1 or MissingDB2 also checks the folder. The IsChecked setter
                // changes Status only from Equal, so this does not bounce back.
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("Status");

                    switch (_status)
                    {
                        case PellalixBaseElementStatus.NewestDB1:
                        case PellalixBaseElementStatus.MissingDB2:
                            IsChecked = true;
                            break;
                    }
                }
   
            }
        }
        PellalixBaseElementStatus _status;

        #endregion

        #region IDependencies

        [XmlIgnore]
        public ObservableCollectionEx<IPellalixBaseElement> Dependencies
        {
            get
            {
                return _dependencies;
            }
            // No PropertyChanged is raised and nothing is created lazily, so this stays null until
            // a collection is assigned.
            set
            {
                if (value != _dependencies)
                    _dependencies = value;
            }
        }
        ObservableCollectionEx<IPellalixBaseElement> _dependencies;

        #endregion 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Actions

        /// <summary>
        /// Depth-first flattening that starts from a list built from the direct subfolders, then
        /// appends each subfolder's own descendants. For example, A holding B and C, where B holds
        /// D, gives [B, C, D].
        /// </summary>
        public List<PellalixFolder> AllFolders()
        {
            List<PellalixFolder> folders = Functions.ToListEx(this.Folders);

            foreach (PellalixFolder folder in this.Folders)
            {
                foreach (PellalixFolder f in folder.AllFolders())
                    folders.Add(f);
            }

            return folders;
        }

        /// <summary>
        /// Forwards the collection's own property name, then "Children", so bindings on either
        /// refresh.
        /// </summary>
        void ChildrenChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            RaisePropertyChanged("Children");
        }

        /// <summary>
        /// Item adds, removes and replacements in Children also change what FilteredAllMembers
        /// returns, so both are raised.
        /// </summary>
        void children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Children");
            RaisePropertyChanged("FilteredAllMembers");
        }

        void FoldersChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Folders");
            RaisePropertyChanged(e.PropertyName);

        }

        /// <summary>
        /// Also notifies the parent, because the parent's FilteredAllMembers depends on this
        /// folder's subtree through HasChildrenOfType. It reaches only one level up.
        /// </summary>
        void folders_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Folders");
            RaisePropertyChanged("FilteredAllMembers");

            if (ParentFolder != null)
            {
                ParentFolder.RaisePropertyChanged("Folders");
                ParentFolder.RaisePropertyChanged("FilteredAllMembers");
            }

        }

        /// <summary>
        /// Every property change funnels through here. "Folders" is excluded from dirtiness so that
        /// structural refreshes, which also arrive from child folders, do not mark the folder as
        /// edited.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            //-- Do not set the IsDirty flag if the property being changed is contained in the NotDirty list
            // -- Also check if it is a collection changed of the folders that caused the raise property.
            if (!GlobalConstants.PropertyIgnore.Contains(propertyName) && propertyName != "Folders")
                IsDirty = true;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            }
        }


        #region Children

        /// <summary>
        /// Rejects an element whose ID matches an existing child ignoring case, and returns false.
        /// Null entries already in Children are skipped during the check.
        /// </summary>
        public bool AddChildren(IPellalixBaseElement elem)
        {
            // -- Check for existing object with this ID
            var existingMatch = Children.Where(m => m != null && m.ID.ToLower() == elem.ID.ToLower()).FirstOrDefault();
            if (existingMatch != null)
            {
                return false;
            }

            this.Children.Add(elem);
            return true;
        }

        public bool RemoveChildren(IPellalixBaseElement elem)
        {
            // Matches by ID ignoring case and removes the stored instance, which may differ from
            // the one passed in.
            IPellalixBaseElement dbParent = Children.Where(m => m.ID.ToLower() == elem.ID.ToLower()).FirstOrDefault();
            if (dbParent == null)
            {
                return false;
            }
            Children.Remove(dbParent);
            return true;
        }

        #endregion

        #region Children Status 

        /// <summary>
        /// True if this folder's own Status matches. Otherwise it asks each child through its own
        /// HasChildrenWithStatus, then recurses into subfolders, stopping at the first hit.
        /// </summary>
        public bool HasChildrenWithStatus(PellalixBaseElementStatus status)
        {
            if (status == this.Status)
            {
                return true;
            }
            else
            {
                foreach (IPellalixBaseElement elem in this.Children)
                {
                    if (elem.HasChildrenWithStatus(status))
                        return true;
                }

                foreach (PellalixFolder folder in this.Folders)
                {
                    if (folder.HasChildrenWithStatus(status))
                        return true;
                }
            }

            return false;
        }

        #endregion

        #region Folders

        public bool RemoveFolder(PellalixFolder folder)
        {
            // IDs are compared exactly here, while AddFolder ignores case. Returning straight from
            // Remove ends the loop before the modified collection would be enumerated again.
            foreach (PellalixFolder dbParent in Folders)
            {
                if (dbParent.ID == folder.ID)
                {
                    return Folders.Remove(dbParent);
                }
            }
            return false;
        }

        public void AddFolder(PellalixFolder folder)
        {
            // Adding a folder whose ID already exists, ignoring case, is silently ignored; the
            // caller gets no result.
            var tempfolder = Folders.Where(m => m.ID.ToLower() == folder.ID.ToLower()).FirstOrDefault();
            if (tempfolder == null)
            {
                Folders.Add(folder);
            }
        }

        #endregion

        public override string ToString()
        {
            return this.Caption;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the collections, the ParentFolder and
        /// the PropertyChanged subscribers of this folder.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public PellalixFolder Copy()
        {

            // The copy keeps the same PropertyChanged subscribers, since the event's delegate
            // field is copied too. Setting its new ID below therefore notifies them.
            PellalixFolder sf = Clone() as PellalixFolder;
            if (sf == null)
                return null;

            sf.ID = Guid.NewGuid().ToString();

            // The copy gets its own collections holding the same items, with handlers bound to the copy.
            sf._children = null;
            sf._folders = null;
            // Items are shared with the original, not copied, and their ParentFolder is not
            // changed by these adds.
            foreach (IPellalixBaseElement elem in this.Children)
                sf.Children.Add(elem);
            foreach (PellalixFolder folder in this.Folders)
                sf.Folders.Add(folder);

            return sf;
        }

        /// <summary>
        /// Checks direct children first, then recurses through subfolders. A folder's own
        /// EntityType is not compared, so asking for Folder is true only if some Children item
        /// reports Folder.
        /// </summary>
        public bool HasChildrenOfType(PellalixEntityType childrenType)
        {
            foreach (IPellalixBaseElement elem in this.Children)
            {
                if (elem.EntityType == childrenType)
                    return true;
            }

            foreach (PellalixFolder folder in this.Folders)
            {
                if (folder.HasChildrenOfType(childrenType))
                    return true;
            }
            return false;
        }

        #region Validation
        public bool Validate()
        {
            // Null and empty captions both fail; a caption of only spaces passes.
            if (string.IsNullOrEmpty(this.Caption))
            {
                ValidationMessage = "The caption of a folder cannot be empty. Please supply a caption for the folder.";
                return false;
            }
            return true;
        }
        #endregion

        #endregion
    }
}
