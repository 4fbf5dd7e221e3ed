/*
 * Holds one language entry whose settable values are written as XML attributes, and reports edits
 * through PropertyChanged. Each public setter assigns and notifies only when the value actually
 * differs. RaisePropertyChanged marks the object dirty unless the property name is listed in
 * GlobalConstants.PropertyIgnore. Status is derived from IsNew and IsDirty on first read and then
 * cached. SavedID can be written once through its setter, while SetSavedID overwrites it freely.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Pellalix.Common.Configuration
{
    public class PellalixLanguage : INotifyPropertyChanged
    {
        private string _lastSaved = string.Empty;
        private string _languageID = string.Empty;
        private string _languageName = string.Empty;

        /// <summary>
        /// NotSet means Status has not been derived yet; the next read of Status computes it.
        /// </summary>
        private PellalixBaseElementStatus _status = PellalixBaseElementStatus.NotSet;
        private bool _isNew = false;

        private bool _isEnabled = true;
        /// <summary>
        /// New instances start out both enabled and marked as the default language.
        /// </summary>
        private bool _isDefault = true;
        private string _lastSavedBy = string.Empty;
        private string _savedID = string.Empty;

        /* Main properties */
        [XmlAttribute("LanguageID")]
        public string LanguageID
        {
            get
            {
                // An empty or null ID is replaced by a placeholder and stored in the field, so
                // later reads and XML output return the placeholder. This replacement bypasses
                // RaisePropertyChanged, so it neither notifies nor marks the object dirty.
                if (string.IsNullOrEmpty(_languageID))
                {
                    _languageID = "New lang";
                }
                return _languageID;
            }
            set
            {
                // Comparing first means assigning the same value again neither raises
                // PropertyChanged nor sets IsDirty.
                if (_languageID != value)
                {
                    this._languageID = value;
                    RaisePropertyChanged("LanguageID");
                }
            }
        }

        [XmlAttribute("LanguageName")]
        public string LanguageName
        {
            get
            {
                // Same placeholder rule as LanguageID: an empty name is stored as a placeholder
                // without notifying.
                if (string.IsNullOrEmpty(_languageName))
                {
                    _languageName = "New language...";
                }
                return _languageName;
            }
            set
            {
                if (_languageName != value)
                {
                    this._languageName = value;
                    RaisePropertyChanged("LanguageName");
                }
            }
        }

        [XmlAttribute("IsEnabled")]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        [XmlAttribute("IsDefault")]
        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    RaisePropertyChanged("IsDefault");
                }
            }
        }

        [XmlAttribute("LastSavedBy")]
        public string LastSavedBy
        {
            get { return _lastSavedBy; }
            set
            {
                if (_lastSavedBy != value)
                {
                    _lastSavedBy = value;
                    RaisePropertyChanged("LastSavedBy");
                }
            }
        }

        [XmlAttribute("LastSaved")]
        public string LastSaved
        {
            get { return _lastSaved; }
            set
            {
                if (_lastSaved != value)
                {
                    _lastSaved = value;
                    RaisePropertyChanged("LastSaved");
                }
            }
        }

        public override string ToString()
        {
            // Returns the ID through its getter, so an unset ID shows as the placeholder text
            // rather than an empty string.
            return LanguageID;
        }

        #region IpellalixBaseElementBase Implementations

        [XmlIgnore]
        public PellalixBaseElementStatus Status
        {
            get
            {
                // The status is derived only while it is NotSet, and the result is then kept. For
                // example, a first read with IsNew true and IsDirty false caches New. A later edit
                // sets IsDirty, but Status still returns New until it is set back to NotSet.
                if (_status == PellalixBaseElementStatus.NotSet)
                {
                    if (IsNew && IsDirty)
                    {
                        _status = PellalixBaseElementStatus.NewAndDirty;
                    }
                    else if (IsNew)
                    {
                        _status = PellalixBaseElementStatus.New;
                    }
                    else if (IsDirty)
                    {
                        _status = PellalixBaseElementStatus.Dirty;
                    }
                    else
                    {
                        _status = PellalixBaseElementStatus.None;
                    }
                }

                return _status;
            }
            set
            {
                if (_status != value)
                {
                    // Raising "Status" also marks the object dirty unless "Status" is in the
                    // ignore list.
                    this._status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        [XmlIgnore]
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                // Unlike the other setters, this one raises no event and does not touch IsDirty.
                if (value != _isNew)
                {
                    _isNew = value;
                }

            }
        }

        [XmlIgnore]
        public bool IsDirty { get; set; }
        [XmlIgnore]
        public bool IsDeleted { get; set; }

        [XmlIgnore]
        public string SavedID {get{return _savedID;}set{if(string.IsNullOrEmpty(_savedID))_savedID = value;}}
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected void RaisePropertyChanged(string propertyName)
        {

            // The dirty flag is set before handlers run, so subscribers already see IsDirty as
            // true.
            if (GlobalConstants.PropertyIgnore.Contains(propertyName) == false)
            {
                IsDirty = true;
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        private void _queryConnectionProperties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ConnectionProperties");
            // IsDirty is set again here, so a collection change marks the object dirty even if
            // "ConnectionProperties" is on the ignore list.
            IsDirty = true;
        }

        private void ConnectionProperiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Inner changes to ignored property names are dropped entirely. Any other change is
            // forwarded as a "ConnectionProperties" change and forces IsDirty.
            if (GlobalConstants.PropertyIgnore.Contains(e.PropertyName) == false)
            {
                RaisePropertyChanged("ConnectionProperties");
                IsDirty = true;
            }
        }

        public void SetSavedID(string id)
        {
            // Overwrites unconditionally, bypassing the write-once rule of the SavedID setter.
            _savedID = id;
        }

        public object Clone()
        {
            // This is a shallow copy that includes the PropertyChanged delegate field, so the
            // clone starts with the same subscribers as the original.
            return (this.MemberwiseClone());
        }

    }
}
