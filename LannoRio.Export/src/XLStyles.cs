/*
 * Indexes a workbook's styles XML into maps of number formats, fonts, fills, borders and cell
 * formats, and appends new entries to both a map and the matching XML list. Number formats are
 * keyed by their format id and are seeded with built-in ids before the document's own numFmt
 * entries are read. The other maps are keyed by position in their list. The typed TryGetValue and
 * AddValue overloads forward to two generic helpers, and AddValue returns the existing key when an
 * equal entry is already stored.
 */
using System.Xml.Linq;
using System;

namespace LannoRio.Export
{
    public class XLStyles
    {
        /// <summary>
        /// Counter for number formats added without an id: the first such format gets 201, the next
        /// 202, and so on.
        /// </summary>
        private int _currentNumberFormat = 200;

        private Dictionary<int, XLNumberFormat> _numberFormats;
        private Dictionary<int, XLCellFormat> _cellFormats;
        private Dictionary<int, XLFont> _fonts;
        private Dictionary<int, XLFill> _fills;
        private Dictionary<int, XLBorder> _borders;

        public XLStyles(XDocument document)
        {
            this.Document = document;

            this._numberFormats = new Dictionary<int, XLNumberFormat>();
            this.AddImplicitNumFmts();

            // Each document numFmt is keyed by its own Id, which must be present; one with the
            // same id as a seeded built-in replaces that entry.
            foreach (XElement numFmt in document.Descendants(XLWorkbook.SheetNS + "numFmts").Elements(XLWorkbook.SheetNS + "numFmt"))
            {
                XLNumberFormat nf = new XLNumberFormat(numFmt);
                this._numberFormats[nf.Id.Value] = nf;
            }

            this._fonts = new Dictionary<int, XLFont>();
            int i = 0;
            // Only the font elements directly inside the fonts table are read, so positions match
            // the indexes that cell formats refer to.
            foreach (XElement font in document.Descendants(XLWorkbook.SheetNS + "fonts").Elements(XLWorkbook.SheetNS + "font"))
            {
                this._fonts[i++] = new XLFont(font);
            }

            this._fills = new Dictionary<int, XLFill>();
            i = 0;
            foreach (XElement fill in document.Descendants(XLWorkbook.SheetNS + "fills").Elements(XLWorkbook.SheetNS + "fill"))
            {
                this._fills[i++] = new XLFill(fill);
            }

            this._borders = new Dictionary<int, XLBorder>();
            i = 0;
            foreach (XElement border in document.Descendants(XLWorkbook.SheetNS + "borders").Elements(XLWorkbook.SheetNS + "border"))
            {
                this._borders[i++] = new XLBorder(border);
            }

            this._cellFormats = new Dictionary<int, XLCellFormat>();
            i = 0;
            // cellXfs is optional here, and without it the cell format map stays empty; unlike the
            // other tables, every xf below it is read through Descendants.
            XElement cellFormats = document.Descendants(XLWorkbook.SheetNS + "cellXfs").FirstOrDefault();
            if (cellFormats != null)
            {
                foreach (XElement cf in cellFormats.Descendants(XLWorkbook.SheetNS + "xf"))
                {
                    this._cellFormats[i++] = new XLCellFormat(cf);
                }
            }
        }

        public XDocument Document { get; private set; }

        /// <summary>
        /// Cell formats, fonts and borders are looked up by position and number formats by format
        /// id; a missing key returns false.
        /// </summary>
        public bool TryGetValue(int key, out XLCellFormat value)
        {
            return this.TryGetValue<XLCellFormat>(out value, this._cellFormats, key);
        }

        public bool TryGetValue(int key, out XLNumberFormat value)
        {
            return this.TryGetValue<XLNumberFormat>(out value, this._numberFormats, key);
        }

        public bool TryGetValue(int key, out XLFont value)
        {
            return this.TryGetValue<XLFont>(out value, this._fonts, key);
        }

        public bool TryGetValue(int key, out XLBorder value)
        {
            return this.TryGetValue<XLBorder>(out value, this._borders, key);
        }

        /// <summary>
        /// Each AddValue overload returns the key under which the entry was found or stored.
        /// </summary>
        public int AddValue(XLCellFormat value)
        {
            return this.AddValue<XLCellFormat>(value, this._cellFormats);
        }

