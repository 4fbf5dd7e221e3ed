/*
 * Holds a name and a string value, both serialized as XML attributes. Each setter stores only a
 * changed value and then raises PropertyChanged with its property's name; setting an equal value
 * does nothing.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// A named value kept with an element.
    /// </summary>
    public class ExtendedProperty : INotifyPropertyChanged
    {
        private string name;
        private string value;

        public ExtendedProperty()
        {
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [XmlAttribute("Value")]
        public string Value
        {
            get { return this.value; }
            set
            {
                // this.value is the stored field and the bare value is the incoming one, so the
                // check compares the old value with the new.
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
