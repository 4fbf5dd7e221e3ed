using System.Collections.Generic;
using System.Dynamic;

namespace LannoRio.Pellalix.Engine.Result
{
    /// <summary>
    /// One result row as a dynamic object, so a grid can bind to its values by key ("r0", "c0"
    /// and so on).
    /// </summary>
    public class DynamicQueryRow : DynamicObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public DynamicQueryRow()
        {
        }

        /// <summary>
        /// An unknown key reads as null.
        /// </summary>
        public object this[string key]
        {
            get
            {
                object value;
                _values.TryGetValue(key, out value);
                return value;
            }
            set { _values[key] = value; }
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _values.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return _values.TryGetValue(binder.Name, out result);
        }
    }
}
