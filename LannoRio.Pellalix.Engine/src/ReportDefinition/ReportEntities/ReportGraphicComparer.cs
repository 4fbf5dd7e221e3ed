/*
 * Defines value equality for ReportGraphic, so graphics with identical settings count as the same
 * key in hashed collections. Equals compares fourteen fields, and GetHashCode folds in exactly
 * those fields, so two graphics that compare equal also hash alike. A field added to one method
 * must be added to the other.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    public class ReportGraphicComparer : IEqualityComparer<ReportGraphic>
    {
        public bool Equals(ReportGraphic x, ReportGraphic y)
        {
            // Two nulls are equal and one null is unequal. String fields use ordinal,
            // case-sensitive == comparison, which matches the default string hash used below.
            return (y == null && x == null || y != null && x != null && ((x.SourceType == y.SourceType && x.IsOperations == y.IsOperations && x.Source == y.Source && x.FontawesomeUnicodeString == y.FontawesomeUnicodeString && x.FontawesomeFontFamily == y.FontawesomeFontFamily && x.ImgName == y.ImgName && x.Width == y.Width && x.Height == y.Height && x.Stretch == y.Stretch && x.AvoidCache == y.AvoidCache && x.Tile == y.Tile && x.AlignmentX == y.AlignmentX && x.AlignmentY == y.AlignmentY && x.Color == y.Color)));
        }

        /// <summary>
        /// Starts from a fixed seed and, for each field, multiplies by a constant and then adds
        /// that field's hash. obj must not be null.
        /// </summary>
        public int GetHashCode(ReportGraphic obj)
        {
            unchecked
            {
                int hashCode = 497781203;
                hashCode = hashCode * -1521134295 + obj.SourceType.GetHashCode();
                hashCode = hashCode * -1521134295 + obj.IsOperations.GetHashCode();
                // The default string comparer yields 0 for a null string instead of throwing.
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Source);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.FontawesomeUnicodeString);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.FontawesomeFontFamily);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.ImgName);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Width);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Height);
                hashCode = hashCode * -1521134295 + obj.Stretch.GetHashCode();
                hashCode = hashCode * -1521134295 + obj.AvoidCache.GetHashCode();
                hashCode = hashCode * -1521134295 + obj.Tile.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.AlignmentX);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.AlignmentY);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Color);
                return hashCode;
            }
        }
    }
}
