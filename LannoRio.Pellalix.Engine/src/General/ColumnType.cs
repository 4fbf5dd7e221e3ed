/*
 * Versioned column-type element that stores a Category, written as an XML attribute, and answers
 * the IPellalixBaseElement members with fixed values. EntityType and UpdateOrder are computed
 * getters that XML, JSON and BSON serialization all skip, so they are never written or read back.
 */
using System;
using System.Xml.Serialization;
using Pellalix.Common;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.General
{
    public class ColumnType : VersionControlElement, IPellalixBaseElement
    {
        private String id = String.Empty;
        private String name = String.Empty;
        private String description = String.Empty;
        private string category = "";


        public ColumnType()
        {
        }

        [XmlAttribute("Category")]
        public string Category { get { return category; } set {
                if (category != value) { category = value; RaisePropertyChanged("Category"); } } }

        [XmlIgnore()]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get { return PellalixEntityType.ColumnType; }
        }

        [XmlIgnore()]
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            // Fixed value 100, the same as in DocType and EmailTemplate.
            get { return 100; }
        }

        /// <summary>
        /// Always returns true, because no field is checked.
        /// </summary>
        public Boolean Validate()
        {
            return true;
        }
    }
}
