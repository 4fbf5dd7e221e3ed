/*
 * Models a hierarchy inside a dimension. Its origin value picks the ImageKey whenever it is set
 * and feeds three flag tests. Once expanded, Levels loads from the Provider by cube, dimension and
 * hierarchy name, and Members lists the hierarchy's sets followed by its levels. The sets are
 * filled in by Dimension.Hierarchies. Setting UniqueName also copies the value into the inherited
 * Hierarchy member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class Hierarchy : SchemaBaseElement
    {
        private int _hierarchyOrigin;

        private List<SchemaBaseElement> _members;
        private List<Set> _sets;
        private List<Level> _levels;

        public bool Checked;

        public GroupingBehavior GroupingBehavior = GroupingBehavior.AutomaticIfPossible;

        public Hierarchy()
        {
            // IsAggregatable defaults to true; only a later assignment clears it.
            IsAggregatable = true;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int HierarchyOrigin
        {
            get { return _hierarchyOrigin; }
            // ImageKey is recomputed on every assignment, so it always matches the latest origin.
            set { _hierarchyOrigin = value; CreateNewImageKey(); }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsUserHierarchy
        {
            get
            {
                // Masks the origin with the UserDefined flag and is true only when the result is
                // exactly 1.
                if ((this.HierarchyOrigin & GlobalConstants.HierarchyOriginType.UserDefined) == 1)
                {
                    return true;
                }
                return false;
            }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsAttributeHierarchy
        {
            get
            {
                // True only when the masked result is exactly 2.
                if ((this.HierarchyOrigin & GlobalConstants.HierarchyOriginType.Attribute) == 2)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Unlike the two flags above, this one carries no JsonIgnore, so JSON output includes it.
        /// </summary>
        [XmlIgnore]
        public bool IsParentChildAttribute
        {
            get
            {
                // True only when the origin masked with the ParentChildAttribute flag equals
                // exactly 3.
                if ((this.HierarchyOrigin & GlobalConstants.HierarchyOriginType.ParentChildAttribute) == 3)
                {
                    return true;
                }
                return false;
            }
        }

        private void CreateNewImageKey()
        {
            // Origin 1 gives "Hierarchy", 2 and 6 give "AttributeHierarchy", 3 gives
            // "HierarchyMultiple", and any other value falls back to "Hierarchy".
            if (HierarchyOrigin == 1)
            {
                ImageKey = "Hierarchy";
                return;
            } else if (HierarchyOrigin == 2)
            {
                ImageKey = "AttributeHierarchy";
                return;
            } else if (HierarchyOrigin == 3)
            {
                ImageKey = "HierarchyMultiple";
                return;
            } else if (HierarchyOrigin == 6)
            {
                ImageKey = "AttributeHierarchy";
                return;
            }

            ImageKey = "Hierarchy";
        }

        public string DisplayFolderName { get; set; }

        public bool IsAggregatable { get; set; }

        public string DefaultMember { get; set; }
        public string AllMember { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool AllMemberIsDefaultMember
        {
            // A plain string comparison, which is also true when both values are null.
            get { return DefaultMember == AllMember; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<SchemaBaseElement> Members
        {
            get
            {
                if (_members == null)
                {
                    // While collapsed, a fresh one-item placeholder is returned uncached. After
                    // expansion, the built list stays cached even if the hierarchy collapses
                    // again.
                    if (!IsExpanded)
                    {
                        return new List<SchemaBaseElement>() { new SchemaBaseElement() };
                    }

                    _members = new List<SchemaBaseElement>();

                    foreach (Set set in Sets)
                    {
                        _members.Add(set);
                    }

                    // Levels is null when no Provider was set, so an empty list stands in.
                    foreach (Level level in Levels ?? new List<Level>())
                    {
                        _members.Add(level);
                    }
                }

                return _members;
            }
        }

        [XmlArray(ElementName = "Sets")]
        [Category("Collections")]
        public List<Set> Sets
        {
            get
            {
                if (_sets == null)
                {
                    _sets = new List<Set>();
                }

                return _sets;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<Level> Levels
        {
            get
            {
                // No provider call is made while collapsed.
                if (!IsExpanded)
                {
                    return new List<Level>();
                }

                if (_levels == null && Provider != null)
                {
                    _levels = Provider.GetLevels(CubeName, Dimension, UniqueName);

                    foreach (Level level in _levels)
                    {
                        level.QueryConnection = QueryConnection;
                    }
                }
                return _levels;
            }
        }

        public new string UniqueName
        {
            get { return base.UniqueName;  }
            // As with Dimension.UniqueName, the copy only happens through this property, not
            // through a base-typed reference.
            set
            {
                this.Hierarchy = value;
                base.UniqueName = value;
            }
        }
    }

    /// <summary>
    /// Simplified hierarchy type (to avoid payload and in-memory issues)
    /// </summary>
    public class SimplifiedHierarchy
    {
        public string CatalogName { get; set; }
        public string CubeName { get; set; }
        public string Description { get; set; }
        public string UniqueName { get; set; }
        public string Caption { get; set; }
        public string DefaultMember { get; set; }
        public string Dimension { get; set; }
        public string AllMember { get; set; }
        public string DisplayFolderName { get; set; }
        public int GroupingBehavior { get; set; }
        public int HierarchyOrigin { get; set; }
    }
}
