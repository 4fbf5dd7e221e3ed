/*
 * Model a system color, its per-role color entries and a bare text style as change-notifying
 * elements that serialize to XML, JSON and BSON. A SystemColor creates its collection of
 * SystemColorRole entries on first use and listens to it, so adding, removing or editing entries
 * raises Status and FilteredSystemColorRoles on the color. The color's RolesList is pushed into
 * every role it already holds and into the first item of each later add. Validate uses those lists
 * to look up the Role behind a duplicated user role ID. Start and end colors mirror each other
 * while one side is still empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;



namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// Color element keyed by ColorID. Caption and Description are derived from ColorID and
    /// ColorDescription, and ToString joins them; for example, ID 7 with description "Warning"
    /// gives "7 - Warning".
    /// </summary>
    public class SystemColor : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public SystemColor()
        {
        }

        #region PublicProperties

        /// <summary>
        /// Changing the ID raises both "ID" and "ColorID", so bindings on the base ID name refresh
        /// too. Assigning the current value raises nothing.
        /// </summary>
        [XmlAttribute("ColorID")]
        [JsonProperty("colorId")]
        public Int16 ColorID
        {
            get { return _colorID; }
            set
            {
                if (_colorID != value)
                {
                    _colorID = value;
                    RaisePropertyChanged(@"ID");
                    RaisePropertyChanged(@"ColorID");
                }
            }
        }

        /// <summary>
        /// Kept in XML only, because JSON and BSON skip it. It also supplies Description.
        /// </summary>
        [XmlAttribute("ColorDescription")]
        [JsonIgnore]
        [BsonIgnore]
        public string ColorDescription
        {
            get { return _colorDescription; }
            set
            {
                if (_colorDescription != value)
                {
                    _colorDescription = value;
                    RaisePropertyChanged(@"ColorDescription");
                }
            }
        }

        /// <summary>
        /// Serialized to JSON as colorLight. While EndColor is still the empty string, a non-empty
        /// start value is copied into it: setting "#FF0000" on a fresh color makes both colors
        /// "#FF0000". The nested EndColor set does not bounce back, because StartColor is no longer
        /// empty by then.
        /// </summary>
        [XmlAttribute("StartColor")]
        [JsonProperty(PropertyName = "colorLight")]
        public string StartColor
        {
            get { return _startColor; }
            set
            {
                if (_startColor != value)
                {
                    _startColor = value;
                    RaisePropertyChanged(@"StartColor");
                    
                    if (EndColor == string.Empty && !string.IsNullOrEmpty(_startColor))
                    {
                        EndColor = _startColor;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of StartColor, serialized to JSON as colorDark. A non-empty value fills
        /// StartColor only while StartColor is exactly the empty string, so a null StartColor is
        /// left alone.
        /// </summary>
        [XmlAttribute("EndColor")]
        [JsonProperty(PropertyName = "colorDark")]
        public string EndColor
        {
            get { return _endColor; }
            set
            {
                if (_endColor != value)
                {
                    _endColor = value;
                    RaisePropertyChanged(@"EndColor");

                    if (StartColor == string.Empty && !string.IsNullOrEmpty(_endColor))
                    {
                        StartColor = _endColor;
                    }
                }
            }
        }
        /// <summary>
        /// Created on first read, so a fresh object never returns null here. The instance
        /// subscribes to both collection changes and property changes, which the private handlers
        /// turn into Status and FilteredSystemColorRoles notifications.
        /// </summary>
        [XmlElement("SystemColorRoles")]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<SystemColorRole> SystemColorRoles
        {
            get
            {
                if (_systemColorRoles == null)
                {
                    _systemColorRoles = new ObservableCollectionEx<SystemColorRole>();
                    _systemColorRoles.CollectionChanged += _roles_CollectionChanged;
                    _systemColorRoles.PropertyChanged += _roles_PropertyChanged;
                }
                return _systemColorRoles;
            }
            // Assigning the same instance returns early, so handlers are not attached twice. A
            // different collection is wired to the same handlers before the notifications go out.
            set
            {
                if (_systemColorRoles == value)
                {
                    return;
                }
                _systemColorRoles = value;
                _systemColorRoles.CollectionChanged += _roles_CollectionChanged;
                _systemColorRoles.PropertyChanged += _roles_PropertyChanged;
                RaisePropertyChanged(@"SystemColorRoles");
                RaisePropertyChanged(@"FilteredSystemColorRoles");
            }
        }

        /// <summary>
        /// Builds a new collection on every read and drops roles whose Status is ToDelete. Adding
        /// to or removing from the returned collection does not change SystemColorRoles.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollection<SystemColorRole> FilteredSystemColorRoles => SystemColorRoles?.Where(p => p.Status != PellalixBaseElementStatus.ToDelete).ToObservableCollection();

        #endregion

        #region IDisplayNameAndDescription

        /// <summary>
        /// The display name is ColorID as text (12 gives "12"). The setter discards the value, so
        /// Caption can't be set directly.
        /// </summary>
        [XmlAttribute("Caption")]
        public override string Caption
        {
            get { return ColorID.ToString(); }
            set { return; }
        }

        /// <summary>
        /// Reads through to ColorDescription, and assignments are ignored.
        /// </summary>
        [XmlAttribute("Description")]
        public override string Description
        {
            get { return ColorDescription; }
            set { return; }
        }

        #endregion

        #region IPellalixBaseElement

        /// <summary>
        /// Setting the list also pushes it into each role already in SystemColorRoles, creating the
        /// collection if needed. Every current role then resolves Roles from the same list.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public List<Role> RolesList
        {
            get { return _rolesList; }
            set
            {
                _rolesList = value;
                foreach (SystemColorRole scr in SystemColorRoles)
                    scr.RolesList = value;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType => PellalixEntityType.SystemColor;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder => 100;

        /// <summary>
        /// Fails when two non-deleted roles with different ColorRoleIDs share one UserRoleID. For
        /// example, entries (ColorRoleID 1, "admin") and (2, "admin") make the first iteration find
        /// the second, set a ValidationMessage naming "admin" and return false. Entries with equal
        /// ColorRoleIDs are not compared against each other, and an empty list passes.
        /// </summary>
        public bool Validate()
        {

            // We only check that the same user roles don't appear multiple times in the roles.

            foreach (SystemColorRole scur in FilteredSystemColorRoles)
            {
                // FilteredSystemColorRoles is rebuilt here for each outer item, so the search only
                // sees roles not marked ToDelete.
                SystemColorRole existsAlready = FilteredSystemColorRoles.Where(p => p.UserRoleID == scur.UserRoleID && p.ColorRoleID != scur.ColorRoleID).FirstOrDefault();
                if (existsAlready != null)
                {
                    //find the role
                    Role role = existsAlready.RolesList.Where(p => p.RoleId == existsAlready.UserRoleID).FirstOrDefault();
                    // Either branch puts the duplicated user role ID into the message. The first
                    // branch takes it from the matched Role in the duplicate's RolesList.
                    if (role != null)
                    {
                        ValidationMessage = "Cannot save a color when the same user role apperas more than one time. Check the colors with user role: " + role.RoleId + ".";
                    }
                    else
                    {
                        ValidationMessage = "Cannot save a color when the same user role apperas more than one time. Check the colors with user role: " + existsAlready.UserRoleID + ".";
                    }
                    return false;
                }

            }

            return true;
        }

        #endregion

        #region IVersionControlElement

        /// <summary>
        /// MemberwiseClone gives a shallow copy, so the clone shares the original's
        /// SystemColorRoles collection and RolesList rather than copies of them.
        /// </summary>
        public Object Clone()
        {
            SystemColor clonedSystemColor = this.MemberwiseClone() as SystemColor;

            if (clonedSystemColor != null)
                return clonedSystemColor;
            else
                return null;
        }


        #endregion

        #region Methods

        public override string ToString()
        {
            return this.Caption + " - " + this.Description;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Only the first item of an add event receives this color's RolesList. Removals and resets
        /// skip that step but still raise Status and FilteredSystemColorRoles, so views re-filter.
        /// </summary>
        private void _roles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] != null)
            {
                SystemColorRole scr = e.NewItems[0] as SystemColorRole;
                if (scr != null)
                {
                    scr.RolesList = this.RolesList;
                }
            }
            RaisePropertyChanged("Status");
            RaisePropertyChanged("FilteredSystemColorRoles");
        }

        /// <summary>
        /// Any property change reported by the collection re-announces Status and the filtered
        /// view, which depends on each role's Status.
        /// </summary>
        private void _roles_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Status");
            RaisePropertyChanged("FilteredSystemColorRoles");
        }

        #endregion

        #region Locals

        /// <summary>
        /// The text fields start as the empty string, not null. The start/end mirroring only fires
        /// against exactly empty, so these initial values let the first color set fill both.
        /// </summary>
        private Int16 _colorID;
        private string _colorDescription = string.Empty;
        private string _startColor = string.Empty;
        private string _endColor = string.Empty;

        /// <summary>
        /// Backing store for SystemColorRoles. It stays null until the getter or setter runs.
        /// </summary>
        private ObservableCollectionEx<SystemColorRole> _systemColorRoles;

        private List<Role> _rolesList;

        #endregion
    }

    /// <summary>
    /// One color entry tied to a user role. SystemColor.Validate rejects two of these that share a
    /// UserRoleID.
    /// </summary>
    public class SystemColorRole : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public SystemColorRole()
        {
        }

        #region PublicProperties
        /// <summary>
        /// Raises "ID" as well. ColorRoleID is also what tells entries apart in
        /// SystemColor.Validate.
        /// </summary>
        [XmlAttribute("ColorRoleID")]
        public Int16 ColorRoleID
        {
            get { return _colorRoleID; }
            set
            {
                if (_colorRoleID != value)
                {
                    _colorRoleID = value;
                    RaisePropertyChanged(@"ID");
                    RaisePropertyChanged(@"ColorRoleID");
                }
            }
        }

        [XmlAttribute("ColorID")]
        public Int16 ColorID
        {
            get { return _colorID; }
            set
            {
                if (_colorID != value)
                {
                    _colorID = value;
                    RaisePropertyChanged(@"ID");
                    RaisePropertyChanged(@"ColorID");
                }
            }
        }

        /// <summary>
        /// Same mirroring as SystemColor.StartColor, except that any new value, null included, is
        /// copied to EndColor while EndColor is exactly empty.
        /// </summary>
        [XmlAttribute("StartColor")]
        public string StartColor
        {
            get { return _startColor; }
            set
            {
                if (_startColor != value)
                {
                    _startColor = value;
                    RaisePropertyChanged(@"StartColor");
                    if (this.EndColor == string.Empty)
                    {
                        this.EndColor = _startColor;
                    }
                }
            }
        }

        /// <summary>
        /// Copies its new value into StartColor while StartColor is exactly empty, null included.
        /// </summary>
        [XmlAttribute("EndColor")]
        public string EndColor
        {
            get { return _endColor; }
            set
            {
                if (_endColor != value)
                {
                    _endColor = value;
                    RaisePropertyChanged(@"EndColor");
                    if (this.StartColor == string.Empty)
                    {
                        this.StartColor = _endColor;
                    }
                }
            }
        }

        [XmlAttribute("UserRoleID")]
        public string UserRoleID
        {
            get { return _userRoleID; }
            set
            {
                if (_userRoleID != value)
                {
                    _userRoleID = value;
                    RaisePropertyChanged(@"UserRoleID");
                }
            }
        }


        /// <summary>
        /// Not serialized. Choosing a Role copies its RoleId into UserRoleID, while setting null
        /// leaves UserRoleID as it was.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Role SelectedRole
        {
            get { return selectedRole; }
            set
            {
                if (selectedRole == value)
                    return;

                selectedRole = value;
                if (selectedRole != null && UserRoleID != selectedRole.RoleId)
                {
                    UserRoleID = selectedRole.RoleId;
                }

                RaisePropertyChanged(@"SelectedRole");
            }
        }
        #endregion

        #region IPellalixBaseElement

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType => PellalixEntityType.SystemColorRole;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder => 100;

        /// <summary>
        /// Supplied by the owning SystemColor. SystemColor.Validate reads it to find the Role for a
        /// duplicated UserRoleID.
        /// </summary>
        public List<Role> RolesList { get; set; }

        /// <summary>
        /// Always true, because the checks on roles live in SystemColor.Validate.
        /// </summary>
        public bool Validate()
        {
            return true;
        }

        #endregion

        #region IVersionControlElement

        /// <summary>
        /// Shallow copy, so the SelectedRole and RolesList references are shared with the original.
        /// </summary>
        public Object Clone()
        {
            SystemColorRole clonedSystemColorRole = this.MemberwiseClone() as SystemColorRole;

            if (clonedSystemColorRole != null)
                return clonedSystemColorRole;
            else
                return null;
        }

        #endregion

        #region Locals

        private Int16 _colorRoleID;
        private Int16 _colorID;

        Role selectedRole;

        #region AdditionalProperties

        private string _startColor = string.Empty;
        private string _endColor = string.Empty;
        private string _userRoleID = string.Empty;

        #endregion

        #endregion
    }

    /// <summary>
    /// Only identifies itself as a TextStyle with update order 100, and its Validate accepts every
    /// instance.
    /// </summary>
    public class TextStyle : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {

        private string id = string.Empty;

        private string name = string.Empty;

        private string description = string.Empty;

        public TextStyle()
        {
        }

        #region IPellalixBaseElement

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType => PellalixEntityType.TextStyle;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder => 100;

        public bool Validate()
        {
            return true;
        }

        #endregion

    }
}
