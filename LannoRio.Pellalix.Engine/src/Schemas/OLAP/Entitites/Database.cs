using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.AnalysisServices.AdomdClient;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    /// <summary>
    ///  Represents any database
    /// </summary>
    [Serializable]
    public class Database : CommonDatabase
    {
        /// <summary>
        /// Cached after first successful provider load; stays null without a provider.
        /// </summary>
        private List<Cube> _cubes;

        /// <summary>
        /// Initializes an instance of the Database class
        /// </summary>
        public Database()
        {
            // Every OLAP database is tagged as Analysis Services regardless of its source.
            DatabaseType = ServerTypes.AnalysisServices;
        }

        /// <summary>
        /// A collection of cubes that belongs to this database
        /// </summary>
        [XmlArray(ElementName = "Cubes")]
        public List<Cube> Cubes
        {
            get
            {
                if (_cubes == null && Provider != null)
                {
                    _cubes = Provider.GetCubes();

                    foreach (Cube cube in _cubes)
                    {
                        cube.QueryConnection = QueryConnection;
                    }
                }

                return _cubes;
            }
        }

        /// <summary>
        /// Returns a fresh list each time; throws when Cubes is null, that is, when no Provider is
        /// set.
        /// </summary>
        public override List<Object> Members {
            get {
                var members = new List<object>();
                foreach (Cube cube in Cubes) {
                    members.Add(cube);
                }
                return members;
            }
        }
    }

    /// <summary>
    /// Simplified verison of a database (to avoid it being heavy)
    /// </summary>
    public class SimplifiedDatabase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string UniqueName { get; set; }
        public string Caption { get; set; }
        public string DataSource { get; set; }
    }
}
