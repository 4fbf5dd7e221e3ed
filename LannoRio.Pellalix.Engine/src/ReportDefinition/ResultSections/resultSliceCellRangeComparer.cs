/*
 * Compares cell ranges by their four bounds, treating two nulls as equal. Hashes the same four
 * bounds, so ranges that compare equal always get the same hash code.
 */
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    public class ResultSliceCellRangeComparer : IEqualityComparer<ResultSliceCellRange>
    {
        public bool Equals(ResultSliceCellRange x, ResultSliceCellRange y)
        {
            if (y == null && x == null) return true;
            if (y == null) return false;
            if (x == null) return false;

            return (x.LeftColumn == y.LeftColumn &&
                x.RightColumn == y.RightColumn &&
                x.TopRow == y.TopRow &&
                x.BottomRow == y.BottomRow);
        }

        /// <summary>
        /// Left, right, top and bottom are folded in that fixed order. A bound added to Equals must
        /// also be added here, or equal ranges could hash differently.
        /// </summary>
        public int GetHashCode(ResultSliceCellRange obj)
        {
            int result = unchecked(424863343 * -1521134295) + obj.LeftColumn.GetHashCode();
            result = result * -1521134295 + obj.RightColumn.GetHashCode();
            result = result * -1521134295 + obj.TopRow.GetHashCode();
            result = result * -1521134295 + obj.BottomRow.GetHashCode();
            return result;
        }
    }
}
