/*
 * Groups query-state elements into a tuple whose unique name and expression are recomputed from
 * the elements on every read, and whose DAX name comes from the first element. Elements is created
 * lazily, so reading it does not return null unless null was assigned.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State
{
    public class Tuple
    {
        public int HierarchyOrdinal = 0;
        public bool IsCrossAttributeDrill = false;
        List<QueryStateBaseElement> _elements;
        [XmlElement(ElementName = "Elements")]
        public List<QueryStateBaseElement> Elements
        {
            get
            {
                if (_elements == null)
                {
                    _elements = new List<QueryStateBaseElement>();
                }
                return _elements;
            }

            set
            {
                _elements = value;
            }
        }
        string _uniqueName = string.Empty;
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string UniqueName
        {
            get
            {
                return BuildUniqueName();
            }
        }
        public string Expression { get { return CreateExpression(); } }

        public string DaxName { get 
            { 
                string daxName = "";
                if (Elements.Count > 0) { daxName = this.Elements[0].DaxName; }
                return  daxName;
            } }

        /// <summary>
        /// Clones the tuple and its elements. 
        /// </summary>
        /// <returns></returns>
        public Tuple Clone()
        {
            // HierarchyOrdinal and IsCrossAttributeDrill are not copied, so the copy has 0 and
            // false.
            Tuple a = new Tuple();
            foreach (QueryStateBaseElement e in this.Elements)
            {
                a.Elements.Add(e.Clone());
            }
            return a;
        }
        string CreateExpression()
        {
            return BuildUniqueName();
        }
        /// <summary>
        /// Joins the elements' unique names with '*' and adds braces only when there are two or
        /// more elements. [A].[x] and [B].[y] give {[A].[x]*[B].[y]}, a single element is returned
        /// bare, and no elements give an empty string. Trim also strips any '*' at the outer ends
        /// of the first and last names.
        /// </summary>
        string BuildUniqueName()
        {
            string a = string.Empty;
            foreach (QueryStateBaseElement e in Elements)
            {
                a = a + e.UniqueName + "*";
            }
            a = a.Trim('*');
            if (Elements.Count > 1)
            {
                a = "{" + a + "}";
            }
            return a;
        }
    }

}
