/*
 * Builds an .xlsx package in memory as XDocuments and zips it on request. The constructor seeds
 * the style, shared-string and workbook parts. AddSheet creates each worksheet and registers it in
 * the workbook part under the next 1-based index. Callers then fill the sheets and edit Styles and
 * SharedStrings, and Save writes all parts with the content types and relationships that link
 * them. The index AddSheet gives each sheet is reused by Save as that sheet's relationship id, so
 * sheets have to be added only through AddSheet for the ids to match.
 */
using System;
using System.IO.Compression;
using System.Xml.Linq;

namespace LannoRio.Export
{
    /// <summary>
    /// The workbook package: the SpreadsheetML namespace that every part element is created in,
    /// the minimal parts the XL* classes edit (workbook, sheets, styles, shared strings), and the
    /// writer that zips them into an .xlsx package.
    /// </summary>
    public class XLWorkbook
    {
        /// <summary>
        /// Public so that other code can build element names in the same namespace, as ExcelEngine
        /// does when it looks up the default font.
        /// </summary>
        public static readonly XNamespace SheetNS = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// Declared on the workbook root with the prefix r, so each sheet entry's id attribute is
        /// written as r:id.
        /// </summary>
        private static readonly XNamespace RelationshipsNS = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace PackageRelationshipsNS = "http://schemas.openxmlformats.org/package/2006/relationships";
        private static readonly XNamespace ContentTypesNS = "http://schemas.openxmlformats.org/package/2006/content-types";
        /// <summary>
        /// Override appends a suffix to this prefix, so "worksheet+xml" becomes the full worksheet
        /// content type.
        /// </summary>
        private const string ContentTypePrefix = "application/vnd.openxmlformats-officedocument.spreadsheetml.";

        /// <summary>
        /// Every entry gets the same time stamp, so one workbook saved twice gives the same bytes.
        /// </summary>
        private static readonly DateTimeOffset EntryTime = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Kept in the order sheets were added, so the sheet at position i has SheetIdx i + 1.
        /// </summary>
        private readonly List<XLSheet> _sheets = new List<XLSheet>();

        /// <summary>
        /// The two fills take ids 0 and 1, and the single font, border and cell format each take id
        /// 0, so a zero id in any added cell format points at these defaults.
        /// </summary>
        public XLWorkbook()
        {
            // Index 0 is the default in every style table.
            this.Styles = new XLStyles(new XDocument(
                new XElement(SheetNS + "styleSheet",
                    new XElement(SheetNS + XLConstants.NUMBER_FORMATS, new XAttribute(XLConstants.COUNT, 0)),
                    new XElement(SheetNS + XLConstants.FONTS, new XAttribute(XLConstants.COUNT, 1),
                        new XElement(SheetNS + XLConstants.FONT,
                            new XElement(SheetNS + XLConstants.SIZE, new XAttribute("val", 11)),
                            new XElement(SheetNS + XLConstants.NAME, new XAttribute("val", "Calibri")))),
                    new XElement(SheetNS + XLConstants.FILLS, new XAttribute(XLConstants.COUNT, 2),
                        new XElement(SheetNS + XLConstants.FILL, new XElement(SheetNS + XLConstants.PATTERN_FILL, new XAttribute("patternType", "none"))),
                        new XElement(SheetNS + XLConstants.FILL, new XElement(SheetNS + XLConstants.PATTERN_FILL, new XAttribute("patternType", "gray125")))),
                    new XElement(SheetNS + XLConstants.BORDERS, new XAttribute(XLConstants.COUNT, 1),
                        new XElement(SheetNS + XLConstants.BORDER,
                            new XElement(SheetNS + XLConstants.LEFT), new XElement(SheetNS + XLConstants.RIGHT),
                            new XElement(SheetNS + XLConstants.TOP), new XElement(SheetNS + XLConstants.BOTTOM),
                            new XElement(SheetNS + XLConstants.DIAGONAL))),
                    new XElement(SheetNS + "cellStyleXfs", new XAttribute(XLConstants.COUNT, 1), DefaultCellFormat()),
                    new XElement(SheetNS + XLConstants.CELL_FORMATS, new XAttribute(XLConstants.COUNT, 1), DefaultCellFormat()))));

            // The shared-string table starts empty, with both count and uniqueCount at 0.
            this.SharedStrings = new XLSharedStrings(new XDocument(
                new XElement(SheetNS + XLConstants.SHARED_STRING_TABLE, new XAttribute(XLConstants.COUNT, 0), new XAttribute("uniqueCount", 0))));

            // The sheets element starts empty, and AddSheet appends one sheet element per call.
            this.Document = new XDocument(
                new XElement(SheetNS + "workbook", new XAttribute(XNamespace.Xmlns + "r", RelationshipsNS),
                    new XElement(SheetNS + XLConstants.SHEETS)));
        }

