/*
 * Tests that feed hand-built provider output into the SQL, DAX and MDX result parsers and check
 * the QueryResult each one fills. The SQL tests build a DataTable whose special columns
 * (__Caption__, __LevelDepth__ and a __color__ suffix) become row data rather than columns. The
 * DAX tests wrap DataTables in a DataSet and pass a DaxState built from
 * QueryTests.SalesPerCategoryDax. The MDX tests load a cell set from the XMLA string CellSetXml,
 * sometimes edited by string replacement first. Cells turns a result into one string, so a single
 * assert checks the whole grid.
 */
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Pellalix.Tests;

/// <summary>
/// Results into QueryResult: the SQL parser on a DataTable, the DAX parser on a DataSet and the
/// MDX parser on a cell set read from XMLA, as the providers hand them over.
/// </summary>
public class ResultParserTests
{
    /// <summary>
    /// Writes each cell as (X,Y)=Value/FormattedValue in the order result.Cells yields them, with X
    /// the column and Y the row. It formats with the invariant culture, so 1200.5 prints with a dot
    /// on any machine.
    /// </summary>
    private static string Cells(QueryResult result) =>
        string.Join(" ", result.Cells.Select(c => FormattableString.Invariant($"({c.X},{c.Y})={c.Value}/{c.FormattedValue}")));

    [Fact]
    public void SqlResultIntoQueryResult()
    {
        // A caption column and a colour helper of Sales go to the row, the rest are columns.
        var table = new DataTable();
        // Supplies the row captions and never becomes a column.
        table.Columns.Add("__Caption__", typeof(string));
        table.Columns.Add("Sales", typeof(double));
        // A helper of Sales: the test expects it as a row property named color owned by the Sales
        // column, not as a column.
        table.Columns.Add("Sales__color__", typeof(string));
        // Qty ends up at column index 1, because the caption and helper columns are skipped.
        table.Columns.Add("Qty", typeof(int));
        table.Rows.Add("North", 10.0, "red", 3);
        table.Rows.Add("South", 20.0, "blue", 4);
        var result = new QueryResult();

        // The result is passed by ref, so the parser fills the caller's variable.
        new SqlResultParser().FillQueryResult(table, ref result);

        Assert.Equal(new[] { "Sales", "Qty" }, result.Columns.Select(c => c.Members[0].UniqueName));
        Assert.Equal(new[] { 0, 1 }, result.Columns.Select(c => c.Index));
        Assert.Equal(new[] { "North", "South" }, result.Rows.Select(r => r.Members[0].Caption));
        // With no key column, each row's unique name is its position as a string.
        Assert.Equal(new[] { "0", "1" }, result.Rows.Select(r => r.Members[0].UniqueName));
        // Cells come row by row, and within a row by column: North's Sales is (0,0) and its Qty is
        // (1,0).
        Assert.Equal("(0,0)=10/10 (1,0)=3/3 (0,1)=20/20 (1,1)=4/4", Cells(result));
        RowProperty color = result.Rows[1].RowProperties.Single(p => p.Name == "color");
        Assert.Equal("blue", color.Value);
        // Checked case-insensitively, so the test holds however the parser spells the owning
        // column's name.
        Assert.Equal("sales", color.OwnerColumn, ignoreCase: true);
    }

    [Fact]
    public void SqlLevelDepthOfAnotherIntegerTypeOrNull()
    {
        var table = new DataTable();
        table.Columns.Add("__Caption__", typeof(string));
        // A long column, not an int column, to check that any integer type is accepted for the
        // depth.
        table.Columns.Add("__LevelDepth__", typeof(long));
        table.Columns.Add("Sales", typeof(double));
        table.Rows.Add("All", 0L, 30.0);
        table.Rows.Add("North", 1L, 10.0);
        table.Rows.Add("South", DBNull.Value, 20.0);
        var result = new QueryResult();

        new SqlResultParser().FillQueryResult(table, ref result);

        Assert.Null(result.ParsingErrorMessage);
        Assert.Equal(new[] { 0, 1, 0 }, result.Rows.Select(r => r.Members[0].LevelDepth));
    }

