/*
 * A bindable node in the report structure tree, with an ID, caption, image key, a type and an
 * observable list of child items. NoOfItems lets a bound control grow or shrink the list, creating
 * row or column definitions as ItemType dictates. A cached count is kept in step with the
 * collection through its CollectionChanged handler, which also watches added rows so a Repeater
 * change raises ShowSupportImage. Expanding the node also expands a Layer when one is the first
 * child.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder
{
    public class ReportStructureElement : INotifyPropertyChanged
    {
        ObservableCollection<Object> _items;
        /// <summary>
        /// Cached item count that the NoOfItems setter compares against; it is overwritten on every
        /// collection change and after each NoOfItems set.
        /// </summary>
        int _noIfItems = 0;
        bool _isExpanded = false;
        String _id = string.Empty;
        String _caption = string.Empty;
        String _imageKey = string.Empty;

        public ReportStructureElement() : base () { }

        public String ID
        {
            get { return this._id; }
            set
            {
                if (this._id != value)
                {
                    this._id = value;
                    this.RaisePropertyChanged("ID");
                }
            }
        }

        public String Caption
        {
            get { return this._caption; }
            set 
            {
                if (this._caption != value)
                {
                    this._caption = value;
                    this.RaisePropertyChanged("Caption");
                }
            }
        }

        public String ImageKey
        {
            get { return this._imageKey; }
            set
            {
                if (this._imageKey != value)
                {
                    this._imageKey = value;
                    this.RaisePropertyChanged("ImageKey");
                }
            }
        }

        public ObservableCollection<Object> Items
        {
            // Created on first read and subscribed at once, so change tracking is in place before
            // any item is added.
            get
            {
                if (this._items == null)
                {
                    this._items = new ObservableCollection<object>();
                    this._items.CollectionChanged += new NotifyCollectionChangedEventHandler(_items_CollectionChanged);
                }
                return this._items;
            }
            // A replacement collection is subscribed, the cached count is resynced, and both
            // NoOfItems and Items are raised so bindings re-read them.
            set
            {
                if (this._items != value)
                {
                    this._items = value;
                    this._items.CollectionChanged += new NotifyCollectionChangedEventHandler(_items_CollectionChanged);
                    this._noIfItems = this._items.Count;
                    this.RaisePropertyChanged("NoOfItems");
                    this.RaisePropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Only the first item of a change notification is inspected; when it is a RowDef, its
        /// property changes are forwarded through rd_PropertyChanged.
        /// </summary>
        void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this._noIfItems = this._items.Count;
            if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is RowDef)
            {
                RowDef rd = e.NewItems[0] as RowDef;
                if (rd != null)
                {
                    rd.PropertyChanged += new PropertyChangedEventHandler(rd_PropertyChanged);
                }
            }
            this.RaisePropertyChanged("Items");
        }

        /// <summary>
        /// Raises ShowSupportImage on this element, a property not declared in this class, so
        /// bindings on it refresh when a row's Repeater changes.
        /// </summary>
        void rd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Repeater")
            {
                this.RaisePropertyChanged("ShowSupportImage");
            }
        }

        /// <summary>
        /// Chooses what NoOfItems creates: Rows adds RowDef, Columns adds ColDef, and any other
        /// value makes an increase add nothing.
        /// </summary>
        public ItemTypes ItemType { get; set; }

        /// <summary>
        /// The getter reads the live collection count, not the cache. Each set adds or removes at
        /// most one item. Example: with ItemType Rows and 3 items, setting 5 adds one RowDef
        /// captioned "R3"; the CollectionChanged handler sets the cache to 4, then the setter sets
        /// it to 5 while the getter reports 4.
        /// </summary>
        public Int32 NoOfItems
        {
            get { return this.Items.Count; }
            set
            {
                if (this._noIfItems != value)
                {
                    if (value > this._noIfItems)
                    {
                        switch (this.ItemType)
                        {
                            case ItemTypes.Rows:
                                // The caption takes the cached count before the add, giving
                                // zero-based names such as R0, R1; the new size is a ratio of 1.
                                RowDef rd = new RowDef() { Caption = "R" + this._noIfItems.ToString() };
                                rd.Size.Type = ReportGridLengthType.RATIO;
                                rd.Size.Size = 1;
                                this.Items.Add(rd);
                                break;
                            case ItemTypes.Columns:
                                ColDef cd = new ColDef() { Caption = "C" + this._noIfItems.ToString() };
                                cd.Size.Type = ReportGridLengthType.RATIO;
                                cd.Size.Size = 1;
                                this.Items.Add(cd);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // On decrease the last item is removed, and an empty list is left
                        // untouched.
                        if (this.Items.Count > 0)
                        {
                            this.Items.RemoveAt(this.Items.Count - 1);
                        }
                    }
                    this._noIfItems = value;
                    this.RaisePropertyChanged("NoOfItems");
                }
            }
        }

        public ReportStructureType Type { get; set; }

        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set
            {
                // Unlike the other setters, this one raises IsExpanded even when the value is
                // unchanged.
                this._isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
                // Only expanding cascades: a first child of type Layer is expanded too, while
                // setting false leaves children as they are.
                if (this._isExpanded == true && this.Items.Count > 0 && this.Items[0] != null && this.Items[0] is Layer)
                {
                    ((Layer)this.Items[0]).IsExpanded = true;
                }
            }
        }

        protected void RaisePropertyChanged(String propertyName) 
        {
            // With no subscribers the event is null, so the check avoids invoking it.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each member has an explicit value, so moving declarations around does not change their
        /// numbers.
        /// </summary>
        public enum ReportStructureType
        {
            PROPERTIES = 10,
            QUERY = 20,
            COLUMNS = 30,
            ROWS = 40,
            REGIONS = 50,
            FILTERS = 60,
            CONTEXTFILTERS = 65,
            ALTVIEWS = 70,
            PRINTPROPERTIES = 80,
            LAYOUT = 90,
            CONTEXTFILTERLINKS = 100,
            DATEPICKER = 110,
            REPORTCONTAINERS = 120,
            AUTOREFRESH = 130,
            FORCEDSUBCUBEPROPERTIES = 140
        }
    }
}
