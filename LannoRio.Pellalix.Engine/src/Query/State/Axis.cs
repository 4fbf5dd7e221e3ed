/*
 * Represents one query axis as an ordered list of hierarchies, each holding the definition
 * elements and free-text tuples that belong to it. Every add goes through GetProperHierarchy,
 * which finds a matching hierarchy by its dimension and hierarchy names or appends a new one.
 * State elements become new definition elements on the way in, while definition elements and
 * tuples are stored as given. Clone rebuilds the grouping by replaying stored elements and tuples
 * through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class Axis : QueryStateBaseElement
    {
        public Axis()
        {
        }

        /// <summary>
        /// Kept in first-seen order; entries are created only by GetProperHierarchy, so a hierarchy
        /// appears once something is added to it.
        /// </summary>
        [XmlArray(ElementName = "Hierarchies")]
        public List<Hierarchy> Hierarchies = new List<Hierarchy>();
        private bool _hierarchize;
        [XmlElement(ElementName="Hierarchize")]
        public bool Hierarchize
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
        /// <summary>
        /// Starts true, while Hierarchize starts false; both setters raise a change notification
        /// only when the value actually changes.
        /// </summary>
        private bool _hierarchicalSorting = true;
        [XmlElement(ElementName = "HierarchicalSorting")]
        public bool HierarchicalSorting
        {
            get { return _hierarchicalSorting; }
            set
            {
                if (_hierarchicalSorting != value)
                {
                    _hierarchicalSorting = value;
                    RaisePropertyChanged("HierarchicalSorting");
                }
            }
        }
        /// <summary>
        /// The hierarchy is picked from the tuple's first element, so a tuple with no elements
        /// throws; the tuple instance itself is stored.
        /// </summary>
        public void AddFreeTextTuple(Tuple freeTextTuple)
        {
            GetProperHierarchy(freeTextTuple.Elements[0]).FreeTextTuples.Add(freeTextTuple);
        }
        public void AddElement(QueryStateBaseElement Element)
        {
            AddElement(Element, ElementSourceType.None);
        }
        /// <summary>
        /// Builds a new definition element from the state element's fields, so later edits to the
        /// argument do not reach the axis. In Hierarchy.BuildExpression, None composes hierarchy or
        /// dimension plus name; other source types use Expression.
        /// </summary>
        public void AddElement(QueryStateBaseElement Element, ElementSourceType sourceType)
        {
            Hierarchy hierarchy = GetProperHierarchy(Element);
            QueryDefinitionBaseElement newElement = new QueryDefinitionBaseElement
            {
                CubeName = Element.CubeName,
                Dimension = Element.Dimension,
                Hierarchy = Element.Hierarchy,
                UniqueName = Element.UniqueName, 
                Expression = Element.Expression, 
                Caption = Element.Caption,
                Name = Element.Name
                , SubCubeBehavior = Element.SubCubeBehavior
            };
            newElement.SourceType = sourceType;
            hierarchy.Elements.Add(newElement);
        }
        /// <summary>
        /// Stores the given instance, not a copy.
        /// </summary>
        public void AddElement(QueryDefinitionBaseElement Element)
        {
            Hierarchy hierarchy = GetProperHierarchy(Element);
            hierarchy.Elements.Add(Element);
        }

        public void Clear()
        {
            Hierarchies.Clear();
        }

        /// <summary>
        /// Clone the axis
        /// </summary>
        public Axis Clone()
        {
            // Axis-level fields are copied directly; hierarchies are rebuilt by replaying elements
            // and tuples, so those instances are shared with the source and a hierarchy holding
            // neither is not reproduced.
            Axis axis = new Axis();
            axis.Caption = this.Caption;
            axis.CubeName = this.CubeName;
            axis.Dimension = this.Dimension;
            axis.Hierarchy = this.Hierarchy;
            axis.ImageKey = this.ImageKey;
            axis.Name = this.Name;
            axis.UniqueName = this.UniqueName;
            axis.Hierarchize = this.Hierarchize;
            axis.HierarchicalSorting = this.HierarchicalSorting;

            foreach (Hierarchy hierarchy in this.Hierarchies)
            {
                foreach (QueryDefinitionBaseElement baseElement in hierarchy.Elements)
                {
                    axis.AddElement(baseElement);
                }
                foreach (var freeTextTuple in hierarchy.FreeTextTuples)
                {
                    axis.AddFreeTextTuple(freeTextTuple);
                }
            }
            return axis;
        }
        private Hierarchy GetProperHierarchy(BaseElement Element)
        {
            // An element with Dimension "[D]" and Hierarchy "[H]" matches a hierarchy with
            // Dimension "[D]" and UniqueName "[H]", or with UniqueName "[D].[H]"; an element whose
            // Hierarchy is "[D].[H]" matches Dimension "[D]" with UniqueName "[H]". The first
            // match wins.
            Hierarchy hierarchy = this.Hierarchies.Where(h =>
                (h.Dimension == Element.Dimension && (h.UniqueName == Element.Hierarchy)) ||
                (h.UniqueName == Element.Dimension + "." + Element.Hierarchy)
                || (h.Dimension + "." + h.UniqueName == Element.Hierarchy)).FirstOrDefault();


            // No match appends a new hierarchy named after the element, so later elements of that
            // hierarchy land here.
            if (hierarchy == null)
            {
                hierarchy = new Hierarchy()
                {
                    UniqueName = Element.Hierarchy,
                    Dimension = Element.Dimension
                };

                this.Hierarchies.Add(hierarchy);
            }
            return hierarchy;
        }
    }
}