        /// <summary>
        /// The workbook part, xl/workbook.xml.
        /// </summary>
        public XDocument Document { get; private set; }
        public XLStyles Styles { get; private set; }
        public XLSharedStrings SharedStrings { get; private set; }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public ICollection<XLSheet> Sheets
        {
            get
            {
                return this._sheets;
            }
        }

        /// <summary>
        /// Adds an empty worksheet. The name is made valid for Excel: the characters []:*?/\ become
        /// '_', it is cut to 31 characters, an empty name becomes "SheetN", and a name already in
        /// use (ignoring case) gets " (2)", " (3)" … appended.
        /// </summary>
        public XLSheet AddSheet(string name)
        {
            // The third call gives 3, which becomes the sheetId, the relationship id rId3 and the
            // fallback name Sheet3.
            int sheetIdx = this._sheets.Count + 1;
            // The skeleton always has a cols element, even when no column widths are ever added.
            // Save drops it from its copy when it is still empty.
            XLSheet sheet = new XLSheet(new XDocument(
                new XElement(SheetNS + "worksheet",
                    new XElement(SheetNS + XLConstants.SHEET_PROPERTIES),
                    new XElement(SheetNS + XLConstants.COLUMNS),
                    new XElement(SheetNS + XLConstants.SHEET_DATA))));

            // The relation turns the template name sheet1 into sheetN.
            sheet.SheetRelation = new XLSheetRelation(null) { SheetIdx = sheetIdx };
            sheet.SheetRelation.FileName = "worksheets/sheet1.xml";
            // Read back from the relation, so the sheet uses the name the relation produced. Save
            // uses this name both as the zip entry path and as the Override part name.
            sheet.FileName = sheet.SheetRelation.FileName;

            // The name is resolved before the new sheet element is appended, so the duplicate
            // check compares only against earlier sheets.
            string sheetName = SheetName(name, sheetIdx);
            // The r:id written here must equal the relationship id that Save builds from the same
            // SheetIdx.
            this.Document.Descendants(SheetNS + XLConstants.SHEETS).First().Add(
                new XElement(SheetNS + XLConstants.SHEET,
                    new XAttribute(XLConstants.NAME, sheetName),
                    new XAttribute("sheetId", sheetIdx),
                    new XAttribute(RelationshipsNS + XLConstants.ID, "rId" + sheetIdx)));

            this._sheets.Add(sheet);
            return sheet;
        }

