/*
 * A result column defined by the tuple of QueryMembers on it, with display metadata and
 * column-level name/value properties. Caption and UniqueName hide the base properties and are
 * built from Members: the caption only while none was set, the unique name always. Members and
 * ColumnProperties are created empty on first read, so callers can add to them without null
 * checks. Clone deep-copies the members but shares the ColProperty objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text;


namespace LannoRio.Pellalix.Engine.Result
{
    [Serializable]
    public class QueryColumn : QueryBaseElement
    {
        private List<QueryMember> _members;

        /// <summary>
        /// Explicit caption; while this is null, the Caption getter builds one from the member
        /// captions.
        /// </summary>
        private string caption;

        [XmlIgnore]
        [JsonProperty("Caption", NullValueHandling = NullValueHandling.Include)]
        public string Caption
        {
            get
            {
                if (caption != null) return caption;
                string s = string.Empty;
                foreach (QueryMember m in Members)
                {
                    s += m.Caption + ", ";
                }
                // The join leaves a trailing separator, removed here: captions "2023" and "Sales"
                // give "2023, Sales, ", then "2023, Sales,", then "2023, Sales". No members gives
                // an empty string. A comma at either end of the first or last member's caption is
                // also stripped.
                s = s.Trim();
                s = s.Trim(',');
                return s;
            }
            // Assigning null returns the column to the derived caption.
            set
            {
                if (value != caption)
                {
                    caption = value;
                }
            }
        }

        [XmlAttribute("Description")]
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        [XmlIgnore]
        [JsonProperty("UniqueName", NullValueHandling = NullValueHandling.Include)]
        public string UniqueName
        {
            // Wraps the comma-joined member unique names in parentheses, so members [A].[x] and
            // [B].[y] give "([A].[x],[B].[y])"; the last comma is removed before closing. No
            // members gives "()". With no setter, the value is always recomputed.
            get
            {
                if (Members?.Count > 0)
                {
                    StringBuilder sb = new StringBuilder(200);
                    sb.Append("(");
                    foreach (QueryMember m in Members) { sb.Append(m.UniqueName).Append(","); }
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append(")");
                    return sb.ToString();
                }
                return "()";
            }
        }

        [XmlAttribute("Index")]
        [JsonProperty(PropertyName = "Idx")]
        public int Index { get; set; }

        [XmlElement("VisualizationType")]
        [JsonProperty(PropertyName = "VizType")]
        public string VisualizationType { get; set; }

        [XmlElement("DocTypeId")]
        [JsonProperty(PropertyName = "DocTypeId")]
        public string DocTypeId { get; set; }

        [XmlElement("DataFormatType")]
        [JsonProperty(PropertyName = "DataFormatType")]
        public string DataFormatType { get; set; }

        [XmlElement("FormatString")]
        [JsonProperty(PropertyName = "FormatString")]
        public string FormatString { get; set; }

        [JsonProperty(PropertyName = "Members")]
        public List<QueryMember> Members
        {
            get
            {
                // Assigning null is tolerated, because the next read replaces it with a new empty
                // list.
                if (_members == null)
                {
                    _members = new List<QueryMember>();
                }
                return _members;
            }
            set
            {
                _members = value;
            }
        }

        private List<ColProperty> _colProps;

        [JsonProperty(PropertyName = "ColumnProperties")]
        public List<ColProperty> ColumnProperties
        {
            get
            {
                if (_colProps == null)
                {
                    _colProps = new List<ColProperty>();
                }
                return _colProps;
            }
            set
            {
                _colProps = value;
            }
        }

        public QueryColumn Clone()
        {
            // Copies only Index, Caption, VisualizationType, the members and the column
            // properties. Caption is read through the getter, so a derived caption is fixed into
            // the copy as an explicit string and no longer follows later changes to its members.
            QueryColumn qc = new QueryColumn();
            qc.Index = this.Index;
            qc.Caption = this.Caption;
            qc.VisualizationType = this.VisualizationType;
            foreach (QueryMember qm in this.Members) { qc.Members.Add(qm.Clone()); }
            foreach (ColProperty prop in this.ColumnProperties) { qc.ColumnProperties.Add(prop); }
            return qc;
        }

    }

}
