/*
 * Wraps one sheet row element and keeps a dictionary of XLCell wrappers beside it, so cell data
 * exists both in the XML and in the dictionary. New rows get their r attribute from the given
 * index. Wrapping an existing element reads r and registers every c descendant through
 * AddCell(XElement). Each AddCell call uses a running counter as the dictionary key, and the
 * new-cell overload also uses it as the cell's column position.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;

namespace LannoRio.Export
{

    public class XLRow
    {
        /// <summary>
        /// The next dictionary key; it only ever increases, so keys are 0, 1, 2 and so on in the
        /// order cells were added.
        /// </summary>
        private int _cellCount;
        /// <summary>
        /// Row number handed to new cells; it stays 0 when a wrapped element has no r attribute.
        /// </summary>
        private int _index;
        private Dictionary<int, XLCell> _cells;

        public XLRow(int index)
        {
            Element = new XElement(XLWorkbook.SheetNS + "row");
            Element.SetAttributeValue("r", index);
            _cells = new Dictionary<int, XLCell>();
            _index = index;
        }

        public XLRow(XElement element)
        {
            Element = element ?? new XElement(XLWorkbook.SheetNS + "row");
            // Parsed with the invariant culture; non-numeric text throws a FormatException.
            if (Element.Attribute("r") != null)
                _index = int.Parse(Element.Attribute("r").Value, CultureInfo.InvariantCulture);

            // The loop below keys the existing cells by document order, starting at 0, whatever
            // cell reference each element carries.
            _cells = new Dictionary<int, XLCell>();

            // from the beginning, this is what I don't like about the current format.
            // we have to keep more than one copy of the data.
            foreach (XElement c in Element.Descendants(XLWorkbook.SheetNS + "c").ToList())
                AddCell(c);
        }

        public XElement Element { get; private set; }

        /// <summary>
        /// Assigning null removes the outlineLevel attribute, because SetAttributeValue removes an
        /// attribute when given null.
        /// </summary>
        public int? OutlineLevel {
            get {
                if (Element.Attribute("outlineLevel") != null)
                    return int.Parse(Element.Attribute("outlineLevel").Value, CultureInfo.InvariantCulture);

                return null;
            }
            set {
                Element.SetAttributeValue("outlineLevel", value);
            }
        }

        /// <summary>
        /// The ht attribute is read with the invariant culture; assigning null removes it.
        /// </summary>
        public double? Height {
            get {
                if (Element.Attribute("ht") != null)
                    return double.Parse(Element.Attribute("ht").Value, CultureInfo.InvariantCulture);

                return null;
            }
            set {
                Element.SetAttributeValue("ht", value);
            }
        }

        public bool Hidden {
            get {
                // Only the exact text "1" reads as hidden; any other value, or no attribute, reads
                // as visible.
                return Element.Attribute("hidden") != null && Element.Attribute("hidden").Value.Equals("1");
            }
            set {
                // Always writes 1 or 0 and never removes the attribute.
                Element.SetAttributeValue("hidden", value ? 1 : 0);
            }
        }

        // list of all cells in this row.
        public System.Collections.Generic.ICollection<XLCell> Cells { get { return _cells.Values; } }

        /// <summary>
        /// Creates a cell at the current counter and appends it to the row; for example, the third
        /// call on row 5 passes 5 and 2 to XLCell and stores the cell under key 2.
        /// </summary>
        public XLCell AddCell()
        {
            XLCell cell = new XLCell(_index, _cellCount);
            _cells[_cellCount++] = cell;
            Element.Add(cell.Element);
            return cell;
        }

        public XLCell AddCell(XElement element)
        {
            XLCell cell = new XLCell(element);
            _cells[_cellCount++] = cell;
            // Appends the element only when it is not already a child of this row, so wrapping the
            // row's own cells in the constructor does not add them a second time.
            if (cell.Element.Parent != Element)
                Element.Add(cell.Element);
            return cell;
        }
    }
}
