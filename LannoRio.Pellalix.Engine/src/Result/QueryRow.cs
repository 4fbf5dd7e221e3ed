/*
 * A result row defined by the tuple of QueryMembers on it, with a record id, DAX drill data and
 * optional per-row name/value properties. Caption and UniqueName hide the base properties and are
 * always built from Members. Members is created empty on first read, but RowProperties is not and
 * may be null. HasRowProperty and GetRowProperty find properties by case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Result
{
    [Serializable]
    [XmlType("QR")]
    public class QueryRow : QueryBaseElement
    {
        private List<QueryMember> _members;

        [XmlIgnore]
        public string Caption
        {
            get
            {
                string s = string.Empty;
                foreach (QueryMember m in Members)
                {
                    s += m.Caption + ", ";
                }
                s = s.Trim();
                s = s.Trim(',');
                return s;
            }
            // The setter discards its value, so the caption can't be overridden and always follows
            // Members, joined the same way as QueryColumn's derived caption.
            set
            {

            }
        }

        [XmlIgnore]
        public string UniqueName
        {
            // Same format as QueryColumn.UniqueName: member unique names joined by commas inside
            // parentheses, or "()" when there are no members.
            get
            {
                if (Members != null && Members.Count > 0)
                {
                    StringBuilder 
                        sb = new StringBuilder(200);
                    sb.Append("(");
                    foreach(QueryMember m in Members) { sb.Append(m.UniqueName).Append(","); }
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append(")");
                    return sb.ToString();
                }
                return "()";
            }
        }

        [JsonProperty(PropertyName = "Idx")]
        public int Index { get; set; }

        [JsonProperty(PropertyName = "AllowDaxDrill")]
        public bool AllowDaxDrill { get; set; }

        [JsonProperty(PropertyName = "Members")]
        public List<QueryMember> Members
        {
            get
            {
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

        /// <summary>
        /// Not created on demand; both lookup methods treat a null list like an empty one.
        /// </summary>
        private List<RowProperty> _rowProperties;

        [XmlArray("RowProperties")]
        [JsonProperty(PropertyName = "RowProperties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<RowProperty> RowProperties
        {
            get
            {
                return _rowProperties;
            }
            set
            {
                _rowProperties = value;
            }
        }


        [JsonProperty(PropertyName = "recId")]
        public string RecId { get; set; }

        [JsonProperty(PropertyName = "daxPath")]
        public List<string> DaxPath { get; set; }

        [JsonProperty(PropertyName = "daxTuple")]
        public List<string> DaxTuple { get; set; }

        [JsonProperty(PropertyName = "daxResolveStatus")]
        public int DaxResolveStatus { get; set; }

        public QueryRow Clone()
        {
            QueryRow qr = new QueryRow();
            // Has no effect, because the Caption setter ignores its value; the copy's caption
            // comes from its cloned members.
            qr.Caption = this.Caption;
            qr.Index = this.Index;
            qr.RecId = this.RecId;
            // The copy shares this RowProperties list object. AllowDaxDrill, DaxPath, DaxTuple and
            // DaxResolveStatus are not copied.
            qr.RowProperties = this.RowProperties;
            foreach (QueryMember qm in this.Members) { qr.Members.Add(qm.Clone()); }
            return qr;
        }

        /// <summary>
        /// Matches Name case-insensitively but OwnerColumn exactly, and a null owner matches only a
        /// null owner: for a stored property N="Status" with no OC, ("status") gives true and
        /// ("status", "Col1") gives false. Name and every stored property's Name must be non-null,
        /// because both are lowercased.
        /// </summary>
        public bool HasRowProperty(string Name, string OwnerColumn = null)
        {
            if (RowProperties != null &&  RowProperties.Count > 0 &&
                RowProperties.Where(p => p.Name.ToLower() == Name.ToLower() && OwnerColumn == p.OwnerColumn).FirstOrDefault() != null)
            { return true; }
            return false;
        }

        /// <summary>
        /// Ignores OwnerColumn and returns the first case-insensitive name match in list order, or
        /// null when nothing matches or the list is null or empty.
        /// </summary>
        public RowProperty GetRowProperty(string Name)
        {
            if (RowProperties != null && RowProperties.Count > 0)
            {
                return RowProperties.Where(p => p.Name.ToLower() == Name.ToLower()).FirstOrDefault();
            }
            return null;
        }

    }
}
