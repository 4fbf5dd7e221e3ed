/*
 * Compares two full table column definitions field by field and hashes them for use in hashed
 * collections. Equals treats two nulls as equal and a single null as unequal. It then runs one
 * long && chain over the captions, match section, alignment, border, sizes, widths, Yellow
 * thresholds, Low/Medium/High descriptions, brushes and graphics, Excel and separator settings,
 * input settings and device visibility. Only after that chain passes does it compare the nested
 * override record through OverridableTableColumnDefinitionComparer. GetHashCode mixes most of
 * these fields into one int but leaves out PinnedMode and the override record, which Equals still
 * checks.
 */
using System.Collections.Generic;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;


namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class TableColumnDefinitionComparer : IEqualityComparer<TableColumnDefinition>
    {
        #region private

        /// <summary>
        /// Each helper comparer is created once and shared by all instances of this class. Each
        /// handles one nested type in Equals, and every one except the override comparer is also
        /// used in GetHashCode.
        /// </summary>
        private static LayoutSizeComparer layoutSizeComparer = new LayoutSizeComparer();
        private static ResultSectionComparer resultSectionComparer = new ResultSectionComparer();
        private static LayoutBorderComparer layoutBorderComparer = new LayoutBorderComparer();
        private static PellalixSimpleGradientBrushComparer pellalixSimpleGradientBrushComparer = new PellalixSimpleGradientBrushComparer();
        private static ReportGraphicComparer reportGraphicComparer = new ReportGraphicComparer();
        private static OverridableTableColumnDefinitionComparer overridableTableColumnDefinitionComparer = new OverridableTableColumnDefinitionComparer();

        #endregion

        #region IEqualityComparer<TableColumnDefinition> Members

        public bool Equals(TableColumnDefinition x, TableColumnDefinition y)
        {
            // The result stays false unless both arguments are null, or both are non-null and pass
            // the field chain and the override check below.
            bool retVal = false;
            if (x == null && y == null)
            {
                retVal = true;
            }
            else if (x != null && y != null)
            {
                // && stops at the first mismatch, so the nested comparers further down run only
                // while every earlier field has matched. Strings use ordinal ==, and nullable
                // fields use lifted ==, where null matches only null. For example, a MinWidth of
                // 10.0 against null is unequal.
                if (x.Caption == y.Caption
                    && x.DesignerCaption == y.DesignerCaption
                    && x.Description == y.Description
                    && resultSectionComparer.Equals(x.MatchSection, y.MatchSection)
                    && x.DisplayType == y.DisplayType
                    && x.HorizontalAlignment == y.HorizontalAlignment
                    && x.HeaderHorizontalAlignment == y.HeaderHorizontalAlignment
                    && layoutBorderComparer.Equals(x.LayoutBorder, y.LayoutBorder)
                    && x.FormatString == y.FormatString
                    && x.Scale == y.Scale
                    && layoutSizeComparer.Equals(x.SizeDefinition, y.SizeDefinition)
                    && layoutSizeComparer.Equals(x.SizeDefinitionApp, y.SizeDefinitionApp)
                    && x.MinWidth == y.MinWidth
                    && x.MaxWidth == y.MaxWidth
                    && x.MinWidthForApp == y.MinWidthForApp
                    && x.MaxWidthForApp == y.MaxWidthForApp
                    && x.YellowLowValue == y.YellowLowValue
                    && x.YellowHighValue == y.YellowHighValue
                    && x.LowDescription == y.LowDescription
                    && x.MediumDescription == y.MediumDescription
                    && x.HighDescription == y.HighDescription
                    && pellalixSimpleGradientBrushComparer.Equals(x.LowBrush, y.LowBrush)
                    && pellalixSimpleGradientBrushComparer.Equals(x.MediumBrush, y.MediumBrush)
                    && pellalixSimpleGradientBrushComparer.Equals(x.HighBrush, y.HighBrush)
                    && x.UseStatusImages == y.UseStatusImages
                    && x.IsButton == y.IsButton
                    && x.Pinned == y.Pinned
                    && x.PinnedMode == y.PinnedMode
                    && x.ColumnGroup == y.ColumnGroup
                    && reportGraphicComparer.Equals(x.LowGraphic, y.LowGraphic)
                    && reportGraphicComparer.Equals(x.MediumGraphic, y.MediumGraphic)
                    && reportGraphicComparer.Equals(x.HighGraphic, y.HighGraphic)
                    && x.UseTrendImages == y.UseTrendImages
                    && reportGraphicComparer.Equals(x.TrendGraphic, y.TrendGraphic)
                    && x.IgnoreExcelFormatting == y.IgnoreExcelFormatting
                    && x.ExcludeFromExcelExport == y.ExcludeFromExcelExport
                    && x.WrapText == y.WrapText
                    && x.ColumnSeperator == y.ColumnSeperator
                    && x.ColumnSeperatorColor == y.ColumnSeperatorColor
                    && x.ColumnSeperatorSize == y.ColumnSeperatorSize
                    && x.EnableScale == y.EnableScale
                    && x.PrintWidth == y.PrintWidth
                    && x.ExcelWidth == y.ExcelWidth
                    && x.InputDefinitionId == y.InputDefinitionId
                    && x.InputID == y.InputID
                    && x.InputTypeID == y.InputTypeID
                    && x.InputDatatype == y.InputDatatype
                    && x.Min == y.Min
                    && x.MinEnabled == y.MinEnabled
                    && x.Max == y.Max
                    && x.MaxEnabled == y.MaxEnabled
                    && x.NumberOfDecimals == y.NumberOfDecimals
                    && x.InputMask == y.InputMask
                    && x.VisibleOnWeb == y.VisibleOnWeb
                    && x.VisibleOnTablet == y.VisibleOnTablet
                    && x.VisibleOnMobile == y.VisibleOnMobile)
                {
                    // Reached only when the whole chain matched. If both override records are null
                    // the columns are equal. Otherwise the override comparer decides, and it
                    // returns false when exactly one side is null: an override on x and none on y
                    // gives false.
                    retVal = x.OverridableTableColumnDefinition == null && y.OverridableTableColumnDefinition == null || (y != null && x != null && overridableTableColumnDefinitionComparer.Equals(x.OverridableTableColumnDefinition, y.OverridableTableColumnDefinition));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads obj's properties with no null check, so obj must be non-null.
        /// </summary>
        public int GetHashCode(TableColumnDefinition obj)
        {
            // Uses the same seed and multiplier as the override comparer. Each step multiplies the
            // running value and adds one field's hash, so reordering these lines changes every
            // result. Int overflow wraps in the default unchecked context.
            int hashcode = -60600023;
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Caption);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.DesignerCaption);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Description);
            // Nested values are hashed through the same comparers that Equals uses for them, not
            // through their own GetHashCode.
            hashcode = hashcode * -1521134295 + resultSectionComparer.GetHashCode(obj.MatchSection);
            hashcode = hashcode * -1521134295 + obj.DisplayType.GetHashCode();
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.HorizontalAlignment);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.HeaderHorizontalAlignment);
            hashcode = hashcode * -1521134295 + layoutBorderComparer.GetHashCode(obj.LayoutBorder);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.FormatString);
            hashcode = hashcode * -1521134295 + obj.Scale.GetHashCode();
            hashcode = hashcode * -1521134295 + layoutSizeComparer.GetHashCode(obj.SizeDefinition);
            hashcode = hashcode * -1521134295 + layoutSizeComparer.GetHashCode(obj.SizeDefinitionApp);
            // EqualityComparer<double?>.Default hashes null to 0, so an unset width still adds a
            // fixed amount.
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MinWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MaxWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MinWidthForApp);
            hashcode = hashcode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(obj.MaxWidthForApp);
            hashcode = hashcode * -1521134295 + obj.YellowLowValue.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.YellowHighValue.GetHashCode();
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.LowDescription);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.MediumDescription);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.HighDescription);
            hashcode = hashcode * -1521134295 + pellalixSimpleGradientBrushComparer.GetHashCode(obj.LowBrush);
            hashcode = hashcode * -1521134295 + pellalixSimpleGradientBrushComparer.GetHashCode(obj.MediumBrush);
            hashcode = hashcode * -1521134295 + pellalixSimpleGradientBrushComparer.GetHashCode(obj.HighBrush);
            hashcode = hashcode * -1521134295 + obj.UseStatusImages.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.IsButton.GetHashCode();
            // Pinned is mixed in but PinnedMode is not, so columns that differ only in PinnedMode
            // share a hash and are told apart by Equals.
            hashcode = hashcode * -1521134295 + obj.Pinned.GetHashCode();
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.ColumnGroup);
            hashcode = hashcode * -1521134295 + reportGraphicComparer.GetHashCode(obj.LowGraphic);
            hashcode = hashcode * -1521134295 + reportGraphicComparer.GetHashCode(obj.MediumGraphic);
            hashcode = hashcode * -1521134295 + reportGraphicComparer.GetHashCode(obj.HighGraphic);
            hashcode = hashcode * -1521134295 + obj.UseTrendImages.GetHashCode();
            hashcode = hashcode * -1521134295 + reportGraphicComparer.GetHashCode(obj.TrendGraphic);
            hashcode = hashcode * -1521134295 + obj.IgnoreExcelFormatting.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.ExcludeFromExcelExport.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.WrapText.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.ColumnSeperator.GetHashCode();
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.ColumnSeperatorColor);
            hashcode = hashcode * -1521134295 + obj.ColumnSeperatorSize.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.EnableScale.GetHashCode();
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.PrintWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.ExcelWidth);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.InputDefinitionId);
            hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.InputID);
            hashcode = hashcode * -1521134295 + obj.InputTypeID.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.InputDatatype.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.Min.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.MinEnabled.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.Max.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.MaxEnabled.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.NumberOfDecimals.GetHashCode();
            // InputMask may be null, as Equals accepts; a null mask hashes to zero.
            hashcode = hashcode * -1521134295 + (obj.InputMask?.GetHashCode() ?? 0);
            hashcode = hashcode * -1521134295 + obj.VisibleOnWeb.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.VisibleOnTablet.GetHashCode();
            hashcode = hashcode * -1521134295 + obj.VisibleOnMobile.GetHashCode();
            // The override record is never mixed in, so its contents cannot change this hash. Two
            // columns that differ only in their overrides collide here, and Equals separates them.
            return hashcode;
        }
        #endregion
    }
}
