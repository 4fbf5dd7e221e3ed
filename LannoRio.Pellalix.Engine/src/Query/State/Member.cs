/*
 * Query-state element that can be created empty or filled from a schema element.
 */
using System.Xml.Serialization;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.Schemas;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class Member : QueryStateBaseElement
    {
        public Member()
        {
        }
        /// <summary>
        /// Copies cube, dimension, hierarchy, unique name and expression; caption and name stay
        /// unset.
        /// </summary>
        public Member(SchemaBaseElement SchemaBase)
            : this()
        {
            this.CubeName = SchemaBase.CubeName;
            this.Dimension = SchemaBase.Dimension;
            this.Hierarchy = SchemaBase.Hierarchy;
            this.UniqueName = SchemaBase.UniqueName;
            this.Expression = SchemaBase.Expression;
        }
    }
}
