/*
 * Holds a custom filter's value count and up to two default strings as XML attributes, raising
 * PropertyChanged whenever a setter stores a different value. GetDefaultValue turns a value number
 * into the matching stored default.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities
{
    using System.ComponentModel;
    using System.Xml.Serialization;
    /// <summary>
    /// How many values (Value01, Value02) a custom filter takes, and the default of each, as
    /// CustomFilterDefault keeps them in a query.
    /// </summary>
    public class CustomFilterProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// Both defaults start as null, so XmlSerializer leaves the DefaultValue attributes out
        /// until one is set. NumberOfValues starts at 0.
        /// </summary>
        private int _numberOfValues;
        private string _defaultValue1;
        private string _defaultValue2;

        public CustomFilterProperties()
        {
        }

        [XmlAttribute(AttributeName = "NumberOfValues")]
        public int NumberOfValues
        {
            get
            {
                return _numberOfValues;
            }

            set
            {
                if (_numberOfValues != value)
                {
                    _numberOfValues = value;
                    RaisePropertyChanged("NumberOfValues");
                }
            }
        }

        [XmlAttribute(AttributeName = "DefaultValue1")]
        public string DefaultValue1
        {
            get
            {
                return _defaultValue1;
            }

            set
            {
                if (_defaultValue1 != value)
                {
                    _defaultValue1 = value;
                    RaisePropertyChanged("DefaultValue1");
                }
            }
        }

        [XmlAttribute(AttributeName = "DefaultValue2")]
        public string DefaultValue2
        {
            get
            {
                return _defaultValue2;
            }

            set
            {
                if (_defaultValue2 != value)
                {
                    _defaultValue2 = value;
                    RaisePropertyChanged("DefaultValue2");
                }
            }
        }

        /// <summary>
        /// The default of value 1 or 2; null for any other number.
        /// </summary>
        public string GetDefaultValue(int valueNumber)
        {
            // NumberOfValues is not consulted here: with NumberOfValues set to 1, a call with 2
            // still returns DefaultValue2.
            switch (valueNumber)
            {
                case 1:
                    return DefaultValue1;
                case 2:
                    return DefaultValue2;
                default:
                    return null;
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
