/*
 * Base class for named elements that can be serialized and that track edits against the values
 * they were loaded with. Each setter that changes a value calls RaisePropertyChanged. That call
 * sets IsDirty unless the property name is in GlobalConstants.PropertyIgnore or is "IsChecked",
 * and then it notifies listeners. Changing IsDirty clears the cached Status, which is worked out
 * again from IsNew and IsDirty when next read. Clearing IsDirty also copies Name, Caption and
 * Description into their Original counterparts as the new baseline. XmlIgnore, JsonIgnore and
 * BsonIgnore keep comparison and view state out of the matching serializer.
 */
using GalaSoft.MvvmLight;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common.Collections;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.General
{
    public abstract class VersionControlElement : INotifyPropertyChanged
    {
        private string _id = string.Empty;

        /// <summary>
        /// You are not allowed to specify the ID, so when no ID was specified you'll get a new one.
        /// </summary>
		[XmlAttribute("ID")]
        public string ID
        {
            get
            {
                // An empty or null ID is replaced by a new GUID on first read and stored in the
                // field, so later reads return the same value; this path writes the field directly
                // and raises no change event.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }

                return _id;
            }
            set
            {
                // An explicit assignment goes through RaisePropertyChanged, so changing the ID can
                // mark the element dirty.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        private string _caption = string.Empty;

        [XmlAttribute("Caption")]
        public virtual string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");

                    // In case there is no original caption, because it is new.
                    if (string.IsNullOrEmpty(OriginalCaption))
                    {
                        OriginalCaption = _caption;
                    }
                }
            }
        }

        private string _originalCaption = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string OriginalCaption
        {
            get
            {
                return _originalCaption;
            }
            set
            {
                // Assigns without raising a change event, so moving the baseline never marks the
                // element dirty.
                _originalCaption = value;
            }
        }

        private string _name = string.Empty;

        [XmlAttribute("Name")]
        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;

                    // Fill in Caption when there isn't one, or when the duplicated values are not yet entered.
                    if (string.IsNullOrEmpty(Caption) || Caption.StartsWith("<<"))
                    {
                        // For example, when Caption is empty, setting Name to "Sales" also sets
                        // Caption to "Sales", which fills OriginalCaption if it is empty. A
                        // caption such as "<<Sales>>" is overwritten in the same way, while any
                        // other caption is kept.
                        Caption = value;
                    }

                    // Raised after Caption has been updated, so listeners reacting to Name already
                    // see the derived caption.
                    RaisePropertyChanged("Name");

                    // In case there is no original name, because it is new.
                    if (string.IsNullOrEmpty(OriginalName))
                    {
                        // As with the caption, only an empty OriginalName is filled, which
                        // captures the first assigned name as the baseline.
                        OriginalName = _name;
                    }
                }
            }
        }

        private string _originalName = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string OriginalName
        {
            get
            {
                return _originalName;
            }
            set
            {
                _originalName = value;
            }
        }

        private string _description = string.Empty;

        [XmlAttribute("Description")]
        public virtual string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");

                    // In case there is no original description, because it is new.
                    if (string.IsNullOrEmpty(OriginalDescription))
                    {
                        // Only an empty OriginalDescription is filled, so the baseline is the
                        // first description assigned.
                        OriginalDescription = _description;
                    }
                }
            }
        }

        private string _originalDescription = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string OriginalDescription
        {
            get
            {
                return _originalDescription;
            }
            set
            {
                _originalDescription = value;
            }
        }

        /// <summary>
        /// Unlike the other string fields this one is not initialized, so Folder reads null until
        /// it is set.
        /// </summary>
        private  string _folder;

        /// <summary>
		/// Droplet path within the (sub)project in 'database', so not on the file system.
		/// </summary>
        [XmlAttribute("Folder")]
        public string Folder
        {
            get
            {
                return _folder;
            }
            set
            {
                if (_folder != value)
                {
                    _folder = value;
                    RaisePropertyChanged("Folder");
                }
            }
        }

        /// <summary>
        /// Will be true when element was loaded from the system project.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsSystemElement { get; set; }

        private bool? _systemElementNoOverride;

        /// <summary>
        /// When the value is null, IsNullable makes the XML serializer write the element as nil
        /// instead of leaving it out.
        /// </summary>
        [XmlElement(ElementName = "SystemElementNoOverride", IsNullable = true)]
        [JsonIgnore]
        [BsonIgnore]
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

        /// <summary>
        /// Number of settings in Settings File, -1 or zero doesn't matter.
        /// </summary>
        [XmlIgnore]
        public int NumberOfSettingsInSettingsEngine { get; set; } = -1;

        /// <summary>
        /// Can be hidden from visibility in view.
        /// </summary>
        private bool hidden = false;

        /// <summary>
        /// Only JSON and BSON skip this property; with no XmlIgnore, the XML serializer still
        /// writes Hidden.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public bool Hidden
        {
            get
            {
                return hidden;
            }
            set
            {
                if (hidden != value)
                {
                    hidden = value;
                    RaisePropertyChanged("Hidden");
                }
            }
        }

		private string _lastSavedBy;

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

		/// <summary>
		/// The last-saved moment is kept as a string and is never parsed here.
		/// </summary>
		private string _lastSaved;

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

		/// <summary>
		/// Last time saved in which version?
		/// </summary>
		private string _lastSaveInVersion;

        /// <summary>
        /// Externally used by export if no older version was exported.
        /// Also it is used to check if there are any newer versions of objects registered in the root-project.
        /// The version is mentioned in the VersionControlElement.LastSavedInVersion although in the case of the root part, there is no version.
        /// </summary>
		[XmlAttribute("LastSavedInVersion")]
		[JsonIgnore]
		[BsonIgnore]
		public string LastSavedInVersion
		{
			// Written to XML only, because JSON and BSON ignore it.
			get
			{
				return _lastSaveInVersion;
			}
			set
			{
				if (_lastSaveInVersion != value)
				{
					_lastSaveInVersion = value;
					RaisePropertyChanged("LastSavedInVersion");
				}
			}
		}

		private int _importOrder;

		/// <summary>
		/// Like LastSavedInVersion, this takes part in XML serialization only.
		/// </summary>
		[XmlAttribute("ImportOrder")]
        [JsonIgnore]
        [BsonIgnore]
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

        string _db1LastDate = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string DB1LastDate
        {
            get
            {

                // An empty value reads as the text "New", so callers never get an empty string
                // from this property.
                if (string.IsNullOrEmpty(_db1LastDate)) return "New";
                return _db1LastDate;
            }
            set
            {
                // There is no equality check, so every assignment raises DB1LastDate and marks the
                // element dirty unless that name is in PropertyIgnore.
                _db1LastDate = value;
                RaisePropertyChanged("DB1LastDate");
            }
        }

        string _db2LastDate = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string DB2LastDate
        {
            get
            {
                // Same rule as DB1LastDate: an empty value reads as "New".
                if (string.IsNullOrEmpty(_db2LastDate)) return "New";
                return _db2LastDate;
            }
            set
            {
                // Every assignment notifies, even when the value is unchanged.
                _db2LastDate = value;
                RaisePropertyChanged("DB2LastDate");
            }
        }

        string _db1UpdatedBy = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string DB1UpdatedBy
        {
            get
            {
                return _db1UpdatedBy;
            }
            set
            {
                // Like the DB date setters, this writes and notifies without comparing with the
                // old value.
                _db1UpdatedBy = value;
                RaisePropertyChanged("DB1UpdatedBy");
            }
        }

        string _db2UpdatedBy = string.Empty;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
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

        private bool _isChecked;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;

                    // Checking moves SystemProjectChanges to SystemProjectChangesChecked, and
                    // unchecking moves it back; any other status is left as it is.
                    if (_isChecked)
                    {
                        if (Status == PellalixBaseElementStatus.SystemProjectChanges)
                        {
                            Status = PellalixBaseElementStatus.SystemProjectChangesChecked;
                        }
                    }
                    else
                    {
                        if (Status == PellalixBaseElementStatus.SystemProjectChangesChecked)
                        {
                            Status = PellalixBaseElementStatus.SystemProjectChanges;
                        }
                    }

                    // RaisePropertyChanged excludes "IsChecked" by name, so ticking the box alone
                    // never sets IsDirty.
                    RaisePropertyChanged("IsChecked");
                }

            }
        }

        bool _showCheckbox;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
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

        bool _noLocalUpdate;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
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

        ObservableCollectionEx<ExtendedProperty> _extendedProperties;

        [XmlArray("ExtendedProperties")]
        public ObservableCollectionEx<ExtendedProperty> ExtendedProperties 
        {
            get
            {
                // The collection is created on first read, and the handlers are attached at that
                // point, so edits made through this getter still bubble up as ExtendedProperties
                // changes.
                if (_extendedProperties == null)
                {
                    _extendedProperties = new ObservableCollectionEx<ExtendedProperty>();
                    // Make sure that when the collection changes, interested party is nortified of changes too
                    _extendedProperties.CollectionChanged += ExtendedProperties_CollectionChanged;
                    _extendedProperties.PropertyChanged += ExtendedProperties_PropertyChanged;
                }
                return _extendedProperties;
            }
            set
            {
                if (_extendedProperties != value)
                {
                    // A collection assigned from outside, for example by deserialization, gets the
                    // same forwarding handlers attached.
                    _extendedProperties = value;
                    // Make sure that when the collection changes, interested party is nortified of changes too
                    _extendedProperties.CollectionChanged += ExtendedProperties_CollectionChanged;
                    _extendedProperties.PropertyChanged += ExtendedProperties_PropertyChanged;
                    RaisePropertyChanged("ExtendedProperties");
                }
            }
        }

        bool _isDirty;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    // Clearing the cached status makes the Status getter work it out again from
                    // IsNew and IsDirty, which discards an assigned value such as Checked.
                    _status = PellalixBaseElementStatus.Undefined;

                    if (!value)
                    {
                        // Clearing the flag accepts the current values as the new baseline for
                        // later comparisons.
                        OriginalName = Name;
                        OriginalCaption = Caption;
                        OriginalDescription = Description;
                    }

                    RaisePropertyChanged("IsDirty");
                    // Status is announced as well, because its derived value depends on IsDirty.
                    RaisePropertyChanged("Status");
                }
            }
        }

        bool _isNew;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                if (value != _isNew)
                {
                    // Unlike IsDirty, this does not clear _status, so a status already derived or
                    // assigned stays until IsDirty changes; the "Status" notification only prompts
                    // listeners to read it again.
                    _isNew = value;
                    RaisePropertyChanged("IsNew");
                    RaisePropertyChanged("Status");
                }
            }
        }

        private PellalixBaseElementStatus _status;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixBaseElementStatus Status
        {
            get
            {
                // The status is derived only while the cached value is Undefined. For example,
                // IsNew true with IsDirty true caches New | Edited, and IsNew true alone caches
                // New. When both flags are false the result stays Undefined, so it is worked out
                // again on every read.
                if (_status == PellalixBaseElementStatus.Undefined)
                {
                    if (IsNew && IsDirty)
                    {
                        _status = PellalixBaseElementStatus.New | PellalixBaseElementStatus.Edited;
                    }
                    else if (IsNew)
                    {
                        _status = PellalixBaseElementStatus.New;
                    }
                    else if (IsDirty)
                    {
                        _status = PellalixBaseElementStatus.Edited;
                    }
                    else
                    {
                        _status = PellalixBaseElementStatus.Undefined;
                    }
                }

                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("Status");

                    // Checked and NewEditedChecked also tick IsChecked. The IsChecked setter
                    // changes Status only for the SystemProjectChanges values, so this round trip
                    // ends after one step.
                    switch (_status)
                    {
                        case PellalixBaseElementStatus.Checked:
                        case PellalixBaseElementStatus.NewEditedChecked:
                            IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        bool _isLoaded;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            set
            {
                if (_isLoaded != value)
                {
                    _isLoaded = value;
                    RaisePropertyChanged("IsLoaded");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsDeleted { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string ValidationMessage { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string Message { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool DescriptionIsUrl
        {
            get
            {
                // An empty, relative or malformed Description yields false; only a well-formed
                // absolute URI counts.
                return Uri.IsWellFormedUriString(Description, UriKind.Absolute);
            }
        }

        /// <summary>
        /// Make sure you equalize the amount of records in this collection as Selection collection, do no remove elements directly; BUT SHUFFLE THEM.
        /// </summary>
        private ObservableCollectionEx<IPellalixBaseElement> _dependencies;

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<IPellalixBaseElement> Dependencies
        {
            get
            {
                // Dependencies is not created on demand and stays null until a collection is
                // assigned.
                return _dependencies;
            }
            set
            {
                if (value != _dependencies)
                {
                    _dependencies = value;
                    RaisePropertyChanged("Dependencies");
                }
            }
        }

        public bool HasChildrenWithStatus(PellalixBaseElementStatus status)
        {
            // Only this element's own Status is compared, and it must match exactly; no children
            // are examined. A combined New | Edited status does not match New alone.
            if (status == Status)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Has the settings from Settingsengine already been applied?
        /// </summary>
        [XmlIgnore]
        public bool SettingsEngineHasBeenApplied { get; set; }

        // Event handler to pass prop change information further on.
        private void ExtendedProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Item-level notifications from the collection are forwarded as an ExtendedProperties
            // change, which marks the element dirty unless that name is ignored.
            RaisePropertyChanged("ExtendedProperties");
        }

        // Event handler to pass prop change information further on.
        private void ExtendedProperties_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding, removing or replacing entries is reported the same way as a change to
            // ExtendedProperties.
            RaisePropertyChanged("ExtendedProperties");
        }

        /// <summary>
        /// Sends DataChanged notification.
        /// </summary>
        public void RaisePropertyChanged( string propertyName)
        {
            // Setting IsDirty here raises "IsDirty" and "Status", which call back into this
            // method. Those calls stop at once, because the IsDirty setter does nothing when the
            // value is already true.
            if (!(GlobalConstants.PropertyIgnore.Contains(propertyName) || propertyName.Equals("IsChecked")))
            {
                IsDirty = true;
            }

            // Broadcast this change to interested parties.
            if(PropertyChanged != null)
            {
                // Listeners are notified after the dirty flag has been updated, so they already
                // see IsDirty as true.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