        public int AddValue(XLNumberFormat value)
        {
            return this.AddValue<XLNumberFormat>(value, this._numberFormats);
        }

        public int AddValue(XLFont value)
        {
            return this.AddValue<XLFont>(value, this._fonts);
        }

        public int AddValue(XLBorder value)
        {
            return this.AddValue<XLBorder>(value, this._borders);
        }

        public int AddValue(XLFill value)
        {
            return this.AddValue<XLFill>(value, this._fills);
        }

        /// <summary>
        /// A missing key returns false and sets value to the default of T.
        /// </summary>
        private bool TryGetValue<T>(out T value, Dictionary<int, T> dictionary, int key)
        {
            return dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Equality is whatever Equals means for T, since both ContainsValue and the loop use it;
        /// the first equal entry in enumeration order wins and nothing is written.
        /// </summary>
        private int AddValue<T>(T value, Dictionary<int, T> dictionary)
        {
            if (dictionary.ContainsValue(value))
            {
                foreach (KeyValuePair<int, T> kvp in dictionary)
                {
                    if (kvp.Value.Equals(value))
                    {
                        return kvp.Key;
                    }
                }
            }
            else
            {
                // Position-keyed tables were filled from 0 to Count-1, so Count is the next free
                // index. Example: 3 loaded fonts give the new font id 3 and a count attribute of
                // 4.
                int newId = dictionary.Count;
                XElement parent = null;
                XElement element = null;

                // Only the five types used by the public overloads reach this method; each branch
                // picks the XML list to append to and the element to append.
                if (typeof(T) == typeof(XLNumberFormat))
                {
                    XLNumberFormat numFmt = value as XLNumberFormat;
                    // A format without an id takes the next counter value and keeps it on the
                    // object. Example: with the counter at 200, it gets 201 and is stored and
                    // returned under 201.
                    if (numFmt.Id.HasValue == false)
                    {
                        numFmt.Id = ++this._currentNumberFormat;
                    }

                    // Number formats are keyed and returned by their format id, not by position.
                    newId = numFmt.Id.Value;
                    parent = this.Document.Descendants(XLWorkbook.SheetNS + "numFmts").FirstOrDefault();
                    // A missing numFmts list is created as the root's first child.
                    if (parent == null)
                    {
                        parent = new XElement(XLWorkbook.SheetNS + "numFmts");
                        this.Document.Root.AddFirst(parent);
                    }
                    element = numFmt.Element;
                }
                else if (typeof(T) == typeof(XLFont))
                {
                    XLFont font = value as XLFont;
                    // Fonts, cell formats, borders and fills need their list element to exist
                    // already, because First throws otherwise.
                    parent = this.Document.Descendants(XLWorkbook.SheetNS + "fonts").First();
                    element = font.Element;
                }
                else if (typeof(T) == typeof(XLCellFormat))
                {
                    XLCellFormat cellFormat = value as XLCellFormat;
                    parent = this.Document.Descendants(XLWorkbook.SheetNS + "cellXfs").First();
                    element = cellFormat.Element;
                }
                else if (typeof(T) == typeof(XLBorder))
                {
                    XLBorder border = value as XLBorder;
                    parent = this.Document.Descendants(XLWorkbook.SheetNS + "borders").First();
                    element = border.Element;
                }
                else if (typeof(T) == typeof(XLFill))
                {
                    XLFill fill = value as XLFill;
                    parent = this.Document.Descendants(XLWorkbook.SheetNS + "fills").First();
                    element = fill.Element;
                }

                // The map, the XML and the count attribute are updated together, so count equals
                // the dictionary size after the add.
                dictionary[newId] = value;
                parent.Add(element);
                parent.SetAttributeValue("count", dictionary.Count);
                return newId;
            }
            return -1;
        }

        /// <summary>
        /// Seeds built-in number format ids that a styles part can use without declaring them in
        /// numFmts, so lookups by id succeed for them too.
        /// </summary>
        private void AddImplicitNumFmts()
        {
            // 0
            this._numberFormats.Add(1, new XLNumberFormat()
            {
                Id = 1,
                FormatCode = @"0"
            });
            this._numberFormats.Add(2, new XLNumberFormat()
            {
                Id = 2,
                FormatCode = @"0.00"
            });
            this._numberFormats.Add(3, new XLNumberFormat()
            {
                Id = 3,
                FormatCode = @"#,##0"
            });
            this._numberFormats.Add(4, new XLNumberFormat()
            {
                Id = 4,
                FormatCode = @"#,##0.00"
            });
            // 5 - 8
            this._numberFormats.Add(9, new XLNumberFormat()
            {
                Id = 9,
                FormatCode = @"0%"
            });
            this._numberFormats.Add(10, new XLNumberFormat()
            {
                Id = 10,
                FormatCode = @"0.00%"
            });
            this._numberFormats.Add(11, new XLNumberFormat()
            {
                Id = 11,
                FormatCode = @"0.00E+00"
            });
            this._numberFormats.Add(12, new XLNumberFormat()
            {
                Id = 12,
                FormatCode = @"# ?/?"
            });
            this._numberFormats.Add(13, new XLNumberFormat()
            {
                Id = 13,
                FormatCode = @"# ??/??"
            });

            this._numberFormats.Add(14, new XLNumberFormat()
            {
                Id = 14,
                FormatCode = @"mm-dd-yy"
            });
            this._numberFormats.Add(15, new XLNumberFormat()
            {
                Id = 15,
                FormatCode = @"d-mmm-yy"
            });
            this._numberFormats.Add(16, new XLNumberFormat()
            {
                Id = 16,
                FormatCode = @"d-mmm"
            });
            this._numberFormats.Add(17, new XLNumberFormat()
            {
                Id = 17,
                FormatCode = @"mmm-yy"
            });
            this._numberFormats.Add(18, new XLNumberFormat()
            {
                Id = 18,
                FormatCode = @"h:mm AM/PM"
            });
            this._numberFormats.Add(19, new XLNumberFormat()
            {
                Id = 19,
                FormatCode = @"h:mm:ss AM/PM"
            });
            this._numberFormats.Add(20, new XLNumberFormat()
            {
                Id = 20,
                FormatCode = @"h:mm"
            });
            this._numberFormats.Add(21, new XLNumberFormat()
            {
                Id = 21,
                FormatCode = @"h:mm:ss"
            });
            this._numberFormats.Add(22, new XLNumberFormat()
            {
                Id = 22,
                FormatCode = @"m/d/yy h:mm"
            });
            // 23 - 36
            this._numberFormats.Add(37, new XLNumberFormat()
            {
                Id = 37,
                FormatCode = @"#,##0 ;(#,##0)"
            });
            this._numberFormats.Add(38, new XLNumberFormat()
            {
                Id = 38,
                FormatCode = @"#,##0 ;[Red](#,##0)"
            });
            this._numberFormats.Add(39, new XLNumberFormat()
            {
                Id = 39,
                FormatCode = @"#,##0.00;(#,##0.00)"
            });
            this._numberFormats.Add(40, new XLNumberFormat()
            {
                Id = 40,
                FormatCode = @"#,##0.00;[Red](#,##0.00)"
            });
            // 41 - 44
            this._numberFormats.Add(45, new XLNumberFormat()
            {
                Id = 45,
                FormatCode = @"mm:ss"
            });

            // Need to add [] around h otherwise it is displayed as 0-23
            // Could use "[hh]:mm:ss" to force the [h] to be 2 digits
            this._numberFormats.Add(46, new XLNumberFormat()
            {
                Id = 46,
                FormatCode = @"[h]:mm:ss"
            });
            this._numberFormats.Add(47, new XLNumberFormat()
            {
                Id = 47,
                FormatCode = @"mmss.0"
            });
            this._numberFormats.Add(48, new XLNumberFormat()
            {
                Id = 48,
                FormatCode = @"##0.0E+0"
            });
            // 49 is the highest seeded id and lies below 201, the first id the counter hands out,
            // so generated ids and seeded ids never share a key.
            this._numberFormats.Add(49, new XLNumberFormat()
            {
                Id = 49,
                FormatCode = @"@"
            });
        }
    }
}
