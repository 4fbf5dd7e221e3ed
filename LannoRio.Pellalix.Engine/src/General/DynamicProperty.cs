/*
 * Keeps three strings, Name, Caption and Value, which XML serialization writes as attributes of
 * one element. Each setter stores a value only when it differs from the one held, and then raises
 * PropertyChanged with that property's name so that bound editors update.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// A named value an element takes from its data at run time; the designer adds it by name
    /// with a caption and an empty value.
    /// </summary>
    public class DynamicProperty : INotifyPropertyChanged
    {
        private string name;
        private string caption;
        private string value;

        public DynamicProperty()
        {
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set
            {
                // String inequality compares content, so setting the same text again raises
                // nothing, and neither does setting null over null.
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return caption; }
            set
            {
                if (caption != value)
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        [XmlAttribute("Value")]
        public string Value
        {
            // The field is reached through this because the setter's own parameter is also called
            // value.
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Nothing is raised when no handler is attached, and the name is passed on unchecked.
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
