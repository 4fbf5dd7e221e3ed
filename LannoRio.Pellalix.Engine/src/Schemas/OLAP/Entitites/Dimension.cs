/*
 * Models a cube dimension whose child lists are produced only once it is expanded. Hierarchies
 * load from the Provider using CubeName and UniqueName, and each one is given the parent cube's
 * sets that match its own unique name. Members then lists the dimension's sets followed by those
 * hierarchies. Parent must refer to the owning Cube before Hierarchies is read. Setting UniqueName
 * also copies the value into the inherited Dimension member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.AnalysisServices.AdomdClient;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class Dimension : SchemaBaseElement
    {
        private List<SchemaBaseElement> _members;
        private List<Hierarchy> _hierarchies;
        private List<Set> _sets;

        [XmlArray(ElementName = "DisplayFolders")]
        public List<DisplayFolder> DisplayFolders = new List<DisplayFolder>();

        public Dimension()
        {
            ImageKey = "Dimension";
        }

        [XmlElement(ElementName = "Parent")]
        public Cube Parent { get; set; }

        [XmlElement(ElementName = "IsOpen")]
        public bool IsOpen { get; set; }
        
        /// <summary>
        /// A collection of objects that can be contained by a dimension
        /// </summary>
        [XmlArray(ElementName = "Members")]
        public List<SchemaBaseElement> Members
        {
            get
            {
                if (_members == null)
                {
                    // While collapsed, a fresh single placeholder is returned and nothing is
                    // cached, so the real list is built on the first read after expansion. Once
                    // built, that list is kept even if the dimension collapses again.
                    if (!IsExpanded)
                    {
                        return new List<SchemaBaseElement>() { new SchemaBaseElement() };
                    }

                    _members = new List<SchemaBaseElement>();

                    // Sets come before hierarchies in the member order.
                    foreach (Set Set in Sets)
                    {
                        _members.Add(Set);
                    }

                    foreach (Hierarchy hierarchy in Hierarchies)
                    {
                        _members.Add(hierarchy);

                    }
                }

                return _members;
            }
        }

        [XmlArray(ElementName = "Hierarchies")]
        public List<Hierarchy> Hierarchies
        {
            get
            {
                // A collapsed dimension gets an empty, uncached list, so no provider call happens
                // until expansion.
                if (!IsExpanded)
                {
                    return new List<Hierarchy>();
                }

                if (_hierarchies == null && Provider != null)
                {
                   _hierarchies = Provider.GetHierarchies(CubeName, UniqueName);

                   foreach (Hierarchy hierarchy in _hierarchies)
                   {
                       hierarchy.QueryConnection = QueryConnection;

                       // Tests each parent-cube set against the hierarchy's unique name, the same
                       // test Cube.Dimensions applies at dimension level.
                       foreach (Set set in this.Parent.Sets)
                       {
                           if (set.IsSetPartOfDimension(hierarchy.UniqueName))
                           {
                               hierarchy.Sets.Add(set);
                           }
                       }
                   }
                }

                return _hierarchies;
            }
        }

        [XmlElement(ElementName = "UniqueName")]
        public new string UniqueName {
            get { return base.UniqueName; }
            // This member hides the base property with new, so assignments made through a
            // SchemaBaseElement reference skip the copy into Dimension.
            set { 
                this.Dimension = value;
                base.UniqueName = value;
            }
        }

        [XmlArray(ElementName = "Sets")]
        [Category("Collections")]
        public List<Set> Sets
        {
            get
            {
                // Sets is never null; Cube.Dimensions fills it while loading dimensions.
                if (_sets == null)
                {
                    _sets = new List<Set>();
                }

                return _sets;
            }
        }

        public string DimensionType { get; set; }
        
    }

    
    /// <summary>
    /// Simplified dimension type (to avoid payload/memory hog issues)
    /// </summary>
    public class SimplifiedDimension
    {
        public string CatalogName { get; set; }
        public string CubeName { get; set; }
        public string Description { get; set; }
        public string UniqueName { get; set; }
        public string Caption { get; set; }
        public string DimensionType { get; set; }
    }
}
