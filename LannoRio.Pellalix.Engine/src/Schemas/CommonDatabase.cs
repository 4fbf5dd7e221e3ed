using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Schemas
{
    /// <summary>
    /// Base of the OLAP and the relational database nodes: the server they live on, their type
    /// and their child nodes.
    /// </summary>
    [Serializable]
    public class CommonDatabase : SchemaBaseElement
    {
        private string _dataSource;
        private ServerTypes _databaseType;

        public CommonDatabase()
        {
        }

        [XmlElement("DataSource")]
        public string DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    RaisePropertyChanged("DataSource");
                }
            }
        }

        [XmlElement("DatabaseType")]
        public ServerTypes DatabaseType
        {
            get { return _databaseType; }
            set
            {
                if (_databaseType != value)
                {
                    _databaseType = value;
                    RaisePropertyChanged("DatabaseType");
                }
            }
        }

        /// <summary>
        /// The child nodes shown under the database in the tree; none here.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public virtual List<object> Members
        {
            get { return new List<object>(); }
        }
    }
}
