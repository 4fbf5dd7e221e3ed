/*
 * Holds one alternative axis option for a report: its identity and display text, whether it is the
 * default, which axis type it is valid for, and its indent, sorting and drilldown switches.
 */
using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    public class AlternativeAxisDefinition
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public ValidAxisType ValidFor { get; set; }
        public Nullable<bool> PreventIndent { get; set; }
        public Nullable<bool> SortEnabled { get; set; }
        public Nullable<bool> DrilldownEnabled { get; set; }
        public bool? DisableClientSideSort { get; set; }

        public bool? HierarchicalSorting { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it stays null until it is assigned.
        /// </summary>
        public List<string> DisabledWhen { get; set; }

        // Constructor
        public AlternativeAxisDefinition()
        {
        }
    }
}
