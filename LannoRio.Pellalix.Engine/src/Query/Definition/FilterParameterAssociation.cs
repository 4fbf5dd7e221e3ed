using System;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;
using MongoDB.Bson.Serialization.Attributes;
using LannoRio.Pellalix.Engine.Query;


namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// Describes the associations between filters and parameters.
    /// </summary>
    public class FilterParameterAssociation : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterParameterAssociation"/> class.
        /// </summary>
        public FilterParameterAssociation() { }
        #region Properties
        /// <summary>
        /// Gets or sets the ID of the filter.
        /// </summary>
        /// <value>The ID of the filter.</value>
        [XmlAttribute("FilterID")]
        public string FilterID { get; set; }
        /// <summary>
        /// Gets or sets the ID of the parameter.
        /// </summary>
        /// <value>The ID of the parameter.</value>
        [XmlAttribute("ParameterID")]
        public string ParameterID { get; set; }
        /// <summary>
        /// Gets or sets the type of the link.
        /// </summary>
        /// <value>The type of the link.</value>
        [XmlAttribute("KeyLink")]
        public string KeyLink { get; set; }
        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>The level.</value>
        [XmlAttribute("Level")]
        public int Level { get; set; }
        #endregion
        #region INotifyPropertyChanged members
        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so raising is skipped rather than
            // throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region ICloneable Members
        /// <summary>
        /// Creates a new <see cref="T:System.Object"/> that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Shallow copy: every member is a string or an int, so the copy shares no mutable data
            // with the original. The event's backing field is copied too, so the clone starts with
            // the same subscribers.
            return this.MemberwiseClone();
        }
        #endregion
    }

}
