// Writes example.xlsx from a small in-memory result: a DataTable parsed into a QueryResult, shown
// by a report with one table region. Run: dotnet run --project examples/ExportExample -- [folder]
using System.Data;
using LannoRio.Export;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;
using Microsoft.Extensions.Logging.Abstractions;

// Set before any library call, so logging inside the engine and export code goes to a factory that
// discards everything.
Pellalix.Common.Logging.Logging.LoggerFactory = NullLoggerFactory.Instance;

var table = new DataTable();
table.Columns.Add("caption", typeof(string));
table.Columns.Add("Revenue", typeof(double));
table.Columns.Add("Growth", typeof(double));
table.Rows.Add("North", 12500.5, 0.12);
table.Rows.Add("South", 9800.25, -0.4);
table.Rows.Add("East", 15020.0, 0.8);

var result = new QueryResult();
// result is passed by ref, so the parser can fill it or replace it with another instance.
new SqlResultParser().FillQueryResult(table, ref result);

var presenter = new TablePresenter();
// Column definitions pick result sections by index through SectionIdentificationQuery, "0" here
// and "1" below, and each FormatString applies to its match; N2 in an English culture shows
// 12500.5 as 12,500.50.
presenter.TableColumnDefinitions.Add(new TableColumnDefinition
{
    Caption = "Revenue (EUR)",
    FormatString = "N2",
    ExcelWidth = "120",
    MatchSection = new ResultSection { SectionIdentificationMode = SectionIdentificationMode.Indexes, SectionIdentificationQuery = "0" }
});
// P0 shows a ratio as a whole percentage, so 0.12 shows as 12 percent.
presenter.TableColumnDefinitions.Add(new TableColumnDefinition
{
    FormatString = "P0",
    DisplayType = ColumnDisplayType.HistogramSlider,
    MatchSection = new ResultSection { SectionIdentificationMode = SectionIdentificationMode.Indexes, SectionIdentificationQuery = "1" }
});
var report = new Report { Caption = "[[Sales by region]]" };
report.Regions.Add(new ReportRegion { Caption = "Sales", Presenter = presenter });

// The filter list goes in with the definition and the result, and Create runs only after the
// initializer has set all three.
var container = new PellalixExcelContainer(new ReportContainer())
{
    ReportDefinition = report,
    ReportQueryResult = result,
    QueryFilters = new List<PellalixExcelFilter> { new PellalixExcelFilter { FilterCaption = "Year", FilterMembers = new List<string> { "2024" } } }
};
container.Create();

// The optional first argument is the output folder; without it the file is written to the current
// directory.
string path = Path.Combine(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory(), "example.xlsx");
// Save reports failure through its return value, which becomes exit code 1 here; on success the
// path is printed and the exit code is 0.
if (!container.Save(path))
{
    Console.Error.WriteLine("The export failed.");
    return 1;
}
Console.WriteLine(path);
return 0;
