namespace LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities
{
    using global::Pellalix.Common;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using System.ComponentModel;
    using System.Xml.Serialization;
    /// <summary>
    /// A named group that filters are shown in. Filters keep a copy of their group in their XML;
    /// the FilterGroups table holds the current name, description and order.
    /// </summary>
    public class FilterGroup : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged, IOrdered
    {
        public FilterGroup()
        {
        }

        private short _sortOrder;
        private bool _openByDefault;
        private int _orderNo;

        #region XmlIgnore
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 300; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.FilterGroup; } }
        #endregion
        #region Xml
        [XmlAttribute(AttributeName = "SortOrder")]
        public short SortOrder
        {
            get
            {
                return _sortOrder;
            }

            set
            {
                if (_sortOrder != value)
                {
                    _sortOrder = value;
                    RaisePropertyChanged("SortOrder");
                }
            }
        }

        [XmlAttribute(AttributeName = "OpenByDefault")]
        public bool OpenByDefault
        {
            get
            {
                return _openByDefault;
            }

            set
            {
                if (_openByDefault != value)
                {
                    _openByDefault = value;
                    RaisePropertyChanged("OpenByDefault");
                }
            }
        }

        /// <summary>
        /// Position of the group where its filters are shown, e.g. in a report container.
        /// </summary>
        [XmlAttribute(AttributeName = "OrderNo")]
        public int OrderNo
        {
            get
            {
                return _orderNo;
            }

            set
            {
                if (_orderNo != value)
                {
                    _orderNo = value;
                    RaisePropertyChanged("OrderNo");
                }
            }
        }
        #endregion

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
    }
}
