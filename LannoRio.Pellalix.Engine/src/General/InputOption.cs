/*
 * One choice with a Value and a Caption, both serialized as XML attributes. Each setter changes
 * its field only on a new value. It then raises PropertyChanged for itself and for HasValues,
 * which is computed from both fields and has no setter to raise it.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// One choice of an options input: the stored value and the caption shown for it.
    /// </summary>
    public class InputOption : INotifyPropertyChanged
    {
        private string value;
        private string caption;

        public InputOption()
        {
        }

        [XmlAttribute("Value")]
        public string Value
        {
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                    // HasValues can flip here. With a blank Caption, Value going from null to "a"
                    // turns it from false to true.
                    RaisePropertyChanged("HasValues");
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
                    RaisePropertyChanged("HasValues");
                }
            }
        }

        /// <summary>
        /// False for a blank option, one with neither value nor caption.
        /// </summary>
        [XmlIgnore]
        public bool HasValues
        {
            // Text made only of whitespace counts as blank, so Value "  " with a null Caption
            // gives false.
            get { return !string.IsNullOrWhiteSpace(value) || !string.IsNullOrWhiteSpace(caption); }
        }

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
