/*
 * Exercises the report definition model through XML round trips, repository XPath lookups,
 * dependency trees, template macros and text resolution. Each serialization test builds objects,
 * writes them to XML, reads them back and requires the rewritten text to equal the first, then
 * spot-checks a few fields. The dependency tests fill a FakeFrameworkProvider with reports,
 * containers, filters and related entities, ask ElementDependencies for a node or a full tree, and
 * compare ordered strings built from its children. The remaining tests drive HtmlTemplate macros,
 * presenter cloning and change forwarding, and CommonFunctions.ResolveTextContents over a result
 * parsed from a DataTable.
 */
using System.Data;
using System.Globalization;
using System.Xml;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Helpers;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Common.Configuration;
using Pellalix.Common.Utilities;
using Xunit;

namespace Pellalix.Tests;

/// <summary>
/// The report definition model: XML round trips, element dependencies, HTML templates and text
/// presenter macros. Element dependencies keep a static translation cache, so its tests live in
/// this one class.
/// </summary>
public class ReportModelTests
{
    /// <summary>
    /// Builds a fresh report on each call, so a test can change it without affecting the others.
    /// Later tests rely on its layout: the table sits in region 0 and the chart in region 1. The
    /// dependency tests rely on its IDs: report r-sales, query q-sales and filter f-region.
    /// </summary>
    private static Report SalesReport()
    {
        var table = new TablePresenter { Caption = "Sales table" };
        table.TableColumnDefinitions.Add(new TableColumnDefinition { Caption = "Sales", FormatString = "#,0" });
        table.TableColumnDefinitions.Add(new TableColumnDefinition { Caption = "Cost" });
        table.ClickActions.Add(new ReportClickAction { ActionType = ReportClickActionType.ReportContainerLink, Caption = "Details", ReportContainerId = "rc-details" });
        var chart = new ChartPresenter { Caption = "Sales chart" };
        chart.Series.Add(new ChartSeries { ChartType = PellalixChartType.Bar });

        var report = new Report { ID = "r-sales", Name = "Sales", Caption = "Sales report", Query = new QueryDefinition { ID = "q-sales", Name = "Sales query", CubeName = "Sales" } };
        // XmlSerializer reads a missing list as an empty one.
        report.RowRepeaters = new List<object>();
        // Region order matters, because tests index Regions by position after reading them back.
        report.Regions.Add(new ReportRegion { ID = "reg-1", Row = 0, Presenter = table });
        report.Regions.Add(new ReportRegion { ID = "reg-2", Row = 1, Presenter = chart });
        report.FilterAssociations.Add(new FilterAssociation { FilterID = "f-region", Name = "Region", Caption = "Region", AllowMultiple = true });
        report.ContextFilterAssociations.Add(new ContextFilterAssociation { ContextFilterID = "cf-1", Caption = "Customer" });
        return report;
    }

