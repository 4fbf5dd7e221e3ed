/*
 * Wraps one border element of a styles part and reads or replaces its five side children (top,
 * bottom, left, right, diagonal) through LINQ to XML. Each color or style getter finds the first
 * matching side among all descendants. It then hands that side to a shared helper, which returns
 * either the rgb attribute of the side's first color descendant or the side's own style attribute.
 * A missing side, color or attribute gives an empty string rather than null. The XElement-typed
 * side properties expose the same nodes for replacement, and Equals combines the string getters
 * with a per-side check of whether each side has child elements.
 */
using System;
using LannoRio;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace LannoRio.Export
{
    /// <summary>
    /// All state lives in Element and nothing is cached, so each getter reflects the XML at the
    /// moment it is called, including edits made through other references to the same element.
    /// </summary>
    public class XLBorder
    {
        
        /// <summary>
        /// A logger is created per instance from the shared factory; only Equals writes to it, when
        /// the comparison throws.
        /// </summary>
        private readonly ILogger<XLBorder> log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<XLBorder>();

        /// <summary>
        /// Keeps the given element itself rather than a copy, so edits made through this object
        /// change the caller's tree; null falls back to a new detached, empty border element.
        /// </summary>
        public XLBorder(XElement element)
        {
            Element = element ?? new XElement(XLWorkbook.SheetNS + "border");
        }

        /// <summary>
        /// Starts with no sides, so every color and style getter returns an empty string until
        /// sides are assigned.
        /// </summary>
        public XLBorder()
        {
            Element = new XElement(XLWorkbook.SheetNS + "border");
        }

        public XElement Element { get; private set; }

        public String TopColor
        {
            get
            {
                // Descendants searches at any depth, so the first top element in document order is
                // used even if it is nested below another child.
                XElement top = Element.Descendants(XLWorkbook.SheetNS + "top").FirstOrDefault();
                if (top != null)
                {
                    return GetColor(top);
                }
                // A missing top side reads the same as a side without a color.
                return String.Empty;
            }
        }

        public String BottomColor
        {
            get
            {
                XElement bottom = Element.Descendants(XLWorkbook.SheetNS + "bottom").FirstOrDefault();
                if (bottom != null)
                {
                    return GetColor(bottom);
                }
                return String.Empty;
            }
        }

        public String LeftColor
        {
            get
            {
                XElement left = Element.Descendants(XLWorkbook.SheetNS + "left").FirstOrDefault();
                if (left != null)
                {
                    return GetColor(left);
                }
                return String.Empty;
            }
        }

        public String RightColor
        {
            get
            {
                XElement right = Element.Descendants(XLWorkbook.SheetNS + "right").FirstOrDefault();
                if (right != null)
                {
                    return GetColor(right);
                }
                return String.Empty;
            }
        }

        public String DiagonalColor
        {
            get
            {
                XElement diagonal = Element.Descendants(XLWorkbook.SheetNS + "diagonal").FirstOrDefault();
                if (diagonal != null)
                {
                    return GetColor(diagonal);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Only the rgb attribute of the first color element under the side is read, so a color
        /// given by any other attribute also reads as empty. Example: &lt;top&gt;&lt;color
        /// rgb="FF000000"/&gt;&lt;/top&gt; gives "FF000000", while &lt;top&gt;&lt;color
        /// theme="1"/&gt;&lt;/top&gt; gives "".
        /// </summary>
        private String GetColor(XElement pos)
        {
            XElement color = pos.Descendants(XLWorkbook.SheetNS + "color").FirstOrDefault();
            if (color != null)
            {
                XAttribute rgb = color.Attributes("rgb").FirstOrDefault();
                if (rgb != null)
                {
                    return rgb.Value;
                }
                return String.Empty;
            }
            return String.Empty;
        }


        public String TopStyle
        {
            get
            {
                XElement top = Element.Descendants(XLWorkbook.SheetNS + "top").FirstOrDefault();
                if (top != null)
                {
                    return GetStyleAttribute(top);
                }
                return String.Empty;
            }
        }

        public String BottomStyle
        {
            get
            {
                XElement bottom = Element.Descendants(XLWorkbook.SheetNS + "bottom").FirstOrDefault();
                if (bottom != null)
                {
                    return GetStyleAttribute(bottom);
                }
                return String.Empty;
            }
        }

        public String LeftStyle
        {
            get
            {
                XElement left = Element.Descendants(XLWorkbook.SheetNS + "left").FirstOrDefault();
                if (left != null)
                {
                    return GetStyleAttribute(left);
                }
                return String.Empty;
            }
        }

        public String RightStyle
        {
            get
            {
                XElement right = Element.Descendants(XLWorkbook.SheetNS + "right").FirstOrDefault();
                if (right != null)
                {
                    return GetStyleAttribute(right);
                }
                return String.Empty;
            }
        }

        public String DiagonalStyle
        {
            get
            {
                XElement diagonal = Element.Descendants(XLWorkbook.SheetNS + "diagonal").FirstOrDefault();
                if (diagonal != null)
                {
                    return GetStyleAttribute(diagonal);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads the style attribute on the side element itself, not on its descendants. Because an
        /// absent attribute gives an empty string, a side without a style and a missing side cannot
        /// be told apart here.
        /// </summary>
        private static String GetStyleAttribute(XElement pos)
        {
            XAttribute style = pos.Attributes("style").FirstOrDefault();
            if (style != null)
            {
                return style.Value;
            }
            return String.Empty;
        }

        /// <summary>
        /// The getter returns the live side element or null. The setter removes only the first
        /// existing left descendant and then appends value as the last child, so the child order
        /// follows the order in which sides are set. Assigning null just removes the old side,
        /// because LINQ to XML ignores null content.
        /// </summary>
        public XElement Left
        {
            get
            {
                return Element.Descendants(XLWorkbook.SheetNS + "left").FirstOrDefault();
            }
            set
            {
                // The search is skipped when the border has no children, since there is nothing to
                // remove.
                if (Element.HasElements)
                {
                    XElement element = Element.Descendants(XLWorkbook.SheetNS + "left").FirstOrDefault();
                    if (element != null)
                        element.Remove();
                }
                // If value already belongs to another tree, LINQ to XML adds a copy instead of
                // moving it.
                Element.Add(value);
            }
        }


        /// <summary>
        /// Same remove-then-append behaviour as Left, applied to the right side.
        /// </summary>
        public XElement Right
        {
            get
            {
                return Element.Descendants(XLWorkbook.SheetNS + "right").FirstOrDefault();
            }
            set
            {
                if (Element.HasElements)
                {
                    XElement element = Element.Descendants(XLWorkbook.SheetNS + "right").FirstOrDefault();
                    if (element != null)
                        element.Remove();
                }
                Element.Add(value);
            }
        }

        /// <summary>
        /// Same remove-then-append behaviour as Left, applied to the top side.
        /// </summary>
        public XElement Top
        {
            get
            {
                return Element.Descendants(XLWorkbook.SheetNS + "top").FirstOrDefault();
            }
            set
            {
                if (Element.HasElements)
                {
                    XElement element = Element.Descendants(XLWorkbook.SheetNS + "top").FirstOrDefault();
                    if (element != null)
                        element.Remove();
                }
                Element.Add(value);
            }
        }

        /// <summary>
        /// Same remove-then-append behaviour as Left, applied to the bottom side.
        /// </summary>
        public XElement Bottom
        {
            get
            {
                return Element.Descendants(XLWorkbook.SheetNS + "bottom").FirstOrDefault();
            }
            set
            {
                if (Element.HasElements)
                {
                    XElement element = Element.Descendants(XLWorkbook.SheetNS + "bottom").FirstOrDefault();
                    if (element != null)
                        element.Remove();
                }
                Element.Add(value);
            }
        }

        /// <summary>
        /// Same remove-then-append behaviour as Left, applied to the diagonal side.
        /// </summary>
        public XElement Diagonal
        {
            get
            {
                return Element.Descendants(XLWorkbook.SheetNS + "diagonal").FirstOrDefault();
            }
            set
            {
                if (Element.HasElements)
                {
                    XElement element = Element.Descendants(XLWorkbook.SheetNS + "diagonal").FirstOrDefault();
                    if (element != null)
                        element.Remove();
                }
                Element.Add(value);
            }
        }

        /// <summary>
        /// Borders are equal when all ten color and style strings match and, for each of the five
        /// sides, both borders have that side and agree on whether it has child elements. Example:
        /// left sides &lt;left style="thin"&gt;&lt;color theme="1"/&gt;&lt;/left&gt; and &lt;left
        /// style="thin"/&gt; both give LeftColor "" and LeftStyle "thin", but their HasElements
        /// values differ, so the borders are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            XLBorder border = obj as XLBorder;
            if (border == null)
                return false;
            // A missing side on either border ends in false. The other border's sides are
            // null-checked inline, while a null side on this border makes the HasElements access
            // throw, and the catch logs that before returning false.
            try
            {
                return (TopColor.Equals(border.TopColor)
                        && BottomColor.Equals(border.BottomColor)
                        && LeftColor.Equals(border.LeftColor)
                        && RightColor.Equals(border.RightColor)
                        && DiagonalColor.Equals(border.DiagonalColor)
                        && TopStyle.Equals(border.TopStyle)
                        && BottomStyle.Equals(border.BottomStyle)
                        && LeftStyle.Equals(border.LeftStyle)
                        && RightStyle.Equals(border.RightStyle)
                        && DiagonalStyle.Equals(border.DiagonalStyle)
                        && border.Top != null
                        && Top.HasElements.Equals(border.Top.HasElements)
                        && border.Bottom != null
                        && Bottom.HasElements.Equals(border.Bottom.HasElements)
                        && border.Left != null
                        && Left.HasElements.Equals(border.Left.HasElements)
                        && border.Right != null
                        && Right.HasElements.Equals(border.Right.HasElements)
                        && border.Diagonal != null
                        && Diagonal.HasElements.Equals(border.Diagonal.HasElements));
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Border.Equals");
                return false;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
