/*
 * Compares row header column definitions field by field and hashes them for use in hashed
 * collections. It checks a smaller set of fields than the full table column comparer: captions,
 * match section, alignment, border, scale, sizes, widths, Excel settings and device visibility,
 * with no override record. Nested section, border and size values go to static helper comparers.
 * GetHashCode covers exactly the fields that Equals checks, in a different order.
 */
using System.Collections.Generic;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class TableRowHeaderColumnDefinitionComparer : IEqualityComparer<TableRowHeaderColumnDefinition>
    {
        #region private

        /// <summary>
        /// Created once and shared by all instances of this class. The section, border and size
        /// comparers handle the nested fields in both Equals and GetHashCode.
        /// </summary>
        private static LayoutSizeComparer layoutSizeComparer = new LayoutSizeComparer();
        private static ResultSectionComparer resultSectionComparer = new ResultSectionComparer();
        private static LayoutBorderComparer layoutBorderComparer = new LayoutBorderComparer();
        private static PellalixSimpleGradientBrushComparer pellalixSimpleGradientBrushComparer = new PellalixSimpleGradientBrushComparer();
        private static ReportGraphicComparer reportGraphicComparer = new ReportGraphicComparer();
        private static OverridableTableColumnDefinitionComparer overridableTableColumnDefinitionComparer = new OverridableTableColumnDefinitionComparer();

        #endregion private

        #region IEqualityComparer<TableRowHeaderColumnDefinition> Members

        public bool Equals(TableRowHeaderColumnDefinition x, TableRowHeaderColumnDefinition y)
        {
            // False unless both arguments are null, or both are non-null and every field in the
            // chain below matches.
            bool retVal = false;
            if (x == null && y == null)
            {
                retVal = true;
            }
            else if (x != null && y != null)
            {
                // && stops at the first mismatch, so the border and size comparers run only while
                // the earlier fields match. Strings use ordinal ==, and nullable widths use lifted
                // ==, where null matches only null.
                if (x.Caption == y.Caption
                    && x.DesignerCaption == y.DesignerCaption
                    && x.Description == y.Description
                    && resultSectionComparer.Equals(x.MatchSection, y.MatchSection)
                    && x.HorizontalAlignment == y.HorizontalAlignment
                    && layoutBorderComparer.Equals(x.LayoutBorder, y.LayoutBorder)
                    && x.Scale == y.Scale
                    && layoutSizeComparer.Equals(x.SizeDefinition, y.SizeDefinition)
                    && layoutSizeComparer.Equals(x.SizeDefinitionApp, y.SizeDefinitionApp)
                    && x.MinWidth == y.MinWidth
                    && x.MaxWidth == y.MaxWidth
                    && x.MinWidthForApp == y.MinWidthForApp
                    && x.MaxWidthForApp == y.MaxWidthForApp
                    && x.ExcludeFromExcelExport == y.ExcludeFromExcelExport
                    && x.WrapText == y.WrapText
                    && x.PrintWidth == y.PrintWidth
                    && x.ExcelWidth == y.ExcelWidth
                    && x.VisibleOnWeb == y.VisibleOnWeb
                    && x.VisibleOnTablet == y.VisibleOnTablet
                    && x.VisibleOnMobile == y.VisibleOnMobile)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads obj's properties with no null check, so obj must be non-null.
        /// </summary>
        public int GetHashCode(TableRowHeaderColumnDefinition obj)
        {
            // Each step multiplies the running value and adds one field's hash, wrapping on
            // overflow in the default unchecked context. Null strings and nullables hash to 0
            // through EqualityComparer<T>.Default.
            int hashcode = -60600023;
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Caption);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.DesignerCaption);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Description);
            hashcode = hashcode * -1521134295 + resultSectionComparer.GetHashCode(obj.MatchSection);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.HorizontalAlignment);
            hashcode = hashcode * -1521134295 + layoutBorderComparer.GetHashCode(obj.LayoutBorder);
            hashcode = hashcode * -1521134295 + obj.Scale.GetHashCode();
            hashcode = hashcode * -1521134295 + layoutSizeComparer.GetHashCode(obj.SizeDefinition);
            hashcode = hashcode * -1521134295 + layoutSizeComparer.GetHashCode(obj.SizeDefinitionApp);
            // The Excel and wrap flags are hashed before the widths, though Equals checks them
            // after the widths. The order does not affect equality, but moving any line here
            // changes the resulting numbers.
            hashcode = hashcode * -1521134295 + obj.ExcludeFromExcelExport.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.WrapText.GetHashCode();
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MinWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MaxWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MinWidthForApp);
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MaxWidthForApp);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.PrintWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.ExcelWidth);

            // The visibility flags close the hash just as they close the Equals chain, so every
            // field that Equals checks is mixed in.
            hashcode = hashcode * -1521134295 + obj.VisibleOnWeb.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.VisibleOnTablet.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.VisibleOnMobile.GetHashCode();

            return hashcode;
        }

        #endregion IEqualityComparer<TableRowHeaderColumnDefinition> Members
    }
}
