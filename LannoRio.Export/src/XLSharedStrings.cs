/*
 * Loads a workbook's shared string table into an index-to-text map and appends new strings to both
 * the map and the XML. The constructor numbers each si element in document order. AddValue reuses
 * the index of an equal string or writes a new si entry under sst. TryGetValue reads by that same
 * index.
 */
using System.Xml.Linq;

namespace LannoRio.Export
{
    public class XLSharedStrings
    {
        private Dictionary<int, string> _strings;
        private int _currentKey;

        public XLSharedStrings(XDocument document)
        {
            if (document != null)
            {
                this.Document = document;
                this._strings = new Dictionary<int, string>();
                this._currentKey = 0;
                // Keys follow document order of every si element, starting at 0, which is the index
                // cells use to refer to a string.
                foreach(var s in document.Descendants(XLWorkbook.SheetNS + "si"))
                {
                    // An entry's text is the joined value of its t elements, skipping those whose
                    // parent is rPh, so several formatted runs become one string.
                    this._strings[this._currentKey++] = string.Concat(s.Descendants(XLWorkbook.SheetNS + "t")
                        .Where(t => t.Parent.Name != XLWorkbook.SheetNS + "rPh")
                        .Select(t => t.Value));
                }
            }
        }
        public XDocument Document { get; private set; }

        public bool TryGetValue(int key, out string value)
        {
           return this._strings.TryGetValue(key, out value);            
        }

        /// <summary>
        /// Example: with entries 0 "A" and 1 "B", AddValue("B") returns 1 and writes nothing.
        /// AddValue("C") stores "C" at 2, appends its si, returns 2 and leaves the next key at 3.
        /// </summary>
        public int AddValue(string value)
        {
            if (this._strings.ContainsValue(value))
            {
                foreach (KeyValuePair<int, string> kvp in this._strings)
                {
                    if (kvp.Value.Equals(value))
                    {
                        return kvp.Key;
                    }
                }
            }
            else
            {
                this.AddValueToModel(value);
                this.AddValueToDocument(value);
                return this._currentKey++;
            }
            return -1;
        }

        private void AddValueToModel(string value)
        {
            this._strings[this._currentKey] = value;
        }

        private void AddValueToDocument(string value)
        {
            XElement root = this.Document.Descendants(XLWorkbook.SheetNS + "sst").First();

            XElement valueToAdd = new XElement(
                XLWorkbook.SheetNS + "si",
                new XElement(
                    XLWorkbook.SheetNS + "t",
                    value
                )
            );

            root.Add(valueToAdd);
        }
    }
}
