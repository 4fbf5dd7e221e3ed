/*
 * Result-shaping options for a query state, serialized as XML elements with the given names and
 * annotated with ComponentModel category and description attributes. The constructor sets the
 * limit, empty-inclusion and hierarchize defaults, while the null-on-axis flags, the ordering
 * unique name and the order type keep their language defaults.
 */
using System;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Olap;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class QueryStateProperties
    {
        /// <summary>
        /// Zero limits, empty rows and columns included, rows hierarchized and columns not; every
        /// other property keeps its language default.
        /// </summary>
        public QueryStateProperties()
        {
            this.MaxColumnCount = 0;
            this.MaxRowCount = 0;
            this.IncludeEmptyColumns = true;
            this.IncludeEmptyRows = true;
            this.HierarchizeColumns = false;
            this.HierarchizeRows = true;
        }
        /// <summary>
        /// Category and Description are read by designers such as a property grid for grouping and
        /// help text; XmlElement fixes the serialized element name.
        /// </summary>
        [XmlElement(ElementName = "MaxColumnCount")]
        [Category("Result Limitiations")]
        [Description("Integer used to limit the number of columns returned by the query. If set to 0 (default), no limitations are enforced.")]
        public int MaxColumnCount
        {
            get;
            set;
        }

        [XmlElement(ElementName = "MaxRowCount")]
        [Category("Result Limitiations")]
        [Description("Integer used to limit the number of rows returned by the query. If set to 0 (default), no limitations are enforced.")]
        public int MaxRowCount
        {
            get;
            set;
        }
        [XmlElement(ElementName = "IncludeEmptyColumns")]
        [Category("Result Limitiations")]
        [Description("Boolean flag to determine whether to include columns with no values or not. Default is True")]
        public bool IncludeEmptyColumns
        {
            get;
            set;
        }

        [XmlElement(ElementName = "IncludeEmptyRows")]
        [Category("Result Limitiations")]
        [Description("Boolean flag to determine whether to include rows with no values or not. Default is True")]
        public bool IncludeEmptyRows
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor does not set this, so a new instance starts at false; the same holds for
        /// IncludeNullOnColumns.
        /// </summary>
        [XmlElement(ElementName = "IncludeNullOnRows")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to include NULL ON ROWS if there are no elements on rows or not. Default is True")]
        public bool IncludeNullOnRows
        {
            get;
            set;
        }

        [XmlElement(ElementName = "IncludeNullOnColumns")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to include NULL ON COLUMNS if there are no elements on columns or not. Default is True")]
        public bool IncludeNullOnColumns
        {
            get;
            set;
        }

        [XmlElement(ElementName = "HierarchizeColumns")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to hierarchize the the columns or not. When columns are hierarchized, the element's natural hierarchy and order is preserved (HALVOR, KAN DU SI NOE MER FORNUFTIG HER...??). Default is False")]
        public bool HierarchizeColumns
        {
            get;
            set;
        }

        [XmlElement(ElementName = "HierarchizeRows")]
        [Category("Hierarchy and ordering")]
        [Description("Boolean flag to determine whether to hierarchize the the rows or not. When rows are hierarchized, the element's natural hierarchy and order is preserved (HALVOR, KAN DU SI NOE MER FORNUFTIG HER...??). Default is True")]
        public bool HierarchizeRows
        {
            get;
            set;
        }

        /// <summary>
        /// Null on a new instance, so no ordering member is set by default.
        /// </summary>
        [XmlElement(ElementName = "OrderByUniqueName")]
        [Category("Hierarchy and ordering")]
        public string OrderByUniqueName
        {
            get;
            set;
        }
        /// <summary>
        /// Starts at the enum's zero value, since the constructor does not set it.
        /// </summary>
        [XmlElement(ElementName = "OrderType")]
        [Category("Hierarchy and ordering")]
        public OrderType OrderType
        {
            get;
            set;
        }
    }
}
