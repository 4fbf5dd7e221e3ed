/*
 * Base for schema elements. It gives each instance an ID, holds the OLAP and database providers
 * that subclasses use for lazy loading, and tracks expansion with change notifications that tree
 * views can bind to. Providers and expansion state are kept out of XML, JSON and BSON output.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using LannoRio.Pellalix.Engine.Schemas.Database;
using LannoRio.Pellalix.Engine.Schemas.OLAP;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Schemas
{
    [Serializable]
    public class SchemaBaseElement : BaseElement
    {
        /// <summary>
        /// Shared by every subclass, so IDs increase across all element types. Cube and
        /// DisplayFolder's named constructor overwrite the value with their own counters.
        /// </summary>
        private static int Counter;
        [NonSerialized]
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        private IProvider provider;

        private IDbProvider _dbProvider;
        private bool _isExpanded;

        private string _description = string.Empty;

        public SchemaBaseElement()
        {
            ID = Counter++;
        }

        [XmlElement("CatalogName")]
        public string CatalogName { get; set; }

        [XmlElement(ElementName = "ID")]
        public int ID { get; set; }

        [XmlElement(ElementName = "Description")]
        public string Description
        {
            get
            {
                // An empty description reads as null, so callers see null for both an unset and an
                // empty description.
                if (string.IsNullOrEmpty(_description))
                {
                    return null;
                }

                return _description;
            }
            set { _description = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public IProvider Provider
        {
            get { return provider; }
            set { provider = value; }
        }



        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public IDbProvider DbProvider
        {
            get { return _dbProvider; }
            set { if (_dbProvider != value) _dbProvider = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public IDbProvider FrameworkProvider { get; set; }


        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value; 
                    RaisePropertyChanged("IsExpanded"); // also notify the treeview of IsExpanded change
                    // Members is announced only on expansion, which prompts listeners to re-read
                    // it and replace the placeholder with the loaded children; collapsing
                    // announces only IsExpanded.
                    if (_isExpanded)
                    {
                        RaisePropertyChanged("Members"); // also notify the treeview of Members change
                    }
                }

            }
        }

    }
}
