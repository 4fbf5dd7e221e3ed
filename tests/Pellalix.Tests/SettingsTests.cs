/*
 * Checks the settings engine against an in-memory fake provider. Each test seeds config rows,
 * builds a SettingsEngine over them, then checks typed reads, application to a report and its
 * parts, and writes. Writes through Set and Clear are checked twice: by reading back through the
 * engine, and by the provider's recorded Calls, whose order must be insert, update, delete.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common.Utilities;
using Xunit;

namespace Pellalix.Tests;

/// <summary>
/// The settings engine over the configs of the framework database (a fake provider here).
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// Each call gets a fresh GUID as its ConfigId. EditType is String unless a row holding a
    /// Boolean, enum or serialized object passes that type's name instead.
    /// </summary>
    private static Config Row(ConfigType type, ObjectType objectType, string evalTag, string key, string value, string editType = "String") =>
        new Config { ConfigId = Guid.NewGuid().ToString(), Type = type, ObjectType = objectType, EvalTag = evalTag, SettingsKey = key, SettingsValue = value, EditType = editType };

    [Fact]
    public void SettingsAreLoadedSetClearedAndAppliedToAReport()
    {
        var provider = new FakeFrameworkProvider();
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.Report, "GLOBAL", "BackgroundColor", "#FFEEEEEE"));
        provider.Configs.Add(Row(ConfigType.Site, ObjectType.Report, "r-site", "BackgroundColor", "#FF000000"));
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.CalculatedMember, "Currency", "FormatString", "#,0 kr"));
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.TablePresenter, "GLOBAL", "RowBackground", "#FFF0F0F0"));
        provider.Configs.Add(Row(ConfigType.Site, ObjectType.TablePresenter, "t-1", "ShowRowHeaders", "False", "Boolean"));
        var engine = new SettingsEngine(provider);
        // The five rows span different ObjectTypes and ConfigTypes and still count together, so
        // the count is taken over all loaded rows.
        Assert.Equal(5, engine.NumberOfSettings);
        // The CalculatedMember row is indexed by its EvalTag, Currency.
        Assert.Equal("#,0 kr", engine.CalcMemberFormatStrings["Currency"]);

        var query = new QueryDefinition();
        var amount = new CalculatedMember { ColumnType = "Currency" };
        query.CalculatedMembers.Add(amount);
        var report = new Report { ID = "r-1", Query = query };
        var table = new TablePresenter { ID = "t-1", CellForeground = "#FF111111" };
        report.Regions.Add(new ReportRegion { Presenter = table });
        // Report r-1 matches no Site row, so its background comes from the GLOBAL Default row.
        // Table t-1 matches a Site row, so ShowRowHeaders is read from the text False as a
        // Boolean. The calculated member gets its format through its ColumnType, Currency.
        // CellForeground has no row, so the value set in code survives.
        report.ApplyConfigs(engine);
        Assert.Equal("#FFEEEEEE", report.BackgroundColor);
        Assert.Equal("#FFF0F0F0", table.RowBackground);
        Assert.False(table.ShowRowHeaders);
        Assert.Equal("#FF111111", table.CellForeground);
        Assert.Equal("#,0 kr", amount.FormatString);
        Assert.True(report.SettingsEngineHasBeenApplied);
        Assert.Equal(5, report.NumberOfSettingsInSettingsEngine);

        // r-site matches the Site row. Its #FF000000 replaces both the GLOBAL default and the
        // colour set in code.
        var chosen = new Report { ID = "r-site", BackgroundColor = "#FF123456" };
        chosen.ApplyConfigs(engine);
        Assert.Equal("#FF000000", chosen.BackgroundColor);

        // Setting a key not yet stored records an insert. Setting it again records an update, and
        // Clear records a delete. The final assertion checks that exact order.
        engine.Set(12, ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize");
        Assert.True(engine.Get(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize", out int size));
        Assert.Equal(12, size);
        engine.Set(14, ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize");
        Assert.Equal(14, engine.Get<int>(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize"));
        engine.Clear(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize");
        Assert.False(engine.Exists(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize"));
        Assert.Equal(new[] { "insert FontSize=12", "update FontSize=14", "delete FontSize" }, provider.Calls);
    }

    [Fact]
    public void EditorDefaultsAreSetReadSetAgainAndCleared()
    {
        var provider = new FakeFrameworkProvider();
        provider.Configs.Add(Row(ConfigType.EditorConfig, ObjectType.TablePresenter, "GLOBAL", "PrintWidth", "800"));
        var engine = new SettingsEngine(provider);
        Assert.Equal("800", engine.Get<string>(ObjectType.TablePresenter, ConfigType.EditorConfig, "GLOBAL", "PrintWidth"));

        // Editor configs can be tagged by a presenter ID such as t-1 rather than GLOBAL. A
        // nullable double follows the same insert, update, delete path as the plain int in the
        // first test.
        engine.Set<double?>(12, ObjectType.TablePresenter, ConfigType.EditorConfig, "t-1", "FontSize");
        Assert.True(engine.Get(ObjectType.TablePresenter, ConfigType.EditorConfig, "t-1", "FontSize", out double? size));
        Assert.Equal(12, size);
        engine.Set<double?>(14, ObjectType.TablePresenter, ConfigType.EditorConfig, "t-1", "FontSize");
        Assert.Equal(14, engine.Get<double?>(ObjectType.TablePresenter, ConfigType.EditorConfig, "t-1", "FontSize"));
        engine.Clear(ObjectType.TablePresenter, ConfigType.EditorConfig, "t-1", "FontSize");
        Assert.False(engine.Exists(ObjectType.TablePresenter, ConfigType.EditorConfig, "t-1", "FontSize"));
        Assert.Equal(new[] { "insert FontSize=12", "update FontSize=14", "delete FontSize" }, provider.Calls);
    }

    [Fact]
    public void TypedReadsConvertTheStoredTextOrKeepTheFallback()
    {
        var column = new TableColumnDefinition { Caption = "Amount", FormatString = "#,0" };
        var provider = new FakeFrameworkProvider();
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.TablePresenter, "GLOBAL", "SelectionMode", "Row", "PellalixGridSelectionMode"));
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.TableColumnDefinition, "Currency", "TableColumnDefinition", column.Serialize(), "TableColumnDefinition"));
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.TablePresenter, "GLOBAL", "FixedRowHeight", "20"));
        var engine = new SettingsEngine(provider);

        Assert.Equal(PellalixGridSelectionMode.Row, engine.Get<PellalixGridSelectionMode>(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "SelectionMode"));
        // An explicit ConfigType restricts the read to that layer. Site has no SelectionMode row,
        // so the result is None, not the Default layer's Row.
        Assert.Equal(PellalixGridSelectionMode.None, engine.Get<PellalixGridSelectionMode>(ObjectType.TablePresenter, ConfigType.Site, "GLOBAL", "SelectionMode"));
        // This overload takes two fallbacks instead of a ConfigType. The stored text, made by
        // Serialize, is turned back into a TableColumnDefinition.
        Assert.Equal("#,0", engine.Get<TableColumnDefinition>(null, null, ObjectType.TableColumnDefinition, "Currency", "TableColumnDefinition").FormatString);
        // The stored 20 is filed under GLOBAL, not t-1, so this overload does not reach it and
        // returns the fallback 30.
        Assert.Equal(30, engine.Get(30, 30, ObjectType.TablePresenter, "t-1", "FixedRowHeight"));

        engine.Set<int?>(5, ObjectType.TablePresenter, ConfigType.Site, "t-1", "FontSize");
        Assert.Equal(5, engine.Get<int?>(ObjectType.TablePresenter, ConfigType.Site, "t-1", "FontSize"));
        // Once a Site row exists for t-1, the same overload returns the stored 5 instead of the
        // fallback 10.
        Assert.Equal(5, engine.Get(10, 10, ObjectType.TablePresenter, "t-1", "FontSize"));
    }
}
