/*
 * Versioned document-type element with one Category property, written as an XML attribute.
 * EntityType and UpdateOrder are fixed getters that XML, JSON and BSON serialization all skip, so
 * those serializers never write them.
 */
using System;
using System.Xml.Serialization;
using Pellalix.Common;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.General
{
    public class DocType : VersionControlElement, IPellalixBaseElement
    {
        private String id = String.Empty;
        private String name = String.Empty;
        private String description = String.Empty;
        private string category = "";

        public DocType()
        {
        }

        [XmlAttribute("Category")]
        public string Category { get { return category; } set {
                // The value is compared before it is assigned, so setting the same category twice
                // raises only one notification.
                if (category != value) { category = value; RaisePropertyChanged("Category"); } } }

        [XmlIgnore()]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get { return PellalixEntityType.DocType; }
        }

        [XmlIgnore()]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            get { return 100; }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public Boolean Validate()
        {
            return true;
        }
    }
}
