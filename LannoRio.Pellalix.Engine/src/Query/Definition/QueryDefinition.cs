/*
 * Holds an MDX query definition as an observable, XML-serializable object: the cube name, the
 * column, row, filter and design-time filter axes, alternative axes, calculated members, measures
 * and a set of flags. Each setter raises a change notification only when the new value differs.
 * The axes, QueryProperties and the three collections are created on first read, so their getters
 * never return null, while CellProperties has no such default. Changes inside the collections are
 * raised again as changes of the collection property, and added alternative axes are linked back
 * to this definition. MeasureMembers and the static lookups use these parts to match result
 * columns to measures and calculated members.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.Result;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// The MDX query definition: the cube, the elements on the column, row and filter axes, the
    /// measures, calculated members and alternative axes, and the query properties. QueryState
    /// builds the MDX from it.
    /// </summary>
    [XmlInclude(typeof(Parameter))]
    [XmlInclude(typeof(CalculatedMember))]
    public class QueryDefinition : CommonQueryDefinition
    {
        /// <summary>
        /// The axis, collection and QueryProperties fields stay null until their getter first runs
        /// or a setter assigns them.
        /// </summary>
        private string _cubeName = string.Empty;
        private Axis _xAxis;
        private Axis _yAxis;
        private Axis _filterAxis;
        private Axis _designtimeFilterAxis;
        private ObservableCollectionEx<AlternativeAxis> _alternativeAxes;
        private ObservableCollectionEx<CalculatedMember> _calculatedMembers;
        private ObservableCollectionEx<QueryDefinitionBaseElement> _measures;
        private QueryProperties _queryProperties;
        /// <summary>
        /// No default is made for this field, so CellProperties returns null until assigned.
        /// </summary>
        private CellProperties _cellProperties;
        private bool _includeNullOnColumns;
        private bool _includeNullOnRows;
        private bool _consumeDatePicker;
        /// <summary>
        /// The only flag that starts true: a new definition allows client-side sorting until it is
        /// turned off.
        /// </summary>
        private bool _canBeClientSorted = true;
        private bool _resolveSubCubeBasedOnDimension;
        private bool _useRunningTotalsForYesterday;

        public QueryDefinition() : base()
        {
            // The XML serializer also uses this constructor, so every definition of this type,
            // loaded or new, reports itself as MDX.
            IsMDXQuery = true;
        }

        [XmlElement("CubeName")]
        public string CubeName
        {
            get { return _cubeName; }
            set
            {
                if (_cubeName != value)
                {
                    _cubeName = value;
                    RaisePropertyChanged("CubeName");
                }
            }
        }

        [XmlElement("XAxis")]
        public Axis XAxis
        {
            get
            {
                // Created on demand, so XML without an XAxis element, or a null assigned through
                // the setter, still yields an empty axis; creating it raises no notification.
                if (_xAxis == null)
                {
                    _xAxis = new Axis();
                }
                return _xAxis;
            }
            set
            {
                if (_xAxis != value)
                {
                    _xAxis = value;
                    RaisePropertyChanged("XAxis");
                }
            }
        }

        [XmlElement("YAxis")]
        public Axis YAxis
        {
            get
            {
                if (_yAxis == null)
                {
                    // Gets the same on-demand default as XAxis.
                    _yAxis = new Axis();
                }
                return _yAxis;
            }
            set
            {
                if (_yAxis != value)
                {
                    _yAxis = value;
                    RaisePropertyChanged("YAxis");
                }
            }
        }

        [XmlElement("FilterAxis")]
        public Axis FilterAxis
        {
            get
            {
                if (_filterAxis == null)
                {
                    _filterAxis = new Axis();
                }
                return _filterAxis;
            }
            set
            {
                if (_filterAxis != value)
                {
                    _filterAxis = value;
                    RaisePropertyChanged("FilterAxis");
                }
            }
        }

        [XmlElement("DesigntimeFilterAxis")]
        public Axis DesigntimeFilterAxis
        {
            get
            {
                // The design-time filter axis is kept apart from FilterAxis, and MeasureMembers
                // scans neither of them.
                if (_designtimeFilterAxis == null)
                {
                    _designtimeFilterAxis = new Axis();
                }
                return _designtimeFilterAxis;
            }
            set
            {
                if (_designtimeFilterAxis != value)
                {
                    _designtimeFilterAxis = value;
                    RaisePropertyChanged("DesigntimeFilterAxis");
                }
            }
        }

        [XmlArray("AlternativeAxes")]
        public ObservableCollectionEx<AlternativeAxis> AlternativeAxes
        {
            // Created on first read; adding or removing an item raises AlternativeAxes.
            get
            {
                if (_alternativeAxes == null)
                {
                    _alternativeAxes = new ObservableCollectionEx<AlternativeAxis>();
                    // The handler is attached only when this getter creates the collection; a
                    // collection given through the setter is kept as is and gets no handler here.
                    _alternativeAxes.CollectionChanged += AlternativeAxes_CollectionChanged;
                }
                return _alternativeAxes;
            }
            set
            {
                if (_alternativeAxes != value)
                {
                    _alternativeAxes = value;
                    RaisePropertyChanged("AlternativeAxes");
                }
            }
        }

        private void AlternativeAxes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each alternative axis knows its query, so it can list the query's other axes.
            if (e.NewItems != null)
            {
                // Only added items are linked, and a Replace counts as an add. Nothing here clears
                // the link of a removed axis.
                foreach (AlternativeAxis alternativeAxis in e.NewItems)
                {
                    alternativeAxis.QueryDefinition = this;
                }
            }
            // Raised for every kind of change, including removals, moves and resets, so listeners
            // of the property also see edits made inside the collection.
            RaisePropertyChanged("AlternativeAxes");
        }

        [XmlArray("CalculatedMembers")]
        public ObservableCollectionEx<CalculatedMember> CalculatedMembers
        {
            // Created on first read; adding or removing an item raises CalculatedMembers.
            get
            {
                if (_calculatedMembers == null)
                {
                    _calculatedMembers = new ObservableCollectionEx<CalculatedMember>();
                    // As with AlternativeAxes, the handler is attached only to a collection this
                    // getter creates.
                    _calculatedMembers.CollectionChanged += CalculatedMembers_CollectionChanged;
                }
                return _calculatedMembers;
            }
            set
            {
                if (_calculatedMembers != value)
                {
                    _calculatedMembers = value;
                    RaisePropertyChanged("CalculatedMembers");
                }
            }
        }

        private void CalculatedMembers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Members are not linked back here; only the property notification is raised.
            RaisePropertyChanged("CalculatedMembers");
        }

        [XmlArray("Measures")]
        public ObservableCollectionEx<QueryDefinitionBaseElement> Measures
        {
            // Created on first read; adding or removing an item raises Measures.
            get
            {
                if (_measures == null)
                {
                    _measures = new ObservableCollectionEx<QueryDefinitionBaseElement>();
                    // As with the other collections, a Measures collection assigned through the
                    // setter gets no handler from this class.
                    _measures.CollectionChanged += Measures_CollectionChanged;
                }
                return _measures;
            }
            set
            {
                if (_measures != value)
                {
                    _measures = value;
                    RaisePropertyChanged("Measures");
                }
            }
        }

        private void Measures_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Measures");
        }

        /// <summary>
        /// The measures of the query: its Measures and the measure elements on its axes and
        /// alternative axes.
        /// </summary>
        [XmlIgnore]
        public List<QueryDefinitionBaseElement> MeasureMembers
        {
            get
            {
                // Starts as a copy of Measures, so duplicates already within Measures stay; only
                // the axis elements are checked against the list.
                List<QueryDefinitionBaseElement> result = new List<QueryDefinitionBaseElement>(Measures);
                // Reading these getters creates any missing axis or collection as a side effect.
                // FilterAxis and DesigntimeFilterAxis are not scanned.
                List<Axis> axes = new List<Axis>() { XAxis, YAxis };
                axes.AddRange(AlternativeAxes.Select(x => x.Axis));
                foreach (Axis axis in axes)
                {
                    foreach (QueryDefinitionBaseElement element in axis.Elements)
                    {
                        // Contains uses the element's equality, so an element both in Measures and
                        // on an axis appears once. Example: Measures [M1], XAxis [M1, Product],
                        // YAxis [M2] gives [M1, M2], because Product is not a measure.
                        if (element.SourceType == ElementSourceType.Measure && !result.Contains(element))
                        {
                            result.Add(element);
                        }
                    }
                }
                // A new list is built on every read, so adding to it changes neither Measures nor
                // the axes.
                return result;
            }
        }

        [XmlElement("QueryProperties")]
        public QueryProperties QueryProperties
        {
            get
            {
                if (_queryProperties == null)
                {
                    // Created on demand without a change notification, like the axes.
                    _queryProperties = new QueryProperties();
                }
                return _queryProperties;
            }
            set
            {
                if (_queryProperties != value)
                {
                    _queryProperties = value;
                    RaisePropertyChanged("QueryProperties");
                }
            }
        }

        [XmlElement("CellProperties")]
        public CellProperties CellProperties
        {
            // May be null, because no default is created.
            get { return _cellProperties; }
            set
            {
                if (_cellProperties != value)
                {
                    _cellProperties = value;
                    RaisePropertyChanged("CellProperties");
                }
            }
        }

        [XmlElement("IncludeNullOnColumns")]
        public bool IncludeNullOnColumns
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

        [XmlElement("IncludeNullOnRows")]
        public bool IncludeNullOnRows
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

        [XmlElement("ConsumeDatePicker")]
        public bool ConsumeDatePicker
        {
            get { return _consumeDatePicker; }
            set
            {
                if (_consumeDatePicker != value)
                {
                    _consumeDatePicker = value;
                    RaisePropertyChanged("ConsumeDatePicker");
                }
            }
        }

        [XmlElement("CanBeClientSorted")]
        public bool CanBeClientSorted
        {
            get { return _canBeClientSorted; }
            set
            {
                if (_canBeClientSorted != value)
                {
                    _canBeClientSorted = value;
                    RaisePropertyChanged("CanBeClientSorted");
                }
            }
        }

        [XmlElement("ResolveSubCubeBasedOnDimension")]
        public bool ResolveSubCubeBasedOnDimension
        {
            // The flags below are plain values, stored and serialized as XML elements; this class
            // only holds them.
            get { return _resolveSubCubeBasedOnDimension; }
            set
            {
                if (_resolveSubCubeBasedOnDimension != value)
                {
                    _resolveSubCubeBasedOnDimension = value;
                    RaisePropertyChanged("ResolveSubCubeBasedOnDimension");
                }
            }
        }

        [XmlElement("UseRunningTotalsForYesterday")]
        public bool UseRunningTotalsForYesterday
        {
            get { return _useRunningTotalsForYesterday; }
            set
            {
                if (_useRunningTotalsForYesterday != value)
                {
                    _useRunningTotalsForYesterday = value;
                    RaisePropertyChanged("UseRunningTotalsForYesterday");
                }
            }
        }

        /// <summary>
        /// Returns the first calculated member or measure whose unique name equals the unique name
        /// of one of the column's members (ignoring case); null when the definition is null or
        /// nothing matches.
        /// </summary>
        public static QueryDefinitionBaseElement GetMemberFromQueryColumn(QueryColumn queryColumn, QueryDefinition queryDefinition)
        {
            // A null definition gives null. Otherwise FindMember reads queryColumn.Members, so
            // queryColumn must then be set.
            if (queryDefinition == null)
            {
                return null;
            }
            // Calculated members are searched before MeasureMembers, so when both hold the same
            // unique name the calculated member is returned.
            IEnumerable<QueryDefinitionBaseElement> members = queryDefinition.CalculatedMembers.Cast<QueryDefinitionBaseElement>().Concat(queryDefinition.MeasureMembers);
            return FindMember(queryColumn, members);
        }

        /// <summary>
        /// As GetMemberFromQueryColumn, but looks among the calculated members only.
        /// </summary>
        public static CalculatedMember GetCalculatedMemberFromQueryColumn(QueryColumn queryColumn, QueryDefinition queryDefinition)
        {
            if (queryDefinition == null)
            {
                return null;
            }
            // The as cast makes the result either a CalculatedMember or null.
            return FindMember(queryColumn, queryDefinition.CalculatedMembers) as CalculatedMember;
        }

        private static QueryDefinitionBaseElement FindMember(QueryColumn queryColumn, IEnumerable<QueryDefinitionBaseElement> members)
        {
            // The outer loop runs over the candidates and the inner loop over the column's
            // members, so the first candidate in list order with any match wins. Example:
            // candidates [A, B] and column members [B, A] return A.
            foreach (QueryDefinitionBaseElement member in members)
            {
                // Candidates with a null or empty unique name are skipped, so an empty name never
                // matches an empty column member name.
                if (string.IsNullOrEmpty(member.UniqueName))
                {
                    continue;
                }
                foreach (QueryMember columnMember in queryColumn.Members)
                {
                    // The comparison ignores case, so "[Measures].[Sales]" matches
                    // "[measures].[sales]".
                    if (string.Equals(columnMember.UniqueName, member.UniqueName, StringComparison.OrdinalIgnoreCase))
                    {
                        return member;
                    }
                }
            }
            // This is also the result when there are no candidates or the column has no members.
            return null;
        }
    }
}
