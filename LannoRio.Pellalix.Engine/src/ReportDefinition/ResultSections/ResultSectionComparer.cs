/*
 * Defines value equality for result sections, so that hash-based collections given this comparer
 * treat sections with identical settings as the same key. Equals compares six properties one by
 * one and hands the nested cell range to a shared range comparer. GetHashCode folds the same six
 * values, using that comparer for the range.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    public class ResultSectionComparer : IEqualityComparer<ResultSection>
    {
        /// <summary>
        /// One instance is shared by every section comparer; the range comparer keeps no state, so
        /// sharing it is harmless.
        /// </summary>
        private static IEqualityComparer<ResultSliceCellRange> resultSliceCellRangeComparer = new ResultSliceCellRangeComparer();

        public bool Equals(ResultSection x, ResultSection y)
        {
            // Two nulls are equal, and a null against a non-null is not, so the property reads
            // below never touch a null section.
            if (y == null && x == null) return true;
            if (y == null) return false;
            if (x == null) return false;

            return (x.SectionIdentificationMode == y.SectionIdentificationMode &&
                x.Hierarchy == y.Hierarchy &&
                x.SectionIdentificationQuery == y.SectionIdentificationQuery &&
                x.Optional == y.Optional &&
                resultSliceCellRangeComparer.Equals(x.SectionCellRange, y.SectionCellRange) &&
                x.Source == y.Source);
        }

        /// <summary>
        /// Must hash exactly the fields that Equals compares, in any order but consistently, or two
        /// equal sections could end up with different hash codes and be missed by a dictionary
        /// lookup.
        /// </summary>
        public int GetHashCode(ResultSection obj)
        {
            // Each step multiplies the running value by the same constant and adds the next
            // field's hash, so the position of a field changes its effect on the result.
            int result = unchecked(1464671557 * -1521134295) + obj.SectionIdentificationMode.GetHashCode();
            // EqualityComparer<string>.Default gives 0 for a null string, so a missing Hierarchy
            // or query still hashes without throwing.
            result = result * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Hierarchy);
            result = result * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.SectionIdentificationQuery);
            result = result * -1521134295 + obj.Optional.GetHashCode();
            result = result * -1521134295 + resultSliceCellRangeComparer.GetHashCode(obj.SectionCellRange);
            result = result * -1521134295 + obj.Source.GetHashCode();
            return result;
        }
    }
}
