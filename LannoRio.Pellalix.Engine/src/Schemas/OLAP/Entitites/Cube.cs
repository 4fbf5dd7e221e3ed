/*
 * Models one cube whose child collections load lazily from the inherited Provider on first read,
 * each keyed by the cube's UniqueName, and are cached afterwards. Every loaded child receives the
 * cube's QueryConnection so it can run its own queries. Reading Dimensions also reads Sets, since
 * each dimension is given the cube sets that belong to it. Members builds a fixed set of grouping
 * nodes over measure groups, KPIs and dimensions. When Provider is null the collections stay null
 * and loading is tried again on the next read. SimplifiedCube carries only descriptive fields for
 * lighter payloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.AnalysisServices.AdomdClient;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    /// <summary>
    /// Represents a cube in a given database
    /// </summary>
    [DefaultProperty("UniqueName")]
    [Serializable]
    public class Cube : SchemaBaseElement
    {
        private static int Counter;
        private List<Dimension> _dimensions;
        private List<MeasureGroup> _measureGroups;
        private List<Measure> _measures;
        private List<KPI> _kpis;
        private List<Set> _sets;
        private List<CubeCollection> _cubeCollections;

        /// <summary>
        /// Initializes an instance of the Cube class
        /// </summary>
        public Cube()
        {
            // Runs after the base constructor and replaces the ID drawn from the shared base
            // counter with this class's own static counter, so the first cube gets 0 and the
            // second gets 1.
            ID = Counter++;
            ImageKey = "Cube";
        }

        [XmlArray(ElementName = "Dimensions")]
        [Category("Collections")]
        public List<Dimension> Dimensions
        {
            get
            {
                if (_dimensions == null && Provider != null)
                {
                    _dimensions = Provider.GetDimensions(UniqueName);

                    foreach (Dimension dimension in _dimensions)
                    {
                        dimension.QueryConnection = QueryConnection;
                        // Dimension.Hierarchies reads Parent.Sets, so the parent has to be set
                        // before that dimension's hierarchies are loaded.
                        dimension.Parent = this;

                        // Reading Sets here triggers its lazy load. Each cube set whose
                        // IsSetPartOfDimension test passes for this dimension's unique name is
                        // also added to the dimension's own Sets.
                        foreach (Set set in this.Sets)
                        {
                            if (set.IsSetPartOfDimension(dimension.UniqueName))
                            {
                                dimension.Sets.Add(set);
                            }
                        }
                    }
                }

                return _dimensions;
            }
        }

        [XmlArray(ElementName = "MeasureGroups")]
        [Category("Collections")]
        public List<MeasureGroup> MeasureGroups
        {
            get
            {
                if (_measureGroups == null && Provider != null)
                {
                    _measureGroups = Provider.GetMeasureGroups(UniqueName);
                    // Holds the names of the groups the provider reports as holding data; a group
                    // whose Name is not in this list is flagged empty.
                    List<string> nonEmptyMeasureGroups = Provider.GetNonEmptyMeasureGroups(UniqueName);

                    foreach (MeasureGroup measureGroup in _measureGroups)
                    {
                        measureGroup.QueryConnection = QueryConnection;
                        measureGroup.IsEmpty = !nonEmptyMeasureGroups.Contains(measureGroup.Name);

                        // Empty groups start out expanded.
                        if (measureGroup.IsEmpty)
                        {
                            measureGroup.IsExpanded = true;
                        }
                    }
                }

                return _measureGroups;
            }
        }

        [XmlArray(ElementName = "Measures")]
        [Category("Collections")]
        [Description("A collection of measures associated with this cube")]
        public List<Measure> Measures
        {
            get
            {
                if (_measures == null && Provider != null)
                {
                    _measures = Provider.GetMeasures(UniqueName, string.Empty);

                    foreach (Measure measure in _measures)
                    {
                        measure.QueryConnection = QueryConnection;
                    }
                }

                return _measures;
            }
        }

        [XmlArray(ElementName = "Kpis")]
        [Category("Collections")]
        public List<KPI> Kpis
        {
            get
            {
                if (_kpis == null && Provider != null)
                {
                    _kpis = Provider.GetKpis(UniqueName);

                    foreach (KPI kpi in _kpis)
                    {
                        kpi.QueryConnection = QueryConnection;
                    }
                }

                return _kpis;
            }
        }

        [XmlArray(ElementName = "Sets")]
        [Category("Collections")]
        public List<Set> Sets
        {
            get
            {
                if (_sets == null && Provider != null)
                {
                    _sets = Provider.GetSets(UniqueName);

                    foreach (Set Set in _sets)
                    {
                        Set.QueryConnection = QueryConnection;
                    }
                }

                return _sets;
            }
        }

        /// <summary>
        /// Kept out of XML, JSON and BSON output and marked read-only for property grids.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        [Description("The date and time for when the schema of the cube was last updated")]
        [ReadOnly(true)]
        public DateTime? LastSchemaUpdate { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        [Description("The date and time for when the data in the cube was last updated")]
        [ReadOnly(true)]
        public DateTime? LastDataUpdate { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        [Browsable(false)]
        public List<CubeCollection> Members
        {
            get
            {
                // The list is built once and never rebuilt: a measures node, a KPIs node, then one
                // DimensionCollection per dimension in provider order. Reading Dimensions here
                // triggers their load. If Dimensions is still null, only the first two nodes
                // exist, and a later load adds none.
                if (_cubeCollections == null)
                {
                    _cubeCollections = new List<CubeCollection>();

                    // Each node points back to this cube through Parent, which the collection
                    // classes use to reach MeasureGroups and Kpis when expanded.
                    var measuresCollection = new MeasureGroupCollection { Caption = "Measures", Parent = this, ImageKey = "Measure" };
                    _cubeCollections.Add(measuresCollection);

                    var kpisCollection = new KpiCollection { Caption = "KPIs", Parent = this, ImageKey = "KPI" };
                    _cubeCollections.Add(kpisCollection);

                    if (Dimensions != null)
                    {
                        foreach (Dimension dimension in Dimensions)
                        {
                            // The node keeps the Dimension itself, so expanding the node can
                            // expand the dimension and list its members.
                            var dimensionCollection = new DimensionCollection { Caption = dimension.Caption, Parent = this, ImageKey = "Dimension", Dimension = dimension };
                            _cubeCollections.Add(dimensionCollection);
                        }
                    }
                }

                return _cubeCollections;
            }
        }
    }

    /// <summary>
    /// Simplified version of a cube (to reduce payloads)
    /// </summary>
    public class SimplifiedCube
    {
        public string Description { get; set; }
        public string UniqueName { get; set; }
        public string Caption { get; set; }
        public DateTime? LastSchemaUpdate { get; set; }
        public DateTime? LastDataUpdate { get; set; }
    }

}
