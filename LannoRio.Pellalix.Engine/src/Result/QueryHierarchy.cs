/*
 * A hierarchy in a query result with its parent dimension, position and member list; the list is
 * created empty on first read. Clone copies the scalar fields and deep-copies each member through
 * QueryMember.Clone.
 */
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Result
{
    [Serializable]
    public class QueryHierarchy : QueryBaseElement
    {
        public string ParentDimension { get; set; }
        public int Index { get; set; }

        private List<QueryMember> _members;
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
                // Null is accepted; the getter replaces it with an empty list on the next read.
                _members = value;
            }
        }

        public QueryHierarchy Clone()
        {
            QueryHierarchy qh = new QueryHierarchy();
            qh.Index = this.Index;
            qh.ParentDimension = this.ParentDimension;
            qh.Caption = this.Caption;
            qh.UniqueName = this.UniqueName;
            foreach (QueryMember qm in this.Members) { qh.Members.Add(qm.Clone()); }
            return qh;
        }

        /// <summary>
        /// Returns the base UniqueName, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return UniqueName;
        }

    }

}