    [Fact]
    public void DefinitionsGoToXmlAndBack()
    {
        // The report is serialized, deserialized and serialized again. Equal strings show that
        // every written field survives the read, without comparing each property.
        string reportXml = Helper.SerializeToString(SalesReport());
        Report report = Helper.DeserializeFromString(reportXml);
        Assert.Equal(reportXml, Helper.SerializeToString(report));
        // Assert.IsType also proves that the Presenter property came back as the derived presenter
        // type, not the base type.
        var table = Assert.IsType<TablePresenter>(report.Regions[0].Presenter);
        Assert.Equal(new[] { "Sales", "Cost" }, table.TableColumnDefinitions.Select(x => x.Caption));
        Assert.Equal("rc-details", table.ClickActions.Single().ReportContainerId);
        Assert.IsType<ChartPresenter>(report.Regions[1].Presenter);
        Assert.True(report.FilterAssociations.Single().AllowMultiple);
        Assert.Equal("cf-1", report.ContextFilterAssociations.Single().ContextFilterID);

        var container = new ReportContainer { ID = "rc-1", Name = "Overview" };
        var group = new ReportGroup { Name = "Tabs" };
        group.ReportLinks.Add(new ReportLink { ReportID = "r-sales", Caption = "Sales", Row = 1, ColumnSpan = 2 });
        group.ReportLinks.Add(new ReportLink { ReportID = "r-cost", Caption = "Cost" });
        container.ReportGroups.Add(group);
        container.FilterAssociations.Add(new FilterAssociation { FilterID = "f-region", Name = "Region" });
        // Containers use their own serializer pair, separate from the one for reports.
        string containerXml = Helper.SerializeReportContainerToString(container);
        ReportContainer containerBack = Helper.DeserializeReportContainer(containerXml);
        Assert.Equal(containerXml, Helper.SerializeReportContainerToString(containerBack));
        // AllReportLinks is expected to yield the group's links in insertion order.
        Assert.Equal(new[] { "r-sales", "r-cost" }, containerBack.AllReportLinks.Select(x => x.ReportID));
        Assert.Equal(2, containerBack.ReportGroups[0].ReportLinks[0].ColumnSpan);

        var filter = new Filter { ID = "f-region", Name = "Region", FilterType = FilterType.Custom, SortOrder = 3, Query = new QueryDefinition { ID = "q-region", CubeName = "Sales" } };
        string filterXml = Helper.SerializeFilterToString(filter);
        Filter filterBack = Helper.DeserializeFilterFromString(filterXml);
        Assert.Equal(filterXml, Helper.SerializeFilterToString(filterBack));
        Assert.Equal("Sales", Assert.IsType<QueryDefinition>(filterBack.Query).CubeName);

        // An empty menu container only needs to come back non-null.
        string menuXml = Helper.SerializeMenuContainerToString(new MenuContainerDefinition());
        Assert.NotNull(Helper.DeserializeMenuContainer(menuXml));
        // Per this assertion, a root element that is not a report makes DeserializeFromString
        // return null rather than throw.
        Assert.Null(Helper.DeserializeFromString("<NoReport/>"));
    }

    [Fact]
    public void TableAndMapEditorFieldsGoToXmlAndBack()
    {
        Report report = SalesReport();
        var table = (TablePresenter)report.Regions[0].Presenter;
        // Sets editor fields that SalesReport leaves at their defaults, so the round trip shows
        // that they are written and read back, not just defaulted.
        table.SelectRowOnStartup = true;
        table.SelectRowOnUpdate = true;
        table.Columns = "Sales, Cost";
        table.ColumnsHtml = "<td>{C0F}</td>";
        var map = new MapPresenter
        {
            MarkerSizeDynamic = true, MarkerSizeFixedSize = MapPresenterMarkerSizes.Thirty, MarkerSizeDynamicColumn = "[Measures].[Sales]",
            MarkerColorDynamic = true, MarkerColorDynamicColumn = "[Measures].[Cost]",
            MarkerShapeDynamic = true, MarkerShapeFixed = true, MarkerShapeDynamicColumn = "[Shop].[Kind]"
        };
        map.MarkerColor.StartColor = "#FF0000";
        // The section query is stored as a plain string and must come back unchanged.
        map.ExcludedRows.SectionIdentificationQuery = "0;2";
        // Added as the third region, so it is read back at index 2.
        report.Regions.Add(new ReportRegion { ID = "reg-3", Row = 2, Presenter = map });

        string reportXml = Helper.SerializeToString(report);
        Report back = Helper.DeserializeFromString(reportXml);
        Assert.Equal(reportXml, Helper.SerializeToString(back));
        var tableBack = Assert.IsType<TablePresenter>(back.Regions[0].Presenter);
        Assert.True(tableBack.SelectRowOnStartup && tableBack.SelectRowOnUpdate);
        Assert.Equal(("Sales, Cost", "<td>{C0F}</td>"), (tableBack.Columns, tableBack.ColumnsHtml));
        var mapBack = Assert.IsType<MapPresenter>(back.Regions[2].Presenter);
        Assert.True(mapBack.MarkerSizeDynamic && mapBack.MarkerColorDynamic && mapBack.MarkerShapeDynamic && mapBack.MarkerShapeFixed);
        Assert.Equal(MapPresenterMarkerSizes.Thirty, mapBack.MarkerSizeFixedSize);
        Assert.Equal(new[] { "[Measures].[Sales]", "[Measures].[Cost]", "[Shop].[Kind]" }, new[] { mapBack.MarkerSizeDynamicColumn, mapBack.MarkerColorDynamicColumn, mapBack.MarkerShapeDynamicColumn });
        Assert.Equal("#FF0000", mapBack.MarkerColor.StartColor);
        Assert.Equal("0;2", mapBack.ExcludedRows.SectionIdentificationQuery);
    }

