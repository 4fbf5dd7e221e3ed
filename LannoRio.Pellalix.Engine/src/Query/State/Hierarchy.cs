/*
 * Groups the definition elements and free-text tuples of one axis hierarchy and renders them as
 * MDX text through the computed Expression. When free-text tuples exist, Expression takes the
 * sub-cube form, which renders the elements with free-text handling turned off and then appends
 * each tuple as a two-member set. Otherwise the elements alone are rendered as a comma-separated
 * list. The SubCubeBehavior helpers report how the elements are to be placed relative to a
 * sub-cube or WHERE clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class Hierarchy : QueryStateBaseElement
    {

        private List<QueryDefinitionBaseElement> _elements;
        /// <summary>
        /// Setting it also sets Hierarchy, so a hierarchy's Hierarchy equals its unique name;
        /// Axis.GetProperHierarchy matches on UniqueName.
        /// </summary>
        [XmlElement(ElementName = "UniqueName")]
        public new string UniqueName
        {
            get
            {
                return base.UniqueName;
            }
            set
            {
                this.Hierarchy = value;
                base.UniqueName = value;
            }
        }

        /// <summary>
        /// Hides the base Elements with a list of definition elements, created lazily so the getter
        /// never returns null.
        /// </summary>
        [XmlArray(ElementName = "Elements")]
        public new List<QueryDefinitionBaseElement> Elements
        {
            get
            {
                if (_elements == null)
                {
                    _elements = new List<QueryDefinitionBaseElement>();
                }
                return _elements;
            }
            set { _elements = value; }
        }

        private List<Tuple> _freeTextTuples; 
        [XmlArray(ElementName = "FreeTextTuples")]
        public List<Tuple> FreeTextTuples
        {
            get 
            {
                if (_freeTextTuples == null)
                {
                    _freeTextTuples = new List<Tuple>();
                }
                return _freeTextTuples; 
            }
            set
            {
                _freeTextTuples = value;
            }
        }
        /// <summary>
        /// Computed on every read and excluded from XML, JSON and BSON serialization, so it is
        /// never stored.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public override string Expression
        {
            get
            {
                return BuildExpression();
            }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool HasFreeTextFilterMember
        {
            get
            {
                if (this.FreeTextTuples != null && this.FreeTextTuples.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public bool HasElementWithAlwaysSubCube
        {
            get
            {
                return this.Elements.Any(p => p.SubCubeBehavior == SubCubeBehavior.AlwaysSubCube);
            }
        }
        /// <summary>
        /// Also true for an empty element list, since zero matches equal zero elements.
        /// </summary>
        public bool HasOnlyElementsWithAlwaysWhere
        {
            get
            {
                if (this.Elements.Where(p => p.SubCubeBehavior == SubCubeBehavior.AlwaysWhere).Count() == this.Elements.Count())
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Yields the element set followed by " ON 0 FROM (SELECT " and a pair set per free-text
        /// tuple, joined by " +"; every tuple must have at least two elements.
        /// </summary>
        private string BuildSubCubeExpression()
        {
            StringBuilder expressionBuilder = new StringBuilder();
            // Without elements no prefix is written and the text starts at the first tuple set.
            // Example: element text "[A].[x]" with tuples (p,q) and (r,s) gives "[A].[x] ON 0 FROM
            // (SELECT " and a line break, then " {p,q} + {r,s}".
            if (this.Elements.Count > 0)
            {
                string mdxExpressions = BuildExpression(true);
                expressionBuilder.AppendLine(mdxExpressions + " ON 0 FROM (SELECT ");
                

            }
            bool firstTuple = true;
            foreach (Tuple item in this.FreeTextTuples)
            {
                if (!firstTuple)
                {
                    expressionBuilder.Append(" +");
                }
                firstTuple = false;
                expressionBuilder.Append(" {");
                expressionBuilder.Append(item.Elements[0].Expression);
                expressionBuilder.Append(",");
                expressionBuilder.Append(item.Elements[1].Expression);
                expressionBuilder.Append("}");            
            }
            
            return expressionBuilder.ToString();    
            
        }
        /// <summary>
        /// freeTextHandled is true only when called from BuildSubCubeExpression, which stops the
        /// two methods from calling each other endlessly.
        /// </summary>
        private string BuildExpression(bool freeTextHandled=false)
        {
            if (this.HasFreeTextFilterMember && freeTextHandled==false)
            {
                return BuildSubCubeExpression();
            }
            StringBuilder expressionBuilder = new StringBuilder();

            // A hierarchy with no elements renders as "Null".
            if (this.Elements.Count == 0)
            {
                expressionBuilder.Append("Null");
            }
            else
            {
                foreach (QueryDefinitionBaseElement element in this.Elements)
                {
                    // Elements marked for the sub-cube WHERE are skipped here but still count
                    // toward the brace rule below.
                    if (!element.IsIncludedInSubCubeWhere)
                    {
                        if (element.SourceType == ElementSourceType.None)
                        {
                            // Sets render by name alone; members get the hierarchy prefix, or the
                            // dimension when no hierarchy is set, so "[H]" and "[m]" give
                            // "[H].[m]".
                            if (element.IsSet)
                            {
                                expressionBuilder.Append(element.Name + ",");
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(element.Hierarchy))
                                {
                                    expressionBuilder.Append(element.Hierarchy + ".");
                                }
                                else if (!String.IsNullOrEmpty(element.Dimension))
                                {
                                    expressionBuilder.Append(element.Dimension + ".");
                                }
                                expressionBuilder.Append(element.Name + ",");
                            }
                        }
                        else
                        {
                            expressionBuilder.Append(element.Expression + ",");
                        }
                    }
                }
                // Drops the trailing comma; the length check covers every element having been
                // skipped.
                if (expressionBuilder.Length > 0)
                {
                    expressionBuilder.Remove(expressionBuilder.Length - 1, 1);
                }
                // Braces follow the total element count, so two elements with one skipped still
                // wrap a single item, and all skipped gives "{}".
                if (this.Elements.Count > 1)
                {
                    expressionBuilder.Insert(0, "{");
                    expressionBuilder.Append("}");
                }
            }
            return expressionBuilder.ToString();
        }
    }

}
