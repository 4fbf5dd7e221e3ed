/*
 * Wraps an xf cell-format element and exposes its number-format, font, fill and border references,
 * alignment and apply flags as typed properties. Every property reads and writes the element's
 * attributes directly. Integer getters parse with the invariant culture and fall back to null or
 * -1 when an attribute is missing, and Equals compares a subset of these values.
 */
using System;
using LannoRio;
using System.Xml.Linq;
using System.Globalization;

namespace LannoRio.Export
{
    /// <summary>
    /// represents a XF-cell format.
    /// </summary>
    public class XLCellFormat
    {

        public XLCellFormat()
        {
            Element = new XElement(XLWorkbook.SheetNS + XLConstants.CELL_FORMAT);
        }


        /// <summary>
        /// Keeps the given element rather than a copy; null yields a new, empty xf element.
        /// </summary>
        public XLCellFormat(XElement element)
        {
            Element = element ?? new XElement(XLWorkbook.SheetNS + XLConstants.CELL_FORMAT);
        }


        public XElement Element { get; private set; }

        

        /// <summary>
        /// Null means there is no numFmtId attribute, and assigning null removes it, whereas the
        /// Int32 properties below can only overwrite their attributes.
        /// </summary>
        public Int32? NumberFormatId
        {
            get { return Element.Attribute(XLConstants.NUMBER_FORMAT_ID) != null ? (Int32?)Int32.Parse(Element.Attribute(XLConstants.NUMBER_FORMAT_ID).Value, CultureInfo.InvariantCulture) : null; }
            set { Element.SetAttributeValue(XLConstants.NUMBER_FORMAT_ID, value); }
        }

        public Int32 FontId
        {
            // -1 stands for a missing fontId and is distinct from any non-negative id; a
            // non-numeric value throws FormatException. FillId, BorderId and HorizontalAlignment
            // follow the same rule.
            get { return Element.Attribute(XLConstants.FONT_ID) != null ? Int32.Parse(Element.Attribute(XLConstants.FONT_ID).Value, CultureInfo.InvariantCulture) : -1; }
            set { Element.SetAttributeValue(XLConstants.FONT_ID, value); }
        }
        public Int32 HorizontalAlignment
        {
            get { return Element.Attribute(XLConstants.HORIZONTALALIGNMENT) != null ? Int32.Parse(Element.Attribute(XLConstants.HORIZONTALALIGNMENT).Value, CultureInfo.InvariantCulture) : -1; }
            set { Element.SetAttributeValue(XLConstants.HORIZONTALALIGNMENT, value); }
        }
        public Int32 FillId
        {
            get { return Element.Attribute(XLConstants.FILL_ID) != null ? Int32.Parse(Element.Attribute(XLConstants.FILL_ID).Value, CultureInfo.InvariantCulture) : -1; }
            set { Element.SetAttributeValue(XLConstants.FILL_ID, value); }
        }

        public Int32 BorderId
        {
            get { return Element.Attribute(XLConstants.BORDER_ID) != null ? Int32.Parse(Element.Attribute(XLConstants.BORDER_ID).Value, CultureInfo.InvariantCulture) : -1; }
            set { Element.SetAttributeValue(XLConstants.BORDER_ID, value); }
        }



        public Boolean ApplyNumberFormat
        {
            // Reads true only for the exact text "1", so a value such as "true" reads as false.
            // The setter writes "1" or "0", so false leaves an explicit "0" rather than removing
            // the attribute; the other apply flags behave the same way.
            get { return Element.Attribute(XLConstants.APPLY_NUMBER_FORMAT) != null && Element.Attribute(XLConstants.APPLY_NUMBER_FORMAT).Value.Equals("1"); }
            set { Element.SetAttributeValue(XLConstants.APPLY_NUMBER_FORMAT, value ? "1" : "0"); }
        }
        public Boolean ApplyFont
        {
            get { return Element.Attribute(XLConstants.APPLY_FONT) != null && Element.Attribute(XLConstants.APPLY_FONT).Value.Equals("1"); }
            set { Element.SetAttributeValue(XLConstants.APPLY_FONT, value ? "1" : "0"); }
        }
        public Boolean ApplyFill
        {
            get { return Element.Attribute(XLConstants.APPLY_FILL) != null && Element.Attribute(XLConstants.APPLY_FILL).Value.Equals("1"); }
            set { Element.SetAttributeValue(XLConstants.APPLY_FILL, value ? "1" : "0"); }
        }
        public Boolean ApplyBorder
        {
            get { return Element.Attribute(XLConstants.APPLY_BORDER) != null && Element.Attribute(XLConstants.APPLY_BORDER).Value.Equals("1"); }
            set { Element.SetAttributeValue(XLConstants.APPLY_BORDER, value ? "1" : "0"); }
        }

        /// <summary>
        /// Formats are equal when ApplyFont, ApplyNumberFormat, FontId, NumberFormatId, ApplyFill,
        /// FillId and BorderId all match. ApplyBorder and HorizontalAlignment are not compared, so
        /// formats that differ only there are equal. Missing attributes compare like their
        /// defaults: an absent applyFont and applyFont="0" both read false.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            XLCellFormat cellFormat = obj as XLCellFormat;
            if (cellFormat != null)
            {
                return (ApplyFont.Equals(cellFormat.ApplyFont)
                        && ApplyNumberFormat.Equals(cellFormat.ApplyNumberFormat)
                        && FontId.Equals(cellFormat.FontId)
                        && NumberFormatId.Equals(cellFormat.NumberFormatId)
                        && ApplyFill.Equals(cellFormat.ApplyFill)
                        && FillId.Equals(cellFormat.FillId)
                        && BorderId.Equals(cellFormat.BorderId)
                        );
            }
            return false;
        }

        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

    }

}
