using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// One WHERE, ORDER BY or GROUP BY clause of a database query. The expression is SQL text in
    /// which parameters and custom filters stand as &lt;&lt;NAME&gt;&gt;; an optional clause is
    /// left out while such a placeholder stays unresolved.
    /// </summary>
    public class DatabaseQueryElement : INotifyPropertyChanged, ICopyableObject
    {
        public enum DatabaseQueryElementType
        {
            CustomFilter = 10,
            OrderBy = 20,
            GroupBy = 30
        }

        private string _id = string.Empty;
        private string _expression = string.Empty;
        private OrderByDirection _direction = OrderByDirection.ASC;
        private bool _optional;
        private DatabaseQueryElementType _type = DatabaseQueryElementType.CustomFilter;

        public DatabaseQueryElement()
        {
            CopyType = CopyableObjectType.DatabaseQueryElement;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType { get; set; }

        /// <summary>
        /// A new GUID is made on the first read of an empty ID.
        /// </summary>
        [XmlAttribute("ID")]
        public string ID
        {
            get
            {
                if (string.IsNullOrEmpty(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        [XmlElement("Expression")]
        public string Expression
        {
            get { return _expression; }
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    RaisePropertyChanged("Expression");
                }
            }
        }

        /// <summary>
        /// The sort direction written after an ORDER BY expression.
        /// </summary>
        [XmlAttribute("Direction")]
        public OrderByDirection Direction
        {
            get { return _direction; }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    RaisePropertyChanged("Direction");
                }
            }
        }

        [XmlAttribute("Optional")]
        public bool Optional
        {
            get { return _optional; }
            set
            {
                if (_optional != value)
                {
                    _optional = value;
                    RaisePropertyChanged("Optional");
                }
            }
        }

        [XmlAttribute("Type")]
        public DatabaseQueryElementType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Shallow copy; the clone keeps the ID.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone() as DatabaseQueryElement;
        }

        public object Copy()
        {
            return MemberwiseClone() as DatabaseQueryElement;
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
