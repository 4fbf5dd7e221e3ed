using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Common
{
    public class LayoutSizeComparer : IEqualityComparer<LayoutSize>
    {
        /// <summary>
        /// Two nulls are equal and a null never equals a non-null; otherwise type and size must
        /// match.
        /// </summary>
        public bool Equals(LayoutSize x, LayoutSize y)
        {
            return (y == null && x == null || y != null && x != null && x.Type == y.Type && x.Size == y.Size);
        }

        /// <summary>
        /// A null size hashes to 0, because the column comparers hash sizes that may be unset.
        /// </summary>
        public int GetHashCode(LayoutSize obj)
        {
            if (obj == null)
            {
                return 0;
            }

            unchecked
            {
                int hashCode = 497781203;
                hashCode = hashCode * -1521134295 + obj.Type.GetHashCode();
                hashCode = hashCode * -1521134295 + obj.Size.GetHashCode();
                return hashCode;
            }
        }
    }
}
