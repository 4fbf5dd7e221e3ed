/*
 * Wraps one worksheet XML document by indexing its existing columns and rows, and appends new ones
 * to both its maps and the cols and sheetData elements. It also sets outline summary placement and
 * collects conditional formatting rules. AddConditionalFormatting only accumulates rule fragments
 * as text; InsertConditionalFormatting must be called after the last of them, because it wraps the
 * collected text once, parses it and appends it to the root. The row and column counters hold the
 * last number handed out, while the maps are keyed by position from zero.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Globalization;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;

namespace LannoRio.Export
{
    public class XLSheet
    {
        private Dictionary<int, XLRow> _rows;
        private Dictionary<int, XLColumn> _columns;
        /// <summary>
        /// Both counters start at the number of loaded rows and columns; AddRow and AddColumn
        /// pre-increment them to get the new element's number.
        /// </summary>
        private int _rowCount, _colCount;

        private bool _summaryBelow = false;
        private XLSheetRelation _sheetRelation;

        /// <summary>
        /// Needs a cols element and a sheetData element in the document, since First throws if
        /// either is missing; only the col elements of the first cols element are read.
        /// </summary>
        public XLSheet(XDocument document)
        {
            this.Document = document;

            this._columns = new Dictionary<int, XLColumn>();
            this._colCount = 0;

            foreach (XElement column in document.Descendants(XLWorkbook.SheetNS + "cols").First().Descendants(XLWorkbook.SheetNS + "col"))
            {
                this._columns[this._colCount++] = new XLColumn(column);
            }

            var sheetData = document.Descendants(XLWorkbook.SheetNS + "sheetData").First();
            this._rows = new Dictionary<int, XLRow>();
            this._rowCount = 0;

            foreach (var r in sheetData.Descendants(XLWorkbook.SheetNS + "row"))
            {
                XLRow row = new XLRow(r);
                this._rows[this._rowCount++] = row;
            }            
        }
        public bool SummaryBelow
        {
            get
            {
                return this._summaryBelow;
            }
            // The first assignment appends an outlinePr under sheetPr; later ones update that
            // same element.
            set
            {
                this._summaryBelow = value;
                // Requires a sheetPr element; the value is written as 1 or 0 on the summaryBelow
                // attribute of outlinePr.
                XElement sheetPr = this.Document.Descendants(XLWorkbook.SheetNS + "sheetPr").First();
                XElement outlinePr = sheetPr.Element(XLWorkbook.SheetNS + "outlinePr");
                if (outlinePr == null)
                {
                    outlinePr = new XElement(XLWorkbook.SheetNS + "outlinePr");
                    sheetPr.Add(outlinePr);
                }
                outlinePr.SetAttributeValue("summaryBelow", value ? 1 : 0);
            }
        }

        public XLSheetRelation SheetRelation
        {
            get { return this._sheetRelation; }

            set
            {
                if(this._sheetRelation != value)
                {
                    this._sheetRelation = value;                    
                }
            }
        }

        /// <summary>
        /// Set once InsertConditionalFormatting has added the extLst block, so later calls do not
        /// add a second one.
        /// </summary>
        private bool ConditionalFormattingAdded { get; set; }

        /// <summary>
        /// Accumulates the x14:conditionalFormatting fragments from AddConditionalFormatting as raw
        /// text; nothing is parsed until InsertConditionalFormatting wraps it.
        /// </summary>
        private string ConditionalFormatString { get; set; }

        public string FileName { get; set; }
        public XDocument Document { get; private set; }
        public ICollection<XLColumn> Columns
        {
            get
            {
                return this._columns.Values;
            }
        }

        public ICollection<XLRow> Rows
        {
            get
            {
                return this._rows.Values;
            }
        }

        public XLRow AddRow()
        {
            // Example: after loading 3 rows, _rowCount is 3, so the new row is built with 4 and
            // stored under key 3, which is the map's count before the add.
            XLRow newRow = new XLRow(++this._rowCount);
            this.Document.Descendants(XLWorkbook.SheetNS + "sheetData").First().Add(newRow.Element);
            this._rows.Add(this._rows.Count, newRow);
            return newRow;
        }

        public XLRow AddRow(int outlineLevel)
        {
            // The outline level is set on the returned row after it has been appended to sheetData
            // and stored in the map.
            XLRow newRow = this.AddRow();
            newRow.OutlineLevel = outlineLevel;
            return newRow;
        }

        public XLColumn AddColumn()
        {
            // Same numbering as AddRow: the new column is built from the pre-incremented counter
            // and keyed by the map's previous count.
            XLColumn newColumn = new XLColumn(++this._colCount);
            this.Document.Descendants(XLWorkbook.SheetNS + "cols").First().Add(newColumn.Element);
            this._columns.Add(this._columns.Count, newColumn);
            return newColumn;
        }

        public XLColumn AddColumn(double width)
        {
            XLColumn newColumn = this.AddColumn();
            newColumn.Width = width;
            return newColumn;
        }

        /// <summary>
        /// rangeParam is written unchanged into xm:sqref, so it must already be a cell range
        /// reference. A null tcd, or a display type other than IconSet or HistogramSlider, adds
        /// nothing.
        /// </summary>
        public void AddConditionalFormatting(string rangeParam, TableColumnDefinition tcd)
        {
            if (tcd == null)
            {
                return;
            }

            switch (tcd.DisplayType)
            {
                case ColumnDisplayType.IconSet:
                    // The fragment declares the xm prefix itself, but the x14 prefix is declared
                    // only by the wrapper that InsertConditionalFormatting adds, so the fragment
                    // cannot be parsed on its own.
                    this.ConditionalFormatString += @"<x14:conditionalFormatting xmlns:xm=""http://schemas.microsoft.com/office/excel/2006/main"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfRule priority=""1"" type=""iconSet"" id=""{71B96E4A-D47A-41B1-A242-17532384698E}"">" + Environment.NewLine;
                    // Three icons with three numeric thresholds: -1, then YellowLowValue, then
                    // YellowHighValue.
                    this.ConditionalFormatString += @"<x14:iconSet iconSet=""3Signs"" showValue=""0"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>-1</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    // Thresholds are formatted with the invariant culture and any comma is turned
                    // into a dot, so the XML holds a dot decimal separator whatever the thread
                    // culture is.
                    this.ConditionalFormatString += @"<xm:f>" + tcd.YellowLowValue.ToString(CultureInfo.InvariantCulture).Replace(',', '.') + "</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>" + tcd.YellowHighValue.ToString(CultureInfo.InvariantCulture).Replace(',', '.') + "</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:iconSet>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfRule>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:sqref>" + rangeParam + "</xm:sqref>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:conditionalFormatting>" + Environment.NewLine;
                    break;
                case ColumnDisplayType.HistogramSlider:
                    this.ConditionalFormatString += @"<x14:conditionalFormatting xmlns:xm=""http://schemas.microsoft.com/office/excel/2006/main"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfRule priority=""1"" type=""iconSet"" id=""{71B96E4A-D47A-41B1-A242-17532384698E}"">" + Environment.NewLine;
                    // Five gray arrows: the first threshold is 0 percent, followed by fixed
                    // numeric steps at -0.75, -0.25, 0.25 and 0.75, so values are bucketed around
                    // zero.
                    this.ConditionalFormatString += @"<x14:iconSet iconSet=""5ArrowsGray"" showValue=""0"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""percent"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>0</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>-0.75</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>-0.25</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>0.25</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<x14:cfvo type=""num"">" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:f>0.75</xm:f>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfvo>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:iconSet>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:cfRule>" + Environment.NewLine;
                    this.ConditionalFormatString += @"<xm:sqref>" + rangeParam + "</xm:sqref>" + Environment.NewLine;
                    this.ConditionalFormatString += @"</x14:conditionalFormatting>" + Environment.NewLine;
                    break;
            }

        }

        /// <summary>
        /// Wraps the collected fragments in extLst, ext and x14:conditionalFormattings, which
        /// declare the x14 prefix the fragments use, then parses the whole string into one element.
        /// </summary>
        public void InsertConditionalFormatting()
        {
            // Does nothing when no rule was collected or the block was already inserted; rules
            // added after the first insert are kept in the string but are never written.
            if (this.ConditionalFormattingAdded == false && !string.IsNullOrEmpty(this.ConditionalFormatString))
            {
                this.ConditionalFormatString = @"<extLst xmlns=""http://schemas.openxmlformats.org/spreadsheetml/2006/main"">" + Environment.NewLine +
                    @"<ext xmlns:x14=""http://schemas.microsoft.com/office/spreadsheetml/2009/9/main"" uri=""{78C0D931-6437-407d-A8EE-F0AAD7539E65}"">" + Environment.NewLine +
                    @"<x14:conditionalFormattings>" + Environment.NewLine
                    + this.ConditionalFormatString;
                this.ConditionalFormatString += @"</x14:conditionalFormattings>" + Environment.NewLine +
                    @"</ext>" + Environment.NewLine +
                    @"</extLst>";
                XElement r = XElement.Parse(this.ConditionalFormatString);
                // Descendants().First() is the document's root element, so the block is appended
                // as its last child.
                this.Document.Descendants().First().Add(r);
                this.ConditionalFormattingAdded = true;
            }
        }
    }
}