    [Fact]
    public void MultiReportLinkGoesToXmlAndBack()
    {
        // As the repository stores a container (SQLStatements.UpdateReportContainer) and reads it back.
        var column = new ColDef { Caption = "Year", ValueLines = new() { new ValueLine { Name = "Sales", Label = "Sales 2024" } } };
        // MultiReportLink is created explicitly here. The last assertion shows that a container
        // without one round-trips with it still null.
        var container = new ReportContainer { ID = "rc-1", MultiReportLink = new MultiReportLink() };
        container.MultiReportLink.Columns.Add(column);
        container.MultiReportLink.Rows.Add(new RowDef { Caption = "Region", ValueLines = new() { new ValueLine { Name = "North", Label = "North" } } });
        // The same Serialize call is used on both passes, so the two strings are directly
        // comparable.
        string xml = StringFunctions.Serialize(container, null);
        ReportContainer back = StringFunctions.Deserialize<ReportContainer>(xml);
        Assert.Equal(xml, StringFunctions.Serialize(back, null));
        // Single() also checks that no extra value lines appear after the read.
        ValueLine line = back.MultiReportLink.Columns.Single().ValueLines.Single();
        Assert.Equal(("Sales", "Sales 2024"), (line.Name, line.Label));
        Assert.Equal("North", back.MultiReportLink.Rows.Single().ValueLines.Single().Name);
        // An unset MultiReportLink must stay null after a round trip, not come back as an empty
        // object.
        Assert.Null(StringFunctions.Deserialize<ReportContainer>(StringFunctions.Serialize(new ReportContainer(), null)).MultiReportLink);
    }

