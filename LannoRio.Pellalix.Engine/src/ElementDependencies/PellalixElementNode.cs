/*
 * A tree node that represents a query or data-source definition and what it depends on, built for
 * data binding. Each node's children are held in Dependencies and each child points back through
 * Parent, which SetParents fills in after a tree has been loaded. Setters raise PropertyChanged
 * only when the value actually changes, and they also raise events for the derived flags that
 * depend on them. Derived flags such as AnySelected, AnyExists, AnyCustomizations and
 * AnyCurrentNewer are recomputed on every read by walking the subtree, and
 * RaisePropertyChangedOnRoot passes changes up to the top node so bindings on the root refresh as
 * well.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ElementDependencies
{
    /// <summary>
    /// Node representing a query definition or a data-source definition
    /// and its references to other objects.
    /// </summary>
    public class PellalixElementNode: INotifyPropertyChanged
    {
        /// <summary>
        /// The node's text form is just its Name, so a null Name gives a null string here.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        DependencyType _dependencyType;
        [XmlElement("DependencyType")]
        public DependencyType DependencyType
        {
            get
            {
                return _dependencyType;
            }
            set
            {
                // Every setter in the class uses this same guard, so assigning the current value
                // raises no events.
                if (value != _dependencyType)
                {
                    _dependencyType = value;
                    RaisePropertyChanged("DependencyType");
                }
            }
        }

        PellalixEntityType _type;
        [XmlElement("Type")]
        public PellalixEntityType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    // IsSelectable and IsCustomizable both read Type, so they are raised here so
                    // that bindings read them again.
                    RaisePropertyChanged("Type");
                    RaisePropertyChanged("IsSelectable");
                    RaisePropertyChanged("IsCustomizable");
                }
            }
        }

        string _id;
        [XmlElement("Id")]
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                    // IsSelectable is also raised when Id changes, although its getter reads only
                    // Type, Parent and Customizations.
                    RaisePropertyChanged("IsSelectable");
                }
            }
        }

        string _name;
        [XmlElement("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        string _content;
        [XmlElement("Content")]
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (value != _content)
                {
                    _content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        string _updatedDate;
        [XmlElement("UpdatedDate")]
        public string UpdatedDate
        {
            get
            {
                return _updatedDate;
            }
            set
            {
                if (value != _updatedDate)
                {
                    _updatedDate = value;
                    RaisePropertyChanged("UpdatedDate");
                    // CurrentIsNewer compares this value with CurrentUpdatedDate, so both flags
                    // are raised here. The root is told too because its AnyCurrentNewer covers
                    // this node. On a node with no parent the root is the node itself, so
                    // AnyCurrentNewer is raised twice.
                    RaisePropertyChanged("CurrentIsNewer");
                    RaisePropertyChanged("AnyCurrentNewer");
                    RaisePropertyChangedOnRoot("AnyCurrentNewer");
                }
            }
        }

        string _updatedBy;
        [XmlElement("UpdatedBy")]
        public string UpdatedBy
        {
            get
            {
                return _updatedBy;
            }
            set
            {
                if (value != _updatedBy)
                {
                    _updatedBy = value;
                    RaisePropertyChanged("UpdatedBy");
                }
            }
        }

        /// <summary>
        /// Comment that is stored for diffing templates.
        /// </summary>
        string _comment;
        [XmlElement("Comment")]
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        object _tag;
        [XmlElement("Tag")]
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // On object, != compares references, so two separately boxed equal values count as
                // a change and raise Tag.
                if (value != _tag)
                {
                    _tag = value;
                    RaisePropertyChanged("Tag");
                }
            }
        }

        ObservableCollectionEx<PellalixElementNode> _dependencies;
        public ObservableCollectionEx<PellalixElementNode> Dependencies
        {
            get
            {
                // The collection is created on first read. Because of this, the recursive walks
                // below never see a null Dependencies, but they do create empty collections on
                // leaf nodes.
                if (_dependencies == null)
                {
                    _dependencies = new ObservableCollectionEx<PellalixElementNode>();
                    _dependencies.CollectionChanged += _dependencies_CollectionChanged;
                    // This event is raised from inside the getter, so the first read of
                    // Dependencies notifies listeners while they are still reading it.
                    RaisePropertyChanged("Dependencies");
                }

                return _dependencies;
            }
            set
            {
                if (value != _dependencies)
                {
                    // The value must not be null: the handler subscription on the next line
                    // dereferences it right after it is stored.
                    _dependencies = value;
                    _dependencies.CollectionChanged += _dependencies_CollectionChanged;
                    RaisePropertyChanged("Dependencies");
                }
            }
        }

        /// <summary>
        /// The handler is subscribed on every collection assigned or created, but its body does
        /// nothing.
        /// </summary>
        private void _dependencies_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Copying to a local is skipped here, so the null check and the call each read the
            // event field.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Sometimes changes in the parent nodes should
        /// be externalized to a higher level.
        /// </summary>
        /// <param name="propertyName"></param>
        public void RaisePropertyChangedOnRoot(string propertyName)
        {
            // GetRoot returns the node itself when it has no parent, so on a standalone node this
            // raises the event on the same node again.
            var root = GetRoot(this);
            if(root != null)
            {
                root.RaisePropertyChanged(propertyName);
            }
        }
        private PellalixElementNode GetRoot(PellalixElementNode node)
        {
            // Walks Parent links up to a node whose Parent is null. The chain must end, because a
            // cycle of Parent links would keep this loop running forever.
            while(node.Parent != null)
            {
                node = node.Parent;
            }
            return node;
        }

        /// <summary>
        /// Flattening to a list of all nodes.
        /// Can be turned into a list by invoking ToList.
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static Dictionary<PellalixElementNode, int> GetFlattenedList(PellalixElementNode root)
        {
            // The depth is stored as the dictionary value. Keys use reference equality, since the
            // class does not override Equals or GetHashCode.
            var result = new Dictionary<PellalixElementNode, int>();
            var depth = 0;
            GetFlattenedListRecursive(root, result, ref depth);
            return result;
        }

        private static void GetFlattenedListRecursive(PellalixElementNode node, Dictionary<PellalixElementNode, int> result,
            ref int depth)
        {
            // Nodes are visited parent first, then each child subtree. For root A with children B
            // (which has child C) and D, this gives A→0, B→1, C→2, D→1. Dictionary.Add throws if
            // the same node object appears twice in the tree.
            result.Add(node, depth);
            depth++;
            foreach (var child in node.Dependencies)
            {
                GetFlattenedListRecursive(child, result, ref depth);
            }
            // Undoing the increment after the children means each sibling gets the same depth as
            // the one before it.
            depth--;
        }

        PellalixElementNode _parent;
        /// <summary>
        /// Parent is left out of every serialization format because it points back up the tree.
        /// After deserializing, SetParents must be run to restore it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixElementNode Parent {
            get
            {
                return _parent;
            }
            set
            {
                if(value != _parent)
                {
                    _parent = value;
                    RaisePropertyChanged("Parent");
                }
            }
        }

        IPellalixBaseElement _element;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public IPellalixBaseElement Element
        {
            get
            {
                return _element;
            }
            set
            {
                if(value != _element)
                {
                    _element = value;
                    RaisePropertyChanged("Element");
                }
            }
        }

        bool _exists;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool Exists
        {
            get
            {
                return _exists;
            }
            set
            {
                if(value != _exists)
                {
                    _exists = value;
                    RaisePropertyChanged("Exists");
                    // Only this node's AnyExists is raised. Ancestors and the root are not told,
                    // so their AnyExists bindings stay stale until something else refreshes them.
                    RaisePropertyChanged("AnyExists");
                }
            }
        }


        /// <summary>
        /// If false, element has no registered templates.
        /// Used for visualization purposes only.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool AnyExists
        {
            get
            {
                return AnyExistsRecursively();
            }
        }
        private bool AnyExistsRecursively()
        {
            // The walk stops at the first node with Exists set. It visits the whole subtree only
            // when every node is false.
            if(Exists)
            {
                return true;
            }
            foreach(var child in Dependencies)
            {
                if (child.AnyExistsRecursively())
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// If false, element is not changed in the node tree.
        /// Used for visualization purposes.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool AnyCustomizations
        {
            get
            {
                return AnyCustomizationsRecursively();
            }
        }
        private bool AnyCustomizationsRecursively()
        {
            // Reading Customizations creates an empty collection on any node that had none, so
            // this walk fills in collections across the subtree.
            if (Customizations != null && Customizations.Count > 0 )
            {
                return true;
            }
            foreach (var child in Dependencies)
            {
                if (child.AnyCustomizationsRecursively())
                {
                    return true;
                }
            }
            return false;
        }

        bool _selected;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if(value != _selected)
                {
                    _selected = value;
                    // A selection change also asks bindings on this node and on the root to
                    // re-read AnySelected and AnyCustomizations.
                    RaisePropertyChanged("Selected");
                    RaisePropertyChanged("AnySelected");
                    RaisePropertyChanged("AnyCustomizations");
                    RaisePropertyChangedOnRoot("AnyCustomizations");
                    RaisePropertyChangedOnRoot("AnySelected");
                }
            }
        }

        /// <summary>
        /// Cannot set filters inside filters (not tested)
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsSelectable
        {
            get
            {
                //--Filter
                if (Type == PellalixEntityType.Filter)
                {
                    // A filter that already carries a customization named "FilterId" cannot be
                    // selected.
                    if (Customizations.Any(x => x.Name.Equals("FilterId")))
                    {
                        return false;
                    }
                }

                //--Check if within a filter
                if (Parent != null && Parent.Type == PellalixEntityType.Filter)
                {
                    if (Parent.Customizations.Any(x => x.Name.Equals("FilterId")))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool AnySelected
        {
            get
            {
                return AnySelectedRecursively();
            }
        }
        private bool AnySelectedRecursively()
        {
            // Like the other Any flags, this is computed fresh on every read by a depth-first
            // search that stops at the first selected node.
            if (Selected)
            {
                return true;
            }
            foreach (var child in Dependencies)
            {
                if (child.AnySelectedRecursively())
                {
                    return true;
                }
            }
            return false;
        }

        public static void SetParents(PellalixElementNode node, PellalixElementNode parent)
        {
            // At the top call the parent is usually null, which leaves the root's Parent
            // untouched. Each child is then given its own node as parent, so for A→B→C, B.Parent
            // becomes A and C.Parent becomes B.
            if (parent != null)
            {
                node.Parent = parent;
            }
            foreach (var child in node.Dependencies)
            {
                SetParents(child, node);
            }
        }

        /// <summary>
        /// Every node raises its own Selected events plus two on the root. A tree of n nodes
        /// therefore gives 2n root notifications.
        /// </summary>
        public static void SetAllAsSelected(PellalixElementNode node)
        {
            // Nodes that are already selected hit the setter's equality guard and raise nothing.
            // Only nodes that actually change add root notifications.
            node.Selected = true;
            foreach (var child in node.Dependencies)
            {
                SetAllAsSelected(child);
            }
        }

        ObservableCollectionEx<CustomizationPair> _customizations;
        /// <summary>
        /// In Microsoft Word document, customizations are stored
        /// along with each element and only for those that
        /// are customizable.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<CustomizationPair> Customizations
        {
            get
            {
                // The lazy creation subscribes the change handler but raises no event. Only
                // replacing the collection or changing its contents notifies listeners.
                if (_customizations == null)
                {
                    _customizations = new ObservableCollectionEx<CustomizationPair>();
                    _customizations.CollectionChanged += _customizations_CollectionChanged;
                }
                return _customizations;
            }
            set
            {
                if(_customizations != value)
                {
                    // As with Dependencies, the value must not be null because it is subscribed to
                    // right after it is stored.
                    _customizations = value;
                    _customizations.CollectionChanged += _customizations_CollectionChanged;
                    RaisePropertyChanged("Customizations");
                    RaisePropertyChanged("AnyCustomizations");
                    RaisePropertyChangedOnRoot("AnyCustomizations");
                }
            }
        }

        private void _customizations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in the collection changes AnyCustomizations here and
            // possibly on the root, so both are notified.
            RaisePropertyChanged("Customizations");
            RaisePropertyChanged("AnyCustomizations");
            RaisePropertyChangedOnRoot("AnyCustomizations");
        }


        internal bool HasAncestor(string id)
        {
            // The search starts at the parent, so a node whose own Id matches is not counted. For
            // C under B under A, C.HasAncestor(A's Id) is true and A.HasAncestor(A's Id) is false.
            var node = this;
            while(node.Parent != null)
            {
                // Each ancestor's Id is dereferenced here, so an ancestor with a null Id makes the
                // call throw.
                if (node.Parent.Id.Equals(id))
                {
                    return true;
                }
                node = node.Parent;
            }
            return false;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsCustomizable
        {
            get
            {
                //-- Is in use even in Modeling.
                return Type == PellalixEntityType.QueryDefinition ||
                    Type == PellalixEntityType.SqlStatement ||
                    Type == PellalixEntityType.Filter ||
                    Type == PellalixEntityType.OpenXmlTable ||
                    Type == PellalixEntityType.OpenXmlChart;
            }
        }

        string _currentUpdatedDate;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string CurrentUpdatedDate
        {
            get
            {
                return _currentUpdatedDate;
            }
            set
            {
                if (value != _currentUpdatedDate)
                {
                    _currentUpdatedDate = value;
                    RaisePropertyChanged("CurrentUpdatedDate");
                    // This mirrors the UpdatedDate setter, because CurrentIsNewer and the
                    // AnyCurrentNewer values depend on both dates.
                    RaisePropertyChanged("CurrentIsNewer");
                    RaisePropertyChanged("AnyCurrentNewer");
                    RaisePropertyChangedOnRoot("AnyCurrentNewer");
                }
            }
        }

        string _currentUpdatedBy;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string CurrentUpdatedBy
        {
            get
            {
                return _currentUpdatedBy;
            }
            set
            {
                if (value != _currentUpdatedBy)
                {
                    _currentUpdatedBy = value;
                    RaisePropertyChanged("CurrentUpdatedBy");
                }
            }
        }

        /// <summary>
        /// When comparing UpdatedDate and CurrentUpdatedDate.
        /// </summary>
        public bool CurrentIsNewer
        {
            get
            {
                DateTime updated;
                DateTime current;
                // Both strings are parsed with DateTime.TryParse. If either is null or cannot be
                // parsed, the result is false, and equal times also give false because the
                // comparison is strictly greater.
                return DateTime.TryParse(UpdatedDate, out updated) && DateTime.TryParse(CurrentUpdatedDate, out current) && current > updated;
            }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool AnyCurrentNewer
        {
            get
            {
                return AnyCurrentNewerRecursively();
            }
        }

        private bool AnyCurrentNewerRecursively()
        {
            // The subtree walk stops at the first node whose current date is strictly later than
            // its stored date.
            if (CurrentIsNewer)
            {
                return true;
            }
            foreach (var child in Dependencies)
            {
                if (child.AnyCurrentNewerRecursively())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
