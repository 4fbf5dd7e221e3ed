/*
 * Holds the result-limit, empty-row/column, hierarchy and ordering options of a query definition.
 * Each option is an XML-serialisable property backed by a private field. Property-grid Category
 * and Description attributes describe it in an editor. Setters notify listeners through
 * RaisePropertyChanged so a bound view can react to each change. Clone produces a shallow field
 * copy, for example so the options can be edited without touching the source instance.
 */
using Pellalix.Common;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    public class QueryProperties : INotifyPropertyChanged
    {
        // Default values
        private int _maxColumnCount;
        /// <summary>
        /// Like _maxColumnCount, 0 here means the row count is not limited.
        /// </summary>
        private int _maxRowCount;
        private bool _includeEmptyColumns = true;
        private bool _includeEmptyRows = true;
        /// <summary>
        /// Left at false, unlike _hierarchizeRows, so by default only rows are hierarchized.
        /// </summary>
        private bool _hierarchizeColumns;
        private bool _hierarchizeRows = true;
        private bool _hierarchicalSorting = true;
        /// <summary>
        /// Without an initializer this starts as null, which means no ordering member is set.
        /// _orderType starts at the enum's zero value.
        /// </summary>
        private string _orderByUniqueName;
        private OrderType _orderType;

        /// <summary>
        /// These two fields lack the underscore prefix but follow the same pattern. Both default to
        /// false and null.
        /// </summary>
        private bool useDrillDownNonEmptyExpression;
        private string drillDownNonEmptyExpression;


        public QueryProperties()
        {
           
        }

        #region Public XML properties




        [XmlElement(ElementName = "MaxColumnCount")]
        [Category("Result Limitiations")]
        [Description("Integer used to limit the number of columns returned by the query. If set to 0 (default), no limitations are enforced.")]
        public int MaxColumnCount
        {
            get { return this._maxColumnCount; }
            set
            {
                // Comparing before assigning means setting the current value again, such as 5 to
                // 5, raises no PropertyChanged event.
                if (this._maxColumnCount != value)
                {
                    this._maxColumnCount = value;
                    RaisePropertyChanged("MaxColumnCount");
                }
            }
        }






        [XmlElement(ElementName = "MaxRowCount")]
        [Category("Result Limitiations")]
        [Description("Integer used to limit the number of rows returned by the query. If set to 0 (default), no limitations are enforced.")]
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

        [XmlElement(ElementName = "IncludeEmptyColumns")]
        [Category("Result Limitiations")]
        [Description("Boolean flag to determine whether to include columns with no values or not. Default is True")]
        public bool IncludeEmptyColumns
        {
            get { return this._includeEmptyColumns; }
            set
            {
                if (this._includeEmptyColumns != value)
                {
                    this._includeEmptyColumns = value;
                    RaisePropertyChanged("IncludeEmptyColumns");
                }
            }
        }


        [XmlElement(ElementName = "IncludeEmptyRows")]
        [Category("Result Limitiations")]
        [Description("Boolean flag to determine whether to include rows with no values or not. Default is True")]
        public bool IncludeEmptyRows
        {
            get { return this._includeEmptyRows; }
            set
            {
                if (this._includeEmptyRows != value)
                {
                    this._includeEmptyRows = value;
                    RaisePropertyChanged("IncludeEmptyRows");
                }
            }
        }

        /// <summary>
        /// Turns on DrillDownNonEmptyExpression. The two are stored independently, so the
        /// expression can be set while this flag stays false.
        /// </summary>
        [XmlElement(ElementName = "UseDrillDownNonEmptyExpression")]
        [Category("Result Limitiations")]
        [Description("Boolean flag to determine whether to use Non-empty DrillDown Expression or not. Default is False")]
        public bool UseDrillDownNonEmptyExpression
        {
            get { return this.useDrillDownNonEmptyExpression; }
            set
            {
                if (this.useDrillDownNonEmptyExpression != value)
                {
                    this.useDrillDownNonEmptyExpression = value;
                    RaisePropertyChanged("UseDrillDownNonEmptyExpression");
                }
            }
        }


        [XmlElement(ElementName = "DrillDownNonEmptyExpression")]
        [Category("Result Limitiations")]
        [Description("String containing Non-empty DrillDown Expression.")]
        public string DrillDownNonEmptyExpression
        {
            get { return this.drillDownNonEmptyExpression; }
            set
            {
                // Strings compare by value here, so assigning an equal string raises no
                // notification. Changing null to an empty string still counts as a change.
                if (this.drillDownNonEmptyExpression != value)
                {
                    this.drillDownNonEmptyExpression = value;
                    RaisePropertyChanged("DrillDownNonEmptyExpression");
                }
            }
        }

        [XmlElement(ElementName = "HierarchizeColumns")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to hierarchize the the columns or not. When columns are hierarchized, the element's natural hierarchy and order is preserved (KARL, KAN DU SI NOE MER FORNUFTIG HER...??). Default is False")]
        public bool HierarchizeColumns
        {
            get { return this._hierarchizeColumns; }
            set
            {
                if (this._hierarchizeColumns != value)
                {
                    this._hierarchizeColumns = value;
                    RaisePropertyChanged("HierarchizeColumns");
                }
            }
        }

        [XmlElement(ElementName = "HierarchizeRows")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to hierarchize the the rows or not. When rows are hierarchized, the element's natural hierarchy and order is preserved (KARL, KAN DU SI NOE MER FORNUFTIG HER...??). Default is True")]
        public bool HierarchizeRows
        {
            get { return this._hierarchizeRows; }
            set
            {
                if (this._hierarchizeRows != value)
                {
                    this._hierarchizeRows = value;
                    RaisePropertyChanged("HierarchizeRows");
                }
            }
        }

        [XmlElement(ElementName = "HierarchicalSorting")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to sort this query hierarchically or not. Default is True")]
        public bool HierarchicalSorting
        {
            get { return this._hierarchicalSorting; }
            set
            {
                if (this._hierarchicalSorting != value)
                {
                    this._hierarchicalSorting = value;
                    RaisePropertyChanged("HierarchicalSorting");
                }
            }
        }

        /// <summary>
        /// This has no XmlElement attribute, so XmlSerializer writes it as an element named after
        /// the property, as it does for OrderType.
        /// </summary>
        public string OrderByUniqueName
        {
            get { return this._orderByUniqueName; }
            set
            {
                if (this._orderByUniqueName != value)
                {
                    this._orderByUniqueName = value;
                    RaisePropertyChanged("OrderByUniqueName");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one has no equality check, so every assignment raises
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        public OrderType OrderType
        {
            get { return this._orderType; }
            set
            {
                this._orderType = value;
                RaisePropertyChanged("OrderType");
            }
        }

        

        
       
       

        #endregion




        /// <summary>
        /// Nothing is raised when there are no subscribers. The handler receives this instance as
        /// sender and the property name as it appears in the XML element names.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// MemberwiseClone copies every field as it is, including the delegate behind
        /// PropertyChanged. Handlers subscribed to the original are therefore also invoked for
        /// changes made on the copy. Strings and the OrderType value are shared, which is harmless
        /// because the setters replace them rather than mutate them.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
