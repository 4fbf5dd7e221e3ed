/*
 * Checks the Excel export from end to end. Each test builds a PellalixExcelContainer from a report
 * definition, a query result parsed from a DataTable and one filter, then calls Create and Save.
 * It opens the .xlsx bytes as a zip and reads single parts back as XML. Container, Table and
 * Definition build the inputs; Part, Sheet, Cells and NumberFormatOf read the package back. Each
 * test calls Create again before saving after it changes a container setting, and settings such as
 * LanguageCode can still change between Create and Save.
 */
using System.Data;
using System.IO.Compression;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using LannoRio.Export;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;
using Xunit;

namespace Pellalix.Tests;

/// <summary>
/// The Excel export: report + query result → PellalixExcelContainer → .xlsx. ExcelEngine is static,
/// so every export test stays in this one class.
/// </summary>
public class ExportTests
{
    /// <summary>
    /// SpreadsheetML main namespace. The worksheet, styles and workbook elements all live in it, so
    /// every Descendants query needs it or it matches nothing.
    /// </summary>
    private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

    [Fact]
    public void ReportExportsAsValidWorkbookWithHeaderValuesAndNumberFormat()
    {
        var presenter = new TablePresenter();
        // Column "0" is Revenue, matched by index. The caption is a translation key resolved
        // through FlatTranslations in the chosen language, and N3 is expected to come out as the
        // format code "#,##0.000".
        presenter.TableColumnDefinitions.Add(Definition("0", d => { d.Caption = "[[Revenue]]"; d.FormatString = "N3"; }));
        var container = Container(presenter);
        container.FlatTranslations = new List<FlatTranslation> { new FlatTranslation { Id = "[[Revenue]]", Lang = "nl", Text = "Omzet" } };
        container.Create();
        container.LanguageCode = "nl";   // language reaches the engine at save time

        byte[] xlsx = container.Save(new MemoryStream());

        using (var zip = new ZipArchive(new MemoryStream(xlsx)))
        {
            // Sorting the entry names ordinally compares the exact set of seven parts, whatever
            // order the archive stores them in.
            Assert.Equal(new[] { "[Content_Types].xml", "_rels/.rels", "xl/_rels/workbook.xml.rels", "xl/sharedStrings.xml", "xl/styles.xml", "xl/workbook.xml", "xl/worksheets/sheet1.xml" },
                zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
        }
        var cells = Cells(Part(xlsx, "xl/worksheets/sheet1.xml"));
        // With filter lines on, row 1 holds the filter caption with its members joined by ", ",
        // the header starts at row 3 and the data at row 4. Column A holds the row caption, and B,
        // C and D hold Revenue, Margin and Note.
        Assert.Equal("Year", cells["A1"]);
        Assert.Equal("2024, 2025", cells["B1"]);
        Assert.Equal("Omzet", cells["B3"]);
        Assert.Equal("Note", cells["D3"]);
        Assert.Equal("North", cells["A4"]);
        // The cell holds the raw value; N3 reaches it only through the cell's style, checked at
        // the next step.
        Assert.Equal("1234.5", cells["B4"]);
        Assert.Equal("late", cells["D5"]);

        XDocument styles = Part(xlsx, "xl/styles.xml");
        Assert.Equal("#,##0.000", NumberFormatOf(styles, Part(xlsx, "xl/worksheets/sheet1.xml"), "B4"));
        // At least one font in the style sheet is bold, which some header cells use.
        Assert.Contains(styles.Descendants(Main + "font"), f => f.Element(Main + "b") != null);

        using var document = SpreadsheetDocument.Open(new MemoryStream(xlsx), false);
        // The Open XML SDK validator reports schema errors; an empty list of descriptions means
        // the workbook passed.
        Assert.Empty(new OpenXmlValidator().Validate(document).Select(e => e.Description));
    }

    [Fact]
    public void FileStreamAndBytesGiveTheSameWorkbook()
    {
        var container = Container(new TablePresenter());
        container.Create();
        // The "N" Guid format gives 32 hex digits without hyphens, so each run writes its own
        // file.
        string path = Path.Combine(TestSetup.DataDirectory, "export-" + Guid.NewGuid().ToString("N") + ".xlsx");
        Directory.CreateDirectory(TestSetup.DataDirectory);

        // Overloads differ by argument type: a path or a Stream-typed argument returns bool, while
        // a MemoryStream argument picks the overload that returns the workbook as byte[].
        Assert.True(container.Save(path));
        Stream stream = new MemoryStream();
        Assert.True(container.Save(stream));
        byte[] bytes = container.Save(new MemoryStream());

        Assert.True(stream.CanWrite);   // the caller's stream stays open
        // The three saves must be byte-identical, so the output does not depend on the target or
        // on an earlier save.
        Assert.Equal(bytes, ((MemoryStream)stream).ToArray());
        Assert.Equal(bytes, File.ReadAllBytes(path));
        // The file is only deleted when every assertion before it passes.
        File.Delete(path);
    }

    [Fact]
    public void FilterLinesFollowSkipHeadersTestSaveAndTheReportFlag()
    {
        var container = Container(new TablePresenter());

        // Create(true) leaves out the filter lines, so the header moves up to row 1.
        container.Create(true);
        Assert.Equal("Revenue", Cells(Sheet(container))["B1"]);

        container.Create(false);
        var stream = new MemoryStream();
        // TestSave writes a fixed "TEST" filter line with members Test1 and Test2 in place of the
        // container's QueryFilters.
        Assert.True(container.TestSave(stream));
        var cells = Cells(Part(stream.ToArray(), "xl/worksheets/sheet1.xml"));
        Assert.Equal("TEST", cells["A1"]);
        Assert.Equal("Test1, Test2", cells["B1"]);

        // With the report flag off, even the default Create() writes no filter lines, so the
        // header is back in row 1.
        container.ReportDefinition.ExportFilterInformationToExcel = false;
        container.Create();
        Assert.Equal("Revenue", Cells(Sheet(container))["B1"]);
    }

    [Fact]
    public void ColumnDefinitionsExcludeColumnsSwitchFormatsOffAndAddIconSets()
    {
        var presenter = new TablePresenter();
        // IgnoreExcelFormatting drops the N3 format from Revenue, so B2 ends up without a number
        // format.
        presenter.TableColumnDefinitions.Add(Definition("0", d => { d.FormatString = "N3"; d.IgnoreExcelFormatting = true; d.ExcelWidth = "100"; }));
        // Margin becomes an icon set with yellow thresholds 0.25 and 0.5, and P1 maps to "0.0%".
        presenter.TableColumnDefinitions.Add(Definition("1", d => { d.DisplayType = ColumnDisplayType.IconSet; d.YellowLowValue = 0.25; d.YellowHighValue = 0.5; d.FormatString = "P1"; }));
        // Note is left out, so the header row has only the empty row-caption cell, Revenue and
        // Margin.
        presenter.TableColumnDefinitions.Add(Definition("2", d => d.ExcludeFromExcelExport = true));
        var container = Container(presenter);
        container.Create(true);

        byte[] xlsx = container.Save(new MemoryStream());
        XDocument sheet = Part(xlsx, "xl/worksheets/sheet1.xml");
        XDocument styles = Part(xlsx, "xl/styles.xml");
        Assert.Equal(new[] { "", "Revenue", "Margin" }, sheet.Descendants(Main + "row").First().Elements(Main + "c").Select(c => c.Value));
        Assert.Null(NumberFormatOf(styles, sheet, "B2"));
        Assert.Equal("0.0%", NumberFormatOf(styles, sheet, "C2"));
        // One col element is written for each exported column, with min values 1 to 3.
        Assert.Equal(new[] { "1", "2", "3" }, sheet.Descendants(Main + "col").Select(c => (string)c.Attribute("min")));
        Assert.Equal("14", (string)sheet.Descendants(Main + "col").ElementAt(1).Attribute("width"));
        XNamespace x14 = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
        XNamespace xm = "http://schemas.microsoft.com/office/excel/2006/main";
        // The icon set is written as an x14 conditional format. Its thresholds are xm:f formulas
        // (-1, then the yellow low and high values), and it covers C2:C3, the two Margin data rows
        // under the header.
        Assert.Equal("3Signs", (string)sheet.Descendants(x14 + "iconSet").Single().Attribute("iconSet"));
        Assert.Equal(new[] { "-1", "0.25", "0.5" }, sheet.Descendants(xm + "f").Select(f => f.Value));
        Assert.Equal("C2:C3", sheet.Descendants(xm + "sqref").Single().Value);

        // The container-wide switch also removes formats that columns ask for, so Margin's "0.0%"
        // disappears once the workbook is recreated.
        container.ExcelIgnoreFormatString = true;
        container.Create(true);
        xlsx = container.Save(new MemoryStream());
        Assert.Null(NumberFormatOf(Part(xlsx, "xl/styles.xml"), Part(xlsx, "xl/worksheets/sheet1.xml"), "C2"));
    }

    [Fact]
    public void SheetsFollowTheTableRegionsAndRowLevels()
    {
        var container = Container(new TablePresenter());
        // Sheet names replace characters such as '?' and ':' with '_'. Both "Sales:Q1" and
        // "Sales?Q1" become Sales_Q1, so the second one gets " (2)".
        container.ReportDefinition.Regions.Add(new ReportRegion { Caption = "Sales?Q1", Presenter = new TablePresenter() });
        // A 40-character caption is cut to 31 characters, the sheet-name length limit of Excel.
        container.ReportDefinition.Regions.Add(new ReportRegion { Caption = new string('x', 40), Presenter = new TablePresenter() });
        container.ReportDefinition.Regions.Add(new ReportRegion { ID = "hidden", Caption = "Hidden", Presenter = new TablePresenter() });
        container.ReportDefinition.Regions.Add(new ReportRegion { Caption = "Text", Presenter = new TextPresenter() });
        // The region whose ID is listed in HiddenRegions and the TextPresenter region produce no
        // sheet, so the workbook has three sheets.
        container.HiddenRegions = new[] { "hidden" };
        container.Create(true);

        byte[] xlsx = container.Save(new MemoryStream());
        Assert.Equal(new[] { "Sales_Q1", "Sales_Q1 (2)", new string('x', 31) },
            Part(xlsx, "xl/workbook.xml").Descendants(Main + "sheet").Select(s => (string)s.Attribute("name")));
        Assert.Equal("Revenue", Cells(Part(xlsx, "xl/worksheets/sheet3.xml"))["B1"]);

        var table = Table();
        // The __leveldepth__ column drives row outlining: depth 0 writes no outlineLevel and depth
        // 1 writes outlineLevel 1. With the header row first, the rows read null, null, "1".
        table.Columns.Add("__leveldepth__", typeof(int));
        table.Rows[0]["__leveldepth__"] = 0;
        table.Rows[1]["__leveldepth__"] = 1;
        var result = new QueryResult();
        // FillQueryResult takes the result by ref and fills it from the DataTable.
        new SqlResultParser().FillQueryResult(table, ref result);
        container.ReportQueryResult = result;
        container.Create(true);
        XDocument sheet = Sheet(container);
        Assert.Equal(new string[] { null, null, "1" }, sheet.Descendants(Main + "row").Select(r => (string)r.Attribute("outlineLevel")));
        // summaryBelow="0" puts each outline group's summary row above its details.
        Assert.Equal("0", (string)sheet.Descendants(Main + "outlinePr").Single().Attribute("summaryBelow"));
    }

    [Fact]
    public void SaveWithoutAResultFails()
    {
        var container = Container(new TablePresenter());
        container.ReportQueryResult = null;
        container.Create();

        // The cast selects the bool overload. Without a query result, that overload returns false
        // and the byte[] overload returns null.
        Assert.False(container.Save((Stream)new MemoryStream()));
        Assert.Null(container.Save(new MemoryStream()));
    }

    /// <summary>
    /// Two rows (North, South) of Revenue, Margin and Note, through the SQL result parser; the
    /// "caption" column becomes the row caption.
    /// </summary>
    private static DataTable Table()
    {
        var table = new DataTable();
        table.Columns.Add("caption", typeof(string));
        table.Columns.Add("Revenue", typeof(double));
        table.Columns.Add("Margin", typeof(double));
        table.Columns.Add("Note", typeof(string));
        // North's Note is an empty string, so its cell is written but no test reads it. The other
        // values are doubles and keep their raw form in the cells.
        table.Rows.Add("North", 1234.5, 0.3, "");
        table.Rows.Add("South", 99.0, -0.1, "late");
        return table;
    }

    /// <summary>
    /// Builds a fresh query result and report on every call, so tests can change their own copies.
    /// The region caption "Sales:Q1" becomes the sheet name Sales_Q1, and the single filter gives
    /// the "Year" line with "2024, 2025".
    /// </summary>
    private static PellalixExcelContainer Container(TablePresenter presenter)
    {
        var result = new QueryResult();
        new SqlResultParser().FillQueryResult(Table(), ref result);
        var report = new Report { Caption = "Sales" };
        report.Regions.Add(new ReportRegion { Caption = "Sales:Q1", Presenter = presenter });
        return new PellalixExcelContainer(new ReportContainer())
        {
            ReportDefinition = report,
            ReportQueryResult = result,
            QueryFilters = new List<PellalixExcelFilter> { new PellalixExcelFilter { FilterCaption = "[[Year]]", FilterMembers = new List<string> { "2024", "2025" } } },
        };
    }

    /// <summary>
    /// The column is matched by Indexes mode, with the zero-based index given as a string. The
    /// callback sets the remaining properties before the definition is returned.
    /// </summary>
    private static TableColumnDefinition Definition(string columnIndex, Action<TableColumnDefinition> set)
    {
        var definition = new TableColumnDefinition
        {
            MatchSection = new ResultSection { SectionIdentificationMode = SectionIdentificationMode.Indexes, SectionIdentificationQuery = columnIndex }
        };
        set(definition);
        return definition;
    }

    private static XDocument Sheet(PellalixExcelContainer container)
    {
        // Saves to bytes and reads the first worksheet, which is enough for tests with one table
        // region.
        return Part(container.Save(new MemoryStream()), "xl/worksheets/sheet1.xml");
    }

    private static XDocument Part(byte[] xlsx, string name)
    {
        // ZipArchive.GetEntry returns null for a name that is not in the package, so a missing
        // part fails at Open.
        using var zip = new ZipArchive(new MemoryStream(xlsx));
        using var part = zip.GetEntry(name).Open();
        return XDocument.Load(part);
    }

    private static Dictionary<string, string> Cells(XDocument sheet)
    {
        // XElement.Value joins all descendant text, so inline string text and numeric values both
        // read as their literal text, keyed by cell reference such as "B4".
        return sheet.Descendants(Main + "c").ToDictionary(c => (string)c.Attribute("r"), c => c.Value);
    }

    /// <summary>
    /// The format code of the cell's number format, or null when its style has none.
    /// </summary>
    private static string NumberFormatOf(XDocument styles, XDocument sheet, string cellReference)
    {
        // The cell's s attribute is an index into cellXfs. For example, if B4 has s="2", the third
        // xf gives a numFmtId, and the numFmt with that id gives "#,##0.000".
        var cell = sheet.Descendants(Main + "c").Single(c => (string)c.Attribute("r") == cellReference);
        if (cell.Attribute("s") == null)
        {
            return null;
        }
        var xf = styles.Descendants(Main + "cellXfs").Single().Elements(Main + "xf").ElementAt((int)cell.Attribute("s"));
        // Built-in format ids have no numFmt element, so they also return null, like a cell
        // without a style.
        return (string)styles.Descendants(Main + "numFmt").SingleOrDefault(n => (string)n.Attribute("numFmtId") == (string)xf.Attribute("numFmtId"))?.Attribute("formatCode");
    }
}