    [Fact]
    public void StoredXmlAnswersTheRepositoryQueries()
    {
        // The XPath of the repository's SQL (SQLStatements.GetGeneral, .GetReportsAndFilters and .InUseAndCompare) over the XML it stores.
        var report = new Report { ID = "r-1" };
        // One presenter of each kind is placed in its own region. Each XPath below can then select
        // its presenter by the xsi:type attribute alone.
        var table = new TablePresenter();
        table.TableColumnDefinitions.Add(new TableColumnDefinition { InputDefinitionId = "in-col" });
        var map = new MapPresenter();
        map.Layers.Add(new MapPresenterLayer { ID = "layer-1" });
        foreach (BasePresenter presenter in new BasePresenter[] {
            table, map, new InputPresenter { InputDefinitionId = "in-1" }, new TextPresenter { TextStyle = "Heading" },
            new TemplatePresenter { HtmlTemplate = new HtmlTemplate { ID = "html-1" } }, new TilePresenter { TileTemplate = new TileTemplate { ID = "tile-1" } } })
        {
            report.Regions.Add(new ReportRegion { Presenter = presenter });
        }
        // Loads the serialized text into a DOM so that XPath can run against it.
        XmlDocument reportXml = Xml(report.Serialize());
        // Builds a path that picks the presenter whose xsi:type matches and appends the path below
        // it. It returns the node's value, or null when nothing matches. For example,
        // Read("InputPresenter", "/@InputDefinitionId") reads the attribute on the input presenter
        // element.
        string Read(string presenterType, string path) =>
            reportXml.SelectSingleNode($"/Report/Regions/ReportRegion/Presenter[@xsi:type=\"{presenterType}\"]{path}", Namespaces(reportXml))?.Value;
        Assert.Equal("html-1", Read("TemplatePresenter", "/HtmlTemplate/@ID"));
        Assert.Equal("tile-1", Read("TilePresenter", "/TileTemplate/@ID"));
        // A table column's input definition id is written as an attribute of its
        // TableColumnDefinition element, one level below the presenter.
        Assert.Equal("in-col", Read("TablePresenter", "/TableColumnDefinitions/TableColumnDefinition/@InputDefinitionId"));
        Assert.Equal("in-1", Read("InputPresenter", "/@InputDefinitionId"));
        Assert.Equal("layer-1", Read("MapPresenter", "/Layers/MapPresenterLayer/@ID"));
        Assert.Equal("Heading", Read("TextPresenter", "/@TextStyle"));

        var container = new ReportContainer();
        container.FilterAssociations.Add(new FilterAssociation { FilterID = "f-2", Name = "Region", DependentFilterID = "f-1" });
        XmlDocument containerXml = Xml(container.Serialize());
        // A container's filter associations keep Name and DependentFilterID as attributes that the
        // repository paths read directly.
        Assert.Equal("Region", containerXml.SelectSingleNode("/ReportContainer/FilterAssociations/FilterAssociation/@Name").Value);
        Assert.Equal("f-1", containerXml.SelectSingleNode("/ReportContainer/FilterAssociations/FilterAssociation/@DependentFilterID").Value);

        XmlDocument filterXml = Xml(new Filter { FilterType = FilterType.Custom, SwitchToFullText = true }.Serialize());
        // The enum is written by its member name, and the boolean is written in lowercase XML
        // form.
        Assert.Equal("Custom", filterXml.SelectSingleNode("/Filter/@FilterType").Value);
        Assert.Equal("true", filterXml.SelectSingleNode("/Filter/@SwitchToFullText").Value);
    }

    /// <summary>
    /// Parses XML text into an XmlDocument. LoadXml throws on malformed text, which fails the test.
    /// </summary>
    private static XmlDocument Xml(string text)
    {
        var document = new XmlDocument();
        document.LoadXml(text);
        return document;
    }

    private static XmlNamespaceManager Namespaces(XmlDocument document)
    {
        var namespaces = new XmlNamespaceManager(document.NameTable);
        namespaces.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
        return namespaces;
    }

