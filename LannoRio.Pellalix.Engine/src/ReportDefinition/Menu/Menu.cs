/*
 * Describes one menu entry as an object that is serialized to XML, JSON and BSON and that notifies
 * listeners of changes. Every setter except CopyType compares the new value with the stored field
 * and raises PropertyChanged only when they differ. Members marked XmlIgnore are run-time values
 * and are not written to XML. Copying goes through ICopyableObject: Copy builds on Clone and then
 * gives the result its own ID.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Menu
{
    using global::Pellalix.Common;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// One entry of a menu group: what it opens (a report container, a URL, an assembly, ...)
    /// and where and when it is shown. The whole menu is also kept as XML in the Menus table.
    /// </summary>
    public class Menu : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged, ICopyableObject
    {
        public Menu()
        {
            // The constructor tags the entry as a menu for copy handling. The CopyType setter
            // raises no change event, so this assignment is silent.
            CopyType = CopyableObjectType.Menu;
        }

        private string _groupID;
        private string _reportContainerID;
        private string _reportContainerCaption;
        private string _reportContainerName;
        private string _url;
        private string _assemblyUri;
        private string _assemblyStartupClass;
        private short _sortOrder;
        /// <summary>
        /// A new entry is enabled, opens a report container and has normal visibility.
        /// XmlSerializer builds the object with this constructor and sets only the attributes it
        /// finds, so a missing attribute keeps these starting values.
        /// </summary>
        private bool _enabled = true;
        private bool _isDefault;
        private MenuType _menuType = MenuType.ReportContainer;
        private MenuVisibility _menuVisibility = MenuVisibility.Normal;
        /// <summary>
        /// This stays false until access is worked out at run time.
        /// </summary>
        private bool _accessGranted;
        private CopyableObjectType _copyType;

        [XmlAttribute(AttributeName = "GroupID")]
        public string GroupID
        {
            get
            {
                return _groupID;
            }
            set
            {
                // Strings are compared by value here, so assigning equal text again raises no
                // event.
                if (_groupID != value)
                {
                    _groupID = value;
                    RaisePropertyChanged("GroupID");
                }
            }
        }

        [XmlAttribute(AttributeName = "ReportContainerID")]
        public string ReportContainerID
        {
            get
            {
                return _reportContainerID;
            }
            set
            {
                if (_reportContainerID != value)
                {
                    _reportContainerID = value;
                    RaisePropertyChanged("ReportContainerID");
                }
            }
        }

        [XmlAttribute(AttributeName = "ReportContainerCaption")]
        public string ReportContainerCaption
        {
            get
            {
                return _reportContainerCaption;
            }
            set
            {
                if (_reportContainerCaption != value)
                {
                    _reportContainerCaption = value;
                    RaisePropertyChanged("ReportContainerCaption");
                }
            }
        }

        [XmlAttribute(AttributeName = "ReportContainerName")]
        public string ReportContainerName
        {
            get
            {
                return _reportContainerName;
            }
            set
            {
                if (_reportContainerName != value)
                {
                    _reportContainerName = value;
                    RaisePropertyChanged("ReportContainerName");
                }
            }
        }

        [XmlAttribute(AttributeName = "Url")]
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    RaisePropertyChanged("Url");
                }
            }
        }

        [XmlAttribute(AttributeName = "AssemblyUri")]
        public string AssemblyUri
        {
            get
            {
                return _assemblyUri;
            }
            set
            {
                if (_assemblyUri != value)
                {
                    _assemblyUri = value;
                    RaisePropertyChanged("AssemblyUri");
                }
            }
        }

        [XmlAttribute(AttributeName = "AssemblyStartupClass")]
        public string AssemblyStartupClass
        {
            get
            {
                return _assemblyStartupClass;
            }
            set
            {
                if (_assemblyStartupClass != value)
                {
                    _assemblyStartupClass = value;
                    RaisePropertyChanged("AssemblyStartupClass");
                }
            }
        }

        [XmlAttribute(AttributeName = "SortOrder")]
        public short SortOrder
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
                    RaisePropertyChanged("SortOrder");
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

        [XmlAttribute(AttributeName = "IsDefault")]
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    RaisePropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// XmlSerializer writes the enum by member name.
        /// </summary>
        [XmlAttribute(AttributeName = "MenuType")]
        public MenuType MenuType
        {
            get
            {
                return _menuType;
            }
            set
            {
                if (_menuType != value)
                {
                    _menuType = value;
                    RaisePropertyChanged("MenuType");
                }
            }
        }

        [XmlAttribute(AttributeName = "MenuVisibility")]
        public MenuVisibility MenuVisibility
        {
            get
            {
                return _menuVisibility;
            }
            set
            {
                if (_menuVisibility != value)
                {
                    _menuVisibility = value;
                    RaisePropertyChanged("MenuVisibility");
                }
            }
        }

        #region XmlIgnore
        /// <summary>
        /// Whether the current user may open the menu; set at run time, never saved.
        /// </summary>
        [XmlIgnore]
        [BsonIgnore]
        public bool AccessGranted
        {
            // The property has no JsonIgnore, so Newtonsoft's default serialization still includes
            // it in JSON, even though it is left out of XML and BSON.
            get
            {
                return _accessGranted;
            }
            set
            {
                if (_accessGranted != value)
                {
                    _accessGranted = value;
                    RaisePropertyChanged("AccessGranted");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.Menu; } }

        /// <summary>
        /// After report containers and menu groups, which a menu refers to.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 950; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType
        {
            get
            {
                return _copyType;
            }
            set
            {
                // The value is stored without a change event because it is not part of the saved
                // state.
                _copyType = value;
            }
        }
        #endregion

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Shallow copy with the same ID.
        /// </summary>
        public Menu Clone()
        {
            // MemberwiseClone copies every field, including AccessGranted and the PropertyChanged
            // subscribers. The cast succeeds because the runtime type is Menu or a subclass.
            return MemberwiseClone() as Menu;
        }

        /// <summary>
        /// Like Clone, with a new ID.
        /// </summary>
        public object Copy()
        {
            Menu newMenu = Clone();
            // Only the ID changes. GroupID, ReportContainerID and the other targets stay the same,
            // so the copy opens the same thing as the source.
            newMenu.ID = Guid.NewGuid().ToString();
            return newMenu;
        }
    }
}
