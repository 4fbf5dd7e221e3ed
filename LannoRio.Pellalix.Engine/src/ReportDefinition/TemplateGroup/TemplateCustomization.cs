/*
 * Records, for one template id and version, a list of node customizations. It reports a fixed
 * update order and entity type as a base element. The string constants name the customization
 * kinds and are gathered in ValidCustomizations for lookup. The customization collection is
 * created on first read, and a change handler is attached whenever a collection is created or
 * assigned. Validate accepts every instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using GalaSoft.MvvmLight;
using Pellalix.Common;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ElementDependencies;

namespace LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup
{
    public class TemplateCustomization : VersionControlElement, IPellalixBaseElement
    {
        //valid value for NodeCustomization
        public const string SkippedNew = "SkippedNew";
        public const string IncludedExisting = "IncludedExisting";
        public const string FilterId = "FilterId";
        public const string ConnectionId = "ConnectionId";

        /// <summary>
        /// Built once from the four constants above, so callers can test a kind with Contains.
        /// </summary>
        public static IEnumerable<string> ValidCustomizations = new List<string> { SkippedNew, IncludedExisting, FilterId, ConnectionId };
        
        private string _templateId;
        private string _templateVersion;
        private ObservableCollectionEx<Customization> _nodeCustomizations;

        #region public Properties

        public string TemplateId
        {
            get
            {
                return _templateId;
            }
            set
            {
                // Assigns only when the value differs, and raises no property-change notification,
                // unlike the setters in TemplateGroup.
                if (value != _templateId) 
                {
                    _templateId = value; 
                }
            }
        }

        public string TemplateVersion
        {
            get
            {
                return _templateVersion;
            }
            set
            {
                if (value != _templateVersion)
                {
                    _templateVersion = value;
                }
            }
        }

        public ObservableCollectionEx<Customization> NodeCustomizations
        {
            get
            {
                // Created on first read, so callers can add entries without assigning a collection
                // first. The handler is hooked here as well as in the setter, so a collection gets
                // it whether it comes from this getter or from assignment.
                if (_nodeCustomizations == null)
                {
                    _nodeCustomizations = new ObservableCollectionEx<Customization>();
                    _nodeCustomizations.CollectionChanged += new NotifyCollectionChangedEventHandler(_nodeCustomizations_CollectionChanged);
                }
                return _nodeCustomizations;
            }
            set
            {
                // The handler is attached only when a different collection is assigned, so
                // assigning the same instance again does not subscribe it twice.
                if (value != _nodeCustomizations)
                {
                    _nodeCustomizations = value;
                    _nodeCustomizations.CollectionChanged += new NotifyCollectionChangedEventHandler(_nodeCustomizations_CollectionChanged);
                }
            }
        }

        private void _nodeCustomizations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }


        #endregion //public Properties

        #region Pellalix Base Element Members

        /// <summary>
        /// A computed constant, left out of XML, JSON and BSON output so that it is never stored
        /// with the element.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            get
            {
                return 1000;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get
            {
                return PellalixEntityType.TemplateCustomizations;
            }
        }

        #endregion Pellalix Base Element Members 

        /// <summary>
        /// Returns true unconditionally; no field is checked.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
    }
}