    [Fact]
    public void ReportContainerDependenciesListReportsQueriesFiltersAndImages()
    {
        // The fake provider supplies the entity lists that the lookup searches by ID.
        var provider = new FakeFrameworkProvider();
        Report report = SalesReport();
        var filter = new Filter { ID = "f-region", Name = "Region" };
        // The background image is sourced from the database, and its Source matches the image ID
        // added below. That is why it appears as a Uses Image dependency.
        var container = new ReportContainer { ID = "rc-1", Name = "Overview", BackgroundImage = new ReportGraphic { SourceType = GraphicSourceType.Database, Source = "img-logo" } };
        var group = new ReportGroup { Name = "Tabs" };
        // ReportDefinition is set directly, so the link carries the report object as well as its
        // ID.
        group.ReportLinks.Add(new ReportLink { ReportID = report.ID, ReportDefinition = report });
        container.ReportGroups.Add(group);
        container.FilterAssociations.Add(new FilterAssociation(filter));
        // Points the report's filter association at the same Filter instance the container uses.
        report.FilterAssociations[0].Filter = filter;
        // This report's text presenter links to rc-1, so the lookup should list it as a UsedBy
        // dependency.
        var opener = new Report { ID = "r-opener", Name = "Opener" };
        var text = new TextPresenter();
        text.ClickActions.Add(new ReportClickAction { ActionType = ReportClickActionType.ReportContainerLink, ReportContainerId = "rc-1" });
        opener.Regions.Add(new ReportRegion { Presenter = text });
        provider.ReportContainers.Add(container);
        provider.Reports.AddRange(new[] { report, opener });
        provider.Filters.Add(filter);
        provider.Images.Add(new Image { ID = "img-logo", Name = "Logo" });

        // GetNode returns only the container's direct dependencies, each tagged as Uses or UsedBy.
        PellalixElementNode node = ElementDependencies.GetNode(provider, "rc-1", PellalixEntityType.ReportContainer);

        Assert.Equal("Overview", node.Name);
        // The order is asserted exactly: image, linked report, filter, then the report that uses
        // the container.
        Assert.Equal(
            new[] { "Uses Image img-logo", "Uses Report r-sales", "Uses Filter f-region", "UsedBy Report r-opener" },
            node.Dependencies.Select(x => x.DependencyType + " " + x.Type + " " + x.Id));

        // The full tree also expands each child. The report's own children are its filter f-region
        // and its query q-sales from SalesReport.
        PellalixElementNode tree = ElementDependencies.GetNodeIncludingAllUses(provider, "rc-1", PellalixEntityType.ReportContainer);
        PellalixElementNode reportNode = tree.Dependencies.Single(x => x.Id == "r-sales");
        Assert.Equal(
            new[] { "Filter f-region", "Query q-sales" },
            reportNode.Dependencies.Select(x => x.Type + " " + x.Id));
    }

    [Fact]
    public void DependenciesFollowColoursPalettesTranslationsAndCustomFiltersAndStopAtCycles()
    {
        var provider = new FakeFrameworkProvider();
        // System colour 12 matches the container's BackgroundColor value "[12]", which is what
        // makes it a dependency.
        provider.SystemColors.Add(new SystemColor { ColorID = 12, ColorDescription = "Brand" });
        // This custom translation key appears as the link caption, so it is found through the
        // caption text.
        provider.Translations.Add(new Translation("[[Title]]", new List<PellalixLanguage>()) { TranslationType = "CUSTOM" });
        var custom = new Filter { ID = "f-custom", Name = "Custom", FilterType = FilterType.Custom };
        // This filter uses the global date picker ID. It is associated with the container but
        // absent from the expected list, so the lookup must skip it.
        var datePicker = new Filter { ID = GlobalConstants.DATE_PICKER_FILTER_ID, Name = "Date" };
        var back = new Report { ID = "r-back", Name = "Back" };
        var text = new TextPresenter();
        // The container ID is placed in ActionArgument rather than ReportContainerId. This makes
        // r-back refer back to rc-1, forming a cycle that the tree walk must not follow.
        text.ClickActions.Add(new ReportClickAction { ActionType = ReportClickActionType.ReportContainerLink, ActionArgument = "rc-1" });
        back.Regions.Add(new ReportRegion { Presenter = text });
        // The chart's SystemPalette names the palette added next, so p-brand appears under r-back.
        back.Regions.Add(new ReportRegion { Presenter = new ChartPresenter { SystemPalette = "p-brand" } });
        provider.Palettes.Add(new Palette { PaletteID = "p-brand", PaletteDescription = "Brand" });
        // Only the bracketed background colour turns into a dependency; the overlay colour does
        // not appear in the expected list.
        var container = new ReportContainer { ID = "rc-1", Name = "Overview", BackgroundColor = "[12]", LoadingOverlayColor = "#FF000000" };
        container.ReportLinks.Add(new ReportLink { ReportID = back.ID, Caption = "[[Title]]", ReportDefinition = back });
        container.FilterAssociations.Add(new FilterAssociation(custom));
        container.FilterAssociations.Add(new FilterAssociation(datePicker));
        provider.ReportContainers.Add(container);
        provider.Reports.Add(back);
        provider.Filters.AddRange(new[] { custom, datePicker });

        PellalixElementNode tree = ElementDependencies.GetNodeIncludingAllUses(provider, "rc-1", PellalixEntityType.ReportContainer);

        // Expected order: report, the custom filter with tag CustomFilter, system colour, then
        // translation. Trim removes the trailing space that an empty Tag leaves.
        Assert.Equal(
            new[] { "Report r-back", "Filter f-custom CustomFilter", "SystemColor 12", "Translation [[Title]]" },
            tree.Dependencies.Select(x => (x.Type + " " + x.Id + " " + x.Tag).Trim()));
        // r-back's only child is the palette, which shows that the link back to rc-1 is not
        // expanded again.
        Assert.Equal(new[] { "Palette p-brand" }, tree.Dependencies[0].Dependencies.Select(x => x.Type + " " + x.Id));
    }

