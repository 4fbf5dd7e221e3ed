using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class PellalixSimpleGradientBrushComparer : IEqualityComparer<PellalixSimpleGradientBrush>
    {
        /// <summary>
        /// Two nulls are equal and a null never equals a non-null; the colours compare ordinally.
        /// </summary>
        public bool Equals(PellalixSimpleGradientBrush x, PellalixSimpleGradientBrush y)
        {
            return (y == null && x == null || y != null && x != null && x.StartColor == y.StartColor && x.EndColor == y.EndColor);
        }

        /// <summary>
        /// A null brush hashes to 0, because the column comparers hash brushes that may be unset.
        /// </summary>
        public int GetHashCode(PellalixSimpleGradientBrush obj)
        {
            if (obj == null)
            {
                return 0;
            }

            unchecked
            {
                int hashCode = 497781203;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.StartColor);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.EndColor);
                return hashCode;
            }
        }
    }
}
