using System;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// Defines a User Filter
    /// </summary>
    public class CustomFilterDefault : QueryDefinitionBaseElement
    {
        /// <summary>
        /// The filter id attribute
        /// </summary>
        public string _filterID;
        private string _filterName;
        private string _defaultValue1;
        private string _defaultValue2;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFilterDefault"/> class.
        /// </summary>
        public CustomFilterDefault()
        {
            // XmlSerializer also calls this parameterless constructor, so deserialized filters get
            // the same source type and image key.
            SourceType = ElementSourceType.CustomFilter;
            ImageKey = "Custom_Filter_16";
        }

        /// <summary>
        /// Gets or sets the ID of the filter.
        /// </summary>
        /// <value>The ID of the filter.</value>
        [XmlAttribute("FilterID")]
        public string FilterID
        {
            get { return _filterID; }
            set
            {
                // Assigning an equal value raises no notification. String inequality compares
                // text, so a different string instance with the same characters counts as
                // unchanged. The other setters follow the same rule.
                if (value != _filterID)
                {
                    _filterID = value;
                    RaisePropertyChanged("FilterID");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the filter.
        /// </summary>
        /// <value>The name of the filter.</value>
        [XmlAttribute("FilterName")]
        public string FilterName
        {
            get { return _filterName; }
            set
            {
                if (value != _filterName)
                {
                    _filterName = value;
                    RaisePropertyChanged("FilterName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default value1.
        /// </summary>
        /// <value>The default value1.</value>
        [XmlAttribute("DefaultValue1")]
        public string DefaultValue1
        {
            get { return _defaultValue1; }
            set
            {
                if (value != _defaultValue1)
                {
                    _defaultValue1 = value;
                    RaisePropertyChanged("DefaultValue1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default value2.
        /// </summary>
        /// <value>The default value2.</value>
        [XmlAttribute("DefaultValue2")]
        public string DefaultValue2
        {
            get { return _defaultValue2; }
            set
            {
                if (value != _defaultValue2)
                {
                    _defaultValue2 = value;
                    RaisePropertyChanged("DefaultValue2");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance uses default value2.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance uses default value2; otherwise, <c>false</c>.
        /// </value>
        public bool UsesDefaultValue2
        {
            get
            {
                // Depends only on UniqueName, not on whether DefaultValue2 is set. The match is
                // ordinal and case-sensitive, so "value02" does not count. A null UniqueName
                // throws here.
                return this.UniqueName.Contains("VALUE02");
            }
        }

        /// <summary>
        /// The summary informations for this filter
        /// </summary>
        [XmlIgnore]
        public string Summary
        { get { return "TBD"; } }

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // The setters above raise this event when a value actually changes.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        #region ICloneable Members

        /// <summary>
        /// Creates a new <see cref="T:System.Object"/> that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public new object Clone()
        {
            // "new" hides the inherited Clone, so a caller holding this object as
            // QueryDefinitionBaseElement gets the base version instead. The copy is shallow, and
            // the clone keeps the original's subscriber list.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
