/*
 * Wraps a col element and converts its width between pixels, which the Width property uses, and
 * the character units stored in the width attribute, assuming a maximum digit width of 7 pixels.
 */
using System;
using LannoRio;
using System.Xml.Linq;
using System.Globalization;

namespace LannoRio.Export
{
    /// <summary>
    /// represents a column.
    /// </summary>
    public class XLColumn
    {
        public XLColumn(XElement element)
        {
            Element = element ?? new XElement(XLWorkbook.SheetNS + XLConstants.COLUMN);
        }


        /// <summary>
        /// Setting min and max to the same index makes the element cover exactly one column.
        /// </summary>
        public XLColumn(int index)
        {
            Element = new XElement(XLWorkbook.SheetNS + XLConstants.COLUMN);
            Element.SetAttributeValue(XLConstants.MIN, index);
            Element.SetAttributeValue(XLConstants.MAX, index);
        }


        public XElement Element { get; private set; }


        public Int32? Style
        {
            get { return Element.Attribute(XLConstants.STYLE) != null ? (Int32?)Int32.Parse(Element.Attribute(XLConstants.STYLE).Value, CultureInfo.InvariantCulture) : null; }
            set { Element.SetAttributeValue(XLConstants.STYLE, value); }
        }

        public Double? Width
        {
            get
            {
                if (Element.Attribute(XLConstants.WIDTH) != null)
                {
                    Double width = double.Parse(Element.Attribute(XLConstants.WIDTH).Value, CultureInfo.InvariantCulture);
                    return CharacterWidthToPixels(width);


                }
                else
                {
                    return null;
                }
            }
            // A width also sets bestFit and customWidth to 1, and null removes all three
            // attributes together.
            set
            {
                if (value != null)
                {
                    double width = PixelsToCharacterWidth((double)value);
                    Element.SetAttributeValue(XLConstants.WIDTH, width);
                    Element.SetAttributeValue(XLConstants.BEST_FIT, 1);
                    Element.SetAttributeValue(XLConstants.CUSTOM_WIDTH, 1);
                }
                else
                {
                    Element.SetAttributeValue(XLConstants.WIDTH, null);
                    Element.SetAttributeValue(XLConstants.BEST_FIT, null);
                    Element.SetAttributeValue(XLConstants.CUSTOM_WIDTH, null);
                }
            }
        }

        private double PixelsToCharacterWidth(double pixels)
        {
            Int32 maxDigitWidth = 7; //Arial default font.
            // Subtracts 5 pixels of padding, rounds to hundredths, then takes the ceiling.
            // Example: 76 pixels gives 71 / 7 * 100 = 1014.3, rounded to 1014, so 10.14, which the
            // ceiling raises to 11 characters; 75 pixels gives exactly 10.
            return Math.Ceiling(((Math.Floor((pixels - 5.0) / maxDigitWidth * 100.0 + 0.5)) / 100.0));
        }

        private double CharacterWidthToPixels(double width)
        {
            Int32 maxDigitWidth = 7; //Arial default font.
            // 128 / 7 is integer division and gives 18. Example: width 10 gives (2560 + 18) / 256
            // * 7 = 70.49, floored to 70, so a width set from 75 pixels reads back as 70.
            return Math.Floor((256.0 * width + Convert.ToDouble(Math.Floor(Convert.ToDouble(128 / maxDigitWidth)))) / 256.0 * maxDigitWidth);
        }



    }
}
