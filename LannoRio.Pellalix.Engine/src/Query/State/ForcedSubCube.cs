/*
 * Describes a sub-cube for one hierarchy and turns it into MDX on demand. Reading Mdx builds a
 * fresh QueryState whose X axis holds one element for this hierarchy, copies in the applied and
 * custom filters, and returns that state's Mdx. The axis content comes from the single
 * value-filter item's first tuple member when one is set, otherwise from one of two stored set
 * expressions chosen by whether any filter targets measures. Reading Mdx with a single
 * value-filter item set removes that item from AppliedFilterItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class ForcedSubCube
    {
        private string _setExpressionWithoutValueFilters = string.Empty;
        private string _setExpressionWithValueFilters = string.Empty;
        private string _hierarchy = string.Empty;
        private string _cubeName = string.Empty;
        private List<AppliedFilterItem> _appliedFilterItems;
        private List<AppliedCustomFilterItem> _appliedCustomFilterItems;
        private AppliedFilterItem _singleAppliedFilterValueItem;

        /// <summary>
        /// The getter creates an empty list whenever the field is null, including after null is
        /// assigned, so callers never receive null.
        /// </summary>
        [XmlArray(ElementName = "AppliedFilterItems")]
        public List<AppliedFilterItem> AppliedFilterItems
        {
            get
            {
                if (_appliedFilterItems == null)
                {
                    _appliedFilterItems = new List<AppliedFilterItem>();
                }
                return _appliedFilterItems;
            }
            set { _appliedFilterItems = value; }
        }
        /// <summary>
        /// Same lazy creation as AppliedFilterItems.
        /// </summary>
        [XmlArray(ElementName = "AppliedCustomFilterItems")]
        public List<AppliedCustomFilterItem> AppliedCustomFilterItems
        {
            get
            {
                if (_appliedCustomFilterItems == null)
                {
                    _appliedCustomFilterItems = new List<AppliedCustomFilterItem>();
                }
                return _appliedCustomFilterItems;
            }
            set { _appliedCustomFilterItems = value; }
        }
        public string SetExpressionWithoutValueFilters
        {
            get { return _setExpressionWithoutValueFilters; }
            set 
            {
                if (_setExpressionWithoutValueFilters != value)
                {
                    _setExpressionWithoutValueFilters = value;
                    
                }
            }
        }
        public string SetExpressionWithValueFilters
        {
            get { return _setExpressionWithValueFilters; }
            set
            {
                if (_setExpressionWithValueFilters != value)
                {
                    _setExpressionWithValueFilters = value;
                    
                }
            }
        }
        public string Hierarchy
        {
            get { return _hierarchy; }
            set
            {
                if (_hierarchy != value)
                {
                    _hierarchy = value;
                    
                }
            }
        }
        /// <summary>
        /// Takes the text between the first "[" and the first "]" of Hierarchy, brackets excluded:
        /// "[Product].[Category]" gives "Product". Empty when Hierarchy is empty, lacks either
        /// bracket, or has the first "]" before the first "[".
        /// </summary>
        public string Dimension
        {
            get
            {
                string _dim = string.Empty;
                if (!String.IsNullOrEmpty(_hierarchy))
                {
                    // Determine dimension name from hierarchy name
                    if (_hierarchy.Contains("[") && _hierarchy.Contains("]"))
                    {
                        int startIndex = _hierarchy.IndexOf("[");
						int endIndex = _hierarchy.IndexOf("]");
						if (startIndex > -1 && endIndex > startIndex)
						{
			                _dim = _hierarchy.Substring(startIndex + 1, endIndex - startIndex - 1);
						}
                    }
                }
                return _dim;
            }
        }
        public string CubeName
        {
            get { return _cubeName; }
            set
            {
                if (_cubeName != value)
                {
                    _cubeName = value;
                    
                }
            }
        }
        /// <summary>
        /// When set, BuildMdx uses this item's first tuple member as axis content instead of either
        /// stored set expression.
        /// </summary>
        public AppliedFilterItem SingleAppliedValueFilterItem
        {
            get { return _singleAppliedFilterValueItem; }
            set { _singleAppliedFilterValueItem = value; }
        }
        public string Mdx
        {
            get
            {
                return BuildMdx();
            }
        }
        /// <summary>
        /// Picks the value-filtered set expression when HasValueFilter finds a measure-based
        /// filter, otherwise the plain one.
        /// </summary>
        private string ProperXAxisContent
        {
            get
            {
                if (HasValueFilter())
                {
                    return SetExpressionWithValueFilters;
                }
                else
                {
                    return SetExpressionWithoutValueFilters;
                }
            }
        }
        /// <summary>
        /// True when any applied filter tuple has a member on the measures dimension, compared
        /// case-insensitively with or without brackets, or when a custom filter impersonates a
        /// member with a measure set or sits on the measures dimension itself. Empty lists give
        /// false.
        /// </summary>
        private bool HasValueFilter()
        {
            foreach (AppliedFilterItem filterItem in this.AppliedFilterItems)
            {
                if (filterItem.Tuple != null && filterItem.Tuple.Elements.Count > 0)
                {
                    foreach (QueryStateBaseElement tupleMember in filterItem.Tuple.Elements)
                    {
                        if (tupleMember.Dimension != null && 
                            (tupleMember.Dimension.ToLower() == "measures" || 
                            tupleMember.Dimension.ToLower()== "[measures]"))
                        {
                            return true;
                        }
                    }
                }
            }
            foreach (AppliedCustomFilterItem customFilterItem in this.AppliedCustomFilterItems)
            {
                if (customFilterItem.ImpersonateMember && !String.IsNullOrEmpty(customFilterItem.Measure))
                {
                    return true;
                }
                if (customFilterItem.Dimension != null &&
                    (customFilterItem.Dimension.ToLower() == "measures" ||
                    customFilterItem.Dimension.ToLower() == "[measures]"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns only the explicitly set item; the filter lists are not searched.
        /// </summary>
        private AppliedFilterItem FindFilterExpression()
        {
            return SingleAppliedValueFilterItem;
        }
        private string BuildMdx()
        {
            AppliedFilterItem appliedItem = FindFilterExpression();
            string xAxisContent = string.Empty;
            QueryState newState = new QueryState();
            // A null item leads to the stored set expressions; otherwise the item's tuple must
            // hold at least one element.
            if (appliedItem == null)
            {
                xAxisContent = this.ProperXAxisContent;
            }
            else
            {
                xAxisContent = appliedItem.Tuple.Elements[0].UniqueName;
                // Removing the item keeps it out of the filters copied below. The list change is
                // permanent, but repeated reads give the same text because Remove then finds
                // nothing.
                this.AppliedFilterItems.Remove(appliedItem);
            }
            newState.CubeName = this.CubeName;
            newState.XAxis = new Axis();
            // The single element carries the same text as Expression and UniqueName, under this
            // object's Dimension and Hierarchy.
            newState.XAxis.AddElement(new QueryStateBaseElement() { Dimension = this.Dimension, Hierarchy = this.Hierarchy, Expression = xAxisContent, UniqueName = xAxisContent });
            foreach (AppliedFilterItem filterItem in this.AppliedFilterItems)
            {
                // Applied filter items are cloned; custom filter items are passed on as the same
                // instances.
                newState.AddFilterItem(filterItem.Clone());
            }
            foreach (AppliedCustomFilterItem item in this.AppliedCustomFilterItems)
            {
                newState.AddCustomFilterItem(item);
            }

            return newState.Mdx;
        }
    }
}
