/*
 * Describes a context filter as a report-definition element that holds a dimension name and a
 * hierarchy name, both written as XML attributes, and raises a change notification when either one
 * changes. UpdateOrder and EntityType return fixed values and are kept out of XML, JSON and BSON
 * output. InitializeNewFilter marks an instance as new with placeholder text, Clone makes a
 * shallow copy, and Validate accepts every instance.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities
{
    using global::Pellalix.Common;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using LannoRio.Pellalix.Engine.Query.Definition;
    using System.ComponentModel;
    using System.Xml.Serialization;
    /// <summary>
    /// XmlInclude registers these two types with XmlSerializer so that it recognizes them when it
    /// builds the serializer for this class.
    /// </summary>
    [XmlInclude(typeof(DatabaseQueryDefinition))]
    [XmlInclude(typeof(QueryDefinition))]
    public class ContextFilter : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public ContextFilter()
        {
        }

        private string _dimension;
        private string _hierarchy;

        #region XmlIgnore
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 400; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.ContextFilter; } }
        #endregion
        #region Xml
        [XmlAttribute(AttributeName = "Dimension")]
        public string Dimension
        {
            get
            {
                return _dimension;
            }

            set
            {
                // String inequality compares contents, so assigning an equal value leaves the
                // field alone and raises no notification; the Hierarchy setter follows the same
                // rule.
                if (_dimension != value)
                {
                    _dimension = value;
                    RaisePropertyChanged("Dimension");
                }
            }
        }

        [XmlAttribute(AttributeName = "Hierarchy")]
        public string Hierarchy
        {
            get
            {
                return _hierarchy;
            }

            set
            {
                if (_hierarchy != value)
                {
                    _hierarchy = value;
                    RaisePropertyChanged("Hierarchy");
                }
            }
        }
        #endregion


        public void InitializeNewFilter()
        {
            Caption = "<<New Context Filter>>";
            Name = "<<New Context Filter>>";
            IsNew = true;
        }


        public object Clone()
        {
            // MemberwiseClone copies field values only, so the copy shares any reference-type
            // members with the original.
            return MemberwiseClone() as ContextFilter;
        }

        public bool Validate()
        {
            return true;
        }
    }
}
