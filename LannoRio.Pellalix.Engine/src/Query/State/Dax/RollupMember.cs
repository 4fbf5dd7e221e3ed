using System;
using Microsoft.AnalysisServices.AdomdClient;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Engine.Query.State.Dax {
    /// <summary>
    /// Encapsulates necessary rollup properties for a result member
    /// </summary>
    public class RollupMember {
        public RollupMember() {
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, so Location then keeps
        /// the enum's default value rather than this parameter's default of Rows.
        /// </summary>
        public RollupMember(RollupLocation location = RollupLocation.Rows)
            : this() {
            this.Location = location;
        }

        public RollupLocation Location { get; set; }
        /// <remarks>
        /// the index of the pivot row or column that the rollup is active in
        /// </remarks>
        public int Index { get; set; }
        /// <remarks>
        /// the driver member index of the named rollupmember, no relevance for any other type of rollup
        /// </remarks>
        public int DMNumber { get; set; }

        /// <summary>
        /// Tells whether the rollup is non visual or not
        /// </summary>
        public bool NonVisual { get; set; }

        /// <returns>number of rollups that are active on this result row or column,
        /// includes GrandTotal rollup when GrandTotal is active,
        /// includes DM number 1 and deeper DM rollups when they are active on the row or column</returns>
        public int NumOfRollupsActive { get; set; }

        /// <returns>name of the filter if this is a developer-defined rollup (driver member),
        /// null if it's not a driver member</returns>
        public string FilterName { get; set; }

        /// <returns>the query table column name of the rollup. For grand totals it's IsGrandTotalRowTotal or IsGrandTotalColumnTotal, otherwise IsDMnRowTotal or IsDMnColumnTotal where n is the Index
        /// </returns>
        public string RollupColumnName {
            get {
                string location = (Location == RollupLocation.Rows ? "Row" : "Column");
                // Index 0 always means the grand total. Index 0 on Rows gives
                // "IsGrandTotalRowTotal"; Index 2 on Columns gives "IsDM2ColumnTotal".
                return (Index == 0) ? "IsGrandTotal" + location + "Total" : "IsDM" + Index + location + "Total";
            }
        }

        /// <returns>the modified value of RollupColumnName, put in between "_" so it can be handled at any position in a result string key
        /// </returns>
        public string RollupResultColumnName {
            get {
                string name = "";
                if (!string.IsNullOrEmpty(RollupColumnName)) {
                    name = RollupColumnName.Replace("'", "");
                    name = name.Replace("[", "").Replace("]", "");
                    // The underscores let the name be matched at any position in a result key,
                    // e.g. "_IsDM2ColumnTotal_".
                    name = "_" + name + "_";
                }
                return name;
            }
        }

        /// <summary>
        /// Only relevant for measure rollups and non-visual rollups.
        /// Can be a full Row Or Column specification to rollup on (individual Row Or Column level or member)
        /// or simply a string containing "Rows" or "Columns" to distinguish row and column totals respectively.
        /// </summary>
        public string RollupTargetColumn { get; set; }

        /// <returns>the modified value of RollupTargetColumn, without single quotes and with square brackets replaced by "_"
        /// </returns>
        public string RollupTargetResultColumnName {
            get {
                string name = "";
                if (!string.IsNullOrEmpty(RollupTargetColumn)) {
                    name = RollupTargetColumn.Replace("'", "");
                    // Brackets become "_" here instead of being removed, so "'Date'[Year]" gives
                    // "Date_Year_". A null or empty target gives "".
                    name = name.Replace("[", "_").Replace("]", "_");
                }
                return name;
            }
        }

        public DaxDefinitionColumn RollupColumnDefinition { get; set; }

        /// <summary>
        /// Blanks are excluded unless a caller sets this to false.
        /// </summary>
        bool excludeBlanks = true;
        public bool ExcludeBlanks {
            get { return excludeBlanks; }
            set { excludeBlanks = value; }
        }
    }
}