    [Fact]
    public void AnUnclosedTranslationTagInANameDoesNotStopTheDependencyLookup()
    {
        var provider = new FakeFrameworkProvider();
        // The name opens a translation tag but never closes it. The lookup must still return the
        // node with the name unchanged.
        provider.ReportContainers.Add(new ReportContainer { ID = "rc-1", Name = "Overview [[draft" });

        PellalixElementNode node = ElementDependencies.GetNode(provider, "rc-1", PellalixEntityType.ReportContainer);

        Assert.Equal("Overview [[draft", node.Name);
    }

    [Fact]
    public void HtmlTemplateSubstitutesItsMacros()
    {
        // Title occurs twice in the raw HTML and TitleSize occurs once.
        var template = new HtmlTemplate { RawHtmlTemplate = "<h1 style=\"font-size:{{TitleSize}}\">{{Title}}</h1><p>{{Title}}</p>" };
        // Gone does not occur in the template, so the refresh must drop it.
        template.HtmlTemplateMacros.Add(new HtmlTemplateMacro { ID = "Gone", Value = "x" });
        template.HtmlTemplateMacros.Add(new HtmlTemplateMacro { ID = "Title", Value = "Sales" });
        // Rescans the raw HTML: absent macros are removed, new ones are added and occurrence
        // counts are set. Here that leaves Title with 2 and TitleSize with 1, in that order.
        template.RefreshTemplateMacros();

        Assert.Equal(new[] { "Title:2", "TitleSize:1" }, template.HtmlTemplateMacros.Select(x => x.ID + ":" + x.Occurences));
        // TitleSize has no value yet, so its placeholder stays as written while both Title
        // occurrences are replaced.
        Assert.Equal("<h1 style=\"font-size:{{TitleSize}}\">Sales</h1><p>Sales</p>", template.UpdateTemplate());
        // After the refresh, index 1 holds TitleSize.
        template.HtmlTemplateMacros[1].Value = "14px";
        Assert.Equal("<h1 style=\"font-size:14px\">Sales</h1><p>Sales</p>", template.UpdateTemplate());
    }

