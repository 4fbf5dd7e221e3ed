/*
 * Holds one axis layout of a DAX query as a bindable, serializable object. Each settable property
 * raises PropertyChanged under its own name, and only when the value actually changes. The
 * Elements and Values lists are created on first read and wired so that changes to either list are
 * raised again under that list's name. The string and nullable bool overrides are plain stored
 * values that this class holds but never applies. TopNFilterColumn is computed from Elements on
 * each read and is not serialized.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Common.Collections;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// A row or column layout of a DAX query: its columns (Elements), on a column axis its values,
    /// and overrides of the query's ordering and total row. A null override leaves the query's own
    /// setting in place.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionAxis : INotifyPropertyChanged
    {
        private ObservableCollectionEx<DaxDefinitionColumn> elements;
        private ObservableCollectionEx<DaxDefinitionValue> values;
        private string name;
        private string caption;
        private string description;
        private bool isDefault;
        /// <summary>
        /// Defaults to Rows, so an axis built by the parameterless constructor, or read from XML
        /// without an AxisType, is a row axis.
        /// </summary>
        private ValidAxisType axisType = ValidAxisType.Rows;
        private string orderBy;
        private string orderDirection;
        private bool? hierarchicalSorting;
        private bool? sortEnabled;
        private bool? drilldownEnabled;
        private bool? disableClientSideSort;
        private bool? preventIndent;
        private bool? includeTotalRow;
        private string totalRowCaption;
        private string totalRowUniqueName;
        private bool? moveTotalRowToBottom;
        private bool? includeRowsWithoutCaption;

        /// <summary>
        /// Leaves both lists null until they are first read, and every nullable override null.
        /// </summary>
        public DaxDefinitionAxis()
        {
        }

        public string Name
        {
            get { return name; }
            set
            {
                // String != compares by value, ordinal and case-sensitive: changing "Sales" to
                // "sales" raises Name, while assigning an equal string raises nothing.
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                if (caption != value)
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                // Assigning the value IsDefault already has raises no event.
                if (isDefault != value)
                {
                    isDefault = value;
                    RaisePropertyChanged("IsDefault");
                }
            }
        }

        public ValidAxisType AxisType
        {
            get { return axisType; }
            set
            {
                if (axisType != value)
                {
                    axisType = value;
                    RaisePropertyChanged("AxisType");
                }
            }
        }

        public string OrderBy
        {
            get { return orderBy; }
            set
            {
                // OrderBy and OrderDirection are free text: the setters store any string,
                // including null, without checking it.
                if (orderBy != value)
                {
                    orderBy = value;
                    RaisePropertyChanged("OrderBy");
                }
            }
        }

        public string OrderDirection
        {
            get { return orderDirection; }
            set
            {
                if (orderDirection != value)
                {
                    orderDirection = value;
                    RaisePropertyChanged("OrderDirection");
                }
            }
        }

        public bool? HierarchicalSorting
        {
            get { return hierarchicalSorting; }
            set
            {
                // The lifted != treats null as different from both true and false, so changing
                // null to false raises HierarchicalSorting, while false to false raises nothing.
                if (hierarchicalSorting != value)
                {
                    hierarchicalSorting = value;
                    RaisePropertyChanged("HierarchicalSorting");
                }
            }
        }

        public bool? SortEnabled
        {
            get { return sortEnabled; }
            set
            {
                if (sortEnabled != value)
                {
                    sortEnabled = value;
                    RaisePropertyChanged("SortEnabled");
                }
            }
        }

        public bool? DrilldownEnabled
        {
            get { return drilldownEnabled; }
            set
            {
                if (drilldownEnabled != value)
                {
                    drilldownEnabled = value;
                    RaisePropertyChanged("DrilldownEnabled");
                }
            }
        }

        public bool? DisableClientSideSort
        {
            get { return disableClientSideSort; }
            set
            {
                if (disableClientSideSort != value)
                {
                    disableClientSideSort = value;
                    RaisePropertyChanged("DisableClientSideSort");
                }
            }
        }

        public bool? PreventIndent
        {
            get { return preventIndent; }
            set
            {
                if (preventIndent != value)
                {
                    preventIndent = value;
                    RaisePropertyChanged("PreventIndent");
                }
            }
        }

        public bool? IncludeTotalRow
        {
            get { return includeTotalRow; }
            set
            {
                if (includeTotalRow != value)
                {
                    includeTotalRow = value;
                    RaisePropertyChanged("IncludeTotalRow");
                }
            }
        }

        public string TotalRowCaption
        {
            get { return totalRowCaption; }
            set
            {
                if (totalRowCaption != value)
                {
                    totalRowCaption = value;
                    RaisePropertyChanged("TotalRowCaption");
                }
            }
        }

        public string TotalRowUniqueName
        {
            get { return totalRowUniqueName; }
            set
            {
                if (totalRowUniqueName != value)
                {
                    totalRowUniqueName = value;
                    RaisePropertyChanged("TotalRowUniqueName");
                }
            }
        }

        public bool? MoveTotalRowToBottom
        {
            get { return moveTotalRowToBottom; }
            set
            {
                if (moveTotalRowToBottom != value)
                {
                    moveTotalRowToBottom = value;
                    RaisePropertyChanged("MoveTotalRowToBottom");
                }
            }
        }

        public bool? IncludeRowsWithoutCaption
        {
            get { return includeRowsWithoutCaption; }
            set
            {
                if (includeRowsWithoutCaption != value)
                {
                    includeRowsWithoutCaption = value;
                    RaisePropertyChanged("IncludeRowsWithoutCaption");
                }
            }
        }

        [XmlArray("Elements")]
        public ObservableCollectionEx<DaxDefinitionColumn> Elements
        {
            // Created on first read; changes to the list or its columns are reported as a change
            // of Elements.
            get
            {
                // Reading Elements never returns null: the first read, including one made by
                // TopNFilterColumn, creates the list and hooks both of its events to the handlers
                // below.
                if (elements == null)
                {
                    elements = new ObservableCollectionEx<DaxDefinitionColumn>();
                    elements.PropertyChanged += new PropertyChangedEventHandler(Elements_PropertyChanged);
                    elements.CollectionChanged += new NotifyCollectionChangedEventHandler(Elements_CollectionChanged);
                }
                return elements;
            }
            set
            {
                // Compares references, so assigning the current list again raises nothing; the two
                // handlers are attached in the getter, only when it creates the list.
                if (elements != value)
                {
                    elements = value;
                    RaisePropertyChanged("Elements");
                }
            }
        }

        [XmlArray("Values")]
        public ObservableCollectionEx<DaxDefinitionValue> Values
        {
            get
            {
                // Same lazy creation and event wiring as Elements, with changes raised under the
                // name Values.
                if (values == null)
                {
                    values = new ObservableCollectionEx<DaxDefinitionValue>();
                    values.PropertyChanged += new PropertyChangedEventHandler(Values_PropertyChanged);
                    values.CollectionChanged += new NotifyCollectionChangedEventHandler(Values_CollectionChanged);
                }
                return values;
            }
            set
            {
                // Same reference check as Elements: assigning the current list again raises
                // nothing.
                if (values != value)
                {
                    values = value;
                    RaisePropertyChanged("Values");
                }
            }
        }

        /// <summary>
        /// The first column of the axis that has a top-N filter; null when none has.
        /// </summary>
        [XmlIgnore]
        public DaxDefinitionColumn TopNFilterColumn
        {
            // Scans Elements in order and returns the first column whose HasTopNFilter is true.
            // With columns A (false), B (true) and C (true) it returns B, and on an empty list it
            // returns null. Reading it creates Elements if the list was null.
            get { return Elements.FirstOrDefault(p => p.HasTopNFilter); }
        }

        /// <summary>
        /// The sender and event data are dropped: an add, remove, move or reset in Elements
        /// surfaces as one Elements change, so a listener learns only that the list changed, not
        /// which item changed.
        /// </summary>
        private void Elements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Elements");
        }

        /// <summary>
        /// Whatever property name the list reports is replaced by the single name Elements.
        /// </summary>
        private void Elements_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Elements");
        }

        /// <summary>
        /// Any change to the Values list is raised as Values.
        /// </summary>
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Values");
        }

        /// <summary>
        /// Any property name the Values list reports is replaced by Values.
        /// </summary>
        private void Values_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Values");
        }

        /// <summary>
        /// Public, so callers outside the class can raise a change under any name; with no
        /// subscriber attached, it does nothing.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
