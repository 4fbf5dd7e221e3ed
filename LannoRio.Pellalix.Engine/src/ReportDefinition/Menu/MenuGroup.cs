/*
 * Models a group of menus with display, ordering and rotation settings, each exposed as a property
 * that raises a change notification only when its value changes. The Menus collection is created
 * on first read and wired so that changes to it are reported as a change of "Menus" on the group
 * itself. This lets a listener on the group track edits made inside it. AccessGranted and Validate
 * both walk the menus, and Clone builds a new group by copying the settings and cloning each menu.
 * The entity type, update order and deleted-menu list are marked to be skipped by XML, JSON and
 * BSON.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Menu
{
    using global::Pellalix.Common;
    using global::Pellalix.Common.Collections;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class MenuGroup : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public MenuGroup()
        {
            
        }

        /// <summary>
        /// Stays null until the Menus getter first runs; that getter creates the collection and
        /// attaches the forwarding handlers.
        /// </summary>
        private ObservableCollectionEx<Menu> _menus = null;

        private MenuGroupType _menuGroupType = MenuGroupType.Standard;
        private int _sortOrder;
        private bool _enabled = true;
        private bool _exposeInHeader;
        /// <summary>
        /// Defaults for a new group: rotation on with a duration of 60, per-entry refresh and
        /// manual navigation off, and a refresh interval of 0.
        /// </summary>
        private bool automaticRotation = true;
        private int automaticRotationDuration = 60;
        private bool automaticRefreshEachEntry = false;
        private bool manualNavigationEnabled = false;
        private int refreshReportInterval;

        [XmlArray("Menus")]
        public ObservableCollectionEx<Menu> Menus
        {
            get
            {
                // Because of this lazy creation, read-only callers such as AccessGranted, Validate
                // and Clone always get a non-null, wired collection; assigning null through the
                // setter makes the next read create a fresh empty one.
                if (this._menus == null)
                {
                    _menus = new ObservableCollectionEx<Menu>();
                    this._menus.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this._menus_CollectionChanged);
                    this._menus.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.MenuGroup_PropertyChanged);
                }

                return _menus;
            }
            set
            {
                if (this._menus != value)
                {
                    this._menus = value;
                    this.RaisePropertyChanged("Menus");
                }
            }
        }

        /// <summary>
        /// Property changes coming from the collection are forwarded as "Menus" unless the property
        /// name is in GlobalConstants.PropertyIgnore, in which case the event is dropped.
        /// </summary>
        void MenuGroup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                this.RaisePropertyChanged("Menus");
            }
        }

        /// <summary>
        /// Any add, remove, replace, move or reset on the collection is reported as a change of
        /// "Menus", without filtering.
        /// </summary>
        void _menus_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("Menus");
        }

        [XmlAttribute(AttributeName = "MenuGroupType")]
        public MenuGroupType MenuGroupType
        {
            get
            {
                return _menuGroupType;
            }
            set
            {
                if (_menuGroupType != value)
                {
                    _menuGroupType = value;
                    this.RaisePropertyChanged("MenuGroupType");
                }
            }
        }

        [XmlAttribute(AttributeName = "SortOrder")]
        public int SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                if (_sortOrder != value)
                {
                    _sortOrder = value;
                    this.RaisePropertyChanged("SortOrder");
                }
            }
        }

        [XmlAttribute(AttributeName = "Enabled")]
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged("Enabled");
                }
            }
        }

        [XmlAttribute(AttributeName = "AccessGranted")]
        public bool AccessGranted
        {
            get
            {
                // Returns true as soon as one menu grants access, checking in collection order; an
                // empty group yields false. There is no setter, so the value always follows the
                // current menus.
                foreach (Menu m in Menus)
                    if (m.AccessGranted)
                        return true;
                return false;
            }
        }

        [XmlAttribute(AttributeName = "ExposeInHeader")]
        public bool ExposeInHeader
        {
            get
            {
                return _exposeInHeader;
            }
            set
            {
                if (_exposeInHeader != value)
                {
                    _exposeInHeader = value;
                    RaisePropertyChanged("ExposeInHeader");
                }
            }
        }

        [XmlAttribute(AttributeName = "AutomaticRotation")]
        public bool AutomaticRotation
        {
            get
            {
                return this.automaticRotation;
            }
            set
            {
                if (this.automaticRotation != value)
                {
                    this.automaticRotation = value;
                    RaisePropertyChanged("AutomaticRotation");
                }
            }
        }

        [XmlAttribute(AttributeName = "AutomaticRotationDuration")]
        public int AutomaticRotationDuration
        {
            get
            {
                return this.automaticRotationDuration;
            }
            set
            {
                if (this.automaticRotationDuration != value)
                {
                    this.automaticRotationDuration = value;
                    RaisePropertyChanged("AutomaticRotationDuration");
                }
            }
        }

        [XmlAttribute(AttributeName = "AutomaticRefreshEachEntry")]
        public bool AutomaticRefreshEachEntry
        {
            get
            {
                return this.automaticRefreshEachEntry;
            }
            set
            {
                if (this.automaticRefreshEachEntry != value)
                {
                    this.automaticRefreshEachEntry = value;
                    RaisePropertyChanged("AutomaticRefreshEachEntry");
                }
            }
        }

        [XmlAttribute(AttributeName = "ManualNavigationEnabled")]
        public bool ManualNavigationEnabled
        {
            get
            {
                return this.manualNavigationEnabled;
            }
            set
            {
                if (this.manualNavigationEnabled != value)
                {
                    this.manualNavigationEnabled = value;
                    RaisePropertyChanged("ManualNavigationEnabled");
                }
            }
        }

        [XmlAttribute(AttributeName = "RefreshReportInterval")]
        public int RefreshReportInterval
        {
            get
            {
                return this.refreshReportInterval;
            }
            set
            {
                if (this.refreshReportInterval != value)
                {
                    this.refreshReportInterval = value;
                    RaisePropertyChanged("RefreshReportInterval");
                }
            }
        }

        #region XmlIgnore
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.Menu; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 900; } }

        /// <summary>
        /// Kept out of every serialized form and starts empty; Clone does not copy it, so a cloned
        /// group begins with no entries here.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<Menu> DeletedMenus = new List<Menu>();
        #endregion

        /// <summary>
        /// Puts placeholder text in both Caption and Name and flags the group as new; all other
        /// settings keep their field defaults.
        /// </summary>
        public void InitializeNewMenuGroup()
        {
            Caption = "<<New Menu>>";
            Name = "<<New Menu>>";
            IsNew = true;
        }

        public bool Validate()
        {
            // Stops at the first menu that fails and copies that menu's ValidationMessage onto the
            // group, so only the first problem is reported; an empty group is valid.
            foreach (Menu menu in Menus)
            {
                if (!menu.Validate())
                {
                    this.ValidationMessage = menu.ValidationMessage;
                    return false;
                }
            }
            return true;
        }

        public MenuGroup Clone()
        {
            // Starts from a fresh group, so the assignments below go through the setters and raise
            // notifications on the new object for every value that differs from its default.
            MenuGroup newMenuGroup = new MenuGroup();

            newMenuGroup.Caption = this.Caption;
            newMenuGroup.Description = this.Description;
            newMenuGroup.Enabled = this.Enabled;
            newMenuGroup.Folder = this.Folder;
            // The ID is copied as is, so the clone carries the same identifier as the source.
            newMenuGroup.ID = this.ID;
            newMenuGroup.MenuGroupType = this.MenuGroupType;
            newMenuGroup.SortOrder = this.SortOrder;
            newMenuGroup.ExposeInHeader = this.ExposeInHeader;
            newMenuGroup.AutomaticRotation = this.AutomaticRotation;
            newMenuGroup.AutomaticRotationDuration = this.AutomaticRotationDuration;
            newMenuGroup.AutomaticRefreshEachEntry = this.AutomaticRefreshEachEntry;
            newMenuGroup.ManualNavigationEnabled = this.ManualNavigationEnabled;
            newMenuGroup.RefreshReportInterval = this.RefreshReportInterval;

            // Each menu is cloned through Menu.Clone rather than shared, and each Add to the new
            // group's lazily created collection raises "Menus" on the new group.
            foreach (Menu menu in this.Menus)
            {
                newMenuGroup.Menus.Add(menu.Clone());
            }

            return newMenuGroup;
        }
    }
}