    [Fact]
    public void HtmlTemplateMacroParsesAndRebuildsItsCssParts()
    {
        // A FontSize value is split into a number and a unit: "2em" gives 2 and em. Setting
        // FontSize to 3 rebuilds the value with the kept unit, giving "3em".
        var fontSize = new HtmlTemplateMacro { ID = "Size", ValueType = "FontSize", Value = "2em" };
        Assert.Equal(2, fontSize.FontSize);
        Assert.Equal("em", fontSize.FontSizeUnit);
        fontSize.FontSize = 3;
        Assert.Equal("3em", fontSize.Value);

        // CssSize reads four values in top, right, bottom, left order, sharing one unit. Changing
        // one side rewrites only that slot.
        var padding = new HtmlTemplateMacro { ID = "Padding", ValueType = "CssSize", Value = "1px 2px 3px 4px" };
        Assert.Equal(new double[] { 1, 2, 3, 4 }, new[] { padding.CssSizeTop, padding.CssSizeRight, padding.CssSizeBottom, padding.CssSizeLeft });
        Assert.Equal("px", padding.CssSizeUnit);
        padding.CssSizeLeft = 8;
        Assert.Equal("1px 2px 3px 8px", padding.Value);

        // Colors reads four space-separated entries. The test expects the non-rgba entry #fff to
        // read back as rgba(0,0,0,0), and the rebuilt value keeps that form.
        var colors = new HtmlTemplateMacro { ID = "Border", ValueType = "Colors", Value = "rgba(1,1,1,1) #fff rgba(3,3,3,1) rgba(4,4,4,1)" };
        Assert.Equal(new[] { "rgba(1,1,1,1)", "rgba(0,0,0,0)", "rgba(3,3,3,1)", "rgba(4,4,4,1)" }, new[] { colors.ColorsTop, colors.ColorsRight, colors.ColorsBottom, colors.ColorsLeft });
        colors.ColorsTop = "rgba(9,9,9,1)";
        Assert.Equal("rgba(9,9,9,1) rgba(0,0,0,0) rgba(3,3,3,1) rgba(4,4,4,1)", colors.Value);

        // A Shadow value splits into a colour and three sizes, and the trailing semicolon is
        // accepted. A macro that is not a FontSize reads FontSize as 0, and MacroExpression wraps
        // the ID in double braces.
        var shadow = new HtmlTemplateMacro { ID = "Shadow", ValueType = "Shadow", Value = "rgba(0,0,0,0.5) 2px 3px 4px;" };
        Assert.Equal("rgba(0,0,0,0.5)", shadow.ShadowColor);
        Assert.Equal(new double[] { 2, 3, 4 }, new[] { shadow.ShadowSize1, shadow.ShadowSize2, shadow.ShadowSize3 });
        Assert.Equal(0, shadow.FontSize);
        Assert.Equal("{{Shadow}}", shadow.MacroExpression);
    }

    [Fact]
    public void HtmlTemplateMacroWritesCssNumbersWithAPointInAnyCulture()
    {
        // Saves the culture so that finally can restore it; otherwise later tests on the thread
        // would keep the changed culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // This culture uses a comma as its decimal separator. Culture-sensitive formatting would
        // write 12,5px here, and culture-sensitive parsing would misread 1.5rem.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var fontSize = new HtmlTemplateMacro { ID = "Size", ValueType = "FontSize", Value = "12px" };
            Assert.Equal("px", fontSize.FontSizeUnit);
            fontSize.FontSize = 12.5;
            Assert.Equal("12.5px", fontSize.Value);
            Assert.Equal(12.5, fontSize.FontSize);
            // Parsing also ignores the culture: "1.5rem" reads as 1.5.
            Assert.Equal(1.5, new HtmlTemplateMacro { ValueType = "FontSize", Value = "1.5rem" }.FontSize);

            var padding = new HtmlTemplateMacro { ID = "Padding", ValueType = "CssSize", Value = "1px 2px 3px 4px" };
            Assert.Equal("px", padding.CssSizeUnit);
            Assert.Equal(new double[] { 1, 2, 3, 4 }, new[] { padding.CssSizeTop, padding.CssSizeRight, padding.CssSizeBottom, padding.CssSizeLeft });
            padding.CssSizeTop = 0.5;
            Assert.Equal("0.5px 2px 3px 4px", padding.Value);
            Assert.Equal(0.5, padding.CssSizeTop);
        }
        finally
        {
            // The culture is restored even when an assertion throws.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void RegionShowsAndForwardsOnlyItsCurrentPresenter()
    {
        var text = new TextPresenter();
        var table = new TablePresenter();
        // Items exposes the current presenter as a one-element collection.
        var region = new ReportRegion { Presenter = text };
        Assert.Same(text, region.Items.Single());
        var changes = new List<string>();
        region.PropertyChanged += (_, e) => changes.Add(e.PropertyName);

        // After the swap, exactly one Caption change must be recorded. That change comes from the
        // new table, so the old text presenter is no longer forwarded.
        region.Presenter = table;
        text.Caption = "Old";
        table.Caption = "New";

        Assert.Same(table, region.Items.Single());
        Assert.Single(changes, "Caption");
    }

    [Fact]
    public void ACopiedChartsAxesHaveTheirOwnGridLinesAndCrosshair()
    {
        var chart = new ChartPresenter();
        // The clone must have its own axis parts. Writing to the copy's minor grid lines and
        // crosshair must leave the original's empty defaults untouched.
        var copy = (ChartPresenter)chart.Clone();

        copy.ChartAxisX.MinorGridLines.Stroke = "#00FF00";
        copy.ChartAxisX.Crosshair.Color = "#00FF00";

        Assert.Equal(("", ""), (chart.ChartAxisX.MinorGridLines.Stroke, chart.ChartAxisX.Crosshair.Color));
    }

    [Fact]
    public void TextPresenterShowsReportPropertiesAndAResultCell()
    {
        // The first column holds the row captions and the other two hold values. Value column
        // index 0 is Sales and index 1 is Cost.
        var table = new DataTable();
        table.Columns.Add("caption", typeof(string));
        table.Columns.Add("Sales", typeof(double));
        table.Columns.Add("Cost", typeof(double));
        table.Rows.Add("North", 10.0, 4.0);
        table.Rows.Add("South", 20.0, 7.0);
        var result = new QueryResult();
        new SqlResultParser().FillQueryResult(table, ref result);
        // ExecutionEnded is set by hand so that the ExecutionDate text has a fixed expected value.
        result.ExecutionEnded = new DateTime(2024, 5, 6, 7, 8, 9);
        var report = new Report { Caption = "Sales report" };

        var caption = new TextPresenter { PropertyElement = ReportPropertyElement.Caption };
        Assert.Equal("Sales report", CommonFunctions.ResolveTextContents(report, caption, result, null));

        var executed = new TextPresenter { PropertyElement = ReportPropertyElement.ExecutionDate };
        // The expected text uses the current culture's default DateTime format.
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9).ToString(), CommonFunctions.ResolveTextContents(report, executed, result, null));

