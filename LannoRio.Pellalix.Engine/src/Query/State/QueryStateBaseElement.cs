/*
 * Adds a query-state layer on top of BaseElement: a level attribute hierarchy name, a constructor
 * that seeds the cube, dimension, hierarchy and unique name from a schema element, and a Clone
 * that Tuple.Clone uses for each element.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.Schemas;



using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State
{
    [XmlType(Namespace = "Pellalix.Olap.QueryState")]
    public class QueryStateBaseElement : BaseElement
    {
        public QueryStateBaseElement() : base()
        {
        }

        /// <summary>
        /// The attribute hierarchy behind the element's level; the date picker names its DAX date
        /// column after it when set.
        /// </summary>
        public string LevelAttributeHierarchyName { get; set; }

        public QueryStateBaseElement(SchemaBaseElement SchemaBase) : this()
        {
            CubeName = SchemaBase.CubeName;
            Dimension = SchemaBase.Dimension;
            Hierarchy = SchemaBase.Hierarchy;
            UniqueName = SchemaBase.UniqueName;
        }
        /// <summary>
        /// Copies only Caption, CubeName, Dimension, Hierarchy, ImageKey and UniqueName.
        /// LevelAttributeHierarchyName and every other base property start at their defaults in the
        /// copy.
        /// </summary>
        public QueryStateBaseElement Clone()
        {
            return new QueryStateBaseElement()
            {
                Caption = Caption,
                CubeName = CubeName,
                Dimension = Dimension,
                Hierarchy = Hierarchy,
                ImageKey = ImageKey,
                UniqueName = UniqueName

            };
        }
    }
}
