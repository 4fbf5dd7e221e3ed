/*
 * Records customizations for one element, identified by an id and an entity type, as a collection
 * of name/value pairs. Customization and CustomizationPair both raise PropertyChanged when a
 * property setter receives a different value. The pair collection is created on first read and
 * hooked to a change handler whose body is empty, so edits to the collection produce no
 * notification on the owning Customization.
 */
using System.Collections.Specialized;
using Pellalix.Common.Collections;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup
{
    public class Customization : System.ComponentModel.INotifyPropertyChanged
    {
        private string _elementId=null;
        private PellalixEntityType _elementType;
        private ObservableCollectionEx<CustomizationPair> _customizations=null;
        public string ElementId
        {
            get { return _elementId; }
            set
            {
                if (value != _elementId)
                {
                    this._elementId = value;
                    this.RaisePropertyChanged("ElementId");
                }
            }
        }
        public PellalixEntityType ElementType
        {
            get { return _elementType; }
            set
            {
                if (value != _elementType)
                {
                    this._elementType = value;
                    this.RaisePropertyChanged("ElementType");
                }
            }
        }
        public ObservableCollectionEx<CustomizationPair> Customizations
        {
            get 
            {
                
                // Created lazily, so the getter does not return null.
                if (_customizations == null) 
                {
                    _customizations = new ObservableCollectionEx<CustomizationPair>();
                    _customizations.CollectionChanged += new NotifyCollectionChangedEventHandler(_customizations_CollectionChanged);
                }
                return _customizations; 
            
            }
            set
            {
                // The casts force a reference comparison even if the collection type defines its
                // own ==. Replacing the collection raises no PropertyChanged.
                if ((object)value != (object)_customizations)
                {
                    _customizations = value;
                    _customizations.CollectionChanged += new NotifyCollectionChangedEventHandler(_customizations_CollectionChanged);
                }
               
            }
        }

        /// <summary>
        /// Empty body: adding, removing or replacing pairs produces no notification from
        /// Customization.
        /// </summary>
        void _customizations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// Public, so outside code can raise a change for any property name.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public class CustomizationPair : System.ComponentModel.INotifyPropertyChanged
    {
        private string _name;
        private object _value;
        public CustomizationPair() { }
        public string Name
        {
            get { return _name; }
            set
            {
                // Strings compare by content here, unlike Value below.
                if (value != _name)
                {
                    this._name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        public object Value
        {
            get { return _value; }
            set
            {
                // Both sides are object, so != compares references. Assigning a newly boxed 5 over
                // a stored boxed 5 counts as a change and raises again, as do two equal strings
                // that are separate instances.
                if (value != _value)
                {
                    this._value = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