    [Fact]
    public void SortedRowsShowTheirOwnCells()
    {
        var table = new DataTable();
        table.Columns.Add("__Caption__", typeof(string));
        table.Columns.Add("Sales", typeof(double));
        table.Rows.Add("North", 10.0);
        table.Rows.Add("South", 20.0);
        var result = new QueryResult();
        new SqlResultParser().FillQueryResult(table, ref result);
        // Called once before sorting, so the call after the sort shows whether the dynamic objects
        // follow the new row order.
        result.ToDynamicObjects();

        result.SortRowsByColumn(QueryResultSortOrder.DESC, result.Columns[0]);

        // r0 holds the row caption and c0 the first column's value; descending on Sales puts South
        // (20) before North (10).
        Assert.Equal(new[] { "South=20", "North=10" }, result.ToDynamicObjects().Select(r => $"{r["r0"]}={r["c0"]}"));
        // Sorting by caption ascending brings North back in front of South.
        result.SortRowsByCaption(QueryResultSortOrder.ASC);
        Assert.Equal(new[] { "North", "South" }, result.Rows.Select(r => r.Caption));
    }

    [Fact]
    public void DaxResultIntoQueryResult()
    {
        // The table as SUMMARIZECOLUMNS returns it for QueryTests.SalesPerCategoryDax: the total row first.
        var state = new DaxState(QueryTests.SalesPerCategoryDax());
        var table = new DataTable();
        table.Columns.Add("Product[Category]", typeof(string));
        // Marks the grand total row; in that row the category is DBNull.
        table.Columns.Add("[IsGrandTotalRowTotal]", typeof(bool));
        table.Columns.Add("[Sales]", typeof(double));
        table.Rows.Add(DBNull.Value, true, 300.0);
        table.Rows.Add("Bikes", false, 200.0);
        table.Rows.Add("Clothing", false, 100.0);
        var dataSet = new DataSet();
        dataSet.Tables.Add(table);

        QueryResult result = new DaxResultParser(state).GetQueryResult(dataSet);

        // Only [Sales] becomes a column; the category and total-flag columns do not.
        QueryColumn sales = Assert.Single(result.Columns);
        Assert.Equal("Sales", sales.Caption);
        Assert.Equal("[Measures].[Sales]", sales.Members[0].UniqueName);
        // The total row maps to [ALL_MEMBER]. Each category gets a unique name built from its
        // table, column and value.
        Assert.Equal(new[] { "[ALL_MEMBER]", "[Product].[Category].[Bikes]", "[Product].[Category].[Clothing]" }, result.Rows.Select(r => r.Members[0].UniqueName));
        Assert.Equal(new[] { "[[All]]", "Bikes", "Clothing" }, result.Rows.Select(r => r.Members[0].Caption));
        // The total sits at depth 0, and each category is one level below it, with [ALL_MEMBER] as
        // parent.
        Assert.Equal(new[] { 0, 1, 1 }, result.Rows.Select(r => r.Members[0].LevelDepth));
        Assert.Equal(new[] { "", "[ALL_MEMBER]", "[ALL_MEMBER]" }, result.Rows.Select(r => r.Members[0].ParentUniqueName));
        Assert.Equal("(0,0)=300/300 (0,1)=200/200 (0,2)=100/100", Cells(result));
    }

    [Fact]
    public void DaxCrossJoinRowsKeepTheirCells()
    {
        // Years on columns: the first table holds the years, the second the values year by year,
        // so each category comes back once per year, after the other categories.
        DaxQueryDefinition definition = QueryTests.SalesPerCategoryDax();
        // Adding Year to the first column axis makes the parser expect a years table ahead of the
        // value table.
        definition.ColumnAxes[0].Elements.Add(new DaxDefinitionColumn { TableName = "Date", ColumnName = "Year", DaxName = "'Date'[Year]", Caption = "Year", Included = true });
        var years = new DataTable();
        years.Columns.Add("Date[Year]", typeof(string));
        years.Rows.Add("2023");
        years.Rows.Add("2024");
        var table = new DataTable();
        table.Columns.Add("Product[Category]", typeof(string));
        table.Columns.Add("[IsGrandTotalRowTotal]", typeof(bool));
        table.Columns.Add("[Sales]", typeof(double));
        // [ColumnIndex] picks the year for each value row: 0 for 2023 and 1 for 2024.
        table.Columns.Add("[ColumnIndex]", typeof(long));
        table.Rows.Add("Bikes", false, 1.0, 0L);
        table.Rows.Add("Clothing", false, 2.0, 0L);
        table.Rows.Add("Bikes", false, 3.0, 1L);
        table.Rows.Add("Clothing", false, 4.0, 1L);
        var dataSet = new DataSet();
        dataSet.Tables.Add(years);
        dataSet.Tables.Add(table);

        QueryResult result = new DaxResultParser(new DaxState(definition)).GetQueryResult(dataSet);

        // Four value rows collapse to one row per category, in first-seen order.
        Assert.Equal(new[] { "Bikes", "Clothing" }, result.Rows.Select(r => r.Caption));
        // Bikes 1.0 at index 0 goes to (0,0), Clothing 2.0 to (0,1), and Bikes 3.0 at index 1 to
        // (1,0), so each value stays in its own category's row.
        Assert.Equal("(0,0)=1/1 (0,1)=2/2 (1,0)=3/3 (1,1)=4/4", Cells(result));
    }