        /// <summary>
        /// Writes the package into the stream and leaves the stream open. The parts are written
        /// from copies, so the workbook can still be edited and saved again.
        /// </summary>
        public void Save(Stream stream)
        {
            // Disposing the archive at the end of the using block completes the zip, so the stream
            // holds a valid package only after Save returns.
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
            {
                // Sheet overrides are added inside the loop below, which is why this part is
                // written only after the loop.
                XElement types = new XElement(ContentTypesNS + "Types",
                    new XElement(ContentTypesNS + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(ContentTypesNS + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    Override("/xl/" + XLConstants.WORKBOOK_FILE_NAME, "sheet.main+xml"),
                    Override("/xl/" + XLConstants.STYLES_FILE_NAME, "styles+xml"),
                    Override("/xl/" + XLConstants.SHARED_STRINGS_FILE_NAME, "sharedStrings+xml"));

                // Styles and shared strings take the ids after the sheets. With 3 sheets, those
                // are rId4 and rId5, which never clash with the sheets' rId1 to rId3.
                XElement workbookRelations = new XElement(PackageRelationshipsNS + "Relationships",
                    Relationship("rId" + (this._sheets.Count + 1), "styles", XLConstants.STYLES_FILE_NAME),
                    Relationship("rId" + (this._sheets.Count + 2), "sharedStrings", XLConstants.SHARED_STRINGS_FILE_NAME));

                foreach (XLSheet sheet in this._sheets)
                {
                    // The same index AddSheet used for the r:id in the workbook part.
                    int sheetIdx = sheet.SheetRelation.SheetIdx;
                    types.Add(Override("/xl/" + sheet.FileName, "worksheet+xml"));
                    workbookRelations.Add(Relationship("rId" + sheetIdx, "worksheet", sheet.FileName));

                    // Excel reports an empty cols element as damaged content.
                    XDocument sheetDocument = new XDocument(sheet.Document);
                    // The removal happens on the copy, so sheet.Document keeps its cols element
                    // for columns added later.
                    sheetDocument.Descendants(SheetNS + XLConstants.COLUMNS).Where(c => !c.HasElements).Remove();
                    WriteEntry(archive, "xl/" + sheet.FileName, sheetDocument);
                }

                WriteEntry(archive, "[Content_Types].xml", new XDocument(types));
                // This package-level relationship file has its own id scope, so rId1 here does not
                // collide with the workbook's rId1.
                WriteEntry(archive, "_rels/.rels", new XDocument(new XElement(PackageRelationshipsNS + "Relationships",
                    Relationship("rId1", "officeDocument", "xl/" + XLConstants.WORKBOOK_FILE_NAME))));
                WriteEntry(archive, "xl/" + XLConstants.WORKBOOK_FILE_NAME, this.Document);
                WriteEntry(archive, "xl/_rels/" + XLConstants.WORKBOOK_RELATIONS_FILE_NAME, new XDocument(workbookRelations));
                WriteEntry(archive, "xl/" + XLConstants.STYLES_FILE_NAME, this.Styles.Document);
                WriteEntry(archive, "xl/" + XLConstants.SHARED_STRINGS_FILE_NAME, this.SharedStrings.Document);
            }
        }

        /// <summary>
        /// A name such as "Q1/Q2 [EU]" becomes "Q1_Q2 _EU_". A null or blank name becomes SheetN.
        /// The name is trimmed before it is cut to 31 characters.
        /// </summary>
        private string SheetName(string name, int sheetIdx)
        {
            string sheetName = string.IsNullOrWhiteSpace(name) ? "Sheet" + sheetIdx : name.Trim();
            foreach (char c in @"[]:*?/\")
            {
                sheetName = sheetName.Replace(c, '_');
            }
            if (sheetName.Length > 31)
            {
                sheetName = sheetName.Substring(0, 31);
            }

            // This query is deferred, so it re-reads the names in the workbook part on each
            // Contains call in the loop.
            var usedNames = this.Document.Descendants(SheetNS + XLConstants.SHEET).Select(s => (string)s.Attribute(XLConstants.NAME));
            string baseName = sheetName;
            // A generated name such as "Sheet2" can also clash with a user-given name, and this
            // loop renames it the same way.
            for (int i = 2; usedNames.Contains(sheetName, StringComparer.OrdinalIgnoreCase); i++)
            {
                string suffix = " (" + i + ")";
                // The base name is shortened so that name plus suffix stays within 31 characters.
                // A 31-character name plus " (2)" keeps its first 27 characters.
                sheetName = baseName.Substring(0, Math.Min(baseName.Length, 31 - suffix.Length)) + suffix;
            }
            return sheetName;
        }

        /// <summary>
        /// Used for both cellStyleXfs and cellXfs, so every entry in each default table is index 0.
        /// </summary>
        private static XElement DefaultCellFormat()
        {
            return new XElement(SheetNS + XLConstants.CELL_FORMAT,
                new XAttribute(XLConstants.NUMBER_FORMAT_ID, 0), new XAttribute(XLConstants.FONT_ID, 0),
                new XAttribute(XLConstants.FILL_ID, 0), new XAttribute(XLConstants.BORDER_ID, 0));
        }

        private static XElement Override(string partName, string contentType)
        {
            return new XElement(ContentTypesNS + "Override", new XAttribute("PartName", partName), new XAttribute("ContentType", ContentTypePrefix + contentType));
        }

        /// <summary>
        /// Type becomes the relationships namespace plus "/" plus the type, e.g.
        /// ".../relationships/worksheet".
        /// </summary>
        private static XElement Relationship(string id, string type, string target)
        {
            return new XElement(PackageRelationshipsNS + XLConstants.RELATIONSHIP,
                new XAttribute(XLConstants.UPPER_ID, id),
                new XAttribute("Type", RelationshipsNS.NamespaceName + "/" + type),
                new XAttribute(XLConstants.TARGET, target));
        }

        private static void WriteEntry(ZipArchive archive, string name, XDocument document)
        {
            ZipArchiveEntry entry = archive.CreateEntry(name, CompressionLevel.Optimal);
            entry.LastWriteTime = EntryTime;
            using (Stream entryStream = entry.Open())
            {
                // DisableFormatting writes the XML without indentation or added whitespace.
                document.Save(entryStream, SaveOptions.DisableFormatting);
            }
        }
    }
}
