/*
 * Edits one spreadsheet font element in place: every property reads or writes children of Element
 * directly, so the object keeps no state apart from the XML. Bold, italic, underline and
 * strikethrough are each represented only by the presence of a b, i, u or strike element. The text
 * color is the rgb attribute of a color element. Equals compares all five values in turn.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace LannoRio.Export
{
    public class XLFont
    {
        /// <summary>
        /// Used only by Equals, to record an exception before it reports the fonts as unequal.
        /// </summary>
        private ILogger<XLFont> log = LoggerFactoryExtensions.CreateLogger<XLFont>(global::Pellalix.Common.Logging.Logging.LoggerFactory);

        public XLFont()
        {
            // Starts from an empty font element in the workbook's sheet namespace, so every flag
            // reads false and ForeColor reads null.
            Element = new XElement(XLWorkbook.SheetNS + "font");
        }

        /// <summary>
        /// Create a Font from an extant font element in a style definition
        /// </summary>
        public XLFont(XElement element)
        {
            // A null element falls back to a fresh empty font, so Element is never null.
            Element = element ?? new XElement(XLWorkbook.SheetNS + "font");
        }

        /// <summary>
        /// The XML data being bound to by this object.
        /// </summary>
        public XElement Element { get; private set; }

        /// <summary>
        /// Whether the text is bold.
        /// </summary>
        public bool Bold {
            get {
                // Descendants searches the whole subtree, and only the existence of a b element
                // counts; its attributes are never read.
                return (Element.Descendants(XLWorkbook.SheetNS + "b").FirstOrDefault() != null) ? true : false;
            }
            set {
                XElement b = Element.Descendants(XLWorkbook.SheetNS + "b").FirstOrDefault();
                // Adds only when missing and removes only the first match when present, so setting
                // the same value twice changes nothing; Italic, Underline and Strikethrough follow
                // the same pattern.
                if(value && b == null)
                    Element.Add(new XElement(XLWorkbook.SheetNS + "b"));
                else if(!value && b != null)
                    b.Remove();
            }
        }

        /// <summary>
        /// Whether the text is italic.
        /// </summary>
        public bool Italic {
            get {
                return (Element.Descendants(XLWorkbook.SheetNS + "i").FirstOrDefault() != null) ? true : false;
            }
            set {
                // Same presence rule as Bold, using the i element.
                XElement i = Element.Descendants(XLWorkbook.SheetNS + "i").FirstOrDefault();
                if(value && i == null)
                    Element.Add(new XElement(XLWorkbook.SheetNS + "i"));
                else if(!value && i != null)
                    i.Remove();
            }
        }

        /// <summary>
        /// Whether the text is underlined.
        /// </summary>
        public bool Underline {
            get {
                // Any u element reads as underlined, whatever underline style its attributes give.
                return (Element.Descendants(XLWorkbook.SheetNS + "u").FirstOrDefault() != null) ? true : false;
            }
            set {
                XElement u = Element.Descendants(XLWorkbook.SheetNS + "u").FirstOrDefault();
                if(value && u == null)
                    Element.Add(new XElement(XLWorkbook.SheetNS + "u"));
                else if(!value && u != null)
                    u.Remove();
            }
        }

        /// <summary>
        /// Whether text is struck through.
        /// </summary>
        public bool Strikethrough {
            get {
                return (Element.Descendants(XLWorkbook.SheetNS + "strike").FirstOrDefault() != null) ? true : false;
            }
            set {
                // Same add-or-remove rule as Bold, using the strike element.
                XElement s = Element.Descendants(XLWorkbook.SheetNS + "strike").FirstOrDefault();
                if(value && s == null)
                    Element.Add(new XElement(XLWorkbook.SheetNS + "strike"));
                else if(!value && s != null)
                    s.Remove();
            }
        }
       
        /// <summary>
        /// Color of the text
        /// </summary>
        public string ForeColor {
            get {
                // Returns null both when there is no color element and when that element has no
                // rgb attribute, so callers cannot tell these two cases apart.
                var color = Element.Descendants(XLWorkbook.SheetNS + "color").FirstOrDefault();
                if (color != null) {
                    var colorProp = color.Attributes("rgb").FirstOrDefault();
                    if (colorProp != null)
                        return colorProp.Value;

                    return null;
                }
                return null;
            }
            set {
                XElement color = Element.Descendants(XLWorkbook.SheetNS + "color").FirstOrDefault();
                // A null or empty value removes the first color element; any other value is stored
                // as an rgb attribute.
                if (!string.IsNullOrEmpty(value)) {
                    int numericValue = 0;
                    var xlsxcolorValue = string.Empty;
                    // Only text that int.TryParse accepts is converted; for example "255" goes
                    // through ConvertLongToRGBColorString, while "abc" or a number above
                    // int.MaxValue leaves xlsxcolorValue empty, and rgb is then written as an
                    // empty string.
                    if (int.TryParse(value, out numericValue))
                    {
                        xlsxcolorValue = global::Pellalix.Common.Functions.ConvertLongToRGBColorString(numericValue);
                    }

                    // Covers three cases: no color element means one is added, a color element
                    // without rgb gets the attribute, and an existing rgb is overwritten.
                    if (color == null) {
                        Element.Add(new XElement(XLWorkbook.SheetNS + "color", new XAttribute("rgb", xlsxcolorValue)));
                    } else if (color.Attributes("rgb").FirstOrDefault() == null) {
                        var attr = new XAttribute("rgb", xlsxcolorValue);
                        color.Add(attr);
                    } else {
                        color.SetAttributeValue("rgb", xlsxcolorValue);
                    }
                } else if (color != null) {
                    // Only the first color descendant is removed; the getter reads that same first
                    // match.
                    color.Remove();
                }
            }
        }

        /// <summary>
        /// Override for compare calls
        /// </summary>
        public override bool Equals(object obj) {
            // Compares Bold, Italic, Underline and Strikethrough in that order and stops at the
            // first difference; ForeColor is checked only when all four flags match.
            XLFont tmp = obj as XLFont;
            if (tmp != null) {
                try
                {
                    bool equality = Bold.Equals(tmp.Bold);
                    if (equality)
                    {
                        equality = Italic.Equals(tmp.Italic);
                        if (equality)
                        {
                            equality = Underline.Equals(tmp.Underline);
                            if (equality)
                            {
                                equality = Strikethrough.Equals(tmp.Strikethrough);
                                if (equality)
                                {
                                    // Two null colors count as equal, one null counts as unequal,
                                    // and otherwise the comparison is ordinal and case-sensitive,
                                    // so "ff0000" and "FF0000" differ.
                                    if ((this.ForeColor == null) && (tmp.ForeColor == null))
                                    {
                                        equality = true;
                                    }
                                    else
                                    {
                                        if ((tmp.ForeColor != null) && (this.ForeColor != null))
                                        {
                                            equality = this.ForeColor.Equals(tmp.ForeColor);
                                        }
                                        else
                                        {
                                            equality = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return equality;
                }
                catch (Exception ext)
                {
                    // Any exception raised while reading either element is logged and treated as
                    // inequality instead of being passed to the caller.
                    log.LogError(ext, "Font.Equals");
                    return false;
                }

                
            }
            // Null and objects of any other type are never equal to a font.
            return false;
        }

        /// <summary>
        /// Override for comparison calls 
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
