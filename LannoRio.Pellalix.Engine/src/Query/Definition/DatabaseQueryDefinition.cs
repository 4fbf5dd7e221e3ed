/*
 * Holds a database (non-MDX) query definition: the target database, a free-text query expression,
 * a row limit, and three ordered lists of where, order-by and group-by elements, plus the
 * parameter and custom-filter lists kept by the base class. Every settable value raises a
 * property-change notification only when it actually changes, and each element list forwards both
 * its collection changes and its items' property changes as a change of the owning list property.
 * Elements dropped in from a schema go through a database check that can also fill in the database
 * and connection on first use. Renaming a parameter rewrites its old unique name to the new one
 * inside the expression text.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Pellalix.Common.Collections;
using Pellalix.Common.Logging;
using Pellalix.Common.Olap;
using Pellalix.Common.Olap;
using Pellalix.Common;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.ReportDefinition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// Registers both parameter types with XmlSerializer so members that hold base-typed parameters
    /// can be written and read back with their concrete type.
    /// </summary>
    [XmlInclude(typeof(Parameter))]
    [XmlInclude(typeof(DatabaseParameter))]
    public class DatabaseQueryDefinition : CommonQueryDefinition
    {
        /// <summary>
        /// Used by the database check to report a rejected element.
        /// </summary>
        ILogger<DatabaseQueryDefinition> log;
        string _database = string.Empty;
        /// <summary>
        /// Starts at 0, which the property description treats as no limit.
        /// </summary>
        int _maxRowCount;
        string _expression = string.Empty;
        /// <summary>
        /// These three lists stay null until their property getter or setter is first used; the
        /// getter then creates and subscribes them.
        /// </summary>
        ObservableCollectionEx<DatabaseQueryElement> _whereClauses;
        ObservableCollectionEx<DatabaseQueryElement> _orderBy;
        ObservableCollectionEx<DatabaseQueryElement> _groupBy;


        /// <summary>
        /// Marks the definition as non-MDX and takes its logger from the shared static factory.
        /// </summary>
        public DatabaseQueryDefinition() : base()
        {
            IsMDXQuery = false;
            this.log = Logging.LoggerFactory.CreateLogger<DatabaseQueryDefinition>();
        }
        
        [XmlElement("Database")]
        public string Database
        {
            get { return this._database; }
            set
            {
                // Comparing first means that assigning the same value raises no notification.
                if (this._database != value)
                {
                    this._database = value;
                    RaisePropertyChanged("Database");
                }
            }
        }

        [XmlElement(ElementName = "MaxRowCount")]
        [Category("Result Limitiations"), Description("Integer used to limit the number of rows returned by the query. If set to 0 (default), no limitations are enforced.")]
        public int MaxRowCount
        {
            get { return this._maxRowCount; }
            set
            {
                if (this._maxRowCount != value)
                {
                    this._maxRowCount = value;
                    RaisePropertyChanged("MaxRowCount");
                }
            }
        }

        /// <summary>
        /// Both this element and the Expression element read and write the same field, so
        /// serializing writes the same text twice, and on deserializing whichever of the two is
        /// read last wins.
        /// </summary>
        [XmlElement("SelectedElementExpression")]
        public string SelectedElementExpression
        {
            // kept for legacy reasons
            get
            {
                return Expression;
            }
            set
            {
                Expression = value;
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

        [XmlArray("WhereClauses")]
        public ObservableCollectionEx<DatabaseQueryElement> WhereClauses
        {
            get
            {
                // Lazy creation also wires up the change handlers, so a list created on first read
                // reports its edits as WhereClauses changes just as an assigned list does.
                if (_whereClauses == null)
                {
                    _whereClauses = new ObservableCollectionEx<DatabaseQueryElement>();
                    _whereClauses.CollectionChanged += _whereClauses_CollectionChanged;
                    _whereClauses.PropertyChanged += WhereClause_PropertyChanged;
                }
                return _whereClauses;
            }
            set
            {
                if (_whereClauses != value)
                {
                    // The new list is subscribed before the notification is raised, so listeners
                    // that react by editing it are already tracked.
                    _whereClauses = value;
                    _whereClauses.CollectionChanged += _whereClauses_CollectionChanged;
                    _whereClauses.PropertyChanged += WhereClause_PropertyChanged;
                    RaisePropertyChanged("WhereClauses");
                }
            }
        }

        [XmlArray("OrderBy")]
        public ObservableCollectionEx<DatabaseQueryElement> OrderBy
        {
            get
            {
                if (_orderBy == null)
                {
                    _orderBy = new ObservableCollectionEx<DatabaseQueryElement>();
                    _orderBy.CollectionChanged += _orderBy_CollectionChanged;
                    _orderBy.PropertyChanged += OrderBy_PropertyChanged;
                }
                return _orderBy;
            }
            set
            {
                if (_orderBy != value)
                {
                    // As with WhereClauses, an assigned collection gets the change handlers, so
                    // later edits inside it raise the OrderBy notification.
                    _orderBy = value;
                    if (_orderBy != null)
                    {
                        _orderBy.CollectionChanged += _orderBy_CollectionChanged;
                        _orderBy.PropertyChanged += OrderBy_PropertyChanged;
                    }
                    RaisePropertyChanged("OrderBy");
                }
            }
        }

        [XmlArray("GroupBy")]
        public ObservableCollectionEx<DatabaseQueryElement> GroupBy
        {
            get
            {
                if (_groupBy == null)
                {
                    _groupBy = new ObservableCollectionEx<DatabaseQueryElement>();
                    _groupBy.CollectionChanged += _groupBy_CollectionChanged;
                    _groupBy.PropertyChanged += GroupBy_PropertyChanged;
                }
                return _groupBy;
            }
            set
            {
                if (_groupBy != value)
                {
                    // As with OrderBy, an assigned collection is subscribed, so edits to its
                    // items raise GroupBy.
                    _groupBy = value;
                    if (_groupBy != null)
                    {
                        _groupBy.CollectionChanged += _groupBy_CollectionChanged;
                        _groupBy.PropertyChanged += GroupBy_PropertyChanged;
                    }
                    RaisePropertyChanged("GroupBy");
                }
            }
        }

        /// <summary>
        /// Any add, remove, move or reset in the order-by list is reported as a change of the whole
        /// OrderBy property.
        /// </summary>
        private void _orderBy_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("OrderBy");
        }


        /// <summary>
        /// Item property changes whose names appear in GlobalConstants.PropertyIgnore are dropped;
        /// all others mark OrderBy as changed.
        /// </summary>
        private void OrderBy_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
                RaisePropertyChanged("OrderBy");
        }

        /// <summary>
        /// Same filtering as for OrderBy, but reported as a change of WhereClauses.
        /// </summary>
        private void WhereClause_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
                RaisePropertyChanged("WhereClauses");
        }

        private void _whereClauses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("WhereClauses");
        }

        /// <summary>
        /// Same filtering as for the other lists, reported as a change of GroupBy.
        /// </summary>
        private void GroupBy_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
                RaisePropertyChanged("GroupBy");
        }

        private void _groupBy_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("GroupBy");
        }

        [XmlAttribute("CacheCategory")]
        public override string CacheCategory 
        { 
            // If no category was set explicitly, the connection ID is used instead, so queries on
            // the same connection share a category; for example, an empty base value with
            // ConnectionID "conn1" yields "conn1".
            get
            {
                if (!string.IsNullOrEmpty(base.CacheCategory))
                    return base.CacheCategory;
                return this.ConnectionID;
            }
            set 
            {
                base.CacheCategory = value;
            } 
        }
        

        /// <summary>
        /// This is a plain case-sensitive substring test on the caption, so a caption "Year" also
        /// counts as in use when the expression only contains "Year2".
        /// </summary>
        public bool IsElementInUseInQuery(QueryDefinitionBaseElement param)
        {
                if (Expression.Contains(param.Caption))
                    return true;
            
            return false;
        }

        /// <summary>
        /// MemberwiseClone copies the fields, so the clone refers to the same element lists, and
        /// those lists still carry handlers that notify the original object.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone() as DatabaseQueryDefinition;
        }

        /// <summary>
        /// Only the caption is checked; on failure the message is left in ValidationMessage for the
        /// caller to show.
        /// </summary>
        public override bool Validate()
        {           
            if (string.IsNullOrEmpty(Caption))
            {
                ValidationMessage = "The caption of a database query cannot be empty. Please supply a caption for the query.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Public entry point to the same removal RemoveElement uses for the Parameters area: match
        /// by unique name ignoring case, together with source type.
        /// </summary>
        public void RemoveParameter(Parameter param)
        {
            RemoveFromParameters(param);
        }

        /// <summary>
        /// Matches the unique name exactly and case-sensitively, unlike the removal lookup, and
        /// returns null when there is no match.
        /// </summary>
        public override Parameter GetParameter(string paramName)
        {
            return Parameters.Where(c => c.UniqueName == paramName).FirstOrDefault();
        }

        /// <summary>
        /// Schema elements must pass the database check first. After that only a DatabaseParameter
        /// is added to Parameters and only a CustomFilterDefault to CustomFilterDefaults; any other
        /// type, or any other area, is ignored.
        /// </summary>
        public void AddNewElement(QueryDefinitionBaseElement Element, DatabaseQueryStructureArea Area)
        {
            if (VerifyCube(Element))
            {
                switch (Area)
                {
                    case DatabaseQueryStructureArea.Parameters:
                        DatabaseParameter param = Element as DatabaseParameter;
                        if (param != null)
                            Parameters.Add(param);
                        break;
                    case DatabaseQueryStructureArea.CustomFilters:
                        CustomFilterDefault customfilter = Element as CustomFilterDefault;
                        if (customfilter != null)
                            CustomFilterDefaults.Add(customfilter);
                        break;
                }
            }
        }


        /// <summary>
        /// Null elements and the Parameters and CustomFilters areas are ignored here; an added
        /// element reaches listeners through the list's own change handler.
        /// </summary>
        public void AddNewElement(DatabaseQueryElement Element, DatabaseQueryStructureArea Area)
        {
            switch (Area)
            {
                case DatabaseQueryStructureArea.Where:
                    if (Element != null)
                        WhereClauses.Add(Element);
                    break;
                case DatabaseQueryStructureArea.OrderBy:
                    if (Element != null)
                        OrderBy.Add(Element);
                    break;
                case DatabaseQueryStructureArea.GroupBy:
                    if (Element != null)
                        GroupBy.Add(Element);
                    break;
            }
        }

        /// <summary>
        /// Areas other than Parameters and CustomFilters are not handled by this overload.
        /// </summary>
        public void RemoveElement(QueryDefinitionBaseElement Element, DatabaseQueryStructureArea Area)
        {
            switch (Area)
            {
                case DatabaseQueryStructureArea.Parameters:
                    RemoveFromParameters(Element);
                    break;
                case DatabaseQueryStructureArea.CustomFilters:
                    RemoveFromCustomFilters(Element);
                    break;
            }
        }

        /// <summary>
        /// Elements are found by ID rather than by reference, so a separate instance with the same
        /// ID removes the stored one; only the first match is removed.
        /// </summary>
        public void RemoveElement(DatabaseQueryElement Element, DatabaseQueryStructureArea Area)
        {
            switch (Area)
            {
                case DatabaseQueryStructureArea.Where:
                    DatabaseQueryElement whereElement = this.WhereClauses.Where(m => m.ID == Element.ID).FirstOrDefault();
                    if (whereElement != null)
                    {
                        WhereClauses.Remove(whereElement);
                        RaisePropertyChanged("WhereClauses");
                    }
                    break;
                case DatabaseQueryStructureArea.OrderBy:
                    DatabaseQueryElement orderByElement = this.OrderBy.Where(m => m.ID == Element.ID).FirstOrDefault();
                    if (orderByElement != null)
                    {
                        OrderBy.Remove(orderByElement);
                        RaisePropertyChanged("OrderBy");
                    }
                    break;
                case DatabaseQueryStructureArea.GroupBy:
                    DatabaseQueryElement groupByElement = this.GroupBy.Where(m => m.ID == Element.ID).FirstOrDefault();
                    if (groupByElement != null)
                    {
                        GroupBy.Remove(groupByElement);
                        RaisePropertyChanged("GroupBy");
                    }
                    break;
            }
        }

        private void RemoveFromParameters(QueryDefinitionBaseElement Element)
        {
            // A parameter matches when its unique name is equal ignoring case and its source type
            // is also equal; for example, "@Region" matches "@region" only when both have the same
            // source type.
            Parameter p = this.Parameters.Where(m => m.UniqueName.ToLower() == Element.UniqueName.ToLower() && m.SourceType == Element.SourceType).FirstOrDefault();
            if (p != null)
            {
                Parameters.Remove(p);
                RaisePropertyChanged("Parameters");
            }
        }

        private void RemoveFromCustomFilters(QueryDefinitionBaseElement Element)
        {
            // Uses the same name-and-source-type rule as parameter removal.
            CustomFilterDefault c = this.CustomFilterDefaults.Where(m => m.UniqueName.ToLower() == Element.UniqueName.ToLower() && m.SourceType == Element.SourceType).FirstOrDefault();
            if (c != null)
            {
                CustomFilterDefaults.Remove(c);
                RaisePropertyChanged("CustomFilterDefaults");
            }
        }
                        
        /// <summary>
        /// Gatekeeper for schema elements: it rejects null, lets calculated members through without
        /// checks, and otherwise requires the element's cube to match the query's database.
        /// </summary>
        private bool VerifyCube(BaseElement Element)
        {
            if (Element == null)
                return false;

            // The exact-type test means a subclass of CalculatedMember is not exempted and still
            // goes through the database check.
            if (Element.GetType() == typeof(CalculatedMember))
                return true;


            // The comparison ignores case, so a database "Sales" accepts an element from cube
            // "sales"; with no database set yet, any cube passes.
            if (!string.IsNullOrEmpty(Database) && Element.CubeName.ToLower() != Database.ToLower())
            {
                log.LogError("Database differs on the query and the dropped memeber. Cannot add member: " + Element.UniqueName);
                return false;
            }

            // The first accepted element fixes the database, and later elements from other cubes
            // are then rejected.
            if (string.IsNullOrEmpty(Database))
                Database = Element.CubeName;
            // A connection already set on the query is kept; the element's connection is adopted
            // only when none is set.
            if (this._connection == null && Element.QueryConnection != null)
                Connection = Element.QueryConnection;

            return true;
        }


        /// <summary>
        /// Hands the element to the axis, which does the actual placement.
        /// </summary>
        private void AddSchemaElementToAxis(Axis axis, QueryDefinitionBaseElement Element)
        {
            string dragSourceType = Element.GetType().Name;
            axis.AddElement(Element);
        }

        /// <summary>
        /// Only changes raised by the parameter collection itself are processed; any other sender
        /// returns at once without a notification.
        /// </summary>
        protected override void ParameterDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ObservableCollectionEx<Parameter> paramList = sender as ObservableCollectionEx<Parameter>;
            if (paramList == null)
                return;

            // The property name is compared ignoring case. On a rename, every parameter's old name
            // is replaced by its current name in the expression; for example, UniqueNameOld "@p1"
            // and UniqueName "@region" turn "x = @p1 or y = @p1" into "x = @region or y =
            // @region", because Replace rewrites all occurrences.
            if (e.PropertyName.ToLower() == "uniquename")
            {
                foreach (QueryDefinitionBaseElement param in paramList)
                {
                    if (param != null)
                    {
                        if (Expression.Contains(param.UniqueNameOld))
                        {
                            Expression = Expression.Replace(param.UniqueNameOld, param.UniqueName);
                        }
                    }
                }
            }
            // Any property change from the parameter collection, not only a rename, is reported as
            // a change of Parameters.
            RaisePropertyChanged("Parameters");
        }

        #region Export Methods



        /// <summary>
        /// Builds a fixed map that does not depend on the query contents: "Y-axis" maps to the row
        /// source and "X-axis" to the column source, and each holds a single AxisInfo with the same
        /// caption that is not marked as default.
        /// </summary>
        public Dictionary<string, Tuple<HierarchySource, ObservableCollectionEx<AxisInfo>>> GetUniqueHierarchies()
        {
            Dictionary<string, Tuple<HierarchySource, ObservableCollectionEx<AxisInfo>>> hierarchies = new Dictionary<string, Tuple<HierarchySource, ObservableCollectionEx<AxisInfo>>>();

            ObservableCollectionEx<AxisInfo> rowFields = new ObservableCollectionEx<AxisInfo>();
            rowFields.Add(new AxisInfo()
            {
                AxisCaption = "Y-axis",
                AxisIsDefault = false,
            });
            // The dictionary is new for each call, so adding both keys cannot hit a duplicate-key
            // error.
            hierarchies.Add("Y-axis", new Tuple<HierarchySource, ObservableCollectionEx<AxisInfo>>(HierarchySource.Row, rowFields));

            ObservableCollectionEx<AxisInfo> colFields = new ObservableCollectionEx<AxisInfo>();
            colFields.Add(new AxisInfo()
            {
                AxisCaption = "X-axis",
                AxisIsDefault = false,
            });
            hierarchies.Add("X-axis", new Tuple<HierarchySource, ObservableCollectionEx<AxisInfo>>(HierarchySource.Column, colFields));

            return hierarchies;
        }
        #endregion
    }
}
