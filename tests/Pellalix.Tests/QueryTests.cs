/*
 * Checks the text the query engine generates. QueryState builds MDX, SQL and KQL from the three
 * kinds of query definition, with filters, parameters, sorting and drilling applied, and DaxState
 * builds DAX. Actual text is compared after its line endings are turned into "\n". The builders
 * SalesByCategory, SalesPerRegion and SalesPerCategoryDax return a new definition on each call, so
 * a test can change its copy without affecting others. The last tests cover the members a date
 * picker derives from a chosen day, the special-member lookups, and a JSON round trip of a tabular
 * model whose children are of mixed types.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Engine.Query.Definition;
using Xunit;
using Tuple = LannoRio.Pellalix.Engine.Query.State.Tuple;

namespace Pellalix.Tests;

/// <summary>
/// The engine's query jobs: MDX, SQL, KQL and DAX text from a query definition, the date picker
/// members and the special members. Expected texts are compared with "\n" line ends.
/// </summary>
public class QueryTests
{
    /// <summary>
    /// Expression is set to the unique name as well, so whichever of the two the generator reads,
    /// the same member text appears.
    /// </summary>
    private static QueryDefinitionBaseElement Element(ElementSourceType sourceType, string dimension, string hierarchy, string uniqueName) =>
        new QueryDefinitionBaseElement { SourceType = sourceType, Dimension = dimension, Hierarchy = hierarchy, UniqueName = uniqueName, Expression = uniqueName };

    /// <summary>Cube Sales: Amount and Qty on X, two categories on Y, the year 2024 as filter.</summary>
    private static QueryDefinition SalesByCategory()
    {
        // Measures on X become ON COLUMNS, the Y members become a Hierarchize set ON ROWS, and the
        // filter-axis member goes into WHERE.
        var definition = new QueryDefinition { CubeName = "Sales" };
        definition.XAxis.Elements.Add(Element(ElementSourceType.Measure, "[Measures]", "[Measures]", "[Measures].[Amount]"));
        definition.XAxis.Elements.Add(Element(ElementSourceType.Measure, "[Measures]", "[Measures]", "[Measures].[Qty]"));
        definition.YAxis.Elements.Add(Element(ElementSourceType.Member, "[Product]", "[Product].[Category]", "[Product].[Category].&[1]"));
        definition.YAxis.Elements.Add(Element(ElementSourceType.Member, "[Product]", "[Product].[Category]", "[Product].[Category].&[2]"));
        definition.FilterAxis.Elements.Add(Element(ElementSourceType.Member, "[Date]", "[Date].[Year]", "[Date].[Year].&[2024]"));
        return definition;
    }

    /// <summary>
    /// Joins with "\n" and adds no final line end; a trailing "" argument is how an expected text
    /// ends with a newline.
    /// </summary>
    private static string Lines(params string[] lines) => string.Join("\n", lines);

    [Fact]
    public void MdxFromQueryDefinition()
    {
        var state = new QueryState(SalesByCategory());

        Assert.Equal(Lines(
            "SELECT",
            "  {[Measures].[Amount],[Measures].[Qty]}",
            "ON COLUMNS, ",
            "Hierarchize (",
            " {[Product].[Category].&[1],[Product].[Category].&[2]}  )",
            "ON ROWS",
            "FROM [Sales]",
            "WHERE (",
            "  [Date].[Year].&[2024]",
            ")"), state.Mdx.ReplaceLineEndings("\n"));

        // Free-text filters on one hierarchy join into one set.
        var freeText = new QueryState(SalesByCategory());
        // Two free-text items on the same hierarchy [Customer].[City], two cities each. After the
        // year, each becomes its own braced set and the sets are joined with " + " into one WHERE
        // element.
        foreach (string[] cities in new[] { new[] { "Oslo", "Bergen" }, new[] { "Molde", "Alta" } })
        {
            // The first city serves as FilterID, so the two items have different IDs.
            var item = new AppliedFilterItem { FilterID = cities[0], IsFreeTextFilterMember = true };
            foreach (string city in cities)
                item.Tuple.Elements.Add(new QueryStateBaseElement { Dimension = "[Customer]", Hierarchy = "[Customer].[City]", Expression = $"[Customer].[City].&[{city}]" });
            freeText.AddFilterItem(item);
        }
        Assert.EndsWith(Lines(
            "  [Date].[Year].&[2024], {[Customer].[City].&[Oslo],[Customer].[City].&[Bergen]} + {[Customer].[City].&[Molde],[Customer].[City].&[Alta]}",
            ")"), freeText.Mdx.ReplaceLineEndings("\n"));
    }

    [Fact]
    public void SortAndDrillOnYChangeTheRows()
    {
        var state = new QueryState(SalesByCategory());
        // Sort returns the MDX with the rows set wrapped in ORDER(…, measure, DESC), keeping
        // Hierarchize inside.
        string sorted = state.Sort("[Measures].[Amount]", OrderType.DESC).ReplaceLineEndings("\n");
        Assert.Contains(Lines(
            "ORDER (",
            "Hierarchize (",
            " {[Product].[Category].&[1],[Product].[Category].&[2]}  ), [Measures].[Amount], DESC) ",
            "ON ROWS"), sorted);

        // Without hierarchical sorting the sort breaks the hierarchy.
        var definition = SalesByCategory();
        // Without hierarchical sorting the order type becomes BDESC, the MDX form that sorts
        // across the hierarchy.
        definition.QueryProperties.HierarchicalSorting = false;
        Assert.Contains("[Measures].[Amount], BDESC) ", new QueryState(definition).Sort("[Measures].[Amount]", OrderType.DESC));

        // A drilled row adds its children to the rows of the state.
        var drilled = new QueryState(SalesByCategory());
        var row = new QueryRow();
        row.Members.Add(new QueryMember { UniqueName = "[Product].[Category].&[1]", Dimension = "[Product]", Hierarchy = "[Product].[Category]" });
        // Drilling category 1 adds " + {…CHILDREN}" of that member to the existing rows set.
        drilled.DrillY(row);
        Assert.Contains(Lines(
            " {[Product].[Category].&[1],[Product].[Category].&[2]}",
            " + {[Product].[Category].&[1].CHILDREN}",
            "",
            "  )",
            "ON ROWS"), drilled.Mdx.ReplaceLineEndings("\n"));

        // The drilled query translates the global variables too.
        var withVariable = SalesByCategory();
        // The filter member is the placeholder <<CURRENT_YEAR>>. The string DrillY returns must
        // show the variable's value in WHERE, not the placeholder.
        withVariable.FilterAxis.Elements[0] = Element(ElementSourceType.Member, "[Date]", "[Date].[Year]", "<<CURRENT_YEAR>>");
        var variableState = new QueryState(withVariable) { GlobalVariables = new() { new GlobalVariable { VariableID = "<<CURRENT_YEAR>>", VariableValue = "[Date].[Year].&[2024]" } } };
        Assert.EndsWith(Lines("WHERE (", "  [Date].[Year].&[2024]", ")"), variableState.DrillY(row).ReplaceLineEndings("\n"));
    }

    [Fact]
    public void MdxFilterOnAHierarchyOfAnAxisBecomesASubCube()
    {
        var definition = SalesByCategory();
        // This filter member's hierarchy is already on Y. It moves into a subselect in FROM, while
        // WHERE keeps only the year.
        definition.FilterAxis.Elements.Add(Element(ElementSourceType.Member, "[Product]", "[Product].[Category]", "[Product].[Category].&[1]"));

        string mdx = new QueryState(definition).Mdx.ReplaceLineEndings("\n");

        Assert.EndsWith(Lines(
            "ON ROWS",
            "FROM (",
            "  SELECT [Product].[Category].&[1] ON 0 FROM  [Sales] )",
            "WHERE (",
            "  [Date].[Year].&[2024]",
            ")"), mdx);
    }

    [Fact]
    public void MdxParameterTakesLinkedFilterMembersOrItsDefault()
    {
        var definition = SalesByCategory();
        definition.YAxis.Elements.Clear();
        // The rows axis holds only a parameter placeholder. The Parameter's caption is the name
        // without the angle brackets, and its default is a member set expression.
        definition.YAxis.Elements.Add(new QueryDefinitionBaseElement { SourceType = ElementSourceType.Parameter, Dimension = "[Product]", Hierarchy = "[Product].[Category]", Expression = "<<PRODUCTS>>" });
        definition.Parameters.Add(new Parameter { Caption = "PRODUCTS", DefaultValue = "[Product].[Category].Members" });

        Assert.Contains(Lines("Hierarchize (", " [Product].[Category].Members  )", "ON ROWS"), new QueryState(definition).Mdx.ReplaceLineEndings("\n"));

        // Members of a filter linked to the parameter replace it, and stay out of the WHERE clause.
        var state = new QueryState(definition);
        // Linking <<PRODUCTS>> to productFilter makes that filter's two members, in braces,
        // replace the default on rows.
        state.AddFilterParameterAssociation("<<PRODUCTS>>", "productFilter");
        state.AddFilterItem(new AppliedFilterItem("productFilter", "[Product]", "[Product].[Category]", "[Product].[Category].&[1]"));
        state.AddFilterItem(new AppliedFilterItem("productFilter", "[Product]", "[Product].[Category]", "[Product].[Category].&[2]"));
        Assert.EndsWith(Lines(
            " {[Product].[Category].&[1],[Product].[Category].&[2]}  )",
            "ON ROWS",
            "FROM [Sales]",
            "WHERE (",
            "  [Date].[Year].&[2024]",
            ")"), state.Mdx.ReplaceLineEndings("\n"));
    }

    private static DatabaseQueryDefinition SalesPerRegion()
    {
        // DWH, a SELECT with a required YEAR clause, an optional REGION clause, one GROUP BY and
        // one descending ORDER BY.
        var definition = new DatabaseQueryDefinition { Database = "DWH", Expression = "SELECT Region, SUM(Amount) AS Amount FROM dbo.Sales" };
        definition.Parameters.Add(new DatabaseParameter { Caption = "YEAR", DefaultValue = "2024" });
        definition.WhereClauses.Add(new DatabaseQueryElement { Expression = "Year = <<YEAR>>" });
        // No REGION parameter is defined, so this clause has nothing to fill <<REGION>> with.
        definition.WhereClauses.Add(new DatabaseQueryElement { Expression = "Region = '<<REGION>>'", Optional = true });
        definition.GroupBy.Add(new DatabaseQueryElement { Expression = "Region", Type = DatabaseQueryElement.DatabaseQueryElementType.GroupBy });
        definition.OrderBy.Add(new DatabaseQueryElement { Expression = "Amount", Direction = OrderByDirection.DESC, Type = DatabaseQueryElement.DatabaseQueryElementType.OrderBy });
        return definition;
    }

    [Fact]
    public void SqlFromDatabaseQueryDefinition()
    {
        // The parameter takes its default; the optional clause whose parameter has no value is left out.
        Assert.Equal(Lines(
            "SELECT Region, SUM(Amount) AS Amount FROM dbo.Sales",
            "WHERE ",
            "Year = 2024",
            "GROUP BY ",
            "Region",
            "ORDER BY ",
            "Amount DESC",
            ""), new QueryState(SalesPerRegion()).Sql.ReplaceLineEndings("\n"));
    }

    [Fact]
    public void SqlRowLimitAndMissingRequiredParameter()
    {
        var limited = SalesPerRegion();
        // MaxRowCount 10 puts "TOP 10" right after SELECT.
        limited.MaxRowCount = 10;
        Assert.StartsWith("SELECT TOP 10 Region, SUM(Amount)", new QueryState(limited).Sql);

        // A required clause whose parameter stays unresolved stops the build.
        var missing = SalesPerRegion();
        // Making the REGION clause required leaves <<REGION>> unresolved. Sql then returns an
        // error message in place of a statement, and Status is QueryBuildError.
        missing.WhereClauses[1].Optional = false;
        var state = new QueryState(missing);
        Assert.StartsWith("An error occured while generating the SQL expression.", state.Sql);
        Assert.Equal(QueryStatus.QueryBuildError, state.Status);
    }

    [Fact]
    public void KqlFromAppInsightsQueryDefinition()
    {
        // Two placeholders: DAYS keeps its default 7d, and PAGE is overridden by the linked custom
        // filter below.
        var definition = new AppInsightsQueryDefinition { Expression = "requests | where timestamp > ago(<<DAYS>>) | where name == '<<PAGE>>' | summarize count() by name" };
        definition.Parameters.Add(new AppInsightsParameter { Caption = "DAYS", DefaultValue = "7d" });
        definition.Parameters.Add(new AppInsightsParameter { Caption = "PAGE", DefaultValue = "Home" });
        // The cast picks the QueryState constructor that takes a CommonQueryDefinition.
        var state = new QueryState((CommonQueryDefinition)definition);

        // A custom filter linked to a parameter wins over the parameter's default.
        state.AddFilterParameterAssociation("<<PAGE>>", "pageFilter");
        // Value01 of the custom filter is the text put in place of <<PAGE>>.
        state.AddCustomFilterItem(new AppliedCustomFilterItem { FilterID = "pageFilter", Value01 = "Checkout" });

        Assert.Equal("requests | where timestamp > ago(7d) | where name == 'Checkout' | summarize count() by name\n", state.Kql.ReplaceLineEndings("\n"));
    }

    /// <summary>Product categories on rows, Sales as value, filtered to red products.</summary>
    internal static DaxQueryDefinition SalesPerCategoryDax()
    {
        // With no date picker applied, DesigntimeDate 15 Mar 2024 drives the period variables. CP
        // runs from that day to itself, and YTDLY runs from 1 Jan to 15 Mar of the year before.
        var definition = new DaxQueryDefinition { DesigntimeDate = new DateTime(2024, 3, 15) };
        var rows = new DaxDefinitionAxis { AxisType = ValidAxisType.Rows, Name = "Default", IsDefault = true };
        rows.Elements.Add(new DaxDefinitionColumn { TableName = "Product", ColumnName = "Category", DaxName = "'Product'[Category]", Caption = "Category", Included = true });
        var columns = new DaxDefinitionAxis { AxisType = ValidAxisType.Columns, Name = "Default", IsDefault = true };
        columns.Values.Add(new DaxDefinitionValue { TableName = "Sales", ColumnName = "Sales", DaxName = "[Sales]", Caption = "Sales", FormatString = "0" });
        definition.RowAxes.Add(rows);
        definition.ColumnAxes.Add(columns);
        // FilterValue carries its own quotes. The filter variable's name is built from the
        // position 1, the id f1, "static" and the table Product.
        definition.Filters.Add(new DaxDefinitionFilter { FilterId = "f1", TableName = "Product", ColumnName = "Color", FilterValue = "\"Red\"" });
        return definition;
    }

    [Fact]
    public void DaxFromDaxQueryDefinition()
    {
        string dax = new DaxState(SalesPerCategoryDax()).ToDax(false);
        string text = dax.ReplaceLineEndings("\n");

        Assert.StartsWith("DEFINE\n", text);
        // Without a date picker the periods come from the design-time date.
        Assert.Contains("VAR __DP_CP = CALCULATETABLE('Time Pellalix', DATESBETWEEN( 'Time Pellalix'[Date Short], DATE (2024, 3, 15), DATE (2024, 3, 15) ))\n", text);
        // Last year's year-to-date: 15 Mar 2024 gives 1 Jan 2023 to 15 Mar 2023.
        Assert.Contains("VAR __DP_YTDLY = CALCULATETABLE('Time Pellalix', DATESBETWEEN( 'Time Pellalix'[Date Short], DATE (2023, 1, 1), DATE (2023, 3, 15) ))\n", text);
        Assert.Contains(Lines(
            "VAR __pellalixFilter_1_f1_static_Product = ",
            "TREATAS({(\"Red\")},",
            "'Product'[Color])"), text);
        // Category is rolled up with a grand-total flag, the filter variable is passed to
        // SUMMARIZECOLUMNS, and the measure is named by its caption.
        Assert.Contains(Lines(
            "VAR __DS0Core =",
            "SUMMARIZECOLUMNS(",
            "ROLLUPADDISSUBTOTAL(",
            "'Product'[Category], \"IsGrandTotalRowTotal\"",
            "),",
            "__pellalixFilter_1_f1_static_Product,",
            "\"Sales\",[Sales]",
            ")"), text);
        Assert.EndsWith(Lines(
            "EVALUATE __DS0NoBlanks",
            "",
            "ORDER BY",
            "[IsGrandTotalRowTotal] DESC,",
            "'Product'[Category]",
            ""), text);
        // Every separator trimmed at a list's end leaves whole lines and closed brackets.
        Assert.DoesNotContain(",\n)", text);
        // Equal counts of opening and closing brackets, a quick check that trimming did not drop
        // one.
        Assert.Equal(dax.Count(c => c == '('), dax.Count(c => c == ')'));
        // Normalizing to Environment.NewLine changes nothing, so the DAX uses the platform line
        // end throughout.
        Assert.Equal(dax.ReplaceLineEndings(), dax);

        // A comma inside a quoted value does not split it.
        var definition = SalesPerCategoryDax();
        // With UseMembers the value is split into members on commas outside quotes; "Red, dark"
        // stays whole next to "Blue".
        definition.Filters[0].FilterValue = "\"Red, dark\", \"Blue\"";
        definition.Filters[0].UseMembers = true;
        Assert.Contains("TREATAS({(\"Red, dark\"),(\"Blue\")},", new DaxState(definition).ToDax(false));
    }

    [Fact]
    public void TabularModelJsonKeepsTheTypesOfTableAndFolderChildren()
    {
        var table = new DaxDefinitionTable { Name = "Sales" };
        var folder = new DaxDefinitionFolder { Name = "Amounts" };
        folder.Children.Add(new DaxDefinitionMeasure { Name = "Sales Amount" });
        table.Children.Add(new DaxDefinitionColumn { TableName = "Sales", ColumnName = "Region" });
        table.Children.Add(new DaxDefinitionMeasure { Name = "Qty" });
        table.Children.Add(folder);
        var model = new DaxDefinitionModel { Name = "Model" };
        model.Tables.Add(table);

        // As the designer's client reads the server's answer: default settings.
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(new List<DaxDefinitionModel> { model });
        var children = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DaxDefinitionModel>>(json)![0].Tables[0].Children;

        // Column, measure and folder must come back as their own types, in order, and the folder's
        // nested measure too.
        Assert.Equal("Region", Assert.IsType<DaxDefinitionColumn>(children[0]).ColumnName);
        Assert.IsType<DaxDefinitionMeasure>(children[1]);
        var readFolder = Assert.IsType<DaxDefinitionFolder>(children[2]);
        Assert.Equal("Sales Amount", Assert.IsType<DaxDefinitionMeasure>(Assert.Single(readFolder.Children)).Name);
    }

    private static Tuple DateTuple(string uniqueName, string caption)
    {
        // One element on [Date].[Calendar]. Its Expression equals the unique name, which for the
        // YTD tuple is a whole range set.
        var tuple = new Tuple();
        tuple.Elements.Add(new QueryStateBaseElement { Dimension = "[Date]", Hierarchy = "[Calendar]", UniqueName = uniqueName, Expression = uniqueName, Caption = caption, LevelAttributeHierarchyName = "Date" });
        return tuple;
    }

    [Fact]
    public void DatePickerMembersAndSetsForAChosenDay()
    {
        // 15 March 2024: the day, the same day last year, and the year so far.
        var datePicker = new DatePickerAppliedFilterItem
        {
            FilterID = "datepicker",
            DateLevel = DateLevel.Day,
            TupleCP = DateTuple("[Date].[Calendar].&[20240315]", "15 Mar 2024"),
            TuplePP = DateTuple("[Date].[Calendar].&[20230315]", "15 Mar 2023"),
            TupleYTD = DateTuple("{[Date].[Calendar].&[20240101]:[Date].[Calendar].&[20240315]}", "2024 to date"),
        };
        // The ytd pivotal date, 1 Jan to 15 Mar 2024, supplies the dates of the DAX DATESBETWEEN
        // below.
        datePicker.PivotalDates.Add(new PivotalDate { Name = "ytd", Start = new DateTime(2024, 1, 1), End = new DateTime(2024, 3, 15) });

        // A single day is not a range.
        Assert.False(datePicker.IsRange);
        Assert.Equal("15 Mar 2024", datePicker.CP_Member_Caption);
        Assert.Equal("[Date].[Calendar].&[20240315]", datePicker.CP_Member);
        // A set is the member in braces. The YTD start and end are the two sides of the range's
        // colon, and YTD_Member aggregates the whole set.
        Assert.Equal("{[Date].[Calendar].&[20240315]}", datePicker.CP_Set);
        Assert.Equal("[Date].[Calendar].&[20230315]", datePicker.PP_Member);
        Assert.Equal("{[Date].[Calendar].&[20230315]}", datePicker.PP_Set);
        Assert.Equal("[Date].[Calendar].&[20240101]", datePicker.YTD_Member_Start);
        Assert.Equal("[Date].[Calendar].&[20240315]", datePicker.YTD_Member_End);
        Assert.Equal("{[Date].[Calendar].&[20240101]:[Date].[Calendar].&[20240315]}", datePicker.YTD_Set);
        Assert.Equal("Aggregate({[Date].[Calendar].&[20240101]:[Date].[Calendar].&[20240315]})", datePicker.YTD_Member);

        // The DAX forms: a single day by its key, the year so far as a range of dates.
        Assert.Equal("'Date'[Date].&[20240315]", datePicker.CP_Member_Dax);
        Assert.Equal("'Date'[Date].&[20240101]:'Date'[Date].&[20240315]", datePicker.YTD_Member_Dax);
        // The CP key 20240315 becomes the value list of TREATAS on 'Date'[Date].
        Assert.Equal("TREATAS ({20240315}, 'Date'[Date])", datePicker.DaxFilterExpressionCP);
        Assert.Equal("DATESBETWEEN('Date'[Date Short], DATE (2024, 1, 1), DATE (2024, 3, 15))", datePicker.DaxFilterExpressionYTD);
    }

    [Fact]
    public void SpecialMembersFoundByUniqueAndFriendlyName()
    {
        // Lookups by unique name, by friendly name and by id agree; an unknown friendly name gives
        // null.
        Assert.Equal(SpecialMembers.Color, SpecialMembersHelper.GetSpecialMemberForUniqueName("__Color__").Id);
        Assert.Equal("__BackgroundColor__", SpecialMembersHelper.GetUniqueNameForFriendlyName("BackgroundColor"));
        Assert.Equal("__Color__", SpecialMembersHelper.GetUniqueName(SpecialMembers.Color));
        Assert.Null(SpecialMembersHelper.GetUniqueNameForFriendlyName("NoSuchMember"));

        // Support members attach to a column: the name goes inside its closing bracket.
        SpecialMember trend = SpecialMembersHelper.GetSpecialMemberBasedOnColumnForUniqueName("__Trend__");
        // The column-based unique name is made by putting "__Trend__" just before the column's
        // closing bracket.
        string trendOfSales = SpecialMembersHelper.GetUniqueNameBasedOnColumn(trend, "[Measures].[Sales]");
        Assert.Equal("[Measures].[Sales__Trend__]", trendOfSales);
        Assert.True(SpecialMembersHelper.IsUniqueNameSpecialMember(trendOfSales));
        Assert.True(SpecialMembersHelper.IsUniqueNameSpecialMemberBasedOnColumn(trendOfSales));
        Assert.False(SpecialMembersHelper.IsUniqueNameSpecialMember("[Measures].[Sales]"));
        // Column-based members are not found by the plain lookup, only through the column-based
        // functions.
        Assert.Null(SpecialMembersHelper.GetSpecialMemberForUniqueName("__Trend__"));

        // Every member resolves back through its unique and its friendly name.
        foreach (SpecialMember member in SpecialMembersHelper.SpecialMembers)
        {
            // Assert.Same requires the lookup to return the very instance from the list, not an
            // equal copy.
            Assert.Same(member, SpecialMembersHelper.GetSpecialMemberForUniqueName(member.UniqueName));
            Assert.Equal(member.UniqueName, SpecialMembersHelper.GetUniqueNameForFriendlyName(member.FriendlyName));
        }
        foreach (SpecialMember member in SpecialMembersHelper.SpecialMembersForSupport)
        {
            // Support members round-trip from their friendly name to their unique name through the
            // column-based lookup.
            Assert.Equal(member.UniqueName, SpecialMembersHelper.GetUniqueNameBasedOnColumnForFriendlyName(member.FriendlyName));
        }
    }
}
