/*
 * Models a KPI whose Value, Goal, Status and Trend hold member unique names. Once the KPI is
 * expanded, Members turns these into four leaf KPIMember children that take the KPI's catalog,
 * cube, provider and connection. KPIMember itself has no children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class KPI : SchemaBaseElement
    {
        private List<KPIMember> _members;

        public KPI()
        {
            ImageKey = "Kpi";
        }

        public List<Measure> Measures = new List<Measure>();

        public bool IsOpen;

        public string DisplayFolderName { get; set; }
        public string Value { get; set; }
        public string Goal { get; set; }
        public string Status { get; set; }
        public string Trend { get; set; }
        public string StatusGraphic { get; set; }
        public string TrendGraphic { get; set; }

        [XmlArray(ElementName = "Members")]
        public List<KPIMember> Members
        {
            get {
                // While collapsed, a fresh one-item placeholder is returned and nothing is cached,
                // so the four children are built on the first read after expansion.
                if (!IsExpanded) {
                     return new List<KPIMember>() { new KPIMember() };
                }

                // The children are built once in the fixed order Value, Goal, Status, Trend. Later
                // changes to those properties or to Provider do not reach the cached children.
                if (_members == null)
                {
                	_members = new List<KPIMember>();

					var value = new KPIMember();
					// Each child takes its UniqueName from the matching KPI property and its
					// Caption from a fixed label, so the Value child is captioned "Value".
					value.UniqueName = Value;
					value.Caption = "Value";
					value.CatalogName = CatalogName;
					value.CubeName = CubeName;
					value.Provider = Provider;
					value.QueryConnection = QueryConnection;

					_members.Add(value);

					var goal = new KPIMember();
					goal.UniqueName = Goal;
					goal.Caption = "Goal";
					goal.CatalogName = CatalogName;
					goal.CubeName = CubeName;
					goal.Provider = Provider;
					goal.QueryConnection = QueryConnection;
                	
					_members.Add(goal);

					var status = new KPIMember();
					status.UniqueName = Status;
					status.Caption = "Status";
					status.CatalogName = CatalogName;
					status.CubeName = CubeName;
					status.Provider = Provider;
					status.QueryConnection = QueryConnection;

					_members.Add(status);

					var trend = new KPIMember();
					trend.UniqueName = Trend;
					trend.Caption = "Trend";
					trend.CatalogName = CatalogName;
					trend.CubeName = CubeName;					
					trend.Provider = Provider;
					trend.QueryConnection = QueryConnection;

					_members.Add(trend);
                }
                return _members;
            }
        }
    }

    /// <summary>
    /// Simplified version of a KPI (to avoid payloads and in-memory size issues)
    /// </summary>
    public class SimplifiedKPI
    {
        /// <summary>
        /// Carries the KPI's fields without provider, connection or children.
        /// </summary>
        public string CatalogName { get; set; }
        public string CubeName { get; set; }
        public string Caption { get; set; }
        public string UniqueName { get; set; }
        public string Description { get; set; }
        public string DisplayFolderName { get; set; }
        public string Goal { get; set; }
        public string Status { get; set; }
        public string Trend { get; set; }
        public string Value { get; set; }
        public string StatusGraphic { get; set; }
        public string TrendGraphic { get; set; }
    }

    [Serializable]
    public class KPIMember : SchemaBaseElement {
        public KPIMember() {
            ImageKey = "Kpi";
        }

        public List<KPIMember> Members {
            get {
                // Always null, which marks the member as a leaf with no children to show.
                return null;
            }
        }
    }
}