    /// <summary>
    /// An XMLA (MDDataSet) cell set: Amount, a colour helper of Amount and Qty on columns, two
    /// categories on rows, so the result holds 2 x 2 cells. Cell ordinals run along the columns.
    /// </summary>
    private const string CellSetXml = @"<root xmlns=""urn:schemas-microsoft-com:xml-analysis:mddataset""
      xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <OlapInfo>
    <CubeInfo><Cube><CubeName>Sales</CubeName></Cube></CubeInfo>
    <AxesInfo>
      <AxisInfo name=""Axis0"">
        <HierarchyInfo name=""[Measures]"">
          <UName name=""[Measures].[MEMBER_UNIQUE_NAME]"" type=""xsd:string""/>
          <Caption name=""[Measures].[MEMBER_CAPTION]"" type=""xsd:string""/>
          <LName name=""[Measures].[LEVEL_UNIQUE_NAME]"" type=""xsd:string""/>
          <LNum name=""[Measures].[LEVEL_NUMBER]"" type=""xsd:int""/>
          <DisplayInfo name=""[Measures].[DISPLAY_INFO]"" type=""xsd:unsignedInt""/>
        </HierarchyInfo>
      </AxisInfo>
      <AxisInfo name=""Axis1"">
        <HierarchyInfo name=""[Product].[Category]"">
          <UName name=""[Product].[Category].[MEMBER_UNIQUE_NAME]"" type=""xsd:string""/>
          <Caption name=""[Product].[Category].[MEMBER_CAPTION]"" type=""xsd:string""/>
          <LName name=""[Product].[Category].[LEVEL_UNIQUE_NAME]"" type=""xsd:string""/>
          <LNum name=""[Product].[Category].[LEVEL_NUMBER]"" type=""xsd:int""/>
          <DisplayInfo name=""[Product].[Category].[DISPLAY_INFO]"" type=""xsd:unsignedInt""/>
        </HierarchyInfo>
      </AxisInfo>
    </AxesInfo>
    <CellInfo>
      <Value name=""VALUE""/>
      <FmtValue name=""FORMATTED_VALUE""/>
    </CellInfo>
  </OlapInfo>
  <Axes>
    <Axis name=""Axis0"">
      <Tuples>
        <Tuple><Member Hierarchy=""[Measures]""><UName>[Measures].[Amount]</UName><Caption>Amount</Caption><LName>[Measures].[MeasuresLevel]</LName><LNum>0</LNum><DisplayInfo>0</DisplayInfo></Member></Tuple>
        <Tuple><Member Hierarchy=""[Measures]""><UName>[Measures].[Amount__Color__]</UName><Caption>Amount__Color__</Caption><LName>[Measures].[MeasuresLevel]</LName><LNum>0</LNum><DisplayInfo>0</DisplayInfo></Member></Tuple>
        <Tuple><Member Hierarchy=""[Measures]""><UName>[Measures].[Qty]</UName><Caption>Qty</Caption><LName>[Measures].[MeasuresLevel]</LName><LNum>0</LNum><DisplayInfo>0</DisplayInfo></Member></Tuple>
      </Tuples>
    </Axis>
    <Axis name=""Axis1"">
      <Tuples>
        <Tuple><Member Hierarchy=""[Product].[Category]""><UName>[Product].[Category].&amp;[1]</UName><Caption>Bikes</Caption><LName>[Product].[Category].[Category]</LName><LNum>1</LNum><DisplayInfo>0</DisplayInfo></Member></Tuple>
        <Tuple><Member Hierarchy=""[Product].[Category]""><UName>[Product].[Category].&amp;[2]</UName><Caption>Clothing</Caption><LName>[Product].[Category].[Category]</LName><LNum>1</LNum><DisplayInfo>0</DisplayInfo></Member></Tuple>
      </Tuples>
    </Axis>
  </Axes>
  <CellData>
    <Cell CellOrdinal=""0""><Value xsi:type=""xsd:double"">1200.5</Value><FmtValue>1,200.50</FmtValue></Cell>
    <Cell CellOrdinal=""1""><Value xsi:type=""xsd:string"">[[14]]</Value><FmtValue>[[14]]</FmtValue></Cell>
    <Cell CellOrdinal=""2""><Value xsi:type=""xsd:int"">7</Value><FmtValue>7</FmtValue></Cell>
    <Cell CellOrdinal=""3""><Value xsi:type=""xsd:double"">800</Value><FmtValue>800.00</FmtValue></Cell>
    <Cell CellOrdinal=""4""><Value xsi:type=""xsd:string"">[[15]]</Value><FmtValue>[[15]]</FmtValue></Cell>
    <Cell CellOrdinal=""5""><Value xsi:type=""xsd:int"">3</Value><FmtValue>3</FmtValue></Cell>
  </CellData>
</root>";

