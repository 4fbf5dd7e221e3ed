/*
 * Decides whether two column override records carry the same settings, and hashes them so they can
 * serve as keys in hashed collections. Equals treats two nulls as equal and a single null as
 * unequal. It then checks three stages in order: alignment, display and separator settings; then
 * the Excel, wrap and device visibility flags; and last the two size definitions, through a shared
 * layout size comparer. GetHashCode folds the same scalar fields and SizeDefinition into one int.
 * SizeDefinitionApp is checked by Equals but left out of the hash.
 */
using System.Collections.Generic;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class OverridableTableColumnDefinitionComparer : IEqualityComparer<OverridableTableColumnDefinition>
    {
        /// <summary>
        /// Created once and shared by every instance of this class. Equals uses it for both
        /// SizeDefinition and SizeDefinitionApp, and GetHashCode uses it for SizeDefinition.
        /// </summary>
        private static OverridableLayoutSizeComparer overridableLayoutSizeComparer = new OverridableLayoutSizeComparer();

        #region IEqualityComparer<OverridableTableColumnDefinition> Members

        public bool Equals(OverridableTableColumnDefinition x, OverridableTableColumnDefinition y)
        {
            // The result starts false and is set true only when both values are null or every
            // stage below matches; a mismatch at any stage skips the stages after it.
            bool retVal = false;
            if (x == null && y == null)
            {
                retVal = true;
            }
            else if (x != null && y != null)
            {
                // Strings compare with ordinal, case-sensitive ==, so "Left" and "left" differ.
                // ColumnSeperatorSize is an int?, and under lifted == null matches only null, so 2
                // against null is unequal.
                if (x.HorizontalAlignment == y.HorizontalAlignment
                    && x.HeaderHorizontalAlignment == y.HeaderHorizontalAlignment
                    && x.DisplayType == y.DisplayType
                    && x.ColumnSeperator == y.ColumnSeperator
                    && x.ColumnSeperatorSize == y.ColumnSeperatorSize
                    && x.ColumnSeperatorColor == y.ColumnSeperatorColor)
                {
                    // These bool? flags use lifted ==, where null matches null but null against
                    // false is unequal, so an unset flag never equals an explicit false.
                    if (x.IgnoreExcelFormatting == y.IgnoreExcelFormatting
                        && x.ExcludeFromExcelExport == y.ExcludeFromExcelExport
                        && x.WrapText == y.WrapText
                        && x.VisibleOnWeb == y.VisibleOnWeb
                        && x.VisibleOnTablet == y.VisibleOnTablet
                        && x.VisibleOnMobile == y.VisibleOnMobile)
                    {
                        // The size comparer runs only after every scalar check has passed; how
                        // null sizes are handled is left to that comparer.
                        if (overridableLayoutSizeComparer.Equals(x.SizeDefinition, y.SizeDefinition))
                        {
                            if (overridableLayoutSizeComparer.Equals(x.SizeDefinitionApp, y.SizeDefinitionApp))
                            {
                                retVal = true;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        public int GetHashCode(OverridableTableColumnDefinition obj)
        {
            // Multiply-and-add combine: each step multiplies the running value and adds one
            // field's hash, so field order changes the result. The int multiply wraps on overflow
            // in the default unchecked context.
            int hashcode = -60600023;
            // EqualityComparer<T>.Default returns 0 for a null string or a null nullable, so unset
            // fields still add a fixed amount.
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.HorizontalAlignment);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.HeaderHorizontalAlignment);
            hashcode = hashcode * -1521134295 + EqualityComparer<ColumnDisplayType>.Default.GetHashCode(obj.DisplayType);
            hashcode = hashcode * -1521134295 + EqualityComparer<ColumnSeperator>.Default.GetHashCode(obj.ColumnSeperator);
            hashcode = hashcode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(obj.ColumnSeperatorSize);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.ColumnSeperatorColor);

            hashcode = hashcode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(obj.IgnoreExcelFormatting);
            hashcode = hashcode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(obj.ExcludeFromExcelExport);
            hashcode = hashcode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(obj.WrapText);
            hashcode = hashcode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(obj.VisibleOnWeb);
            hashcode = hashcode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(obj.VisibleOnTablet);
            hashcode = hashcode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(obj.VisibleOnMobile);

            // Only SizeDefinition is mixed in, so two records that differ only in
            // SizeDefinitionApp get the same hash and are told apart by Equals alone.
            hashcode = hashcode * -1521134295 + overridableLayoutSizeComparer.GetHashCode(obj.SizeDefinition);

            return hashcode;
        }

        #endregion
    }
}