        // {VALUE} is replaced by the cell the value section selects. Row index 1 (South) and
        // column index 1 (Cost) give 7, printed without decimals.
        var cell = new TextPresenter { StaticText = "Cost: {VALUE}" };
        cell.ValueSection.RowSection.SectionIdentificationMode = SectionIdentificationMode.Indexes;
        cell.ValueSection.RowSection.SectionIdentificationQuery = "1";
        cell.ValueSection.ColumnSection.SectionIdentificationMode = SectionIdentificationMode.Indexes;
        cell.ValueSection.ColumnSection.SectionIdentificationQuery = "1";
        Assert.Equal("Cost: 7", CommonFunctions.ResolveTextContents(report, cell, result, null));

        var member = new TextPresenter();
        // With RowMembers the slice returns the row member caption instead of a value, so row
        // index 1 gives South.
        member.ValueSection.SliceType = SliceType.RowMembers;
        member.ValueSection.RowSection.SectionIdentificationMode = SectionIdentificationMode.Indexes;
        member.ValueSection.RowSection.SectionIdentificationQuery = "1";
        Assert.Equal("South", CommonFunctions.ResolveTextContents(report, member, result, null));
    }

    [Fact]
    public void SelectedFilterTextListsTheFiltersWhileTheDatePickerHasNoDay()
    {
        // The date picker item is present but carries no day, so the text lists only the applied
        // filter's caption.
        var state = new QueryState { DatePickerAfi = new DatePickerAppliedFilterItem() };
        state.AppliedFilterItems.Add(new AppliedFilterItem { FilterID = "f-region", Caption = "North" });
        var selected = new TextPresenter { PropertyElement = ReportPropertyElement.SelectedFilter };

        // An empty report and an empty result are enough here, because only the query state feeds
        // the SelectedFilter text.
        Assert.Equal("North", CommonFunctions.ResolveTextContents(new Report(), selected, new QueryResult(), state));
    }
}
