/*
 * One value of a query result grid, placed by X and Y, with an optional numeric Value, its display
 * text and optional name/value properties. Clone makes a shallow copy, and CompareTo lets a list
 * of cells be sorted by Value, largest first.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Result
{
    [System.Serializable]
    [XmlType("QC")]
    public class QueryCell : System.IComparable
    {

        [XmlElement("Value")]
        [JsonProperty(PropertyName = "Value")]
        public double? Value { get; set; }

        [XmlAttribute("FormattedValue")]
        [JsonProperty(PropertyName = "FormattedValue")]
        public string FormattedValue { get; set; }

        [XmlAttribute("X")]
        [JsonProperty(PropertyName = "X")]
        public int X { get; set; }

        [XmlAttribute("Y")]
        [JsonProperty(PropertyName = "Y")]
        public int Y { get; set; }

        /// <summary>
        /// Not created on demand, so CellProperties stays null until assigned, and JSON then leaves
        /// it out.
        /// </summary>
        private List<CellProperty> _cellProperties;

        [XmlArray("CellProperties")]
        [JsonProperty(PropertyName = "CellProperties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<CellProperty> CellProperties
        {
            get
            {
                return _cellProperties;
            }
            set
            {
                _cellProperties = value;
            }
        }

        /// <summary>
        /// The copy shares the same CellProperties list object, so adding to or removing from it
        /// through either cell shows in both.
        /// </summary>
        public QueryCell Clone()
        {
            return new QueryCell()
            {
                FormattedValue = this.FormattedValue,
                Value = this.Value,
                X = this.X,
                Y = this.Y,
                CellProperties = this.CellProperties
            };
        }

        /// <summary>
        /// Arguments go to Nullable.Compare in reverse, giving descending order: this 5 against
        /// other 3 yields Compare(3, 5) &lt; 0, so this sorts first. Null counts as smallest, so
        /// cells without a value sort last. A null or non-cell argument compares equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            QueryCell t = obj as QueryCell;
            if(t!=null)
            {
                return System.Nullable.Compare(t.Value, this.Value);
            }

            return 0;
        }
    }
}
