/*
 * A single member of a result axis, with its level, dimension, hierarchy, display formatting and
 * DAX data. JSON uses short property names, and most properties are left out when they hold their
 * default value, so zero, false and null are not written. Clone copies the identifying and level
 * fields, and the QueryColumn, QueryRow and QueryHierarchy clones use it for their members.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;
using System;

namespace LannoRio.Pellalix.Engine.Result
{
    [Serializable]
    [XmlType("QM")]
    public class QueryMember : QueryBaseElement
    {

        /// <summary>
        /// Starts as an empty string rather than null. Because the declared default for PUN is
        /// null, a member whose parent was never set still writes PUN as an empty string.
        /// </summary>
        private string _parentUniqueName = "";
        private string _description;

        [JsonProperty(PropertyName = "Desc", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description   // Temp fix for OpenJson exception ("\"\"")
        {
            get { return _description; }
            set
            {
                // Storing "" as null lets the Ignore setting drop an empty description from the
                // JSON.
                if (value == "") { _description = null; return; }
                _description = value;
            }
        }

        [JsonProperty(PropertyName = "LC", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string LevelCaption { get; set; }

        [JsonProperty(PropertyName = "LN", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string LevelName { get; set; }

        /// <summary>
        /// With Ignore, a depth of 0, a child count of 0, an IsDrilledOn of false and a FormatFlag
        /// of 0 are not written; a reader gets the same values back as defaults.
        /// </summary>
        [JsonProperty(PropertyName = "LD", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int LevelDepth { get; set; }

        [JsonProperty(PropertyName = "CC", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ChildCount { get; set; }

        [JsonProperty(PropertyName = "Dim", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Dimension { get; set; }

        [JsonProperty(PropertyName = "Hier", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Hierarchy { get; set; }

        [JsonProperty(PropertyName = "IDO", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsDrilledOn { get; set; }

        [JsonProperty(PropertyName = "FF", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FormatFlag { get; set; }

        [JsonProperty(PropertyName = "BC", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public string BackColor { get; set; }

        [JsonProperty(PropertyName = "FC", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public string ForeColor { get; set; }


        [JsonProperty(PropertyName = "PUN", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public string ParentUniqueName
        {
            get
            {
                return _parentUniqueName;
            }
            set
            {
                _parentUniqueName = value;
            }
        }

        /// <summary>
        /// The DAX properties have no Ignore setting, so they are always written, nulls and zeros
        /// included.
        /// </summary>
        [JsonProperty(PropertyName = "DaxName")]
        public string DaxName {get; set; }

        [JsonProperty(PropertyName = "DaxTable")]
        public string DaxTable { get; set; }

        [JsonProperty(PropertyName = "DaxColumn")]
        public string DaxColumn { get; set; }

        [JsonProperty(PropertyName = "DaxContent")]
        public string DaxContent { get; set; }

        [JsonProperty(PropertyName = "DaxResolveStatus")]
        public int DaxResolveStatus { get; set; }

        /// <summary>
        /// Copies only Caption, UniqueName, Description, Dimension, Hierarchy, the level fields,
        /// ChildCount, IsDrilledOn and ParentUniqueName; FormatFlag, BackColor, ForeColor and the
        /// DAX properties keep their defaults in the copy.
        /// </summary>
        public QueryMember Clone()
        {
            return new QueryMember()
            {
                Caption = this.Caption,
                ChildCount = this.ChildCount,
                Description = this.Description,
                Dimension = this.Dimension,
                Hierarchy = this.Hierarchy,
                IsDrilledOn = this.IsDrilledOn,
                LevelDepth = this.LevelDepth,
                LevelCaption = this.LevelCaption,
                LevelName = this.LevelName,
                ParentUniqueName = this.ParentUniqueName,
                UniqueName = this.UniqueName
            };
        }

        /// <summary>
        /// Returns the base Caption, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return Caption;
        }
    }
}
