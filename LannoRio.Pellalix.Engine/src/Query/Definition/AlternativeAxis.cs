/*
 * Describes one alternative axis layout for a query: an ID, description, default flag, the axis
 * type it is valid for, optional display and sorting overrides, a list of axis IDs that disable
 * it, and a wrapped Axis holding the ordered query elements. The property setters raise change
 * notifications. Changes inside the DisabledWhen list, and inside an Axis assigned through its
 * setter, are raised again as property changes of this object, so listeners can watch the
 * AlternativeAxis alone. AddItem, DeleteItem, ReorderItems and Items all work on Axis.Elements,
 * and ReorderItems renumbers SortOrder for every element afterwards. Clone and Copy give the
 * duplicate its own Axis and element list, and Copy also gives it a fresh ID and a separate
 * DisabledWhen list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Common.Collections;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// Registers CalculatedMember with XmlSerializer so elements of that derived type inside the
    /// axis can be written and read back.
    /// </summary>
    [XmlInclude(typeof(CalculatedMember))]
    public class AlternativeAxis : BaseElement, ICopyableObject
    {
        #region member fields

        private string _id = string.Empty;

        private string _description = string.Empty;

        /// <summary>
        /// Defaults to Rows; PotentialDisabledWhenAxes lists only axes whose ValidFor is Columns.
        /// </summary>
        private ValidAxisType _validFor = ValidAxisType.Rows;    

        private bool _isDefault;

        /// <summary>
        /// The nullable flags below stay null until assigned, so null is distinct from an explicit
        /// false.
        /// </summary>
        private bool? _hierarchize;        

        private bool? _hierarchicalSorting;

        private bool? _includeEmptyColumns;

        private bool? _includeEmptyRows;

        private string _orderByUniqueName;

        private OrderType _orderType = OrderType.NONE;

        private bool? _preventIndent;

        private bool? _drilldownEnabled;

        /// <summary>
        /// Unlike the other nullable flags, sorting starts out enabled.
        /// </summary>
        private bool? _sortEnabled = true;

        private bool? _disableClientSideSort;

        private bool? _includeNullOnRows;

        private bool? _includeNullOnColumns;

        /// <summary>
        /// Created on first read of DisabledWhen, which also hooks its change events.
        /// </summary>
        private ObservableCollection<string> disabledWhen;

        /// <summary>
        /// Created on first read of Axis when nothing has been assigned.
        /// </summary>
        private Axis _axis;

        #endregion        

        #region constructors
        public AlternativeAxis()
        {           
            // MemberwiseClone in Clone and Copy carries this copy kind over to the duplicate.
            CopyType = CopyableObjectType.AlternativeAxis;
        }
        #endregion

        #region properties

        public CopyableObjectType CopyType { get; set; }

        [XmlAttribute(AttributeName = "ID")]
        public string ID
        {
            get { return _id; }
            set
            {
                // Like the other setters here, an equal value is ignored, so listeners only hear
                // real changes.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        [XmlAttribute(AttributeName = "Description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        [XmlAttribute(AttributeName = "IsDefault")]
        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    RaisePropertyChanged("IsDefault");
                }
            }
        }

        [XmlAttribute(AttributeName = "ValidFor")]
        public ValidAxisType ValidFor
        {
            get { return _validFor; }
            set
            {
                if (_validFor != value)
                {
                    _validFor = value;
                    RaisePropertyChanged("ValidFor");
                }
            }
        }

        [XmlElement(ElementName = "Hierarchize", IsNullable = true)]
        public bool? Hierarchize
        {
            get { return _hierarchize; }
            set
            {
                if (_hierarchize != value)
                {
                    _hierarchize = value;
                    RaisePropertyChanged("Hierarchize");
                }
            }
        }

        [XmlElement(ElementName = "HierarchicalSorting", IsNullable = true)]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to sort this query hierarchically or not. Default is True")]
        public bool? HierarchicalSorting
        {
            get
            {
                return _hierarchicalSorting;
            }
            set
            {
                if (_hierarchicalSorting != value)
                {
                    _hierarchicalSorting = value;
                    RaisePropertyChanged("HierarchicalSorting");
                }
            }
        }

        [XmlElement(ElementName = "IncludeEmptyColumns", IsNullable = true)]
        public bool? IncludeEmptyColumns
        {
            get { return _includeEmptyColumns; }
            set
            {
                if (_includeEmptyColumns != value)
                {
                    _includeEmptyColumns = value;
                    RaisePropertyChanged("IncludeEmptyColumns");
                }
            }
        }

        [XmlElement(ElementName = "IncludeEmptyRows", IsNullable = true)]
        public bool? IncludeEmptyRows
        {
            get { return _includeEmptyRows; }
            set
            {
                if (_includeEmptyRows != value)
                {
                    _includeEmptyRows = value;
                    RaisePropertyChanged("IncludeEmptyRows");
                }
            }
        }

        [XmlElement("OrderByUniqueName")]
        public string OrderByUniqueName
        {
            get { return _orderByUniqueName; }
            set
            {
                if (_orderByUniqueName != value)
                {
                    _orderByUniqueName = value;
                    RaisePropertyChanged("OrderByUniqueName");
                }
            }
        }

        [XmlElement("OrderType")]
        public OrderType OrderType
        {
            get { return _orderType; }
            set
            {
                // This setter has no equality check, so every assignment raises OrderType, even
                // when the value is unchanged.
                _orderType = value;

                RaisePropertyChanged("OrderType");
            }
        }

        [XmlElement("PreventIndent")]
        public bool? PreventIndent
        {
            get { return _preventIndent; }
            set
            {
                if (_preventIndent != value)
                {
                    _preventIndent = value;
                    RaisePropertyChanged("PreventIndent");
                }
            }
        }

        [XmlElement("DrilldownEnabled")]
        public bool? DrilldownEnabled
        {
            get { return _drilldownEnabled; }
            set
            {
                if (_drilldownEnabled != value)
                {
                    _drilldownEnabled = value;
                    RaisePropertyChanged("DrilldownEnabled");
                }
            }
        }

        [XmlElement("SortEnabled")]
        public bool? SortEnabled
        {
            get { return _sortEnabled; }
            set
            {
                if (_sortEnabled != value)
                {
                    _sortEnabled = value;
                    RaisePropertyChanged("SortEnabled");
                }
            }
        }

        [XmlElement("DisableClientSideSort")]
        public bool? DisableClientSideSort
        {
            get { return _disableClientSideSort; }
            set
            {
                if (_disableClientSideSort != value)
                {
                    _disableClientSideSort = value;
                    RaisePropertyChanged("DisableClientSideSort");
                }
            }
        }

        [XmlElement("IncludeNullOnRows", IsNullable = true)]
        public bool? IncludeNullOnRows
        {
            get { return _includeNullOnRows; }
            set
            {
                if (_includeNullOnRows != value)
                {
                    _includeNullOnRows = value;
                    RaisePropertyChanged("IncludeNullOnRows");
                }
            }
        }

        [XmlElement("IncludeNullOnColumns", IsNullable = true)]
        public bool? IncludeNullOnColumns
        {
            get { return _includeNullOnColumns; }
            set
            {
                if (_includeNullOnColumns != value)
                {
                    _includeNullOnColumns = value;
                    RaisePropertyChanged("IncludeNullOnColumns");
                }
            }
        }

        /// <summary>
        /// Back-reference to the owning definition, kept out of XML, JSON and BSON;
        /// PotentialDisabledWhenAxes returns an empty list until it is set.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public QueryDefinition QueryDefinition { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public ObservableCollectionEx<AlternativeAxisInfo> PotentialDisabledWhenAxes
        {
            get
            {
                // Built fresh on each read, so edits to the returned list or its items are not
                // stored; disabling an axis must go through DisabledWhen.
                return CreateAlternativeAxisInfoList();
            }            
        }

        /// <summary>
        /// Lists every Columns-type alternative axis of the owning definition and marks each one
        /// whose ID appears in DisabledWhen. Example: with column axes C1 and C2 and DisabledWhen
        /// holding C2's ID, the result is C1 enabled and C2 disabled.
        /// </summary>
        private ObservableCollectionEx<AlternativeAxisInfo> CreateAlternativeAxisInfoList()
        {
            ObservableCollectionEx<AlternativeAxisInfo> ret = new ObservableCollectionEx<AlternativeAxisInfo>();
            if (QueryDefinition == null)
            {
                return ret;
            }
            foreach (AlternativeAxis item in this.QueryDefinition.AlternativeAxes.Where(x => x.ValidFor == ValidAxisType.Columns))
            {
                AlternativeAxisInfo info = new AlternativeAxisInfo();
                info.AxisName = item.Name;
                info.AxisCaption = item.Caption;
                info.AxisID = item.ID;
                // Matches ID strings with ==, which is an ordinal, case-sensitive comparison.
                if (DisabledWhen.Any(x => x == item.ID))
                {
                    info.Disabled = true;
                }
                ret.Add(info);
            }
            return ret;
        }

        [XmlArray("DisabledWhen")]
        public ObservableCollection<string> DisabledWhen
        {
            get
            {
                // The first read creates the list and subscribes to both change events, so adds,
                // removes and count changes surface as a DisabledWhen property change.
                if (disabledWhen == null)
                {
                    disabledWhen = new ObservableCollection<string>();
                    disabledWhen.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(disabledWhen_CollectionChanged);
                    ((INotifyPropertyChanged)disabledWhen).PropertyChanged += new PropertyChangedEventHandler(disabledWhen_PropertyChanged);
                }
                return disabledWhen;
            }
            set
            {
                if (disabledWhen != value)
                {
                    // An assigned collection gets the same two subscriptions as one created on
                    // first read.
                    disabledWhen = value;
                    disabledWhen.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(disabledWhen_CollectionChanged);
                    ((INotifyPropertyChanged)disabledWhen).PropertyChanged += new PropertyChangedEventHandler(disabledWhen_PropertyChanged);
                    RaisePropertyChanged("DisabledWhen");
                }
            }
        }

        /// <summary>
        /// Raises changes to the list's own properties, such as Count, again as a change of
        /// DisabledWhen.
        /// </summary>
        void disabledWhen_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("DisabledWhen");
        }

        void disabledWhen_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("DisabledWhen");
        }

        [XmlElement(ElementName = "Axis")]
        public Axis Axis
        {
            get
            {
                // An Axis created here is not subscribed to, so its internal changes are not
                // raised as Axis; only an Axis assigned through the setter is.
                if (_axis == null)
                {
                    _axis = new Axis();
                }
                return _axis;
            }
            set
            {
                _axis = value;
                // Subscribing here makes any property change on the new axis surface as an Axis
                // change of this object.
                _axis.PropertyChanged += new PropertyChangedEventHandler(_axis_PropertyChanged);
                // Clone and Copy set cloningAxis, so installing the cloned axis does not notify
                // listeners of the copy.
                if (!cloningAxis)
                {
                    RaisePropertyChanged("Axis");
                }
            }
        }

        /// <summary>
        /// Adds a new element to the collection of items - but is made aware of special case where it cannot
        /// be added at the end. In this case, the element is inserted before the first special element.
        /// </summary>
        /// <param name="de"></param>
        public void AddItem(QueryDefinitionBaseElement de)
        {
            // Index of the first date-picker or special calculated member among the current items,
            // or null when there is none.
            int? index = CalculatedMember.GetIndexForFirstSpecialMember(this.Items.Cast<BaseElement>().ToList());

            // Ordinary elements go before the first special member so the special ones stay at the
            // end. Special elements, and any element when no special member exists, are appended.
            // Example: items [X, DatePicker, Y] give index 1, so adding Z yields [X, Z,
            // DatePicker, Y].
            if (!de.IsDatePickerMember && !de.IsSpecialCalculatedMember && index != null)
            {
                this.Axis.Elements.Insert(index.Value, de);
            }
            else
            {
                this.Axis.Elements.Add(de);
            }

            // Both names are raised because Items is the same collection as Axis.Elements.
            RaisePropertyChanged("Elements");
            RaisePropertyChanged("Items");
        }

        public void DeleteItem(QueryDefinitionBaseElement de)
        {
            // Remove does nothing when de is absent, but both notifications are still raised.
            this.Axis.Elements.Remove(de);
            RaisePropertyChanged("Elements");
            RaisePropertyChanged("Items");
        }

        /// <summary>
        /// True only inside Clone and Copy, while the cloned Axis is being assigned.
        /// </summary>
        private bool cloningAxis = false;

        void _axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Axis");
        }

        [XmlIgnore]
        public ObservableCollection<QueryDefinitionBaseElement> Items
        {
            // Not serialized on its own; it is Axis.Elements, so reading it creates the Axis if
            // none exists.
            get { return Axis.Elements; }
            set
            {
                // Goes through Axis.Elements, which raises Elements on the axis and, if this
                // object subscribed to that axis, an Axis change here too.
                Axis.Elements = value;
                RaisePropertyChanged("Items");
            }
        }

        public void ReorderItems(QueryDefinitionBaseElement toMove, QueryDefinitionBaseElement moveTo, bool reorderOnDefinition)
        {
            // Moving toward the start removes first and then inserts at moveToIndex. Example: [A,
            // B, C, D], moving D to B gives [A, B, C] and then [A, D, B, C], with NewPosition 1.
            int moveToIndex = Items.IndexOf(moveTo);
            int toMoveIndex = Items.IndexOf(toMove);

            // Returns with no change if either element is missing from Items. When toMove is
            // moveTo, the indexes are equal and the else branch removes and reinserts at the same
            // index, so the order stays the same.
            if (moveToIndex < 0 || toMoveIndex < 0)
            {
                return;
            }

            // Moving toward the end puts toMove right after moveTo. Example: [A, B, C, D], moving
            // A to C inserts A at 3, giving [A, B, C, A, D], then removes index 0, giving [B, C,
            // A, D], with NewPosition 3.
            if (moveToIndex > toMoveIndex)
            {
                // need to insert toMove after moveTo but __before__  we remove...

                // save  object's sort and new position info for update on server (to avoid sending
                // entire axis to the server upon reorder)
                toMove.NewPosition = moveToIndex + 1;
                // With moveToIndex 2 this records 19; the loop below later assigns every item,
                // toMove included, its index times ten.
                toMove.SortOrder = moveToIndex * 10 - 1;

                // now reorder
                Items.Insert(moveToIndex + 1, toMove);
                // toMoveIndex still points at the original entry because the insert happened at a
                // higher index.
                Items.RemoveAt(toMoveIndex);
            }
            else
            {
                // move target is lower in the order than object being moved

                // save  object's new position info for update on server
                // avoid sending entire axis to the server upon reorder
                toMove.NewPosition = moveToIndex;

                // now reorder
                Items.RemoveAt(toMoveIndex);

                // save  object's sort and new position info for update on server
                // avoid sending entire axis to the server upon reorder            
                toMove.SortOrder = moveToIndex * 10 - 1;

                // now insert the object at the new position
                Items.Insert(moveToIndex, toMove);                
            }

            // now update the ordering ("sort")
            for (var i = 0; i < Items.Count; i++)
            {
                // Renumbers from zero in steps of ten, so four items get 0, 10, 20 and 30,
                // replacing the SortOrder set above.
                Items[i].SortOrder = i * 10;
            }

            RaisePropertyChanged("Items");
            RaisePropertyChanged("IsDirty");
        }
        #endregion

        #region methods

        public override string ToString()
        {
            return Name;
        }        

        /// <summary>
        /// Shallow copy
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies every field, so the clone shares DisabledWhen,
            // QueryDefinition and every other reference with this object; only Axis is replaced.
            var clone = (AlternativeAxis)this.MemberwiseClone();
            clone.cloningAxis = true;
            // Axis.Clone returns a new axis whose list holds the same element objects, so
            // reordering the clone keeps the original's order, but edits to an element show in
            // both.
            clone.Axis = (Axis)Axis.Clone();            
            clone.cloningAxis = false;
            return clone;
        }

        public object Copy()
        {
            // Works like Clone, but the result also gets a new GUID ID and its own DisabledWhen
            // list.
            AlternativeAxis ret = (AlternativeAxis)this.MemberwiseClone();
            ret.cloningAxis = true;
            ret.Axis = (Axis)Axis.Clone();            
            ret.ID = Guid.NewGuid().ToString();
            // The new list holds the same IDs, and the setter subscribes the copy's handlers to
            // it, so the two objects' disabling rules can diverge.
            ret.DisabledWhen = new ObservableCollection<string>(DisabledWhen);
            ret.cloningAxis = false;
            return ret;
        }
        #endregion
    }
}