    [Fact]
    public void MdxCellSetIntoQueryResult()
    {
        // CellSet.LoadXml builds the cell set from the XMLA text, with no server connection.
        CellSet cellSet = CellSet.LoadXml(XmlReader.Create(new StringReader(CellSetXml)));
        var result = new QueryResult();

        new MdxResultParser().FillQueryResult(cellSet, ref result);

        Assert.Null(result.ParsingErrorMessage);
        // The Amount__Color__ helper is dropped from the columns, so Qty takes index 1.
        Assert.Equal(new[] { "[Measures].[Amount]", "[Measures].[Qty]" }, result.Columns.Select(c => c.Members[0].UniqueName));
        Assert.Equal(new[] { 0, 1 }, result.Columns.Select(c => c.Index));
        Assert.Equal(new[] { "Bikes", "Clothing" }, result.Rows.Select(r => r.Members[0].Caption));
        QueryMember bikes = result.Rows[0].Members[0];
        Assert.Equal("[Product].[Category].&[1]", bikes.UniqueName);
        // Hierarchy matches the member's Hierarchy attribute. Dimension is its first bracketed
        // part, and LevelCaption is the last part of LName.
        Assert.Equal("[Product].[Category]", bikes.Hierarchy);
        Assert.Equal("[Product]", bikes.Dimension);
        Assert.Equal("Category", bikes.LevelCaption);
        Assert.Equal(1, bikes.LevelDepth);
        // The columns tuple has three members, so ordinals 0 to 2 fill row 0 and 3 to 5 fill row
        // 1. Ordinal 2 (Qty, 7) lands at (1,0), and ordinals 1 and 4 of the helper give no cells.
        Assert.Equal("(0,0)=1200.5/1,200.50 (1,0)=7/7 (0,1)=800/800.00 (1,1)=3/3", Cells(result));
        // The helper column becomes a property of each row, owned by the Amount column.
        RowProperty color = Assert.Single(result.Rows[1].RowProperties);
        // Clothing's helper value comes from ordinal 4. The name is lowercased from the __Color__
        // suffix.
        Assert.Equal(("color", "[[15]]"), (color.Name, color.Value));
        Assert.Equal("[Measures].[Amount]", color.OwnerColumn, ignoreCase: true);
    }

    [Fact]
    public void RowsSortByTheValuesOfCellsFormattedAsCurrency()
    {
        // Adds a currency sign to Amount's formatted values only; the raw values stay 1200.5 and
        // 800.
        string xml = CellSetXml.Replace("<FmtValue>1,200.50", "<FmtValue>$1,200.50").Replace("<FmtValue>800.00", "<FmtValue>$800.00");
        var result = new QueryResult();
        new MdxResultParser().FillQueryResult(CellSet.LoadXml(XmlReader.Create(new StringReader(xml))), ref result);

        result.SortRowsByColumn(QueryResultSortOrder.ASC, result.Columns[0]);

        // Ascending order follows the amounts, 800 before 1200.5. A plain text compare of
        // "$1,200.50" and "$800.00" would put Bikes first.
        Assert.Equal(new[] { "Clothing", "Bikes" }, result.Rows.Select(r => r.Caption));
    }

    [Fact]
    public void MdxCellSetWithOnlyAColumnAxis()
    {
        // Removes the Axis1 definition and its tuples, leaving a column axis only. Singleline lets
        // .*? span line breaks, and the lazy match stops at the first closing tag. The six cells
        // in CellData stay in the text.
        string xml = Regex.Replace(CellSetXml, @"<AxisInfo name=""Axis1"">.*?</AxisInfo>|<Axis name=""Axis1"">.*?</Axis>", "", RegexOptions.Singleline);
        CellSet cellSet = CellSet.LoadXml(XmlReader.Create(new StringReader(xml)));
        var result = new QueryResult();

        new MdxResultParser().FillQueryResult(cellSet, ref result);

        Assert.Null(result.ParsingErrorMessage);
        Assert.Equal(new[] { "[Measures].[Amount]", "[Measures].[Qty]" }, result.Columns.Select(c => c.Members[0].UniqueName));
        // With no row axis, the columns are still read and no rows are produced.
        Assert.Empty(result.Rows);
    }
}
