/*
 * Wraps a worksheet cell element, either building a new one with a letter-and-number reference or
 * adopting an existing one. The Value setter chooses the type attribute and child layout from the
 * runtime type of the value, while Style and IsSharedString read attributes straight from the
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LannoRio;
using System.Xml.Linq;
using System.Globalization;

namespace LannoRio.Export
{

    public class XLCell
    {

        public XLCell(Int32 rowIndex, Int32 cellIndex)
        {
            Element = new XElement(XLWorkbook.SheetNS + XLConstants.CELL);
            Element.SetAttributeValue(XLConstants.REFERENCE, GetCellReference(rowIndex, cellIndex));
        }


        public XLCell(XElement element)
        {
            Element = element ?? new XElement(XLWorkbook.SheetNS + XLConstants.CELL);
        }


        public XElement Element { get; private set; }

        public Object Value
        {
            // Returns the concatenated text of all descendants, so a shared-string cell yields the
            // raw text of its value element, not a resolved string.
            get { return Element.Value; }
            set
            {
                // Clearing the type and every child first means a new value never inherits the old
                // type; null therefore leaves an empty, untyped cell.
                Element.SetAttributeValue(XLConstants.DATA_TYPE, null);
                Element.DescendantNodes().Remove();
                if (value != null)
                {
                    if (value is String)
                    {
                        Element.SetAttributeValue(XLConstants.DATA_TYPE, XLConstants.INLINE_STRING);
                        Element.Add(new XElement(XLWorkbook.SheetNS + XLConstants.RICH_TEXT_INLINE,
                                                    new XElement(XLWorkbook.SheetNS + XLConstants.TEXT, value)));
                    }
                    else if (value is Boolean)
                    {
                        Element.SetAttributeValue(XLConstants.DATA_TYPE, XLConstants.BOOLEAN);
                        Element.Add(new XElement(XLWorkbook.SheetNS + XLConstants.CELL_VALUE, (Boolean)value ? "1" : "0"));
                    }
                    else
                    {
                        Element.SetAttributeValue(XLConstants.DATA_TYPE, XLConstants.NUMBER);
                        // Any value that is not a string or boolean is typed numeric; LINQ to XML
                        // formats primitive types with XmlConvert, so numbers are written
                        // culture-invariant.
                        Element.Add(new XElement(XLWorkbook.SheetNS + XLConstants.CELL_VALUE, value));
                    }
                }
            }
        }


        public Boolean IsSharedString
        {
            get { return Element.Attribute(XLConstants.DATA_TYPE) != null && Element.Attribute(XLConstants.DATA_TYPE).Value.Equals(XLConstants.SHARED_STRING); }
        }

        public Int32? Style
        {
            get
            {
                // A non-integer attribute throws FormatException; setting null removes the
                // attribute.
                return Element.Attribute(XLConstants.STYLE) != null ? (Int32?)Int32.Parse(Element.Attribute(XLConstants.STYLE).Value, CultureInfo.InvariantCulture) : null;
            }
            set { Element.SetAttributeValue(XLConstants.STYLE, value); }
        }

        /// <summary>
        /// Converts a zero-based column index (expected to be 0 or more) to letters in bijective
        /// base 26, then appends the row number unchanged. Example for column 27, row 5: 27 % 26 =
        /// 1 gives B; the dividend becomes 1, then 0 after the decrement; 0 % 26 gives A; the
        /// result is AB5. Column 25 gives Z and 26 gives AA.
        /// </summary>
        private String GetCellReference(Int32 rowIndex, Int32 colIndex)
        {
            StringBuilder sb = new StringBuilder();

            Int32 dividend = colIndex;
            while (true) // this is a do while loop but most devs don't like do while so just made it so its not a do while.
            {
                char c = (char)((dividend % 26) + 65);
                sb.Insert(0, c.ToString());
                dividend /= 26;
                if (dividend == 0)
                    break;
                dividend -= 1;
            }
            sb.Append((rowIndex).ToString());
            return sb.ToString();
        }
    }

}
