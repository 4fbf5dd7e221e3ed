using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Common
{
    public class LayoutBorderComparer : IEqualityComparer<LayoutBorder>
    {
        /// <summary>
        /// Two nulls are equal and a null never equals a non-null; the colours compare ordinally.
        /// </summary>
        public bool Equals(LayoutBorder x, LayoutBorder y)
        {
            return (y == null && x == null || y != null && x != null && x.BackgroundColor == y.BackgroundColor && x.BorderColor == y.BorderColor);
        }

        /// <summary>
        /// A null border hashes to 0, because the column comparers hash borders that may be unset.
        /// </summary>
        public int GetHashCode(LayoutBorder obj)
        {
            if (obj == null)
            {
                return 0;
            }

            unchecked
            {
                int hashCode = 497781203;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.BackgroundColor);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.BorderColor);
                return hashCode;
            }
        }
    }
}
